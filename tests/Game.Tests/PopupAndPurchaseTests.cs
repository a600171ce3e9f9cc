// The NGUI popups and in-app purchases through the game's own scripts.
using UnityEngine;
using UnityEngine.Headless;
using Xunit;

public class PopupAndPurchaseTests : GameTest
{
	[Fact]
	public void AlertPopupShowsItsTextsAndAnswersTheTappedButton()
	{
		AlertPopupScript popup = new GameObject("Alert").AddComponent<AlertPopupScript>();
		Engine.Frame();
		bool? answer = null;
		popup.Show("NO COINS", null, "You need more coins.", "BUY", "LATER", (bool positive) => answer = positive);
		Assert.Equal("NO COINS", popup.m_HeaderText.text);
		Assert.Equal("You need more coins.", popup.m_BodyText.text);

		Run("tap Alert/m_NegativeButton");
		Assert.False(answer);
		Assert.False(popup.gameObject.activeSelf);
	}

	[Fact]
	public void PurchaseComesBackUnpaidUnlessTheStoreIsPaid()
	{
		PurchaseManager manager = new GameObject("Purchases").AddComponent<PurchaseManager>();
		manager.RequestProductData();
		Assert.True(manager.ProductFetchedCount > 0);
		string productId = Store.GetRemoveAdsItem().ProductId;

		PurchaseStatus status = PurchaseStatus.Success;
		string receipt = "none";
		PurchaseManager.Instance.PurchaseProduct(productId, (s, r) => { status = s; receipt = r; });
		Assert.Equal(PurchaseStatus.Cancelled, status);
		Assert.Null(receipt);

		BillingStore.SetPaidForTests(true);
		try
		{
			PurchaseManager.Instance.PurchaseProduct(productId, Store.GetRemoveAdsItem().Id, (s, r) => { status = s; receipt = r; });
			Assert.Equal(PurchaseStatus.Success, status);
			Assert.Contains(productId, receipt);
			// The store now holds the purchase, so a product fetch offers it for restore.
			manager.RequestProductData();
			Assert.Equal(productId, Store.RemoveAdRestoreItem.productId);
		}
		finally
		{
			BillingStore.SetPaidForTests(false);
			Store.RemoveAdRestoreItem = null;
		}
	}
}
