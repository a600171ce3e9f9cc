/*
 * When a collider tagged Player or Ghost enters, asks the tutorial message handler, if one exists,
 * to show this trigger's tutorial type for that collider's PlayerController.
 */
using UnityEngine;

public class TutorialStepTrigger : MonoBehaviour {

	public InGameTutorialType	m_TutorialType;
	
	void Start()
	{
		
	}
	
	void OnTriggerEnter(Collider incoming)
	{
		if( incoming.tag == "Player" || incoming.tag == "Ghost" )
		{
			PlayerController playerController = incoming.GetComponent<PlayerController>();
			if(null != InGameTutorialMessageHandler.Instance)
				InGameTutorialMessageHandler.Instance.ShowTriggeredTutorial( m_TutorialType, playerController );
		}
		
	}
}
