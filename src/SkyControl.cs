/*
 * Scrolls its object along local x at m_fSpeed units per second, snapping it back to m_StartXPos
 * whenever x reaches m_EndXPos.
 */
using UnityEngine;

public class SkyControl : MonoBehaviour {
	public float m_EndXPos;
	public float m_StartXPos;
	public float m_fSpeed;
	
	Transform m_CachedTransform;
	
	void Start () {
		m_CachedTransform = transform;
	}
	
	void Update () {
		Vector3 newPosition = m_CachedTransform.localPosition;
		newPosition.x += m_fSpeed * Time.deltaTime;
		if (newPosition.x >= m_EndXPos) {
			newPosition.x = m_StartXPos;
			m_CachedTransform.localPosition = newPosition;
		}
		else
			m_CachedTransform.localPosition = newPosition;
	}
}
