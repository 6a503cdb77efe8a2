/*
 * Describes a backend endpoint as a host name, URI scheme and port plus per-resource sub-paths;
 * the path properties read and write through to a separate PathConfiguration object. Three lazily
 * created shared instances give production, development and test presets that differ only in host
 * name. The older ...Url properties forward to the matching ...Path properties. The public
 * constructor fills every value at once, while the private one only creates the PathConfiguration
 * so the presets can assign properties afterwards.
 */
using System;

namespace Quaravel
{
	public class HostConfiguration
	{
        /// <summary>
        /// These field defaults are overwritten by the preset getters and by the public
        /// constructor.
        /// </summary>
        public string Host = null;
        public string UriScheme = "https";
        public int Port = 443;
		
		private static HostConfiguration _productionHost = null;
		
		public static HostConfiguration ProductionHost
		{
			get
			{
				// Built on first access and then cached, so every caller gets the same shared
				// object, and changing a field on it changes it for all callers. The path
				// assignments below depend on the private constructor having created
				// _pathConfiguration.
				if( _productionHost == null )
				{
					_productionHost = new HostConfiguration();
					// Base host
					_productionHost.Host = "api.backend.example"; 
					_productionHost.AuthPath = "auth";
					// Sub-paths
					_productionHost.SubscriberPath = "resource/subscriber";
					_productionHost.LeaderboardPath = "v2/resource/leaderboard";
					_productionHost.AchievementPath = "v2/resource/achievement";
					_productionHost.GroupPath = "resource/group";
					_productionHost.PaymentPath = "v2/resource/payment"; 
					// Supporting options
					_productionHost.UriScheme = "https";
					_productionHost.Port = 443;
				}
				return _productionHost;
			}
		}
		
		private static HostConfiguration _developmentHost = null;
		
		public static HostConfiguration DevelopmentHost
		{
			get
			{
				// Same lazy pattern as ProductionHost; only the Host value differs.
				if( _developmentHost == null )
				{
					_developmentHost = new HostConfiguration();
					// Base host
					_developmentHost.Host = "dev.backend.example"; 
					_developmentHost.AuthPath = "auth";
					// Sub-paths
					_developmentHost.SubscriberPath = "resource/subscriber";
					_developmentHost.LeaderboardPath = "v2/resource/leaderboard";
					_developmentHost.AchievementPath = "v2/resource/achievement";
					_developmentHost.GroupPath = "resource/group";
					_developmentHost.PaymentPath = "v2/resource/payment";
					// Supporting options
					_developmentHost.UriScheme = "https";
					_developmentHost.Port = 443;
				}
				return _developmentHost;
			}
		}
		
		private static HostConfiguration _testHost = null;
		
		public static HostConfiguration TestHost
		{
			get
			{
				// Same lazy pattern as ProductionHost; only the Host value differs.
				if( _testHost == null )
				{
					_testHost = new HostConfiguration();
					// Base host
					_testHost.Host = "test.backend.example"; 
					_testHost.AuthPath = "auth";
					// Sub-paths
					_testHost.SubscriberPath = "resource/subscriber";
					_testHost.LeaderboardPath = "v2/resource/leaderboard";
					_testHost.AchievementPath = "v2/resource/achievement";
					_testHost.GroupPath = "resource/group";
					_testHost.PaymentPath = "v2/resource/payment";
					// Supporting options
					_testHost.UriScheme = "https";
					_testHost.Port = 443;
				}
				return _testHost;
			}
		}
		
		
		/// <summary>
		/// Both constructors create this object, so the path properties can dereference it without
		/// a null check.
		/// </summary>
		private PathConfiguration _pathConfiguration;
		internal PathConfiguration PathConfiguration
		{
			get
			{
				return _pathConfiguration;
			}
		}
		
				
		/// <summary>
		/// Each obsolete ...Url property uses the same storage as its ...Path counterpart, so the
		/// old and new names always agree.
		/// </summary>
		[Obsolete( "Use AuthPath" )]
		public string AuthUrl
		{
			get
			{
				return AuthPath;
			}
			set
			{
				AuthPath = value;
			}
		}
		
		[Obsolete( "Use SubscriberPath" )]
		public string SubscriberUrl
		{
			get
			{
				return SubscriberPath;
			}
			set
			{
				SubscriberPath = value;
			}
		}
		
		[Obsolete( "Use LeaderboardPath" )]
		public string LeaderboardUrl
		{
			get
			{
				return LeaderboardPath;
			}
			set
			{
				LeaderboardPath = value;
			}
		}
		
		[Obsolete( "Use AchievementPath" )]
		public string AchievementUrl
		{
			get
			{
				return AchievementPath;
			}
			set
			{
				AchievementPath = value;
			}
		}
		
		[Obsolete( "Use GroupPath" )]
		public string GroupUrl
		{
			get
			{
				return GroupPath;
			}
			set
			{
				GroupPath = value;
			}
		}
		
		[Obsolete( "Use PaymentPath" )]
		public string PaymentUrl
		{
			get
			{
				return PaymentPath;
			}
			set
			{
				PaymentPath = value;
			}
		}
		
		public string AuthPath
		{
			get
			{
				return _pathConfiguration.AuthPath;
			}
			set
			{
				_pathConfiguration.AuthPath = value;
			}
		}
		
		public string SubscriberPath
		{
			get
			{
				return _pathConfiguration.SubscriberPath;
			}
			set
			{
				_pathConfiguration.SubscriberPath = value;
			}
		}
		
		public string LeaderboardPath
		{
			get
			{
				return _pathConfiguration.LeaderboardPath;
			}
			set
			{
				_pathConfiguration.LeaderboardPath = value;
			}
		}
		
		public string AchievementPath
		{
			get
			{
				return _pathConfiguration.AchievementPath;
			}
			set
			{
				_pathConfiguration.AchievementPath = value;
			}
		}
		
		public string GroupPath
		{
			get
			{
				return _pathConfiguration.GroupPath;
			}
			set
			{
				_pathConfiguration.GroupPath = value;
			}
		}
		
		public string PaymentPath
		{
			get
			{
				return _pathConfiguration.PaymentPath;
			}
			set
			{
				_pathConfiguration.PaymentPath = value;
			}
		}

        public HostConfiguration( string pHost, string pAuthPath, string pSubscriberPath, string pLeaderboardPath, string pAchievementPath, 
                                  string pGroupPath, string pPaymentPath, string pUriScheme, int pPort )
        {
			// Created first, because the path assignments below write into it.
			_pathConfiguration = new PathConfiguration();
			
			Host = pHost;

            UriScheme = pUriScheme;
			Port = pPort;
			
			_pathConfiguration.AuthPath = pAuthPath;
			_pathConfiguration.SubscriberPath = pSubscriberPath;
			_pathConfiguration.LeaderboardPath = pLeaderboardPath;
			_pathConfiguration.AchievementPath = pAchievementPath;
			_pathConfiguration.GroupPath = pGroupPath;
			_pathConfiguration.PaymentPath = pPaymentPath;
        }
		
	    /// <summary>
	    /// Leaves Host null, UriScheme "https" and Port 443 from the field defaults. Being private,
	    /// it is reached only through the preset getters.
	    /// </summary>
	    private HostConfiguration()
        {
			_pathConfiguration = new PathConfiguration();
        }
	}
}
