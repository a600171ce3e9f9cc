/*
 * Drives a Spine SkeletonAnimation from the player's motor state. Each Update reads
 * mPlayerMotor.playerState, and when it differs from the cached m_CurrentAnimationState it calls
 * PlayAnimationForState, which sets a looping clip and a time scale. Jumps are split into up,
 * double and down phases using three flags. Won and Lost are final states after which Update
 * changes nothing. BlinkPlayer separately toggles the skeleton tint through Invoke until
 * RemoveBlinking restores the start color.
 */
using UnityEngine;

public class SkeletonAnimationControl : MonoBehaviour
{
	/// <summary>
	/// Holds the last state passed to PlayAnimationForState, which can be a sub-state such as
	/// JumpingUp or RocketHit, unlike m_CurrentAnimationState.
	/// </summary>
	public PlayerStates	m_CurrentlyPlayingAnimation;  //This is for the Auto Run
	private PlayerController	m_PlayerController;
	private SkeletonAnimation	m_SkeletonAnimation;
	private PlayerStates	m_PlayerState;
	/// <summary>
	/// Compared with m_PlayerState each frame so a clip is restarted only when the state really
	/// changes.
	/// </summary>
	private PlayerStates	m_CurrentAnimationState;
	private bool			m_bJumpingUp;
	private bool			m_bJumpingDown;
	private bool			m_bDoubleJumping;
	private bool			m_bFalling;
	/// <summary>
	/// Counts tint toggles at 0.3 s apart; the call after the tenth toggle removes blinking, so it
	/// lasts about 3 seconds.
	/// </summary>
	private int				m_BlinkCount;

	//JitterPlayer
	public bool				m_IsBlinking;
	private Color			m_InitialColor;
	private Color			m_BlinkColor;

	//Member Variables to localize
	private GameMode		m_GameMode;
	private bool			m_IsGhost;

	//initialization method
	void Start ()
	{
		m_PlayerController = GetComponent<PlayerController> ();
		m_SkeletonAnimation = m_PlayerController.m_Body.GetComponent<SkeletonAnimation> ();
		m_PlayerState = m_PlayerController.mPlayerMotor.playerState;
		m_CurrentAnimationState = PlayerStates.None;
		m_CurrentlyPlayingAnimation = PlayerStates.None;

		//jitter player
		m_InitialColor = new Color (m_SkeletonAnimation.skeleton.r, m_SkeletonAnimation.skeleton.g, m_SkeletonAnimation.skeleton.b, m_SkeletonAnimation.skeleton.a);
		// White at alpha 0.2; BlinkPlayer finds the dim phase by comparing the skeleton alpha with
		// this 0.2.
		m_BlinkColor = new Color (1.0f, 1.0f, 1.0f, 0.2f);

		m_GameMode = GameManager.Instance.m_GameMode;
		m_IsGhost = tag == "Ghost";
	}
	
