/*
 * Replay is available when the recorder is supported and enabled in live settings;
 * available-and-enabled also needs the active profile's recording flag.
 */
using UnityEngine;

namespace EVDAFEN {
	public static class ReplayUtility {
		
		public static bool IsReplayAvailable {
			get {
				return Everyplay.SharedInstance.IsSupported() && LiveSettings.Instance.IsEveryplayEnabled;
			}
		}
		
		public static bool IsReplayAvailableAndEnabled {
			get {
				return IsReplayAvailable && PlayerProfileRegistry.Instance.ActiveProfile.IsReplayRecordingEnabled;
			}
		}
	}
}
