/*
 * Waits for the player-spawn broadcast to learn the player's transform, then sets m_bSpawnDone
 * once the player's x passes this checkpoint's x.
 */
using UnityEngine;

public class LvSectionCheckpoint : MonoBehaviour
{
	public bool m_bSpawnDone = false;	
	public Transform m_Player = null;	
	public bool m_PlayerSpawned = false;


	private void Awake()
	{
		Messenger.AddListener<GameObject>("PlayerSpawnComplete", PlayerSpawnComplete);
	}
	
	void Update()
	{
		if(m_PlayerSpawned && m_bSpawnDone == false)
		{
			if (m_Player != null && transform.position.x < m_Player.position.x)
			{
				m_bSpawnDone = true;
			}
		}
	}


	void PlayerSpawnComplete(GameObject player)
	{
		m_PlayerSpawned = true;
		m_Player = player.transform;
	}
}
