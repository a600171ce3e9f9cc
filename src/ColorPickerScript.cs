/*
 * Inspector fields for one color swatch. The carousel sets ColorCode, the icon sprite and the
 * tick.
 */
using UnityEngine;

public class ColorPickerScript : MonoBehaviour {

	public UISprite ColorImage;
    public UISprite ColorImageIcon;
    public string ColorCode;
	public UISprite TickImage;
}
