// Stand-in for the NGUI UI library (UILabel): keeps the text and its look; no rendering.
using UnityEngine;

public class UILabel : UIWidget
{
	public enum Effect { None, Outline }
	public enum Overflow { ShrinkContent, ResizeFreely }

	public string text = "";
	public Effect effectStyle = Effect.None;
	public Color effectColor = Color.black;
	public Vector2 effectDistance = Vector2.one;
	public Overflow overflowMethod = Overflow.ShrinkContent;
	public int fontSize = 16;

	Material mMaterial;
	public Material material { get { return mMaterial; } set { mMaterial = value; } }
}
