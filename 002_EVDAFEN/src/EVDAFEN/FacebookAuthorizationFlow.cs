/*
 * Runs one Facebook connect attempt at a time and reports whether the player ended up with all
 * permissions, only basic information, or nothing. A static flag blocks overlapping calls; it is
 * cleared when Facebook is unavailable or when FacebookManager's Authorize callback runs. Each
 * outcome is logged as a metrics event; full success also refreshes friend scores, and partial
 * success shows a popup before the callback runs.
 */
using System;
using System.Collections.Generic;


namespace EVDAFEN
{
    public static class FacebookAuthorizationFlow
    {
        public enum AuthorizationResponse
        {
            NotAuthorized,
            PartiallyAuthorized,
            FullyAuthorized
        }

        static bool _isAuthorizing = false;
        public static bool IsAuthorizing {
            get {
                // Reports false whenever Facebook is unavailable, even while the flag is still
                // set.
                return IsAvailable && _isAuthorizing;
            }
        }

        public static bool IsAvailable {
            get {
                // Needs both the Facebook SDK and the live setting that enables Facebook connect.
                return FacebookManager.Instance.IsAvailable && LiveSettings.Instance.IsFacebookConnectEnabled;
            }
        }

        public static bool IsFullyAuthorized {
            get {
                return FacebookManager.Instance.HasAllPermissions;
            }
        }

        public static void Authorize(Action<AuthorizationResponse> pCallback)
        {
            // A second call while one is in progress is only logged; its callback is never
            // invoked.
            if (_isAuthorizing) {
                UnityEngine.Debug.LogWarning("Already authorizing");
                return;
            }
            _isAuthorizing = true;
           
            if ( !IsAvailable )
            {
                UnityEngine.Debug.Log("Facebook is not available");
                
                // In this branch the callback runs synchronously, before Authorize returns.
                if ( pCallback != null )
                {
                    pCallback(AuthorizationResponse.NotAuthorized);
                }

                _isAuthorizing = false;
                return;
            }

            ItcMetrics.LogEvent( "FBConnectTry", ItcMetrics.StandardParams.Location );

            UnityEngine.Debug.Log("Authorizing with Facebook");
            FacebookManager.Instance.Authorize(delegate() {
                // The flag is cleared before the callback, so the callback may start a new
                // authorization.
                _isAuthorizing = false;

                if ( FacebookManager.Instance.HasAllPermissions )
                {
                    // The friend count sent is the number of score entries minus one, grouped by
                    // ItcMetrics.Segment.
                    ItcMetrics.LogEvent( "FBConnectSuccess", new Dictionary<string,string>() {
                        {"number_of_playing_friends", ItcMetrics.Segment( 10, 5, FacebookScoresManager.Instance.AllEntries.Count-1 ).ToString() }
                    },  ItcMetrics.StandardParams.Location );

                    
                    FacebookScoresManager.Instance.RefreshScores();
                    UnityEngine.Debug.Log("Authorized with Facebook");
                    
                    if ( pCallback != null )
                    {
                        pCallback(AuthorizationResponse.FullyAuthorized);
                    }
                }
                else if ( FacebookManager.Instance.HasBasicInformation ){
                    ItcMetrics.LogEvent( "FBConnectPartial", ItcMetrics.StandardParams.Location );
					LanguageManager lang = LanguageManager.Instance;
					PopupManager.Instance.ShowMessageWithButton(lang.GetText("facebook.auth_canceled.title"), lang.GetText("facebook.auth_canceled.text"), lang.GetText("gn.ok"), delegate(int button){
						// don't need to do anything here because doesn't matter what the user clicks
					});
                    
                    
                    if ( pCallback != null )
                    {
                        pCallback(AuthorizationResponse.PartiallyAuthorized);
                    }
                }
                else
                {
                    ItcMetrics.LogEvent( "FBConnectFail", ItcMetrics.StandardParams.Location );
                    if ( pCallback != null )
                    {
                        pCallback(AuthorizationResponse.NotAuthorized);
                    }
                }
            });
        }
    }
}
