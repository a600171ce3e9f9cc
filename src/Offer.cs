using System.Collections.Generic;
using SimpleJson;

/// <summary>
/// A special offer: id, ge (game element bought), pid (store product for money offers), tt, ds
/// (title, description), th, img (thumbnail and picture URLs), cost, cur (usd, coin or jade),
/// ch, cl (character and colour shown) and an (animate the character).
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

	public Offer(IDictionary<string, object> data)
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
		return offers.ConvertAll(o => new Offer(o as IDictionary<string, object>));
	}
}
