/*
 * Holds the relative service paths and web page paths used to build request URLs, and builds query
 * strings for the login, simple signup and upgrade pages. Each query string is filled from a
 * format string, with "&url_suffix=" appended only for a non-empty suffix. No value is
 * URL-encoded.
 */
namespace Quaravel
{
    class PathConfiguration
    {
		/// <summary>
		/// Relative paths with no leading slash. The REST paths can be changed through setters, but
		/// the three web page paths are read-only.
		/// </summary>
		private string _authPath = "auth";
		private string _subscriberPath = "resource/subscriber";
		private string _leaderboardPath = "v2/resource/leaderboard";
        private string _achievementPath = "v2/resource/achievement";
        private string _groupPath = "resource/group";
		private string _paymentPath = "v2/resource/payment";
        private string _webLoginPath = "Connect/jsf/auth/login.xhtml";
        /// <summary>
        /// {0} takes the client id; the upgrade format also takes the access token as {1}.
        /// </summary>
        private string _webLoginQueryFormat = "client_id={0}";
        private string _simpleSignupPath = "Connect/jsf/auth/simplesignup.xhtml";
        private string _simpleSignupQueryFormat = "client_id={0}";
        private string _simpleSignupUpgradePath = "Connect/jsf/auth/upgradeaccount.xhtml";
        private string _simpleSignupUpgradeQueryFormat = "client_id={0}&access_token={1}";

		public string AuthPath
		{
			get { return _authPath; }
			internal set	
			{ _authPath = value; }
		}

		public string SubscriberPath
		{
			get { return _subscriberPath; }
			internal set
			{ _subscriberPath = value; }
		}

		public string LeaderboardPath
		{
			get { return _leaderboardPath; }
			internal set
			{ _leaderboardPath = value; }
		}

		public string AchievementPath
		{
			get { return _achievementPath; }
			set { _achievementPath = value; }
		}

        public string GroupPath
        {
            get { return _groupPath; }
            internal set
            { _groupPath = value; }
        }

		public string PaymentPath
		{
			get { return _paymentPath; }
			internal set
			{ _paymentPath = value; }
		}

        public string WebLoginPath
        {
            get { return _webLoginPath; }
        }

        public string SimpleSignupPath
        {
            get { return _simpleSignupPath; }
        }

        public string SimpleSignupUpgradePath
        {
            get { return _simpleSignupUpgradePath; }
        }

        /// <summary>
        /// Example: client id "abc" with suffix "x" gives "client_id=abc&amp;url_suffix=x". A null
        /// or empty suffix gives "client_id=abc".
        /// </summary>
        public string GenerateWebLoginQueryParameters(string pClientId, string pUrlSuffix)
        {
            var urlSuffix = string.Format(_webLoginQueryFormat, pClientId);
            if (!string.IsNullOrEmpty(pUrlSuffix))
            {
                urlSuffix += "&url_suffix=" + pUrlSuffix;
            }

            return urlSuffix;
        }

        /// <summary>
        /// Same shape as the web login query string, filled from the simple signup format.
        /// </summary>
        public string GenerateSimpleSignupQueryParameters(string pClientId, string pUrlSuffix)
        {
            var urlSuffix = string.Format(_simpleSignupQueryFormat, pClientId);
            if (!string.IsNullOrEmpty(pUrlSuffix))
            {
                urlSuffix += "&url_suffix=" + pUrlSuffix;
            }
            return urlSuffix;
        }

        /// <summary>
        /// Example: client id "abc", token "t" and suffix "x" give
        /// "client_id=abc&amp;access_token=t&amp;url_suffix=x". The token is inserted as given.
        /// </summary>
        public string GenerateSimpleSignupUpgradeQueryParameters(string pClientId, string pAccessToken, string pUrlSuffix)
        {
            var urlSuffix = string.Format(_simpleSignupUpgradeQueryFormat, pClientId, pAccessToken);
            if (!string.IsNullOrEmpty(pUrlSuffix))
            {
                urlSuffix += "&url_suffix=" + pUrlSuffix;
            }
            return urlSuffix;
        }
    }
}
