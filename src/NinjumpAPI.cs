/*
 * Wraps each call the game makes to its backend client, NinjumpDashAPIClient, in static methods.
 * Each method checks its preconditions, sends the request, checks that the response carries the
 * expected fields and passes typed results to the caller's callback. Responses fill shared static
 * state: the session id, the Player snapshot, friends, league, offers, rewards and server
 * availability. Part of that state is also written to LocalStorage so other code can read it. Most
 * session-bound calls first pass through CheckSession, which answers with default values and skips
 * the network when the profile is unregistered or no session id is held. Init runs the version
 * check and status ping, retries StartSession, and loads friends and offers only once a session
 * exists.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using SimpleJson;

public class NinjumpAPI
{
	/// <summary>
	/// Platform tag sent with session creation, registration, login, account linking, settings,
	/// offers, daily rewards and purchases.
	/// </summary>
	public const string DEVICE_TYPE = "android";
	/// <summary>
	/// Fallback for DATA_VERSION when LocalStorage returns 0 for that key.
	/// </summary>
	public const int _DATA_VERSION = 1;
	/// <summary>
	/// Fallback for CURRENT_DATA_VERSION_GAME_ELEMENTS when the stored value is 0.
	/// </summary>
	private const int _DATA_VERSION_GAME_ELEMENTS = 1;
	/// <summary>
	/// Fallback for CURRENT_DATA_VERSION_PLAYER_LEVELS when the stored value is 0.
	/// </summary>
	private const int _DATA_VERSION_PLAYER_LEVELS = 1;
	
	/// <summary>
	/// Passed to League.SetReminderFor whenever a fetched or created league's id differs from the
	/// stored league notification id.
	/// </summary>
	public const double LEAGUE_REMINDER_TIME_IN_MINUTES = 120d;

	/// <summary>
	/// Set by RaiseOnSessionConflict so the conflict event fires once per lost session. Only the
	/// SessionId setter clears it, and only when it stores a non-empty id.
	/// </summary>
	public static bool IsSessionConflicted = false;
	
	// Session Received Info
	private static DateTime _SessionReceivedTime = DateTime.MinValue;
	/// <summary>
	/// Null means no session, and IsSessionValid tests only this field. ClearSession, Logout and
	/// both the expired and conflict raisers reset it. The private SessionId setter is the only
	/// path that also updates the receive time and the conflict flag.
	/// </summary>
	private static string _SessionId = null;
	
	// Player Data - Keep User Login Information
	private static Player _Player = null;

	/// <summary>
	/// Backing store for MedalsCount. UpdatePlayerValues copies it from PlayerStat.Medals, and
	/// RaceGetCallToAction adds a race's medals to it to build the total it sends.
	/// </summary>
	private static int _MedalsCount;
	
	// Friends Collection - Store User Friends
	private static FriendsCollection _Friends;
	
	/// <summary>
	/// Holds the number of the most recent StartSession request. A response is applied only if no
	/// request with a higher number has started since, so an earlier reply that arrives late cannot
	/// overwrite a newer session or player.
	/// </summary>
	private static int _LastSessionRequestNumber = 0;
	/// <summary>
	/// Last name returned by GetRandomUsername. It starts empty and becomes null if a fetch fails,
	/// because the failure default is stored as well.
	/// </summary>
	public static string RandomUserName = string.Empty;
	/// <summary>
	/// Invoked by GetRandomUsername with every fetched name, including null on failure, before the
	/// per-call callback runs.
	/// </summary>
	public static Action<string> OnRandomUserNameFetched;

	#region "EVENTS"
	
	// On Session Received Event
	public static event System.Action OnSessionReceived
	{
		// A handler already in the invocation list is ignored, so subscribing the same delegate
		// twice still runs it once per raise. The null check comes first because GetInvocationList
		// cannot be called on an empty event.
		add
		{
			if(_OnSessionReceived == null || !_OnSessionReceived.GetInvocationList().Contains(value))
			{
				_OnSessionReceived += value;	
			}
		}
		// Plain delegate removal; removing a handler that was never added changes nothing.
		remove
		{
			_OnSessionReceived -= value;
		}
	}
	/// <summary>
	/// Private backing event behind OnSessionReceived; only RaiseSessionReceivedEvent invokes it.
	/// </summary>
	private static event System.Action _OnSessionReceived;
	
	// On Session Expired Event
	public static event System.Action OnSessionExpired
	{
		// Same duplicate-ignoring subscription as OnSessionReceived.
		add
		{
			// The null test must precede GetInvocationList, which is not available on an event
			// with no handlers.
			if(_OnSessionExpired == null || !_OnSessionExpired.GetInvocationList().Contains(value))
			{
				_OnSessionExpired += value;	
			}
		}
		remove
		{
			_OnSessionExpired -= value;
		}
	}
	/// <summary>
	/// Private backing event behind OnSessionExpired; invoked only by RaiseSessionExpiredEvent
	/// after the session id is cleared.
	/// </summary>
	private static event System.Action _OnSessionExpired;
	
	// On Session Conflict Event
	public static event System.Action OnSessionConflict
	{
		// Same duplicate-ignoring subscription as OnSessionReceived.
		add
		{
			if(_OnSessionConflict == null || !_OnSessionConflict.GetInvocationList().Contains(value))
			{
				_OnSessionConflict += value;	
			}
		}
		remove
		{
			_OnSessionConflict -= value;
		}
	}
	/// <summary>
	/// Private backing event behind OnSessionConflict; invoked at most once per lost session
	/// because of IsSessionConflicted.
	/// </summary>
	private static event System.Action _OnSessionConflict;
	
	// On Friends Collection Updated Event
	public static event System.Action<FriendsCollection> OnFriendsUpdated
	{
		// Same duplicate-ignoring subscription as the session events.
		add
		{
			if(_OnFriendsUpdated == null || !_OnFriendsUpdated.GetInvocationList().Contains(value))
			{
				_OnFriendsUpdated += value;	
			}
		}
		remove
		{
			_OnFriendsUpdated -= value;
		}
	}
	/// <summary>
	/// Private backing event behind OnFriendsUpdated; it receives the current Friends collection.
	/// </summary>
	private static event System.Action<FriendsCollection> _OnFriendsUpdated;

	// On New Version Of App Available - For forcing user to update
	public static event System.Action OnNewVersionAvailable;
	
	/// <summary>
	/// Unlike the events above, this event and the ones below use default subscription, so a
	/// handler added twice runs twice. This one receives the message Status chose when the server
	/// is not reported as OK.
	/// </summary>
	public static event System.Action<string> OnServerUnavailable;

	/// <summary>
	/// Raised by StartSession after PlayerProfile.LogoutAndClearAll, when the server flags the
	/// username as not found.
	/// </summary>
	public static event System.Action OnPlayerNotFound;

	/// <summary>
	/// Raised only through RaiseOnFriendsStatusUpdated, with a single username.
	/// </summary>
	public static event System.Action<string> OnFriendsStatusUpdated;
	#endregion

	#region PLAYER AND APP DETAILS
	
	// Gets the App Version
	public static float APP_VERSION
	{
		// Reads the bundle version string on each access and parses it as a float. For example,
		// "1.2" yields 1.2, while a string with two dots such as "1.2.3" fails to parse and yields
		// 0.
		get
		{
			float version = 0;
			string versionString = "1.2";

			versionString = Etcetera.GetBundleVersion();
			
			float.TryParse(versionString, out version);
			return version;
		}
	}

	// Gets latest date version available for game
	static int DATA_VERSION 
	{
		// LocalStorage returns 0 both when the key holds 0 and when nothing is stored, and either
		// case maps to the constant. For example, a stored 4 returns 4 and an unset key returns 1.
		// Sent to the server by GetUpdates.
		get
		{
			int version = LocalStorage.Instance.GetInt(LocalStorageKeys.DATA_VERSION);
			return version == 0 ? _DATA_VERSION : version;
		}
	}
	
	public static int CURRENT_DATA_VERSION_GAME_ELEMENTS
	{
		// Same rule as DATA_VERSION: a stored 0 reads back as _DATA_VERSION_GAME_ELEMENTS.
		get
		{
			int version = LocalStorage.Instance.GetInt(LocalStorageKeys.DATA_VERSION_GAME_ELEMENT);
			return version == 0 ? _DATA_VERSION_GAME_ELEMENTS : version;
		}
	}
	
	/// <summary>
	/// Persists the version for later reads; storing 0 makes the getter report the default of 1
	/// again.
	/// </summary>
	public static void SetCurrentDataVersionForGameElements(int version)
	{
		LocalStorage.Instance.SetInt(LocalStorageKeys.DATA_VERSION_GAME_ELEMENT, version);
	}
	
	public static int CURRENT_DATA_VERSION_PLAYER_LEVELS
	{
		// Same rule: a stored 0 reads back as _DATA_VERSION_PLAYER_LEVELS.
		get
		{
			int version = LocalStorage.Instance.GetInt(LocalStorageKeys.DATA_VERSION_PLAYER_LEVEL);
			return version == 0 ? _DATA_VERSION_PLAYER_LEVELS : version;
		}
	}
	
	/// <summary>
	/// Persists the player-level data version; 0 reads back as the default.
	/// </summary>
	public static void SetCurrentDataVersionForPlayerLevels(int version)
	{
		LocalStorage.Instance.SetInt(LocalStorageKeys.DATA_VERSION_PLAYER_LEVEL, version);
	}
	
	// Gets Last Update No
	public static int UPDATE_NO
	{
		// Read from the "update_no" key and sent with GetUpdates; this class never writes that
		// key.
		get
		{
			return LocalStorage.Instance.GetIntOrDefault("update_no");
		}
	}
	
	#endregion
	
	#region EVENTS ACTIONS
	
	/// <summary>
	/// Invokes the de-duplicated private event only if it has at least one handler.
	/// </summary>
	private static void RaiseSessionReceivedEvent()
	{
		if(_OnSessionReceived != null)
		{
			_OnSessionReceived();
		}
	}
	
	/// <summary>
	/// The id is cleared before handlers run, so any handler that checks IsSessionValid already
	/// sees false.
	/// </summary>
	public static void RaiseSessionExpiredEvent()
	{
		_SessionId = null;
		
		if(_OnSessionExpired != null)
			_OnSessionExpired();
	}
	
	public static void RaiseOnSessionConflict()
	{
		// The id is cleared even when the event is suppressed. The event fires only while
		// IsSessionConflicted is false, so repeated conflicts notify once until a new session id
		// arrives through the SessionId setter.
		_SessionId = null;

		if(_OnSessionConflict != null && !IsSessionConflicted)
		{
			IsSessionConflicted = true;
			_OnSessionConflict();
		}
	}
	
	/// <summary>
	/// Passes the current Friends value, which is null after Logout or before the first successful
	/// GetPlayerFriends.
	/// </summary>
	public static void RaiseFriendsCollectionUpdated()
	{
		if(_OnFriendsUpdated != null)
		{
			_OnFriendsUpdated(Friends);
		}
	}
	
	/// <summary>
	/// The flag is set before handlers run, so they can read it. It is only ever set to true here,
	/// so it stays true for the rest of the process.
	/// </summary>
	public static void RaiseNewVersionAvailable()
	{
		IsNewVersionAvailable = true;

		if(OnNewVersionAvailable != null)
		{
			OnNewVersionAvailable();
		}
	}
	
	/// <summary>
	/// Called by Status with the message it chose whenever the server does not report OK.
	/// </summary>
	public static void RaiseServerUnavailable(string message)
	{
		if(OnServerUnavailable != null)
		{
			OnServerUnavailable(message);
		}
	}

	/// <summary>
	/// Forwards a username to OnFriendsStatusUpdated; nothing else in this class calls it.
	/// </summary>
	public static void RaiseOnFriendsStatusUpdated(string username)
	{
		if(OnFriendsStatusUpdated != null)
		{
			OnFriendsStatusUpdated(username);
		}
	}

	#endregion

	#region SESSION

	public static string SessionId
	{
		get
		{
			return _SessionId;	
		}
		// Every assignment clears ServerUnavailableMessage, even a null one, which makes
		// IsServerAvailable true. A non-empty id also clears the conflict flag and stamps
		// _SessionReceivedTime with local time. Assigning directly to _SessionId, as ClearSession
		// does, skips all of this.
		private set
		{
			_SessionId = value;
			ServerUnavailableMessage = null;

			if(!string.IsNullOrEmpty(_SessionId))
			{
				IsSessionConflicted = false;
				Util.Log("[SESSION RECEIVED]");
				_SessionReceivedTime = System.DateTime.Now;
			}
		}
	}
	
	/// <summary>
	/// Tests only whether an id is held locally. VerifySession is the call that asks the server
	/// whether the id still works.
	/// </summary>
	public static bool IsSessionValid
	{
		get
		{
			return !string.IsNullOrEmpty(_SessionId);	
		}
	}
	
	/// <summary>
	/// Unlike the setter, this leaves ServerUnavailableMessage and IsSessionConflicted untouched
	/// and raises no event. StartSession calls it before each request.
	/// </summary>
	public static void ClearSession()
	{
		_SessionId = null;
		_SessionReceivedTime = DateTime.MinValue;
	}

	#endregion
	
	#region PLAYER DATA
	
	/// <summary>
	/// UTC time of the last assignment to Player. It updates even when null is assigned.
	/// </summary>
	public static DateTime LastPlayerSyncTime 
	{
		get;
		private set;
	}
	
	public static Player Player
	{
		get
		{
			return _Player;	
		}
		// When the new player and its stats exist, the stats are first mirrored into LocalStorage
		// and the active league, then unlocked characters and colours are flagged. The sync time
		// is recorded in every case. Only writes through this property trigger these side effects.
		private set
		{
			_Player = value;
			if(_Player != null && _Player.PlayerStat != null)
			{
				UpdatePlayerValues(_Player.PlayerStat);
				UpdatePlayerCharacterValues(_Player);
			}

			LastPlayerSyncTime = System.DateTime.UtcNow;
		}
	}
	
	// Temp Fix to init player for tutorial
	public static void InitPlayerForTutorial()
	{
		var playerDictionary = new Dictionary<string, object>
		{
			{"un", "ninja"},
			{"pw", null},
			{"em", string.Empty},
			{"fbid", null},
			{"fbtk", null},
			{"gcid", null},
			{"nm", "Ninja"},
			{"gen", null},
			{"tz", 0d},
			{"uc", new List<object>{"IGR-001", "IGL-001-001", "IGR-002", "IGL-002-001", 
					"IGT-MGR-001", "IGT-MBR-001", "IGT-MIN-001", "IGT-MTH-001", "IGT-MSF-001",
					"IGT-APH-001", "IGT-AGH-001", "IGT-ALB-001", "IGT-AWN-001", "IGT-ALO-001"}},
			{"cd", new List<object>{}},
			{"cu", new List<object>{}},
			{"fu", new List<object>{}},
			{"tn", new List<object>{
				"IGT-MGR-001",
				"IGT-MBR-001",
				"IGT-MIN-001",
				"IGT-MTH-001",
				"IGT-MSF-001",
				"IGT-APH-001",
				"IGT-AGH-001",
				"IGT-ALB-001",
				"IGT-AWN-001",
				"IGT-ALO-001"
			}},
			{"id", "ninja"},
			{"jade", 15},
			{"coin", 500},
			{"md", 0},
			{"tr", 0},
			{"dt", 0},
			{"ht", 0},
			{"rt", 0},
			{"rw", 0},
			{"sh", "bronze"},
			{"xp", 0},
			{"ch", "IGR-001"},
			{"cl", "IGL-001-001"}
			
		};
		
		// Assigning through the property rather than _Player writes these starting stats and
		// unlocks into LocalStorage as well.
		Player = new Player(playerDictionary);
	}
	
	/// <summary>
	/// Default overload, which also forwards the stats to the active league.
	/// CreateLeagueForUsername uses the two-argument form to skip that step.
	/// </summary>
	static void UpdatePlayerValues(PlayerStat playerStat)
	{
		UpdatePlayerValues(playerStat, true);
	}

	/// <summary>
	/// Mirrors the medal count of the last stats passed to UpdatePlayerValues; it is 0 until then.
	/// </summary>
	public static int MedalsCount 
	{
		get
		{
			return _MedalsCount;
		}
		private set
		{
			_MedalsCount = value;
		}
	}

	/// <summary>
	/// Set by RaceGetCallToAction before it sends its request, so the value changes even when that
	/// request fails or is skipped.
	/// </summary>
	public static int LastRaceMedalsWon
	{
		get;
		private set;
	}
	
	/// <summary>
	/// Writes the current character, colour, medals, coins, jade, XP and race totals into
	/// LocalStorage keys. Other code such as PlayerProfile can then read them without a Player
	/// object. A null stat writes nothing.
	/// </summary>
	static void UpdatePlayerValues(PlayerStat playerStat, bool updateLeague)
	{
		if(playerStat != null)
		{
			LocalStorage.Instance.SetString("current_character", playerStat.CurrentCharacter);
			LocalStorage.Instance.SetString("current_character_color", playerStat.CurrentCharacterColour);
			LocalStorage.Instance.SetInt("current_medals", playerStat.Medals);
			MedalsCount = playerStat.Medals;
			LocalStorage.Instance.SetInt("coins", playerStat.Coins);
			LocalStorage.Instance.SetInt("jades", playerStat.Jade);
			LocalStorage.Instance.SetInt("current_xp", playerStat.XP);
			LocalStorage.Instance.SetInt("total_races", playerStat.RacesTotal);
			LocalStorage.Instance.SetInt("total_races_won", playerStat.RacesWon);
			
			// League stats are refreshed only when asked, when a league is held that has not
			// expired and has time left. For example, a league with 0 seconds remaining is skipped
			// even if HasExpired is false.
			if(updateLeague && League != null && !League.HasExpired)
			{
				if(League.TimeRemaining.TotalSeconds > 0)
				{
					League.UpdateOwnerStats(playerStat);
				}
			}
		}
	}
	
	/// <summary>
	/// Walks each unlocked content id and skips ids that GameElementManager does not know.
	/// Character-type elements get a purchased flag. For a matching character with colours, every
	/// colour's purchased state is written. Flags are only ever set here, never removed for ids
	/// missing from the list.
	/// </summary>
	static void UpdatePlayerCharacterValues(Player player)
	{
		if(player != null)
		{
			foreach(string gameElementId in player.UnlockedContent)
			{
				GameElement element = GameElementManager.GetGameElementById(gameElementId);
				
				if(element != null)
				{
					if(element.Type == "character")
					{
						// The key is "purchased_" plus the element id, so each character has its
						// own flag.
						LocalStorage.Instance.SetBool(string.Format("purchased_{0}", element.Id), true);
					}
					
					Character character = CharacterManager.GetCharacterById(gameElementId);
					
					if(character != null && character.Colors != null)
					{
						foreach (CharacterColor cc in character.Colors)
						{
							// Writes false as well as true, so a colour the server reports as not
							// purchased overwrites an earlier stored true.
							LocalStorage.Instance.SetBool(string.Format("purchased_color_{0}", cc.Id), cc.IsPurchased);
						}

						if(character.IsNew)
						{
							// Any unlocked character marked IsNew sets the "dont_show_store_badge"
							// flag to true.
							LocalStorage.Instance.SetBool("dont_show_store_badge", true);
						}
					}
				}
			}
		}
	}
	
	#endregion

	#region FRIENDS COLLECTION

	/// <summary>
	/// Replaced as a whole by GetPlayerFriends when the server returns a list; it is null before
	/// that and after Logout.
	/// </summary>
	public static FriendsCollection Friends
	{
		get
		{
			return _Friends;
		}
		private set
		{
			_Friends = value;
		}
	}

	#endregion

	#region VERSIONING

	/// <summary>
	/// Only RaiseNewVersionAvailable sets this, and only to true.
	/// </summary>
	public static bool IsNewVersionAvailable
	{
		get;
		private set;
	}

	#endregion

	#region "PING RESPONSES"

	/// <summary>
	/// Available means no message is stored. That is the case before any ping, after an OK ping and
	/// after any SessionId assignment.
	/// </summary>
	public static bool IsServerAvailable
	{
		get
		{
			return string.IsNullOrEmpty(ServerUnavailableMessage);
		}
	}

	/// <summary>
	/// Set by Status from each ping that carries a status field, and cleared by the SessionId
	/// setter.
	/// </summary>
	public static string ServerUnavailableMessage
	{
		get;
		private set;
	}

	#endregion

	#region "HOURLY REWARD"

	/// <summary>
	/// Set when GetHourlyReward builds a reward and cleared to null after a successful claim.
	/// Logout leaves it in place.
	/// </summary>
	public static HourlyReward HourlyReward
	{
		get;
		private set;
	}

	#endregion

	#region League

	/// <summary>
	/// Set by GetActiveLeague and CreateLeague when the server returns a league, and nulled by
	/// Logout. UpdatePlayerValues reads it to forward stats.
	/// </summary>
	public static League League
	{
		get;
		private set;
	}

	#endregion

	#region Offers

	/// <summary>
	/// Replaced only by a non-null offer list from GetOffers; a failed fetch keeps the previous
	/// list.
	/// </summary>
	public static List<Offer> Offers
	{
		get;
		private set;
	}

	#endregion

	#region Daily Rewards

	/// <summary>
	/// Set only when the calendar response has all four required fields. ClaimDailyRewards updates
	/// its claim status after a successful claim.
	/// </summary>
	public static DailyReward DailyRewards
	{
		get;
		private set;
	}

	#endregion

	#region "HELPER METHODS"
	/// <summary>
	/// "Logout" from session, this is expected to be nulled so that slow responses don't say
	/// we weren't logged in.
	/// </summary>
	public static void Logout()
	{
		// The in-memory session, player, friends, league, offers and daily rewards are dropped, so the
		// next player is shown none of them. The hourly reward is kept: each use fetches it again.
		_SessionId = null;
		_Player = null;
		_Friends = null;
		League = null;
		Offers = null;
		DailyRewards = null;
		_SessionReceivedTime = DateTime.MinValue;
	}

	/// <summary>
	/// Checks the API response status.
	/// </summary>
	/// <returns><c>true</c>, if API response status was checked, <c>false</c> otherwise.</returns>
	/// <param name="response">Response.</param>
	/// <param name="columnsToCheck">Columns to check.</param>
	static bool CheckAPIResponseStatus(APIResponse response, params string[] columnsToCheck)
	{
		// True only when the response exists, is not an error, and has every listed key. Checking
		// stops at the first missing key. For example, keys ("a","b") against a result holding
		// only "a" return false. If Result is null, the key checks are skipped and only IsError
		// decides.
		bool status = false;
		
		if(response != null && !response.IsError)
		{
			status = true;
			
			if(columnsToCheck != null && response.Result != null)
			{
				foreach (string columnToCheck in columnsToCheck)
				{
					status &= response.Result.ContainsKey(columnToCheck);
					
					if(!status)
						break;
				}
			}
		}
		
		return status;
	}
	
	/// <summary>
	/// Checks the API response if given type is returned and then get it.
	/// </summary>
	/// <returns>The API response and get.</returns>
	/// <param name="response">Response.</param>
	/// <param name="key">Key.</param>
	/// <typeparam name="J">The type that needs to be retrieved.</typeparam>
	private static J CheckAPIResponseAndGet<J>(APIResponse response, string key)
	{
		// Uses default(J) as the fallback: false for bool, 0 for long, null for reference types.
		return CheckAPIResponseAndGet<J>(response, key, default(J));
	}
	
	/// <summary>
	/// Checks the API response if given type is returned and then get it.
	/// </summary>
	/// <returns>The API response and get.</returns>
	/// <param name="response">Response.</param>
	/// <param name="key">Key.</param>
	/// <param name="defaultValue">Default value.</param>
	/// <typeparam name="J">The type that needs to be retrieved.</typeparam>
	private static J CheckAPIResponseAndGet<J>(APIResponse response, string key, J defaultValue)
	{
		// Returns the fallback unless the key is present and the value's runtime type matches J. A
		// boxed value type must match exactly, so a bool result is returned as is while a string
		// "true" gives the fallback.
		J objToReturn = defaultValue;
		
		if(CheckAPIResponseStatus(response, key))
		{
			if(response.Result[key] is J)
				objToReturn = (J) response.Result[key];
		}
		
		return objToReturn;
	}
	
	/// <summary>
	/// Gets the API response object and callback.
	/// </summary>
	/// <param name="response">Response.</param>
	/// <param name="key">Key.</param>
	/// <param name="callback">Callback.</param>
	/// <typeparam name="J">The 1st type parameter.</typeparam>
	private static void CheckAPIResponseGetObjAndCallback<J>(APIResponse response, string key, Action<J> callback)
	{
		// Parsing happens only when a callback exists. The callback always runs, with default(J)
		// on any failure, so callers cannot tell a false value from a failed request.
		if(callback != null)
		{
			J obj = CheckAPIResponseAndGet<J>(response, key);
			callback(obj);
		}
	}
	
	/// <summary>
	/// Checks the API response and get the the object to return.
	/// </summary>
	/// <returns>The API response get object.</returns>
	/// <param name="response">Response.</param>
	/// <param name="key">Key.</param>
	/// <param name="objConstructor">Object constructor.</param>
	/// <typeparam name="T">Type to be returned.</typeparam>
	/// <typeparam name="J">The currently returned type in the data.</typeparam>
	private static T CheckAPIResponseAndGet<T,J>(APIResponse response, string key, Func<J,T> objConstructor) where T : class where J : class
	{
		// The constructor runs only on non-null raw data of type J. A null result therefore means
		// an error response, a missing key or a wrong type, or a constructor that itself returned
		// null.
		T objToReturn = null;
		
		J returnedData = CheckAPIResponseAndGet<J>(response, key);
		
		if(returnedData != null)
		{
			objToReturn = objConstructor(returnedData);
		}
		
		return objToReturn;
	}
	
	/// <summary>
	/// Gets the API response object and callback.
	/// </summary>
	/// <param name="response">Response.</param>
	/// <param name="key">Key.</param>
	/// <param name="objConstructor">Object constructor.</param>
	/// <param name="callback">Callback.</param>
	/// <typeparam name="T">Type to be returned.</typeparam>
	/// <typeparam name="J">The currently returned type in the data.</typeparam>
	private static void CheckAPIResponseGetObjAndCallback<T,J>(APIResponse response, string key, Func<J,T> objConstructor, Action<T> callback) where T: class where J : class
	{
		// The callback always receives a value: the constructed object, or null on any failure.
		if(callback != null)
		{
			T obj = CheckAPIResponseAndGet<T,J>(response, key, objConstructor);
			callback(obj);
		}
	}
	
	/// <summary>
	/// Checks the session before contacting end point and return default value.
	/// </summary>
	/// <returns><c>true</c> if user is registered and session is valid, <c>false</c> otherwise.</returns>
	static bool CheckSession<T>(Action<T> callback, T defaultValue = default(T))
	{
		// Precondition gate for session-bound calls. On failure it logs, invokes the callback
		// synchronously with the default and returns false, so the caller must return without
		// invoking the callback again. On success the caller owns the callback.
		if(!PlayerProfile.IsRegistered || !IsSessionValid)
		{
			Util.Log("[NinjumpAPI] CheckSession Failed, skipping call to end-point.");
			
			if(callback != null)
			{
				callback(defaultValue);
			}
			
			return false;
		}
		
		return true;
	}
	
	/// <summary>
	/// Checks the session before contacting end point and return default values.
	/// </summary>
	/// <returns><c>true</c> if user is registered and session is valid, <c>false</c> otherwise.</returns>
	/// <param name="value1">Value 1.</param>
	/// <param name="value2">Value 2.</param>
	/// <typeparam name="T">The 1st type parameter.</typeparam>
	/// <typeparam name="U">The 2nd type parameter.</typeparam>
	static bool CheckSession<T,U>(Action<T,U> callback, T value1 = default(T), U value2 = default(U))
	{
		// Two-value form of the gate. For example, an Action<bool,string> callback receives
		// (false, null) when the check fails.
		if(!PlayerProfile.IsRegistered || !IsSessionValid)
		{
			Util.Log("[NinjumpAPI] CheckSession Failed, skipping call to end-point.");
			
			if(callback != null)
			{
				callback(value1, value2);
			}
			
			return false;
		}
		
		return true;
	}
	
	/// <summary>
	/// Checks the session before contacting end point and return default values.
	/// </summary>
	/// <returns><c>true</c> if user is registered and session is valid, <c>false</c> otherwise.</returns>
	/// <param name="value1">Value 1.</param>
	/// <param name="value2">Value 2.</param>
	/// <param name="value3">Value 3.</param>
	/// <typeparam name="T">The 1st type parameter.</typeparam>
	/// <typeparam name="U">The 2nd type parameter.</typeparam>
	/// <typeparam name="V">The 3rd type parameter.</typeparam>
	static bool CheckSession<T,U,V>(Action<T,U,V> callback, T value1 = default(T), U value2 = default(U), V value3 = default(V) )
	{
		// Three-value form; AcceptServerGift passes explicit defaults of false, null and 0.
		if(!PlayerProfile.IsRegistered || !IsSessionValid)
		{
			Util.Log("[NinjumpAPI] CheckSession Failed, skipping call to end-point.");
			
			if(callback != null)
			{
				callback(value1, value2, value3);
			}
			
			return false;
		}
		
		return true;
	}

	/// <summary>
	/// Runs method up to count times until one attempt reports success.
	/// </summary>
	public static void TryApiCall(int count, System.Action<int, Action<bool>> method)
	{
		TryApiCall(false, count, method);
	}

	static void TryApiCall(bool status, int count, System.Action<int, Action<bool>> method)
	{
		// Each attempt receives the remaining count after the decrement and a continuation to call
		// with its success flag. With count 3 the attempts see indexes 2, 1 and 0, and the chain
		// stops after index 0 or after the first success. An attempt that never calls the
		// continuation ends the chain.
		if(!status && count > 0)
		{
			Util.Log("[TryApiCall] " + status + " c:" + count);
			count--;
			// The decrement happens before the call, so index 0 marks the last attempt; Init
			// relies on this.
			method(count, (s) =>
			{
				TryApiCall(s, count, method);
			});
		}
	}
	#endregion

	#region INIT

	public static void Init(Action<bool> initCallback)
	{
		// Clears running jobs through JobManager, then starts the version check and status ping
		// without waiting for them.
		Util.Log("[INIT API] - Called Init");
		JobManager.KillAllJobs();
		
		VersionCheck();
		Status(null);
		
		// For an unregistered profile nothing further happens, and initCallback is never invoked.
		if(PlayerProfile.IsRegistered)
		{
			TryApiCall(3, (index, callback) =>
			{
				Util.Log("[INIT API] - Calling StartSession, Index-" + index);
				StartSession((sessionId, player) =>
				{
					Util.Log("[INIT API] - Calling Callback With " + (null != sessionId));
					// The retry continuation is told whether a session id came back; false
					// triggers another StartSession while attempts remain.
					callback(null != sessionId);

					// Results are applied on success or on the final attempt only, so a failed
					// early attempt just retries. This way initCallback runs once, with the
					// outcome of the last attempt that counts.
					if(sessionId != null || index == 0)
					{
						Util.IsInternetReachable = null != sessionId;
						
						if(IsSessionValid)
						{
							// Friends are loaded with no callback; the shared Friends collection
							// and OnFriendsUpdated carry the result.
							GetPlayerFriends(null);
							
							GetOffers( (offers) =>
							{
								if(offers != null)
								{
									foreach (Offer o in offers)
									{
										// Each offer's thumbnail is fetched or taken from the
										// cache, and any returned routine is wrapped in a Job so
										// it runs.
										var rt = ImageDownloader.DownloadOrGetCachedImage(o.ThumbnailImage, null);
										
										if(rt != null)
										{
											Job.Create(rt);
										}
									}
								}
							});
						}
						
						if(initCallback != null)
						{
							// Success requires both a session id and a player from the last
							// StartSession response.
							initCallback(sessionId != null && player != null);
						}
					}
				});
			});
		}
	}

	#endregion
    
	#region "Status"

	/// <summary>
	/// Pings the server and reports (available, message). The connection-failure text is used when
	/// the ping fails or lacks a status field.
	/// </summary>
	public static void Status(System.Action<bool, string> callback = null)
	{
		NinjumpDashAPIClient.StatusPing((response) =>
        {
			bool status = false;
			string message = "We could not connect to the server. Please check your connection.";
         
			if(CheckAPIResponseStatus(response, "status"))
			{
				string returnedCode = (string) response.Result["status"];

				// A "MM" status reports unavailable with the server's own message. "OK" reports
				// available with an empty message. Any other code keeps the connection-failure
				// text with status false.
				if(!string.IsNullOrEmpty(returnedCode) && returnedCode == "MM")
				{
					status = false;
					message = response.Message;
				}
				else if (!string.IsNullOrEmpty(returnedCode) && returnedCode == "OK")
				{
					status = true;
					message = string.Empty;
				}

				// Updated only when the response carried a status field, so a ping that never
				// arrives leaves the previous message in place.
				ServerUnavailableMessage = message;

				// Any result other than OK raises OnServerUnavailable, while the callback below
				// runs in every case.
				if(!status)
				{
					RaiseServerUnavailable(message);
				}
			}
            
			if(callback != null)
			{
				callback(status, message);
			}
        });
	}
	#endregion

	#region "VERSION CHECK"
	
	/// <summary>
	/// Compares the server's "vr" value, parsed as a float, with APP_VERSION. For example, "1.3"
	/// against a bundle "1.2" raises the event, and an equal or lower value does nothing. A value
	/// that does not parse is ignored.
	/// </summary>
	public static void VersionCheck()
	{
		NinjumpDashAPIClient.StatusVersion((response) =>
		{
			if(CheckAPIResponseStatus(response, "vr"))
			{
				Util.Log("[VERSION CHECK] " + response.Result["vr"].ToString());
				
				float version = APP_VERSION;

				if(float.TryParse(response.Result["vr"].ToString(), out version))
				{
					if(version > APP_VERSION)
					{
						RaiseNewVersionAvailable();
					}
				}
			}
		});
	}
	
	#endregion

	#region "SESSION Routines"

	/// <summary>
	/// Starts the session for player.
	/// </summary>
	/// <param name="callback">Callback.</param>
	public static Job StartSession(System.Action<string, Player> callback)
	{
		// The old session is cleared first, so IsSessionValid stays false for the whole request
		// and other calls pass through CheckSession's default path.
		ClearSession();

		// Each request takes a new number that the response handler compares with the last number
		// started.
		int sessionRequestNo = Util.GetRequestNumber();
		_LastSessionRequestNumber = sessionRequestNo;
		Util.Log(string.Format("[SESSION] Request {0} LastSessionRequestNo {1}", sessionRequestNo, _LastSessionRequestNumber));

		return NinjumpDashAPIClient.SessionCreate(
				PlayerProfile.Username, 
				SystemInfo.deviceUniqueIdentifier, 
				DEVICE_TYPE,
				(response) =>
				{
					Util.Log(string.Format("[SESSION] Response {0} LastSessionRequestNo {1}", sessionRequestNo, _LastSessionRequestNumber));

					// The session id and player are stored only when both keys are present.
					if(CheckAPIResponseStatus(response, Schema.APIResponse.ResultFields.SessionId, Schema.APIResponse.ResultFields.Player))
					{
						// Ignores responses to older requests. For example, if request 5 is
						// followed by request 6, then when 5's reply arrives the last number is 6,
						// and 5's data is discarded.
						if(_LastSessionRequestNumber <= sessionRequestNo)
						{
							if(response.Result[Schema.APIResponse.ResultFields.SessionId] is string)
							{
								SessionId = response.Result[Schema.APIResponse.ResultFields.SessionId] as string;
							}
							
							if(response.Result[Schema.APIResponse.ResultFields.Player] is IDictionary<string,object>)
							{
								Player = new Player(response.Result[Schema.APIResponse.ResultFields.Player] as IDictionary<string,object>);
							}
						}
					}

					// Checked even when the status check fails. A true not-found flag clears all
					// local profile data and raises OnPlayerNotFound.
					if(response != null && response.Result != null && response.Result.ContainsKey(Schema.APIResponse.ResultFields.NotFound) && (bool)response.Result[Schema.APIResponse.ResultFields.NotFound])
					{
						Debug.Log ("[SESSION] DELETING USER");
						PlayerProfile.LogoutAndClearAll();

						if(OnPlayerNotFound != null)
						{
							OnPlayerNotFound();
						}
					}
					
					if(callback != null)
					{
						// Passes the shared SessionId and Player, not this response's values.
						// After a discarded stale reply, the callback reports whatever the newer
						// request has stored so far.
						callback(SessionId, Player);
					}
					
					// Without a session, Status is pinged again so ServerUnavailableMessage and
					// OnServerUnavailable reflect the server state.
					if(IsSessionValid)
					{
						RaiseSessionReceivedEvent();
					}
					else
					{
						Status(null);
					}
				});
    }
	
	/// <summary>
	/// Checks whether session is still valid or not.
	/// </summary>
	/// <param name="callback">True if session is valid.</param>
	public static void VerifySession(System.Action<bool> callback)
	{
		// With no local id the answer is false and no request is sent. On this path the callback
		// is invoked without a null check, so it must not be null.
		if(!IsSessionValid)
		{
			callback(false);
			return;
		}
		
		NinjumpDashAPIClient.SessionCheck(
			PlayerProfile.Username, 
			SessionId, 
			(response) =>
			{
				// The callback receives the server's "Valid" bool, or false on any failure.
				CheckAPIResponseGetObjAndCallback<bool>(response, Schema.APIResponse.ResultFields.Valid, callback);
			});
	}
	
	/// <summary>
	/// Kills the session.
	/// </summary>
	/// <param name="callback">True if session is killed.</param>
	public static void KillSession(System.Action<bool> callback)
	{
		// Sends only the username, with no session gate, and leaves the local SessionId untouched
		// whatever the result.
		NinjumpDashAPIClient.SessionKill(PlayerProfile.Username, 
			(response) =>
			{
				CheckAPIResponseGetObjAndCallback<bool>(response, Schema.APIResponse.ResultFields.Killed, callback);
			});
	}

	#endregion
	
	#region "Player Routines"
	
	/// <summary>
	/// Checks the linked logins for given username. Callback returns the facebook, game center and google play status.
	/// </summary>
	/// <param name="username">Username.</param>
	/// <param name="callback">Callback.</param>
	public static void CheckLogins(string username, System.Action<bool, bool, bool> callback)
	{
		NinjumpDashAPIClient.PlayerCheckLogins(username,
			(response) =>
			{
				// Each flag stays false unless its key is present and holds a bool. IsError is not
				// checked, so any result dictionary is read.
				bool facebook = false;
				bool gameCenter = false;
				bool googlePlay = false;
				
				if(response != null && response.Result != null)
				{
					if(response.Result.ContainsKey(Schema.APIResponse.ResultFields.Facebook) && response.Result[Schema.APIResponse.ResultFields.Facebook] is bool)
					{
						facebook = (bool) response.Result[Schema.APIResponse.ResultFields.Facebook];
					}
					
					if(response.Result.ContainsKey(Schema.APIResponse.ResultFields.GameCenter) && response.Result[Schema.APIResponse.ResultFields.GameCenter] is bool)
					{
						gameCenter = (bool) response.Result[Schema.APIResponse.ResultFields.GameCenter];
					}
					
					if(response.Result.ContainsKey(Schema.APIResponse.ResultFields.GooglePlay) && response.Result[Schema.APIResponse.ResultFields.GooglePlay] is bool)
					{
						googlePlay = (bool) response.Result[Schema.APIResponse.ResultFields.GooglePlay];
					}
				}
				
				if(callback != null)
				{
					callback(facebook, gameCenter, googlePlay);
				}
			});
	}

	/// <summary>
	/// Checks for username. Callback indicates whether username exists or not.
	/// </summary>
	/// <param name="username">Username.</param>
	/// <param name="callback">If set to <c>true</c> callback if username exists.</param>
	public static void CheckIfUsernameExists(string username, System.Action<bool> callback)
	{
		// The username is lowercased before sending. A failed request reports false, the same
		// answer as a username that does not exist.
		NinjumpDashAPIClient.PlayerCheckForUsername(username.ToLower(), 
			(response) =>
			{
				CheckAPIResponseGetObjAndCallback<bool>(response, Schema.APIResponse.ResultFields.Exists, callback);
			});
	}

	public static void CheckIfUsernameAndDeviceExists(string username, System.Action<bool, bool> callback)
	{
		NinjumpDashAPIClient.PlayerCheckForUsernameAndDevice(username.ToLower(), SystemInfo.deviceUniqueIdentifier, DEVICE_TYPE,
		                                              (response) =>
		                                              {
			// The defaults are exists true and autoLogin false. A failed or invalid response
			// therefore reads as a taken name with no automatic login.
			bool exists = true;
			bool autoLogin = false;

			if(response != null && !response.IsError && response.IsResultValid) 
			{
				if(response.Result.ContainsKey(Schema.APIResponse.ResultFields.Exists))
				{
					exists = (bool)response.Result[Schema.APIResponse.ResultFields.Exists];
				}
				
				if(response.Result.ContainsKey(Schema.APIResponse.ResultFields.AutoLogin))
				{
					autoLogin = (bool)response.Result[Schema.APIResponse.ResultFields.AutoLogin];
				}
			}
			
			if(callback != null)
			{
				callback(exists, autoLogin);
			}
		});
	}
	
	/// <summary>
	/// Login checks if username and password is correct.
	/// </summary>
	/// <param name="username">Username.</param>
	/// <param name="password">Password.</param>
	/// <param name="callback">If set to <c>true</c> callback indicates if login was success.</param>
	public static void Login(string username, string password, System.Action<bool,Player> callback)
	{
		// Needs the Valid, SessionId and Player keys. A valid login stores the session and raises
		// OnSessionReceived before replacing Player, so those handlers still see the previous
		// player.
		NinjumpDashAPIClient.PlayerVerifyCredentials(username.ToLower(), password, SystemInfo.deviceUniqueIdentifier, DEVICE_TYPE,
		                                             (response) =>
		                                             {
			bool status = false;
			
			if(CheckAPIResponseStatus(response, Schema.APIResponse.ResultFields.Valid, Schema.APIResponse.ResultFields.SessionId, Schema.APIResponse.ResultFields.Player))
			{
				status = (bool) response.Result[Schema.APIResponse.ResultFields.Valid];
				
				if(status && response.Result[Schema.APIResponse.ResultFields.SessionId] is string)
				{
					SessionId = response.Result[Schema.APIResponse.ResultFields.SessionId] as string;
					RaiseSessionReceivedEvent();
				}

				if(status && response.Result[Schema.APIResponse.ResultFields.Player] is IDictionary<string,object>)
				{
					Player = new Player(response.Result[Schema.APIResponse.ResultFields.Player] as IDictionary<string,object>);
				}
			}
			
			if(callback != null)
			{
				// Reports the shared Player, which after a failed login is whatever player was
				// held before.
				callback(status, Player);
			}
		});
	}
	
	/// <summary>
	/// Forgots password for username.
	/// </summary>
	/// <param name="username">Username.</param>
	/// <param name="callback">Callback.</param>
	public static void ForgotPassword(string username, System.Action<bool> callback)
	{
		// Lowercases the username and reports the server's "Updated" bool, or false on failure.
		NinjumpDashAPIClient.PlayerForgotPassword(
			username.ToLower(), 
			(response) =>
			{
				CheckAPIResponseGetObjAndCallback<bool>(response, Schema.APIResponse.ResultFields.Updated, callback);
			});
	}

	/// <summary>
	/// Registers the specified username and name with the results of the first races.
	/// </summary>
	/// <param name="username">Username.</param>
	/// <param name="name">Name.</param>
	/// <param name="race1Pos">Race1 position.</param>
	/// <param name="race1XP">Race1 X p.</param>
	/// <param name="race2Pos">Race2 position.</param>
	/// <param name="race2XP">Race2 X p.</param>
	/// <param name="racesTotal">Races total.</param>
	/// <param name="callback">Callback.</param>
	public static void Register(string username, string name, int race1Pos, int race1XP, int race2Pos, int race2XP, int racesTotal, System.Action<bool> callback)
	{
		// The server receives the lowercased username while PlayerProfile stores it as typed.
		// Success needs the Created and SessionId keys and a true Created value. The Player key is
		// used only if it holds a dictionary. This path does not raise OnSessionReceived.
		NinjumpDashAPIClient.PlayerRegister(
			username.ToLower(),
			name,
			DEVICE_TYPE,
			SystemInfo.deviceUniqueIdentifier,
			race1Pos,
			race1XP,
			race2Pos,
			race2XP,
			racesTotal,
			(response) =>
			{
				bool status = false;
				
				if(CheckAPIResponseStatus(response, Schema.APIResponse.ResultFields.Created, Schema.APIResponse.ResultFields.SessionId))
				{
					status = (bool)response.Result[Schema.APIResponse.ResultFields.Created];
					
					if(status)
					{
						PlayerProfile.SetUserDetails(username);
					}

					if(status)
					{
						PlayerProfile.SetUserDetails(username);
					}
					
					if(status && response.Result[Schema.APIResponse.ResultFields.SessionId] is string)
					{
						SessionId = response.Result[Schema.APIResponse.ResultFields.SessionId] as string;
					}
					
					if(status && response.Result[Schema.APIResponse.ResultFields.Player] is IDictionary<string,object>)
					{
						Player = new Player(response.Result[Schema.APIResponse.ResultFields.Player] as IDictionary<string,object>);
					}
				}
				
				if(callback != null)
				{
					callback(status);
				}
			});
	}
	
	/// <summary>
	/// Gets the player.
	/// </summary>
	/// <param name="callback">Callback.</param>
	public static void GetPlayer(Action<Player> callback)
	{
		// An unregistered profile gets null at once; otherwise the profile's username is fetched.
		if(PlayerProfile.IsRegistered)
		{
			GetPlayerByUsername(PlayerProfile.Username, callback);
		}
		else if(callback != null)
		{
			callback(null);
		}
	}
	
	/// <summary>
	/// Gets the player by username.
	/// </summary>
	/// <param name="username">Username.</param>
	/// <param name="callback">Callback.</param>
	public static void GetPlayerByUsername(string username, Action<Player> callback)
	{
		// Session-gated fetch. The shared Player is replaced only when the returned username
		// matches the profile username exactly, so looking up another player leaves the local
		// player alone.
		if(CheckSession<Player>(callback))
		{
			NinjumpDashAPIClient.PlayerGetPlayer(username.ToLower(), SessionId, 
			(response) =>
			{
				CheckAPIResponseGetObjAndCallback<Player, IDictionary<string,object>>(
					response, 
					"player", 
					(doc) => { return new Player(doc); },
					(player) =>
				{
					
					if(player != null && player.Username == PlayerProfile.Username)
					{
						Player = player;
					}
					
					if(callback != null)
					{
						callback(player);
					}
				});
			});
		}
	}
	
	/// <summary>
	/// Updates player's credentials.
	/// </summary>
	/// <param name="password">Password.</param>
	/// <param name="email">Email.</param>
	/// <param name="callback">Callback.</param>
	public static void UpdatePlayerCredentials(string password, string email, Action<bool> callback)
	{
		// On success only the email is updated on the in-memory Player; the password is never kept
		// locally.
		if(CheckSession<bool>(callback))
		{
			NinjumpDashAPIClient.PlayerUpdatePassword(
				PlayerProfile.Username,
				email,
				password,
				SessionId,
				(response) =>
				{
					CheckAPIResponseGetObjAndCallback<bool>(response, Schema.APIResponse.ResultFields.Updated, 
					(status) =>
					{
						if(status && Player != null)
						{
							Player.SetEmail(email);
						}
						
						if(callback != null)
						{
							callback(status);
						}
					});
				});
		}
	}

	/// <summary>
	/// Links the Facebook account that the SDK reports as logged in, asking for the reward. When it
	/// is not logged in, the callback receives (false, empty) without a null check.
	/// </summary>
	public static void UpdateFacebook(Action<bool, string> callback)
	{
		if(FacebookSDK.Instance.IsLoggedIn)
		{
			UpdateFacebook(FacebookSDK.Instance.UserId, FacebookSDK.Instance.AccessToken, true, callback);
		}
		else
		{
			callback(false, string.Empty);
		}
	}

	/// <summary>
	/// Updates facebook id and token.
	/// </summary>
	/// <param name="facebookId">Facebook Id.</param>
	/// <param name="facebookToken">Facebook Token.</param>
	/// <param name="callback">Callback.</param>
	public static void UpdateFacebook(string facebookId, string facebookToken, bool giveReward, Action<bool, string> callback)
	{
		// A failed session gate answers (false, null) and sends nothing.
		if(!CheckSession<bool,string>(callback))
		{
			return;
		}

		NinjumpDashAPIClient.PlayerUpdateFacebook(
			PlayerProfile.Username, 
			facebookId,
			facebookToken, 
			SessionId, 
			SystemInfo.deviceUniqueIdentifier, 
			DEVICE_TYPE,
			giveReward,
			(response) =>
			{
				bool status = false;
				string message = "Could not update facebook details.";

				// The closure reads status and message when it runs, so a later run after
				// GetPlayer still reports the values set below.
				Action callbackAction = () =>
				{
					if(callback != null)
						callback(status, message);
				};

				if(CheckAPIResponseStatus(response, Schema.APIResponse.ResultFields.Updated))
				{
					status = (bool)response.Result[Schema.APIResponse.ResultFields.Updated];
					message = response.Message;

					if(status)
					{
						// A successful link refreshes the Player before reporting, so callers see
						// the linked details. The fetched player itself is not passed on.
						GetPlayer((player) =>
						{
							callbackAction();
						});
					}
					else
					{
						callbackAction();
					}
				}
				else
				{
					callbackAction();
				}
			});
	}

	/// <summary>
	/// Updates the push token.
	/// </summary>
	/// <param name="token">Token.</param>
	/// <param name="callback">Callback.</param>
	public static void UpdatePushToken(string token, Action<bool> callback)
    {
		// Besides the token, the device id and the local time zone from Util.GetTimeZone are sent.
		if(!CheckSession<bool>(callback))
		{
			return;
		}

		NinjumpDashAPIClient.PlayerUpdatePushToken(
			PlayerProfile.Username,
			DEVICE_TYPE,
			SystemInfo.deviceUniqueIdentifier,
			token,
			SessionId,
			Util.GetTimeZone(),
			(response) => 
			{
				CheckAPIResponseGetObjAndCallback<bool>(response, Schema.APIResponse.ResultFields.Updated, callback);
			});
	}


	/// <summary>
	/// Updates player character.
	/// </summary>
	/// <param name="characterId">Character identifier.</param>
	/// <param name="characterColourId">Character colour identifier.</param>
	/// <param name="callback">Callback.</param>
	public static void UpdateCharacter(string characterId, string characterColourId, Action<bool> callback)
	{
		// On success the in-memory stats and a per-character "last_colour_" key are updated. The
		// "current_character" LocalStorage keys change only on the next UpdatePlayerValues.
		if(CheckSession<bool>(callback))
		{
			NinjumpDashAPIClient.PlayerUpdateCostume(PlayerProfile.Username, characterId, characterColourId, SessionId,
			                                         (response) =>
			    {

					CheckAPIResponseGetObjAndCallback<bool>(response, Schema.APIResponse.ResultFields.Updated, (status) =>
					{
						if(status && Player != null && Player.PlayerStat != null)
						{
							Player.PlayerStat.CurrentCharacter = characterId;
							Player.PlayerStat.CurrentCharacterColour = characterColourId;

							LocalStorage.Instance.SetString(string.Format("last_colour_{0}", characterId), characterColourId);
						}
						
						if(callback != null)
						{
							callback(status);
						}
					});
			});
		}
	}

	/// <summary>
	/// Updates the taunt.
	/// </summary>
	/// <param name="tauntId">Taunt identifier.</param>
	/// <param name="callback">Callback.</param>
	public static void UpdateTaunt(string tauntId, Action<bool> callback)
	{
		// On success the in-memory Player switches its active taunt; nothing is written to
		// LocalStorage.
		if(CheckSession<bool>(callback))
		{
			NinjumpDashAPIClient.PlayerUpdateTaunt(PlayerProfile.Username, tauntId, SessionId, 
			                                       (response) =>
			                                       {
				CheckAPIResponseGetObjAndCallback<bool>(response, Schema.APIResponse.ResultFields.Updated, (status) =>
				                                        {
					if(status && Player != null)
					{
						Player.UpdateActiveTaunt(tauntId);
					}
					
					if(callback != null)
					{
						callback(status);
					}
					
				});
			});
		}
	}

	/// <summary>
	/// Gets the player by facebook identifier.
	/// </summary>
	/// <param name="facebookId">Facebook identifier.</param>
	/// <param name="callback">Callback.</param>
	public static void GetPlayerByFacebookId(string facebookId, System.Action<Player> callback)
	{
		// No session gate. The found player is handed to the callback but never stored as the
		// shared Player. The generic type arguments are inferred from the lambda's parameter type.
		NinjumpDashAPIClient.PlayerGetPlayerByFacebookId(facebookId, 
		                                                 (response) =>
		                                                 {
			CheckAPIResponseGetObjAndCallback(response, "player", 
				(IDictionary<string, object> obj) => { return new Player(obj); },
				callback);
		});
	}
	
	/// <summary>
	/// Updates the game center identifier.
	/// </summary>
	/// <param name="gameCenterId">Game center identifier.</param>
	/// <param name="gameCenterAlias">Game center alias.</param>
	/// <param name="callback">Callback.</param>
	public static void UpdateGameCenterId(string gameCenterId, string gameCenterAlias, Action<bool> callback)
	{
		// PlayerProfile.GameCenterId changes only after the server reports the update.
		if(CheckSession<bool>(callback))
		{
			NinjumpDashAPIClient.PlayerUpdateGameCenterId(PlayerProfile.Username, SessionId, gameCenterId, gameCenterAlias, SystemInfo.deviceUniqueIdentifier, DEVICE_TYPE,
			                                              (response) => 
			                                              {												
				CheckAPIResponseGetObjAndCallback<bool>(response, Schema.APIResponse.ResultFields.Updated,
				(status) =>
					{
					    if(status)
					    {
							PlayerProfile.GameCenterId = gameCenterId;
					    }
					    
					    if(callback != null)
					    {
					        callback(status);
					    }
				});
			});
		}
	}
	
	/// <summary>
	/// Gets the player by game center identifier.
	/// </summary>
	/// <param name="gameCenterId">Game center identifier.</param>
	/// <param name="callback">Callback.</param>
	public static void GetPlayerByGameCenterId(string gameCenterId, System.Action<Player> callback)
	{
		// Lookup without a session gate; the result is not stored in shared state.
		NinjumpDashAPIClient.PlayerGetPlayerByGameCenterId(gameCenterId, 
		                                                   (response) =>
		                                                   {
			CheckAPIResponseGetObjAndCallback<Player, IDictionary<string,object>>(
				response, 
				Schema.APIResponse.ResultFields.Player, 
				(jsonObj) => {return new Player(jsonObj); }, 
				callback);
		});
	}
	
	/// <summary>
	/// Updates the google play identifier.
	/// </summary>
	/// <param name="googlePlayId">Google play identifier.</param>
	/// <param name="googlePlayAlias">Google play alias.</param>
	/// <param name="callback">Callback.</param>
	public static void UpdateGooglePlayId(string googlePlayId, string googlePlayAlias, Action<bool> callback)
	{
		// PlayerProfile.GooglePlayId changes only after the server reports the update.
		if(CheckSession<bool>(callback))
		{
			NinjumpDashAPIClient.PlayerUpdateGooglePlayId(PlayerProfile.Username, SessionId, googlePlayId, googlePlayAlias, SystemInfo.deviceUniqueIdentifier, DEVICE_TYPE,
			                                              (response) =>
			                                              {
				CheckAPIResponseGetObjAndCallback<bool>(response, Schema.APIResponse.ResultFields.Updated,
				(status) =>
				{
					if(status)
					{
						PlayerProfile.GooglePlayId = googlePlayId;
					}
					
					if(callback != null)
					{
						callback(status);
					}
				});
			});
		}
	}
	
	/// <summary>
	/// Gets the player by google play identifier.
	/// </summary>
	/// <param name="googlePlayId">Google play identifier.</param>
	/// <param name="callback">Callback.</param>
	public static void GetPlayerByGooglePlayId(string googlePlayId, System.Action<Player> callback)
	{
		// Lookup without a session gate; the result goes only to the callback.
		NinjumpDashAPIClient.PlayerGetPlayerByGooglePlayId(googlePlayId, 
		                                                   (response) =>
		                                                   {
			
			CheckAPIResponseGetObjAndCallback<Player, IDictionary<string,object>>(
				response, 
				Schema.APIResponse.ResultFields.Player, 
				(jsonObj) => {return new Player(jsonObj); }, 
				callback);		                                                   	
			
		});	
	}
	
	/// <summary>
	/// Gets the random username from server
	/// </summary>
	/// <param name="callback">Callback.</param>
	public static void GetRandomUsername(System.Action<string> callback = null)
	{
		// No session gate, so it works before registration. On failure RandomUserName becomes null
		// and both the event and the callback receive null.
		NinjumpDashAPIClient.PlayerGetRandomUsername(DEVICE_TYPE, UnityEngine.SystemInfo.deviceUniqueIdentifier, 
		                                          (response) =>
		{
			CheckAPIResponseGetObjAndCallback<string>(response, Schema.APIResponse.ResultFields.Username, 
				(tempUser) => 
				{
					RandomUserName = tempUser;
					
					if(OnRandomUserNameFetched != null)
					{
						OnRandomUserNameFetched(tempUser);
					}
					
					if(callback != null)
					{
						callback(tempUser);
					}
				});
		});
	}
	
	/// <summary>
	/// Gets the random username using game hub.
	/// </summary>
	/// <param name="callback">Callback.</param>
	public static void GetRandomUsernameUsingGameHub(System.Action<string> callback)
	{
		// Builds a candidate of up to 10 characters from the signed-in Google Play alias. Ids that
		// are too short are padded with characters from the account id, or with zeros when the id
		// is empty.
		string name = string.Empty;
		string chars = "0000000000";

		GameHub.IGameHub hub = GameHubManager.GooglePlay;

		if(hub != null && hub.IsLoggedIn)
		{
			if(!string.IsNullOrEmpty(hub.Alias))
			{
				name = hub.Alias;
			}

			if(!string.IsNullOrEmpty(hub.Id))
			{
				chars = hub.Id;
			}

			if(!string.IsNullOrEmpty(name))
			{
				// Non-alphanumeric characters are removed before lengths are measured. For
				// example, the alias "Ana B!" becomes "AnaB".
				name = Regex.Replace(name, "[^A-Za-z0-9]+", string.Empty); 
				chars = Regex.Replace(chars, "[^A-Za-z0-9]+", string.Empty);

				// A long alias is cut to 10 characters. For example, "AnaB" takes the first 6
				// filtered id characters, which makes 10.
				if(name.Length > 10)
				{
					name = name.Substring(0, 10);
				}
				else
				{
					name += chars.Substring(0, 10 - name.Length);
				}
			}
		}

		// An empty candidate means no hub login or an alias that was empty after filtering, and
		// the name then comes from the server's random-name call.
		if(!string.IsNullOrEmpty(name))
		{
			// Proceeds with the alias-based name only when the server reports it is not taken.
			// Otherwise it falls back to a server-generated random name.
			CheckIfUsernameExists(name, (status) =>
			{
				if(!status && callback != null)
				{
					callback(name);
				}
				else if(status && callback != null)
				{
					GetRandomUsername(callback);
				}
			});
		}
		else
		{
			GetRandomUsername(callback);
		}
	}
	#endregion
	
	#region "LEADERBOARD"
	
	/// <summary>
	/// Gets the leader board.
	/// </summary>
	/// <param name="callback">Callback.</param>
	public static void GetLeaderBoard(Action<List<PlayerStat>> callback)
	{
		// Requests the global board with the fixed arguments 1 and 50. On any failure the callback
		// receives null.
		if(!CheckSession<List<PlayerStat>>(callback))
		{
			return;
		}

		// The board arrives as a dictionary and PlayerStat.GetPlayerStatsFromJSON turns it into
		// the list.
		NinjumpDashAPIClient.LeaderboardGlobal(PlayerProfile.Username, SessionId, 1, 50, 
			(response) =>
			{
				CheckAPIResponseGetObjAndCallback<List<PlayerStat>, IDictionary<string,object>>(
					response,
					Schema.APIResponse.ResultFields.LeaderBoard,
					(lb) => { return PlayerStat.GetPlayerStatsFromJSON(lb); },
					callback );
                    
			});
	}

	/// <summary>
	/// Gets the friends leaderboard.
	/// </summary>
	/// <param name="callback">Callback.</param>
	public static void GetFriendsLeaderboard(Action<List<PlayerStat>> callback)
	{
		// Same shape as the global board, but for the friends endpoint; a failure gives null.
		if(!CheckSession<List<PlayerStat>>(callback))
		{
			return;
		}
		
		NinjumpDashAPIClient.LeaderboardFriends(PlayerProfile.Username, SessionId, 1, 50, 
		                                      (response) =>
		{
			CheckAPIResponseGetObjAndCallback<List<PlayerStat>, IDictionary<string,object>>(
				response,
				Schema.APIResponse.ResultFields.LeaderBoard,
				(lb) => { return PlayerStat.GetPlayerStatsFromJSON(lb); },
				callback );
			
		});
	}
	
	#endregion
	
	#region "FRIENDS ROUTINE"
	
	/// <summary>
	/// Adds the friend via username.
	/// </summary>
	/// <param name="receiverUsername">Receiver username.</param>
	/// <param name="callback">Callback.</param>
	public static void AddFriendRequest(string receiverUsername, Action<bool, string> callback)
	{
		// The local checks run before the session gate, so adding yourself or an existing friend
		// fails offline. The self-check ignores case.
		if(string.Compare(PlayerProfile.Username, receiverUsername, true) == 0)
		{
			if(callback != null)
			{
				callback(false, "Cannot add yourself to your friends list.");
			}
			
			return;
		}
		
		if(Friends != null && Friends.IsFriendsWith(receiverUsername))
		{
			if(callback != null)
			{
				callback(false, "This user is already your friend.");
			}
			
			return;
		}
		
		if(!CheckSession<bool,string>(callback))
		{
			return;
		}

		// A new GUID tags this request in both the server call and the chat message, so both refer
		// to the same invitation.
		string signature = Guid.NewGuid().ToString();
		
		NinjumpDashAPIClient.RequestAddFriendRequest(
			PlayerProfile.Username, 
			PlayerProfile.PlayerName,
			PlayerProfile.CurrentCharacterId,
			PlayerProfile.CurrentCharacterColourId,
			receiverUsername.ToLower(),
			SessionId,
			signature,
			(response) =>
			{
				bool status = false;
				string errorMessage = string.Empty;
				
				if(CheckAPIResponseStatus(response, "invited"))
				{
					status = (bool)response.Result["invited"];
					// The message comes from the response's "msg" entry even when the invite
					// succeeds, so a success may carry text.
					errorMessage = response["msg"].ToString();

					if(status)
					{
						// The chat notice goes out only after the server confirms the invite, with
						// empty room and zone because this is a friend request.
						PhotonChatManager.SendRequest("friend", 
						                              PlayerProfile.Username,
						                              PlayerProfile.PlayerName,
						                              PlayerProfile.CurrentCharacterId,
						                              PlayerProfile.CurrentCharacterColourId,
						                              receiverUsername.ToLower(),
						                              string.Empty,
						                              string.Empty,
						                              signature,
						                              PlayerProfile.AvatarPictureURL);
					}
				}
				else
				{
					errorMessage = "There was an error, please try again.";
				}
				
				if(callback != null)
				{
					callback(status, errorMessage);
				}
			});
	}
	
	/// <summary>
	/// Gets the pending friends requests.
	/// </summary>
	/// <param name="callback">Callback.</param>
	public static void GetPendingFriendsRequests(Action<List<Request>> callback)
	{
		// Reads the "requests" array and tags every entry as a friend request; a failure gives
		// null.
		if(!CheckSession<List<Request>>(callback))
		{
			return;
		}
		
		NinjumpDashAPIClient.RequestFriendRequests(PlayerProfile.Username, SessionId, 
			(response) =>
			{
				CheckAPIResponseGetObjAndCallback<List<Request>, JsonArray>(
					response,
					"requests",
					(reqs) => { return Request.GetRequestsFromJsonArray(reqs, "friend"); },
					callback);
			});
	}

	/// <summary>
	/// Gets the pending races and friend requests.
	/// </summary>
	/// <param name="callback">Callback.</param>
	public static void GetPendingRequests(Action<List<Request>> callback)
	{
		// Friend requests come first and race requests after them in one list. Any failure gives
		// an empty list, not null.
		if(!CheckSession<List<Request>>(callback))
		{
			return;
		}
		
		NinjumpDashAPIClient.RequestAllPendingRequests(PlayerProfile.Username, SessionId, 
			(response) =>
			{
				var requests = new List<Request>();

				if(CheckAPIResponseStatus(response, Schema.APIResponse.ResultFields.FriendRequests, Schema.APIResponse.ResultFields.RaceRequests))
				{
					var requestArray = response.Result[Schema.APIResponse.ResultFields.FriendRequests] as JsonArray;

					if(requestArray != null && requestArray.Count > 0)
					{
						requests.AddRange(Request.GetRequestsFromJsonArray(requestArray, "friend"));
					}

					requestArray = response.Result[Schema.APIResponse.ResultFields.RaceRequests] as JsonArray;
					
					if(requestArray != null && requestArray.Count > 0)
					{
						requests.AddRange(Request.GetRequestsFromJsonArray(requestArray, "race"));
					}
				}

				if(callback != null)
				{
					callback(requests);
				}
			});
	}
	
	/// <summary>
	/// Requests challenge
	/// </summary>
	/// <param name="usernameToInvite">Username to invite.</param>
	/// <param name="callback">Callback.</param>
	public static void InviteFriendToRace(string usernameToInvite, string room, string zone, Action<bool> callback)
	{
		// Like AddFriendRequest, one GUID tags both the server request and the chat message, which
		// here also carry room and zone.
		if(!CheckSession<bool>(callback))
		{
			return;
		}

		string signature = Guid.NewGuid().ToString();
		
		NinjumpDashAPIClient.RequestAddRaceRequest(PlayerProfile.Username, SessionId, 
		                                           PlayerProfile.PlayerName,
		                                           PlayerProfile.CurrentCharacterId,
		                                           PlayerProfile.CurrentCharacterColourId,
		                                           usernameToInvite.ToLower(),
		                                           room,
		                                           zone,
		                                           signature,
		(response) =>
		{
			CheckAPIResponseGetObjAndCallback<bool>(response, Schema.APIResponse.ResultFields.Invited, (status) =>
			{
				if(status)
				{
					PhotonChatManager.SendRequest("race", PlayerProfile.Username,
					                              PlayerProfile.PlayerName,
					                              PlayerProfile.CurrentCharacterId,
					                              PlayerProfile.CurrentCharacterColourId,
					                              usernameToInvite.ToLower(),
					                              room,
					                              zone,
					                              signature,
					                              PlayerProfile.AvatarPictureURL);
				}
				
				if(callback != null)
				{
					callback(status);
				}
				
			});
		});
	}

	/// <summary>
	/// Gets the race requests.
	/// </summary>
	/// <param name="callback">Callback.</param>
	public static void GetRaceRequests(Action<List<Request>> callback)
	{
		// Reads the Requests array and tags every entry as a race request.
		if(!CheckSession<List<Request>>(callback))
		{
			return;
		}
		
		NinjumpDashAPIClient.RequestRaceRequests(PlayerProfile.Username, SessionId, 
			(response) =>
			{
				CheckAPIResponseGetObjAndCallback<List<Request>, JsonArray>(
					response,
					Schema.APIResponse.ResultFields.Requests,
					(reqs) => { return Request.GetRequestsFromJsonArray(reqs, "race"); },
					callback);
			});
	}

	/// <summary>
	/// Updates the friend request.
	/// </summary>
	/// <param name="senderUsername">Sender username.</param>
	/// <param name="isAccepted">If set to <c>true</c> is accepted.</param>
	/// <param name="callback">Callback.</param>
	public static void UpdateFriendRequest(string senderUsername, bool isAccepted, Action<bool> callback)
	{
		// Chat notifies the sender only when the server's Accepted value is true. The isAccepted
		// argument is passed on in that notice.
		if(!CheckSession<bool>(callback))
		{
			return;
		}

		NinjumpDashAPIClient.RequestUpdateFriendRequest(PlayerProfile.Username, senderUsername, isAccepted, SessionId, 
			(response) => 
			{
				CheckAPIResponseGetObjAndCallback<bool>(
					response, 
					Schema.APIResponse.ResultFields.Accepted,
					(status) =>
					{
					    if(status)
					    {
					        PhotonChatManager.FriendRequestResponse(senderUsername, PlayerProfile.PlayerName, isAccepted,
					                                                PlayerProfile.CurrentCharacterId, 
					                                                PlayerProfile.CurrentCharacterColourId);
					    }
					    
						if(callback != null)
						{
							callback(status);
						}
					});
			});
	}

	/// <summary>
	/// Updates the race request.
	/// </summary>
	/// <param name="senderUsername">Sender username.</param>
	/// <param name="isAccepted">If set to <c>true</c> is accepted.</param>
	/// <param name="callback">Callback.</param>
	public static void UpdateRaceRequest(string senderUsername, bool isAccepted, Action<bool> callback)
	{
		// Reports the server's Accepted value and has no other side effects.
		if(!CheckSession<bool>(callback))
		{
			return;
		}

		NinjumpDashAPIClient.RequestUpdateRaceRequest(PlayerProfile.Username, senderUsername, isAccepted, SessionId, 
			(response) => 
			{
				CheckAPIResponseGetObjAndCallback<bool>(
					response, 
					Schema.APIResponse.ResultFields.Accepted,
					(status) =>
					{
						if(callback != null)
						{
							callback(status);
						}
					});
			});
	}
	
	/// <summary>
	/// A raceType of "t" is sent as "q", and other types pass through unchanged. The APP_VERSION
	/// and a fixed false are sent with it.
	/// </summary>
	public static void RaceStart(string mapId, string raceType, string roomId, string[] cardsUsed, string multiplierUsed, Action<bool> callback)
	{
		if(!CheckSession<bool>(callback))
		{
			return;
		}

		NinjumpDashAPIClient.RaceStart(
			PlayerProfile.Username, 
			SessionId, 
			mapId, 
			raceType == "t" ? "q" : raceType, 
			roomId, 
			cardsUsed, 
			multiplierUsed, 
			APP_VERSION,
			false,
			(response) =>
			{
				CheckAPIResponseGetObjAndCallback<bool>(response, Schema.APIResponse.ResultFields.Created, (status) =>
					{
					    if(status)
					    {
					        // The used cards are taken from the local Player only after the server
					        // confirms the race was created.
					        if(cardsUsed != null && cardsUsed.Length > 0)
					        {
					            if(Player != null && Player.Cards != null)
					            {
					                Player.Cards.ConsumeCards(cardsUsed);
					            }
					        }
					    }
						
						if(callback != null)
							callback(status);
					});
			});
	}
	
	/// <summary>
	/// Ends a race with up to two timed attempts. The initial call drops retries to 2 and sends the
	/// first attempt. A killed job drops it to 1 and sends again. A second kill drops it to 0 and
	/// reports (false, null, null) without a null check.
	/// </summary>
	public static void RaceEndWithRetry(string roomId, int position, int xp, float time, int deaths, int hits, string multiplierCardUsed, Action<bool,List<string>,List<KeyValuePair<string, int>>> callback)
	{
		int retries = 3;
		float timeout = 4f;

		Action<bool> methodToExecute = null;

		methodToExecute = (isJobKilled) =>
		{
			retries--;

			// A completion with isJobKilled false ends the chain; RaceEnd's own handler has
			// already reported the result.
			if(retries == 0 && isJobKilled)
			{
				callback(false, null, null);
			}
			else if(isJobKilled)
			{
				RaceEndWithTimeout(roomId, position, xp, time, deaths, hits, multiplierCardUsed, callback, timeout, methodToExecute);
			}
		};

		methodToExecute(true);
	}

	/// <summary>
	/// Kill task after a fixed number of seconds to handle timeout cases.
	/// </summary>
	/// <param name="roomId">Room identifier.</param>
	/// <param name="position">Position.</param>
	/// <param name="xp">Xp.</param>
	/// <param name="time">Time.</param>
	/// <param name="deaths">Deaths.</param>
	/// <param name="hits">Hits.</param>
	/// <param name="callback">Callback.</param>
	/// <param name="timeout">Timeout in seconds.</param>
	/// <param name="onComplete">Method to execute when completed.</param>
	public static void RaceEndWithTimeout(string roomId, int position, int xp, float time, int deaths, int hits, string multiplierCardUsed, Action<bool,List<string>,List<KeyValuePair<string, int>>> callback, float timeout, Action<bool> onComplete)
	{
		// The job is killed after 5 seconds if still running. onComplete is attached to the job's
		// completion event, so the retry wrapper learns whether a kill ended it.
		Job job = RaceEnd(roomId, position, xp, time, deaths, hits, multiplierCardUsed, callback);
		job.OnJobComplete += onComplete;
		job.Kill(5f);
	}

	/// <summary>
	/// Ends the race.
	/// </summary>
	/// <param name="roomId">Room identifier.</param>
	/// <param name="position">Position.</param>
	/// <param name="xp">Xp.</param>
	/// <param name="callback">Callback.</param>
	public static Job RaceEnd(string roomId, int position, int xp, float time, int deaths, int hits, string multiplierCardUsed, Action<bool,List<string>,List<KeyValuePair<string,int>>> callback)
	{
		// No session gate. A null multiplier card is sent as an empty string, and the returned Job
		// lets callers attach completion handlers or kill it.
		return NinjumpDashAPIClient.RaceEnd(PlayerProfile.Username, SessionId, roomId, xp, position, time, deaths, hits, multiplierCardUsed ?? string.Empty,
		                                    (response) =>
		                                    {
			bool status = false;
			List<string> unlockedContent = new List<string>();
			List<KeyValuePair<string, int>> gifts = new List<KeyValuePair<string, int>>();
			
			// Needs the Updated and PlayerStats keys. The unlocked, gift and already-exists
			// entries are optional.
			if(CheckAPIResponseStatus(response, Schema.APIResponse.ResultFields.Updated, Schema.APIResponse.ResultFields.PlayerStats))
			{
                status = (bool)response.Result[Schema.APIResponse.ResultFields.Updated];

				// When the server reports the race result already recorded, the full Player is
				// fetched again with no callback.
				if(response.Result.ContainsKey(Schema.APIResponse.ResultFields.AlreadyExists) && (bool)response.Result[Schema.APIResponse.ResultFields.AlreadyExists])
				{
					GetPlayer(null);
				}

				if(response.Result.ContainsKey(Schema.APIResponse.ResultFields.Unlocked))
				{
					JsonArray unlocked = (JsonArray)response.Result[Schema.APIResponse.ResultFields.Unlocked];
					
					if(unlocked != null)
					{
						foreach(object s in unlocked)
						{
							// Each unlocked id is both returned to the caller and added to local
							// unlocked content.
							unlockedContent.Add((string)s);
							GameElementManager.AddToUnlockedContent((string)s);
						}
					}
				}

				if(response.Result.ContainsKey(Schema.APIResponse.ResultFields.Gifts))
				{
					JsonArray giftReceived = (JsonArray)response.Result[Schema.APIResponse.ResultFields.Gifts];
					
					if(giftReceived != null)
					{
						foreach (var o in giftReceived)
						{
							var gift = o as IDictionary<string, object>;
							// Each gift entry gives an id and a quantity; the quantity is parsed
							// from its string form. For example, a "qt" of 3 becomes the pair (id,
							// 3), which is then accepted locally.
							var giftKvp = new KeyValuePair<string, int>(gift["id"].ToString(), int.Parse(gift["qt"].ToString()));
							gifts.Add(giftKvp);
							GameElementManager.AcceptGift(giftKvp.Key, giftKvp.Value);
						}
					}
				}

				IDictionary<string,object> playerStats = (IDictionary<string,object>)response.Result[Schema.APIResponse.ResultFields.PlayerStats];
				
				if(playerStats != null && Player != null && Player.PlayerStat != null)
				{
					// Fresh stats from the response are merged into the Player, then mirrored to
					// LocalStorage and the league.
					Player.PlayerStat.UpdatePlayerStats(playerStats);
					UpdatePlayerValues(Player.PlayerStat);
				}
			}

			// The two achievements run only for a successful update with first place.
			if(status && position == 1)
			{
				GameHubManager.GooglePlay.UnlockAchievement("ACHIEVEMENT_ID_NOVICE");
				GameHubManager.GooglePlay.UpdateAchievement("ACHIEVEMENT_ID_ROOKIE_RACER", 1f);
			}

			if(callback != null)
			{
				callback(status, unlockedContent, gifts);
			}
		});
	}

	/// <summary>
	/// Sends the XP and medal totals that would follow this race. For example, MedalsCount 40 plus
	/// 5 earned sends 45, and the profile XP plus the race XP is sent the same way.
	/// </summary>
	public static void RaceGetCallToAction(int xpEarnedInRace, int medalsEarnedInRace, System.Action<RaceCallToAction> callback)
	{
		if(!CheckSession<RaceCallToAction>(callback))
		{
			return;
		}

		LastRaceMedalsWon = medalsEarnedInRace;

		int totalMedals = MedalsCount + medalsEarnedInRace;

		NinjumpDashAPIClient.RaceCallToActionForPodium(
			PlayerProfile.Username, 
			SessionId, 
			PlayerProfile.XP + xpEarnedInRace, 
			totalMedals,
		(response) =>
		{
			RaceCallToAction raceCallToAction = null;

			// No fields are required: any non-error response is handed whole to RaceCallToAction,
			// and a failure gives null.
			if(CheckAPIResponseStatus(response))
			{
				raceCallToAction = new RaceCallToAction(response.Result);
			}

			if(callback != null)
			{
				callback(raceCallToAction);
			}
		});
	}

	#endregion

	/// <summary>
	/// Checks the username for friend request.
	/// </summary>
	/// <param name="username">Username.</param>
	/// <param name="callback">Callback.</param>
	public static void CheckUsernameForFriendRequest(string username, System.Action<bool, string> callback)
	{
		// The username is lowercased before the local checks. The self-check ignores case, while
		// Friends.IsFriendsWith receives the lowercased name.
		username = username.ToLower();

		if(string.Compare(PlayerProfile.Username, username, true) == 0)
		{
			if(callback != null)
			{
				callback(false, "Cannot add yourself to your friends list.");
			}
			
			return;
		}
		
		if(Friends != null && Friends.IsFriendsWith(username))
		{
			if(callback != null)
			{
				callback(false, "This user is already your friend.");
			}
			
			return;
		}

		// Reports whether the username exists, so true means a request can be sent, with an empty
		// message. This path has no session gate.
		CheckIfUsernameExists(username,
			(status) =>
			{
				if(callback != null)
				{
					callback(status, string.Empty);
				}
		});
	}

	/// <summary>
	/// Gets the player friends.
	/// </summary>
	/// <param name="callback">Callback.</param>
	public static void GetPlayerFriends(Action<FriendsCollection> callback)
	{
		if(!CheckSession<FriendsCollection>(callback))
		{
			return;
		}

		NinjumpDashAPIClient.FriendGetAll(PlayerProfile.Username, SessionId, 
			(response) =>
			{
				// The server's Friends array becomes a new FriendsCollection.
				CheckAPIResponseGetObjAndCallback<FriendsCollection,JsonArray>(
					response,
					Schema.APIResponse.ResultFields.Friends,
					(doc) => { return new FriendsCollection(doc); },
					(friends) =>
					{
						if(friends != null)
						{
							if(Friends != null)
							{
								// Status values from the old collection are copied into the new
								// one before it replaces the old, so a refresh keeps the online
								// states already known.
								FriendsCollection.CopyFriendStatus(Friends, friends);
							}

							Friends = friends;

							// Having 3 or more friends unlocks an achievement; the event fires
							// only when a collection was returned.
							if(friends.Count >= 3)
							{
								GameHubManager.GooglePlay.UnlockAchievement("ACHIEVEMENT_ID_ONLY_THE_LONELY");
							}

							RaiseFriendsCollectionUpdated();
						}

						if(callback != null)
						{
							callback(friends);
						}
                    });
			});
	}

	/// <summary>
	/// Gets the friends status to determine if friends are online or offline.
	/// </summary>
	/// <param name="callback">Callback.</param>
	public static void GetFriendsStatus(Action<JsonArray> callback)
	{
		// Hands back the raw Friends array without parsing or storing it; a failure gives null.
		if(!CheckSession<JsonArray>(callback))
		{
			return;
		}
		
		NinjumpDashAPIClient.FriendGetStatus(PlayerProfile.Username, SessionId, 
			(response) =>
			{
				CheckAPIResponseGetObjAndCallback<JsonArray>(
					response, 
					Schema.APIResponse.ResultFields.Friends,
					(friendsStatus) =>
						{
							if(callback != null)
							{
								callback(friendsStatus);
							}
						});
			});
	}

	/// <summary>
	/// Removes the friend.
	/// </summary>
	/// <param name="friendsUsername">Friends username.</param>
	/// <param name="callback">Callback.</param>
	public static void RemoveFriend(string friendsUsername, Action<bool> callback)
	{
		if(!CheckSession<bool>(callback))
		{
			return;
		}

		// The server and the chat notice get the lowercased username, while the local collection
		// is asked to remove the name as passed.
		NinjumpDashAPIClient.FriendRemoveFriend(PlayerProfile.Username, friendsUsername.ToLower(), SessionId,
			(response) => 
			{
				CheckAPIResponseGetObjAndCallback<bool>(response, Schema.APIResponse.ResultFields.Removed,
					(status) =>
					{
					    if(status)
					    {
					        if(Friends != null)
					        {
					            Friends.RemoveFriend(friendsUsername);
					        }
                            
                            PhotonChatManager.RemoveFriendMessage(friendsUsername.ToLower());
					    }

						if(callback != null)
							callback(status);
				});
			});
	}

	#region "LEAGUES"

	/// <summary>
	/// Fetches the league for the logged-in profile username.
	/// </summary>
	public static void GetActiveLeague(Action<League> callback)
	{
		GetActiveLeagueByUsername(PlayerProfile.Username, callback);
	}

	static void GetActiveLeagueByUsername(string username, Action<League> callback)
	{
		if(!CheckSession<League>(callback))
		{
			return;
		}
		
		NinjumpDashAPIClient.LeagueGetLeague(username.ToLower(), SessionId, 
		                                     (response) =>
		                                     {
			// League.GetLeagueFromJSON builds the league from the "league" dictionary.
			CheckAPIResponseGetObjAndCallback<League, IDictionary<string,object>>(
				response,"league",global::League.GetLeagueFromJSON,
				(league) =>
				{
					String leagueNoItificationId = PlayerProfile.LeagueNotificationId;
					
					// A null result leaves the shared League unchanged instead of clearing it.
					if(league != null)
					{
						League = league;
					}
					
					// If no local league version information available or different update local league version information and schedule notification 
					
					Util.Log("[NinjumpAPI] Local notification id - " + leagueNoItificationId);

					if(league != null)
					{
						// A reminder is scheduled when no notification id is stored or the league
						// id differs from it, compared without case.
						if(string.IsNullOrEmpty(leagueNoItificationId) || string.Compare(league.Id, leagueNoItificationId, true) != 0)
						{
							league.SetReminderFor(LEAGUE_REMINDER_TIME_IN_MINUTES);
						}
					}

					if(league != null)
					{
						// Tier achievements add up: gold also unlocks silver, and platinum unlocks
						// all three. Other tier names unlock nothing.
						switch(league.Type)
						{
						case "silver":
							GameHubManager.GooglePlay.UnlockAchievement("ACHIEVEMENT_ID_SILVER_MEDALS");
							break;
						case "gold":
							GameHubManager.GooglePlay.UnlockAchievement("ACHIEVEMENT_ID_SILVER_MEDALS");
							GameHubManager.GooglePlay.UnlockAchievement("ACHIEVEMENT_ID_GOLD_MEDALS");
							break;
						case "platinum":
							GameHubManager.GooglePlay.UnlockAchievement("ACHIEVEMENT_ID_SILVER_MEDALS");
							GameHubManager.GooglePlay.UnlockAchievement("ACHIEVEMENT_ID_GOLD_MEDALS");
							GameHubManager.GooglePlay.UnlockAchievement("ACHIEVEMENT_ID_PLATINUM_MEDALS");
							break;
						}
					}

					if(callback != null)
						callback(league);
				});
		});
	}

	public static void CreateLeague(Action<League> callback)
	{
		CreateLeagueForUsername(PlayerProfile.Username, callback);
	}

	/// <summary>
	/// Creates or joins a league, then compares its tier index with the previously held League to
	/// log an outcome. For example, an old index 1 and a new index 2 logs LeagueWon, equal indexes
	/// log LeagueRetained and a lower index logs LeagueLost.
	/// </summary>
	static void CreateLeagueForUsername(string username, Action<League> callback)
	{
		if(!CheckSession<League>(callback))
		{
			return;
		}

		NinjumpDashAPIClient.LeagueCreate(username.ToLower(), SessionId, 
		                                  (response) =>
		                                  {
			CheckAPIResponseGetObjAndCallback<League, IDictionary<string,object>>(
				response,"league",global::League.GetLeagueFromJSON,
				(league) =>
				{
					String leagueNoItificationId = PlayerProfile.LeagueNotificationId;
					
					if(league != null)
					{
						if(League != null)
						{
							int oldLeagueType = Schema.LeagueType.LeagueIndex(League.Type);
							int leagueTypeReceived = Schema.LeagueType.LeagueIndex(league.Type);
							
							if(leagueTypeReceived == oldLeagueType)
							{
								// Retained the league
								GameEvents.LogEvent("LeagueRetained", false);
							}
							else if(leagueTypeReceived > oldLeagueType)
							{
								// Won the next bigger league
								GameEvents.LogEvent("LeagueWon", false);
							}
							else
							{
								// Lost the league
								GameEvents.LogEvent("LeagueLost", false);
							}
						}

						League = league;

						// The league owner's stats are copied into the local player and
						// LocalStorage with updateLeague false, so the league is not fed its own
						// stats back. The full Player is then fetched again.
						if(league != null && league.Owner != null && league.Owner.PlayerStat != null)
						{
							Player.PlayerStat.UpdatePlayerStats(league.Owner.PlayerStat);
							UpdatePlayerValues(league.Owner.PlayerStat, false);
						}

						GetPlayer(null);
							
						GameEvents.LogEvent("JoinLeague-Success", false);
					}
					
					// If no local league version information available or different update local league version information and schedule notification 
					
					Util.Log("[NinjumpAPI] Local notification id - " + leagueNoItificationId);

					if(league != null)
					{
						if(string.IsNullOrEmpty(leagueNoItificationId) || string.Compare(league.Id, leagueNoItificationId, true) != 0)
						{
							league.SetReminderFor(LEAGUE_REMINDER_TIME_IN_MINUTES);
						}
					}
					
					if(callback != null)
						callback(league);
				});
		});
	}

	#endregion

	#region "PURCHASE"

	/// <summary>
	/// An in-app-only purchase with no in-game elements. A full success reports (true, null), and a
	/// failure passes the server message on.
	/// </summary>
	public static void PurchaseJade(string inAppJadeElementId, string inAppJadeProductId, string inAppCurrency, float inAppCost, string inAppReceipt, Action<bool, string> callback)
	{
		Purchase(
			inAppJadeElementId, 
			inAppJadeProductId, 
			inAppCurrency, 
			inAppCost, 
			inAppReceipt, 
			false, 
			null,
			(gameElementIds, cards) =>
			{
				if(callback != null)
				{
					callback(true, null);
				}
			},
			(errMsg) =>
			{
				if(callback != null)
				{
					callback(false, errMsg);
				}
			},
			(gameElementIds) =>
			{
				if(callback != null)
				{
					// A partial result counts as success only when exactly one id came back and it
					// is the jade element id.
					bool status = gameElementIds != null && gameElementIds.Length == 1 && gameElementIds[0] == inAppJadeElementId;
					callback(status, "Could not purchase jade, please try again.");
				}
			}
		);
	}

	/// <summary>
	/// Buys one card pack with in-game currency: no receipt, a cost of 0, not an offer. The cards
	/// granted are passed to the callback.
	/// </summary>
	public static void PurchaseCards(string inGameCardPackId, string inGameCurrency, Action<bool, string[], string> callback)
	{
		float inAppCost = 0;
		bool inAppIsOffer = false;
		
		List<Tuple<string, string, bool>> inGameElements = new List<Tuple<string, string, bool>>();
		// The tuple holds the element id, the currency and the offer flag, which is false here.
		inGameElements.Add(new Tuple<string, string, bool>(inGameCardPackId, inGameCurrency, false));
		
		Purchase(null, null, null, inAppCost, null, inAppIsOffer, inGameElements, 
			(gameElements, cards) =>
			{
				if(callback != null)
				{
					callback(true, cards, null);
				}
			},
			(errMsg) =>
			{
				if(callback != null)
				{
					callback(false, null, errMsg);
				}
			},
			(gameElementIds) =>
			{
				if(callback != null)
				{
					callback(false, null, "Could not fetch cards, please try again.");
				}
			}
		);
	}

	/// <summary>
	/// Same single-element in-game purchase as PurchaseCards, but the callback gets no card list.
	/// </summary>
	public static void PurchaseItem(string inGameItemId, string inGameCurrency, Action<bool, string> callback)
	{
		float inAppCost = 0;
		bool inAppIsOffer = false;
		
		List<Tuple<string, string, bool>> inGameElements = new List<Tuple<string, string, bool>>();
		inGameElements.Add(new Tuple<string, string, bool>(inGameItemId, inGameCurrency, false));
		
		Purchase(null, null, null, inAppCost, null, inAppIsOffer, inGameElements, 
			(gameElements, cards) =>
			{
				if(callback != null)
				{
					callback(true, null);
				}
			},
			(errMsg) =>
			{
				if(callback != null)
				{
					callback(false, errMsg);
				}
			},
			(gameElementIds) =>
			{
				if(callback != null)
				{
					callback(false, "Could not purchase item, please try again.");
				}
			}
		);
	}
	
	/// <summary>
	/// Purchase the specified inAppGameElementId, inAppProductId, inAppCurrency, inAppCost, inAppReceipt, inAppIsOffer, inGameElements, onSuccess, onError and onPartialSuccess.
	/// </summary>
	/// <param name="inAppGameElementId">In app game element identifier.</param>
	/// <param name="inAppProductId">In app product identifier.</param>
	/// <param name="inAppCurrency">In app currency.</param>
	/// <param name="inAppCost">In app cost.</param>
	/// <param name="inAppReceipt">In app receipt.</param>
	/// <param name="inAppIsOffer">If set to <c>true</c> in app is offer.</param>
	/// <param name="inGameElements">In game elements.</param>
	/// <param name="onSuccess">On Complete Success</param>
	/// <param name="onError">On Complete Failure with Error Message</param>
	/// <param name="onPartialSuccess">On Partial Success with list of successfully purchased gameElementIds</param>
	public static void Purchase(
		string inAppGameElementId,
		string inAppProductId,
		string inAppCurrency,
		float inAppCost, 
		string inAppReceipt,
		bool inAppIsOffer,
		List<Tuple<string, string, bool>> inGameElements,
		Action<string[], string[]> onSuccess,
		Action<string> onError,
		Action<string[]> onPartialSuccess )
	{
		// Counts the items expected to succeed: every in-game tuple, plus one for the in-app item
		// when both its element id and product id are set. For example, two tuples with a complete
		// in-app pair expect 3, and without the product id they expect 2.
		int itemsToPurchase = (inGameElements != null ? inGameElements.Count : 0) + (!string.IsNullOrEmpty(inAppGameElementId) && !string.IsNullOrEmpty(inAppProductId) ? 1 : 0);
		// Marks the purchase as an offer if the in-app flag is set or any in-game tuple has its
		// third value true; offers refresh the player before reporting.
		bool isAnOfferPurchase = inAppIsOffer || (inGameElements != null && inGameElements.Any((ge) => ge.Third == true));

		// Null strings and a null element list are sent as empty values, and the app version is
		// sent as text.
		NinjumpDashAPIClient.PurchaseMake(PlayerProfile.Username, SessionId, SystemInfo.deviceUniqueIdentifier, DEVICE_TYPE, APP_VERSION + string.Empty,
			inAppGameElementId ?? string.Empty, inAppProductId ?? string.Empty, inAppCurrency ?? string.Empty, inAppCost, inAppReceipt ?? string.Empty, inAppIsOffer, inGameElements ?? new List<Tuple<string, string, bool>>(), 
			(response) =>
			{
				int successfullPurchases = 0;

				List<string> elementIds = new List<string>();
				List<string> cards = new List<string>(); 

				// All of InApp, InGame and PlayerStats must be present, or nothing is counted and
				// the outcome below is an error.
				if(CheckAPIResponseStatus(response, Schema.APIResponse.ResultFields.InApp, Schema.APIResponse.ResultFields.InGame, Schema.APIResponse.ResultFields.PlayerStats))
				{
					bool purchaseStatus = true;
					bool isFraud = false;

					IDictionary<string, object> inAppPurchaseResponse = (IDictionary<string, object>)response.Result[Schema.APIResponse.ResultFields.InApp];

					if(inAppPurchaseResponse != null)
					{
						// A fraud flag or a failed in-app charge prevents every in-game item from
						// being processed. A successful charge also counts dollars spent and
						// unlocks the in-app element.
						isFraud = (bool)inAppPurchaseResponse[Schema.APIResponse.ResultFields.InAppFields.Fraud];
						purchaseStatus &= (bool)inAppPurchaseResponse[Schema.APIResponse.ResultFields.InAppFields.Success];

						if(purchaseStatus)
						{
							PlayerInteractionEvents.IncrementTotalDollarPurchasesCount();
							PlayerInteractionEvents.IncrementTotalDollarsSpent(inAppCost);
							GameElementManager.AddToUnlockedContent(inAppGameElementId);
							successfullPurchases++;
							GameEvents.LogInAppPurchase(inAppGameElementId, inAppIsOffer);
						}
						else
						{
							GameEvents.LogPurchaseFailed(inAppGameElementId, inAppIsOffer);
						}
					}
					
					IDictionary<string, object> inGamePurchaseResponse = (IDictionary<string, object>)response.Result[Schema.APIResponse.ResultFields.InGame];
					
					if(!isFraud && purchaseStatus && inGamePurchaseResponse != null)
					{
						IDictionary<string, object> inGameData = (IDictionary<string, object>)inGamePurchaseResponse[Schema.APIResponse.ResultFields.InGameFields.Success];

						if(inGameData != null)
						{
							// In-game results are keyed "1", "2" and so on, matched to
							// inGameElements[i-1]. Because purchaseStatus is combined with &=, one
							// failure marks every later item as failed too. For example, results 1
							// true, 2 false, 3 true unlock only item 1.
							for(int i=1; i<=inGameData.Count; i++)
							{
								string idx = i.ToString();
								
								if(inGameData.ContainsKey(idx))
								{
									purchaseStatus &= (bool)inGameData[idx];
									Tuple<string, string, bool> geItem = inGameElements[i - 1];
									
									if(purchaseStatus)
									{
										GameElementManager.AddToUnlockedContent(geItem.First);
										successfullPurchases++;
										GameEvents.LogInGameItemPurchaseSuccess(geItem);
									}
									else
									{
										GameEvents.LogPurchaseFailed(geItem.First, geItem.Third);
									}
								}
							}
						}
					}

					// Cards are read from the top-level result, each returned to the caller and
					// added once to the local Player's cards.
					if(response.Result.ContainsKey(Schema.APIResponse.ResultFields.InGameFields.Cards))
					{
						JsonArray cardsArray = (JsonArray)response.Result[Schema.APIResponse.ResultFields.InGameFields.Cards];
						
						if(cardsArray != null && cardsArray.Count > 0)
						{
							foreach (object x in cardsArray)
							{
								string card = (string)x;
								cards.Add(card);

								if(Player != null && Player.Cards != null)
								{
									Player.Cards.AddCard(card, 1);
								}
							}
						}
					}
					
					// Fresh stats from the purchase are merged and mirrored so the currency totals
					// in LocalStorage match the server.
					IDictionary<string, object> playerStats = (IDictionary<string, object>)response.Result[Schema.APIResponse.ResultFields.PlayerStats];
					
					if(playerStats != null && Player != null && Player.PlayerStat != null)
					{
						Player.PlayerStat.UpdatePlayerStats(playerStats);
						UpdatePlayerValues(Player.PlayerStat);
					}
				}

				// Offer purchases fetch the Player again first, so the caller's success handler
				// sees the updated unlocks.
				if(isAnOfferPurchase)
				{
					GetPlayer((player) =>
					{
						// Every expected item counted calls onSuccess, and none counted calls
						// onError with the server message when a response exists. Anything in
						// between calls onPartialSuccess.
						if(itemsToPurchase == successfullPurchases)
						{
							if(onSuccess != null)
							{
								onSuccess(elementIds.ToArray(), cards.ToArray());
							}
						}
						else if(successfullPurchases == 0)
						{
							if(onError != null && response != null)
							{
								onError(response.Message);
							}
						}
						else if(onPartialSuccess != null)
						{
							onPartialSuccess(elementIds.ToArray());
						}
						
					});
				}
				else
				{
					// The same three-way outcome as above, reported at once because no player
					// refresh is needed.
					if(itemsToPurchase == successfullPurchases)
					{
						if(onSuccess != null)
						{
							onSuccess(elementIds.ToArray(), cards.ToArray());
						}
					}
					else if(successfullPurchases == 0)
					{
						if(onError != null && response != null)
						{
							onError(response.Message);
						}
					}
					else if(onPartialSuccess != null)
					{
						onPartialSuccess(elementIds.ToArray());
					}
				}
			}
		);
	}

	#endregion

	#region "SERVER GIFTS"

	/// <summary>
	/// Gets the server gifts which are sent by the game managers.
	/// </summary>
	/// <param name="callback">Callback.</param>
	public static void GetServerGifts(Action<List<ServerGift>> callback)
	{
		// Reads the Gift array into ServerGift objects; a failure gives null.
		if(!CheckSession<List<ServerGift>>(callback))
		{
			return;
		}

		NinjumpDashAPIClient.ServerGiftGetGifts(PlayerProfile.Username, SessionId, 
			(response) =>
			{
				CheckAPIResponseGetObjAndCallback<List<ServerGift>,JsonArray>(
					response,
					Schema.APIResponse.ResultFields.Gift,
					(gifts) => { return ServerGift.GetServerGiftsFromJsonArray(gifts); },
					callback);
			});
	}

	/// <summary>
	/// Accepts the server gift.
	/// </summary>
	/// <param name="giftId">Gift identifier.</param>
	/// <param name="callback">Callback(status,gameElementOrCurrencyAwarded,quantity)</param>
	public static void AcceptServerGift(string giftId, Action<bool, string, int> callback)
	{
		// A failed session gate answers (false, null, 0).
		if(!CheckSession<bool, string, int>(callback, false, null, 0))
		{
			return;
		}

		NinjumpDashAPIClient.ServerGiftAccept(PlayerProfile.Username, giftId, SessionId, 
			(response) =>
			{
				bool status = false;
				string gameElementOrCurrencyAwarded = null;
				int quantity = 0;

				if(CheckAPIResponseStatus(response, Schema.APIResponse.ResultFields.Gift))
				{
					// Reads the gift's accepted flag, awarded element or currency, and amount,
					// each only when present. Convert.ToInt32 accepts any boxed numeric type for
					// the amount.
					var dict = (response.Result[Schema.APIResponse.ResultFields.Gift] as IDictionary<string, object>);

					if(dict.ContainsKey("ac"))
					{
						status = (bool)dict["ac"];
					}

					if(dict.ContainsKey("gt"))
					{
						gameElementOrCurrencyAwarded = (string)dict["gt"];
					}
					
					if(dict.ContainsKey("gv"))
					{
						quantity = Convert.ToInt32(dict["gv"]);
					}

					// The award is applied locally only when accepted and when an element or
					// currency id is named.
					if(status && !string.IsNullOrEmpty(gameElementOrCurrencyAwarded))
					{
						GameElementManager.AcceptGift(gameElementOrCurrencyAwarded, quantity);
					}
				}

				if(callback != null)
				{
					callback(status, gameElementOrCurrencyAwarded, quantity);
				}

			});
	}

	#endregion

	#region "OFFERS MANAGER"

	public static void GetOffers(Action<List<Offer>> callback)
	{
		if(!CheckSession<List<Offer>>(callback))
		{
			return;
		}

		// Offers are parsed against the response's server timestamp.
		NinjumpDashAPIClient.OfferGetOffers(PlayerProfile.Username, SessionId, DEVICE_TYPE, 
			(response) =>
			{
				// The timestamp lambda always runs: a missing or non-long timestamp arrives as 0,
				// and offer parsing still goes ahead with that value.
				CheckAPIResponseGetObjAndCallback<long>(
					response,
					Schema.APIResponse.ResultFields.TimeStamp,
					(timeStamp) =>
					{
						CheckAPIResponseGetObjAndCallback<List<Offer>, JsonArray>(
							response,
							Schema.APIResponse.ResultFields.Offers,
							(array) => { return Offer.GetOffersFromArray(array, timeStamp); },
							(offers) =>
							{
								// Shared Offers is replaced only when parsing produced a list.
								if(offers != null)
								{
									Offers = offers;
								}
								
								if(callback != null)
								{
									callback(offers);
								}
							});
					});
			});
	}

	#endregion

	#region "HOURLY REWARD"

	public static void GetHourlyReward(Action<HourlyReward> callback)
	{
		if(!CheckSession<HourlyReward>(callback))
			return;

		// The reward is built only when the currency value, server timestamp and currency type are
		// all present. Otherwise the callback gets null and the stored reward stays.
		NinjumpDashAPIClient.HourlyRewardDetails(PlayerProfile.Username, SessionId, 
			(response) =>
			{
				HourlyReward hourlyReward = null;

				if(CheckAPIResponseStatus(response, 
					Schema.APIResponse.ResultFields.CurrencyValue,
					Schema.APIResponse.ResultFields.ServerTimeStamp, 
					Schema.APIResponse.ResultFields.CurrencyType))
				{
					hourlyReward = new HourlyReward(response.Result);
				}

				if(hourlyReward != null)
				{
					HourlyReward = hourlyReward;
				}

				if(callback != null)
				{
					callback(hourlyReward);
				}
			});
	}

	/// <summary>
	/// Claims the hourly reward and reports the server's Claimed flag.
	/// </summary>
	public static void ClaimHourlyReward(Action<bool> callback)
	{
		if(!CheckSession<bool>(callback))
			return;

		NinjumpDashAPIClient.HourlyRewardClaim(PlayerProfile.Username, SessionId, 
			(response) =>
			{
				bool status = false;
				
				if(CheckAPIResponseStatus(response, Schema.APIResponse.ResultFields.PlayerStats, Schema.APIResponse.ResultFields.Claimed, Schema.APIResponse.ResultFields.ServerTimeStamp))
				{
					status = (bool)response.Result[Schema.APIResponse.ResultFields.Claimed];

					if(status)
					{
						// The server timestamp is parsed from its string form and stored on the
						// Player as the last claim time. HourlyReward is then cleared so the next
						// GetHourlyReward fetches a fresh one.
						long timestamp = long.Parse(response.Result[Schema.APIResponse.ResultFields.ServerTimeStamp].ToString());

						if(Player != null)
						{
							Player.UpdateLastClaimedTimeStamp(timestamp);
						}

						HourlyReward = null;
					}

					// Stats are merged whenever the required keys are present, whether or not the
					// claim succeeded.
					IDictionary<string,object> playerStats = (IDictionary<string,object>)response.Result[Schema.APIResponse.ResultFields.PlayerStats];
					
					if(playerStats != null && Player != null && Player.PlayerStat != null)
					{
						Player.PlayerStat.UpdatePlayerStats(playerStats);
						UpdatePlayerValues(Player.PlayerStat);
					}
				}

				if(callback != null)
				{
					callback(status);
				}
			});
	}

	#endregion

	#region "FILE UPDATES"
	
	/// <summary>
	/// Gets the updates.
	/// </summary>
	/// <param name="callback">Callback.</param>
	public static void GetUpdates(Action<List<FileUpdate>> callback)
	{
		// No session gate. Sends the stored update number and data version, and returns the parsed
		// Updates list or null.
		NinjumpDashAPIClient.FileUpdateGetUpdates(PlayerProfile.Username, UPDATE_NO, DATA_VERSION, DEVICE_TYPE,
			(response) =>
		{
			CheckAPIResponseGetObjAndCallback<List<FileUpdate>, JsonArray>(response,
				Schema.APIResponse.ResultFields.Updates, 
				(updts) => { return FileUpdate.GetFileUpdatesFromArray(updts); }, 
				callback);
		});
	}
	
	#endregion

	#region "DEVICE SETTING"

	/// <summary>
	/// Gets the device settings and optionally callback.
	/// </summary>
	/// <param name="callback">Callback containing[Key, Value]</param>
	public static void GetDeviceSettings(Action<Dictionary<string, DeviceSetting>> callback)
	{
		// Fetches settings for this platform and parses the "data" array into a keyed dictionary.
		if(!CheckSession<Dictionary<string, DeviceSetting>>(callback))
		{
			return;
		}
		
		Util.Log("FETCHING DEVICE SETTINGS");
		NinjumpDashAPIClient.DeviceSettingsFetch(
			PlayerProfile.Username, 
			DEVICE_TYPE, 
			SessionId,
			(response) => 
		{
			CheckAPIResponseGetObjAndCallback<Dictionary<string, DeviceSetting>, JsonArray>(
				response,
				"data",
				(array) => { return DeviceSetting.GetDeviceSettingsFromJson(array); },
				(settings) =>
				{
					Util.Log("RECEIVED DEVICE SETTINGS");

					// A null or empty result is not stored, so the settings cached earlier in
					// memory and LocalStorage stay in effect.
					if(settings != null && settings.Count > 0)
					{
						DeviceSettings.UpdateDeviceSettings(settings);
					}

					if(callback != null)
					{
						callback(settings);
					}
				});
		});
	}

	#endregion
	
	#region "DATA"
	
	/// <summary>
	/// Returns player-level data parsed from the Data array, or null; nothing is stored here.
	/// </summary>
	public static void CheckPlayerLevelDataUpdates(Action<Data> callback)
	{
		if(!CheckSession<Data>(callback))
		{
			return;
		}

		NinjumpDashAPIClient.DataLevels(PlayerProfile.Username, SessionId, 
			(response) =>
			{
				CheckAPIResponseGetObjAndCallback<Data, JsonArray>(
					response,
					Schema.APIResponse.ResultFields.Data,
					(doc) => { return Data.GetDataFromPlayerLevelResponse(doc); },
					callback);
			});
	}
	
	/// <summary>
	/// Returns game-element data parsed from the Data array, or null; nothing is stored here.
	/// </summary>
	public static void CheckGameElementsDataUpdates(Action<Data> callback)
	{
		if(!CheckSession<Data>(callback))
		{
			return;
		}
		
		NinjumpDashAPIClient.DataGameElements(PlayerProfile.Username, SessionId, 
			(response) => 
			{
				CheckAPIResponseGetObjAndCallback<Data, JsonArray>(response, 
				Schema.APIResponse.ResultFields.Data,
				(doc) => {return Data.GetDataFromGameElementResponse(doc); },
				callback);
			});
	}
	
	#endregion

	#region "DAILY REWARDS"

	/// <summary>
	/// All four fields must be present before the calendar is built and stored as DailyRewards;
	/// otherwise the callback gets null.
	/// </summary>
	public static void GetDailyRewardsCalendar(Action<DailyReward> callback)
	{
		if(!CheckSession<DailyReward>(callback))
		{
			return;
		}

		NinjumpDashAPIClient.DailyRewardGetCalendar(PlayerProfile.Username, SessionId, DEVICE_TYPE, 
			(response) => 
		{
			DailyReward dailyReward = null;

			if(CheckAPIResponseStatus(response, "lc", 
				                      "cc", 
				                      "tl", 
				                      "cal"))
			{
				dailyReward = new DailyReward(response.Result);
				DailyRewards = dailyReward;
			}

			if(callback != null)
			{
				callback(dailyReward);
			}
		});
	}

	/// <summary>
	/// Needs both fields to build the result, which is returned but not stored.
	/// </summary>
	public static void GetDailyRewardD20Details(Action<DailyRewardD20> callback)
	{
		if(!CheckSession<DailyRewardD20>(callback))
		{
			return;
		}
		
		NinjumpDashAPIClient.DailyRewardD20Details(PlayerProfile.Username, SessionId, DEVICE_TYPE, 
			(response) => 
		{
			DailyRewardD20 dailyRewardD20 = null;
			
			if(CheckAPIResponseStatus(response, "lc", 
					"data"))
			{
				dailyRewardD20 = new DailyRewardD20(response.Result);
			}
			
			if(callback != null)
			{
				callback(dailyRewardD20);
			}
		});
	}

	/// <summary>
	/// Claims without choosing a character by passing a null character id.
	/// </summary>
	public static void ClaimDailyRewards(Action<DailyRewardClaimed, string> callback)
	{
		ClaimDailyRewards(null, callback);
	}

	public static void ClaimDailyRewards(string selectedCharacterId, Action<DailyRewardClaimed, string> callback)
	{
		if(!CheckSession<DailyRewardClaimed,string>(callback))
		{
			return;
		}

		NinjumpDashAPIClient.DailyRewardClaim(PlayerProfile.Username, SessionId, DEVICE_TYPE, selectedCharacterId, 
			(response) =>
			{
				DailyRewardClaimed dailyRewardClaimed = null;
				string errorMessage = null;

				// On success the rewards array becomes a DailyRewardClaimed and the stored
				// calendar is marked as no longer claimable today. On failure the server message
				// becomes the error text.
				if(CheckAPIResponseStatus(response, Schema.APIResponse.ResultFields.Rewards))
				{
					JsonArray rewards = CheckAPIResponseAndGet<JsonArray>(response, Schema.APIResponse.ResultFields.Rewards);
					dailyRewardClaimed = new DailyRewardClaimed(rewards);
					DailyRewards.UpdateCanClaimTodayStatus(false);
				}
				else
				{
					errorMessage = response.Message;
				}

				if(dailyRewardClaimed != null && dailyRewardClaimed.Count > 0)
				{
					// Each claimed reward is granted locally by its game element id and quantity.
					foreach (DailyRewardClaimedItem rewardItem in dailyRewardClaimed)
					{
						GameElementManager.AcceptGift(rewardItem.GameElementId, rewardItem.Quantity);
					}
				}

				if(callback != null)
				{
					callback(dailyRewardClaimed, errorMessage);
				}
			});
	}

	#endregion

	#region CURRENCY REWARD

	/// <summary>
	/// Reports a watched video ad with the race position and the current UTC time as whole seconds
	/// since 1970.
	/// </summary>
	public static void VideoAdWatched(int racePosition, Action<string, int> callback)
	{
		if(!CheckSession<string, int>(callback))
		{
			return;
		}

		long epochTimestamp = (long)System.DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1)).TotalSeconds;
		
		NinjumpDashAPIClient.VideoAdWatched(PlayerProfile.Username, SessionId, racePosition, epochTimestamp, (response) =>
		{
			string currencyType = string.Empty;
			int amount = 0;

			// IsError is not checked: any result is read for a currency type and an amount.
			if(response != null && response.Result != null)
			{
				if(response.Result.ContainsKey(Schema.APIResponse.ResultFields.CurrencyType))
				{
					currencyType = response.Result[Schema.APIResponse.ResultFields.CurrencyType].ToString();
				}

				if(response.Result.ContainsKey(Schema.APIResponse.ResultFields.AmountValue))
				{
					// The amount goes through Convert.ToInt16, so it must fit in -32768 to 32767.
					amount = System.Convert.ToInt16(response.Result[Schema.APIResponse.ResultFields.AmountValue]);
				}

				// The currency type is compared without case. For example, PlayerProfile.Coins 100
				// and an amount of 25 write 125 to both the Player stats and the "coins" key.
				// Other types are only reported to the callback.
				if(string.Compare(currencyType, "coin", true) == 0)
				{
					int coins = PlayerProfile.Coins + amount;

					if(Player != null && Player.PlayerStat != null)
					{
						Player.PlayerStat.Coins = coins;
					}

					LocalStorage.Instance.SetInt("coins", coins);
				}
				else if(string.Compare(currencyType, "jade", true) == 0)
				{
					int jades = PlayerProfile.Jades + amount;

					if(Player != null && Player.PlayerStat != null)
					{
						Player.PlayerStat.Jade = jades;
					}

					LocalStorage.Instance.SetInt("jades", jades);
				}
			}

			if(callback != null)
			{
				callback(currencyType, amount);
			}
		});
	}

	#endregion

	/// <summary>
	/// Keeps server-sent device settings in a static dictionary and copies each value's string to
	/// LocalStorage. Each getter reads the in-memory entry when present and otherwise converts the
	/// stored string. A key never received reads as default(T).
	/// </summary>
	public class DeviceSettings
	{
		private static Dictionary<string, DeviceSetting> _DeviceSettings;

		private static string GetLocalStorageKey(string key)
		{
			// For example, a setting key "k" is stored under "DevSetting_k".
			return string.Format("DevSetting_{0}", key);
		}

		public static void UpdateDeviceSettings(Dictionary<string, DeviceSetting> settings)
		{
			// A null or empty update is ignored, so earlier settings stay; a new set replaces the
			// whole dictionary.
			if(settings != null && settings.Count > 0)
			{
				_DeviceSettings = settings;
				
				foreach (var ds in settings)
				{
					// Only the raw string Value is kept, so after a restart each getter rebuilds
					// its value with its string converter.
					LocalStorage.Instance.SetString(GetLocalStorageKey(ds.Key), ds.Value.Value);
				}
			}
		}

		public static bool MatchMakingEnabled
		{
			get
			{
				// Two paths per setting: the cached object's typed value, or Convert.ToBoolean on
				// the stored string.
				return GetDeviceSettingValue<bool>(Schema.DeviceSetting.SettingKeys.MatchMakingStatus, (d) => {return d.ValueAsBool;}, Convert.ToBoolean);
			}
		}

		public static int MatchMakingRangeMin
		{
			get
			{
				// Read from the cached object, or converted from the stored string with
				// Convert.ToInt32.
				return GetDeviceSettingValue<int>(Schema.DeviceSetting.SettingKeys.MatchMakingRangeMin, (d) => {return d.ValueAsInt;}, Convert.ToInt32);
			}
		}

		public static int MatchMakingRangeMax
		{
			get
			{
				return GetDeviceSettingValue<int>(Schema.DeviceSetting.SettingKeys.MatchMakingRangeMax, (d) => {return d.ValueAsInt;}, Convert.ToInt32);
			}
		}
		
		public static int MatchMakingLevel
		{
			get
			{
				return GetDeviceSettingValue<int>(Schema.DeviceSetting.SettingKeys.MatchMakingLevel, (d) => {return d.ValueAsInt;}, Convert.ToInt32);
			}
		}

		public static int BotsWaitTime
		{
			get
			{
				return GetDeviceSettingValue<int>(Schema.DeviceSetting.SettingKeys.BotsWaitTime, (d) => { return d.ValueAsInt; }, Convert.ToInt32);
			}
		}

		public static int GameElementVersion
		{
			get
			{
				return GetDeviceSettingValue<int>(Schema.DeviceSetting.SettingKeys.GameElementVersion, (d) => {return d.ValueAsInt;}, Convert.ToInt32);
			}
		}
		
		public static int PlayerLevelVersion
		{
			get
			{
				return GetDeviceSettingValue<int>(Schema.DeviceSetting.SettingKeys.PlayerLevelVersion, (d) => {return d.ValueAsInt;}, Convert.ToInt32);
			}
		}
		
		public static string AdColonyAppId
		{
			get
			{
				// String settings use the stored text as is in both paths.
				return GetDeviceSettingValue<string>(Schema.DeviceSetting.SettingKeys.AdColonyAppId, (d) => { return d.Value; }, (c) => { return c; });
			}
		}
		
		public static string AdColonyZoneId
		{
			get
			{
				return GetDeviceSettingValue<string>(Schema.DeviceSetting.SettingKeys.AdColonyZoneId, (d) => { return d.Value; }, (c) => { return c; });
			}
		}

		private static T GetDeviceSettingValue<T>(string key, Func<DeviceSetting, T> selector, Func<string, T> localStorageConverter)
		{
			// The in-memory copy wins, and LocalStorage is read only when this process has not
			// received the key.
			if(_DeviceSettings != null && _DeviceSettings.ContainsKey(key))
			{
				return selector(_DeviceSettings[key]);
			}

			return GetDeviceSettingFromLocalStorage<T>(key, localStorageConverter);
		}

		/// <summary>
		/// Gets the device setting from local storage.
		/// </summary>
		/// <returns>The device setting from local storage.</returns>
		/// <param name="key">Key.</param>
		/// <typeparam name="T">The 1st type parameter.</typeparam>
		public static T GetDeviceSettingFromLocalStorage<T>(string key, Func<string,T> localStorageConverter)
		{
			var widgetLocalKey = GetLocalStorageKey(key);
			// An empty or missing stored string returns default(T): false, 0 or null, and the
			// converter is not called.
			string widgetValueAsString = LocalStorage.Instance.GetStringOrDefault(widgetLocalKey);
			
			if(!string.IsNullOrEmpty(widgetValueAsString))
				return localStorageConverter(widgetValueAsString);
			
			return default(T);
		}
	}
}
