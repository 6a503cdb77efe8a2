/*
 * Opens a URL either through EtceteraAndroid.showWebView or with Application.OpenURL, chosen by
 * the flag.
 */
namespace EVDAFEN
{
	using UnityEngine;

	public static class WebUtility
	{
		public static void OpenURL( string url, bool useInternalIfPossible )
		{
			if( useInternalIfPossible )
			{
				EtceteraAndroid.showWebView( url );
			}
			else
			{
				Application.OpenURL( url );
			}
		}
	}
}
