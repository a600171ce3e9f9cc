/*
 * In the editor only, ticking a checkbox copies the object's current local rotation into its
 * TweenRotation start or end, and the checkbox then clears itself.
 */
using UnityEngine;

[RequireComponent(typeof(TweenRotation))]
[ExecuteInEditMode]
public class JuneTweenRotation : MonoBehaviour {

	public bool m_bStartRotation;
	public bool m_bEndRotation;
	
	void Start () {
	
	}
	
	void Update () 
	{

		if(!Application.isPlaying)
		{
			if(GetComponent<TweenRotation>() != null)
			{				
				TweenRotation rot	= GetComponent<TweenRotation>();
				
				if(m_bStartRotation)
				{
					rot.from			= transform.localEulerAngles;
					m_bStartRotation	= false;
				}
				
				if(m_bEndRotation)
				{
					rot.to			= transform.localEulerAngles;
					m_bEndRotation		= false;
				}
			}
		}
	}
}
