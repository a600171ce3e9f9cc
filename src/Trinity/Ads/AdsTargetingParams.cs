/*
 * Builds a dictionary of ad targeting values by querying InformationService for each key, adding
 * an entry only when that query succeeds. A user segment derived from the application guid is
 * always added. A comma-joined list of installed app codes is added from an XML cache file under
 * the persistent data path when that file exists. The static lock guards reads of that file.
 */
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using System.Threading;
using System.Text;
using System;
using UnityEngine;
using Trinity.Core.Information;

namespace Trinity.Ads
{
public class AdsTargetingParams
	{

		static object s_cacheLock = new object ();
		const string s_installedAppsCachePath = "information/installed_apps";

		/// <summary>
		/// Modulus for the segment hash, so segments fall in 0 to 9.
		/// </summary>
		static int numberOfUserSegments = 10;

		static void CacheInstalledApps (object state)
		{
			
		}

		private static string GetInstalledAppCachePath ()
		{
			return Path.Combine (Application.persistentDataPath, s_installedAppsCachePath);
		}

		/// <summary>
		/// Returns null when the cache file does not exist; otherwise deserializes a
		/// List&lt;InstalledApp&gt;, and a malformed file makes XmlSerializer throw
		/// InvalidOperationException to the caller.
		/// </summary>
		private static List<InstalledApp> LoadCacheOfInstalledApps ()
		{
			List<InstalledApp> output = null;
			string filePath = GetInstalledAppCachePath ();

			if (File.Exists (filePath)) {
				var deserializer = new XmlSerializer (typeof(List<InstalledApp>));

				lock (s_cacheLock) {
					using (TextReader textReader = new StreamReader (filePath)) {
						var readerSettings = new XmlReaderSettings ();
						// With no resolver, external resources referenced by the file are not
						// fetched.
						readerSettings.XmlResolver = null;

						using (XmlReader xmlReader = XmlReader.Create (textReader, readerSettings)) {
							output = deserializer.Deserialize (xmlReader) as List<InstalledApp>;
						}
					}
				}
			}

			return output;
		}

		/// <summary>
		/// Sums the UTF-16 code units of the application guid and takes the remainder by
		/// numberOfUserSegments; a failed guid query leaves segment 0. For example, "ab" gives 97 +
		/// 98 = 195, and 195 % 10 = 5.
		/// </summary>
		static int GenerateUserSegment ()
		{
			int segment = 0;
			string guid;

			if (InformationService.Instance.Query ("application.guid", out guid)) {
				char[] chars = guid.ToCharArray ();

				for (int i = 0; i < guid.Length; ++i)
					segment += chars [i];

				segment %= numberOfUserSegments;
			}

			return segment;
		}

		/// <summary>
		/// Same hash as the parameterless overload but on a supplied guid; null or empty gives 0.
		/// </summary>
		public static int GenerateUserSegment (string guid)
		{
			int segment = 0;

			if (!string.IsNullOrEmpty (guid)) 
			{
				char[] chars = guid.ToCharArray ();

				for (int i = 0; i < guid.Length; ++i)
					segment += chars [i];

				segment %= numberOfUserSegments;
			}

			return segment;
		}

		public static Dictionary<string, string> GenerateTargetingParams ()
		{
			// The cache work item runs on a thread-pool thread with the cache path as its state;
			// the load further down does not wait for it.
			ThreadPool.QueueUserWorkItem (CacheInstalledApps, GetInstalledAppCachePath ());

			var service = InformationService.Instance;

			var targetingParams = new Dictionary<string, string> ();

			Util.Log("[AdTargetingParams] GenerateTargetingParams() -> application.launch_count");
			long launchCount = 0;
			Util.Log("[AdTargetingParams] GenerateTargetingParams() -> application.launch_count -> about to invoke query");
			// Each query leaves its out value at default and returns false for an unknown key or a
			// value of another type, and that parameter is then omitted.
			bool launchCountSucess = service.Query ("application.launch_count", out launchCount);
			Util.Log("[AdTargetingParams] GenerateTargetingParams() -> application.launch_count -> query returned " + launchCountSucess);
			if (launchCountSucess) {
				Util.Log("[AdTargetingParams] GenerateTargetingParams() -> application.launch_count -> query returned true");
				string logLaunchCountStr = launchCount.ToString();
				Util.Log("[AdTargetingParams] GenerateTargetingParams() -> application.launch_count = " + logLaunchCountStr);
				targetingParams.Add ("sessions", launchCount.ToString ());
			}


			Util.Log("[AdTargetingParams] GenerateTargetingParams() -> application.time_elapsed_since_last_launch");
			long timeElapsedSinceLastLaunchMSec;
			if (service.Query ("application.time_elapsed_since_last_launch", out timeElapsedSinceLastLaunchMSec)) {
				// Integer division by 86,400,000 ms truncates to whole days: 172,800,000 ms gives
				// 2, and 1.9 days gives 1.
				long timeElapsedSinceLastLaunchDay = timeElapsedSinceLastLaunchMSec / (24 * 60 * 60 * 1000);
				targetingParams.Add ("lastplay", timeElapsedSinceLastLaunchDay.ToString ());
			}

			Util.Log("[AdTargetingParams] GenerateTargetingParams() -> application.version");
			string version;
			if (service.Query ("application.version", out version))
				targetingParams.Add ("version", version);

			Util.Log("[AdTargetingParams] GenerateTargetingParams() -> application.storefront");
			string store;
			if (service.Query ("application.storefront", out store))
				targetingParams.Add ("store", store);

			Util.Log("[AdTargetingParams] GenerateTargetingParams() -> application.language_code");
			string language;
			if (service.Query ("locale.language_code", out language))
				targetingParams.Add ("lang", language);

			Util.Log("[AdTargetingParams] GenerateTargetingParams() -> application.screenwidth");
			int displayX;
			if (service.Query ("hw.display.width", out displayX))
				targetingParams.Add ("screen_w", displayX.ToString ());

			Util.Log("[AdTargetingParams] GenerateTargetingParams() -> application.screenheight");
			int displayY;
			if (service.Query ("hw.display.height", out displayY))
				targetingParams.Add ("screen_h", displayY.ToString ());

			Util.Log(("[AdTargetingParams] GenerateTargetingParams() -> Generating UserSegment"));
			int segment = GenerateUserSegment ();

			targetingParams.Add ("segment", segment.ToString ());

			var installedApps = LoadCacheOfInstalledApps ();
			if (installedApps != null) {
				var installedAppCodeString = new StringBuilder ();

				foreach (var app in installedApps) {
					if (app.isInstalled) {
						installedAppCodeString.Append (app.appCode);
						installedAppCodeString.Append (',');
					}
				}

				// Every code is followed by a comma and the last is trimmed, so codes A and B give
				// "A,B"; with none installed the key is left out.
				string installedAppCode = installedAppCodeString.ToString ().TrimEnd (',');

				if (installedAppCode.Length > 0) {
					targetingParams.Add ("install", installedAppCode);
				}
			}
			return targetingParams;
		}
	}
}
