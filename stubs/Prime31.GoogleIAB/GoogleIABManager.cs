// Stand-in for the Prime31 Google Play billing plugin (GoogleIABManager): the billing events, raised by the
// GoogleIAB stand-in.
using System;
using System.Collections.Generic;

public static class GoogleIABManager
{
	public static event Action billingSupportedEvent;
	/// <summary>
	/// Nothing in this stub raises this event or queryInventoryFailedEvent, so their subscribers
	/// never run; the plugin raises them when billing setup or an inventory query fails.
	/// </summary>
	public static event Action<string> billingNotSupportedEvent;
	public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
	public static event Action<string> queryInventoryFailedEvent;
	public static event Action<string, string> purchaseCompleteAwaitingVerificationEvent;
	public static event Action<GooglePurchase> purchaseSucceededEvent;
	public static event Action<string> purchaseFailedEvent;
	public static event Action<GooglePurchase> consumePurchaseSucceededEvent;
	public static event Action<string> consumePurchaseFailedEvent;

	internal static void billingSupported()
	{
		if (billingSupportedEvent != null)
		{
			billingSupportedEvent();
		}
	}

	internal static void queryInventorySucceeded(List<GooglePurchase> pPurchases, List<GoogleSkuInfo> pSkus)
	{
		if (queryInventorySucceededEvent != null)
		{
			queryInventorySucceededEvent(pPurchases, pSkus);
		}
	}

	internal static void purchaseCompleteAwaitingVerification(string pPurchaseData, string pSignature)
	{
		if (purchaseCompleteAwaitingVerificationEvent != null)
		{
			purchaseCompleteAwaitingVerificationEvent(pPurchaseData, pSignature);
		}
	}

	internal static void purchaseSucceeded(GooglePurchase pPurchase)
	{
		if (purchaseSucceededEvent != null)
		{
			purchaseSucceededEvent(pPurchase);
		}
	}

	internal static void purchaseFailed(string pError)
	{
		if (purchaseFailedEvent != null)
		{
			purchaseFailedEvent(pError);
		}
	}

	internal static void consumePurchaseSucceeded(GooglePurchase pPurchase)
	{
		if (consumePurchaseSucceededEvent != null)
		{
			consumePurchaseSucceededEvent(pPurchase);
		}
	}

	internal static void consumePurchaseFailed(string pError)
	{
		if (consumePurchaseFailedEvent != null)
		{
			consumePurchaseFailedEvent(pError);
		}
	}
}
