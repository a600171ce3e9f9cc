/*
 * Scales and repositions listed transforms once, by the ratio of screen size to a platform base
 * resolution. Start sets the base (1280x800 on Android, 1024x768 on iPhone, inspector values
 * elsewhere); the first Update with a non-empty scale or position list runs ChangeScale then
 * ArrangePosition and sets a flag so it never repeats.
 */
using UnityEngine;
using System.Collections.Generic;

using UnityEngine;

public class ResolutionIndependence : MonoBehaviour {

	public float		m_fBaseWidth;
	public float		m_fBaseHeight;
	public List<Transform>	m_ScalableWidgetList;
	public List<Transform>	m_BgTextureList;
	public List<Transform>	m_PositionWidgetList;

	bool	m_bUpdatedPositions;
	
	void Start() {		
		if (Application.platform == RuntimePlatform.Android) {
			m_fBaseWidth = 1280;
			m_fBaseHeight = 800;
		}
		else if (Application.platform == RuntimePlatform.IPhonePlayer) {	
			m_fBaseWidth = 1024;
			m_fBaseHeight = 768;
		}
	}
	
	void Update () {
		if (!m_bUpdatedPositions) {
			// Waits until at least one list has entries, then applies once.
			if (m_PositionWidgetList.Count > 0 || m_ScalableWidgetList.Count > 0) {
				ChangeScale ();
				ArrangePosition ();
				m_bUpdatedPositions = true;
			}
		}
	}
	
	void ChangeScale() {
		//	Process all the scalable widgets
		foreach( Transform widget in m_ScalableWidgetList ) { 
			Vector3	vScale = widget.localScale;
			Vector3	vNewScale = Vector3.zero;
			// E.g. a 1920-wide screen on the Android base multiplies x scale by 1920 / 1280 = 1.5;
			// z keeps its value.
			vNewScale = new Vector3( vScale.x * Screen.width / m_fBaseWidth, 
			                        vScale.y * Screen.height / m_fBaseHeight,
			                        vScale.z );
			widget.localScale = vNewScale;
		}		
	}

	void ArrangePosition() {
		foreach ( Transform widget in m_PositionWidgetList ) {
			// Scales world position, not local position.
			Vector3	vPos = widget.position;
			Vector3	vNewPos = Vector3.zero;
			vNewPos = new Vector3( vPos.x * Screen.width / m_fBaseWidth,
			                      vPos.y * Screen.height / m_fBaseHeight,
			                      vPos.z );			
			widget.position = vNewPos;
		}
	}
}
