using System;
using System.Collections.Generic;
using SimpleJson;

/// <summary>
/// A special offer: id, ge (game element bought), pid (store product for money offers), tt, ds
/// (title, description), th, img (thumbnail and picture URLs), cost, cur (usd, coin or jade),
/// ch, cl (character and colour shown), an (animate the character) and et (end, Unix seconds).
/// </summary>
public class Offer
{
	public string Id;
	public string GameElementId;
	public string ProductId;
	public string Title;
	public string Description;
	public string ThumbnailImage;
	public string ImageURL;
	public float Cost;
	public string Currency;
	public Character OfferCharacter;
	public CharacterColor OfferCharacterColor;
	public bool IsAnimateCharacter;
	public DateTime EndTime;

	public Offer(IDictionary<string, object> data, long serverTimeStamp)
	{
		Id = BaseModel.GetString(data, "id");
		GameElementId = BaseModel.GetString(data, "ge");
		ProductId = BaseModel.GetString(data, "pid");
		Title = BaseModel.GetString(data, "tt");
		Description = BaseModel.GetString(data, "ds");
		ThumbnailImage = BaseModel.GetString(data, "th");
		ImageURL = BaseModel.GetString(data, "img");
		Cost = BaseModel.GetFloat(data, "cost");
		Currency = BaseModel.GetString(data, "cur");
		IsAnimateCharacter = BaseModel.GetBool(data, "an");
		OfferCharacter = CharacterManager.GetCharacterById(BaseModel.GetString(data, "ch"));
		if(OfferCharacter != null)
		{
			OfferCharacterColor = OfferCharacter.GetCharacterColourById(BaseModel.GetString(data, "cl"));
		}
		EndTime = DateTime.Now.AddSeconds(BaseModel.GetLong(data, "et") - serverTimeStamp);
	}

	public bool IsInAppPurchase
	{
		get { return Currency == "usd"; }
	}

	public override string ToString()
	{
		return string.Format("[Offer {0} {1} {2}{3}]", Id, GameElementId, Cost, Currency);
	}

	public static List<Offer> GetOffersFromArray(JsonArray offers, long serverTimeStamp)
	{
		List<Offer> list = new List<Offer>();
		foreach(object offer in offers)
		{
			list.Add(new Offer(offer as IDictionary<string, object>, serverTimeStamp));
		}
		return list;
	}
}
