using UnityEngine;

public enum MovementTransferOnJump
{
	/// <summary>
	/// Explicit values 0 to 3 keep numbers stable if members are reordered.
	/// </summary>
	None		 = 0,
	InitTransfer = 1,
	PermaTransfer = 2,
	PermaLocked = 3
}
