/*
 * Reports application life-cycle events to analytics. On first run it sends a clientDevice event
 * and then newPlayer; it sends gameStarted at construction and on each unpause, and gameEnded on
 * pause or quit. A PersistentStore scoped by the client ID remembers whether the first-run events
 * were sent, with a separate flag for the production backend host. The constructor sends its first
 * events at once, so each new instance sends another gameStarted; Clear detaches the three Timer
 * handlers.
 */
using System;
using System.Collections.Generic;
using Quaravel.DeltaDNA;

namespace Quaravel
{
	namespace Marketing
	{
		//Events that describe the life cycle of the game
		internal class ApplicationAnalyticsEvents
		{
		    /// <summary>
		    /// The store name is this prefix plus the client ID, so each client ID keeps its own
		    /// first-run flag.
		    /// </summary>
		    private static string _persistentStoreKey = "SoldeNo.application_analytics";
			
			private Analytics _analytics;
			private PersistentStore _store;
			private Connect _connect;
			private String _newPlayerKey = "connect.newPlayerEvent";

			public ApplicationAnalyticsEvents(Analytics pAnalytics, Connect pConnect)
			{
				_analytics = pAnalytics;
                _connect = pConnect;
				_store = PersistentStore.GetInstance(_persistentStoreKey + pConnect.ClientId);

				// FirstTimeEvent runs first, so on a first run the order is clientDevice,
				// newPlayer, then gameStarted.
				FirstTimeEvent();
				GameStartedEvent();
				Timer.ApplicationUnpaused += GameStartedEvent;
				Timer.ApplicationPaused += GameEndedEvent;
				Timer.ApplicationQuit += GameEndedEvent;
			}

			internal void Clear()
			{
				Timer.ApplicationUnpaused -= GameStartedEvent;
				Timer.ApplicationPaused -= GameEndedEvent;
				Timer.ApplicationQuit -= GameEndedEvent;
			}

			private void GameEndedEvent()
			{
				_analytics.SendGameEvent("gameEnded");
			}

			private void GameStartedEvent()
			{
				_analytics.SendGameEvent("gameStarted");
			}
			
			private void FirstTimeEvent()
			{
                var host = _connect.BackendApiHost.Host;
                // Example: against the production host the key becomes
                // "connect.newPlayerEvent_PROD", while any other host uses the bare key, so a
                // device first seen on another host still sends newPlayer once when it later
                // reaches production.
                bool prodHost = host == HostConfiguration.ProductionHost.Host;
                string prodKey = prodHost ? "_PROD" : string.Empty;
                var key = _newPlayerKey + prodKey;

				if (_store.Has(key) && _store.GetBool(key))
				{
					return;
				}
				
				// The flag is written before the events are sent, so an exception while sending
				// does not cause the first-run events to repeat on the next launch.
				_store.Set(key, true);
				ClientDeviceEvent();

                Dictionary<string, object> paramsDict = new Dictionary<string, object>();
			    paramsDict.Add("userCountry", ClientInfo.CountryCode ?? string.Empty);
                _analytics.SendGameEvent("newPlayer", paramsDict);
            }
			
			private void ClientDeviceEvent()
			{
				var optionalDictionary = GetClientDeviceParameters();
				_analytics.SendGameEvent("clientDevice", optionalDictionary);
			}

			private Dictionary<string,object> GetClientDeviceParameters()
			{
                // Device name and model are cut to their first 72 characters, so a 100-character
                // model string is sent as its first 72; a null value becomes an empty string
                // below.
                var deviceName = ClientInfo.DeviceName == null ? null : (ClientInfo.DeviceName.Length > 72 ? ClientInfo.DeviceName.Substring(0, 72) : ClientInfo.DeviceName);
                var deviceModel = ClientInfo.DeviceModel == null ? null : (ClientInfo.DeviceModel.Length > 72 ? ClientInfo.DeviceModel.Substring(0, 72) : ClientInfo.DeviceModel);


				Dictionary<string,object> paramsDict = new Dictionary<string,object>();
				paramsDict.Add("deviceName", deviceName ?? string.Empty);
				paramsDict.Add("deviceType", ClientInfo.DeviceType ?? string.Empty);
                paramsDict.Add("hardwareVersion", deviceModel ?? string.Empty);
				paramsDict.Add("operatingSystem", ClientInfo.OperatingSystem ?? string.Empty);
				paramsDict.Add("operatingSystemVersion", ClientInfo.OperatingSystemVersion ?? string.Empty);
				paramsDict.Add("manufacturer", ClientInfo.Manufacturer ?? string.Empty);
				paramsDict.Add("timezoneOffset", ClientInfo.TimezoneOffset ?? string.Empty);
				paramsDict.Add("userLanguage", ClientInfo.LanguageCode ?? string.Empty);
				return paramsDict;
			}
		}
	}
}
