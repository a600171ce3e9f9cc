/*
 * Acts as a jumper pad. Any Player, Ghost or AIPlayer collider entering the trigger is launched
 * left or right with m_fShootForce through its PlayerController, with sound, sprite animation and
 * particles as feedback. At start the pad registers a decision point a set distance to its left
 * with the AI manager, unless m_bSkipThisDecision is set, so AI racers can react before reaching
 * it.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShootUp : MonoBehaviour 
{
    public float m_fShootForce;
    public bool m_bDirectionReversed = false;
    public bool m_bSkipThisDecision = false;

    float m_PreviousSpeed;
    public Transform m_Player;
    public float m_fThreshold;
    public bool m_Once;
	public tk2dSpriteAnimator m_AnimatedSprite;
	public AudioClip m_JumperAudio;

    bool m_PlayerSpawend = false;
    Vector3 m_vDecisionPoint;

    public float m_fDecisionMakingDistance;

    public List<Transform> m_ListOfOtherPlayers = new List<Transform>();
    public GameObject m_JumperParticle;
    public float m_fSpeedAssignedAfterShoot = 200.0f;

    void Awake()
    {
        Messenger.AddListener<GameObject>("ManagerInitiated", ManagerInitiated);
    }

    void Start()
    {
        m_AnimatedSprite = GetComponent<tk2dSpriteAnimator>();
        // The decision point lies m_fDecisionMakingDistance before the pad along -x; for example,
        // a pad at x 100 with distance 30 gives x 70.
        m_vDecisionPoint = transform.position + Vector3.left * m_fDecisionMakingDistance;
        
        if (!m_bSkipThisDecision)
        {
            AIManager.instance.m_ListofDecisionMakingPoints.Add(
                    new DecisionMakingPoint(
                        m_vDecisionPoint, transform, ObjectType.Jumper
                        )
                    );
        }
    }

    void OnTriggerEnter(Collider incoming)
    {
        if (incoming.tag == "Player" || incoming.tag == "Ghost" || incoming.tag == "AIPlayer")
        {
            Shoot(incoming);
        }
    }

    void Shoot(Collider incoming)
    {
		// The jump sound plays only while the sound-effects setting is on.
		if(Settings.IsSoundFxOn)
		{
			GetComponent<AudioSource>().PlayOneShot(m_JumperAudio);
		}
		
        PlayerController playerController = incoming.GetComponent<PlayerController>();
        bool jumpDone = false;

        if (m_bDirectionReversed)
        {
            jumpDone = playerController.ApplyJumperJump(m_fShootForce, Vector3.left);
        }
        else
        {
            jumpDone = playerController.ApplyJumperJump(m_fShootForce, Vector3.right);
        }

		// The pad animation plays only when ApplyJumperJump reports that the jump was applied.
		if(jumpDone)
		{
			PlayAnimation();
		}

        // Only the human player's jump advances the tutorial, and only when a tutorial message
        // handler exists.
        if(GameManager.Instance.m_IsPlayingTutorialMap && incoming.tag == "Player" && null != InGameTutorialMessageHandler.Instance)
        {
            InGameTutorialMessageHandler.Instance.JumperJumpComplete();
        }
        

        if (null != m_JumperParticle)
        {
            m_JumperParticle.particleSystem.Play();
        }
    }

    void ResetTrigger()
    {
        m_Once = false;
    }
    
    void PlayAnimation()
    {
        if (m_AnimatedSprite != null)
            m_AnimatedSprite.Play();
    }
    
    /// <summary>
    /// Replaces the force used by every later launch.
    /// </summary>
    public void ChangeForce(float shootForce)
    {
        m_fShootForce = shootForce;
    }

    void ManagerInitiated(GameObject notification)
    {

    }
}
