using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// An item of the store: a coin pack sold for jade, or an app store product sold for money.
/// </summary>
public class StoreItem
{
	public string Id;
	public string ProductId;
	public string Name;
	public string Image;
	public int Quantity;
	/// <summary>
	/// The catalogue price (jade for coin packs, dollars for products).
	/// </summary>
	public float _DefaultPrice;
	/// <summary>
	/// The price shown; the billing service may replace it with the store's.
	/// </summary>
	public float CurrentPrice;
	public string CurrentPriceStr;
	public string CurrencySymbol = string.Empty;
	public string CurrencyCode;
}

/// <summary>
/// The store's items, built from the game elements that are sold: coin packs ("coin", for jade),
/// jade packs ("jade"), features and offers for money.
/// </summary>
public static class Store
{
	public const string PackOf3Cards = "IGD-001";
	public const string PackOf6Cards = "IGD-002";
	public const string PackOf9Cards = "IGD-003";
	public const string PileOfCoins = "IGC-001";
	const string REMOVE_ADS = "GFA-001";

	/// <summary>
	/// A remove-ads purchase the app store reported as already made (set by the billing service on
	/// restore), sent to the server instead of buying again.
	/// </summary>
	public class RestoredPurchase
	{
		public string productId;
		public string originalJson;
	}

	public static RestoredPurchase RemoveAdRestoreItem;

	static List<StoreItem> s_Items;

	static List<StoreItem> Items
	{
		get
		{
			if(s_Items == null)
			{
				s_Items = new List<StoreItem>();
				foreach(string type in new string[] { "coin", "jade", "feature", "offer" })
				{
					foreach(GameElement element in GameElementManager.GetGameElementsByType(type))
					{
						GameElementCurrency price = element.Currency.Count > 0 ? element.Currency[0] : null;
						if(price == null || (type != "coin" && string.IsNullOrEmpty(element.ProductId)))
						{
							continue;
						}
						bool usd = price.Type == "usd";
						s_Items.Add(new StoreItem
						{
							Id = element.Id, ProductId = element.ProductId, Name = element.Name, Image = element.Image,
							Quantity = element.Value, _DefaultPrice = price.Value, CurrentPrice = price.Value,
							CurrencyCode = price.Type, CurrencySymbol = usd ? "$" : string.Empty,
							CurrentPriceStr = (usd ? "$" : string.Empty) + price.Value.ToString(usd ? "0.00" : "0", CultureInfo.InvariantCulture)
						});
					}
				}
			}
			return s_Items;
		}
	}

	/// <summary>
	/// Coin packs, smallest first.
	/// </summary>
	public static List<StoreItem> LocalItems
	{
		get { return ItemsOfType("coin"); }
	}

	/// <summary>
	/// Jade packs sold for money, smallest first.
	/// </summary>
	public static List<StoreItem> ConsumableInAppItems
	{
		get { return ItemsOfType("jade"); }
	}

	static List<StoreItem> ItemsOfType(string type)
	{
		List<StoreItem> items = Items.FindAll(i => GameElementManager.GetGameElementById(i.Id).Type == type);
		items.Sort((a, b) => a.Quantity.CompareTo(b.Quantity));
		return items;
	}

	public static StoreItem GetStoreItemById(string id)
	{
		return Items.Find(i => i.Id == id);
	}

	public static StoreItem GetStoreItemByIdentifier(string productId)
	{
		return Items.Find(i => i.ProductId == productId);
	}

	public static StoreItem GetRemoveAdsItem()
	{
		return GetStoreItemById(REMOVE_ADS);
	}
}
