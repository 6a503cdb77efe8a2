// Stand-in for the Prime31 Etcetera plugin for Android (EtceteraAndroidManager): the events that answer the dialogs,
// raised by the EtceteraAndroid stand-in.
using System;
using UnityEngine;

public class EtceteraAndroidManager : MonoBehaviour
{
	public static event Action<string> alertButtonClickedEvent;
	public static event Action<string> promptFinishedWithTextEvent;
	public static event Action<string, string> twoFieldPromptFinishedWithTextEvent;
	public static event Action promptCancelledEvent;

	internal static void alertButtonClicked(string pButton)
	{
		if (alertButtonClickedEvent != null)
		{
			alertButtonClickedEvent(pButton);
		}
	}

	internal static void promptCancelled()
	{
		if (promptCancelledEvent != null)
		{
			promptCancelledEvent();
		}
	}
}
