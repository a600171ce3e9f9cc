using System.Collections;
using UnityEngine;

/// <summary>
/// Script of the "Loading" scene. It first waits, when asked, for the Photon room to be left; then
/// it loads either the scene SceneManager sent through it or, when none, the map of the level the
/// game chose (GameManager.ChangeLevel). Once a map is in during an online race, it tells
/// NetManager the local load is complete.
/// </summary>
public class Loading : MonoBehaviour
{
	/// <summary>
	/// Set before going through Loading when the player is in (or joining/leaving) a room that must
	/// be left first.
	/// </summary>
	public static bool m_WaitForRoomExit;

	/// <summary>
	/// Region of the race invite being joined.
	/// </summary>
	public static CloudRegionCode m_IsJoiningInvitedRegion = CloudRegionCode.none;

	/// <summary>
	/// Scene SceneManager loads through this one; null loads the chosen level's map.
	/// </summary>
	public static string m_SceneToLoad;

	IEnumerator Start()
	{
		if(m_WaitForRoomExit)
		{
			if(PhotonNetwork.inRoom)
				PhotonNetwork.LeaveRoom();
			while(PhotonNetwork.inRoom || PhotonNetwork.connectionStateDetailed == PeerState.Joining || PhotonNetwork.connectionStateDetailed == PeerState.Leaving)
				yield return null;
			m_WaitForRoomExit = false;
		}

		string sceneName = m_SceneToLoad;
		m_SceneToLoad = null;
		if(sceneName != null)
		{
			Util.Log("[Loading] Loading scene: " + sceneName);
			Application.LoadLevel(sceneName);
			yield break;
		}

		LevelInfo levelInfo = LevelManager.GetLevelInfoByLevelNumber(GameManager.Instance.m_CurrentGamePlayLevelNumber);
		string mapName = levelInfo.MapName.ToString();
		Util.Log("[Loading] Loading map: " + mapName);

		// Kept through the load to report it once the map's scripts have started.
		DontDestroyOnLoad(gameObject);
		yield return Application.LoadLevelAsync(mapName);
		yield return null;

		if(GameManager.Instance.m_GameMode == GameMode.Multiplayer && PhotonNetwork.inRoom && NetManager.instance != null)
		{
			NetManager.instance.NotifyLevelLoadComplete(PhotonNetwork.player.ID);
		}
		Destroy(gameObject);
	}
}
