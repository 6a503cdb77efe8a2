/*
 * Starts a web-view signup upgrade through a native iOS function and returns an Async that
 * completes from the shared message handler's UpgradeResult event. Each instance subscribes in its
 * constructor and unsubscribes in Clear, because the static handler is shared and outlives it. A
 * call while a request is pending returns that same Async. If the native side reports it did not
 * start, the caller gets an Async already completed with Failed and nothing is kept pending, so a
 * later call can try again.
 */
using System.Runtime.InteropServices;
using UnityEngine;

namespace Quaravel {
    class IOSSimpleSignupUpgrade : ISimpleSignupUpgrade {
        private static IPhoneMessageHandler _msgHandler;

        private HostConfiguration _hostConfiguration;

        private Async<SimpleSignupUpgradeResult> _resultAsync;

        public IOSSimpleSignupUpgrade(HostConfiguration pHostConfiguration) {
            Initialize(pHostConfiguration);
        }

        private static IPhoneMessageHandler GetMessageHandler() {
            if (_msgHandler == null) {
                _msgHandler = GameObjectManager.Get<IPhoneMessageHandler>();
            }
            return _msgHandler;
        }

        private void Initialize(HostConfiguration pHostConfiguration) {
            _hostConfiguration = pHostConfiguration;
            IPhoneMessageHandler iPhoneMessageHandler = GetMessageHandler();
            iPhoneMessageHandler.UpgradeResult += OnUpgradeResult;
        }

        internal void Clear() {
            if (_msgHandler != null) {
                _msgHandler.UpgradeResult -= OnUpgradeResult;
            }
        }

        public Async<SimpleSignupUpgradeResult> UpgradeUsingWebView(AccessToken pAccessToken, string pClientId, string pUrlSuffix) {
            if (_resultAsync != null) {
                return _resultAsync;
            }
            // The first argument is the method name the native side is told to call back.
            bool started = soldeNoSimpleSignupWebUpgrade("OnUpgradeResult", _hostConfiguration.PathConfiguration.SimpleSignupUpgradePath,
                _hostConfiguration.PathConfiguration.GenerateSimpleSignupUpgradeQueryParameters(pClientId, pAccessToken.TokenString, pUrlSuffix));

            Async<SimpleSignupUpgradeResult> resultAsync = new Async<SimpleSignupUpgradeResult>();
            if (started) {
                _resultAsync = resultAsync;
            } else {
                resultAsync.Complete(SimpleSignupUpgradeResult.Failed);
            }
            return resultAsync;
        }

        private void OnUpgradeResult(SimpleSignupUpgradeResult pResult) {
            if (_resultAsync != null) {
                Async<SimpleSignupUpgradeResult> resultAsync = _resultAsync;
                // Cleared before Complete so the next call starts a new request instead of
                // returning the finished Async.
                _resultAsync = null;
                resultAsync.Complete(pResult);
            }
        }

        #region ExternalMethods

        /// <summary>
        /// __Internal binds to a function linked statically into the iOS player.
        /// </summary>
        [DllImport("__Internal")]
        private static extern bool soldeNoSimpleSignupWebUpgrade(string callbackMethodName, string urlPath, string queryParameters);

        #endregion
    }
}
