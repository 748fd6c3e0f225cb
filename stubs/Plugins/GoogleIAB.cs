// Stand-in for the prime31 Google In-App Billing plugin (GoogleIAB, GoogleIABManager,
// GooglePurchase, GoogleSkuInfo): the members src/IAB.cs uses, written from that caller. The
// store answers unpaid: billing is supported, the inventory holds no purchases, a purchase fails
// and only an owned product can be consumed. Every answer is raised inside the call. The test
// hooks at the end of GoogleIAB change that; only a test's own call may use them.
using System;
using System.Collections.Generic;

public static class GoogleIAB
{
	const string Price = "75,00 руб.";

	static readonly Dictionary<string, GooglePurchase> owned = new Dictionary<string, GooglePurchase>();
	static bool billingSupported = true;

	public static void init(string publicKey)
	{
		GoogleIABManager.RaiseBilling(billingSupported ? null : "Billing service unavailable on device.");
	}

	/// <summary>Succeeds with every purchase the store owns and the price of each asked SKU.</summary>
	public static void queryInventory(string[] skus)
	{
		List<GoogleSkuInfo> infos = new List<GoogleSkuInfo>();
		foreach (string sku in skus)
			infos.Add(new GoogleSkuInfo { productId = sku, price = Price });
		GoogleIABManager.RaiseInventory(new List<GooglePurchase>(owned.Values), infos);
	}

	/// <summary>Fails: nothing is paid here.</summary>
	public static void purchaseProduct(string sku)
	{
		GoogleIABManager.RaisePurchaseFailed("User canceled: no payment is made here.");
	}

	/// <summary>Succeeds for an owned product, which the store then no longer owns.</summary>
	public static void consumeProduct(string sku)
	{
		GooglePurchase purchase;
		if (owned.TryGetValue(sku, out purchase))
			owned.Remove(sku);
		GoogleIABManager.RaiseConsume(purchase, purchase == null ? "Item not owned: " + sku : null);
	}

	/// <summary>Test hook: the store owns the product.</summary>
	public static void SetOwned(string sku)
	{
		string token = "token-" + sku;
		owned[sku] = new GooglePurchase { productId = sku, purchaseToken = token, signature = "signature",
			originalJson = "{\"productId\":\"" + sku + "\",\"purchaseToken\":\"" + token + "\"}" };
	}

	/// <summary>Test hook: whether init reports billing supported.</summary>
	public static void SetBillingSupported(bool supported)
	{
		billingSupported = supported;
	}

	/// <summary>Test hook: owns nothing, billing supported.</summary>
	public static void ResetStore()
	{
		owned.Clear();
		billingSupported = true;
	}
}

public static class GoogleIABManager
{
#pragma warning disable 0067
	public static event Action billingSupportedEvent;
	public static event Action<string> billingNotSupportedEvent;
	public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
	public static event Action<string> queryInventoryFailedEvent;
	public static event Action<string, string> purchaseCompleteAwaitingVerificationEvent;
	public static event Action<GooglePurchase> purchaseSucceededEvent;
	public static event Action<string, int> purchaseFailedEvent;
	public static event Action<GooglePurchase> consumePurchaseSucceededEvent;
	public static event Action<string> consumePurchaseFailedEvent;
#pragma warning restore 0067

	internal static void RaiseBilling(string error)
	{
		if (error == null && billingSupportedEvent != null)
			billingSupportedEvent();
		else if (error != null && billingNotSupportedEvent != null)
			billingNotSupportedEvent(error);
	}

	internal static void RaiseInventory(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
	{
		if (queryInventorySucceededEvent != null)
			queryInventorySucceededEvent(purchases, skus);
	}

	internal static void RaisePurchaseFailed(string error)
	{
		if (purchaseFailedEvent != null)
			purchaseFailedEvent(error, 1);
	}

	internal static void RaiseConsume(GooglePurchase purchase, string error)
	{
		if (error == null && consumePurchaseSucceededEvent != null)
			consumePurchaseSucceededEvent(purchase);
		else if (error != null && consumePurchaseFailedEvent != null)
			consumePurchaseFailedEvent(error);
	}
}

public class GooglePurchase
{
	public string productId;
	public string purchaseToken;
	public string originalJson;
	public string signature;
}

public class GoogleSkuInfo
{
	public string productId;
	public string price;
}
