/*
 * Registers this object's transform with AIManager's trap junction list on Start.
 */
using UnityEngine;


public class TrapJunction : MonoBehaviour {
    void Start ()
	{
		AIManager.instance.m_TrapJunction.Add(transform);
	}
}
