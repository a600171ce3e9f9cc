/*
 * Scrolls the material's main texture offset at scrollSpeed per second: along x, or along negative
 * y when upwords is set. TurnOff sets the offset to 0.5 with a slow speed and disables the
 * collider, after which Update eases x back to 0. TurnOn restores a speed of 0.3 and enables the
 * collider.
 */
using UnityEngine;

public class TextureOffsetting : MonoBehaviour
{

	public float		scrollSpeed;
	public float		offset;
	public bool			upwords;
	private Material	_material;

	public bool on = true;

	// Use this for initialization
	void            Awake()
	{
		// renderer.material gives this renderer its own material instance, so scrolling leaves
		// other objects alone.
		_material = renderer.material;
		if (on) {
		} else {
			TurnOff ();
		}
	}

	
	// Update is called once per frame
	void Update()
	{
		float	move = scrollSpeed * Time.deltaTime;
		if (on) {
			offset = offset + move;			
			if (!upwords) {
				_material.mainTextureOffset = new Vector2 (offset, 0);
			} else {
				_material.mainTextureOffset = new Vector2 (0, -offset);
			}

		} else if (!on && offset > 0) {
			// At 0.002 per second, going from 0.5 to 0 takes 250 seconds, and Mathf.Max stops it
			// at zero.
			offset = Mathf.Max (0, offset - move);
			_material.mainTextureOffset = new Vector2 (offset, 0);
		}

	}
	public void	TurnOn()
	{
		on = true;
		offset = 0;
		scrollSpeed = 0.3f;
		_material.mainTextureOffset = new Vector2(0, 0.5f);
		collider.enabled = true;
	}
	
	public void	TurnOff()
	{
		on = false;
		offset = 0.5f;
		scrollSpeed = 0.002f;
		_material.mainTextureOffset = new Vector2(0.5f, 0.5f);
		collider.enabled = false;
	}
}
