// Stand-in for the Chartboost plugin for Android (ChartBoostAndroid, ChartBoostAndroidManager): no ad is ever
// cached or shown; requests are logged.
using System;
using UnityEngine;

public static class ChartBoostAndroid
{
	public static void init(string appId, string appSignature, bool shouldRequestInterstitialsInLandscape)
	{
		Debug.Log("ChartBoostAndroid: init " + appId);
	}

	public static void cacheInterstitial(string location)
	{
		Debug.Log("ChartBoostAndroid: cache interstitial " + location + " (no ad)");
	}

	public static bool hasCachedInterstitial(string location)
	{
		return false;
	}

	public static void showInterstitial(string location)
	{
		Debug.Log("ChartBoostAndroid: show interstitial " + location + " (no ad)");
	}
}

public static class ChartBoostAndroidManager
{
	public static event Action<string> didFinishInterstitialEvent;
	public static event Action<string> didFailToLoadInterstitialEvent;
	public static event Action<string> didShowInterstitialEvent;
}
