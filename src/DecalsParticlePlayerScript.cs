/*
 * Plays the particle system of every listed object while this renderer is visible to any camera,
 * and stops them when it stops being visible.
 */
using UnityEngine;
using System.Collections.Generic;

public class DecalsParticlePlayerScript : MonoBehaviour
{
    public List<GameObject> m_Particles;
    // Use this for initialization
    void Start()
    {

    }

    void OnBecameVisible()
    {
        foreach (GameObject go in m_Particles)
        {
            go.particleSystem.Play();
        }
    }

    void OnBecameInvisible()
    {
        foreach (GameObject go in m_Particles)
        {
            go.particleSystem.Stop();
        }
    }
}
