/*
 * In the editor only, checkboxes in the inspector record the object's current local position,
 * rotation or scale into the start or end of its TweenPosition, TweenRotation or TweenScale. The
 * needed tween is added if missing. Each checkbox clears itself after one use, so it works as a
 * button. The switch toggles move the object between the recorded start and end so they can be
 * previewed.
 */
using UnityEngine;

[ExecuteInEditMode]
public class JuneTweenEdit : MonoBehaviour {

	public bool m_bTranslate;
	public bool m_bRotate;
	public bool m_bScale;

	public bool m_bStartPostion;
	public bool m_bEndPosition;
	public bool m_bStartRotation;
	public bool m_bEndRotation;
	public bool m_bStartScale;
	public bool m_bEndScale;

	public bool m_bSwitchToAndFro_Position;
	public bool m_bSwitchToAndFro_Rotation;
	public bool m_bSwitchToAndFro_Scale;

	[SerializeField]
	private float m_fEndScaleFactor;

	[SerializeField]
	private float m_fStartScaleFactor;

	/// <summary>
	/// One counter is shared by the position, rotation and scale toggles, so a press on one changes
	/// which end the next press on another goes to.
	/// </summary>
	private int m_iTurn;
	

	private TweenPosition m_Pos;

	private TweenRotation m_Rot;

	private TweenScale m_Sca;
	
	void Update () 
	{

		if(!Application.isPlaying)
		{
			if(m_bTranslate)
			{
				if(GetComponent<TweenPosition>() == null)
				{
					gameObject.AddComponent<TweenPosition>();
				}
				
				m_Pos	= GetComponent<TweenPosition>();
			
				if(m_bStartPostion)
				{
					GetComponent<TweenPosition>().from	= transform.localPosition;
					m_bStartPostion				= false;
				}
				
				if(m_bEndPosition)
				{
					GetComponent<TweenPosition>().to	= transform.localPosition;
					m_bEndPosition				= false;
					
					// After the end is captured, the object jumps back to the recorded start,
					// ready for the next edit.
					gameObject.transform.localPosition	= m_Pos.from;
				}

				if(m_bSwitchToAndFro_Position)
				{
					if(m_iTurn == 0)
					{
						transform.localPosition			= GetComponent<TweenPosition>().from;

						m_iTurn			= 1;
					}
					else
					{
						transform.localPosition			= GetComponent<TweenPosition>().to;

						m_iTurn			= 0;
					}

					m_bSwitchToAndFro_Position	= false;
				}
			}
			
			if(m_bRotate)
			{			
				if(GetComponent<TweenRotation>() == null)
				{
					gameObject.AddComponent<TweenRotation>();
				}
				
				m_Rot	= GetComponent<TweenRotation>();
					
				if(m_bStartRotation)
				{
					m_Rot.from			= transform.localEulerAngles;
					m_bStartRotation	= false;
				}
				
				if(m_bEndRotation)
				{
					m_Rot.to			= transform.localEulerAngles;
					m_bEndRotation		= false;

					gameObject.transform.localEulerAngles	= m_Rot.from;
				}

				

				if(m_bSwitchToAndFro_Rotation)
				{
					if(m_iTurn == 0)
					{
						transform.localEulerAngles			= GetComponent<TweenRotation>().from;
						
						m_iTurn			= 1;
					}
					else
					{
						transform.localEulerAngles			= GetComponent<TweenRotation>().to;
						
						m_iTurn			= 0;
					}
					
					m_bSwitchToAndFro_Rotation	= false;
				}
			}
			
			if(m_bScale)
			{		
				if(GetComponent<TweenScale>() == null)
				{
					gameObject.AddComponent<TweenScale>();
				}
				
				m_Sca	= GetComponent<TweenScale>();

				if(m_bStartScale)
				{
					// The start scale is the current scale times the factor: a scale of 2 with
					// factor 0.5 records and applies 1.
					m_Sca.from			= transform.localScale * m_fStartScaleFactor;

					gameObject.transform.localScale			= m_Sca.from;

					m_bStartScale	= false;
				}
				
				if(m_bEndScale)
				{
					m_Sca.to			= transform.localScale * m_fEndScaleFactor;
					m_bEndScale		= false;

					// As with position, capturing the end scale puts the object back at the start
					// scale.
					gameObject.transform.localScale			= m_Sca.from;
				}

				if(m_bSwitchToAndFro_Scale)
				{
					if(m_iTurn == 0)
					{
						transform.localScale			= GetComponent<TweenScale>().from;
						
						m_iTurn			= 1;
					}
					else
					{
						transform.localScale			= GetComponent<TweenScale>().to;
						
						m_iTurn			= 0;
					}
					
					m_bSwitchToAndFro_Scale	= false;
				}
			}
		}
	}
}
