/*
 * Adapts the Unity Ads Advertisement API to the IVideoAdProvider base. One ShowOptions object,
 * built in the constructor, turns every ad result into a true or false FireOnAdEnd. Support,
 * initialization and readiness are read straight from Advertisement.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Advertisements;

namespace June.VideoAds
{
	public class UnityVideoAdProvider : IVideoAdProvider
	{
		#region Constants

		const string APP_ID = "YOUR_UNITY_ADS_GAME_ID";
		const bool TEST_MODE = false;

		#endregion

		#region Fields

		ShowOptions _Options;

		#endregion

		#region Constructor / Destructor

		public UnityVideoAdProvider()
		{
			Util.Log( "[UnityVideoAdProvider] Ctor" );

			_Options = new ShowOptions
			{
				pause = false,
				resultCallback = result =>
				{
					Util.Log( "[UnityVideoAdProvider] ResultCallback result:" + result );
					// Failed and Skipped both count as not watched and report false; only Finished
					// reports true.
					switch( result )
					{
						case ShowResult.Failed:
						case ShowResult.Skipped:
							FireOnAdEnd( false );
							break;

						case ShowResult.Finished:
							FireOnAdEnd( true );
							break;
					}
				}
			};

			// Calls the inherited parameterless Initialize, since this class overrides only the
			// config overload.
			Initialize();
		}

		#endregion

		#region Properties

		public override string ProviderName
		{
			get { return "UnityAds"; }
		}

		public override bool IsSupported
		{
			get { return Advertisement.isSupported; }
		}

		public override bool IsInitialized
		{
			get { return Advertisement.isInitialized; }
		}

		public override bool IsReady
		{
			get { return Advertisement.isReady( null ); }
		}

		#endregion

		#region Methods

		public override void Initialize( IDictionary<string, object> config )
		{
			// Where Advertisement reports no support, nothing is initialized.
			if( IsSupported )
			{
				string app_id = (string) GetParameterValue( config, "appId", APP_ID );
				bool test_mode = (bool) GetParameterValue( config, "testMode", TEST_MODE );

				Util.Log( "[UnityVideoAdProvider] Initialize appId:" + app_id + " testMode:" + test_mode );
				Advertisement.allowPrecache = true;
				Advertisement.Initialize( app_id, test_mode );
			}
		}

		public override void ShowAd( IDictionary<string, object> config, System.Action<bool> callback )
		{
			Util.Log( "[UnityVideoAdProvider] ShowAd" );
			_OnAdEndCallback = callback;

			// zoneId defaults to null, the same value IsReady checks with.
			string zoneId = (string) GetParameterValue( config, "zoneId", null );
			Advertisement.Show( zoneId, _Options );
			// Start is signalled right after Show is called, not from an SDK event; the end
			// arrives later through the result callback.
			FireOnAdStart();
		}

		#endregion
	}
}
