/*
 * Implements the Facebook service on Android by driving the Prime31 FacebookAndroid plugin and
 * turning its global events into the base class's OnAuthorized and OnSessionEnded calls.
 * Initialize must run first: it stores the app id and both permission sets and subscribes to the
 * plugin events. Authorize chains a read-permission login and a publish-permission reauthorization
 * through handlers on Authorized that remove themselves, and ShowPostDialog depends on the session
 * this produces.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using Prime31;


namespace EVDAFEN {

    public class AndroidFacebookManager : FacebookManager {

        public override void Initialize(string pAppId, string[] pReadPermissions, string[] pPublishPermissions) {
            ApplicationId = pAppId;
            ReadPermissions = pReadPermissions;
            PublishPermissions = pPublishPermissions;

            // Each call to Initialize adds another set of subscriptions, so calling it twice makes
            // each plugin event run its handler twice.
            global::FacebookManager.dialogFailedEvent += OnDialogFailed;
            global::FacebookManager.loginFailedEvent += OnLoginFailed;
            global::FacebookManager.reauthorizationFailedEvent += OnReauthorizationFailed;
            global::FacebookManager.reauthorizationSucceededEvent += OnReauthorizationSucceeded;
            global::FacebookManager.sessionOpenedEvent += OnSessionOpened;

            FacebookAndroid.init();

            IsAvailable = true;
        }

        public override void Authorize(Action pCallback) {
            // When every read and publish permission is already granted, the callback runs
            // synchronously and no plugin call is made.
            if( HasPermissions(ReadPermissions.Concatenate(PublishPermissions)) ) {
                Debug.Log("Facebook: already have all permissions");

                if( pCallback != null ) {
                    pCallback();
                }

                return;
            }

            // This is the final-step handler. It unsubscribes itself so it fires once, then calls
            // pCallback whatever the cancel flag is, so the caller learns that the flow ended but
            // not whether publish permissions were granted.
            Action<bool> callbackWrapper = null;
            if( pCallback != null ) {
                callbackWrapper = ( pWasCancelled ) => {
                    Authorized -= callbackWrapper;
                    pCallback();
                };
            }

            // The variable is declared before it is assigned so that the lambda can remove itself
            // from Authorized. If the read step was not cancelled, it hands over to
            // callbackWrapper and requests publish permissions. On cancellation it calls pCallback
            // directly, because callbackWrapper was never subscribed.
            Action<bool> stepTwoWrapper = null;
            stepTwoWrapper = ( pWasCancelled ) => {
                Authorized -= stepTwoWrapper;

                if( !pWasCancelled ) {
                    if( callbackWrapper != null ) {
                        Authorized += callbackWrapper;
                    }

                    Debug.Log("Facebook: reauthorizing with publish permissions");

                    FacebookAndroid.reauthorizeWithPublishPermissions(PublishPermissions, FacebookSessionDefaultAudience.FRIENDS);
                }
                else {
                    Debug.Log("Facebook: canceled login");

                    if( pCallback != null ) {
                        pCallback();
                    }
                }
            };

            // There are three routes. A live session with read permissions goes straight to the
            // publish step. A live session without them reauthorizes for read first. No session
            // means a read-permission login first. The last two routes continue through
            // stepTwoWrapper.
            if( FacebookAndroid.isSessionValid() ) {
                if( HasPermissions(ReadPermissions) ) {
                    Debug.Log("Facebook: session already started, already have read permissions, reauthorizing with publish permissions");

                    if( callbackWrapper != null ) {
                        Authorized += callbackWrapper;
                    }

                    FacebookAndroid.reauthorizeWithPublishPermissions(PublishPermissions, FacebookSessionDefaultAudience.FRIENDS);
                }
                else {
                    Debug.Log("Facebook: session already started, reauthorizing with read permissions");

                    Authorized += stepTwoWrapper;

                    FacebookAndroid.reauthorizeWithReadPermissions(ReadPermissions);
                }
            }
            else {
                Debug.Log("Facebook: logging in with read permissions");
                Authorized += stepTwoWrapper;

                FacebookAndroid.loginWithReadPermissions(ReadPermissions);
            }
        }

        public override void EndSession() {
            if( FacebookAndroid.isSessionValid() ) {
                FacebookAndroid.logout();
            }

            OnSessionEnded();
        }

        /// <summary>
        /// Only the exact uppercase strings POST and GET are accepted; any other method logs an
        /// error and returns without calling pCallback.
        /// </summary>
        protected override void GraphRequest(string pPath, string pMethod, Dictionary<string, object> pParameters, Action<object> pCallback) {
            HTTPVerb requestVerb;

            if( pMethod == "POST" ) {
                requestVerb = HTTPVerb.POST;
            }
            else if( pMethod == "GET" ) {
                requestVerb = HTTPVerb.GET;
            }
            else {
                Debug.LogError("Unrecognizable graph request method \"" + pMethod + "\"");
                return;
            }

            // The plugin's string argument is dropped, and the caller receives only the result
            // object.
            Facebook.instance.graphRequest(pPath, requestVerb, pParameters, delegate(string s, object obj) {
                if( pCallback != null ) {
                    pCallback(obj);
                }
            });
        }

        public override bool CanUseNativeComposer {
            get {
                return false;
            }
        }

        protected override void ShowNativeComposer(string pText) {
            Debug.LogWarning("Native composer not supported on Android");
        }

        protected override void ShowNativeComposer(string pText, string pImagePath, string pLinkURL) {
            Debug.LogWarning("Native composer not supported on Android");
        }

        public override List<string> GrantedPermissions {
            get {
                List<string> perms = new List<string>();
                // Returns an empty list when no session is open, and any entry that is not a
                // string becomes null through the as cast.
                if( FacebookAndroid.isSessionValid() ) {
                    foreach(var _p in FacebookAndroid.getSessionPermissions() ) {
                        perms.Add(_p as string);
                    }
                }
                return perms;
            }
        }

        public override void ShowPostDialog(string pTitle, string pCaption, string pMessage, string pLinkURL, string pPictureURL) {
            // Without a session it authorizes first and retries only if a session now exists, so a
            // cancelled login ends the attempt instead of looping.
            if( FacebookAndroid.isSessionValid() ) {
                string dialog = "feed";
                Dictionary<string, string> postParameters = new Dictionary<string, string>();
                postParameters.Add("app_id", ApplicationId);
                postParameters.Add("link", pLinkURL);
                postParameters.Add("picture", pPictureURL);
                postParameters.Add("name", pTitle);
                postParameters.Add("caption", pCaption);
                postParameters.Add("description", pMessage);

                FacebookAndroid.showDialog(dialog, postParameters);
            }
            else {
                Authorize(() => {
                    if( FacebookAndroid.isSessionValid() ) {
                        ShowPostDialog(pTitle, pCaption, pMessage, pLinkURL, pPictureURL);
                    }

                });
            }
        }

        /// <summary>
        /// UpdateUserID runs before OnAuthorized, so any handler triggered by the authorization
        /// signal runs after the update.
        /// </summary>
        private void OnSessionOpened() {
            UpdateUserID();

            Debug.Log(string.Format("Facebook: Authorized. Permissions: {0}",
                                    string.Join(", ", GrantedPermissions.ToArray())));

            OnAuthorized(false);
        }

        /// <summary>
        /// A failed login logs out before signalling true, the flag that the Authorize wrappers
        /// treat as a cancellation.
        /// </summary>
        private void OnLoginFailed(string pReason) {
            Debug.LogError("Facebook login failed: " + pReason);

            FacebookAndroid.logout();

            OnAuthorized(true);
        }

        private void OnReauthorizationSucceeded() {
            Debug.Log(string.Format("Facebook: Reauthorized. Permissions: {0}", string.Join(", ", GrantedPermissions.ToArray())));

            OnAuthorized(false);
        }

        /// <summary>
        /// Here the failure signal goes out before the logout, the reverse of the order in
        /// OnLoginFailed.
        /// </summary>
        private void OnReauthorizationFailed(string pReason) {
            Debug.LogError("Facebook reauthorization failed: " + pReason);

            OnAuthorized(true);

            FacebookAndroid.logout();
        }

        /// <summary>
        /// Dialog failures are only logged, and nothing is signalled to callers.
        /// </summary>
        private void OnDialogFailed(string pReason) {
            Debug.LogError("Facebook dialog failed: " + pReason);
        }

    }

}
