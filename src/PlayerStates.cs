/// <summary>
/// Definition of different player states
/// </summary>
public enum PlayerStates
{
	/// <summary>
	/// None is last, not 0, so a default-initialized value reads as Idle.
	/// </summary>
	Idle,
	Jump,
	Land,
	Dead,
	Bounced,
	Fly,
	Freeze,
	Run,
	Sliding,
	Won,
	RunnerUp,
	Lost,
	Hang,
	RocketHit,
	ShurikenHit,
	JumpingUp,
	JumpingDown,
	DoubleJumping,
	None
}
