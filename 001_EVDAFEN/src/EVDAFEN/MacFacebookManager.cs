/*
 * Fills the Facebook service contract for OS X with inert members. Initialize only logs an error
 * and stores nothing, every other method is empty, no permissions are reported, and the native
 * composer is unavailable.
 */
using System.Collections.Generic;
using System;
using UnityEngine;


namespace EVDAFEN {

    public class MacFacebookManager : FacebookManager {
        public override void Initialize(string pAppId, string[] pReadPermissions, string[] pPublishPermissions) {
            Debug.LogError("This Facebook manager cannot be used on this platform. This is the OSX manager.");
        }

        /// <summary>
        /// pCallback is never called, so callers waiting on authorization do not resume.
        /// </summary>
        public override void Authorize(Action pCallback) {
        }

        public override void EndSession() {
        }

        public override void ShowPostDialog(string pTitle, string pCaption, string pMessage, string pLinkURL, string pPictureURL) {
        }


        public override List<string> GrantedPermissions {
            get {
                return new List<string>();
            }
        }

        /// <summary>
        /// pCallback is not called here, unlike in the dummy manager, which reports a null result.
        /// </summary>
        protected override void GraphRequest(string pPath, string pMethod, Dictionary<string, object> pParameters, Action<object> pCallback) {
        }

        protected override void ShowNativeComposer(string pText) {
        }

        protected override void ShowNativeComposer(string pText, string pImagePath, string pLinkURL) {
        }

        public override bool CanUseNativeComposer {
            get {
                return false;
            }
        }

    }

}
