/*
 * Single-player portal logic for a PortalBase. Update flies the portal until it hits, then shrinks
 * and destroys it. OnTriggerEnter does the work on a hit. A shield absorbs the portal and destroys
 * it. Otherwise the target is slowed, reset and moved 50 units above the parent's recorded player
 * position. It also updates hit and distance stats, posts a console message and taunts, and sets
 * the flags that stop further teleports.
 */
using UnityEngine;

public class PortalNormal : iBullet {
	
	public PortalBase parent;
	private GameObject m_MyGameObject;
	
	public PortalNormal(PortalBase p) {
		parent = p;
	}
	
	public void Start(GameObject go) {
		m_MyGameObject = go;
		if(!Settings.IsSoundFxOn) {
			(parent.GetComponent<AudioSource>() as AudioSource).Stop();
		}
	}
	
	public void Update() {

		if(!parent.m_bHit) {
			parent.m_ThisTransform.Translate(parent.m_vDirection.normalized * parent.m_fMoveSpeed * Time.deltaTime, Space.World);
		}
		
		// m_bHit is set at the end of a teleport, which switches this object from flying to
		// shrinking.
		if(parent.m_bHit) {
			parent.m_ThisTransform.localScale = Vector3.Lerp(parent.m_ThisTransform.localScale, Vector3.zero, 0.4f);
			if(parent.m_ThisTransform.localScale.y < 0.1f) {
				parent.DestroyGameObject(m_MyGameObject, 0f);
			}
		}
	}
	
	public void OnTriggerEnter (Collider incoming) {
		
		// local computer detected collision, Send PowerHit now !!
		if((incoming.tag == "Player" || incoming.tag == "Ghost") && !parent.m_bTeleportComplete) {
			PlayerController controller = incoming.GetComponent<PlayerController>(); 
			// Finished players are ignored before any stats or PowerHit broadcast.
			if(controller.FinishedRace) {
				return;
			}
			// item hit by a power, update
			parent.m_PlayerFiredThisPower.BroadcastMessage("PowerHit", parent.m_AssociatedPower.m_PowerType, SendMessageOptions.DontRequireReceiver);

			// A shield absorbs the portal: there is no teleport and no flags are set, because the
			// portal object is destroyed here.
			if(controller.ShieldActive) {
				controller.ShieldDeactivated(true);
				parent.DestroyGameObject(m_MyGameObject, 0f);
				GameManager.Instance.m_GameStats[controller.m_PlayerInfo.m_sUserName].shield_deflections ++;
			}
			else {
				controller.AssignGameSpeed(50);
				controller.GetToGivenSpeed(1.0f);
				controller.ResetPlayerState();
				
				Vector3 destPosition = parent.m_PlayerPosition;
				// The destination is m_PlayerPosition raised by 50 on y.
				parent.m_DestiantionPortalPosition = new Vector3(destPosition.x, destPosition.y + 50, destPosition.z);
				parent.m_vTeleportedPosition = parent.m_DestiantionPortalPosition;
				
				// Determin move distance
				float moveDist = Vector3.Distance(incoming.transform.position, parent.m_DestiantionPortalPosition);
				// Scaling by 100 gives the value shown as metres, e.g. a 250-unit jump is reported
				// as 2.5m.
				moveDist = moveDist / 100;
				
				incoming.transform.position = parent.m_DestiantionPortalPosition;
				
				GameStats stats1 = GameManager.Instance.m_GameStats[parent.m_PlayerFiredThisPower.m_PlayerInfo.m_sUserName];
				stats1.portal_hit ++;
				stats1.portal_total_distance += moveDist;
				// Min and max are folded in per hit, so they depend on portal_min_distance's
				// starting value.
				stats1.portal_min_distance = Mathf.Min(stats1.portal_min_distance, moveDist);
				stats1.portal_max_distance = Mathf.Max(stats1.portal_max_distance, moveDist);
				
				GameManager.Instance.m_GameStats[controller.m_PlayerInfo.m_sUserName].hit_by_portal ++ ;
				
				string msg = string.Empty;
				
				// The message is phrased for the local viewer: the victim if it is the local
				// player, otherwise the shooter if the shooter is the local player, otherwise a
				// neutral third-person line.
				if(incoming.tag == "Player") 
					msg = string.Format("{0} sent you {1:0.0}m back using a portal",parent.PlayerName, moveDist);
				else if(null != parent.m_PlayerFiredThisPower && parent.m_PlayerFiredThisPower.tag == "Player")
					msg = string.Format("You sent {0} {1:0.0}m back using a portal",controller.m_PlayerInfo.m_sPlayerName, moveDist);
				else {
					msg = string.Format("{0} sent {1} {2:0.0}m back using a portal",parent.PlayerName, controller.m_PlayerInfo.m_sPlayerName, moveDist);
				}
				
				controller.m_sPlayerState = "Portalized";
				Messenger.Broadcast("UpdateConsoleWindow", msg);
				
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
				
				parent.m_bHit = true;

				if(Settings.IsSoundFxOn) {
					controller._AudioSourceControl.PlayOneShot(parent.m_Soundfx);
				}
				// Set after m_bHit so later trigger entries skip this block while the portal
				// shrinks.
				parent.m_bTeleportComplete = true;
			}
		}
	}
}
