/*
 * Trigger zone that calls ApplySpeedBoost on the PlayerController of each Player, Ghost or
 * AIPlayer that enters it, every time.
 */
using UnityEngine;

public class SpeedBoost : MonoBehaviour {

	void Awake ()
	{
	}

	void Start ()
	{
	}

	void OnTriggerEnter (Collider collision) 
	{
		GameObject collidedObject = collision.gameObject;
		if(collision.tag == "Player" || collision.tag == "Ghost" || collision.tag == "AIPlayer") 
		{
			PlayerController playerController = collidedObject.GetComponent<PlayerController>();
			playerController.ApplySpeedBoost();
		}
	}
}
