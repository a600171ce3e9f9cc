/*
 * Adapts the iOS game-center bridge to the IGameHub base class. The constructor subscribes to the
 * bridge's login event. Login stores the caller's callback, then either reports success at once
 * when the player is already authenticated or asks the bridge to log in. HandleOnLoginCallback
 * turns each bridge status into a success flag and an error string, and passes failure errors to
 * ProcessError, which can move State to Disabled. Id, Alias and the login flags are read straight
 * from the bridge, and RemoveEvents, also run by the finalizer, unsubscribes from the event.
 */
using System;
using System.Collections.Generic;

namespace GameHub {
public class JuneGameCenter:IGameHub {
		private const string ERROR_CODE_KEY = "code";
		private const string ERROR_DOMAIN_KEY = "domain";
		private const string ERROR_DESCRIPTION_KEY = "description";
		private const string ERROR_DOMAIN_VALUE_DISABLED = "GKErrorDomain";
		private const int ERROR_CODE_VALUE_DISABLE = 2;

		/// <summary>
		/// Holds the callback from the most recent Login; every later bridge login event is
		/// reported to it.
		/// </summary>
		private Action<bool, string> _loginCallback;

		public JuneGameCenter (Action<string, Action<Player>> fetchPlayer, Func<string> fetchId):base(fetchPlayer, fetchId){
				Util.Log ("[JuneGameCenter] - Ctor");
				State = GameHubState.LoggedOut;
				JuneGameCenterBridge.OnLoginCallback += HandleOnLoginCallback;
		}

		//IOS
		public override GameHubType Type {
				get {
						return GameHubType.GameCenterIOS;
				}
		}

		public override string Id {
				get {
						return JuneGameCenterBridge.PlayerId;
				}
		}

		public override string Alias {
				get {
						return  JuneGameCenterBridge.PlayerAlias;
				}
		}

		public override bool IsLoggedIn {
				get {
						return JuneGameCenterBridge.IsAuthenticated;
				}
		}

		public override bool IsLoginViewPresent {
				get {
						return JuneGameCenterBridge.IsLoginViewPresent;
				}
		}

		protected override void Login (Action<bool, string> callback)
		{
				// A repeated Login during LoggingIn is dropped only when IgnoreGameCenter is set;
				// otherwise each call restarts login and replaces the stored callback.
				if (GameHubManager.IgnoreGameCenter && State == GameHubState.LoggingIn) {
						return; // already logging in
				}

				State = GameHubState.LoggingIn;
				Util.Log ("[JuneGameCenter] - Login");

				_loginCallback = callback;

				Util.Log ("[JuneGameCenter] - Login calling authenticate");
				// When already authenticated, the handler runs synchronously, so the callback
				// receives (true, empty) before Login returns.
				if(JuneGameCenterBridge.IsAuthenticated)
				{
						HandleOnLoginCallback(JuneGameCenterBridge.GCLoginStatus.Success);
				}else{
						JuneGameCenterBridge.Login();  
				}
		}


		public override void Logout ()
		{
				base.Logout ();
		}

		public override void PersistDataLocally ()
		{
        GameHubManager.SetGameCenterValuesInKeyChain(Id, Alias);
		}

		public override void ShowLoginView ()
		{
				JuneGameCenterBridge.ShowLoginView ();

		}

		~JuneGameCenter(){
				RemoveEvents ();
		}

		public void RemoveEvents(){
				JuneGameCenterBridge.OnLoginCallback -= HandleOnLoginCallback;
		
		}

		private void HandleOnLoginCallback (JuneGameCenterBridge.GCLoginStatus gcStatus){
        bool success = false;
        string error = String.Empty;
        if (gcStatus == JuneGameCenterBridge.GCLoginStatus.Success) {
            success = true;
            error = String.Empty;
        } else if (gcStatus == JuneGameCenterBridge.GCLoginStatus.LoginViewPresent) {
            // A visible login view is reported as failure with an empty error string.
            success = false;
            State = GameHubState.LoginViewPresent;
        } else {
            success = false;
            error = JuneGameCenterBridge.GetLastError();
            Util.Log("[JuneGameCenter] - Processing error now" + error);
            ProcessError(error);    
        }
        // Null only when a bridge event arrives before any Login call.
        if (_loginCallback != null) {
            _loginCallback(success, error);
        }

    }

		/// <summary>
		/// State changes only for code 2 in domain GKErrorDomain; empty, unparsable or other errors
		/// leave it as it was.
		/// </summary>
		public void ProcessError(string errorStr) {
				object errorDictionary;
				if(!String.IsNullOrEmpty(errorStr) && SimpleJson.SimpleJson.TryDeserializeObject(errorStr, out errorDictionary)) {
						IDictionary<string, object> errorDict = errorDictionary as IDictionary<string, object>;
						if(errorDict != null &&
								errorDict.ContainsKey (ERROR_CODE_KEY) &&
								errorDict.ContainsKey (ERROR_DOMAIN_KEY)) {

								// ToString lets a JSON number or numeric text both parse, for
								// example 2 becomes "2" and then 2; non-numeric text throws here.
								int code = Int32.Parse (errorDict[ERROR_CODE_KEY].ToString ());
								string domain = errorDict [ERROR_DOMAIN_KEY] as string;
								if(code == ERROR_CODE_VALUE_DISABLE && ERROR_DOMAIN_VALUE_DISABLED == domain) {
										// Game center (this game) disabled.
										State = GameHubState.Disabled;
								}
						}
				}
		}


} // end of class

}
