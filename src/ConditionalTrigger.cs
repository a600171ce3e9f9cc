/*
 * Outside play mode, keeps an attached box collider's center at half its height, so the box rests
 * on the object's origin.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ConditionalTrigger : MonoBehaviour 
{
	public ConditionalTriggerType m_TriggerType;
	public float m_ForceFeedback;
	public bool m_bDone;
		
	void Start () 
	{
		
	}
	
	void Update () 
	{
		if (!Application.isPlaying && GetComponent<BoxCollider>() != null)
		{
			// Example: a size.y of 4 gives a center of (0, 2, 0).
			GetComponent<BoxCollider>().center = new Vector3(0, GetComponent<BoxCollider>().size.y * 0.5f, 0);
		}
	}
	
	void OnTriggerEnter(Collider collider)
	{
		if(collider.tag == "Player")
		{
		}
	}
	
	void OnTriggerStay(Collider collider)
	{
		if(collider.tag == "Player")
		{
			
		}
	}
}
