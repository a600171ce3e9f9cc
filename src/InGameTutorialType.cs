using UnityEngine;

/// <summary>
/// Kinds of in-game tutorial prompt; TUTORIAL_TYPE_NONE comes first, so it is the zero default.
/// </summary>
public enum InGameTutorialType
{
	TUTORIAL_TYPE_NONE,
	TUTORIAL_TYPE_JUMP,
	TUTORIAL_TYPE_DOUBLE_JUMP,	
	TUTORIAL_TYPE_COLLECT_POWER,
	TUTORIAL_TYPE_SHOOT,
	TUTORIAL_TYPE_JUMPER_JUMP,
	TUTORIAL_TYPE_SPEED_RUN,
    TUTORIAL_TYPE_STOP_AI
}
