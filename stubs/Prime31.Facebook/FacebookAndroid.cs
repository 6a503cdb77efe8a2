// Stand-in for the Prime31 Facebook plugin for Android (FacebookAndroid): never signed in. A login or a
// reauthorization fails through FacebookManager's events, a dialog fails, there is no session.
using System.Collections.Generic;
using UnityEngine;

public static class FacebookAndroid
{
	public static void init()
	{
		Debug.Log("FacebookAndroid: init");
	}

	public static bool isSessionValid()
	{
		return false;
	}

	public static List<object> getSessionPermissions()
	{
		return new List<object>();
	}

	public static void loginWithReadPermissions(string[] permissions)
	{
		Debug.Log("FacebookAndroid: login with read permissions " + string.Join(", ", permissions));
		// Fails before this call returns, with no login screen; the plugin opens Facebook's login
		// and raises its events once that ends.
		FacebookManager.loginFailed("Facebook is not available here");
	}

	public static void reauthorizeWithReadPermissions(string[] permissions)
	{
		Debug.Log("FacebookAndroid: reauthorize with read permissions " + string.Join(", ", permissions));
		FacebookManager.reauthorizationFailed("No Facebook session");
	}

	public static void reauthorizeWithPublishPermissions(string[] permissions, FacebookSessionDefaultAudience defaultAudience)
	{
		Debug.Log("FacebookAndroid: reauthorize with publish permissions " + string.Join(", ", permissions) + " for " + defaultAudience);
		FacebookManager.reauthorizationFailed("No Facebook session");
	}

	public static void logout()
	{
		Debug.Log("FacebookAndroid: logout");
	}

	public static void showDialog(string dialogType, Dictionary<string, string> options)
	{
		Debug.Log("FacebookAndroid: dialog " + dialogType);
		FacebookManager.dialogFailed("No Facebook session");
	}
}
