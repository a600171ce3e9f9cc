/*
 * Connects the Vungle plugin's static events to the IVideoAdProvider base: the constructor
 * subscribes four handlers and the finalizer removes them. Initialize() passes a null config to
 * the overload, which calls Vungle.init with the platform app ids. ShowAd stores the completion
 * callback before playAd. Started events raise FireOnAdStart, and viewed and ended events decide
 * the true or false result passed to FireOnAdEnd.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace June.VideoAds
{
	public class VungleVideoAdProvider : IVideoAdProvider
	{
		#region Constants

		const string ANDROID_APP_ID = "";

		const string IOS_APP_ID = "YOUR_VUNGLE_IOS_APP_ID";

		#endregion

		#region Fields

		bool _IsInitialized;

		#endregion

		#region Constructor / Destructor

		public VungleVideoAdProvider()
		{
			Util.Log( "[VungleVideoAdProvider] Ctor" );

			Vungle.onAdStartedEvent += HandleonAdStartedEvent;
			Vungle.onAdEndedEvent += HandleonAdEndedEvent;
			Vungle.onAdViewedEvent += HandleonAdViewedEvent;
			Vungle.onCachedAdAvailableEvent += HandleonCachedAdAvailableEvent;

			Initialize();
		}

		~VungleVideoAdProvider()
		{
			Vungle.onAdStartedEvent -= HandleonAdStartedEvent;
			Vungle.onAdEndedEvent -= HandleonAdEndedEvent;
			Vungle.onAdViewedEvent -= HandleonAdViewedEvent;
			Vungle.onCachedAdAvailableEvent -= HandleonCachedAdAvailableEvent;
		}

		#endregion

		#region Properties

		public override string ProviderName
		{
			get { return "Vungle"; }
		}

		public override bool IsSupported
		{
			get { return true; }
		}

		public override bool IsInitialized
		{
			get { return _IsInitialized; }
		}

		public override bool IsReady
		{
			get { return Vungle.isAdvertAvailable(); }
		}

		#endregion

		#region Methods

		public override void Initialize()
		{
			Initialize( null );
			// The flag is set as soon as Vungle.init returns, whether or not an ad is available
			// yet.
			_IsInitialized = true;
		}

		public override void Initialize( IDictionary<string, object> config )
		{
			string androidAppId = (string) GetParameterValue( config, "androidAppId", string.Empty );
			string iosAppId = (string) GetParameterValue( config, "iosAppId", IOS_APP_ID );

			Util.Log( "[VungleVideoAdProvider] Initialize android:" + androidAppId + " ios:" + iosAppId );
			Vungle.init( androidAppId, iosAppId );
		}

		public override void ShowAd( IDictionary<string, object> config, System.Action<bool> callback )
		{
			Util.Log( "[VungleVideoAdProvider] ShowAd" );
			_OnAdEndCallback = callback;

			// incentivized defaults to false and user to an empty string; the casts require a bool
			// and a string under these keys.
			var incentivized = (bool) GetParameterValue( config, "incentivized", false );
			var user = (string) GetParameterValue( config, "user", string.Empty );
			Vungle.playAd( incentivized, user );
		}

		#region Event Handlers

		private void HandleonAdViewedEvent( double watchedTime, double totalTime )
		{
			Util.Log( "[VungleVideoAdProvider] HandleonAdViewedEvent watched:" + watchedTime + " total:" + totalTime );

			// A partial view reports false, e.g. watchedTime 12 of totalTime 30. A full view, 30
			// of 30, fires nothing here.
			if( watchedTime < totalTime )
			{
				FireOnAdEnd( false );
			}
		}

		private void HandleonAdEndedEvent()
		{
			Util.Log( "[VungleVideoAdProvider] HandleonAdEndedEvent" );
			// The ended event always reports true.
			FireOnAdEnd( true );
		}

		private void HandleonAdStartedEvent()
		{
			Util.Log( "[VungleVideoAdProvider] HandleonAdStartedEvent" );
			FireOnAdStart();
		}

		private void HandleonCachedAdAvailableEvent()
		{
			Util.Log( "[VungleVideoAdProvider] HandleonCachedAdAvailableEvent" );
		}

		#endregion

		#endregion

	}
}
