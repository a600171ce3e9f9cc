// Stand-in for the game backend (NinjumpDashAPIClient, the REST client of the game's server): answers each call in process
// from BackendStore and the call's arguments, through its callback on a later frame (a Job).
using System;
using System.Collections;
using System.Collections.Generic;
using SimpleJson;
using R = Schema.APIResponse.ResultFields;

public static class NinjumpDashAPIClient
{
	#region Answering

	static Job Answer(Action<APIResponse> callback, Func<BackendStore, APIResponse> handle)
	{
		return Job.Create(Reply(callback, handle));
	}

	static IEnumerator Reply(Action<APIResponse> callback, Func<BackendStore, APIResponse> handle)
	{
		// With no network in between, a reply here cannot time out or fail to connect as a REST
		// client's call can, so slow or failed connections are never exercised through this stub.
		yield return null;
		BackendStore store = BackendStore.Load();
		APIResponse response = handle(store);
		store.Save();
		if (callback != null)
			callback(response);
	}

	/// <summary>Answers for the player of the session; an unknown session gets an error.</summary>
	static Job AnswerPlayer(string username, string sessionId, Action<APIResponse> callback, Func<BackendStore, PlayerRecord, APIResponse> handle)
	{
		return Answer(callback, (store) =>
		{
			PlayerRecord player = store.WithSession(username, sessionId);
			return player != null ? handle(store, player) : APIResponse.Error("Your session has expired.");
		});
	}

	static APIResponse Ok(params object[] fields)
	{
		JsonObject result = new JsonObject();
		for (int i = 0; i < fields.Length; i += 2)
			result[(string)fields[i]] = fields[i + 1];
		return APIResponse.Ok(result);
	}

	static JsonArray Array(IEnumerable items)
	{
		JsonArray array = new JsonArray();
		foreach (object item in items)
			array.Add(item);
		return array;
	}

	static JsonObject Stats(PlayerRecord p)
	{
		return new JsonObject { { "un", p.Username }, { "nm", p.Name }, { "coin", p.Coins }, { "jade", p.Jade }, { "xp", p.XP },
			{ "md", p.Medals }, { "tr", p.Trophies }, { "rt", p.RacesTotal }, { "rw", p.RacesWon }, { "dt", p.Deaths },
			{ "ht", p.Hits }, { "sh", p.Shield }, { "ch", p.Character }, { "cl", p.Colour } };
	}

	static JsonObject PlayerData(PlayerRecord p)
	{
		if (p == null)
			return null;
		JsonObject data = Stats(p);
		data["em"] = p.Email;
		data["fbid"] = p.FacebookId;
		data["uc"] = Array(p.Unlocked);
		data["fu"] = Array(p.Features);
		data["cu"] = Array(p.CardsUnlocked);
		data["cd"] = Array(p.Cards);
		data["tn"] = Array(p.Taunts);
		data["lct"] = p.LastHourlyClaim;
		return data;
	}

	static JsonObject RequestData(RequestRecord r)
	{
		return new JsonObject { { "su", r.From }, { "sn", r.FromName }, { "sc", r.FromCharacter }, { "scl", r.FromColour },
			{ "sa", null }, { "rm", r.Room }, { "zn", r.Zone }, { "sg", r.Signature } };
	}

	#endregion

	#region Status and session

	public static void StatusPing(Action<APIResponse> callback)
	{
		Answer(callback, (store) => Ok(R.Status, "OK"));
	}

	public static void StatusVersion(Action<APIResponse> callback)
	{
		// The version is fixed in this stub rather than reported by a server.
		Answer(callback, (store) => Ok(R.Version, "1.2"));
	}

	public static Job SessionCreate(string username, string deviceId, string deviceType, Action<APIResponse> callback)
	{
		return Answer(callback, (store) =>
		{
			PlayerRecord p = store.Find(username);
			if (p == null)
				return Ok(R.NotFound, true);
			p.DeviceId = deviceId;
			return Ok(R.SessionId, store.NewSession(p), R.Player, PlayerData(p));
		});
	}

	public static void SessionCheck(string username, string sessionId, Action<APIResponse> callback)
	{
		Answer(callback, (store) => Ok(R.Valid, store.WithSession(username, sessionId) != null));
	}

	public static void SessionKill(string username, Action<APIResponse> callback)
	{
		Answer(callback, (store) =>
		{
			foreach (string sessionId in new List<string>(store.Sessions.Keys))
				if (string.Compare(store.Sessions[sessionId], username, true) == 0)
					store.Sessions.Remove(sessionId);
			return Ok(R.Killed, true);
		});
	}

	#endregion

	#region Players

	public static void PlayerRegister(string username, string name, string deviceType, string deviceId, int race1Pos, int race1XP,
		int race2Pos, int race2XP, int racesTotal, Action<APIResponse> callback)
	{
		Answer(callback, (store) =>
		{
			if (store.Find(username) != null)
				return Ok(R.Created, false, R.SessionId, null, R.Message, "This username is taken.");
			PlayerRecord p = new PlayerRecord
			{
				Username = username.ToLower(), Name = name, DeviceId = deviceId, Coins = BackendStore.StartCoins, Jade = BackendStore.StartJade,
				XP = race1XP + race2XP, RacesTotal = racesTotal, RacesWon = (race1Pos == 1 ? 1 : 0) + (race2Pos == 1 ? 1 : 0),
				Character = BackendStore.StartCharacters[0]
			};
			foreach (string character in BackendStore.StartCharacters)
				p.UnlockCharacter(character);
			p.Colour = CharacterManager.GetCharacterById(p.Character).DefaultCharacterColor.Id;
			foreach (string taunt in BackendStore.StartTaunts)
				p.Unlock(taunt);
			p.Taunts.AddRange(BackendStore.StartTaunts);
			store.Players[p.Username] = p;
			return Ok(R.Created, true, R.SessionId, store.NewSession(p), R.Player, PlayerData(p));
		});
	}

