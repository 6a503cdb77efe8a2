// Stand-in for the DeltaDNA analytics SDK (namespace Quaravel.DeltaDNA as its callers name it): records each event
// and logs it with Debug.Log; an upload hands the recorded events over on the next frame (no network call); an
// engagement request answers with no parameters.
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace Quaravel.DeltaDNA
{
	/// <summary>
	/// RequestEngagement calls its callback before it returns, whereas the DeltaDNA SDK calls it
	/// only after its engage request has completed.
	/// </summary>
	public class SDK : Singleton<SDK>
	{
		public class SDKSettings
		{
			public bool DebugMode;
			public bool BackgroundEventUpload = true;
			public bool OnFirstRunSendNewPlayerEvent = true;
			public bool OnInitSendGameStartedEvent = true;
			public bool OnInitSendClientDeviceEvent = true;
		}

		public class RecordedEvent
		{
			public string Name;
			public Dictionary<string, object> Parameters;
			public string EnvironmentKey;
			public string CollectURL;
			public string UserID;
		}

		public readonly SDKSettings Settings = new SDKSettings();
		/// <summary>Events recorded and not yet uploaded.</summary>
		public readonly List<RecordedEvent> PendingEvents = new List<RecordedEvent>();
		/// <summary>Every event that an upload has handed over, oldest first.</summary>
		public readonly List<RecordedEvent> UploadedEvents = new List<RecordedEvent>();

		public string ClientVersion { get; set; }
		public string PushNotificationToken { get; set; }
		public string AndroidRegistrationID { get; set; }
		public string EnvironmentKey { get; private set; }
		public string CollectURL { get; private set; }
		public string EngageURL { get; private set; }
		public string UserID { get; private set; }
		public bool IsInitialised { get; private set; }
		public bool IsUploading { get; private set; }

		/// <summary>
		/// The Settings flags are read nowhere in this stub, so starting records no gameStarted,
		/// newPlayer or clientDevice event, and nothing uploads in the background; the DeltaDNA SDK
		/// does these things when the flags are set.
		/// </summary>
		public void StartSDK(string envKey, string collectURL, string engageURL, string userID)
		{
			EnvironmentKey = envKey;
			CollectURL = collectURL;
			EngageURL = engageURL;
			UserID = userID;
			IsInitialised = true;
		}

		public void ClearPersistentData()
		{
			PendingEvents.Clear();
			UserID = null;
		}

		public void RecordEvent(string eventName, Dictionary<string, object> eventParams)
		{
			if (!IsInitialised)
			{
				UnityEngine.Debug.LogWarning("DeltaDNA: event " + eventName + " recorded before StartSDK, dropped");
				return;
			}
			PendingEvents.Add(new RecordedEvent
			{
				Name = eventName,
				Parameters = new Dictionary<string, object>(eventParams ?? new Dictionary<string, object>()),
				EnvironmentKey = EnvironmentKey,
				CollectURL = CollectURL,
				UserID = UserID
			});
			UnityEngine.Debug.Log("DeltaDNA: event " + eventName + " " + Format(eventParams));
		}

		public void Upload()
		{
			if (IsUploading)
			{
				return;
			}
			IsUploading = true;
			var batch = new List<RecordedEvent>(PendingEvents);
			PendingEvents.Clear();
			StartCoroutine(FinishUpload(batch));
		}

		private IEnumerator FinishUpload(List<RecordedEvent> batch)
		{
			yield return null;
			UnityEngine.Debug.Log("DeltaDNA: uploaded " + batch.Count + " events to " + CollectURL);
			UploadedEvents.AddRange(batch);
			IsUploading = false;
		}

		public void RequestEngagement(string decisionPoint, Dictionary<string, object> engageParams, System.Action<Dictionary<string, object>> callback)
		{
			UnityEngine.Debug.Log("DeltaDNA: engagement " + decisionPoint + " " + Format(engageParams) + " at " + EngageURL + " answered with no parameters");
			var response = new Dictionary<string, object>();
			response.Add("decisionPoint", decisionPoint);
			response.Add("parameters", new Dictionary<string, object>());
			if (callback != null)
			{
				callback(response);
			}
		}

		private static string Format(object value)
		{
			var dict = value as IDictionary;
			if (dict != null)
			{
				var sb = new StringBuilder("{");
				foreach (DictionaryEntry entry in dict)
				{
					sb.Append(sb.Length > 1 ? ", " : "").Append(entry.Key).Append(": ").Append(Format(entry.Value));
				}
				return sb.Append("}").ToString();
			}
			var list = value as IList;
			if (list != null)
			{
				var parts = new List<string>();
				foreach (object item in list)
				{
					parts.Add(Format(item));
				}
				return "[" + string.Join(", ", parts.ToArray()) + "]";
			}
			return value == null ? "null" : value.ToString();
		}
	}
}
