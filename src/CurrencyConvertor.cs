using System.Collections.Generic;

/// <summary>
/// Finds the packs that cover a shortfall: coin packs bought with jade, jade packs bought with
/// money. Each answer is the smallest pack that covers the amount, or the largest when none does.
/// </summary>
public static class CurrencyConvertor
{
	static StoreItem Covering(List<StoreItem> packs, int amount)
	{
		foreach(StoreItem pack in packs)
		{
			if(pack.Quantity >= amount)
			{
				return pack;
			}
		}
		return packs.Count > 0 ? packs[packs.Count - 1] : null;
	}

	/// <summary>
	/// Id of the coin pack to trade jade for, to make up a coin shortfall; null when there is none.
	/// </summary>
	public static string GetCoinConversionUsingJade(int coinAmount)
	{
		if(coinAmount <= 0)
		{
			return null;
		}
		StoreItem pack = Covering(Store.LocalItems, coinAmount);
		return pack != null ? pack.Id : null;
	}

	/// <summary>
	/// The jade pack to buy when the player's jade does not pay for the coin pack that makes up the
	/// shortfall; null when no purchase is needed.
	/// </summary>
	public static StoreItem GetCoinConversionUsingInAppItem(int coinAmount)
	{
		if(coinAmount <= 0)
		{
			return null;
		}
		StoreItem pack = Covering(Store.LocalItems, coinAmount);
		return GetJadeConversionUsingInAppItem((int)pack._DefaultPrice - PlayerProfile.Jades);
	}

	/// <summary>
	/// The jade pack that makes up a jade shortfall; null when there is none.
	/// </summary>
	public static StoreItem GetJadeConversionUsingInAppItem(int jadeAmount)
	{
		return jadeAmount > 0 ? Covering(Store.ConsumableInAppItems, jadeAmount) : null;
	}

	/// <summary>
	/// The jade pack that pays, from nothing, for this many coins.
	/// </summary>
	public static StoreItem GetCoinValueForInApp(int coinAmount)
	{
		StoreItem pack = Covering(Store.LocalItems, coinAmount);
		return Covering(Store.ConsumableInAppItems, (int)pack._DefaultPrice);
	}
}