	// Update is called once per frame
	void	Update ()
	{
		// Because && binds tighter than ||, this returns either with no controller or for an
		// unfinished ghost in multiplayer, which keeps that ghost's animation frozen.
		if (m_PlayerController == null ||
		    m_GameMode == GameMode.Multiplayer && m_IsGhost && !m_PlayerController.FinishedRace)
			return;

		if (m_PlayerController != null) {
			m_PlayerState = m_PlayerController.mPlayerMotor.playerState;
		}

		// Nothing in this component clears Won or Lost, so the animation stays locked once either
		// is reached.
		if (m_CurrentAnimationState == PlayerStates.Lost || m_CurrentAnimationState == PlayerStates.Won) {
			return;
		}
		if (m_PlayerState == PlayerStates.Idle && m_CurrentAnimationState != PlayerStates.Idle) {
			m_CurrentAnimationState = PlayerStates.Idle;
			PlayAnimationForState (m_CurrentAnimationState);
		}
		if (m_PlayerState == PlayerStates.Hang && m_CurrentAnimationState != PlayerStates.Hang) {
			m_CurrentAnimationState = PlayerStates.Hang;
			PlayAnimationForState (m_CurrentAnimationState);
		}
		// Run plays only when grounded. After more than 0.2 s of hang time in the air it switches
		// to JumpingDown, and a shorter gap keeps the current clip.
		if (m_PlayerState == PlayerStates.Run) {
			if (m_PlayerController.controller.isGrounded && m_CurrentAnimationState != PlayerStates.Run) {
				m_CurrentAnimationState = PlayerStates.Run;
				PlayAnimationForState (m_CurrentAnimationState);
			} else if (!m_PlayerController.controller.isGrounded && m_PlayerController.GetHangTime () > 0.2f && m_CurrentAnimationState != PlayerStates.JumpingDown) {
				m_CurrentAnimationState = PlayerStates.JumpingDown;
				PlayAnimationForState (m_CurrentAnimationState);
			}
		}
		// The clip depends on the hit: RocketHit for HomingRocket and ShurikenHit for anything
		// else.
		if (m_PlayerState == PlayerStates.Freeze && m_CurrentAnimationState != PlayerStates.Freeze) {
			m_CurrentAnimationState = PlayerStates.Freeze;
			if (m_PlayerController.m_GotHitWithPower == PowerUpType.HomingRocket) {
				PlayAnimationForState (PlayerStates.RocketHit);
			} else {
				PlayAnimationForState (PlayerStates.ShurikenHit);
			}
		}
		if (m_PlayerState == PlayerStates.Won && m_CurrentAnimationState != PlayerStates.Won) {
			m_CurrentAnimationState = PlayerStates.Won;
			PlayAnimationForState (m_CurrentAnimationState);
		}
		if (m_PlayerState == PlayerStates.Lost && m_CurrentAnimationState != PlayerStates.Lost) {
			m_CurrentAnimationState = PlayerStates.Lost;
			PlayAnimationForState (m_CurrentAnimationState);
		}
		if (m_PlayerState == PlayerStates.Bounced && m_CurrentAnimationState != PlayerStates.Bounced) {
			//If the player bounces before he reaches the end of the game
			m_CurrentAnimationState = PlayerStates.Bounced;
			PlayAnimationForState (m_CurrentAnimationState);
		}
		// The flags pick the phase. A rise after the flags are cleared plays JumpingUp. A rise
		// with jumpCount above 1 plays DoubleJumping once. A fall after a rise plays JumpingDown,
		// or replays the roll after a double jump. After falling, a new rise counts as JumpingUp
		// again.
		if (m_PlayerState == PlayerStates.Jump) {
			m_CurrentAnimationState = PlayerStates.Jump;
			if (m_PlayerController.movement.verticalSpeed > 0 && !m_bJumpingUp) {
				m_bJumpingDown = false;
				m_bDoubleJumping = false;
				m_bJumpingUp = true;
				PlayAnimationForState (PlayerStates.JumpingUp);
			} else if (m_PlayerController.movement.verticalSpeed > 0 && m_bJumpingUp && m_PlayerController.jump.jumpCount > 1 && !m_bDoubleJumping) {
				m_bJumpingDown = false;
				m_bJumpingUp = true;
				m_bDoubleJumping = true;
				PlayAnimationForState (PlayerStates.DoubleJumping);
			} else if (m_PlayerController.movement.verticalSpeed <= 0 && !m_bJumpingDown && m_bJumpingUp) {
				m_bJumpingDown = true;
				m_bJumpingUp = false;
				if (m_bDoubleJumping) {
					PlayAnimationForState (PlayerStates.DoubleJumping);	
				} else {
					PlayAnimationForState (PlayerStates.JumpingDown);
				}
				m_bDoubleJumping = false;
			}
		}
		// Clearing the flags when leaving Jump makes the next jump start at JumpingUp.
		if (m_CurrentAnimationState != PlayerStates.Jump) {
			m_bJumpingUp = false;
			m_bJumpingDown = false;
		}
	}

