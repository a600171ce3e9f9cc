// Stand-in for the app store's in-app billing plugin. It knows every product it is asked for and
// answers every purchase unpaid (cancelled by the player) and lists no owned purchases; only a
// test's own call of SetPaidForTests makes it answer paid, with a receipt.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class BillingStore
{
	static bool s_Paid;
	static readonly List<string> s_Owned = new List<string>();

	public static void SetPaidForTests(bool paid)
	{
		s_Paid = paid;
		s_Owned.Clear();
	}

	/// <summary>Calls back with the products of those ids the store sells.</summary>
	public static void QueryProducts(string[] productIds, Action<string[]> callback)
	{
		Debug.Log("[Billing] QueryProducts " + string.Join(",", productIds));
		callback(productIds);
	}

	/// <summary>Calls back with the products bought before: (productId, receipt) pairs.</summary>
	public static void QueryPurchases(Action<List<KeyValuePair<string, string>>> callback)
	{
		List<KeyValuePair<string, string>> owned = new List<KeyValuePair<string, string>>();
		foreach (string id in s_Owned)
			owned.Add(new KeyValuePair<string, string>(id, Receipt(id)));
		callback(owned);
	}

	/// <summary>Calls back (cancelled, receipt): unpaid, the player cancelled.</summary>
	public static void Purchase(string productId, Action<bool, string> callback)
	{
		Debug.Log("[Billing] Purchase " + productId + (s_Paid ? " paid" : " cancelled"));
		if (!s_Paid)
		{
			callback(true, null);
			return;
		}
		s_Owned.Add(productId);
		callback(false, Receipt(productId));
	}

	static string Receipt(string productId)
	{
		return "{\"productId\":\"" + productId + "\",\"orderId\":\"test-" + productId + "\"}";
	}
}
