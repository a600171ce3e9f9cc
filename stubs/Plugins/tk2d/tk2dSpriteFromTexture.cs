// Stand-in for 2D Toolkit's tk2dSpriteFromTexture: makes the sprite's definition from a texture's size; no rendering.
using System;
using UnityEngine;

[RequireComponent(typeof(tk2dSprite))]
public class tk2dSpriteFromTexture : MonoBehaviour
{
	public tk2dSpriteCollectionSize spriteCollectionSize = new tk2dSpriteCollectionSize();

	public void Create(tk2dSpriteCollectionSize size, Texture texture, tk2dBaseSprite.Anchor anchor)
	{
		Vector3 extent = new Vector3(texture.width / size.pixelsPerMeter, texture.height / size.pixelsPerMeter, 0f);
		tk2dSpriteDefinition definition = new tk2dSpriteDefinition();
		// Anchor ignored here: bounds stay centred, unlike tk2d, which offsets them by anchor.
		definition.untrimmedBounds = new Bounds(Vector3.zero, extent);
		GetComponent<tk2dBaseSprite>().CurrentSprite = definition;
	}
}

[Serializable]
public class tk2dSpriteCollectionSize
{
	public float pixelsPerMeter = 1f;
}
