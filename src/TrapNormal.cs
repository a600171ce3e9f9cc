/*
 * Single-player trap logic for TrapBase. Start places an AI decision point in front of the trap
 * and broadcasts it. On a player or ghost hit, OnTriggerEnter plays the sound and punch animation.
 * Unless the target has finished, it turns off further collisions and then uses up a shield or
 * applies the punch with messages, stats, taunts and a leftward force.
 */
using UnityEngine;

public class TrapNormal : iBullet  {
	
	private TrapBase parent;
	private GameObject m_MyGameObject;
	
	public TrapNormal(TrapBase p) {
		parent = p;
	}
	
	public void Start(GameObject go) {
		m_MyGameObject = go;
		// The point lies m_fDecisionMakingDistance to the left, e.g. a trap at x=100 with distance
		// 20 gives x=80, where AI decides about this obstacle.
		parent.m_vDecisionPoint = m_MyGameObject.transform.position + (Vector3.left * parent.m_fDecisionMakingDistance);
		Messenger.Broadcast<DecisionMakingPoint>("AddDecisionPoint", new DecisionMakingPoint(parent.m_vDecisionPoint, m_MyGameObject.transform, ObjectType.Obstacle));

		if(!Settings.IsSoundFxOn) {
			AudioSource asource = parent.transform.parent.GetComponent<AudioSource>();
			asource.Stop();
		}
	}
	
	public void OnTriggerEnter (Collider incoming) {
		
		if((incoming.tag == "Player" || incoming.tag == "Ghost")) {
			PlayerController controller = incoming.GetComponent<PlayerController>(); 
			
			// Sound and animation play before the FinishedRace check, so finished players still
			// see and hear the punch.
			if(Settings.IsSoundFxOn) {
				controller._AudioSourceControl.PlayOneShot(controller.m_PunchBoxHit);
			}
			
			parent.m_PunchSprite.rotation = Quaternion.FromToRotation(parent.m_PunchSprite.right, Vector3.right);
			parent.Animation();
			
			if(controller.FinishedRace) {
				return ;
			}
			
			// item hit by a power, update
			parent.m_PlayerFiredThisPower.BroadcastMessage("PowerHit", PowerUpType.Trap, SendMessageOptions.DontRequireReceiver);
			parent.IgnorePlayerCollision(controller);
		
			// A shield is used up and counted, and no force is applied.
			if(controller.ShieldActive) 
			{
				controller.ShieldDeactivated(true);
				parent.IgnorePlayerCollision(controller);
				GameManager.Instance.m_GameStats[controller.m_PlayerInfo.m_sUserName].shield_deflections ++;
			}
			else {
		
				string msg = string.Empty;
				if(controller.tag == "Player")
					msg = parent.m_PlayerName + " punched You away";
				else if(null != parent.m_PlayerFiredThisPower && parent.m_PlayerFiredThisPower.tag == "Player")
					msg = "You punched " + controller.m_PlayerInfo.m_sPlayerName + " away";
				else {
					msg = parent.m_PlayerName + " punched " + controller.m_PlayerInfo.m_sPlayerName + " away";			
				}

				Messenger.Broadcast("UpdateConsoleWindow", msg);
				Util.Log("[punchbox] - " + controller.m_PlayerInfo.m_sUserName);
				GameManager.Instance.m_GameStats[controller.m_PlayerInfo.m_sUserName].hit_by_punchbox++;
	
				if(parent.m_PlayerFiredThisPower.tag == "Player")
				{
					TauntInfo taunt = PlayerProfile.TauntPowerHit;
					if(taunt != null)
						parent.m_PlayerFiredThisPower.ShowSpeechBubble(taunt.GetCustomTaunt(controller.m_PlayerInfo.m_sPlayerName));
				}

				if(incoming.tag == "Player")
				{
					TauntInfo taunt = PlayerProfile.TauntGettingHit;
					if(taunt != null)
						controller.ShowSpeechBubble(taunt.GetCustomTaunt(parent.m_PlayerFiredThisPower.m_PlayerInfo.m_sPlayerName));
				}
				
                // Pushes the player left with PunchForce, 300 unless set otherwise on the
                // TrapBase.
                controller.ApplyReaction(parent.PunchForce, Vector3.left);
				parent.IgnorePlayerCollision(controller);
			}
		}
	}	
	
	public void Update() {
		
	}
}
