/*
 * Supported game hub services across platforms, each with a fixed integer value.
 */
using UnityEngine;

public enum GameHubType
{
	GameCenterIOS = 0,
	GooglePlayGames = 1,
	GameCircleIOS = 2,
	GameCircleAndroid = 3,
	GameCircleKindle = 4,
	Facebook = 5
}
