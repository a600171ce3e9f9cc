// Stand-in for 2D Toolkit's sprites (tk2dBaseSprite, tk2dSprite, tk2dSpriteDefinition): keeps colour, scale and sprite id; no rendering.
using UnityEngine;

public class tk2dBaseSprite : MonoBehaviour
{
	public enum Anchor { MiddleCenter }

	Color m_Color = Color.white;
	Vector3 m_Scale = Vector3.one;
	tk2dSpriteDefinition m_Definition = new tk2dSpriteDefinition();

	public Color color { get { return m_Color; } set { m_Color = value; } }
	public Vector3 scale { get { return m_Scale; } set { m_Scale = value; } }
	public int spriteId { get; set; }

	/// <summary>The definition of the shown sprite; blank (zero size) until one is made from a texture.</summary>
	public tk2dSpriteDefinition CurrentSprite { get { return m_Definition; } internal set { m_Definition = value; } }

	/// <summary>No sprite collection art is loaded, so every name maps to the first sprite, as tk2d does for an unknown name.</summary>
	public int GetSpriteIdByName(string name)
	{
		return 0;
	}
}

public class tk2dSprite : tk2dBaseSprite
{
}

public class tk2dSpriteDefinition
{
	public Bounds untrimmedBounds;

	public Bounds GetUntrimmedBounds()
	{
		return untrimmedBounds;
	}
}
