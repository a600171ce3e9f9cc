/*
 * String names for the power states a player can be in, from Normal through Portalized, shared as
 * compile-time constants.
 */
using UnityEngine;


public static class Constants
{

	//Powers
	public const string FATIFIED		= "Fatified";
	public const string SUPERRUN		= "SuperRun";
	public const string TIMEFREEZED		= "TimeFreezed";
	public const string SHIELDACTIVE	= "ShieldActive";
	public const string NORMAL			= "Normal";
	public const string PORTALIZED		= "Portalized";
}
