// Stand-in for the Prime31 Google Play billing plugin (GoogleIAB): billing is supported, but a purchase is not paid
// (purchaseFailedEvent) unless a test has set TestPayNextPurchase. A paid purchase completes with Google-style
// purchase JSON signed for the server stand-in, and stays owned until consumed, across starts too (the device
// keeps it in a file in the data folder). Answers come at once.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json.Nodes;
using UnityEngine;

public static class GoogleIAB
{
	/// <summary>
	/// Set only by tests: the next purchaseProduct is paid. Each purchase clears it.
	/// </summary>
	public static bool TestPayNextPurchase;

	private const string Price = "$0.99";
	private const long PriceAmountMicros = 990000;
	private const string PriceCurrencyCode = "USD";

	private static Dictionary<string, GooglePurchase> _owned = new Dictionary<string, GooglePurchase>();

	private static string OwnedFile
	{
		get { return Path.Combine(Application.temporaryCachePath, "GoogleIAB.owned"); }
	}

	public static void init(string publicKey)
	{
		Debug.Log("GoogleIAB: init");
		_owned.Clear();
		if (File.Exists(OwnedFile))
		{
			foreach (string line in File.ReadAllLines(OwnedFile))
			{
				string[] parts = line.Split('\t');
				JsonNode data = JsonNode.Parse(parts[0]);
				GooglePurchase purchase = new GooglePurchase();
				purchase.orderId = (string)data["orderId"];
				purchase.productId = (string)data["productId"];
				purchase.purchaseState = GooglePurchase.GooglePurchaseState.Purchased;
				purchase.originalJson = parts[0];
				purchase.signature = parts[1];
				_owned[purchase.productId] = purchase;
			}
		}
		GoogleIABManager.billingSupported();
	}

	private static void SaveOwned()
	{
		List<string> lines = new List<string>();
		foreach (GooglePurchase purchase in _owned.Values)
		{
			lines.Add(purchase.originalJson + "\t" + purchase.signature);
		}
		File.WriteAllLines(OwnedFile, lines);
	}

	public static void enableLogging(bool shouldEnable)
	{
		Debug.Log("GoogleIAB: logging " + (shouldEnable ? "on" : "off"));
	}

	/// <summary>
	/// Answers every asked SKU with its price, and the purchases owned among them.
	/// </summary>
	public static void queryInventory(string[] skus)
	{
		List<GooglePurchase> purchases = new List<GooglePurchase>();
		List<GoogleSkuInfo> skuInfos = new List<GoogleSkuInfo>();
		foreach (string sku in skus ?? new string[0])
		{
			GoogleSkuInfo info = new GoogleSkuInfo();
			info.productId = sku;
			// Every SKU gets the same fixed price and is listed even if it is unknown; the plugin
			// answers with each product's Play Store price and leaves out unknown SKUs.
			info.price = Price;
			info.priceAmountMicros = PriceAmountMicros;
			info.priceCurrencyCode = PriceCurrencyCode;
			skuInfos.Add(info);

			if (_owned.ContainsKey(sku))
			{
				purchases.Add(_owned[sku]);
			}
		}
		GoogleIABManager.queryInventorySucceeded(purchases, skuInfos);
	}

	public static void purchaseProduct(string sku, string developerPayload = "")
	{
		bool paid = TestPayNextPurchase;
		TestPayNextPurchase = false;

		if (!paid)
		{
			Debug.Log("GoogleIAB: purchase of " + sku + " not paid");
			GoogleIABManager.purchaseFailed("Purchase not paid");
			return;
		}
		if (_owned.ContainsKey(sku))
		{
			GoogleIABManager.purchaseFailed("Item already owned");
			return;
		}

		GooglePurchase purchase = new GooglePurchase();
		purchase.orderId = "GPA." + Guid.NewGuid().ToString("N");
		purchase.productId = sku;
		purchase.purchaseState = GooglePurchase.GooglePurchaseState.Purchased;

		JsonObject data = new JsonObject();
		data["orderId"] = purchase.orderId;
		data["packageName"] = EVDAFEN.qualeVex.BundleId;
		data["productId"] = sku;
		data["purchaseTime"] = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
		data["purchaseState"] = (int)purchase.purchaseState;
		data["developerPayload"] = developerPayload ?? string.Empty;
		data["purchaseToken"] = Guid.NewGuid().ToString("N");
		purchase.originalJson = data.ToJsonString();
		purchase.signature = StandIn.Server.PurchaseSignature.Sign(purchase.originalJson);
		_owned[sku] = purchase;
		SaveOwned();

		Debug.Log("GoogleIAB: purchased " + sku);
		GoogleIABManager.purchaseCompleteAwaitingVerification(purchase.originalJson, purchase.signature);
		GoogleIABManager.purchaseSucceeded(purchase);
	}

	public static void consumeProduct(string sku)
	{
		GooglePurchase purchase;
		if (!_owned.TryGetValue(sku, out purchase))
		{
			GoogleIABManager.consumePurchaseFailed("Item not owned: " + sku);
			return;
		}
		_owned.Remove(sku);
		SaveOwned();
		GoogleIABManager.consumePurchaseSucceeded(purchase);
	}
}

public class GooglePurchase
{
	public enum GooglePurchaseState
	{
		Purchased
	}

	public string orderId;
	public string productId;
	public GooglePurchaseState purchaseState;
	public string originalJson;
	public string signature;

	public override string ToString()
	{
		return string.Format("<GooglePurchase> productId: {0}, orderId: {1}, purchaseState: {2}", productId, orderId, purchaseState);
	}
}

public class GoogleSkuInfo
{
	public string productId;
	public string price;
	public long priceAmountMicros;
	public string priceCurrencyCode;

	public override string ToString()
	{
		return string.Format("<GoogleSkuInfo> productId: {0}, price: {1}", productId, price);
	}
}
