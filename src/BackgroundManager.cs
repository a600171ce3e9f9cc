/*
 * Keeps each parallax level's background tiles laid end to end, both in the editor and at run
 * time. Each BgStruct lists one level's tiles. FillGap and ReArrengeBgs pass every tile's
 * end-marker position to the next tile, and UpdateQueue moves a level's front tile behind its last
 * one.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class BackgroundManager : MonoBehaviour
{

	private static BackgroundManager _Instance = null;

	public bool m_bUdatingTheQueue = false;
	public float m_fSavedTime;
	public float m_UpdateTime;
	public bool m_ArrangeBgs = false;
	public bool m_bWoodland;
	public bool m_bPolaris;
	public bool m_bDowntown;

	public List<BgStruct> m_BgLevelsList = new List<BgStruct>();

	List<Transform> list = new List<Transform>();
	
	public static BackgroundManager instance {
		get { return _Instance; }
	}
	
	void Awake ()
	{
		_Instance = this;
		m_fSavedTime = Time.time;
		FillGap ();
	}

	void Start ()
	{
		 // Runs FillGap again in Start, after every object in the scene has had its Awake.
		 FillGap ();
	}
	
	public void UpdateQueue (Transform bg)
	{
		m_bUdatingTheQueue = true;
		
		int iParallaXLevel = bg.GetComponent<MovingBackground> ().m_iParallaXLevel;

		// Matches the float m_Level against the tile's integer parallax level; the last matching
		// level wins.
		for (int i = 0; i <= m_BgLevelsList.Count - 1; i++) {
			
			if (iParallaXLevel == m_BgLevelsList [i].m_Level) {

				list = m_BgLevelsList [i].m_BgTransformList;

			}
		}

		// Recycles the front tile: with tiles [A, B, C], A moves to C's end marker and the list
		// becomes [B, C, A].
		var position = list [list.Count - 1].GetComponent<MovingBackground> ().m_EndOfBG.transform.position;
		list [0].position = position;
		Transform t = list [0];
		list.RemoveAt (0);

		// Drops destroyed tiles before appending; i-- rechecks the index that the removal shifted
		// down.
		for (int i = 0; i <= list.Count - 1; i++) {
			if (list [i] == null) {
				list.RemoveAt (i);
				i--;
			}
		}

		list.Add (t);
		
		m_bUdatingTheQueue = false;
	}
	
	// Update is called once per frame
	void Update ()
	{
		
		if (Application.isPlaying) {
			
			if (Time.time - m_fSavedTime > m_UpdateTime) {
				m_fSavedTime = Time.time;
			}

		} else {
			// m_ArrangeBgs works as an inspector toggle in edit mode: it runs FillGap once and
			// clears itself.
			if (m_ArrangeBgs) {

				FillGap ();
				m_ArrangeBgs = false;
			}
		}
	}

	public void ReArrengeBgs (Vector3 playerPosition)
	{
		for (int i = 0; i < m_BgLevelsList.Count; i++) {

			List<Transform> temp_list = m_BgLevelsList [i].m_BgTransformList;
			for (int j = 0; j < temp_list.Count; j++) {

				if (j + 1 == temp_list.Count) {
					break;
				}
				Transform bg_tr = temp_list [j];

				MovingBackground mb = bg_tr.GetComponent<MovingBackground> ();
				Vector3 bg_pos = temp_list [j].position;

				if (j == 0) {
					// Puts the first tile 1024 units left of the player, keeping y and z: a player
					// at x 300 gives x -724.
					bg_tr.position = new Vector3 (playerPosition.x - 1024, bg_pos.y, bg_pos.z);
					mb.Rearrenge ();		
				}

				bg_pos = mb.m_EndOfBG.transform.position;
				temp_list [j + 1].GetComponent<MovingBackground> ().GotTheEndPoint (bg_pos);

			}
		}
	}

	public void FillGap ()
	{

		for (int i = 0; i < m_BgLevelsList.Count; i++) {
		
			List<Transform> temp_list = m_BgLevelsList [i].m_BgTransformList;
			for (int j = 0; j < temp_list.Count; j++) {
				
				if (j + 1 >= temp_list.Count) {
					break;
				}
				Transform bg_tr = temp_list [j];
			
				MovingBackground mb = bg_tr.GetComponent<MovingBackground> ();
				Vector3 bg_pos = temp_list [j].position;

				bg_pos = mb.m_EndOfBG.transform.position;
				temp_list [j + 1].GetComponent<MovingBackground> ().GotTheEndPoint (bg_pos);

			}
		}
	}

	public void DisableForeground ()
	{

		// Treats the last level in the list as the foreground and deactivates every tile in it.
		int LastBGlevel = m_BgLevelsList.Count - 1;
		int listCount = m_BgLevelsList [m_BgLevelsList.Count - 1].m_BgTransformList.Count;
		for (int i = 0; i < listCount; i++) {
			m_BgLevelsList [LastBGlevel].m_BgTransformList [i].gameObject.SetActive (false);
		}
	}

	public void StopScrolling ()
	{
		for (int i = 0; i < m_BgLevelsList.Count; i++) {
			List<Transform> temp_list = m_BgLevelsList [i].m_BgTransformList;
			for (int j = 0; j < temp_list.Count; j++) {
				// DontRequireReceiver lets tiles without a StopScrolling handler be skipped
				// silently.
				temp_list [j].gameObject.SendMessage ("StopScrolling", SendMessageOptions.DontRequireReceiver);
			}
		}
	}

}

[System.Serializable]
public class BgStruct
{
	
	public float m_Level;
	public List<Transform> m_BgTransformList;
}
