using System;
using System.Collections.Generic;

namespace June.VideoAds
{
	/// <summary>
	/// Shows a video ad from the first provider that has one ready.
	/// </summary>
	public static class VideoAdManager
	{
		static List<IVideoAdProvider> _Providers;

		public static void Initialize()
		{
			if( null != _Providers )
			{
				return;
			}
			_Providers = new List<IVideoAdProvider>
			{
				new UnityVideoAdProvider(),
				new VungleVideoAdProvider(),
				new AdColonyVideoAdProvider(),
				new AdMobVideoAdProvider()
			};
		}

		static IVideoAdProvider ReadyProvider
		{
			get
			{
				if( null == _Providers )
				{
					return null;
				}
				return _Providers.Find( p => p.IsSupported && p.IsInitialized && p.IsReady );
			}
		}

		public static bool IsReady
		{
			get { return null != ReadyProvider; }
		}

		/// <summary>
		/// Returns whether an ad started; the callback gets whether it was watched to the end.
		/// </summary>
		public static bool Show( Action<bool> callback )
		{
			IVideoAdProvider provider = ReadyProvider;
			if( null == provider )
			{
				return false;
			}
			Util.Log( "[VideoAdManager] Show " + provider.ProviderName );
			provider.ShowAd( null, callback );
			return true;
		}
	}
}
