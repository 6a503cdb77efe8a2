// Stand-in for the NativeX (W3i) plugin (NativeXCore, NativeXAndroid, NativeXiOS, NativeXHandler, NativeXBalance):
// the SDK starts, but no interstitial or featured offer ever loads (each request is answered "no content")
// and nothing is shown; requests are logged.
using System;
using System.Collections.Generic;
using UnityEngine;

public class NativeXAndroid
{
	public int appId;
	public string packageName;
	public string appName;
	public string publisherId;

	public NativeXAndroid(int pAppId, string pPackageName, string pAppName, string pPublisherId)
	{
		appId = pAppId;
		packageName = pPackageName;
		appName = pAppName;
		publisherId = pPublisherId;
	}
}

public class NativeXiOS
{
	public int appId;
	public string appName;
	public string publisherId;

	public NativeXiOS(int pAppId, string pAppName, string pPublisherId)
	{
		appId = pAppId;
		appName = pAppName;
		publisherId = pPublisherId;
	}
}

public class NativeXBalance
{
	public string ExternalCurrencyId;
	public int Amount;
}

public static class NativeXCore
{
	public static void intitialization(NativeXAndroid android, NativeXiOS ios)
	{
		Debug.Log("NativeX: initialized app " + android.appId + " (" + android.appName + ")");
		// Success is reported at once, inside this call, and ios goes unused; the plugin starts
		// the native SDK and answers later through its handler object.
		NativeXHandler.didSDKinitialize(true);
	}

	public static void actionTaken(NativeXAndroid android, NativeXiOS ios)
	{
		Debug.Log("NativeX: action taken");
	}

	public static void getAndCacheInterstitial()
	{
		Debug.Log("NativeX: cache interstitial (no content)");
		// The load fails before this call returns; the plugin fetches an ad over the network and
		// answers later.
		NativeXHandler.didInterstitialLoad(false);
	}

	public static void showCachedInterstitial()
	{
		Debug.Log("NativeX: show cached interstitial (none)");
	}

	public static void showInterstitial()
	{
		Debug.Log("NativeX: show interstitial (no content)");
	}

	public static void getAndCacheFeaturedOffer()
	{
		Debug.Log("NativeX: cache featured offer (no content)");
		NativeXHandler.didFeaturedOfferLoad(false);
	}

	public static void showCachedFeaturedOffer()
	{
		Debug.Log("NativeX: show cached featured offer (none)");
	}

	public static void showRewardWebOfferwall()
	{
		Debug.Log("NativeX: show offer wall (no content)");
	}

	public static void redeemCurrency()
	{
		Debug.Log("NativeX: redeem currency (nothing to redeem)");
	}
}

public class NativeXHandler : MonoBehaviour
{
	public static event Action<List<NativeXBalance>> e_balanceTransfered;
	public static event Action<bool> e_didInterstitialLoad;
	public static event Action<string> e_actionCompleted;
	public static event Action<string> e_actionFailed;
	public static event Action<bool> e_didSDKinitialize;
	public static event Action<bool> e_didFeaturedOfferLoad;

	internal static void didSDKinitialize(bool pSuccess)
	{
		if (e_didSDKinitialize != null)
		{
			e_didSDKinitialize(pSuccess);
		}
	}

	internal static void didInterstitialLoad(bool pLoaded)
	{
		if (e_didInterstitialLoad != null)
		{
			e_didInterstitialLoad(pLoaded);
		}
	}

	internal static void didFeaturedOfferLoad(bool pLoaded)
	{
		if (e_didFeaturedOfferLoad != null)
		{
			e_didFeaturedOfferLoad(pLoaded);
		}
	}
}
