// Stand-in for the Flurry analytics plugin for Android (FlurryAndroid): each logged event is kept in LoggedEvents
// and written to the log; sessions, errors and page views are logged.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// onStartSession ignores its API key and both ad flags and only logs, whereas the plugin starts a
/// Flurry session under that key.
/// </summary>
public static class FlurryAndroid
{
	public class LoggedEvent
	{
		public string Name;
		public Dictionary<string, string> Parameters;
		public bool IsTimed;
	}

	public static readonly List<LoggedEvent> LoggedEvents = new List<LoggedEvent>();

	public static void onStartSession(string apiKey, bool initializeAds, bool enableTestAds)
	{
		Debug.Log("Flurry: session started");
	}

	public static void onEndSession()
	{
		Debug.Log("Flurry: session ended");
	}

	public static void logEvent(string eventName, bool isTimed)
	{
		logEvent(eventName, null, isTimed);
	}

	public static void logEvent(string eventName, Dictionary<string, string> parameters, bool isTimed)
	{
		LoggedEvent logged = new LoggedEvent();
		logged.Name = eventName;
		logged.Parameters = parameters != null ? new Dictionary<string, string>(parameters) : new Dictionary<string, string>();
		logged.IsTimed = isTimed;
		LoggedEvents.Add(logged);

		List<string> texts = new List<string>();
		foreach (KeyValuePair<string, string> pair in logged.Parameters)
		{
			texts.Add(pair.Key + "=" + pair.Value);
		}
		Debug.Log("Flurry: event " + eventName + (isTimed ? " (timed)" : "") + (texts.Count > 0 ? " {" + string.Join(", ", texts) + "}" : ""));
	}

	public static void endTimedEvent(string eventName)
	{
		Debug.Log("Flurry: timed event ended " + eventName);
	}

	public static void onError(string errorId, string message, string errorClass)
	{
		Debug.Log("Flurry: error " + errorId + " (" + errorClass + "): " + message);
	}

	public static void onPageView()
	{
		Debug.Log("Flurry: page view");
	}

	public static void setAge(int age)
	{
		Debug.Log("Flurry: age " + age);
	}

	public static void setLogEnabled(bool enable)
	{
		Debug.Log("Flurry: logging " + (enable ? "on" : "off"));
	}
}
