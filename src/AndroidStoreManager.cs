/*
 * Drives Android in-app billing through the AndroidInAppPurchaseManager singleton and reports
 * purchase outcomes through two static UniRx subjects. Start subscribes to purchase and
 * billing-setup events, then loads the store. The setup handler requests product details and logs
 * the configured products. Each purchase result ends in a finished signal, and an already-owned
 * result raises alreadyOwned first. Listeners get the subjects from FinishedAsObservable and
 * AlreadyOwnedAsObservable, which create them on first call.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using UniRx;
using System;

public class AndroidStoreManager : MonoBehaviour
{
	public static Subject<Unit> finished;
	public static Subject<Unit> alreadyOwned;

	/// <summary>
	/// Billing response code compared against result.response in OnProductPurchased, to tell an
	/// already-owned failure apart from other failures.
	/// </summary>
	private const int RESPONSE_ITEM_ALREADY_OWNED = 7;
	
	
	IEnumerator Start()
	{
		// Defers the event subscriptions and the LoadStore call by one frame.
		yield return null;
		
		Debug.Log("AndroidStoreManger Initialize");
		
		AndroidInAppPurchaseManager.ActionProductPurchased += OnProductPurchased;
		AndroidInAppPurchaseManager.ActionBillingSetupFinished += OnBillingSetupFinished;
		
		SA_Singleton<AndroidInAppPurchaseManager>.Instance.LoadStore();
	}
	
	private void OnBillingSetupFinished(BillingResult result)
	{
		// Unsubscribes before anything else, so this handler runs only once whether setup fails or
		// succeeds.
		AndroidInAppPurchaseManager.ActionBillingSetupFinished -= OnBillingSetupFinished;
		if (result.isFailure)
		{
			Debug.Log("AndroidStoreManager onBillingSetupFinished: Failed");
			return;
		}

		// Subscribed before RetrieveProducDetails is called, so a completion raised during that
		// call is still received.
		AndroidInAppPurchaseManager.ActionRetrieveProducsFinished += OnRetriveProductsFinised;
		
		SA_Singleton<AndroidInAppPurchaseManager>.Instance.RetrieveProducDetails();
		
		
		Debug.Log("AndroidStoreManager onBillingSetupFinished: " + result.response + " " + result.message);
		Debug.Log("@@@ "+SA_Singleton<AndroidInAppPurchaseManager>.Instance.Inventory);
		Debug.Log("@@@ "+SA_Singleton<AndroidInAppPurchaseManager>.Instance.Inventory.Purchases.Count);
		Debug.Log("@@@ "+SA_Singleton<AndroidInAppPurchaseManager>.Instance.Inventory.Products.Count);
		
		foreach (var product in AndroidNativeSettings.Instance.InAppProducts)
		{
			Debug.Log ("AndroidStoreManager " + product);
			var purchaseProductDetail = SA_Singleton<AndroidInAppPurchaseManager>.Instance.Inventory.GetProductDetails (product.SKU);
			if (purchaseProductDetail != null) {
				Debug.Log (string.Format ("AndroidStoreManager {0}, {1}, {2}, {3}, {4}, {5}", purchaseProductDetail.Title, purchaseProductDetail.Price, purchaseProductDetail.Description, purchaseProductDetail.SKU, purchaseProductDetail.PriceAmountMicros, purchaseProductDetail.PriceCurrencyCode));
			}
		}
	}
	
	
	private void OnProductPurchased(BillingResult result)
	{
		if (!result.isSuccess) {
			// This branch does not return: after signalling alreadyOwned, flow continues into the
			// consume and finished steps below, using result.purchase.
			if (result.response == RESPONSE_ITEM_ALREADY_OWNED) {
				OnAlreadyOwned ();
			} else {
				Debug.Log ("Failed product: " + result.response + " " + result.message + " " + result.purchase.state);
				OnFinished ();
				return;
			}
		}
		
		// success
		GooglePurchaseTemplate p = result.purchase;
		Debug.Log (string.Format ("Purchase Info: {0} {1} {2} {3} {4} {5} {6} {7} {8}", p.SKU, p.state, p.time, p.token, p.signature, p.packageName, p.orderId, p.developerPayload, p.originalJson));
		
		
		// Every SKU except the literal replace_sku is consumed after purchase.
		if (p.SKU != "replace_sku") {
			//Consuming Purchase 
			SA_Singleton<AndroidInAppPurchaseManager>.Instance.Consume (p.SKU);
		}
		
		Debug.Log ("Success product: " + p.SKU + " is purchased");
		OnFinished ();
	}
	
	
	private void OnRetriveProductsFinised(BillingResult result) {
		// Removing itself makes this a one-shot handler, like the setup handler.
		AndroidInAppPurchaseManager.ActionRetrieveProducsFinished -= OnRetriveProductsFinised;
		
		if(result.isSuccess) {
			Debug.Log ("Success Billing init complete inventory contains: " + SA_Singleton	<AndroidInAppPurchaseManager>.instance.inventory.products.Count + " products");
		}
		else {
			Debug.Log ("Failed Billing init");
		}
	}
	
	
	
	private void OnFinished()
	{
		// Emits only if FinishedAsObservable has already created the subject; otherwise the signal
		// is dropped.
		if (finished != null)
			finished.OnNext(Unit.Default);
	}
	
	private void OnAlreadyOwned()
	{
		if (alreadyOwned != null)
			alreadyOwned.OnNext(Unit.Default);
	}
	
	public static IObservable<Unit> FinishedAsObservable()
	{
		return finished ?? (finished = new Subject<Unit>());
	}
	
	public static IObservable<Unit> AlreadyOwnedAsObservable()
	{
		return alreadyOwned ?? (alreadyOwned = new Subject<Unit>());
	}
	
}
