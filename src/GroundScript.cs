using UnityEngine;

[ExecuteInEditMode]
public class GroundScript : MonoBehaviour 
{	
	// Update is called once per frame
	void Update () 
	{
		if(!Application.isPlaying)
		{
		}
	}
	
    /// <summary>
    /// Both toggles assume a collider is attached; otherwise collider is null.
    /// </summary>
    void EnableCollider()
    {
       collider.enabled = true;
    }
   
    void DisableCollider()
    {
      collider.enabled = false;
    }
}
