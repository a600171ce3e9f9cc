/*
 * Creates the platform object and its ad handler only while the static flag is false, then
 * destroys only this component, leaving its GameObject in place.
 */
using UnityEngine;

namespace Trinity
{
	public class TrinityPlatformBootStrap : MonoBehaviour
	{
		public static bool TrinityPlatformCreated = false;

		void Awake ()
		{
			// TrinityPlatform.Awake sets this flag as its object is built, so later bootstraps
			// skip creation.
			if (!TrinityPlatformCreated) {
				var platformObj = new GameObject ("TrinityPlatform", typeof(TrinityPlatform));
				
				platformObj.AddComponent<DFPAdHandler>();
			}
			Destroy (this);
		}
	}
}
