/*
 * Wraps the AdColony SDK as a video ad provider. The constructor hooks AdColony's static events
 * and then initializes. Initialize(config) configures the SDK only when an app id and a zone list
 * are present, and ShowAd starts a video only after that. SDK start and finish events are
 * forwarded to the base start and end notifications, while availability changes are only logged.
 */
using System;
using System.Collections.Generic;
using Trinity;

namespace June.VideoAds {
    public class AdColonyVideoAdProvider : IVideoAdProvider {
        const string APP_ID = "";

        public AdColonyVideoAdProvider() {
            Util.Log("[AdColonyVideoAdProvider] Ctor");
            AdColony.OnVideoStarted     += HandleOnVideoStarted;
            AdColony.OnVideoFinished    += HandleOnVideoFinished;
            AdColony.OnAdAvailabilityChange += HandleOnAvailabilityChange;

            Initialize();
        }

        /// <summary>
        /// Set only by Initialize(config), which turns it off again on a failing configuration. It
        /// gates both IsReady and ShowAd.
        /// </summary>
        bool _IsInitialized = false;

        static string[] _ZoneIds = null;

        static string APP_VERSION {
            get {
                return NinjumpAPI.APP_VERSION.ToString("#.##");
            }
        }

        /// <summary>
        /// Replaces a null, empty or blank-first cache with a one-element array holding an empty
        /// string, so callers never get null. For example, null becomes {""}, whose length is 1.
        /// </summary>
        static string[] ZONE_IDS {
            get {
                if (null == _ZoneIds || 0 == _ZoneIds.Length || string.IsNullOrEmpty(_ZoneIds[0])) {
                    _ZoneIds = new string[] { string.Empty };
                }

                return _ZoneIds;
            }
        }

        public override string ProviderName {
            get {
                return "AdColony";
            }
        }

        public override bool IsSupported {
            get {
                return true;
            }
        }

        public override bool IsInitialized {
            get {
                return _IsInitialized;
            }
        }

        public override bool IsReady {
            get {
                if (false == _IsInitialized) {
                    return false;
                } else {
                    return AdColony.IsVideoAvailable();
                }

            }
        }


        /// <summary>
        /// Removes the three handlers that the constructor added to AdColony's static events.
        /// </summary>
        ~AdColonyVideoAdProvider() {
            AdColony.OnVideoStarted     -= HandleOnVideoStarted;
            AdColony.OnVideoFinished    -= HandleOnVideoFinished;
            AdColony.OnAdAvailabilityChange -= HandleOnAvailabilityChange;
        }

        public override void Initialize() {
            base.Initialize();
        }

        public override void Initialize(IDictionary<string, object> config) {
            // These casts throw InvalidCastException if config holds a value of another type under
            // that key.
            string app_version = (string)GetParameterValue(config, "app_version", APP_VERSION);
            string app_id = (string)GetParameterValue(config, "app_id", string.Empty);
            string[] zone_ids = (string[])GetParameterValue(config, "zone_ids", ZONE_IDS);

            Util.Log("[AdColonyVideoAdProvider] Initialize app_version:" + APP_VERSION + " app_id:"+ app_id + " zone_ids:"+ zone_ids);

            // The default zone list {""} passes the length check, so the app id decides. For
            // example, a config without app_id leaves it empty, and _IsInitialized becomes false.
            if ( (false == string.IsNullOrEmpty(app_id)) && (null != zone_ids) && (1 <= zone_ids.Length)) {
                AdColony.Configure(app_version, app_id, zone_ids);
                _IsInitialized = true;
            } else {
                _IsInitialized = false;
            }
        }

        /// <summary>
        /// When not configured, the callback gets false at once and is not stored. Otherwise it is
        /// kept in _OnAdEndCallback and the SDK video is started.
        /// </summary>
        public override void ShowAd(IDictionary<string, object> config, Action<bool> callback) {
            Util.Log("[AdColonyVideoAdProvider] ShowAd");
            if (false == _IsInitialized) {
                callback?.Invoke(false);
                return;
            }

            _OnAdEndCallback = callback;
            AdColony.ShowVideoAd();
        }

        void HandleOnVideoStarted() {
            Util.Log("[AdColonyVideoAdProvider] HandleOnVideoStarted");
            FireOnAdStart();
        }
        
        /// <summary>
        /// The SDK's ad_shown flag is passed straight to FireOnAdEnd.
        /// </summary>
        void HandleOnVideoFinished(bool ad_shown) {
            Util.Log("[AdColonyVideoAdProvider] HandleOnVideoFinished ad_shown:" + ad_shown);
            FireOnAdEnd(ad_shown);
        }

        void HandleOnAvailabilityChange(bool available, string zone_id) {
            Util.Log("[AdColonyVideoAdProvider] HandleOnAvailabilityChange available:" + available + " zone_id:"+zone_id);
        }
    }
}
