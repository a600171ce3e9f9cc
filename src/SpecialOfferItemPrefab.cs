/*
 * Holds an offer entry's thumbnail, price label, price icon and offer data.
 */
using UnityEngine;

public class SpecialOfferItemPrefab : MonoBehaviour {
	
	public UITexture OfferThumbnail;
	public UILabel OfferPrice;
	public UISprite OfferPriceIcon;
	public Offer OfferItem;
	
}
