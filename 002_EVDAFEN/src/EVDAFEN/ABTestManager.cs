/*
 * Lazily created singleton that exposes the device identifier and the A/B cohort taken from live
 * settings. On construction it hooks settings updates and the application unpause event, and each
 * of them routes to LogCohort, which construction also calls once.
 */
using UnityEngine;
using Quaravel;

namespace EVDAFEN
{
	public sealed class ABTestManager 
	{
		private static ABTestManager _instance;
		
		private ABTestManager()
		{
			LiveSettingsManager.Instance.SettingsUpdated += OnSettingsUpdated;
			Timer.ApplicationUnpaused += OnApplicationPaused;
			LogCohort();
		}
		
		void OnApplicationPaused ()
		{
			LogCohort();
		}
		
		private void OnSettingsUpdated ()
		{
			LogCohort();
		}
		
		private void LogCohort ()
		{
		}
		
		public string DeviceIdentifier { get { return DeviceInfo.UniqueIdentifier; } }
		public string CohortKey {get{ return LiveSettings.Instance.ABCohort; }}
		
		public static ABTestManager Instance
		{
			get
			{
				if (_instance == null) _instance = new ABTestManager();
				return _instance;
			}
		}
		
	}
}
