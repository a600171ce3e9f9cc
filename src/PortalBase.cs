using UnityEngine;

/// <summary>
/// A portal shot: flies along m_vDirection; the first racer it touches is sent back to where the
/// thrower stood (m_PlayerPosition). Awake picks the offline or networked behaviour by game mode.
/// </summary>
public class PortalBase : MonoBehaviour
{
	public iBullet instance;
	[System.NonSerialized]
	public Transform m_ThisTransform;
	public string PlayerName;
	[System.NonSerialized]
	public PlayerController m_PlayerFiredThisPower;
	public Power m_AssociatedPower = new Power(PowerUpType.PortalGun);
	public Vector3 m_PlayerPosition;
	public Vector3 m_vDirection = Vector3.right;
	public float m_fMoveSpeed;
	public float m_fDestroyTime;
	public int[] m_InvisiblePlayersIds;
	public AudioClip m_Soundfx;
	[System.NonSerialized]
	public Vector3 m_DestiantionPortalPosition;
	[System.NonSerialized]
	public Vector3 m_vTeleportedPosition;
	[System.NonSerialized]
	public bool m_bHit;
	[System.NonSerialized]
	public bool m_bTeleportComplete;

	void Awake()
	{
		m_ThisTransform = transform;
		if (GameManager.Instance.m_GameMode == GameMode.SinglePlayer)
		{
			instance = new PortalNormal(this);
		}
		else
		{
			instance = new PortalNetworked(this);
		}
	}

	void Start()
	{
		instance.Start(gameObject);
	}

	void Update()
	{
		instance.Update();
	}

	void OnTriggerEnter(Collider incoming)
	{
		instance.OnTriggerEnter(incoming);
	}

	public void DestroyGameObject(GameObject go, float delay)
	{
		Destroy(go, delay);
	}

	/// <summary>
	/// Online hit, on every client: the racer with this view is sent back unless its shield holds.
	/// </summary>
	[RPC]
	public void HandleCollisionWith(int viewID)
	{
		PhotonView view = PhotonView.Find(viewID);
		if (m_bTeleportComplete || null == view || null == view.gameObject)
		{
			return;
		}
		PlayerController controller = view.gameObject.GetComponent<PlayerController>();
		if (controller.FinishedRace)
		{
			return;
		}
		m_bTeleportComplete = true;
		if (controller.ShieldActive)
		{
			controller.ShieldDeactivated(true);
			DestroyGameObject(gameObject, 0f);
			return;
		}
		m_DestiantionPortalPosition = new Vector3(m_PlayerPosition.x, m_PlayerPosition.y + 50, m_PlayerPosition.z);
		controller.AssignGameSpeed(50);
		controller.GetToGivenSpeed(1.0f);
		controller.ResetPlayerState();
		view.gameObject.transform.position = m_DestiantionPortalPosition;
		m_bHit = true;
	}
}
