/*
 * Holds a store entry's labels, icons, item data and particle effect object.
 */
using UnityEngine;

public class StoreItemPrefab : MonoBehaviour {
	
	public UILabel Amount;
	public UISprite AmountIcon;
	public UILabel Name;
	public UISprite Icon;
	public UILabel Price;
	public StoreItem Item;
	public GameObject ParticleEffect;
	
}
