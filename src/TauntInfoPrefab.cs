using UnityEngine;

/// <summary>
/// Inspector-wired references for one taunt list row and the taunt it shows.
/// </summary>
public class TauntInfoPrefab : MonoBehaviour 
{
	public TauntInfo 	Taunt;
	public UILabel 	TauntLabel;
	public GameObject Checked;
}
