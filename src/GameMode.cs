/*
 * Serializable choice between single-player and multiplayer play.
 */
using System;

[System.Serializable]
public enum GameMode
{
	SinglePlayer,
	Multiplayer
}
