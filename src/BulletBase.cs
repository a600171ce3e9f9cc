using UnityEngine;

/// <summary>
/// A thrown egg (shuriken) or homing rocket: flies along m_vDirection (a rocket turns toward its
/// m_Target) and, on a racer other than the thrower, is blocked by a shield or slows the racer.
/// </summary>
public class BulletBase : MonoBehaviour
{
	public PowerUpType m_PowerType;
	[System.NonSerialized]
	public GameObject m_Target;
	public Vector3 m_vDirection = Vector3.right;
	public float m_fMoveSpeed;
	/// <summary>
	/// A rocket flies at m_InAirSpeed until the network time m_InAirTime, then at m_fMoveSpeed.
	/// </summary>
	public float m_InAirSpeed;
	public double m_InAirTime;
	public float m_fDestroyTime = 4f;
	public bool m_bCanHit = true;
	[System.NonSerialized]
	public PlayerController m_PlayerFiredThisPower;
	public string PlayerName;

	void Start()
	{
		Destroy(gameObject, m_fDestroyTime);
	}

	void Update()
	{
		if (m_PowerType == PowerUpType.HomingRocket && null != m_Target)
		{
			m_vDirection = (m_Target.transform.position - transform.position).normalized;
		}
		float speed = (m_InAirTime > 0 && PhotonNetwork.time < m_InAirTime) ? m_InAirSpeed : m_fMoveSpeed;
		transform.Translate(m_vDirection.normalized * speed * Time.deltaTime, Space.World);
	}

	void OnTriggerEnter(Collider incoming)
	{
		PlayerController controller = incoming.GetComponent<PlayerController>();
		if (!m_bCanHit || null == controller || controller == m_PlayerFiredThisPower || controller.FinishedRace)
		{
			return;
		}
		m_bCanHit = false;
		// A ghost in an online race is another client's copy: that client applies the hit.
		if (!(GameManager.Instance.m_GameMode == GameMode.Multiplayer && incoming.CompareTag("Ghost")))
		{
			if (controller.ShieldActive)
			{
				controller.ShieldDeactivated(true);
			}
			else
			{
				controller.m_GotHitWithPower = m_PowerType;
				if (m_PowerType == PowerUpType.HomingRocket)
				{
					controller.PlayRocketHitAnimation();
				}
				controller.Fattify();
				string victim = incoming.CompareTag("Player") ? "You" : controller.m_PlayerInfo.m_sPlayerName;
				Messenger.Broadcast("UpdateConsoleWindow", string.Format("{0} hit {1}", PlayerName, victim));
				if (null != m_PlayerFiredThisPower)
				{
					m_PlayerFiredThisPower.BroadcastMessage("PowerHit", m_PowerType, SendMessageOptions.DontRequireReceiver);
				}
			}
		}
		Destroy(gameObject);
	}
}
