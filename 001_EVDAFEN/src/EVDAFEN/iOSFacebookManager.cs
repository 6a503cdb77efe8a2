/*
 * Fills the Facebook service contract on iOS with inert members. Initialize logs an
 * unsupported-platform error without storing the app id or permissions, and every other member
 * does nothing or returns defaults.
 */
using System.Collections.Generic;
using UnityEngine;
using System;


namespace EVDAFEN {

    public class iOSFacebookManager : FacebookManager {
        public override void Initialize(string pAppId, string[] pReadPermissions, string[] pPublishPermissions) {
            Debug.LogError("Unsupported platform");
        }

        /// <summary>
        /// pCallback is ignored, so code awaiting authorization never continues.
        /// </summary>
        public override void Authorize(Action pCallback) {

        }

        public override void EndSession() {
        }


        protected override void GraphRequest(string pPath, string pMethod, Dictionary<string, object> pParameters, Action<object> pCallback) {
        }

        public override bool CanUseNativeComposer {
            get {
                return false;
            }
        }

        public override void ShowPostDialog(string pTitle, string pCaption, string pMessage, string pLinkURL, string pPictureURL) {
        }

        protected override void ShowNativeComposer(string pText) {
        }

        protected override void ShowNativeComposer(string pText, string pImagePath, string pLinkURL) {
        }

        /// <summary>
        /// Returns a fresh empty list each time, without consulting any session.
        /// </summary>
        public override List<string> GrantedPermissions {
            get {
                List<string> perms = new List<string>();
                return perms;
            }
        }
    }

}
