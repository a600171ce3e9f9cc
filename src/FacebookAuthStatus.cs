/*
 * Result codes for Facebook authentication, with explicit values zero to two.
 */
using UnityEngine;

public enum FacebookAuthStatus
{
	Success = 0,
	Failed = 1,
    AlreadyExists = 2
}
