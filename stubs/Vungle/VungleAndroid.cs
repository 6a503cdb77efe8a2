// Stand-in for the Vungle plugin for Android (VungleAndroid, VungleAndroidManager): no video is ever available or
// shown; requests are logged, the sound setting is kept.
using System;
using UnityEngine;

public static class VungleAndroid
{
	private static bool _soundEnabled;

	public static void init(string appId)
	{
		Debug.Log("VungleAndroid: init " + appId);
	}

	public static void init(string appId, int age, VungleGender gender)
	{
		Debug.Log("VungleAndroid: init " + appId + " (age " + age + ", " + gender + ")");
	}

	public static bool isVideoAvailable()
	{
		return false;
	}

	public static void displayAdvert()
	{
		Debug.Log("VungleAndroid: display advert (no video)");
	}

	public static void displayIncentivizedAdvert(bool showCloseButton)
	{
		displayIncentivizedAdvert(showCloseButton, string.Empty);
	}

	public static void displayIncentivizedAdvert(bool showCloseButton, string user)
	{
		Debug.Log("VungleAndroid: display incentivized advert " + user + " (no video)");
	}

	public static bool isSoundEnabled()
	{
		return _soundEnabled;
	}

	public static void setSoundEnabled(bool isEnabled)
	{
		_soundEnabled = isEnabled;
	}

	public static void onPause()
	{
		Debug.Log("VungleAndroid: pause");
	}

	public static void onResume()
	{
		Debug.Log("VungleAndroid: resume");
	}
}

public class VungleAndroidManager : MonoBehaviour
{
	/// <summary>
	/// Nothing in this stub raises these three events, so no ad start, end or view callback ever
	/// arrives; the plugin raises them as an ad plays.
	/// </summary>
	public static event Action onVungleAdStartEvent;
	public static event Action onVungleAdEndEvent;
	public static event Action<double, double> onVungleViewEvent;
}