	public static void PlayerCheckForUsername(string username, Action<APIResponse> callback)
	{
		Answer(callback, (store) => Ok(R.Exists, store.Find(username) != null));
	}

	public static void PlayerCheckForUsernameAndDevice(string username, string deviceId, string deviceType, Action<APIResponse> callback)
	{
		Answer(callback, (store) =>
		{
			PlayerRecord p = store.Find(username);
			return Ok(R.Exists, p != null, R.AutoLogin, p != null && p.DeviceId == deviceId);
		});
	}

	public static void PlayerCheckLogins(string username, Action<APIResponse> callback)
	{
		Answer(callback, (store) =>
		{
			PlayerRecord p = store.Find(username);
			return Ok(R.Facebook, p != null && !string.IsNullOrEmpty(p.FacebookId), R.GameCenter, p != null && !string.IsNullOrEmpty(p.GameCenterId),
				R.GooglePlay, p != null && !string.IsNullOrEmpty(p.GooglePlayId));
		});
	}

	public static void PlayerVerifyCredentials(string username, string password, string deviceId, string deviceType, Action<APIResponse> callback)
	{
		Answer(callback, (store) =>
		{
			PlayerRecord p = store.Find(username);
			if (p == null || p.Password == null || p.Password != password)
				return Ok(R.Valid, false, R.SessionId, null, R.Player, null, R.Message, "Wrong username or password.");
			p.DeviceId = deviceId;
			return Ok(R.Valid, true, R.SessionId, store.NewSession(p), R.Player, PlayerData(p));
		});
	}

	/// <summary>The server would mail a reset link to the player's email.</summary>
	public static void PlayerForgotPassword(string username, Action<APIResponse> callback)
	{
		Answer(callback, (store) =>
		{
			PlayerRecord p = store.Find(username);
			// No mail is sent in this stub; the answer only tells whether the player has an email
			// on file.
			return Ok(R.Updated, p != null && !string.IsNullOrEmpty(p.Email));
		});
	}

	public static void PlayerGetRandomUsername(string deviceType, string deviceId, Action<APIResponse> callback)
	{
		Answer(callback, (store) =>
		{
			int number = 1000 + store.Players.Count;
			while (store.Find("ninja" + number) != null)
				number++;
			return Ok(R.Username, "ninja" + number);
		});
	}

	public static void PlayerGetPlayer(string username, string sessionId, Action<APIResponse> callback)
	{
		Answer(callback, (store) => store.Sessions.ContainsKey(sessionId ?? string.Empty)
			? Ok(R.Player, PlayerData(store.Find(username))) : APIResponse.Error("Your session has expired."));
	}

	public static void PlayerGetPlayerByFacebookId(string facebookId, Action<APIResponse> callback)
	{
		Answer(callback, (store) => Ok(R.Player, PlayerData(store.FindBy((p) => facebookId != null && p.FacebookId == facebookId))));
	}

	public static void PlayerGetPlayerByGameCenterId(string gameCenterId, Action<APIResponse> callback)
	{
		Answer(callback, (store) => Ok(R.Player, PlayerData(store.FindBy((p) => gameCenterId != null && p.GameCenterId == gameCenterId))));
	}

	public static void PlayerGetPlayerByGooglePlayId(string googlePlayId, Action<APIResponse> callback)
	{
		Answer(callback, (store) => Ok(R.Player, PlayerData(store.FindBy((p) => googlePlayId != null && p.GooglePlayId == googlePlayId))));
	}

	public static void PlayerUpdatePassword(string username, string email, string password, string sessionId, Action<APIResponse> callback)
	{
		AnswerPlayer(username, sessionId, callback, (store, p) =>
		{
			p.Email = email;
			p.Password = password;
			return Ok(R.Updated, true);
		});
	}

	/// <summary>Links a Facebook id that no other player has; the first link may give the reward character.</summary>
	public static void PlayerUpdateFacebook(string username, string facebookId, string facebookToken, string sessionId, string deviceId,
		string deviceType, bool giveReward, Action<APIResponse> callback)
	{
		AnswerPlayer(username, sessionId, callback, (store, p) =>
		{
			if (store.FindBy((o) => o != p && o.FacebookId == facebookId) != null)
				return Ok(R.Updated, false, R.Message, "This Facebook account is linked to another player.");
			if (giveReward && string.IsNullOrEmpty(p.FacebookId))
				p.UnlockCharacter(BackendStore.FacebookRewardCharacter);
			p.FacebookId = facebookId;
			return Ok(R.Updated, true);
		});
	}

