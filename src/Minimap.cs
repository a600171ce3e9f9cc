/*
 * Places a thumbnail sprite for each racer along a horizontal minimap bar and ranks racers by
 * their remaining x-distance to the winning point. Players and ghosts are added through messenger
 * events into parallel lists that are matched by index. After a two-second delay, a coroutine
 * creates the thumbnails, records each racer's starting distance and sets m_bFirstUpdate. From
 * then on, Update re-sorts the racers every frame, moves each thumbnail by the fraction of its
 * course covered, and writes ranks to the racers and to the HUD.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Minimap : MonoBehaviour
{
	/// <summary>
	/// Maps each racer's player id to its thumbnail transform.
	/// </summary>
	public Dictionary<System.Guid, Transform> m_ThumbsList = new Dictionary<System.Guid, Transform> ();
	List<PlayerController> m_PlayersList = new List<PlayerController> ();

	/// <summary>
	/// Holds one tuple per registered racer, at the same index as m_PlayersList; Update overwrites
	/// First with the current distance every frame.
	/// </summary>
	List<Tuple<float, PlayerController>> m_OriginalPlayerList = new List<Tuple<float, PlayerController>>();
	/// <summary>
	/// Holds the starting distance per racer index, filled once by GetOriginalDistances.
	/// </summary>
	List<float> m_OriginalDistances = new List<float>();
	/// <summary>
	/// Rebuilt every frame in ascending distance order, so index 0 is the leader.
	/// </summary>
	List<Tuple<float, PlayerController>> m_PlayerPositions = new List<Tuple<float, PlayerController>>();

	public GameObject m_ThumbSpritePrefab;
	public Transform m_MinimapBackground;
	float m_LengthOfMiniMap;
	public float m_fOffset;

	public Transform m_WinningPoint;
	public bool m_bFirstUpdate = false;

    public bool m_bStopRankUpdate = false;

    public static Minimap instance;
	int m_iPlayerRank = 0;

	void Awake()
	{
		instance = this;
		Messenger.AddListener<GameObject>("PlayerSpawnComplete", PlayerSpawnComplete);
		Messenger.AddListener<GameObject> ("RegisterGhost", RegisterGhost);
		Messenger.AddListener<GameObject> ("RegisterWinningPoint", RegisterWinningPoint);
	}

	void Start()
	{
		if(GameManager.Instance.m_IsPlayingTutorialMap)
			HideAllSprites();
		if(GameManager.Instance.m_GameMode == GameMode.SinglePlayer)
		{
			StartCoroutine ("PopulatePlayerList");
		}
		UISlicedSprite slicedSprite = m_MinimapBackground.GetComponent<UISlicedSprite>();
		// Thumbnail x is the offset plus this width times the covered fraction.
		m_LengthOfMiniMap = slicedSprite.width;

		m_fOffset = 0;
	}

	void UpdateMinimap (System.Guid playerId, float val)
	{
		Transform thumb;
		if (m_ThumbsList.TryGetValue (playerId, out thumb))
		{
			Vector3 pos = thumb.localPosition;
			// For example, with val 0.25, width 400 and offset 0, the thumbnail sits at x 100.
			pos.x = m_fOffset + m_LengthOfMiniMap * val;
			thumb.localPosition = pos;
		}
	}

	// Update is called once per frame
	void Update ()     
	{
		if (m_bFirstUpdate)
		{
			m_PlayerPositions.Clear();
			for (int i = 0; i < m_PlayersList.Count; i++)
			{
				// This skips racers registered after population, since they have no starting
				// distance at their index.
				if(m_PlayersList[i] == null || i >= m_OriginalPlayerList.Count || m_OriginalPlayerList[i] == null || i >= m_OriginalDistances.Count) continue;
				Vector3 playerPos = m_PlayersList[i].transform.position;

				// The distance is positive while the racer is left of the winning point and
				// negative once past it.
				float fDist = m_WinningPoint.position.x - playerPos.x;
				
				int iIndex = 0;
				// Insertion point comes after every entry whose distance is less than or equal to
				// fDist, so ties keep registration order.
				for(int j = 0; j < m_PlayerPositions.Count; j++)
				{
					if(m_PlayerPositions[j].First > fDist)
					{
					break;
					}
					iIndex += 1;
				}

				Tuple<float, PlayerController> player = m_OriginalPlayerList[i];
				// The same tuple object sits in both lists, so this write also updates
				// m_OriginalPlayerList.
				player.First = fDist;
				if(iIndex >= m_PlayerPositions.Count)
				{
					m_PlayerPositions.Add(player);
				}
				else
				{
					m_PlayerPositions.Insert(iIndex, player);
				}

				// A start of 200 and a current distance of 50 gives 1 - 0.25 = 0.75; the clamp
				// pins racers past the finish at 1 and racers behind their start at 0.
				float fVal = Mathf.Clamp(1.0f - fDist/m_OriginalDistances[i], 0, 1);
				UpdateMinimap (m_PlayersList[i].m_iPlayerID, fVal);
			}
			if(!m_bStopRankUpdate)
				PositionUpdate ();
		}
	}

	void PositionUpdate()
	{
		for(int i = 0; i < m_PlayerPositions.Count; i++)
		{
			if(m_PlayersList[i] == null || m_PlayerPositions[i] == null || m_PlayerPositions[i].Second == null) continue;
			// The rank is the sorted position plus one.
			m_PlayerPositions[i].Second.m_iPlayerCurrentRank = i + 1;

			if(m_PlayerPositions[i].Second.tag == "Player")
			{
				// Once the tagged player finishes, the HUD keeps showing the last rank it
				// received.
				if(m_PlayerPositions[i].Second.FinishedRace == false)
					{
						m_iPlayerRank = i + 1;
						HUDManager . Instance . UpdatePlayerRank(i + 1);
					}
				
			}
		}
	}

	IEnumerator PopulatePlayerList ()
	{
		// The wait lets spawn events register racers before any thumbnails are built.
		yield return new WaitForSeconds(2);

		foreach(PlayerController kp in m_PlayersList)
		{
			if (m_ThumbSpritePrefab != null && kp != null)
			{
				GameObject go = (GameObject)Instantiate (m_ThumbSpritePrefab, Vector3 . zero, Quaternion.identity);
				go.name = kp.name;
				go.transform.parent = transform;  
				go.transform.localPosition = Vector3.zero;
				go.transform.localScale = m_ThumbSpritePrefab . transform . localScale;
				UISprite thumbSprite = go.GetComponent<UISprite>();
                Util.SetHeadIcon (
                    thumbSprite,
					CharacterManager.GetCharacterByName(kp.m_PlayerInfo.m_sCharacterName).GetHeadIconForColorValue(kp.m_PlayerInfo.m_sCharacterColor),
                    0.8f);
				if(kp . gameObject . tag == "Player")
				{
                    thumbSprite.depth = 15;
					GameObject ind = new GameObject("Indicator");
					ind.transform.parent = go.transform;
					UISprite indicator = ind.AddComponent<UISprite>();
                    indicator.atlas = thumbSprite . atlas;
                    indicator.spriteName = "arrow";
					indicator.MakePixelPerfect();
					ind.transform.localPosition = new Vector3(0, thumbSprite.height * 0.5f + indicator.height * 0.5f, 0);
					ind.transform.localScale = new Vector3(0.5f, 0.5f, 1);
				}

				// Dictionary.Add throws on a repeated id, so this coroutine must not run twice
				// over the same racers.
				m_ThumbsList.Add (kp.m_iPlayerID, go.transform);
			}
		}
		// Starting distances must exist before the flag is set, or Update would skip every racer.
		GetOriginalDistances ();
		m_bFirstUpdate = true;
		if (GameManager . Instance . m_IsPlayingTutorialMap)
			HideAllSprites ();
	}

	public void PopulateMinimap(GameObject sender)
	{
		StartCoroutine("PopulatePlayerList");
	}

	void PlayerSpawnComplete(GameObject player)      
	{
		RegisterPlayer(player);
	}

	void RegisterGhost (GameObject ghost)
	{
		RegisterPlayer(ghost);
	}

	public void RegisterPlayer (GameObject player)
	{
		PlayerController pCont = player . GetComponent<PlayerController>();
		// Repeated registrations are ignored, which keeps the parallel lists aligned.
		if(m_PlayersList . Contains(pCont))
			  return;

		m_PlayersList.Add(pCont);
		// MaxValue is held only until the first Update writes the real distance.
		m_OriginalPlayerList.Add(new Tuple<float, PlayerController>(float.MaxValue, pCont));
	}

	public void UnregisterPLayer (string playerName)
	{
		if(m_PlayersList == null) return;
		for(int i = 0; i < m_PlayersList.Count; i++)
        {
			PlayerController pl = m_PlayersList[i];
			if(pl == null || pl . m_PlayerInfo . m_sUserName == playerName)
			{
				m_PlayersList.RemoveAt(i);
				if(m_OriginalDistances.Count > i)
				{
					m_OriginalDistances.RemoveAt(i);
				}
				int count = 0;
				// Takes the thumbnail at enumeration position i, and breaks right after removing
				// it, because continuing a foreach over a changed dictionary throws.
				foreach(KeyValuePair<System.Guid, Transform> kvp in m_ThumbsList)
				{
					if(count == i)
					{
						Transform trans = null;
						m_ThumbsList.TryGetValue(kvp.Key, out trans);
						trans . gameObject . SetActive(false);
						m_ThumbsList.Remove(kvp.Key);          
						break;
					}
					count += 1;
				}
				// Each loop breaks right after Remove, since the list was changed during the
				// foreach.
				foreach(Tuple<float, PlayerController> pl1 in m_OriginalPlayerList)
				{
					if(pl1 . Second == null || (pl1.Second . m_PlayerInfo != null && pl1 . Second . m_PlayerInfo . m_sUserName == playerName))
					{
						m_OriginalPlayerList . Remove(pl1);
						break;
					}
				}
				foreach(Tuple<float, PlayerController> pl2 in m_PlayerPositions)
				{
					if(pl2 . Second == null || (pl2.Second . m_PlayerInfo != null && pl2 . Second . m_PlayerInfo . m_sUserName == playerName))
					{
						m_PlayerPositions . Remove(pl2);
						break;
					}
				}
				break;
			}
        }
	}

	void RegisterWinningPoint (GameObject go)
	{
		m_WinningPoint = go.transform;
	}

	void GetOriginalDistances ()
	{
		foreach (PlayerController every in m_PlayersList)
		{
			// A null racer gets 0 so that the indexes stay aligned.
			m_OriginalDistances.Add (every != null ? m_WinningPoint.position.x - every.transform.position.x : 0.0f);
		}
	}

	float FloatOriginalDistance(PlayerController plController)
	{
		for(int i = 0; i < m_PlayersList.Count; i++)
		{
			// Racers are matched by user name; if none matches, the method returns 0.
			if(plController . m_PlayerInfo . m_sUserName == m_PlayersList[i] . m_PlayerInfo . m_sUserName)
				return m_OriginalDistances[i];
		}
		return 0.0f;
	}

	void HideAllSprites()
	{
		// The sprites are disabled rather than destroyed, so the thumbnails stay in m_ThumbsList.
		UISprite[] allSprites = GetComponentsInChildren<UISprite>();
		foreach(UISprite s in allSprites)
		{
			s.enabled = false;
		}
	}
		
}
