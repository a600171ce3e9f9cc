using UnityEngine;

/// <summary>
/// Inspector-wired references for one taunt pack row and its pack data.
/// </summary>
public class TauntPackItemPrefab : MonoBehaviour 
{
	public UISprite Button;
	public UILabel Name;
	public TauntPackInfo TauntPack;
}
