// Stand-in for the prime31 Google In-App Billing plugin (GoogleIAB, GoogleIABManager,
// GooglePurchase, GoogleSkuInfo): the members src/IAB.cs uses, written from that caller. The
// store answers unpaid: billing is supported, the inventory holds no purchases, a purchase fails
// and only an owned product can be consumed. Every answer is raised synchronously inside the call.
// The static test hooks at the end of GoogleIAB change that; only a test's own call may use them.
using System;
using System.Collections.Generic;

public static class GoogleIAB
{
	/// <summary>Google Play billing response codes reported with a failed purchase.</summary>
	const int ResponseUserCanceled = 1;
	const int ResponseBillingUnavailable = 3;
	const int ResponseItemAlreadyOwned = 7;

	const string DefaultPrice = "$0.99";

	static readonly Dictionary<string, GooglePurchase> owned = new Dictionary<string, GooglePurchase>();
	static bool billingSupported = true;
	static bool selling;
	static int lastOrder;

	/// <summary>Answers billingSupportedEvent, or billingNotSupportedEvent when a test has turned billing off.</summary>
	public static void init(string publicKey)
	{
		if (billingSupported)
			GoogleIABManager.RaiseBillingSupported();
		else
			GoogleIABManager.RaiseBillingNotSupported("Billing service unavailable on device.");
	}

	/// <summary>Succeeds with every purchase the store owns and a GoogleSkuInfo for each asked SKU.</summary>
	public static void queryInventory(string[] skus)
	{
		if (!billingSupported)
		{
			GoogleIABManager.RaiseQueryInventoryFailed("Billing service unavailable on device.");
			return;
		}
		List<GooglePurchase> purchases = new List<GooglePurchase>(owned.Values);
		List<GoogleSkuInfo> skuInfos = new List<GoogleSkuInfo>();
		if (skus != null)
		{
			foreach (string sku in skus)
				skuInfos.Add(new GoogleSkuInfo(sku, DefaultPrice));
		}
		GoogleIABManager.RaiseQueryInventorySucceeded(purchases, skuInfos);
	}

	/// <summary>Fails: nothing is paid here. Only when a test has turned selling on does the store sell the product.</summary>
	public static void purchaseProduct(string sku)
	{
		if (!billingSupported)
		{
			GoogleIABManager.RaisePurchaseFailed("Billing service unavailable on device.", ResponseBillingUnavailable);
			return;
		}
		if (!selling)
		{
			GoogleIABManager.RaisePurchaseFailed("User canceled: no payment is made here.", ResponseUserCanceled);
			return;
		}
		if (owned.ContainsKey(sku))
		{
			GoogleIABManager.RaisePurchaseFailed("Item already owned.", ResponseItemAlreadyOwned);
			return;
		}
		GooglePurchase purchase = SetOwned(sku);
		GoogleIABManager.RaisePurchaseCompleteAwaitingVerification(purchase.originalJson, purchase.signature);
		GoogleIABManager.RaisePurchaseSucceeded(purchase);
	}

	/// <summary>Succeeds for an owned product, which the store then no longer owns; fails otherwise.</summary>
	public static void consumeProduct(string sku)
	{
		if (!billingSupported)
		{
			GoogleIABManager.RaiseConsumePurchaseFailed("Billing service unavailable on device.");
			return;
		}
		GooglePurchase purchase;
		if (sku == null || !owned.TryGetValue(sku, out purchase))
		{
			GoogleIABManager.RaiseConsumePurchaseFailed("Item not owned: " + sku);
			return;
		}
		owned.Remove(sku);
		GoogleIABManager.RaiseConsumePurchaseSucceeded(purchase);
	}

	/// <summary>Test hook (only a test's own call may use this): the store owns the product and returns its purchase.</summary>
	public static GooglePurchase SetOwned(string sku)
	{
		lastOrder++;
		string token = "token-" + lastOrder + "-" + sku;
		string json = "{\"orderId\":\"stand-in." + lastOrder + "\",\"productId\":\"" + sku + "\",\"purchaseState\":0,\"purchaseToken\":\"" + token + "\"}";
		GooglePurchase purchase = new GooglePurchase(sku, token, json, "stand-in-signature");
		owned[sku] = purchase;
		return purchase;
	}

