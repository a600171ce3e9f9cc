/*
 * Holds a power-up pickup and the XML-serializable power data types. When a Player, Ghost or
 * AIPlayer enters the trigger, the particle effect plays if that player has no power. Then, in
 * single player or for the Player and AIPlayer tags, GameManager assigns a power, the pickup sound
 * plays and tutorial progress may be reported. Awake places a decision point to the left of the
 * pickup, and Start registers that point with AIManager.
 */
using UnityEngine;
using System.Xml.Serialization;
using System.Collections.Generic;

public class PowerUps : PickUp
{
	public	PowerUpType					m_PowerUpType;
	public	float						m_fTime;
	public	float						m_fDecisionMakingDistance;
	private	Vector3						m_vDecisionPoint;
	public	Color						m_DesiredColorTint;
	public	AudioClip					m_PickupAudio;
	public	GameObject					m_SFX;

	Power power;

	private tk2dSpriteAnimator			m_ThisSprite;

	private List<PowerStruct>			m_PowerStructList;
								


	//initialization method
	void Awake ()
	{
		//This function is called when receiving messages from AIManager
		Messenger.AddListener<GameObject> ("ManagerInitiated", ManagerInitiated);
		// The point is shifted left by m_fDecisionMakingDistance; a pickup at x=500 with a
		// distance of 200 puts it at x=300.
		m_vDecisionPoint = transform.position + Vector3.left * m_fDecisionMakingDistance;
	}
	void Start ()
	{
		AIManager.instance.m_ListofDecisionMakingPoints.Add (
			new DecisionMakingPoint (m_vDecisionPoint, transform, ObjectType.PowerUp));
		m_PowerStructList = GameManager.Instance.m_PowerCollectionControlList;
	}

	//OnTriggerEnter
	void OnTriggerEnter (Collider collision) 
	{
		GameObject collidedObject = collision.gameObject;
		if(collision.tag == "Player" || collision.tag == "Ghost" || collision.tag == "AIPlayer") 
		{
			PlayerController playerController = collidedObject.GetComponent<PlayerController>();
			// The effect depends only on whether the toucher holds no power; the assignment below
			// is tried either way.
			if (playerController.m_CurrentPower.m_PowerType == PowerUpType.None) {
				SFX (m_SFX);
				PickupAnimation (); //This animation assignment has to go below so that the multiple picks of the power do not happen
			}
			// Outside single player, a Ghost can trigger the effect but gets no power, because
			// only the Player and AIPlayer tags reach ChangeState.
			if (GameManager.Instance.m_GameMode == GameMode.SinglePlayer || collidedObject.tag == "Player" || collidedObject.tag == "AIPlayer") {
				ChangeState (collidedObject);
			}
		}		
	}


	public	void ChangeState (GameObject collidedObject)
	{
		PlayerController playerController = collidedObject.GetComponent <PlayerController>();
		GameManager.Instance.AssignNewPowerToPlayer (playerController, false);
		CameraControl.instance.PlaySoundEffect (m_PickupAudio);
		// Only the Player tag counts for tutorial progress, and the null check lets this run when
		// no tutorial handler exists.
		if (GameManager.Instance.m_IsPlayingTutorialMap && collidedObject.tag == "Player" && null != InGameTutorialMessageHandler.Instance) {
			InGameTutorialMessageHandler.Instance.PowerCollectionComplete ();
		}
	}

	private void ManagerInitiated (GameObject go)
	{
	}

	protected override void PickupAnimation ()
	{
	}

	private void CompleteDelegate (tk2dSpriteAnimator arg1, tk2dSpriteAnimationClip arg2)
	{
	}

	protected override void SFX (GameObject sfxGameObject)
	{
		// The assigned GameObject needs a particleSystem, and Play starts its effect.
		sfxGameObject.particleSystem.Play ();
	}
}

//_________________________________________________________________________________________________________________________________

[System.Serializable]
	public class	Power
	{
		[XmlElement ("PowerType")]
		public PowerUpType				m_PowerType;
		[XmlElement ("PowerDec")]
		public PowerDecision			m_PowerDec;
		[XmlElement ("Waitage")]
		public float					m_fWaitage;
		/// <summary>
		/// XmlIgnore keeps m_fMin and m_fMax out of the XML, so after loading they hold 0 until
		/// code sets them.
		/// </summary>
		[XmlIgnore ()]
		public int						m_fMin;
		[XmlIgnore ()]
		public int						m_fMax;

	public Power (PowerUpType type)
	{
		m_PowerType = type;
	}
	/// <summary>
	/// XmlSerializer needs this parameterless constructor, and it defaults the type to None.
	/// </summary>
	public Power ()
	{
		m_PowerType = PowerUpType.None;
	}
		/// <summary>
		/// Declared without override, this hides object.ToString, so it runs only when called
		/// through a Power reference. It maps the type to a lowercase key, and any unlisted type,
		/// including None, gives "none".
		/// </summary>
		public string				ToString ()
		{
			string	PowerName = "none";
			switch (m_PowerType) {
			case PowerUpType.Shield:
				PowerName = "sheild";
				break;
			case PowerUpType.HomingRocket:
				PowerName = "rocket";
				break;
			case PowerUpType.PortalGun:
				PowerName = "portal";
				break;
			case PowerUpType.SuperRun:
				PowerName = "superrun";
				break;
			case PowerUpType.Trap:
				PowerName = "punchbox";
				break;
			case PowerUpType.TimeFreeze:
				PowerName = "timefreeze";
				break;
			case PowerUpType.Egg:
				PowerName = "egg";
				break;
			default:
				break;
			}
			return PowerName;
		}
	}
//____________________________________________________________________________________________________________________________________
[System.Serializable]
	public class	PowerDecisonProbability
	{
		[XmlElement ("PowerType")]
		public	PowerUpType		m_PowerType;
		/// <summary>
		/// XmlElement on a list writes each Power as its own PowerList element with no wrapper,
		/// unlike the XmlArray in PowerStruct.
		/// </summary>
		[XmlElement ("PowerList")]
		public	List<Power>		m_PowerList;
	}
//_____________________________________________________________________________________________________________________________________

[System.Serializable]
	public class PowerStruct
	{
		/// <summary>
		/// XmlArray wraps the items in one PowerList element, and the list starts empty rather than
		/// null.
		/// </summary>
		[XmlArray ("PowerList")]
		public List<Power> m_PowerList = new List<Power> ();
	}
