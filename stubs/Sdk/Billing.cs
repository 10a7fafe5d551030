// Stand-in for the Android native plug-in's in-app billing (AndroidInAppPurchaseManager, BillingResult, the Google
// purchase/product templates, the inventory and AndroidNativeSettings). The store sets up, but it answers UNPAID:
// every purchase fails on a later frame. Only a test may set PayForTests to make purchases go through.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum GooglePurchaseState { PURCHASED, CANCELED, REFUNDED }

public class GooglePurchaseTemplate
{
	public string SKU = string.Empty;
	public GooglePurchaseState state = GooglePurchaseState.CANCELED;
	public long time;
	public string token = string.Empty;
	public string signature = string.Empty;
	public string packageName = string.Empty;
	public string orderId = string.Empty;
	public string developerPayload = string.Empty;
	public string originalJson = string.Empty;
}

public class GoogleProductTemplate
{
	public string SKU = string.Empty;
	public string Title = string.Empty;
	public string Description = string.Empty;
	public string Price = string.Empty;
	public long PriceAmountMicros;
	public string PriceCurrencyCode = string.Empty;
	public override string ToString() => SKU;
}

public class AndroidInventory
{
	public List<GooglePurchaseTemplate> Purchases { get; } = new List<GooglePurchaseTemplate>();
	public List<GoogleProductTemplate> Products { get; } = new List<GoogleProductTemplate>();
	public List<GoogleProductTemplate> products => Products;
	public GoogleProductTemplate GetProductDetails(string sku) => Products.Find(p => p.SKU == sku);
}

public class BillingResult
{
	public const int OK = 0, USER_CANCELED = 1, ITEM_NOT_OWNED = 8;
	public int response { get; }
	public string message { get; }
	public GooglePurchaseTemplate purchase { get; }
	public bool isSuccess => response == OK;
	public bool isFailure => !isSuccess;
	public BillingResult(int response, string message, GooglePurchaseTemplate purchase = null)
	{
		this.response = response;
		this.message = message;
		this.purchase = purchase ?? new GooglePurchaseTemplate();
	}
}

// The plug-in's editor settings: no in-app products are configured here.
public class AndroidNativeSettings
{
	public static AndroidNativeSettings Instance { get; } = new AndroidNativeSettings();
	public List<GoogleProductTemplate> InAppProducts { get; } = new List<GoogleProductTemplate>();
}

public class AndroidInAppPurchaseManager : SA_Singleton<AndroidInAppPurchaseManager>
{
	// Test hook only: when true, purchases are paid. Nothing in src/, stubs/ or player/ sets it.
	public static bool PayForTests;

	public static event Action<BillingResult> ActionBillingSetupFinished;
	public static event Action<BillingResult> ActionRetrieveProducsFinished;
	public static event Action<BillingResult> ActionProductPurchased;
	public static event Action<BillingResult> ActionProductConsumed;

	public AndroidInventory Inventory { get; } = new AndroidInventory();
	public AndroidInventory inventory => Inventory;

	public void LoadStore()
	{
		SdkCalls.Record("AndroidInAppPurchaseManager.LoadStore");
		// Setup always succeeds here; real Google Play billing setup can fail, for example when
		// billing is unavailable on the device.
		Engine.Later(() => ActionBillingSetupFinished?.Invoke(new BillingResult(BillingResult.OK, "Setup successful.")));
	}

	public void RetrieveProducDetails()
	{
		SdkCalls.Record("AndroidInAppPurchaseManager.RetrieveProducDetails");
		Engine.Later(() =>
		{
			Inventory.Products.Clear();
			// Products are copied from the empty editor settings, so the list stays empty; the
			// real store fetches details of the configured SKUs from Google Play.
			Inventory.Products.AddRange(AndroidNativeSettings.Instance.InAppProducts);
			ActionRetrieveProducsFinished?.Invoke(new BillingResult(BillingResult.OK, "Products retrieved."));
		});
	}

	public void purchase(string sku)
	{
		SdkCalls.Record("AndroidInAppPurchaseManager.purchase " + sku);
		bool paid = PayForTests;
		Engine.Later(() =>
		{
			var p = new GooglePurchaseTemplate { SKU = sku, time = DateTime.UtcNow.Ticks };
			if (!paid)
			{
				// No purchase dialog appears here; an unpaid purchase comes back as USER_CANCELED,
				// so the game cannot tell it from a user who cancelled.
				ActionProductPurchased?.Invoke(new BillingResult(BillingResult.USER_CANCELED, "Unpaid: the purchase was not paid.", p));
				return;
			}
			p.state = GooglePurchaseState.PURCHASED;
			p.orderId = "test-order-" + Inventory.Purchases.Count;
			Inventory.Purchases.Add(p);
			ActionProductPurchased?.Invoke(new BillingResult(BillingResult.OK, "Purchase successful.", p));
		});
	}

	public void Consume(string sku)
	{
		SdkCalls.Record("AndroidInAppPurchaseManager.Consume " + sku);
		Engine.Later(() =>
		{
			var p = Inventory.Purchases.Find(x => x.SKU == sku);
			if (p == null)
			{
				ActionProductConsumed?.Invoke(new BillingResult(BillingResult.ITEM_NOT_OWNED, "Item not owned.", new GooglePurchaseTemplate { SKU = sku }));
				return;
			}
			Inventory.Purchases.Remove(p);
			ActionProductConsumed?.Invoke(new BillingResult(BillingResult.OK, "Consumed.", p));
		});
	}
}
