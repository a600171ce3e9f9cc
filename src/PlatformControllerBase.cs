using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The runner's motor, base of PlayerController. Each CalculateMovement moves the runner through
/// its CharacterController at movement.runSpeed along movement.direction, applies gravity, the
/// buffered jump (with a second jump in the air), knockbacks and the speed changes the powers ask
/// for. It also holds the effect objects, sounds and race flags the controllers share.
/// </summary>
public class PlatformControllerBase : MonoBehaviour
{
	public bool canControl = false;
	[NonSerialized]
	public CharacterController controller;
	public PlatformerControllerMovement movement = new PlatformerControllerMovement();
	public PlatformerControllerJumping jump = new PlatformerControllerJumping();
	public PlayerMotor mPlayerMotor = new PlayerMotor();
	public PlayerAttributes m_PlayerAttributes = new PlayerAttributes();
	public PlayerInfo m_PlayerInfo = new PlayerInfo();

	[NonSerialized]
	public Guid m_iPlayerID = Guid.NewGuid();
	public int m_iPlayerCurrentRank;

	#region effects and sounds
	public GameObject m_PlayerIndicator;
	public GameObject m_SpeechBubble;
	public PicSetter2dtk m_FacebookPictureSetter;
	public GameObject m_PlayerTrailEffect;
	public GameObject m_GroundHitEffect;
	public GameObject m_SpeedRunEffect;
	public GameObject m_SuperSpeedRunEffect;
	public GameObject m_TimeFreezeEffect;
	public GameObject m_RocketHitEffect;
	public GameObject m_ShieldBreakEffect;
	[NonSerialized]
	public TrailRenderer m_SpeedTrailRenderer;
	[NonSerialized]
	public TrailRenderer m_SuperSpeedTrailRenderer;
	[NonSerialized]
	public AudioSource _AudioSourceControl;

	public AudioClip m_RunningSound;
	public AudioClip m_SpeedRun;
	public AudioClip m_EggThrow;
	public AudioClip m_EggHit;
	public AudioClip m_RocketLaunch;
	public AudioClip m_RocketHit;
	public AudioClip m_PortalThrow;
	public AudioClip m_PunchBoxThrow;
	public AudioClip m_PunchBoxHit;
	public AudioClip m_ShieldUse;
	public AudioClip m_ShieldDeflect;
	public AudioClip m_TimeFreezeSound;
	#endregion

	#region state flags
	protected bool m_bFinishedRace;
	protected bool m_bSuperRun;
	protected bool m_bFreeze;
	protected bool m_bTimeFreezed;
	protected bool m_bShieldActive;
	protected bool m_bDirectionReversed;
	protected bool m_bSlide;
	protected bool m_bIgnoreTimeScale;
	protected float m_fFreezeSaveTime;
	protected float m_fFreezeTime;
	protected float m_fShieldSaveTime;
	protected float m_fSlideSavedTime;
	#endregion

	#region speed and respawn
	/// <summary>
	/// GetToGivenSpeed steps runSpeed toward its target by m_fRetainSpeedFactor of the initial
	/// speed every m_fRetainSpeedInvokeInterval seconds.
	/// </summary>
	public float m_fRetainSpeedInvokeInterval = 0.1f;
	public float m_fRetainSpeedFactor = 0.1f;
	/// <summary>
	/// How long a reversed jumper jump keeps the controls reversed.
	/// </summary>
	public float m_fReverseTime = 1.5f;
	/// <summary>
	/// Falling this far below the lowest platform counts as a fall off the level.
	/// </summary>
	public float m_fFallDepth = 1500f;
	protected float m_fRespawnTime;
	protected float m_fDistanceOnPlatform;
	protected List<Transform> m_PlatformList = new List<Transform>();
	protected Transform m_CachedTransform;
	float m_fTargetSpeed;
	float m_fLastGroundedTime;
	bool m_bFallen;
	#endregion

	public bool FinishedRace
	{
		get { return m_bFinishedRace; }
		set { m_bFinishedRace = value; }
	}

	public bool ForcedFinishRace { get; set; }

	public bool ShieldActive
	{
		get { return m_bShieldActive; }
	}

	public void Awake()
	{
		m_CachedTransform = transform;
		controller = GetComponent<CharacterController>();
		jump.originalJumpHeight = jump.height;
	}

	protected void BaseStart()
	{
		movement.direction = Vector3.right;
		mPlayerMotor.playerState = PlayerStates.Idle;
		m_fLastGroundedTime = Time.time;
	}

	#region speed
	public void AssignGameSpeed(float speed)
	{
		movement.runSpeed = speed;
	}

	/// <summary>
	/// Brings runSpeed step by step to factor times the initial speed (0 stops the runner).
	/// </summary>
	public void GetToGivenSpeed(float factor)
	{
		m_fTargetSpeed = mPlayerMotor.playerInitialSpeed * factor;
		CancelRetainSpeed();
		InvokeRepeating("RetainSpeed", m_fRetainSpeedInvokeInterval, m_fRetainSpeedInvokeInterval);
	}

