/*
 * Map identifiers, including two tutorial maps, with Default last so its value is 10.
 */
using UnityEngine;


public enum MapNames
{
	Ninjump_SlopesOfAkita,
	Ninjump_NagoyaHeights,
	Ninjump_Kyoto,
	Ninjump_Osaka,
	Ninjump_StairwayToHeaven,
	Ninjump_WaysOfTheSamurai,
	Ninjump_Kyoto_Tutorial_1,
	Ninjump_NagoyaHeights_Tutorial_2,
	Ninjump_Shambhala,
	Ninjump_ShangriLa,
	Default,
}
