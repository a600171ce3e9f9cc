using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// In-app purchases for money through the app store's billing. Receipts are verified on the
/// server by the callers (NinjumpAPI.Purchase).
/// </summary>
public class PurchaseManager : MonoBehaviour
{
	public static PurchaseManager Instance { get; private set; }

	/// <summary>
	/// How many products the store answered for; purchases wait until it is above zero.
	/// </summary>
	public int ProductFetchedCount { get; private set; }

	void Awake()
	{
		Instance = this;
	}

	void OnDestroy()
	{
		if (Instance == this)
			Instance = null;
	}

	public void RequestProductData()
	{
		List<string> productIds = new List<string>();
		foreach (StoreItem item in Store.ConsumableInAppItems)
			productIds.Add(item.ProductId);
		productIds.Add(Store.GetRemoveAdsItem().ProductId);
		BillingStore.QueryProducts(productIds.ToArray(), (string[] products) =>
		{
			ProductFetchedCount = products.Length;
			Util.Log("[PurchaseManager] Products fetched: " + ProductFetchedCount);
		});
		// A remove-ads purchase the store already holds is restored instead of bought again.
		BillingStore.QueryPurchases((List<KeyValuePair<string, string>> owned) =>
		{
			foreach (KeyValuePair<string, string> purchase in owned)
			{
				if (purchase.Key == Store.GetRemoveAdsItem().ProductId)
					Store.RemoveAdRestoreItem = new Store.RestoredPurchase { productId = purchase.Key, originalJson = purchase.Value };
			}
		});
	}

	public void PurchaseProduct(string productId, Action<PurchaseStatus, string> callback)
	{
		PurchaseProduct(productId, null, callback);
	}

	public void PurchaseProduct(string productId, string itemId, Action<PurchaseStatus, string> callback)
	{
		Util.Log("[PurchaseManager] PurchaseProduct " + productId + " " + itemId);
		BillingStore.Purchase(productId, (bool cancelled, string receipt) =>
		{
			PurchaseStatus status = cancelled ? PurchaseStatus.Cancelled : (string.IsNullOrEmpty(receipt) ? PurchaseStatus.Failure : PurchaseStatus.Success);
			if (callback != null)
				callback(status, receipt);
		});
	}
}
