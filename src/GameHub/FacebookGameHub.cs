/*
 * Signs the player in and out of Facebook by passing each call through to FacebookSDK.Instance.
 * The constructor hands its player-fetch and id functions to the base unchanged.
 */
using System;

namespace GameHub {
/// <summary>
/// Facebook sign-in over FacebookSDK. The id stored for the player is Player.FacebookId.
/// </summary>
public class FacebookGameHub:IGameHub {
		public FacebookGameHub (Action<string, Action<Player>> fetchPlayer, Func<string> fetchId):base(fetchPlayer, fetchId){
		}

		public override GameHubType Type {
				get { return GameHubType.Facebook; }
		}

		public override string Id {
				get { return FacebookSDK.Instance.UserId; }
		}

		public override string Alias {
				get { return FacebookSDK.Instance.UserName; }
		}

		public override bool IsLoggedIn {
				get { return FacebookSDK.Instance.IsLoggedIn; }
		}

		protected override void Login (Action<bool, string> callback)
		{
				FacebookSDK.Instance.Login (callback);
		}

		public override void Logout ()
		{
				// The SDK signs out before the base logout runs.
				FacebookSDK.Instance.Logout ();
				base.Logout ();
		}
}
}
