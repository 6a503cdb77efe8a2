// Stand-in for the Prime31 Twitter plugin for Android (TwitterAndroid, TwitterAndroidManager): never logged in;
// the login dialog fails through loginDidFailEvent and nothing is posted.
using System;
using UnityEngine;

public static class TwitterAndroid
{
	public static void init(string consumerKey, string consumerSecret)
	{
		Debug.Log("TwitterAndroid: init");
	}

	public static bool isLoggedIn()
	{
		return false;
	}

	public static void showLoginDialog()
	{
		Debug.Log("TwitterAndroid: login dialog");
		TwitterAndroidManager.loginDidFail("Twitter is not available here");
	}

	public static void postUpdate(string update)
	{
		Debug.Log("TwitterAndroid: not logged in, not posted: " + update);
	}
}

public static class TwitterAndroidManager
{
	public static event Action<string> loginDidSucceedEvent;
	public static event Action<string> loginDidFailEvent;

	internal static void loginDidFail(string pError)
	{
		if (loginDidFailEvent != null)
		{
			loginDidFailEvent(pError);
		}
	}
}
