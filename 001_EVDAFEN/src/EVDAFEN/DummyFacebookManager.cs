/*
 * Implements the Facebook service with no platform calls. Initialize only records the app id and
 * both permission sets, and Authorize and GraphRequest call back immediately, with a null graph
 * result. The composer and the post dialog do nothing, and no permissions are reported.
 */
using System.Collections.Generic;
using System;

namespace EVDAFEN {

    public class DummyFacebookManager : FacebookManager {
        public override void Initialize(string pAppId, string[] pReadPermissions, string[] pPublishPermissions) {
            ApplicationId = pAppId;
            ReadPermissions = pReadPermissions;
            PublishPermissions = pPublishPermissions;
        }

        public override void Authorize(Action pCallback) {
            if( pCallback != null ) {
                pCallback();
            }
        }

        public override void EndSession() {

        }


        protected override void GraphRequest(string pPath, string pMethod, Dictionary<string, object> pParameters, Action<object> pCallback) {
            // Callers always receive a null result object, so response handlers need to handle
            // null.
            if( pCallback != null ) {
                pCallback(null);
            }
        }

        public override bool CanUseNativeComposer {
            get { return false; }
        }

        protected override void ShowNativeComposer(string pText) {
        }

        protected override void ShowNativeComposer(string pText, string pImagePath, string pLinkURL) {
        }

        public override void ShowPostDialog(string pTitle, string pCaption, string pMessage, string pLinkURL, string pPictureURL) {
        }

        public override List<string> GrantedPermissions {
            // Returns a new empty list on each access, so callers may modify it without affecting
            // later reads.
            get { return new List<string>(); }
        }

    }

}
