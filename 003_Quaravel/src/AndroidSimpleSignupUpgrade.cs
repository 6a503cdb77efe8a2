/*
 * Starts a web-view signup upgrade on Android through a Java connector object. It returns an Async
 * that completes when the shared message handler raises UpgradeResult. The handler is static and
 * cached for all instances. Each instance subscribes in its constructor and unsubscribes in Clear.
 * A call made while a request is pending returns that same Async.
 */
using UnityEngine;

namespace Quaravel {
    class AndroidSimpleSignupUpgrade : ISimpleSignupUpgrade {
        private static AndroidMessageHandler _msgHandler;

        private HostConfiguration _hostConfiguration;

        private Async<SimpleSignupUpgradeResult> _resultAsync;

        private object _androidJavaConnector;

        public AndroidSimpleSignupUpgrade(HostConfiguration pHostConfiguration, object pAndroidJavaConnector) {
            Initialize(pHostConfiguration, pAndroidJavaConnector);
        }

        /// <summary>
        /// Resolves the handler lazily and only once. Off Android it stays null.
        /// </summary>
        private static AndroidMessageHandler GetMessageHandler() {
            if (_msgHandler == null && Application.platform == RuntimePlatform.Android) {
                _msgHandler = GameObjectManager.Get<AndroidMessageHandler>();
            }
            return _msgHandler;
        }

        private void Initialize(HostConfiguration pHostConfiguration, object pAndroidJavaConnector) {
            _hostConfiguration = pHostConfiguration;
            _androidJavaConnector = pAndroidJavaConnector;
            AndroidMessageHandler androidMessageHandler = GetMessageHandler();
            androidMessageHandler.UpgradeResult += OnUpgradeResult;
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

            // The Java method receives the upgrade path and a query string built from the client
            // id, token string and suffix. The pending Async is created only after this call.
            AndroidReflection.CallStatic(_androidJavaConnector, "simpleSignupWebUpgrade", new object[] { _hostConfiguration.PathConfiguration.SimpleSignupUpgradePath,
                _hostConfiguration.PathConfiguration.GenerateSimpleSignupUpgradeQueryParameters(pClientId, pAccessToken.TokenString, pUrlSuffix)});

            _resultAsync = new Async<SimpleSignupUpgradeResult>();
            return _resultAsync;
        }

        private void OnUpgradeResult(SimpleSignupUpgradeResult pResult) {
            if (_resultAsync != null) {
                Async<SimpleSignupUpgradeResult> resultAsync = _resultAsync;
                // Cleared before Complete so the next UpgradeUsingWebView call starts a new
                // request instead of returning the finished Async.
                _resultAsync = null;
                resultAsync.Complete(pResult);
            }
        }
    }
}
