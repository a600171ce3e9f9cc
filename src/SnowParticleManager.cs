/*
 * Pools snow particle objects set up in the Inspector and exposes the latest instance through
 * Instance. GetUnusedSnowParticle returns the first entry not marked occupied, or null if all are
 * taken.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class SnowParticleManager : MonoBehaviour {

	public static SnowParticleManager Instance;

	public List<SnowParticleObject>		m_Particles;

	void Awake ()
	{
		Instance = this;
	}

	void Start ()
	{
		
	}

	public SnowParticleObject GetUnusedSnowParticle ()
	{
		foreach (SnowParticleObject particle in m_Particles) {
			if (!particle.m_IsOccupied) {
				return particle;
			}
		}
		return null;
	}
}

[Serializable ()]
public class SnowParticleObject
{
	public string		name;
	public GameObject	m_Particle;
	public bool			m_IsOccupied;
}
