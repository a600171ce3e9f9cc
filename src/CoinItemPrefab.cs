/*
 * Inspector references for a coin pack entry's icon, labels and particle effect.
 */
using UnityEngine;

public class CoinItemPrefab : MonoBehaviour {
	
	public UISprite Icon;
	public UILabel Name;
	public UILabel Amount;
	public UILabel Price;
	public GameObject ParticleEffect;
}
