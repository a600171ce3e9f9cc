/*
 * Each frame, reads the movement state from a PlayerController, a TinyAI or the ghost replay, and
 * starts a sprite clip once when the run or freeze state begins. A clip name is the atlas prefix
 * plus a suffix. A flag stops the clip from restarting while its state lasts. The flag is cleared
 * when the state ends, so the clip plays again if the state returns.
 */
using UnityEngine;

[RequireComponent(typeof(tk2dSpriteAnimator))]
public class AnimationControl : MonoBehaviour {
	
	public tk2dSpriteAnimator m_PlayerAnimatedSprite;
	public string m_sPlayerAtlas;
	
	private PlayerStates m_PlayerState;
	
	private bool m_bRunning;
	private bool m_bJumping;
	private bool m_bLanding;
	private bool m_bFlying;
	private bool m_bSliding;
	private bool m_bWaterSliding;
	private bool m_bDead;
	private bool m_bBounced;
	private bool m_bFreezed;
	
	void Start()
	{
	    // With no atlas prefix set in the inspector, the animator and the prefix are both fetched
	    // here, and a PlayerController must then be present.
	    if(string.IsNullOrEmpty(m_sPlayerAtlas))
        {
			m_PlayerAnimatedSprite = GetComponent<tk2dSpriteAnimator>();
			PlayerController player = GetComponent<PlayerController>();
			m_sPlayerAtlas	= player.m_PlayerInfo.m_sCharacterAtlas;
		}
	}
	
	void Update() {
		
		
		if(GetComponent<PlayerController>() != null)
        {
			m_PlayerState = GetComponent<PlayerController>().mPlayerMotor.playerState;
		}
		
		if(GetComponent<TinyAI>() != null)
        {
			m_PlayerState = GetComponent<TinyAI>().mPlayerMotor.playerState;
		}

		// Later checks win, so during ghost play the static GhostAi state overrides any state read
		// from a controller above.
		if (GameManager.Instance != null && GameManager.Instance.m_GameState == GameState.GhostPlay)
        {
			m_PlayerState = GhostAi.m_PlayerState;
			
		}
		
		if (m_PlayerState == PlayerStates.Run && !m_bRunning)
        {
			m_PlayerAnimatedSprite.Play(m_PlayerAnimatedSprite.Library.GetClipByName(m_sPlayerAtlas +	"Run"));
			m_bRunning 	= true;
		}
		
		if (m_PlayerState == PlayerStates.Freeze && !m_bFreezed){
			m_PlayerAnimatedSprite.Play(m_PlayerAnimatedSprite.Library.GetClipByName(m_sPlayerAtlas +	"FatRun"));
			m_bFreezed 	= true;	
		}
		
		if (m_PlayerState != PlayerStates.Run)
		{
		 	m_bRunning = false;
		}
		
		if (m_PlayerState != PlayerStates.Freeze)
		{
			m_bFreezed = false;
		}
	}
	
}
