/*
 * Once m_bTriggerAnimation is set, each frame lowers the sprite alpha by 0.1 and slerps the object
 * toward a screen point converted to world space at its own depth. The object is destroyed within
 * 100 units of that point.
 */
using UnityEngine;

public class StarAnimation : MonoBehaviour {

	public Vector3	m_vTargetScreenPosition;

	public bool		m_bTriggerAnimation;

	public float	m_fEffectSpeed;

	public tk2dSprite m_Sprite;

	private float	m_fSpriteAlpha;
	void Start ()
	{
		m_Sprite = GetComponent<tk2dSprite> ();
		m_fSpriteAlpha = m_Sprite.color.a;
	}

	void Update ()
	{
		if (m_bTriggerAnimation) {
			Animate ();
		}
	}

	void Animate ()
	{
		Vector3 worldPoint = Camera.mainCamera.ScreenToWorldPoint (m_vTargetScreenPosition);
		worldPoint = new Vector3 (worldPoint.x, worldPoint.y, transform.position.z);
		// Alpha falls per frame rather than per second, so from 1 the sprite is invisible after
		// ten frames while it keeps moving.
		m_fSpriteAlpha -= 0.1f;
		m_Sprite.color = new Color (m_Sprite.color.r,
		                           m_Sprite.color.g,
		                           m_Sprite.color.b,
		                           m_fSpriteAlpha);
		transform.position = Vector3.Slerp (transform.position, worldPoint, m_fEffectSpeed * Time.deltaTime);
		if (Vector3.Distance (transform.position, worldPoint) < 100) {
			Destroy (gameObject);
		}
	}
}
