// Stand-in for the NGUI UI library (UISprite, UIAtlas): keeps the sprite name, fill and flip; no rendering.
using UnityEngine;

public class UISprite : UIWidget
{
	public enum Type { Simple, Sliced, Tiled, Filled }
	public enum Flip { Nothing, Horizontally }

	public string spriteName = "";
	public float fillAmount = 1f;
	public Flip flip = Flip.Nothing;

	Type mType = Type.Simple;
	public virtual Type type { get { return mType; } set { mType = value; } }

	UIAtlas mAtlas;
	public UIAtlas atlas { get { return mAtlas; } set { mAtlas = value; } }
}

public class UIAtlas : MonoBehaviour
{
}
