using UnityEngine;
using System;

public class Crashlytics {
	private const string UNITY_PLAYER_CLASS = "com.unity3d.player.UnityPlayer";
	private const string UNITY_PLAYER_CLASS_CURRENT_ACTIVITY = "currentActivity";
	
	private const string CRASHLYTICS_CLASS = "com.crashlytics.android.Crashlytics";
	private const string CRASHLYTICS_CLASS_START = "start";
	
	static AndroidJavaClass _CrashlyticsClass = null;
	
	
	public static void Initialize(){
	#if UNITY_ANDROID
		try{
			Debug.Log("[CRASHLYTICS] Getting UnityPlayer Class");
			using (AndroidJavaClass _UnityPlayerClass = new AndroidJavaClass(UNITY_PLAYER_CLASS)) {
				if(_UnityPlayerClass != null){
					Debug.Log("[CRASHLYTICS] Getting CurrentActivity");
					using (AndroidJavaObject _CurrentActivity = _UnityPlayerClass.GetStatic<AndroidJavaObject>(UNITY_PLAYER_CLASS_CURRENT_ACTIVITY)){
				    	Debug.Log("[CRASHLYTICS] Getting Crashlytics Class");
				    	_CrashlyticsClass = new AndroidJavaClass(CRASHLYTICS_CLASS);
						if((_CrashlyticsClass != null) && ( _CurrentActivity != null)){
							Debug.Log("[CRASHLYTICS] Crashlytics Start");
							_CrashlyticsClass.CallStatic(CRASHLYTICS_CLASS_START,_CurrentActivity);
						}
					}
				}
			}
			
		}catch( Exception e){
			Debug.Log("[CRASHLYTICS] ERROR: "+e.ToString());
			Debug.LogException(e);
		}
	#endif
	}
}
