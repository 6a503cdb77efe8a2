// Stand-in for the Prime31 Facebook plugin for Android (the global FacebookManager): the events the plugin
// raises, here only the failures, raised by the FacebookAndroid stand-in.
using System;

public static class FacebookManager
{
	public static event Action<string> dialogFailedEvent;
	public static event Action<string> loginFailedEvent;
	public static event Action<string> reauthorizationFailedEvent;
	public static event Action reauthorizationSucceededEvent;
	public static event Action sessionOpenedEvent;

	internal static void loginFailed(string pError)
	{
		if (loginFailedEvent != null)
		{
			loginFailedEvent(pError);
		}
	}

	internal static void reauthorizationFailed(string pError)
	{
		if (reauthorizationFailedEvent != null)
		{
			reauthorizationFailedEvent(pError);
		}
	}

	internal static void dialogFailed(string pError)
	{
		if (dialogFailedEvent != null)
		{
			dialogFailedEvent(pError);
		}
	}
}
