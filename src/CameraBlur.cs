/*
 * Fades this sprite's alpha toward 1 while the time-slow effect is on and toward 0 while it is
 * off. The "TimeSlowEffect" message switches the effect and also copies the flag into GameManager.
 */
using UnityEngine;

public class CameraBlur : MonoBehaviour {
	
	private ProceduralMaterial m_ProMat;
	
	private UISprite m_ThisSprite;
	
	public string m_sSaturation;
	
	private float m_fLerpValue;
	
	private bool m_bTimeSlowEffect;
	public bool m_TimeSlowEffectTrue;
	
	void Start()
	{
		m_fLerpValue				= 0f;
		
		m_TimeSlowEffectTrue		= false;
		
		m_ThisSprite				= GetComponent<UISprite>();
		
		// The sprite starts fully transparent and keeps its colour.
		m_ThisSprite.color			= new Color(m_ThisSprite.color.r,m_ThisSprite.color.g,m_ThisSprite.color.b,0f);
		
		Messenger.AddListener<bool>("TimeSlowEffect", TimeSlowEffect);

		GameManager.Instance.m_TimeFreezeEffectActive	= false;
	}
	
	void Update()
	{
	 	if (m_TimeSlowEffectTrue)
		{
			Color tempColor		= m_ThisSprite.color;
			
			// Each frame closes 10% of the remaining gap, so from 0 the alpha reads 0.1, then
			// 0.19, then 0.271; the fade speed depends on frame rate.
			m_fLerpValue 		= Mathf.Lerp(m_fLerpValue,1f,0.1f);
			
			m_ThisSprite.color	= new Color(tempColor.r,tempColor.g,tempColor.b,m_fLerpValue);
		}
		else	
		{
			Color tempColor		= m_ThisSprite.color;
			
			m_fLerpValue 		= Mathf.Lerp(m_fLerpValue,0f,0.1f);
			
			m_ThisSprite.color	= new Color(tempColor.r,tempColor.g,tempColor.b,m_fLerpValue);
		}
	}
	
	void TimeSlowEffect(bool isTrue)
	{
		m_TimeSlowEffectTrue		= isTrue;
		
		GameManager.Instance.m_TimeFreezeEffectActive	= isTrue;
	}
}
