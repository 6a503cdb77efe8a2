/*
 * Adapts the Inneractive Android plugin, reached through Unity's Java bridge, to AdManager for
 * banners. Initialize fetches the plugin's Java singleton and creates a persistent GameObject with
 * InneractiveMessageReceiver attached, passing that object's name to the plugin. Every other
 * method acts only when the plugin object exists. Off Android, or after a failed lookup, all calls
 * do nothing and no banner is reported ready.
 */
using System;
using UnityEngine;



namespace EVDAFEN {
    public class InneractiveAdManager : AdManager {
        private const string MessageReceiverName = "InneractiveMessageReceiver";

        private AndroidJavaObject _jcPlugin = null;

        public override void Initialize( string pAppId, string pAppSecret ) {
            if( Application.platform == RuntimePlatform.Android ) {
                AndroidJavaClass jcPluginClass = new AndroidJavaClass("com.belvotor.inneractive.InneractivePlugin");
                _jcPlugin = jcPluginClass.CallStatic<AndroidJavaObject>("instance");

                if( _jcPlugin == null ) {
                    Debug.LogError("Couldn't get inneractive plugin instance!");
                }
                else {
                    // The GameObject's name is the same MessageReceiverName passed to initialize
                    // below, and DontDestroyOnLoad keeps the receiver alive across scene loads.
                    GameObject msgReceiverGO = new GameObject(MessageReceiverName);
                    InneractiveMessageReceiver msgReceiver = msgReceiverGO.AddComponent<InneractiveMessageReceiver>();
                    GameObject.DontDestroyOnLoad(msgReceiver.gameObject);

                    _jcPlugin.Call("initialize", MessageReceiverName, pAppId);
                }
            }
        }

        /// <summary>
        /// pAdLocation is ignored by every banner method here, and the plugin calls take no
        /// location.
        /// </summary>
        public override void RemoveAd( string pAdLocation ) {
            if( _jcPlugin != null ) {
                _jcPlugin.Call("destroyBanner");
            }
        }

        public override void HideAd( string pAdLocation ) {
            if( _jcPlugin != null ) {
                _jcPlugin.Call("hideBanner");
            }
        }

        public override void UnhideAd( string pAdLocation ) {
            if( _jcPlugin != null ) {
                _jcPlugin.Call("unhideBanner");
            }
        }

        public override void PrepareAd( string pAdLocation, AdManager.AdType pType ) {
            if( pType == AdType.Banner && _jcPlugin != null ) {
                _jcPlugin.Call("prepareBanner");
            }
        }

        public override bool HasPreparedAd( string pAdLocation, AdManager.AdType pType ) {
            if( pType == AdType.Banner ) {
                if( _jcPlugin != null ) {
                    return _jcPlugin.Call<bool>("hasPreparedBanner");
                }
                else {
                    return false;
                }
            }
            else {
                // Fullscreen ads are not handled by this provider.
                return false;
            }
        }

        public override void ShowAd( string pAdLocation, AdManager.AdType pType, int pPosition, Action pOnClosed ) {
            if( pType == AdType.Banner ) {
                if( _jcPlugin != null ) {
                    // Unknown gender is sent as an empty string, Male as M and Female as F,
                    // together with the stored age.
                    string gender = string.Empty;
                    switch( _userDemographics.Gender ) {
                        case UserGender.Male:
                            gender = "M";
                            break;
                        case UserGender.Female:
                            gender = "F";
                            break;
                    }

                    _jcPlugin.Call("setUserDemographics", gender, _userDemographics.Age);
                    // Fullscreen requests are ignored, and pOnClosed is not called in this method.
                    _jcPlugin.Call("displayBanner", (int)pPosition);
                }
            }
        }

    }


    /// <summary>
    /// Attached to the object created in Initialize; both handlers only log and change no ad state.
    /// </summary>
    public class InneractiveMessageReceiver : MonoBehaviour {
        public void AdFailed() {
            Debug.LogError("Inneractive: Failed to load ad");
        }

        public void AdReceived() {
            Debug.Log("Inneractive: Loaded ad OK");
        }
    }
}
