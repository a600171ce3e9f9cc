/*
 * Provider names; they match the ProviderName strings the shown providers return.
 */
using UnityEngine;

namespace June.VideoAds
{
	public class Providers
	{
		public const string
		UnityAds = "UnityAds",
		Vungle = "Vungle",
		AdColony = "AdColony",
		AdMob = "AdMob";
	}
}
