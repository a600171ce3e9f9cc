/*
 * Game hub login states, numbered explicitly from LoggedOut 0 to NoAccounts 10.
 */
using UnityEngine;

public enum GameHubState
{
	LoggedOut = 0,
	LoggingIn = 1,
	LoginViewPresent = 2,
	Unlinked = 3,
	Found = 4,
	Success = 5,
	Failed = 6,
	NewUser = 7,
	Mismatch = 8,
	Disabled = 9,
	NoAccounts = 10
}
