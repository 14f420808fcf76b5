// Stand-in for Prime31's GoogleIAB (own code, written from the game's callers): a store that answers UNPAID.
// Every purchase fails ("stand-in store: not paid", response 1 = user cancelled), inventories hold nothing
// bought, and consuming a purchase that is not owned fails. Answers come on a later frame (GoogleIABManager).
// TEST-ONLY: GoogleIAB.StandInSetPaid(sku) makes the next purchase of that sku succeed (then its consume
// succeeds too). Only a test's own code may call it; nothing in stubs or src does.
using System;
using System.Collections.Generic;
using System.Globalization;

public static class GoogleIAB
{
	private static readonly HashSet<string> paidSkus = new HashSet<string>();
	private static readonly Dictionary<string, GooglePurchase> owned = new Dictionary<string, GooglePurchase>();
	private static int orderCount;

	// Test-only: the next purchase of sku succeeds.
	public static void StandInSetPaid(string sku)
	{
		if (sku != null) paidSkus.Add(sku);
	}

	public static void init(string publicKey)
	{
		GoogleIABManager.Post(() => GoogleIABManager.RaiseBillingSupported());
	}

	public static void enableLogging(bool shouldEnable) { }

	public static void setAutoVerifySignatures(bool shouldVerify) { }

	public static void unbindService() { }

	public static bool areSubscriptionsSupported() { return false; }

	// Answers with the purchases owned and not yet consumed (normally none), and plain info for each sku asked.
	public static void queryInventory(string[] skus)
	{
		var purchases = new List<GooglePurchase>(owned.Values);
		var infos = new List<GoogleSkuInfo>();
		if (skus != null)
		{
			foreach (string sku in skus)
			{
				infos.Add(new GoogleSkuInfo(new Dictionary<string, object>
				{
					{ "productId", sku }, { "title", sku }, { "description", sku }, { "type", "inapp" },
					{ "price", "0" }, { "priceCurrencyCode", "JPY" },
				}));
			}
		}
		GoogleIABManager.Post(() => GoogleIABManager.RaiseQueryInventorySucceeded(purchases, infos));
	}

	public static void purchaseProduct(string sku) { purchaseProduct(sku, string.Empty); }

	public static void purchaseProduct(string sku, string developerPayload)
	{
		if (sku == null || !paidSkus.Remove(sku))
		{
			GoogleIABManager.Post(() => GoogleIABManager.RaisePurchaseFailed("stand-in store: not paid", 1));
			return;
		}
		GooglePurchase purchase = MakePurchase(sku, developerPayload ?? string.Empty);
		owned[sku] = purchase;
		GoogleIABManager.Post(() =>
		{
			GoogleIABManager.RaisePurchaseCompleteAwaitingVerification(purchase.originalJson, purchase.signature);
			GoogleIABManager.RaisePurchaseSucceeded(purchase);
		});
	}

	public static void consumeProduct(string sku)
	{
		GooglePurchase purchase;
		if (sku != null && owned.TryGetValue(sku, out purchase))
		{
			owned.Remove(sku);
			GoogleIABManager.Post(() => GoogleIABManager.RaiseConsumePurchaseSucceeded(purchase));
		}
		else
		{
			GoogleIABManager.Post(() => GoogleIABManager.RaiseConsumePurchaseFailed("stand-in store: " + sku + " is not owned"));
		}
	}

	public static void consumeProducts(string[] skus)
	{
		if (skus == null) return;
		foreach (string sku in skus) consumeProduct(sku);
	}

	private static GooglePurchase MakePurchase(string sku, string payload)
	{
		orderCount++;
		long time = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
		string orderId = "STANDIN." + time.ToString(CultureInfo.InvariantCulture) + "." + orderCount.ToString(CultureInfo.InvariantCulture);
		string token = Guid.NewGuid().ToString("N");
		var receipt = new Dictionary<string, object>
		{
			{ "orderId", orderId }, { "packageName", "standin.game" }, { "productId", sku },
			{ "purchaseTime", time }, { "purchaseState", 0 }, { "developerPayload", payload },
			{ "purchaseToken", token },
		};
		string originalJson = MiniJSON.Json.Serialize(receipt);
		var fields = new Dictionary<string, object>(receipt)
		{
			{ "type", "inapp" }, { "signature", "stand-in-signature" }, { "originalJson", originalJson },
		};
		return new GooglePurchase(fields);
	}
}
