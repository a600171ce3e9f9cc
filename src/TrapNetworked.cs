/*
 * Multiplayer trap logic for TrapBase. Start keeps the game object and stops the parent's audio
 * when sound effects are off. OnTriggerEnter passes each hit to TrapBase.HandleCollisionWith by
 * view ID. Update does nothing.
 */
using UnityEngine;

public class TrapNetworked : iBullet {
	
	private TrapBase parent;
	private GameObject m_MyGameObject;
	
	public TrapNetworked(TrapBase p) {
		parent = p;
	}
	
	public void Start(GameObject go) {
		m_MyGameObject = go;
		if(!Settings.IsSoundFxOn) {
			AudioSource asource = parent.transform.parent.GetComponent<AudioSource>();
			asource.Stop();
		}
	}
	
	public void OnTriggerEnter (Collider incoming) {
		
		// local computer detected collision, Send PowerHit now !!
		if(incoming.tag == "Player" || incoming.tag == "AIPlayer") {
			int viewID = incoming.GetComponent<PhotonView>().viewID;
			// Other clients record this ID through PlayerCollided, which is what lets a ghost with
			// that ID be punched there.
			parent.photonView.RPC("PlayerCollided", PhotonTargets.Others, viewID);
			parent.HandleCollisionWith(viewID);
		}
		else if(incoming.tag == "Ghost") {
			int viewID = incoming.GetComponent<PhotonView>().viewID;
			parent.HandleCollisionWith(viewID);
		}
	}	
	
	public void Update() {
		
	}
}
