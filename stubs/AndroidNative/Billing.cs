// Stand-in for Stan's Assets Android Native billing: a store that answers unpaid unless a test pays.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public class BillingResult
{
	public bool isSuccess { get; private set; }
	public string message { get; private set; }
	public GooglePurchaseTemplate purchase { get; private set; }

	internal BillingResult(bool success, string message, GooglePurchaseTemplate purchase = null)
	{
		isSuccess = success;
		this.message = message;
		this.purchase = purchase;
	}
}

public class GooglePurchaseTemplate
{
	public string SKU, originalJson, signature;

	internal GooglePurchaseTemplate(string sku)
	{
		SKU = sku;
		long time = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
		originalJson = JsonFx.Json.JsonWriter.Serialize(new Dictionary<string, object> { { "orderId", "GPA." + time }, { "packageName", Engine.ApplicationIdentifier }, { "productId", sku }, { "purchaseTime", time }, { "purchaseState", 0 }, { "purchaseToken", Guid.NewGuid().ToString("N") } });
		// No store key here: a digest of the order stands in for Google's RSA signature.
		signature = Convert.ToBase64String(SHA256.HashData(Encoding.UTF8.GetBytes(originalJson)));
	}
}

public class AndroidInventory
{
	public List<GooglePurchaseTemplate> purchases = new List<GooglePurchaseTemplate>();
}

public class AndroidInAppPurchaseManager : SA_Singleton<AndroidInAppPurchaseManager>
{
	public static Action<BillingResult> ActionProductPurchased = delegate { };
	public static Action<BillingResult> ActionProductConsumed = delegate { };
	public static Action<BillingResult> ActionBillingSetupFinished = delegate { };
	public static Action<BillingResult> ActionRetrieveProducsFinished = delegate { };
	List<string> products = new List<string>();
	bool connected, payNext;

	public AndroidInventory inventory { get; } = new AndroidInventory();

	// Test-only (stand-in entry point): the next purchase is paid, as if the player had paid in the store.
	public static void PayNextPurchase()
	{
		instance.payNext = true;
	}

	public void loadStore(string base64EncodedPublicKey)
	{
		connected = true;
		ActionBillingSetupFinished(new BillingResult(true, "Setup successful."));
	}

	public void addProduct(string SKU)
	{
		if (!products.Contains(SKU)) products.Add(SKU);
	}

	public void purchase(string SKU)
	{
		Engine.Record("Purchase: " + SKU);
		// The test's payment covers this purchase only, whatever the store answers.
		bool paid = payNext;
		payNext = false;
		BillingResult r;
		if (!connected) r = new BillingResult(false, "Billing service unavailable on device.");
		else if (!products.Contains(SKU)) r = new BillingResult(false, "Item Unavailable");
		else if (inventory.purchases.Exists(p => p.SKU == SKU)) r = new BillingResult(false, "Item Already Owned");
		else if (!paid) r = new BillingResult(false, "User canceled.");
		else
		{
			GooglePurchaseTemplate p = new GooglePurchaseTemplate(SKU);
			inventory.purchases.Add(p);
			r = new BillingResult(true, "Success", p);
		}
		StartCoroutine(StoreDialog(() => ActionProductPurchased(r)));
	}

	// The store's purchase dialog answers half a second (of frames) later.
	IEnumerator StoreDialog(Action answer)
	{
		for (int i = 0; i < 25; i++)
		{
			yield return null;
		}
		answer();
	}

	public void consume(string SKU)
	{
		Engine.Record("Purchase: consume " + SKU);
		GooglePurchaseTemplate p = inventory.purchases.Find(x => x.SKU == SKU);
		inventory.purchases.Remove(p);
		ActionProductConsumed(new BillingResult(p != null, p != null ? "Success" : "Item not owned", p));
	}

	public void retrieveProducDetails()
	{
		ActionRetrieveProducsFinished(new BillingResult(connected, connected ? "Success" : "Billing service unavailable on device."));
	}
}
