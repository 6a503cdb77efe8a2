// Stand-in for the Prime31 Etcetera plugin for Android (EtceteraAndroid): no device UI here. Dialogs are logged and
// answered at once with their cancel (last) button, review prompts are logged, the web view logs its URL.
using UnityEngine;

public static class EtceteraAndroid
{
	public static void askForReview(int launchesUntilPrompt, int hoursUntilFirstPrompt, int hoursBetweenPrompts, string title, string message, bool isAmazonAppStore)
	{
		Debug.Log(string.Format("EtceteraAndroid: review prompt \"{0}\": {1} (after {2} launches, {3} h, then every {4} h, Amazon: {5})",
			title, message, launchesUntilPrompt, hoursUntilFirstPrompt, hoursBetweenPrompts, isAmazonAppStore));
	}

	public static void askForReviewNow(string title, string message, bool isAmazonAppStore)
	{
		Debug.Log(string.Format("EtceteraAndroid: review prompt now \"{0}\": {1} (Amazon: {2})", title, message, isAmazonAppStore));
	}

	public static void resetAskForReview()
	{
		Debug.Log("EtceteraAndroid: review prompt counters reset");
	}

	public static void showAlert(string title, string message, string positiveButton)
	{
		Debug.Log(string.Format("EtceteraAndroid: alert \"{0}\": {1} [{2}] -> {2}", title, message, positiveButton));
		// This one-button alert is answered with its only button before showAlert returns; on a
		// device the plugin raises the event only once the player taps it.
		EtceteraAndroidManager.alertButtonClicked(positiveButton);
	}

	public static void showAlert(string title, string message, string positiveButton, string negativeButton)
	{
		Debug.Log(string.Format("EtceteraAndroid: alert \"{0}\": {1} [{2}] [{3}] -> {3}", title, message, positiveButton, negativeButton));
		EtceteraAndroidManager.alertButtonClicked(negativeButton);
	}

	public static void showAlertPrompt(string title, string message, string promptHint, string promptText, string positiveButton, string negativeButton)
	{
		Debug.Log(string.Format("EtceteraAndroid: prompt \"{0}\": {1} ({2}) [{3}] [{4}] -> {4}", title, message, promptHint, positiveButton, negativeButton));
		EtceteraAndroidManager.promptCancelled();
	}

	public static void showAlertPromptWithTwoFields(string title, string message, string promptHintOne, string promptTextOne, string promptHintTwo, string promptTextTwo, string positiveButton, string negativeButton)
	{
		Debug.Log(string.Format("EtceteraAndroid: prompt \"{0}\": {1} ({2}, {3}) [{4}] [{5}] -> {5}", title, message, promptHintOne, promptHintTwo, positiveButton, negativeButton));
		EtceteraAndroidManager.promptCancelled();
	}

	public static void showWebView(string url)
	{
		Debug.Log("EtceteraAndroid: web view " + url);
	}
}