	public static void PlayerUpdateGameCenterId(string username, string sessionId, string gameCenterId, string gameCenterAlias, string deviceId,
		string deviceType, Action<APIResponse> callback)
	{
		AnswerPlayer(username, sessionId, callback, (store, p) =>
		{
			if (store.FindBy((o) => o != p && o.GameCenterId == gameCenterId) != null)
				return Ok(R.Updated, false, R.Message, "This Game Center account is linked to another player.");
			p.GameCenterId = gameCenterId;
			return Ok(R.Updated, true);
		});
	}

	public static void PlayerUpdateGooglePlayId(string username, string sessionId, string googlePlayId, string googlePlayAlias, string deviceId,
		string deviceType, Action<APIResponse> callback)
	{
		AnswerPlayer(username, sessionId, callback, (store, p) =>
		{
			if (store.FindBy((o) => o != p && o.GooglePlayId == googlePlayId) != null)
				return Ok(R.Updated, false, R.Message, "This Google Play account is linked to another player.");
			p.GooglePlayId = googlePlayId;
			return Ok(R.Updated, true);
		});
	}

	public static void PlayerUpdatePushToken(string username, string deviceType, string deviceId, string token, string sessionId, string timeZone,
		Action<APIResponse> callback)
	{
		AnswerPlayer(username, sessionId, callback, (store, p) =>
		{
			p.PushToken = token;
			return Ok(R.Updated, true);
		});
	}

	/// <summary>Equips an owned character in the given colour.</summary>
	public static void PlayerUpdateCostume(string username, string characterId, string colourId, string sessionId, Action<APIResponse> callback)
	{
		AnswerPlayer(username, sessionId, callback, (store, p) =>
		{
			if (!p.Unlocked.Contains(characterId))
				return Ok(R.Updated, false, R.Message, "This character is not yours.");
			p.Character = characterId;
			p.Colour = colourId;
			return Ok(R.Updated, true);
		});
	}

	/// <summary>Makes an owned taunt the active one of its pack.</summary>
	public static void PlayerUpdateTaunt(string username, string tauntId, string sessionId, Action<APIResponse> callback)
	{
		AnswerPlayer(username, sessionId, callback, (store, p) =>
		{
			TauntInfo taunt = TauntPackManager.GetTauntById(tauntId);
			if (taunt == null || !p.Unlocked.Contains(tauntId))
				return Ok(R.Updated, false, R.Message, "This taunt is not yours.");
			p.Taunts.RemoveAll((id) =>
			{
				TauntInfo active = TauntPackManager.GetTauntById(id);
				return active != null && active.PackInfo.Name == taunt.PackInfo.Name;
			});
			p.Taunts.Add(tauntId);
			return Ok(R.Updated, true);
		});
	}

	#endregion

	#region Leaderboards

	static APIResponse Leaderboard(List<PlayerRecord> players, int page, int count)
	{
		players.Sort((a, b) => a.Trophies != b.Trophies ? b.Trophies.CompareTo(a.Trophies) : b.XP.CompareTo(a.XP));
		JsonArray rows = new JsonArray();
		for (int i = Math.Max(0, (page - 1) * count); i < players.Count && rows.Count < count; i++)
			rows.Add(Stats(players[i]));
		return Ok(R.LeaderBoard, new JsonObject { { "players", rows } });
	}

	public static void LeaderboardGlobal(string username, string sessionId, int page, int count, Action<APIResponse> callback)
	{
		AnswerPlayer(username, sessionId, callback, (store, p) => Leaderboard(new List<PlayerRecord>(store.Players.Values), page, count));
	}

	public static void LeaderboardFriends(string username, string sessionId, int page, int count, Action<APIResponse> callback)
	{
		AnswerPlayer(username, sessionId, callback, (store, p) =>
		{
			List<PlayerRecord> players = new List<PlayerRecord> { p };
			foreach (string friend in p.Friends)
				if (store.Find(friend) != null)
					players.Add(store.Find(friend));
			return Leaderboard(players, page, count);
		});
	}

	#endregion

	#region Friends and requests

	static List<RequestRecord> RequestsTo(BackendStore store, string username, string type)
	{
		long oldest = BackendStore.Now - BackendStore.RaceInviteSeconds;
		return store.Requests.FindAll((r) => r.To == username && r.Type == type && (type == "friend" || r.Time >= oldest));
	}

	static JsonArray RequestsData(List<RequestRecord> requests)
	{
		return Array(requests.ConvertAll(RequestData));
	}

	public static void RequestAddFriendRequest(string username, string name, string characterId, string colourId, string receiverUsername,
		string sessionId, string signature, Action<APIResponse> callback)
	{
		AnswerPlayer(username, sessionId, callback, (store, p) =>
		{
			PlayerRecord receiver = store.Find(receiverUsername);
			if (receiver == null)
				return Ok(R.Invited, false, R.Message, "This user does not exist.");
			if (p.Friends.Contains(receiver.Username))
				return Ok(R.Invited, false, R.Message, "This user is already your friend.");
			if (store.Requests.Exists((r) => r.Type == "friend" && r.From == p.Username && r.To == receiver.Username))
				return Ok(R.Invited, false, R.Message, "You have already sent a request to this user.");
			store.Requests.Add(new RequestRecord { Type = "friend", From = p.Username, To = receiver.Username, FromName = name,
				FromCharacter = characterId, FromColour = colourId, Signature = signature, Time = BackendStore.Now });
			return Ok(R.Invited, true, R.Message, "Friend request sent.");
		});
	}

