/*
 * Moves a tk2d-animated ship for landing and take-off. In landing mode it descends at 150 units
 * per second until it touches the Ground layer, which disables its collider and ends landing. When
 * the Player enters the trigger, the player object is destroyed, the hood-close clip plays and
 * m_fSavedTime is stamped. If m_bTakeOffMode is true, the ship then climbs at 300 units per
 * second.
 */
using UnityEngine;

public class SpaceShip : MonoBehaviour {

	private tk2dSpriteAnimator		m_SpaceShipSprite;
	public bool 					m_bLandingMode = false;
	private RaycastHit 				m_HitInfo;
	private Ray 					m_Ray;

	[SerializeField] private Transform	m_SpawnPoint;

	public bool						m_bTakeOffMode = false;
	private bool					m_TakeoffAtBegining;

	public float					m_TakeOffTime;
	public float					m_fSavedTime;
	// Use this for initialization
	void Start ()
	{
		m_SpaceShipSprite = GetComponent<tk2dSpriteAnimator> ();
		if (m_bLandingMode) {
			m_SpaceShipSprite.Play ("SpaceShipHover");
		}
    }
	
	// Update is called once per frame
	void Update ()
	{
		if (m_bLandingMode) {
			transform.Translate (Vector3.down * 150.0f * Time.deltaTime);
		}


		// Once m_TakeOffTime seconds have passed since m_fSavedTime, this flag is cleared and
		// LevelComplete is broadcast once.
		if (m_bTakeOffMode) {
			// With a save at 10 s and an m_TakeOffTime of 2, the ship climbs about 600 units until
			// 12 s.
			if (Time.time - m_fSavedTime < m_TakeOffTime) {
				transform.Translate (Vector3.up * 300.0f * Time.deltaTime);
			} else {
				m_bTakeOffMode = false;
				Messenger.Broadcast<GameObject> ("LevelComplete", gameObject);
			}
		}

		if (m_TakeoffAtBegining) {
			if (Time.time - m_fSavedTime < m_TakeOffTime) {
				transform.Translate (Vector3.up * 300.0f * Time.deltaTime);
			}
		}
	}

	private void TakeOffFromPlanet ()
	{
		m_SpaceShipSprite.Play ("SpaceShipHoodClose");
	}

	private void TakeOffFromPlanetAtBegining ()
	{
		m_SpaceShipSprite.Play ("SpaceShipHoodClose");
	}

	void SpaceShipHover ()
	{
	}

	void LandingOnPlanet ()
	{
	}

	private void OpenHood ()
	{
		m_SpaceShipSprite.Play ("SpaceShipHoodOpen");
	}

	private void CloseHood ()
	{
		m_SpaceShipSprite.Play ("SpaceShipHoodClose");
	}

	void OnTriggerEnter (Collider incoming)
	{
		if (incoming.tag == "Player") {
			m_fSavedTime = Time.time;
			TakeOffFromPlanet ();
			Destroy (incoming.gameObject);
		}
		// Landing ends at the first Ground contact. With the collider off, no further trigger
		// calls arrive, including a Player entry.
		if (incoming.gameObject.layer == LayerMask.NameToLayer ("Ground") && m_bLandingMode) {
			collider.enabled = false;
			m_bLandingMode = false;
			LandingOnPlanet ();
        }
	}

}
