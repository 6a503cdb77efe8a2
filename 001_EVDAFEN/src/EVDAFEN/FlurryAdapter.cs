/*
 * Gives analytics calls one shared entry point whose session follows the application's lifecycle.
 * The lazily created instance subscribes to qualeVex pause/resume and quit events in its
 * constructor, then treats itself as resumed, so a session starts as soon as Instance is first
 * read. On every resume, the API key is looked up again from the FlurryApiKey build variable and
 * passed to OnStartSession, which stores it. Pauses and quit end the session. Subclasses supply
 * every provider call through the abstract members.
 */
using System.Collections.Generic;
using UnityEngine;

namespace EVDAFEN
{
    public abstract class FlurryAdapter
    {
        protected FlurryAdapter()
        {
            qualeVex.ApplicationPausedOrResumed += OnPaused;
            qualeVex.ApplicationQuit += OnQuit;
            // The handlers only fire on later lifecycle changes, so this call starts the first
            // session by hand while the object is still being constructed.
            OnPaused(false);
        }
        
        #region Instance
        
        public static FlurryAdapter Instance
        {
            get
            {
                if (_instance == null)
                {
                    // The first read fixes the concrete type, and later reads return the same
                    // object.
                    _instance = new FlurryAdapterAndroid();
                }
                return _instance;
            }
        }

        #endregion
        
        private string _apiKey = string.Empty;

        protected void OnPaused(bool paused)
        {
            if (!paused)
            {
                string apiKey;
                // A missing variable only logs an error. No session starts, and _apiKey keeps its
                // previous value, which is empty on the first run.
                if (qualeVex.BuildVariables.TryGetNamed("FlurryApiKey", out apiKey))
                { OnStartSession(apiKey); }
                else
                { Debug.LogError("Flurry was initialized, but no API key is set; please create a build variable named FlurryApiKey"); }
            }
            else
            { OnEndSession(); }
        }

        protected void OnQuit()
        {
            OnEndSession();
        }
        
        /// <summary>
        /// Restarts a session with the key stored by the last OnStartSession(string). It does
        /// nothing until a key has been stored.
        /// </summary>
        public void OnStartSession()
        {
            if (string.IsNullOrEmpty(_apiKey))
            { return; }
            OnStartSession(_apiKey);
        }
        
        #region Abstract methods
        
        public abstract void AcceptOffer(long pOfferId);
        public abstract void AddUserCookie(string pKey, string pValue);
        public abstract void ClearUserCookies();
        public abstract void DestroyBanner();
        public abstract void EndTimedEvent(string pEventName);
        public abstract float GetScreenDensity();
        public abstract void LaunchCatalogOnBannerClicked(bool pShouldLaunch);
        public abstract void LogEvent(string pLogEvent);
        public abstract void LogEvent(string pLogEvent, Dictionary<string, string> pParameters);
        public abstract void LogEvent(string pLogEvent, Dictionary<string, string> pParameters, bool pIsTimed);
        public abstract void LogEvent(string pLogEvent, bool pIsTimed);
        public abstract void OnEndSession();
        public abstract void OnError(string pErrorId, string pMessage, string pErrorClass);
        public abstract void OnPageView();
        public abstract void OpenCatalog(string pHookName);
        public abstract void RemoveOffer(long pOfferId);
        public abstract void SetAge(int pAge);
        public abstract void SetContinueSessionMillis(int pMilliseconds);
        public abstract void SetDefaultNoAdsMessage(string pMessage);
        public abstract void SetLogEnabled(bool pEnabled);
        public abstract void ShowBanner(string pHookName, int pLeftMargin, int pTopMargin);

        #endregion

        #region Virtual methods

        /// <summary>
        /// Overrides must call this base so that the parameterless OnStartSession can reuse the
        /// key.
        /// </summary>
        public virtual void OnStartSession(string pApiKey)
        {
            _apiKey = pApiKey;
        }

        #endregion
        
        #region Fields

        private static GameObject _gameObject;
        private static FlurryAdapter _instance;

        #endregion
    }
}
