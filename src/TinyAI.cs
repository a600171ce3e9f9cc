using UnityEngine;

/// <summary>
/// A computer racer: base of AINetworkedPlayerController and, on its own, the racer of a
/// single-player race. It runs the motor without reading input, jumps at the level's decision
/// points (as its DecisionManager chose for each), and uses the power it holds with the odds of
/// its AiVariables.
/// </summary>
public class TinyAI : PlayerController
{
	protected Transform m_ThisTransform;
	protected System.Random m_RandomObject = new System.Random();
	protected int m_RandomNo;
	protected Collider m_RayForwardCollider;
	protected bool m_bPlayerSpotted;
	protected bool m_bResetAiActivate;
	protected bool m_bUsedTrapJunction;
	protected bool m_bObstacleJumpActive;

	public override void Start()
	{
		base.Start();
		m_ThisTransform = transform;
	}

	void Update()
	{
		if (!canControl)
		{
			return;
		}
		if (m_bStartEngine && !m_bMoveToPodium)
		{
			AiCalculate();
			UsePowerByOdds();
			CalculateMovement();
		}
		if (m_bMoveToPodium)
		{
			CancelRetainSpeed();
			m_ShieldObject.SetActive(false);
			if (m_CachedTransform.position.x >= m_vPosition.x)
			{
				canControl = false;
				m_bMoveToPodium = false;
				enabled = false;
				m_CachedTransform.position = new Vector3(m_vPosition.x, m_vPosition.y, -0.5f);
				if (m_iPlayerCurrentRank < 4)
				{
					Win();
				}
				else
				{
					Lose();
				}
			}
			else
			{
				CalculateMovement();
			}
		}
	}

	/// <summary>
	/// Jumps at each decision point ahead once within its target distance (the DecisionManager
	/// set that distance: an early decision jumps sooner, a missed one never).
	/// </summary>
	public override void AiCalculate()
	{
		if (!controller.isGrounded)
		{
			return;
		}
		Vector3 pos = m_ThisTransform.position;
		foreach (DecisionMakingPoint point in m_LevelDecisionsList)
		{
			if (point.m_bDone || point.m_AssociatedTransform == null || point.m_Decision == Decision.Missed)
			{
				continue;
			}
			float disX = point.m_AssociatedTransform.position.x - pos.x;
			if (disX > 0 && disX < point.m_TargetDistance)
			{
				point.m_bDone = true;
				if (point.m_ObjectType == ObjectType.PlatformCheckPoint && point.m_AssociatedTransform.GetComponent<PlatformCheckPoint>().m_SkipCheckPoint)
				{
					continue;
				}
				AIJump();
				if (point.m_ObjectType == ObjectType.JumpPoint)
				{
					JumpDecisionPoint jumpPoint = point.m_AssociatedTransform.GetComponent<JumpDecisionPoint>();
					if (jumpPoint.m_DoubleJump && jumpPoint.m_DoubleJumpInterval > 0)
					{
						Invoke("AIJump", jumpPoint.m_DoubleJumpInterval);
					}
				}
			}
		}
	}

	/// <summary>
	/// Uses the held power at once or after m_fWaitForShootTime, drawn from the odds that
	/// aiVariables.m_PowerDecisionList gives for its type (at once when it lists none).
	/// </summary>
	void UsePowerByOdds()
	{
		if (m_CurrentPower.m_PowerType == PowerUpType.None || IsInvoking("PowerUp"))
		{
			return;
		}
		PowerDecision decision = PowerDecision.UseNow;
		PowerDecisonProbability odds = aiVariables.m_PowerDecisionList.Find(p => p.m_PowerType == m_CurrentPower.m_PowerType);
		if (null != odds && odds.m_PowerList.Count > 0)
		{
			m_RandomNo = Random.Range(1, odds.m_PowerList[odds.m_PowerList.Count - 1].m_fMax + 1);
			decision = odds.m_PowerList.Find(p => m_RandomNo > p.m_fMin && m_RandomNo <= p.m_fMax).m_PowerDec;
		}
		if (decision == PowerDecision.UseNow)
		{
			PowerUp();
		}
		else
		{
			Invoke("PowerUp", aiVariables.m_fWaitForShootTime);
		}
	}

	protected void AIJump()
	{
		if (m_bDirectionReversed)
		{
			return;
		}
		if (jump.doubleJump && jump.jumpCount < 2)
		{
			jump.lastTime = 0;
		}
		jump.lastButtonTime = Time.time;
	}

	/// <summary>
	/// Sent by PlayerController.StartEngine: the racer may jump obstacles from the start.
	/// </summary>
	void ActivateObstacleJump()
	{
		m_bObstacleJumpActive = true;
	}

	void ObstacleJump()
	{
		CancelInvoke("ObstacleJump");
		if (m_bObstacleJumpActive)
		{
			AIJump();
		}
	}

	void UsedTrapJunction()
	{
		m_bUsedTrapJunction = true;
	}

	/// <summary>
	/// Drops the held trap once the racer reaches a trap junction.
	/// </summary>
	void DropTrap()
	{
		foreach (Transform junction in m_TrapJunctionList)
		{
			if (null != junction && Mathf.Abs(junction.position.x - m_ThisTransform.position.x) < 50f)
			{
				CancelInvoke("DropTrap");
				PowerUp();
				return;
			}
		}
	}

	/// <summary>
	/// Drops the held trap as soon as a racer is just behind.
	/// </summary>
	void DetectPlayerBehind()
	{
		foreach (PlayerController player in GameManager.Instance.m_InGamePlayers)
		{
			float distance = m_ThisTransform.position.x - player.transform.position.x;
			if (player != this && distance > 0 && distance < 300f)
			{
				CancelInvoke("DetectPlayerBehind");
				CancelInvoke("PowerUp");
				PowerUp();
				return;
			}
		}
	}

	/// <summary>
	/// A racer is in sight ahead: fire the held shot at it.
	/// </summary>
	protected void DetectAndDestroy()
	{
		PowerUp();
		m_bPlayerSpotted = false;
	}
}
