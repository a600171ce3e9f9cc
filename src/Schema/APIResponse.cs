/*
 * Holds, as string constants, the keys by which fields of the backend's results are looked up. The
 * keys of the InApp and InGame results sit in their own nested classes. A key's string value, not
 * its member name, is what must match the backend.
 */
namespace Schema
{
	/// <summary>
	/// Names of the fields in the backend's results.
	/// </summary>
	public class APIResponse
	{
		/// <summary>
		/// Being const, each key is copied into the code that uses it when that code is built, so a
		/// changed value only takes effect once the callers are built again.
		/// </summary>
		public static class ResultFields
		{
			public const string Accepted = "accepted";
			public const string AlreadyExists = "already_exists";
			public const string AmountValue = "amount";
			public const string AutoLogin = "auto_login";
			public const string Claimed = "claimed";
			public const string Created = "created";
			public const string CurrencyType = "currency_type";
			public const string CurrencyValue = "currency_value";
			public const string Data = "data";
			public const string Exists = "exists";
			public const string Facebook = "facebook";
			public const string FriendRequests = "friend_requests";
			public const string Friends = "friends";
			public const string GameCenter = "game_center";
			public const string Gift = "gift";
			public const string Gifts = "gifts";
			public const string GooglePlay = "google_play";
			public const string InApp = "in_app";
			public const string InGame = "in_game";
			public const string Invited = "invited";
			public const string Killed = "killed";
			public const string LeaderBoard = "leaderboard";
			public const string League = "league";
			public const string Message = "msg";
			public const string NotFound = "not_found";
			public const string Offers = "offers";
			public const string Player = "player";
			public const string PlayerStats = "player_stats";
			public const string RaceRequests = "race_requests";
			public const string Removed = "removed";
			public const string Requests = "requests";
			public const string Rewards = "rewards";
			/// <summary>
			/// ServerTimeStamp and TimeStamp are two different keys, "server_ts" and "ts", so
			/// reading with one of them never finds the other's field.
			/// </summary>
			public const string ServerTimeStamp = "server_ts";
			public const string SessionId = "session_id";
			public const string Status = "status";
			public const string TimeStamp = "ts";
			public const string Unlocked = "unlocked";
			public const string Updated = "updated";
			public const string Updates = "updates";
			public const string Username = "username";
			public const string Valid = "valid";
			public const string Version = "vr";

			/// <summary>
			/// Success here and Success in InGameFields are the same string; the nested class only
			/// tells which result the key belongs to.
			/// </summary>
			public static class InAppFields
			{
				public const string Fraud = "fraud";
				public const string Success = "success";
			}

			public static class InGameFields
			{
				public const string Success = "success";
				public const string Cards = "cards";
			}
		}
	}
}
