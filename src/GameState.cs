/*
 * Serializable top-level game states: menu, gameplay, win, lose, pause and ghost play.
 */
using UnityEngine;


[System.Serializable]
public enum GameState
{
	Menu,		

	GamePlay,
	Win,
	Lose,
	
	Pause,
	GhostPlay
}