	/// <summary>Invites to a race; one invite is kept per sender and receiver, so a new one replaces the last.</summary>
	public static void RequestAddRaceRequest(string username, string sessionId, string name, string characterId, string colourId,
		string inviteeUsername, string room, string zone, string signature, Action<APIResponse> callback)
	{
		AnswerPlayer(username, sessionId, callback, (store, p) =>
		{
			PlayerRecord invitee = store.Find(inviteeUsername);
			if (invitee == null)
				return Ok(R.Invited, false, R.Message, "This user does not exist.");
			store.Requests.RemoveAll((r) => r.Type == "race" && r.From == p.Username && r.To == invitee.Username);
			store.Requests.Add(new RequestRecord { Type = "race", From = p.Username, To = invitee.Username, FromName = name,
				FromCharacter = characterId, FromColour = colourId, Room = room, Zone = zone, Signature = signature, Time = BackendStore.Now });
			return Ok(R.Invited, true);
		});
	}

	public static void RequestFriendRequests(string username, string sessionId, Action<APIResponse> callback)
	{
		AnswerPlayer(username, sessionId, callback, (store, p) => Ok(R.Requests, RequestsData(RequestsTo(store, p.Username, "friend"))));
	}

	public static void RequestRaceRequests(string username, string sessionId, Action<APIResponse> callback)
	{
		AnswerPlayer(username, sessionId, callback, (store, p) => Ok(R.Requests, RequestsData(RequestsTo(store, p.Username, "race"))));
	}

	public static void RequestAllPendingRequests(string username, string sessionId, Action<APIResponse> callback)
	{
		AnswerPlayer(username, sessionId, callback, (store, p) => Ok(R.FriendRequests, RequestsData(RequestsTo(store, p.Username, "friend")),
			R.RaceRequests, RequestsData(RequestsTo(store, p.Username, "race"))));
	}

	/// <summary>Answers a friend request; accepting makes both players friends. "accepted" tells the answer was taken.</summary>
	public static void RequestUpdateFriendRequest(string username, string senderUsername, bool isAccepted, string sessionId, Action<APIResponse> callback)
	{
		AnswerPlayer(username, sessionId, callback, (store, p) =>
		{
			PlayerRecord sender = store.Find(senderUsername);
			int answered = store.Requests.RemoveAll((r) => r.Type == "friend" && sender != null &&
				((r.From == sender.Username && r.To == p.Username) || (r.From == p.Username && r.To == sender.Username)));
			if (answered == 0)
				return Ok(R.Accepted, false, R.Message, "This request is no longer pending.");
			if (isAccepted && !p.Friends.Contains(sender.Username))
			{
				p.Friends.Add(sender.Username);
				sender.Friends.Add(p.Username);
			}
			return Ok(R.Accepted, true);
		});
	}

	public static void RequestUpdateRaceRequest(string username, string senderUsername, bool isAccepted, string sessionId, Action<APIResponse> callback)
	{
		AnswerPlayer(username, sessionId, callback, (store, p) =>
		{
			int answered = store.Requests.RemoveAll((r) => r.Type == "race" && r.To == p.Username && string.Compare(r.From, senderUsername, true) == 0);
			return Ok(R.Accepted, answered > 0);
		});
	}

	public static void FriendGetAll(string username, string sessionId, Action<APIResponse> callback)
	{
		AnswerPlayer(username, sessionId, callback, (store, p) =>
		{
			JsonArray friends = new JsonArray();
			foreach (string username2 in p.Friends)
			{
				PlayerRecord f = store.Find(username2);
				if (f != null)
					friends.Add(new JsonObject { { "un", f.Username }, { "nm", f.Name }, { "fbid", f.FacebookId }, { "ch", f.Character }, { "cl", f.Colour } });
			}
			return Ok(R.Friends, friends);
		});
	}

	/// <summary>Presence is the chat's: the server lists every friend as offline.</summary>
	public static void FriendGetStatus(string username, string sessionId, Action<APIResponse> callback)
	{
		AnswerPlayer(username, sessionId, callback, (store, p) =>
			Ok(R.Friends, Array(p.Friends.ConvertAll((f) => (object)new JsonObject { { "un", f }, { "on", false } }))));
	}

	public static void FriendRemoveFriend(string username, string friendUsername, string sessionId, Action<APIResponse> callback)
	{
		AnswerPlayer(username, sessionId, callback, (store, p) =>
		{
			PlayerRecord friend = store.Find(friendUsername);
			bool removed = friend != null && p.Friends.Remove(friend.Username);
			if (removed)
				friend.Friends.Remove(p.Username);
			return Ok(R.Removed, removed);
		});
	}

	#endregion

	#region Races

	/// <summary>Takes the cards used from the player's; a race with a card the player does not hold is refused.</summary>
	public static void RaceStart(string username, string sessionId, string mapId, string raceType, string roomId, string[] cardsUsed,
		string multiplierUsed, float appVersion, bool isTutorial, Action<APIResponse> callback)
	{
		AnswerPlayer(username, sessionId, callback, (store, p) =>
		{
			List<string> cards = new List<string>(p.Cards);
			foreach (string card in cardsUsed ?? new string[0])
				if (!cards.Remove(card))
					return Ok(R.Created, false, R.Message, "You do not have this card.");
			p.Cards = cards;
			return Ok(R.Created, true);
		});
	}

