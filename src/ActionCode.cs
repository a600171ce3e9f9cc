/*
 * Serializable set of player actions: moving, jumping, jumper jumps, shooting and dying.
 */
using System.Security;


[System.Serializable]
public enum ActionCode
{
	AC_MOVE,
	AC_JUMP,
	AC_JUMPER_JUMP,
	AC_SHOOT,
	AC_DIE
}
