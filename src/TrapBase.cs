/*
 * A punch-box trap that picks TrapNormal or TrapNetworked by game mode and forwards trigger events
 * to it. HandleCollisionWith resolves a hit by Photon view ID. It plays the punch animation, turns
 * off collision with that player and either uses up a shield or shows messages and taunts and
 * knocks the player left. m_PlayersCollided holds view IDs reported through the PlayerCollided
 * RPC. A ghost only triggers the trap when its ID is listed there.
 */
using UnityEngine;

[RequireComponent(typeof(PhotonView))]
public class TrapBase : Photon.MonoBehaviour
{
	public iBullet 		instance;
	public Vector3 		m_vDecisionPoint;	
	
	public string 		m_PlayerName;			// For network games need PlayerName of the player who sent the trap
	
	public float 		m_fDecisionMakingDistance;		// Distance from the hit box which it will continue the decision
								// making part.
								
	public GameObject 	m_SFX;

	public AudioClip    m_Soundfx;

	public tk2dSpriteAnimator m_ThisSprite;
	
	public PlayerController  m_PlayerFiredThisPower;
	
	public Transform	m_PunchSprite;
	
	/// <summary>
	/// View IDs of players that hit this trap; zero marks an empty slot, three slots created in
	/// Start.
	/// </summary>
	public int[]	m_PlayersCollided;
	public float PunchForce = 300;
	
	/// <summary>
	/// Awake runs before Start, so instance exists when Start calls instance.Start.
	/// </summary>
	void Awake() {
		
		m_ThisSprite = transform.parent.GetComponent<tk2dSpriteAnimator>();

        if (GameManager.Instance.m_GameMode == GameMode.SinglePlayer)
        {
            instance = new TrapNormal(this);
        }
        else
        {
            gameObject.AddComponent(typeof(PhotonView));
            PhotonView photonView = (gameObject.GetComponent(typeof(PhotonView))) as PhotonView;
            // The view observes this component so Photon can serialize it.
            photonView.observed = this;
            photonView.enabled = true;

            instance = new TrapNetworked(this);
        }
	}
	
	void Start() {

        // Allocated before instance.Start so RPCs and collisions find a ready array.
        m_PlayersCollided = new int[3];
		instance.Start(gameObject);
	}

    public void SetSpriteForCurrentCharacter(string characterName)
    {
        // Flipbook
		int index = m_ThisSprite.Library.GetClipIdByName(characterName + "Trap");
		// GetClipIdByName returns -1 for an unknown clip, which leaves the current default clip.
		if(index != -1) {
			m_ThisSprite.DefaultClipId = index;
		}

	}
    	
	void OnTriggerEnter(Collider incoming) {
		instance.OnTriggerEnter(incoming);
	}
	
	public void IgnorePlayerCollision(PlayerController controller) {
		// Both the trap trigger and its parent's collider ignore the player, so one player is not
		// hit twice.
		Physics.IgnoreCollision(gameObject.collider, controller.collider);
		Physics.IgnoreCollision(transform.parent.collider, controller.collider);
	}
	
	public void Animation()
	{
		m_PunchSprite.gameObject.SetActive(true);
		m_PunchSprite.GetComponent<tk2dSpriteAnimator>().Play("Punch");
		m_PunchSprite.GetComponent<tk2dSpriteAnimator>().AnimationCompleted = AnimationCompleteDelegate;
	}
	
	void AnimationCompleteDelegate(tk2dSpriteAnimator spriteAnimator, tk2dSpriteAnimationClip clip)
	{
		m_PunchSprite.gameObject.SetActive(false);
		m_ThisSprite.AnimationCompleted = null;
	}
	
	[RPC]
	public void PlayerCollided(int playersViewId) {
		for (int i=0; i<m_PlayersCollided.Length; i++)
		{
			if (m_PlayersCollided[i] == 0)
			{
				m_PlayersCollided[i] = playersViewId;
				break;
			}
		}
	}
	