	/// <summary>Adds the race to the player's stats: the xp given, the medals of the position at the player's level, and
	/// the cards the new level unlocks, and leagues from their level.</summary>
	public static Job RaceEnd(string username, string sessionId, string roomId, int xp, int position, float time, int deaths, int hits,
		string multiplierCardUsed, Action<APIResponse> callback)
	{
		return AnswerPlayer(username, sessionId, callback, (store, p) =>
		{
			int medals = PlayerLevelManager.GetPlayerLevelInfoByXP(p.XP).Medals(position);
			p.XP += xp;
			p.RacesTotal++;
			p.RacesWon += position == 1 ? 1 : 0;
			p.Deaths += deaths;
			p.Hits += hits;
			p.Medals += medals;
			p.Trophies += medals;
			JsonArray unlocked = new JsonArray();
			int level = PlayerLevelManager.GetPlayerLevelInfoByXP(p.XP).Level;
			foreach (CardInfo card in CardManager.AllCards)
			{
				if (card.UnlockLevel <= level && !p.CardsUnlocked.Contains(card.Id))
				{
					p.CardsUnlocked.Add(card.Id);
					unlocked.Add(card.Id);
				}
			}
			if (level >= BackendStore.LeagueUnlockLevel && !p.Features.Contains(BackendStore.LeagueFeature))
			{
				p.Features.Add(BackendStore.LeagueFeature);
				unlocked.Add(BackendStore.LeagueFeature);
			}
			return Ok(R.Updated, true, R.PlayerStats, Stats(p), R.Unlocked, unlocked, R.Gifts, new JsonArray());
		});
	}

	/// <summary>The podium's message: the player's rank in the league after the race's medals.</summary>
	public static void RaceCallToActionForPodium(string username, string sessionId, int totalXP, int totalMedals, Action<APIResponse> callback)
	{
		AnswerPlayer(username, sessionId, callback, (store, p) =>
		{
			LeagueRecord league;
			if (p.LeagueId == null || !store.Leagues.TryGetValue(p.LeagueId, out league))
				return Ok("title", p.Username, "desc", "Win races to earn medals and join a league.", "pic", "default_avatar");
			int rank = 1, previousRank = 1;
			foreach (string member in league.Members)
			{
				PlayerRecord other = store.Find(member);
				rank += other != null && other != p && other.Medals > totalMedals ? 1 : 0;
				previousRank += other != null && other != p && other.Medals > p.Medals ? 1 : 0;
			}
			return Ok("title", p.Username, "desc", string.Format("You are #{0} in the {1} League.", rank, league.Type), "pic", "default_avatar",
				"rank", "#" + rank, "shield", league.Type, "arrow", rank < previousRank ? "up_arrow" : rank > previousRank ? "down_arrow" : "middle_arrow");
		});
	}

	#endregion

	#region Leagues

	static int LeagueReward(int rank)
	{
		return rank == 1 ? 500 : rank == 2 ? 300 : rank == 3 ? 200 : rank <= 9 ? 100 : 50;
	}

	/// <summary>The members by medals, most first.</summary>
	static List<PlayerRecord> Ranked(BackendStore store, LeagueRecord league)
	{
		List<PlayerRecord> members = league.Members.ConvertAll(store.Find).FindAll((m) => m != null);
		return new List<PlayerRecord>(System.Linq.Enumerable.OrderByDescending(members, (m) => m.Medals));
	}

	static JsonObject LeagueData(BackendStore store, LeagueRecord league, PlayerRecord owner)
	{
		JsonArray players = new JsonArray();
		foreach (PlayerRecord member in Ranked(store, league))
		{
			JsonObject row = Stats(member);
			row["rwv"] = LeagueReward(players.Count + 1);
			row["rwt"] = "coins";
			row["ow"] = member == owner;
			players.Add(row);
		}
		return new JsonObject { { "id", league.Id }, { "tp", league.Type }, { "et", league.End }, { "sts", BackendStore.Now }, { "ll", false }, { "pl", players } };
	}

	public static void LeagueGetLeague(string username, string sessionId, Action<APIResponse> callback)
	{
		AnswerPlayer(username, sessionId, callback, (store, p) =>
		{
			LeagueRecord league;
			return p.LeagueId != null && store.Leagues.TryGetValue(p.LeagueId, out league) ? Ok(R.League, LeagueData(store, league, p)) : Ok();
		});
	}

