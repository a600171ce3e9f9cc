/*
 * Shows one fading copy of a parent tk2d sprite. Init copies the parent's color and frame, and
 * Activate resets alpha to 1 and refreshes the frame. Each Update pins the object to the last
 * SetPosition value and eases alpha toward 0. Start runs Init and then Deactivate, so the trail
 * begins hidden.
 */
using UnityEngine;

public class PlayerTrail : MonoBehaviour
{
	private tk2dSprite m_ThisSprite;
	public tk2dSpriteAnimator m_ParentSprite;
	private bool m_StartTrail = false;
	private Color m_InitialColor;
	private float m_fAlpha;
	private Vector3 m_vSetPosition;
	// Use this for initialization
	void Awake ()
	{
		m_ThisSprite = GetComponent<tk2dSprite> ();
	}

	void Start ()
	{
		Init ();
		Deactivate ();
	}

	public tk2dSprite ThisSprite {
		get {
			return m_ThisSprite;
		}
	}
	// Update is called once per frame
	void Update ()
	{
		transform.position = m_vSetPosition;
		// Lerping by 0.1 keeps 90% of the alpha each frame (1.0, 0.9, 0.81), so the fade speed
		// depends on frame rate.
		m_fAlpha = Mathf.Lerp (m_fAlpha, 0.0f, 0.1f);
		m_ThisSprite.color = new Color (m_InitialColor.r, m_InitialColor.g, m_InitialColor.b, m_fAlpha);
	}

	public void Init ()
	{
		m_StartTrail = true;
		m_ThisSprite = GetComponent<tk2dSprite> ();
		m_ThisSprite.color = m_ParentSprite.Sprite.color;
		m_InitialColor = m_ParentSprite.Sprite.color;
		m_ThisSprite.spriteId = m_ParentSprite.Sprite.spriteId;
		m_fAlpha = 1.0f;
	}

	public void Activate ()
	{
		m_fAlpha = 1.0f;
		m_ThisSprite.spriteId = m_ParentSprite.Sprite.spriteId;
	}
	public void Deactivate ()
	{
		this.enabled = false;
		this.gameObject.SetActive (false);
	}

	public void SetPosition (Vector3 pos)
	{
		m_vSetPosition = pos;
	}


}