	/// <summary>Test hook (only a test's own call may use this): whether init reports billing supported.</summary>
	public static void SetBillingSupported(bool supported)
	{
		billingSupported = supported;
	}

	/// <summary>Test hook (only a test's own call may use this): while on, purchaseProduct sells the product.</summary>
	public static void SetSelling(bool sell)
	{
		selling = sell;
	}

	/// <summary>Test hook (only a test's own call may use this): owns nothing, billing supported, not selling. Listeners stay.</summary>
	public static void ResetStore()
	{
		owned.Clear();
		billingSupported = true;
		selling = false;
	}
}

public static class GoogleIABManager
{
	public static event Action billingSupportedEvent;
	public static event Action<string> billingNotSupportedEvent;
	public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
	public static event Action<string> queryInventoryFailedEvent;
	public static event Action<string, string> purchaseCompleteAwaitingVerificationEvent;
	public static event Action<GooglePurchase> purchaseSucceededEvent;
	public static event Action<string, int> purchaseFailedEvent;
	public static event Action<GooglePurchase> consumePurchaseSucceededEvent;
	public static event Action<string> consumePurchaseFailedEvent;

	internal static void RaiseBillingSupported()
	{
		if (billingSupportedEvent != null)
			billingSupportedEvent();
	}

	internal static void RaiseBillingNotSupported(string error)
	{
		if (billingNotSupportedEvent != null)
			billingNotSupportedEvent(error);
	}

	internal static void RaiseQueryInventorySucceeded(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
	{
		if (queryInventorySucceededEvent != null)
			queryInventorySucceededEvent(purchases, skus);
	}

	internal static void RaiseQueryInventoryFailed(string error)
	{
		if (queryInventoryFailedEvent != null)
			queryInventoryFailedEvent(error);
	}

	internal static void RaisePurchaseCompleteAwaitingVerification(string purchaseData, string signature)
	{
		if (purchaseCompleteAwaitingVerificationEvent != null)
			purchaseCompleteAwaitingVerificationEvent(purchaseData, signature);
	}

	internal static void RaisePurchaseSucceeded(GooglePurchase purchase)
	{
		if (purchaseSucceededEvent != null)
			purchaseSucceededEvent(purchase);
	}

	internal static void RaisePurchaseFailed(string error, int response)
	{
		if (purchaseFailedEvent != null)
			purchaseFailedEvent(error, response);
	}

	internal static void RaiseConsumePurchaseSucceeded(GooglePurchase purchase)
	{
		if (consumePurchaseSucceededEvent != null)
			consumePurchaseSucceededEvent(purchase);
	}

	internal static void RaiseConsumePurchaseFailed(string error)
	{
		if (consumePurchaseFailedEvent != null)
			consumePurchaseFailedEvent(error);
	}
}

public class GooglePurchase
{
	public string productId { get; private set; }
	public string purchaseToken { get; private set; }
	public string originalJson { get; private set; }
	public string signature { get; private set; }

	public GooglePurchase(string productId, string purchaseToken, string originalJson, string signature)
	{
		this.productId = productId;
		this.purchaseToken = purchaseToken;
		this.originalJson = originalJson;
		this.signature = signature;
	}

	public override string ToString()
	{
		return "GooglePurchase " + productId + " token=" + purchaseToken;
	}
}

public class GoogleSkuInfo
{
	public string productId { get; private set; }
	/// <summary>The localized price string, e.g. "$0.99".</summary>
	public string price { get; private set; }

	public GoogleSkuInfo(string productId, string price)
	{
		this.productId = productId;
		this.price = price;
	}

	public override string ToString()
	{
		return "GoogleSkuInfo " + productId + " " + price;
	}
}