	void RetainSpeed()
	{
		float step = mPlayerMotor.playerInitialSpeed * m_fRetainSpeedFactor;
		movement.runSpeed = Mathf.MoveTowards(movement.runSpeed, m_fTargetSpeed, step);
		if (movement.runSpeed == m_fTargetSpeed)
		{
			CancelRetainSpeed();
		}
	}

	public void CancelRetainSpeed()
	{
		CancelInvoke("RetainSpeed");
	}

	public void ChangeRetainInvokeInterval(float interval)
	{
		m_fRetainSpeedInvokeInterval = interval;
	}

	public float GetSpeed()
	{
		return movement.runSpeed;
	}

	public Vector3 GetVelocity()
	{
		return movement.velocity;
	}

	/// <summary>
	/// Seconds since the runner last stood on ground.
	/// </summary>
	public float GetHangTime()
	{
		return movement.hangTime;
	}

	public float GetRocketInAirSpeed()
	{
		return GetSpeed() + m_PlayerAttributes.m_EggSpeed * 0.5f;
	}
	#endregion

	#region motor
	/// <summary>
	/// One frame of the motor: jump, gravity, run, then the move itself.
	/// </summary>
	public void CalculateMovement()
	{
		float deltaTime = Time.deltaTime;
		bool grounded = controller.isGrounded;
		if (grounded)
		{
			m_fLastGroundedTime = Time.time;
			if (movement.verticalSpeed <= 0)
			{
				jump.jumpCount = 0;
				movement.inAirVelocity = Vector3.zero;
				if (mPlayerMotor.playerState == PlayerStates.Jump || mPlayerMotor.playerState == PlayerStates.Bounced)
				{
					mPlayerMotor.playerState = PlayerStates.Run;
				}
			}
		}
		movement.hangTime = Time.time - m_fLastGroundedTime;

		ApplyJumping(grounded);

		if (grounded && movement.verticalSpeed <= 0)
		{
			movement.verticalSpeed = 0;
		}
		else
		{
			movement.verticalSpeed = Mathf.Max(movement.verticalSpeed - movement.gravity * deltaTime, -movement.maxFallSpeed);
		}

		Vector3 motion = movement.direction * movement.runSpeed + movement.inAirVelocity + Vector3.up * movement.verticalSpeed;
		Vector3 lastPosition = m_CachedTransform.position;
		movement.collisionFlags = controller.Move(motion * deltaTime);
		if (deltaTime > 0)
		{
			movement.velocity = (m_CachedTransform.position - lastPosition) / deltaTime;
		}
		movement.stuckTime = (movement.velocity.x < 0.1f && movement.velocity.x > -0.1f) ? movement.stuckTime + deltaTime : 0;

		CheckFall();
	}

	void ApplyJumping(bool grounded)
	{
		if (!jump.enabled || Time.time > jump.lastButtonTime + jump.timeout)
		{
			return;
		}
		// On the ground any press jumps; in the air a second jump is left while jumpCount < 2.
		if (grounded || (jump.doubleJump && jump.jumpCount < 2 && Time.time > jump.lastTime + jump.repeatTime))
		{
			movement.verticalSpeed = CalculateJumpVerticalSpeed(jump.height);
			jump.jumpCount++;
			jump.lastTime = Time.time;
			jump.lastButtonTime = -10;
			mPlayerMotor.playerState = PlayerStates.Jump;
			// The in-race tutorial ticks its jump lessons off the player's first and second jumps.
			if (GameManager.Instance.m_IsPlayingTutorialMap && CompareTag("Player") && null != InGameTutorialMessageHandler.Instance)
			{
				if (jump.jumpCount == 1)
					InGameTutorialMessageHandler.Instance.SingleJumpComplete();
				else
					InGameTutorialMessageHandler.Instance.DoubleJumpComplete();
			}
		}
	}

	protected float CalculateJumpVerticalSpeed(float targetJumpHeight)
	{
		return Mathf.Sqrt(2 * targetJumpHeight * movement.gravity);
	}

	/// <summary>
	/// A jumper (ShootUp) throws the runner up by the given height; a left direction reverses the
	/// run for m_fReverseTime.
	/// </summary>
	public virtual bool ApplyJumperJump(float jumpHeight, Vector3 direction)
	{
		movement.verticalSpeed = CalculateJumpVerticalSpeed(jumpHeight);
		jump.jumpCount = 1;
		jump.lastTime = Time.time;
		mPlayerMotor.playerState = PlayerStates.Jump;
		if (direction.x < 0)
		{
			m_bDirectionReversed = true;
			movement.direction = Vector3.left;
			CancelInvoke("CancelReverseReaction");
			Invoke("CancelReverseReaction", m_fReverseTime);
		}
		return true;
	}

	public bool ApplyJumperJump(float jumpHeight)
	{
		return ApplyJumperJump(jumpHeight, movement.direction);
	}

	public void CancelReverseReaction()
	{
		CancelInvoke("CancelReverseReaction");
		m_bDirectionReversed = false;
		movement.direction = Vector3.right;
	}

