/*
 * Serializable three-way outcome: Perfect is 0, Early is 1 and Missed is 2.
 */
using UnityEngine;

[System.Serializable]
public enum Decision
{
	Perfect,
	Early,
	Missed
}
