/*
 * Drives a portal projectile in multiplayer games as the iBullet logic of a PortalBase. Update
 * moves the parent's transform along its direction until m_bHit is set, then shrinks it away.
 * OnTriggerEnter skips players listed as invisible, then reports the hit to other clients by RPC
 * and resolves it locally.
 */
using UnityEngine;

public class PortalNetworked : iBullet {
	
	public PortalBase parent;
	private GameObject m_MyGameObject;
	
	public PortalNetworked(PortalBase p) {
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
		
		if(parent.m_bHit) {
			// Lerping 40% toward zero each frame shrinks the scale geometrically: from 1 it goes
			// 0.6, 0.36, 0.216, 0.13, 0.078, so y drops below 0.1 on the fifth frame.
			parent.m_ThisTransform.localScale = Vector3.Lerp(parent.m_ThisTransform.localScale, Vector3.zero, 0.4f);
			if(parent.m_ThisTransform.localScale.y < 0.1f) {
				parent.DestroyGameObject(m_MyGameObject, 0f);
			}
		}
	}
	
	public void OnTriggerEnter (Collider incoming) {
		if((incoming.tag == "Player" || incoming.tag == "AIPlayer") && !parent.m_bTeleportComplete) {
			
			int viewID = incoming.GetComponent<PhotonView>().viewID;
			
			// Make sure invisible players do not get hit
			bool show = true;
			// Only the first three slots are checked, and a zero slot counts as empty so it never
			// matches.
			if (parent.m_InvisiblePlayersIds != null && parent.m_InvisiblePlayersIds.Length >= 3) {
				for (int i = 0; i < 3; i ++) {
					int idInvisiblePlayer = parent.m_InvisiblePlayersIds[i];
					if (idInvisiblePlayer != 0 && idInvisiblePlayer == viewID)	{
						show = false;
						break;
					}
				}
			}
			
			if (!show) return;

			// Other clients get the same view ID by RPC while this client calls the parent
			// directly, so the hit is handled both here and remotely.
			m_MyGameObject.GetComponent<PhotonView>().RPC("HandleCollisionWith", PhotonTargets.Others, viewID);
			parent.HandleCollisionWith(viewID);
		}
        else if(incoming.tag == "Ghost")
        {
            incoming.gameObject.SendMessage("MakePlayerBlink");
        }
	}
}