	public void BlinkPlayer ()
	{
		if (m_BlinkCount >= 10) {
			RemoveBlinking ();
		} else {
			float	timeToInvoke = 0.3f;
			// The next toggle is scheduled before the color changes, and RemoveBlinking cancels
			// it.
			Invoke ("BlinkPlayer", timeToInvoke);
			m_IsBlinking = true;
			float	alpha = m_SkeletonAnimation.skeleton.a;
			if (m_SkeletonAnimation.skeleton.a == m_BlinkColor.a) {
				m_SkeletonAnimation.skeleton.r = m_InitialColor.r;
				m_SkeletonAnimation.skeleton.g = m_InitialColor.g;
				m_SkeletonAnimation.skeleton.b = m_InitialColor.b;
				m_SkeletonAnimation.skeleton.a = m_InitialColor.a;
			} else {
				m_SkeletonAnimation.skeleton.r = m_BlinkColor.r;
				m_SkeletonAnimation.skeleton.g = m_BlinkColor.g;
				m_SkeletonAnimation.skeleton.b = m_BlinkColor.b;
				m_SkeletonAnimation.skeleton.a = m_BlinkColor.a;
			}
			m_BlinkCount++;
		}
	}

	public void RemoveBlinking ()
	{
		m_BlinkCount = 0;
		m_IsBlinking = false;
		m_SkeletonAnimation.skeleton.r = m_InitialColor.r;
		m_SkeletonAnimation.skeleton.g = m_InitialColor.g;
		m_SkeletonAnimation.skeleton.b = m_InitialColor.b;
		m_SkeletonAnimation.skeleton.a = m_InitialColor.a;
		CancelInvoke ("BlinkPlayer");
	}

	/// <summary>
	/// Each case loops on track 0 and replaces the current clip. Won and Lost share Breath, and
	/// Bounced and DoubleJumping share Roll. States without a case, such as Jump or Freeze, change
	/// only m_CurrentlyPlayingAnimation.
	/// </summary>
	public void PlayAnimationForState (PlayerStates playerState)
	{
		m_CurrentlyPlayingAnimation = playerState;
		switch (playerState) {
		case PlayerStates.Idle:
			m_SkeletonAnimation.state.SetAnimation (0, "Idle", true);
			m_SkeletonAnimation.state.TimeScale = 0.3f;
			break;
		case PlayerStates.Hang:
			m_SkeletonAnimation.state.SetAnimation (0, "Hang", true);
			m_SkeletonAnimation.state.TimeScale = 0.1f;
			break;
		case PlayerStates.Run:
			m_SkeletonAnimation.state.SetAnimation (0, "Run", true);
			m_SkeletonAnimation.state.TimeScale = 0.9f;
			break;
		case PlayerStates.RocketHit:
			m_SkeletonAnimation.state.SetAnimation (0, "SlowRun", true);
			m_SkeletonAnimation.state.TimeScale = 0.5f;
			break;
		case PlayerStates.ShurikenHit:
			m_SkeletonAnimation.state.SetAnimation (0, "BloodRun", true);
			m_SkeletonAnimation.state.TimeScale = 0.5f;
			break;
		case PlayerStates.Won:
			m_SkeletonAnimation.state.SetAnimation (0, "Breath", true);
			m_SkeletonAnimation.state.TimeScale = 0.5f;
			break;
		case PlayerStates.Lost:
			m_SkeletonAnimation.state.SetAnimation (0, "Breath", true);
			m_SkeletonAnimation.state.TimeScale = 0.5f;
			break;

		case PlayerStates.Bounced:
			m_SkeletonAnimation.state.SetAnimation (0, "Roll", true);
			m_SkeletonAnimation.state.TimeScale = 1.0f;
			break;
		case PlayerStates.JumpingUp:
			m_SkeletonAnimation.state.SetAnimation (0, "JumpUp", true);
			m_SkeletonAnimation.state.TimeScale = 1.0f;
			break;
		case PlayerStates.DoubleJumping:
			m_SkeletonAnimation.state.SetAnimation (0, "Roll", true);
			m_SkeletonAnimation.state.TimeScale = 1.0f;
			break;
		case PlayerStates.JumpingDown:
			m_SkeletonAnimation.state.SetAnimation (0, "JumpDown", true);
			m_SkeletonAnimation.state.TimeScale = 1.0f;
			break;
 		}
	}
}
