/*
 * A singleton component that stays across scene loads. On Awake it publishes itself as Instance,
 * sets the bootstrap flag and updates launch statistics stored in PlayerPrefs. It also keeps a
 * duplicate-free list of life-cycle listeners.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Trinity.Extensions;

namespace Trinity
{
public class TrinityPlatform : MonoBehaviour {
		static TrinityPlatform instance = null;
		const string launchCountKey = "TrinityLaunchCount";
		const long elapsedTimeInBackgroundConsidedLaunch = 300000; // 5 minutes in milsec
		const string lastLaunchTimeKey = "TrinityLastLaunchTimeKey";
		long launchCount;
		long elapsedTimeSinceLastLaunch;
		List<Core.ILifeCycleListner> lifeCycleListeners = new List<Core.ILifeCycleListner> ();


		public static TrinityPlatform Instance {
			get{ return instance;}
			private set { instance = value;}
		}

		public long LaunchCount { get { return launchCount;}}
		public long ElapsedTimeSinceLastLaunch { get { return elapsedTimeSinceLastLaunch;}}
		public long ElapsedTimeInBackground { get { return 0;}}

		/// <summary>
		/// Increments the stored launch count, then measures the gap since the previously saved UTC
		/// millisecond time. On first launch no time is stored, so the gap stays 0; with a stored
		/// 1,000 and a current 301,000 it is 300,000.
		/// </summary>
		void UpdateLaunchPersistentData ()
		{
			launchCount = PlayerPrefs.GetInt (launchCountKey, 0);
			++launchCount;
			PlayerPrefs.SetInt (launchCountKey, (int)launchCount);

			long currentTime = DateTime.UtcNow.Milliseconds();
			long timeElapsedSinceLastLaunch = 0;
			elapsedTimeSinceLastLaunch = 0;

			if (PlayerPrefs.HasKey (lastLaunchTimeKey)) {
				string lastLaunchTimeString = PlayerPrefs.GetString (lastLaunchTimeKey);
				timeElapsedSinceLastLaunch = System.Convert.ToInt64 (lastLaunchTimeString);
				elapsedTimeSinceLastLaunch = currentTime - timeElapsedSinceLastLaunch;
			}
			// Written only after the old value is read, or the computed gap would measure nothing.
			PlayerPrefs.SetString (lastLaunchTimeKey, currentTime.ToString ());
			PlayerPrefs.Save ();
		}

		void Awake ()
		{
			Instance = this;
			// Setting this in Awake stops TrinityPlatformBootStrap from creating a second platform
			// object.
			TrinityPlatformBootStrap.TrinityPlatformCreated = true;
			DontDestroyOnLoad (gameObject);
			UpdateLaunchPersistentData ();
		}

		public void AddLifeCycleListener (Core.ILifeCycleListner listener)
		{
			if (!lifeCycleListeners.Contains (listener))
				lifeCycleListeners.Add (listener);
		}

		public void RemoveLifeCycleListener (Core.ILifeCycleListner listener)
		{
			lifeCycleListeners.Remove (listener);
		}

		public void OnApplicationBecomeActive (string input)
		{
			
		}

		public void OnApplicationResignActive (string input)
		{
			
		}

		public void OnApplicationEnterForground (string input)
		{
			
		}

		public void OnApplicaitonExitForground (string input)
		{
			
		}
}
}
