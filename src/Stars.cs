/*
 * Collectible that, on Player contact, plays its clip and starts the sibling StarAnimation, which
 * flies it away and destroys it.
 */
using UnityEngine;

public class Stars : PickUp {

	public AudioClip clip;

	void OnTriggerEnter (Collider collision) 
	{
		GameObject collidedObject = collision.gameObject;
		if(collidedObject.tag == "Player")
		{
			UpdateStat ();
			PickupAnimation ();
		}
	}

	protected override void UpdateStat ()
	{
	}

	protected override void PickupAnimation ()
	{
		CameraControl.instance.PlaySoundEffect (clip);
		GetComponent <StarAnimation> ().m_bTriggerAnimation = true;
	}
}
