// Stand-in for the NGUI UI library (UITexture): keeps the texture and its uv rectangle; no rendering.
using UnityEngine;

public class UITexture : UIWidget
{
	public Rect uvRect = new Rect(0f, 0f, 1f, 1f);

	Texture mTexture;
	public Texture mainTexture { get { return mTexture; } set { mTexture = value; } }

	Material mMaterial;
	public Material material { get { return mMaterial; } set { mMaterial = value; } }
}
