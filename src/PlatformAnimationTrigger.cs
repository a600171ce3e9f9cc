/*
 * Works as a trigger zone. When a "Player" or "Ghost" collider enters it, it tells each listed
 * platform to run StartPosition and StartRotation. In the editor it sets up its own collider and
 * rigidbody, and it empties the platform list when asked.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class PlatformAnimationTrigger : MonoBehaviour {
	
	public bool m_bClearList;
	
	public List<GameObject> m_ListOfPlatform	= new List<GameObject>();
	
	void Start () {
	
	}
	
	void Update ()
    {	
		if(!Application.isPlaying)
		{
			if(GetComponent<BoxCollider>() == null)
			{
				gameObject.AddComponent<BoxCollider>().size	= new Vector3(200,1000,1000);
				GetComponent<BoxCollider>().isTrigger		= true;	
			}

			// A trigger event needs a rigidbody on one of the two colliders, so a kinematic one
			// without gravity is added that stays in place.
			if(GetComponent<Rigidbody>() == null)
			{
				gameObject.AddComponent<Rigidbody>();
				rigidbody.isKinematic	= true;
				rigidbody.useGravity	= false;
			}
			
			if(m_bClearList)
			{
				m_ListOfPlatform.Clear();
			
				m_bClearList	= false;
			}
		}
	}
	
	void OnTriggerEnter(Collider collider)
	{
	 	if(collider.tag == "Player" || collider.tag == "Ghost")
        {
			if(m_ListOfPlatform.Count > 0)
            {
				for(int i = 0; i < m_ListOfPlatform.Count; i++)
                {
					// List entries that are empty or destroyed read as null and are skipped.
					if(m_ListOfPlatform[i] != null)
                    {
						m_ListOfPlatform[i].SendMessage("StartPosition");
					
						m_ListOfPlatform[i].SendMessage("StartRotation");
					}
				}
			}
		}
	}
}
