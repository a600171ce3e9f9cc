/*
 * Connects the game hub to Google Play Games through GooglePlayGamesSDK, which handles sign-in,
 * sign-out, the player's identity, and achievements. The constructor hands its player-fetch and id
 * functions to the base unchanged.
 */
using System;

namespace GameHub {
/// <summary>
/// Google Play Games sign-in and achievements over GooglePlayGamesSDK. The id stored for the
/// player is PlayerProfile.GooglePlayId.
/// </summary>
public class GooglePlayGameHub:IGameHub {
		public GooglePlayGameHub (Action<string, Action<Player>> fetchPlayer, Func<string> fetchId):base(fetchPlayer, fetchId){
		}

		public override GameHubType Type {
				get { return GameHubType.GooglePlayGames; }
		}

		public override string Id {
				get { return GooglePlayGamesSDK.PlayerId; }
		}

		public override string Alias {
				get { return GooglePlayGamesSDK.PlayerAlias; }
		}

		public override bool IsLoggedIn {
				get { return GooglePlayGamesSDK.IsAuthenticated; }
		}

		protected override void Login (Action<bool, string> callback)
		{
				GooglePlayGamesSDK.Authenticate (callback);
		}

		public override void Logout ()
		{
				// The SDK signs out first, so the base logout runs after the SDK session has
				// ended.
				GooglePlayGamesSDK.SignOut ();
				base.Logout ();
		}

		public override void PersistDataLocally ()
		{
				// Copies the id as it reads at the time of the call, so this only stores a
				// player's id after sign-in has succeeded.
				PlayerProfile.GooglePlayId = Id;
		}

		public override void UnlockAchievement (string achievementId)
		{
				GooglePlayGamesSDK.UnlockAchievement (achievementId);
		}

		public override void UpdateAchievement (string achievementId, float progress)
		{
				GooglePlayGamesSDK.IncrementAchievement (achievementId, progress);
		}

		public override void ShowAchievementsView ()
		{
				GooglePlayGamesSDK.ShowAchievementsUI ();
		}
}
}