	/// <summary>
	/// Knockback (a trap's punch): the runner is thrown along direction and up by force.
	/// </summary>
	public void ApplyReaction(float force, Vector3 direction)
	{
		movement.inAirVelocity = direction * force;
		movement.verticalSpeed = force;
		jump.jumpCount = 1;
		mPlayerMotor.playerState = PlayerStates.Bounced;
	}

	/// <summary>
	/// At the finish line: the running loop stops; the runner keeps walking to its podium.
	/// </summary>
	public void PlayerStop(bool stop)
	{
		if (stop && null != _AudioSourceControl && _AudioSourceControl.clip == m_RunningSound)
		{
			_AudioSourceControl.Stop();
		}
	}

	public void PlayRunningSound()
	{
		if (Settings.IsSoundFxOn && null != _AudioSourceControl)
		{
			_AudioSourceControl.clip = m_RunningSound;
			_AudioSourceControl.loop = true;
			_AudioSourceControl.Play();
		}
	}
	#endregion

	#region fall and respawn
	void CheckFall()
	{
		if (m_bFallen || m_bFinishedRace || m_PlatformList == null || m_PlatformList.Count == 0)
		{
			return;
		}
		float lowest = float.MaxValue;
		foreach (Transform platform in m_PlatformList)
		{
			if (null != platform && platform.position.y < lowest)
			{
				lowest = platform.position.y;
			}
		}
		if (m_CachedTransform.position.y < lowest - m_fFallDepth)
		{
			StartCoroutine("Spawn");
		}
	}

	/// <summary>
	/// After a fall: waits m_fRespawnTime, then puts the runner back on the last platform it
	/// passed, m_fDistanceOnPlatform along it.
	/// </summary>
	public IEnumerator Spawn()
	{
		m_bFallen = true;
		canControl = false;
		mPlayerMotor.playerState = PlayerStates.Dead;
		if (null != GameManager.Instance.m_GameStats && GameManager.Instance.m_GameStats.ContainsKey(m_PlayerInfo.m_sUserName))
		{
			GameManager.Instance.m_GameStats[m_PlayerInfo.m_sUserName].num_of_deaths++;
		}
		yield return new WaitForSeconds(m_fRespawnTime);

		Transform best = null;
		foreach (Transform platform in m_PlatformList)
		{
			if (null != platform && platform.position.x <= m_CachedTransform.position.x && (null == best || platform.position.x > best.position.x))
			{
				best = platform;
			}
		}
		if (null != best)
		{
			m_CachedTransform.position = best.position + Vector3.right * m_fDistanceOnPlatform;
		}
		movement.verticalSpeed = 0;
		movement.inAirVelocity = Vector3.zero;
		jump.jumpCount = 0;
		mPlayerMotor.playerState = PlayerStates.Run;
		m_bFallen = false;
		canControl = true;
		AssignGameSpeed(mPlayerMotor.playerFreezeSpeed);
		GetToGivenSpeed(1.0f);
		SendMessage("MakePlayerBlink", SendMessageOptions.DontRequireReceiver);
	}
	#endregion
}

[Serializable]
public class PlatformerControllerMovement
{
	public float runSpeed;
	public float gravity = 3000f;
	public float maxFallSpeed = 2500f;
	[NonSerialized]
	public Vector3 direction = Vector3.right;
	[NonSerialized]
	public float verticalSpeed;
	[NonSerialized]
	public Vector3 velocity;
	/// <summary>
	/// Extra motion from a knockback, cleared on landing.
	/// </summary>
	[NonSerialized]
	public Vector3 inAirVelocity;
	[NonSerialized]
	public CollisionFlags collisionFlags;
	[NonSerialized]
	public float hangTime;
	/// <summary>
	/// Seconds the runner has not moved along x.
	/// </summary>
	[NonSerialized]
	public float stuckTime;
}

[Serializable]
public class PlatformerControllerJumping
{
	public bool enabled = true;
	public float height = 260f;
	public bool doubleJump = true;
	/// <summary>
	/// A press counts for this long, so one made just before landing still jumps.
	/// </summary>
	public float timeout = 0.15f;
	/// <summary>
	/// Least time between two jumps.
	/// </summary>
	public float repeatTime = 0.05f;
	[NonSerialized]
	public float originalJumpHeight;
	[NonSerialized]
	public int jumpCount;
	[NonSerialized]
	public float lastButtonTime = -10f;
	[NonSerialized]
	public float lastTime = -1f;
}

[Serializable]
public class PlayerMotor
{
	[NonSerialized]
	public PlayerStates playerState = PlayerStates.Idle;
	public float playerInitialSpeed = 700f;
	public float playerFreezeSpeed = 300f;
}

/// <summary>
/// Tuning of the powers as they act on this runner.
/// </summary>
[Serializable]
public class PlayerAttributes
{
	public float m_fSuperRunFactor = 1.6f;
	public float m_fSuperRunTime = 3f;
	public float m_fFreezeTime = 2f;
	public float m_fShieldTime = 8f;
	public float m_EggSpeed = 600f;
	public float m_PortalSpeed = 900f;
	public float m_PunchForce = 600f;
	public float m_fTimeFreezeTimeFactor = 0.4f;
	public float m_TimeFreezeTime = 3f;
}