	public void HandleCollisionWith(int incomingViewID)
	{
        PhotonView otherPV = PhotonView.Find(incomingViewID);
		
        // otherPV could be null when the player has finished the race
        if ((null == otherPV) || (null == otherPV.gameObject))
            return;

        GameObject incoming = otherPV.gameObject;
		PlayerController controller = incoming.GetComponent<PlayerController>();
    	
		// A ghost is only punched if its view ID was recorded by PlayerCollided; otherwise it just
		// stops colliding with the trap.
		if (incoming.tag == "Ghost")
		{
			bool ghostTouchedMe = false;
			for (int i = 0; i < m_PlayersCollided.Length; ++i)
			{
				if (incomingViewID == m_PlayersCollided[i])
				{
					ghostTouchedMe = true;
					break;
				}
			}
			
			if (!ghostTouchedMe)
			{
				IgnorePlayerCollision(controller);
				return;
			}
		}
			
		Animation();
		
		// Turns the punch sprite so its local right axis faces world right.
		m_PunchSprite.rotation = Quaternion.FromToRotation(m_PunchSprite.right, Vector3.right);

    	// The animation still plays for finished players, but no effect is applied.
    	if(controller.FinishedRace) {
			return ;
		}
		
		if(m_PlayerFiredThisPower != null)
		{
			// item hit by a power, update
			m_PlayerFiredThisPower.BroadcastMessage("PowerHit", PowerUpType.Trap, SendMessageOptions.DontRequireReceiver);
		}
		
		IgnorePlayerCollision(controller);
	
		if(controller.ShieldActive) 
		{
			controller.ShieldDeactivated(true);
			Destroy(gameObject);
			
			if(incoming.tag == "Player") {
				// A positive _ShieldHits count picks the "golden shield" wording.
				string shield = (controller._ShieldHits > 0 ? "golden shield" : "my Shield");
				// Falls back to m_PlayerName when no local shooter controller is set, as in
				// network games.
				string msg = string.Format("Ha Ha! Saved by {0} \n^c000C{1}", shield, (m_PlayerFiredThisPower != null ? m_PlayerFiredThisPower.m_PlayerInfo.m_sPlayerName : m_PlayerName));
				controller.ShowSpeechBubble(msg);
			}
		}
		else 
		{
			if(Settings.IsSoundFxOn) {
				controller._AudioSourceControl.PlayOneShot(controller.m_PunchBoxHit);
			}
			
			string msg = string.Empty;
			if(controller.tag == "Player")
				msg = m_PlayerName + " punched You away";
			else if(null != m_PlayerFiredThisPower && m_PlayerFiredThisPower.tag == "Player")
				msg = "You punched " + controller.m_PlayerInfo.m_sPlayerName + " away";
			else {
				msg = m_PlayerName + " punched " + controller.m_PlayerInfo.m_sPlayerName + " away";			
			}
			
			Messenger.Broadcast("UpdateConsoleWindow", msg);	
			
			if(m_PlayerFiredThisPower != null && m_PlayerFiredThisPower.tag == "Player")
			{
				TauntInfo taunt = PlayerProfile.TauntPowerHit;
				if(taunt != null)
					m_PlayerFiredThisPower.ShowSpeechBubble(taunt.GetCustomTaunt(controller.m_PlayerInfo.m_sPlayerName));
			}
			
			if(incoming.tag == "Player")
			{
				TauntInfo taunt = PlayerProfile.TauntGettingHit;
				if(taunt != null)
					controller.ShowSpeechBubble(taunt.GetCustomTaunt(m_PlayerFiredThisPower != null ? m_PlayerFiredThisPower.m_PlayerInfo.m_sPlayerName : m_PlayerName));
			}

			// Only players and AI players are pushed left; a ghost gets the messages but no force.
			if(incoming.CompareTag("Player") || incoming.CompareTag("AIPlayer"))
			{
                controller.ApplyReaction(PunchForce, Vector3.left);
			}
		} 
	}	
} // TrapBase CLASS
