/*
 * Spins the object about direction at m_fMoveSpeed per second, but only while Unity reports its
 * renderer visible.
 */
using UnityEngine;


public class RotateScript : MonoBehaviour {
	
	public float m_fMoveSpeed;
	
	Transform	m_CachedTransform;
	public	Vector3 direction;
	
	bool	m_IsVisible;
	
	void Awake() { m_CachedTransform = transform; }
	
	void OnBecameVisible() {
		this.m_IsVisible = true;
	}
	
	void OnBecameInvisible() {
		this.m_IsVisible = false;
	}
	
	// Use this for initialization
	void Start () {
		// A zero axis defaults to the local forward axis.
		if( this.direction == Vector3.zero)
		{
			this.direction = Vector3.forward;
		}
	}
	
	
	void LateUpdate() {
		// The visibility flag comes from OnBecameVisible and OnBecameInvisible, which Unity sends
		// only to objects with a renderer.
		if( this.m_IsVisible == true ) {
			m_CachedTransform.RotateAroundLocal( this.direction, this.m_fMoveSpeed * Time.deltaTime); 
		}
	}
}
