/*
 * Translates authorization outcomes from the marketing dispatcher into pgsConnection,
 * pgsAccessTokenExpired and pgsGameStarted analytics events. On a success it also sends a
 * connect-succeeded event to the _appsFlyerTracking tracker when that tracker is present and
 * enabled. Success, failure and cancellation share one parameter builder. On success the send
 * waits until the local user and its user info resolve, so that the account type can be attached.
 * pgsGameStarted is sent on each application unpause while authorized and counts contacts that
 * have a first-connected time. Clear removes the four dispatcher subscriptions and the Timer hook
 * that the constructor adds.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Quaravel
{
	namespace Marketing
	{
	    internal class AuthorizationAnalyticsEvents
	    {
	        private MarketingEventDispatcher _marketingEventDispatcher;
	        private Connect _connect;
            private Analytics _analytics;
	        private UserManager _userManager;
	        /// <summary>
	        /// May be null; SendAppsflyerConnectSucceededEvent checks for null and for Enabled
	        /// before using it.
	        /// </summary>
	        private AppsFlyerTracking _appsFlyerTracking;

	        public AuthorizationAnalyticsEvents(Connect pConnect, Analytics pAnalytics, AppsFlyerTracking pAppsFlyerTracking, UserManager pUserManager, MarketingEventDispatcher pMarketingEventDispatcher)
	        {
                _marketingEventDispatcher = pMarketingEventDispatcher;
                _connect = pConnect;
                _analytics = pAnalytics;
                _userManager = pUserManager;
                _appsFlyerTracking = pAppsFlyerTracking;

                //Listen for marketing events
                _marketingEventDispatcher.Subscribe(MarketingEventType.AuthorizationSuccess, OnMarketingEvent);
                _marketingEventDispatcher.Subscribe(MarketingEventType.AuthorizationFailure, OnMarketingEvent);
                _marketingEventDispatcher.Subscribe(MarketingEventType.AuthorizationCancelled, OnMarketingEvent);
                _marketingEventDispatcher.Subscribe(MarketingEventType.AccessTokenExpired, OnMarketingEvent);
                //Timer hook for application unpaused, which results in a PGS game started event being sent
                Timer.ApplicationUnpaused += SendPGSGameStartedEvent;
            }

	        internal void Clear()
	        {
                _marketingEventDispatcher.Unsubscribe(MarketingEventType.AuthorizationSuccess, OnMarketingEvent);
                _marketingEventDispatcher.Unsubscribe(MarketingEventType.AuthorizationFailure, OnMarketingEvent);
                _marketingEventDispatcher.Unsubscribe(MarketingEventType.AuthorizationCancelled, OnMarketingEvent);
                _marketingEventDispatcher.Unsubscribe(MarketingEventType.AccessTokenExpired, OnMarketingEvent);
                Timer.ApplicationUnpaused -= SendPGSGameStartedEvent;
            }

            //MarketingEvent handler
            private void OnMarketingEvent(MarketingEventType pType, EventArgs pArgs)
            {
                switch (pType)
                {
                    case MarketingEventType.AuthorizationSuccess:
                    case MarketingEventType.AuthorizationFailure:
                    case MarketingEventType.AuthorizationCancelled:
                        // The three outcomes share one event name and are told apart by the
                        // pgsConnectOutcome parameter, which holds the enum member name.
                        SendPGSConnectionEvent(pType, pArgs);
                        break;
                    case MarketingEventType.AccessTokenExpired:
                        SendPGSAccessTokenExpiredEvent();
                        break;
                }
            }

	        private void SendPGSConnectionEvent(MarketingEventType pType, EventArgs pArgs)
	        {
	            // The as cast gives null unless the arguments are AuthorizationFailureEventArgs,
	            // so for success and cancellation no failure-specific fields are added.
	            Dictionary<string, object> args =
	                CollectPGSConnectionEventParams(pType,
	                    pArgs as AuthorizationFailureEventArgs);

	            if (pType == MarketingEventType.AuthorizationSuccess)
	            {
	                // This performs its own separate lookup of the local user and user info,
	                // independent of the one below.
	                SendAppsflyerConnectSucceededEvent();
	                // The success event is sent from nested callbacks. If the local user or its
	                // info comes back null, no pgsConnection event is sent for this success. The
	                // captured args dictionary gets pgsAccountType just before sending.
	                _userManager.GetLocalUser().Wait(pLocalUser =>
	                {
	                    if (pLocalUser != null)
	                    {
	                        pLocalUser.GetUserInfo().Wait(pLocalUserInfo =>
	                        {
	                            if (pLocalUserInfo != null)
	                            {
	                                args.Add("pgsAccountType", pLocalUserInfo.AccountType);
	                                _analytics.SendGameEvent("pgsConnection", args);
	                            }
	                        });
	                    }
	                });
	            }
	            else
	            {
	                _analytics.SendGameEvent("pgsConnection", args);
	            }
            }

	        private Dictionary<string, object> CollectPGSConnectionEventParams(MarketingEventType pType, AuthorizationFailureEventArgs pArgs)
	        {
	            Dictionary<string, object> dict = new Dictionary<string, object>();
	            dict.Add("pgsConnectSource", GetConnectSource());
	            // ToString on the enum gives its member name, e.g. "AuthorizationFailure".
	            dict.Add("pgsConnectOutcome", pType.ToString());

	            // Example: a failure whose error message is null produces pgsConnectFailedReason,
	            // pgsErrorMessage "No error message provided" and pgsConnectFailedCount 1. A
	            // cancellation gets neither count.
	            if (pType == MarketingEventType.AuthorizationFailure)
	            {
                    if (pArgs != null)
                    {
                        dict.Add("pgsConnectFailedReason", pArgs.AuthResult);
                        string errorMessage = string.IsNullOrEmpty(pArgs.ErrorMessage) ? "No error message provided" : pArgs.ErrorMessage;
                        dict.Add("pgsErrorMessage", errorMessage);
                    }
                    // The count is added even when the failure arguments are missing, so every
                    // failure event carries pgsConnectFailedCount 1.
                    dict.Add("pgsConnectFailedCount", 1);
	            }
	            else if (pType == MarketingEventType.AuthorizationSuccess)
	            {
                    dict.Add("pgsConnectSuccessfulCount", 1);
                }
                
	            return dict;
	        }

	        private Dictionary<string, object> CollectPGSConnectionEventParams(MarketingEventType pType)
	        {
	            return CollectPGSConnectionEventParams(pType, null);
	        }

	        private void SendPGSAccessTokenExpiredEvent()
	        {
                _analytics.SendGameEvent("pgsAccessTokenExpired");
            }

            private void SendAppsflyerConnectSucceededEvent()
            {
                //Send AppsFlyer connection success event
                if (_appsFlyerTracking != null && _appsFlyerTracking.Enabled)
                {
                    _userManager.GetLocalUser().Wait(pLocalUser =>
                    {
                        if (pLocalUser != null)
                        {
                            pLocalUser.GetUserInfo().Wait(pLocalUserInfo =>
                            {
                                if (pLocalUserInfo != null)
                                {
                                    _appsFlyerTracking.SetCustomerId(pLocalUserInfo.UserId);
                                    // The connect source is sent as its name string, appswitch or
                                    // weblogin.
                                    _appsFlyerTracking.TrackEvent("pgsConnectSucceeded", GetConnectSource().ToString());
                                }
                            });
                        }
                    });
                }
            }

	        /// <summary>
	        /// Runs on every application unpause through the Timer hook. The contact lookup and the
	        /// user-info fetches are asynchronous, so the event goes out later, from the
	        /// WaitMultiple callback.
	        /// </summary>
	        internal void SendPGSGameStartedEvent()
	        {
	            // While not authorized nothing is sent, so unpausing while signed out produces no
	            // pgsGameStarted.
	            if (_connect.IsAuthorized)
	            {
	                _userManager.GetLocalUserContacts().Wait(pUserContacts =>
	                {
	                    if (pUserContacts != null)
	                    {
	                        // One user-info request is started per contact, and WaitMultiple hands
	                        // the collected results to the callback below.
	                        List<Async<UserInfo>> userInfos = new List<Async<UserInfo>>();
	                        for (int i = 0; i < pUserContacts.Count; i++)
	                            userInfos.Add(pUserContacts[i].GetUserInfo());

	                        Async.WaitMultiple(userInfos, pContactInfos =>
	                        {
	                            if (pContactInfos != null)
	                            {
	                                int userFirstConnectedCount = 0;
	                                for (int i = 0; i < pContactInfos.Count; i++)
	                                {
	                                    // Only contacts with a FirstConnectedUTC value are
	                                    // counted; five contacts of which two have one give
	                                    // pgsFriends 2.
	                                    if(pContactInfos[i].FirstConnectedUTC.HasValue)
	                                        userFirstConnectedCount++;
	                                }

	                                Dictionary<string,object> pgsGameStartedDict = new Dictionary<string,object>();
	                                pgsGameStartedDict.Add("pgsFriends", userFirstConnectedCount);

	                                _analytics.SendGameEvent("pgsGameStarted", pgsGameStartedDict);
	                            }
	                        });
	                    }
	                });
	            }
	        }

            /// <summary>
            /// Chooses appswitch when the client is reported installed and weblogin otherwise.
            /// </summary>
            private ConnectSource GetConnectSource()
            {
                ConnectSource source = ConnectSource.weblogin;
                if (_connect.IsClientInstalled)
                {
                    source = ConnectSource.appswitch;
                }
                else
                {
                    source = ConnectSource.weblogin;
                }

                return source;
            }

            /// <summary>
            /// Returns a dictionary of params required for Authorization Events
            /// </summary>
	        private Dictionary<string, object> GetAuthorizationEventParams()
            {
                ConnectSource source = GetConnectSource();

                Dictionary<string, object> paramsDictionary = new Dictionary<string, object>();
	            // Here the source is stored as the enum value itself, whereas the connection event
	            // stores its ToString name.
	            paramsDictionary.Add("pgsConnectSource", source);
	            // Adds the name of the currently loaded scene.
	            paramsDictionary.Add("pgsSceneName", Application.loadedLevelName);

                return paramsDictionary;
	        }
	    }
	}
}
