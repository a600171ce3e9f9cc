using UnityEngine;


/// <summary>
/// Unity stores serialized enums by number, so append new types at the end.
/// </summary>
[System.Serializable]
public enum ObjectType
{
	Obstacle,
	PowerUp,
	Jumper,
	JumpPoint,
	Trap,
	PlatformCheckPoint
}