	/// <summary>Puts the player in a league of their tier. Leaving an ended league pays its reward and moves the player up
	/// (top 3) or down (below 9); the first league pays the joining coins. Medals count again from 0.</summary>
	public static void LeagueCreate(string username, string sessionId, Action<APIResponse> callback)
	{
		AnswerPlayer(username, sessionId, callback, (store, p) =>
		{
			LeagueRecord league;
			if (p.LeagueId != null && store.Leagues.TryGetValue(p.LeagueId, out league))
			{
				if (league.End > BackendStore.Now)
					return Ok(R.League, LeagueData(store, league, p));
				int rank = Ranked(store, league).IndexOf(p) + 1;
				p.Coins += LeagueReward(rank);
				int tier = System.Array.IndexOf(BackendStore.LeagueTypes, league.Type) + (rank <= 3 ? 1 : rank > 9 ? -1 : 0);
				p.Shield = BackendStore.LeagueTypes[Math.Max(0, Math.Min(tier, BackendStore.LeagueTypes.Length - 1))];
			}
			else
			{
				p.Coins += BackendStore.LeagueJoinCoins;
			}
			p.Medals = 0;
			league = null;
			foreach (LeagueRecord open in store.Leagues.Values)
				if (open.Type == p.Shield && open.End > BackendStore.Now && open.Members.Count < BackendStore.LeagueSize)
					league = open;
			if (league == null)
			{
				league = new LeagueRecord { Id = store.NewId("league-"), Type = p.Shield, End = BackendStore.Now + BackendStore.LeagueSeconds };
				store.Leagues[league.Id] = league;
			}
			league.Members.Add(p.Username);
			p.LeagueId = league.Id;
			return Ok(R.League, LeagueData(store, league, p));
		});
	}

	#endregion

	#region Purchases, gifts and offers

	/// <summary>Gives what a game element holds: coin and jade packs their quantity, card packs that many cards drawn from
	/// the cards the player has unlocked, features, cards, an offer the elements it holds, and anything else as unlocked
	/// content (an offer too, so it is not offered again).</summary>
	static void Give(PlayerRecord p, string id, JsonArray cards)
	{
		GameElement element = GameElementManager.GetGameElementById(id);
		switch (element != null ? element.Type : null)
		{
		case "coin": p.Coins += element.Value; break;
		case "jade": p.Jade += element.Value; break;
		case "feature": if (!p.Features.Contains(id)) p.Features.Add(id); break;
		case "card": p.Cards.Add(id); cards.Add(id); break;
		case "cardpacks":
			List<string> pool = p.CardsUnlocked.Count > 0 ? p.CardsUnlocked : CardManager.AllCards.ConvertAll((c) => c.Id);
			for (int i = 0; i < element.Value; i++)
			{
				string card = pool[UnityEngine.Random.Range(0, pool.Count)];
				p.Cards.Add(card);
				cards.Add(card);
			}
			break;
		case "offer": element.Holds.ForEach((held) => Give(p, held, cards)); p.Unlock(id); break;
		default: p.Unlock(id); break;
		}
	}

	/// <summary>Buys a game element at its catalogue price in the given currency; false when the player has too little.</summary>
	static bool Buy(PlayerRecord p, string id, string currency, JsonArray cards)
	{
		GameElement element = GameElementManager.GetGameElementById(id);
		GameElementCurrency price = element != null ? element.Currency.GetCurrencyByCurrencyType(currency) : null;
		int cost = price != null ? (int)price.Value : 0;
		if (price == null || (currency == "coin" ? p.Coins : currency == "jade" ? p.Jade : -1) < cost)
			return false;
		if (currency == "coin")
			p.Coins -= cost;
		else
			p.Jade -= cost;
		Give(p, id, cards);
		return true;
	}

	/// <summary>An app store purchase counts when it comes with the store's receipt; then each in-game element is bought
	/// in turn, "1", "2"... in the order given.</summary>
	public static void PurchaseMake(string username, string sessionId, string deviceId, string deviceType, string appVersion,
		string inAppGameElementId, string inAppProductId, string inAppCurrency, float inAppCost, string inAppReceipt, bool inAppIsOffer,
		List<Tuple<string, string, bool>> inGameElements, Action<APIResponse> callback)
	{
		AnswerPlayer(username, sessionId, callback, (store, p) =>
		{
			JsonArray cards = new JsonArray();
			string message = string.Empty;
			JsonObject inApp = null;
			if (!string.IsNullOrEmpty(inAppGameElementId) && !string.IsNullOrEmpty(inAppProductId))
			{
				// Any non-empty receipt counts as paid and nothing is checked with a store, so
				// Fraud is always false here even though the answer carries that field.
				bool paid = !string.IsNullOrEmpty(inAppReceipt);
				if (paid)
					Give(p, inAppGameElementId, cards);
				else
					message = "The payment was not completed.";
				inApp = new JsonObject { { R.InAppFields.Fraud, false }, { R.InAppFields.Success, paid } };
			}
			JsonObject bought = new JsonObject();
			for (int i = 0; i < inGameElements.Count; i++)
			{
				bool ok = Buy(p, inGameElements[i].First, inGameElements[i].Second, cards);
				bought[(i + 1).ToString()] = ok;
				if (!ok)
					message = "You do not have enough coins or jade.";
			}
			return Ok(R.InApp, inApp, R.InGame, new JsonObject { { R.InGameFields.Success, bought } }, R.PlayerStats, Stats(p),
				R.InGameFields.Cards, cards, R.Message, message);
		});
	}

	public static void ServerGiftGetGifts(string username, string sessionId, Action<APIResponse> callback)
	{
		AnswerPlayer(username, sessionId, callback, (store, p) => Ok(R.Gift, Array(store.Gifts.FindAll((g) => g.To == p.Username).ConvertAll((g) =>
			(object)new JsonObject { { "id", g.Id }, { "gt", g.Element }, { "gv", g.Quantity }, { "msg", g.Message } }))));
	}

