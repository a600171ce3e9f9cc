/*
 * AdMob video ad provider built on the IVideoAdProvider base. It reports itself as supported,
 * marks itself initialized when constructed, and stores the caller's completion callback when an
 * ad is requested. Ad start and finish reach callers through the inherited FireOnAdStart and
 * FireOnAdEnd, which the private Handle methods call.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace June.VideoAds
{
	public class AdMobVideoAdProvider : IVideoAdProvider
	{
		#region Constants

		private const string APP_VERSION="1.0";

		private const string ANDROID_AD_UNIT_ID = "";
		private const string IOS_AD_UNIT_ID = "";
		private const string APP_ID = "";

		#endregion

		#region Fields

		private bool _IsInitialized;

		#endregion

		#region Constructor / Destructor

		public AdMobVideoAdProvider()
		{
			Debug.Log( "[AdMobVideoAdProvider] Ctor" );

			// Runs the override below, so _IsInitialized is true once construction finishes unless
			// base.Initialize throws.
			Initialize();
		}

		~AdMobVideoAdProvider()
		{
		}

		#endregion

		#region Properties

		public override string ProviderName
		{
			get { return "AdMob"; }
		}

		public override bool IsSupported
		{
			get
			{
				return true;
			}
		}

		public override bool IsInitialized
		{
			get { return _IsInitialized; }
		}

		public override bool IsReady
		{
			get { return AdColony.IsVideoAvailable(); }
		}

		#endregion

		#region Methods

		public override void Initialize()
		{
			base.Initialize();

			_IsInitialized = true;
		}

		public override void Initialize( IDictionary<string, object> config )
		{
			// Passes APP_VERSION and an empty string as the defaults; the string casts require
			// string values under these keys.
			string app_version = (string)GetParameterValue( config, "app_version", APP_VERSION );
			string app_id = (string)GetParameterValue( config, "app_id", string.Empty );
		}

		public override void ShowAd( IDictionary<string, object> config, System.Action<bool> callback )
		{
			Debug.Log( "[AdMobVideoAdProvider] ShowAd" );
			_OnAdEndCallback = callback;
		}

		private void HandleOnVideoStarted()
		{
			Debug.Log( "[AdMobVideoAdProvider] HandleOnVideoStarted" );

			FireOnAdStart();
		}

		private void HandleOnVideoFinished( bool ad_shown )
		{
			Debug.Log( "[AdMobVideoAdProvider] HandleOnVideoFinished ad_shown:" + ad_shown );

			// Passes the SDK's ad_shown flag straight through as the result.
			FireOnAdEnd( ad_shown );
		}

		private void HandleOnAvailabilityChange( bool available, string ad_unit_id )
		{
			Debug.Log( "[AdMobVideoAdProvider] HandleOnAvailabilityChange available:" + available +" ad_unit_id:" + ad_unit_id );
		}

		#endregion
	}
}
