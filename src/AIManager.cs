using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A map scene's racer manager. It gathers the level's decision points and trap junctions for
/// the computer racers, spawns the racers of a single-player race at the LevelSpawnPoints, and at
/// "StartRace" tells every racer ("ManagerInitiated") to take its decisions.
/// </summary>
public class AIManager : MonoBehaviour
{
	public static AIManager instance;

	public List<DecisionMakingPoint> m_ListofDecisionMakingPoints = new List<DecisionMakingPoint>();
	public List<Transform> m_TrapJunction = new List<Transform>();
	/// <summary>
	/// Odds of how computer racers meet a power on the way.
	/// </summary>
	public List<DecisionOdds> m_PowerUpsDecision = new List<DecisionOdds>();

	void Awake()
	{
		instance = this;
		Messenger.AddListener<GameObject>("StartRace", StartRace);
	}

	void OnDestroy()
	{
		Messenger.RemoveListener<GameObject>("StartRace", StartRace);
		instance = null;
	}

	void Start()
	{
		if (GameManager.Instance.m_GameMode == GameMode.SinglePlayer)
		{
			SpawnRacers();
		}
	}

	void StartRace(GameObject go)
	{
		Messenger.Broadcast<GameObject>("ManagerInitiated", gameObject);
	}

	/// <summary>
	/// Single-player spawn: one racer per lobby player (slot 0 is the local player, the others
	/// computer racers) at the spawn points in starting order, each with its stats entry and
	/// first power. A practice race with an empty lobby gets the local player and the map's AI.
	/// </summary>
	void SpawnRacers()
	{
		GameManager manager = GameManager.Instance;
		LevelSpawnPoint[] spawnPoints = FindObjectsOfType(typeof(LevelSpawnPoint)) as LevelSpawnPoint[];
		Array.Sort(spawnPoints, (x, y) => x.m_iStartingPosition.CompareTo(y.m_iStartingPosition));
		LevelInfo levelInfo = LevelManager.GetLevelInfoByLevelNumber(manager.m_CurrentGamePlayLevelNumber);
		manager.m_CurrentLevel = levelInfo;

		if (manager.m_LobbyPlayers.Count == 0)
		{
			manager.m_LobbyPlayers.Add(new PlayerInfo { m_sUserName = PlayerProfile.Username, m_sPlayerName = PlayerProfile.Username, m_sCharacterName = PlayerProfile.CurrentCharacterName, m_sCharacterAtlas = PlayerProfile.CurrentCharacterAtlas, m_sCharacterColor = PlayerProfile.CurrentCharacterColor, m_AvatarURL = PlayerProfile.AvatarPictureURL });
			while (manager.m_LobbyPlayers.Count < spawnPoints.Length)
			{
				manager.m_LobbyPlayers.Add(AILevelManager.GetAIForMap(levelInfo.MapName, manager.m_LobbyPlayers));
			}
		}

		manager.m_GameStats = new Dictionary<string, GameStats>();
		for (int i = 0; i < manager.m_LobbyPlayers.Count && i < spawnPoints.Length; i++)
		{
			PlayerInfo playerInfo = manager.m_LobbyPlayers[i];
			bool isAI = i > 0;
			GameObject racer = (GameObject)Instantiate(manager.GetGenericPlayerPrefabByMode(GameMode.SinglePlayer, isAI), spawnPoints[i].transform.position, Quaternion.identity);
			// The tag is set after the script wakes, as online racers get theirs (SetPlayer).
			PlayerController controller = isAI ? racer.AddComponent<TinyAI>() : racer.GetComponent<PlayerController>();
			racer.tag = isAI ? "Ghost" : "Player";
			controller.m_iPlayerCurrentRank = i + 1;
			manager.SetPlayerInstance(playerInfo, racer);
			manager.m_GameStats[playerInfo.m_sUserName] = new GameStats(string.Empty) { start_timestamp = Util.ToUnixTimestamp(DateTime.Now), level_name = levelInfo.Name, level_map = levelInfo.MapName, ai_level = levelInfo.AILevelCSV, player_name = playerInfo.m_sUserName, player_avatar = playerInfo.m_sCharacterAtlas, starting_pos = i + 1, is_ai = isAI };
			if (isAI)
			{
				manager.RegisterGhost(racer);
				Messenger.Broadcast<GameObject>("RegisterGhost", racer);
			}
			else
			{
				manager.PlayerSpawnComplete(racer);
			}
			manager.AssignNewPowerToPlayer(controller, true);
		}
	}
}