	/// <summary>Gives a gift: coins or jade by name, a coin or jade pack times the quantity, or the element itself.</summary>
	public static void ServerGiftAccept(string username, string giftId, string sessionId, Action<APIResponse> callback)
	{
		AnswerPlayer(username, sessionId, callback, (store, p) =>
		{
			GiftRecord gift = store.Gifts.Find((g) => g.Id == giftId && g.To == p.Username);
			if (gift == null)
				return Ok(R.Gift, new JsonObject { { "ac", false } }, R.Message, "This gift is gone.");
			store.Gifts.Remove(gift);
			if (gift.Element == "coin")
				p.Coins += gift.Quantity;
			else if (gift.Element == "jade")
				p.Jade += gift.Quantity;
			else
				for (int i = 0; i < gift.Quantity; i++)
					Give(p, gift.Element, new JsonArray());
			return Ok(R.Gift, new JsonObject { { "ac", true }, { "gt", gift.Element }, { "gv", gift.Quantity } });
		});
	}

	/// <summary>The offers of the game's catalogue the player has not bought, each for a week, showing the character and
	/// colour they hold; their art is served from the program's Resources/Offers folder.</summary>
	public static void OfferGetOffers(string username, string sessionId, string deviceType, Action<APIResponse> callback)
	{
		AnswerPlayer(username, sessionId, callback, (store, p) =>
		{
			JsonArray offers = new JsonArray();
			foreach (GameElement offer in GameElementManager.GetGameElementsByType("offer"))
			{
				if (p.Unlocked.Contains(offer.Id) || offer.Currency.Count == 0)
					continue;
				string character = offer.Holds.Find((id) => GameElementManager.GetGameElementById(id).Type == "character");
				string colour = offer.Holds.Find((id) => GameElementManager.GetGameElementById(id).Type == "color");
				string art = offer.Image != null ? "file://" + System.IO.Path.Combine(AppContext.BaseDirectory, "Resources", "Offers", offer.Image + ".png") : string.Empty;
				offers.Add(new JsonObject { { "id", offer.Id }, { "ge", offer.Id }, { "pid", offer.ProductId }, { "tt", offer.Name }, { "ds", offer.Name },
					{ "th", art }, { "img", art }, { "cost", offer.Currency[0].Value }, { "cur", offer.Currency[0].Type },
					{ "ch", character }, { "cl", colour }, { "an", character != null } });
			}
			return Ok(R.TimeStamp, BackendStore.Now, R.Offers, offers);
		});
	}

	#endregion

	#region Rewards

	public static void HourlyRewardDetails(string username, string sessionId, Action<APIResponse> callback)
	{
		AnswerPlayer(username, sessionId, callback, (store, p) =>
			Ok(R.CurrencyValue, BackendStore.HourlyRewardCoins, R.CurrencyType, "coin", R.ServerTimeStamp, BackendStore.Now));
	}

	public static void HourlyRewardClaim(string username, string sessionId, Action<APIResponse> callback)
	{
		AnswerPlayer(username, sessionId, callback, (store, p) =>
		{
			bool claimed = BackendStore.Now - p.LastHourlyClaim >= BackendStore.HourlyRewardSeconds;
			if (claimed)
			{
				p.Coins += BackendStore.HourlyRewardCoins;
				p.LastHourlyClaim = BackendStore.Now;
			}
			return Ok(R.PlayerStats, Stats(p), R.Claimed, claimed, R.ServerTimeStamp, BackendStore.Now);
		});
	}

	/// <summary>Coins for watching a video ad.</summary>
	public static void VideoAdWatched(string username, string sessionId, int racePosition, long epochTimestamp, Action<APIResponse> callback)
	{
		AnswerPlayer(username, sessionId, callback, (store, p) =>
		{
			p.Coins += BackendStore.VideoAdCoins;
			return Ok(R.CurrencyType, "coin", R.AmountValue, BackendStore.VideoAdCoins);
		});
	}

	static string Today
	{
		get { return DateTime.Now.ToString("yyyy-MM-dd"); }
	}

	/// <summary>The 20-day calendar: coins each day, a box (coins and jade) every fifth day, a character on day 20.</summary>
	static string DailyType(int day)
	{
		return day == 20 ? "character" : day % 5 == 0 ? "box" : "coin";
	}

	static JsonArray DailyRewards(int day, string characterId)
	{
		JsonArray rewards = new JsonArray();
		if (DailyType(day) == "character")
			rewards.Add(new JsonObject { { "id", characterId }, { "rt", "character" }, { "qt", 1 } });
		else
			rewards.Add(new JsonObject { { "id", "coin" }, { "rt", "coin" }, { "qt", DailyType(day) == "box" ? 10 * day : 25 * day } });
		if (DailyType(day) == "box")
			rewards.Add(new JsonObject { { "id", "jade" }, { "rt", "jade" }, { "qt", day / 5 } });
		return rewards;
	}

	/// <summary>The characters to choose from on day 20: the catalogue's first three beyond the starting ones.</summary>
	static List<global::Character> Day20Characters()
	{
		List<global::Character> characters = CharacterManager.AllCharacters.FindAll((c) => System.Array.IndexOf(BackendStore.StartCharacters, c.Id) < 0);
		return characters.GetRange(0, Math.Min(3, characters.Count));
	}

