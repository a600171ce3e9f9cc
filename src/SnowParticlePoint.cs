/*
 * Claims a pooled snow particle while this point is inside the camera viewport, moves it here and
 * marks it occupied, then releases it once the point leaves. With an empty pool it retries each
 * frame.
 */
using UnityEngine;

public class SnowParticlePoint : MonoBehaviour {

	private SnowParticleObject	m_Particle;
	public bool					m_IsInViewPort;

	void Start ()
	{
		m_Particle = null;
	}

	// Update is called once per frame
	void Update () {
		if (null != CameraControl.instance && null != SnowParticleManager.Instance) {
			m_IsInViewPort = CameraControl.instance.IsPointInViewPort (transform.position);
			if (m_IsInViewPort && m_Particle == null) {
				m_Particle = SnowParticleManager.Instance.GetUnusedSnowParticle ();
				if (m_Particle != null && null != m_Particle.m_Particle) {
					m_Particle.m_Particle.SetActive (true);
					m_Particle.m_Particle.transform.position = transform.position;
					m_Particle.m_IsOccupied = true;
				}
			} else if (!m_IsInViewPort && m_Particle != null) {
				// Releasing only clears the flag; the particle stays active where it is until
				// another point takes it.
				m_Particle.m_IsOccupied = false;	
				m_Particle = null;
			}
		}
	}
}
