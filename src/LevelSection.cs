/*
 * In the editor, moves the linked next section onto this section's end marker every frame so that
 * chained sections line up. At runtime it subscribes to game-speed broadcasts. ScreenPointCheck
 * destroys the section once its end marker has scrolled past the left edge of the main camera's
 * view.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[ExecuteInEditMode]
public class LevelSection : MonoBehaviour 
{	
	public GameObject m_EndOfSection;
	public GameObject m_CheckPoint;
	public float m_fCheckInterval = 1.0f;
    public SortedList<float, GameObject> m_PlatformList = new SortedList<float, GameObject>();

	public bool m_bGetFromPool = false;

    public bool m_bIsPrefab = false;

    public GameObject m_NextSectionGameObject;

    float m_fMoveSpeed;
    float m_fSavedCheckTime;

    bool m_bSpawnNextPrefab = false;
    float m_fDelayOffset = 0.0f;

    void Start()
	{
        Messenger.AddListener<float>("GameSpeedChanged", GameSpeedChanged);
        Messenger.MarkAsPermanent("GameSpeedChanged");
    }

	void OnEnable()
	{
		m_fSavedCheckTime = Time.time;
	}
	
	void Update()
	{
		if(!Application.isPlaying)
		{
			if(m_NextSectionGameObject != null)
			{
				m_NextSectionGameObject.transform.position = m_EndOfSection.transform.position;
			}
		}
	}
	
	void ScreenPointCheck() 
	{
		// A viewport x below 0 means the end marker lies left of the visible area.
		if (Camera.mainCamera.WorldToViewportPoint(m_EndOfSection.transform.position).x < 0)
		{
			Destroy(gameObject);
		}

		m_fSavedCheckTime = Time.time;
	}

    void GameSpeedChanged(float speedChange)
    {
    }

    void SpawnNextPrefab()
    {
    }
}