	/// <summary>After day 20, a new day starts the calendar again.</summary>
	static int DaysClaimed(PlayerRecord p)
	{
		if (p.DaysClaimed >= 20 && p.LastDailyClaim != Today)
			p.DaysClaimed = 0;
		return p.DaysClaimed;
	}

	public static void DailyRewardGetCalendar(string username, string sessionId, string deviceType, Action<APIResponse> callback)
	{
		AnswerPlayer(username, sessionId, callback, (store, p) =>
		{
			JsonArray calendar = new JsonArray();
			for (int day = 1; day <= 20; day++)
			{
				string type = DailyType(day);
				calendar.Add(new JsonObject { { "tp", type }, { "si", type + ".png" }, { "li", type }, { "cl", day <= DaysClaimed(p) },
					{ "ds", type == "character" ? "A new character" : type == "box" ? "A box of coins and jade" : (25 * day) + " coins" } });
			}
			return Ok("lc", DaysClaimed(p), "cc", p.LastDailyClaim != Today && DaysClaimed(p) < 20,
				"tl", (long)(DateTime.Today.AddDays(1) - DateTime.Now).TotalSeconds, "cal", calendar);
		});
	}

	public static void DailyRewardD20Details(string username, string sessionId, string deviceType, Action<APIResponse> callback)
	{
		AnswerPlayer(username, sessionId, callback, (store, p) => Ok("lc", DaysClaimed(p), "data", Array(Day20Characters().ConvertAll((c) =>
			(object)new JsonObject { { "ch", c.Id }, { "cl", c.DefaultCharacterColor != null ? c.DefaultCharacterColor.Id : null },
				{ "cs", p.Unlocked.Contains(c.Id) ? "claimed" : "unclaimed" }, { "ud", 20 } }))));
	}

	/// <summary>Claims today's reward; day 20 needs one of the day-20 characters chosen.</summary>
	public static void DailyRewardClaim(string username, string sessionId, string deviceType, string selectedCharacterId, Action<APIResponse> callback)
	{
		AnswerPlayer(username, sessionId, callback, (store, p) =>
		{
			int day = DaysClaimed(p) + 1;
			if (p.LastDailyClaim == Today || day > 20)
				return Ok(R.Message, "Come back tomorrow for your next reward.");
			if (DailyType(day) == "character" && !Day20Characters().Exists((c) => c.Id == selectedCharacterId))
				return Ok(R.Message, "Choose a character first.");
			JsonArray rewards = DailyRewards(day, selectedCharacterId);
			foreach (object item in rewards)
			{
				JsonObject reward = (JsonObject)item;
				if ((string)reward["rt"] == "coin")
					p.Coins += (int)reward["qt"];
				else if ((string)reward["rt"] == "jade")
					p.Jade += (int)reward["qt"];
				else
					p.UnlockCharacter((string)reward["id"]);
			}
			p.DaysClaimed = day;
			p.LastDailyClaim = Today;
			return Ok(R.Rewards, rewards);
		});
	}

	#endregion

	#region Settings and data

	/// <summary>The server's device settings; its data versions equal the game's own, so no download is needed.</summary>
	public static void DeviceSettingsFetch(string username, string deviceType, string sessionId, Action<APIResponse> callback)
	{
		AnswerPlayer(username, sessionId, callback, (store, p) =>
		{
			JsonArray settings = new JsonArray();
			// These values are fixed in the stub: matchmaking is off and the AdColony app and zone
			// ids are empty, whatever the server would send.
			string[,] table = {
				{ Schema.DeviceSetting.SettingKeys.MatchMakingStatus, "false" }, { Schema.DeviceSetting.SettingKeys.MatchMakingRangeMin, "1" },
				{ Schema.DeviceSetting.SettingKeys.MatchMakingRangeMax, "10" }, { Schema.DeviceSetting.SettingKeys.MatchMakingLevel, "1" },
				{ Schema.DeviceSetting.SettingKeys.BotsWaitTime, "10" }, { Schema.DeviceSetting.SettingKeys.GameElementVersion, "1" },
				{ Schema.DeviceSetting.SettingKeys.PlayerLevelVersion, "1" }, { Schema.DeviceSetting.SettingKeys.AdColonyAppId, string.Empty },
				{ Schema.DeviceSetting.SettingKeys.AdColonyZoneId, string.Empty } };
			for (int i = 0; i < table.GetLength(0); i++)
				settings.Add(new JsonObject { { "k", table[i, 0] }, { "v", table[i, 1] } });
			return Ok(R.Data, settings);
		});
	}

	public static void DataLevels(string username, string sessionId, Action<APIResponse> callback)
	{
		// Always an empty list in this stub, whichever player asks.
		AnswerPlayer(username, sessionId, callback, (store, p) => Ok(R.Data, new JsonArray()));
	}

	public static void DataGameElements(string username, string sessionId, Action<APIResponse> callback)
	{
		AnswerPlayer(username, sessionId, callback, (store, p) => Ok(R.Data, new JsonArray()));
	}

	public static void FileUpdateGetUpdates(string username, int updateNo, int dataVersion, string deviceType, Action<APIResponse> callback)
	{
		// updateNo, dataVersion and deviceType are ignored here, and the list of updates is always
		// empty.
		Answer(callback, (store) => Ok(R.Updates, new JsonArray()));
	}

	#endregion
}
