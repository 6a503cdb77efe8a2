namespace EVDAFEN
{
	/// <summary>
	/// Remotely tunable settings; the constructor applies Clear's defaults.
	/// </summary>
	public class LiveSettings
	{
		public string			ABCohort;
		public string			CrossPromoURL;				// path to the crosspromo banner
		public bool				IsEveryplayEnabled;			// Enables everyplay system general
		public bool				IsFacebookConnectEnabled;	// Enables the 'connect to facebook login' button
		public bool				IsFacebookSharingEnabled;	// Enables facebook sharing of highscores
		public bool				IsTwitterSharingEnabled;	// enables twitter sharing of highscores
		public bool				IsVungleRescueEnabled;		// Enables Vungle Rescue Ad Offers
		public bool				IsPostgameBannersEnabled;	// Enables System for the Crosspromo Banner
		public int				MaxRescues;
		public float			RescueTimer;				// After how many second the client does timeout
		public bool				AllowOfflinePlay;			// set to false to make network mandatory to play at all
		
		public AdSpotSettings	PostgameAdSettings;
		public AdSpotSettings	AdBlockReminderSettings;
		public bool IsVunglePostgameEnabled; //Enabled Postgame Ads
		public bool IsFallbackPostgameEnabled; //Enabled EVDAFEN Fallback Postgame Ads
		public float PostgameFallbackChance; //Chance of fallback Postgame Ads
		
		public LiveSettings() { Clear(); }
		
		/// <summary>
		/// Resets only these fields. The cohort, URL, ad spot settings, banner and postgame fields
		/// keep their values.
		/// </summary>
		public void Clear()
		{
			IsEveryplayEnabled = true;
			IsFacebookConnectEnabled = true;
			IsFacebookSharingEnabled = true;
			IsTwitterSharingEnabled = true;
			IsVungleRescueEnabled = true;
			MaxRescues = 1;
			RescueTimer = 4f;
			AllowOfflinePlay = true;
		}
		
		public void Serialize(SimpleJSerializer s)
		{
			s
			.Serialize("ab_cohort",ref ABCohort)
			.Serialize("crosspromo_url",ref CrossPromoURL)
			.Serialize("everyplay_enabled",ref IsEveryplayEnabled)
			.Serialize("fbconnect_enabled",ref IsFacebookConnectEnabled)
			.Serialize("fbshare_enabled",ref IsFacebookSharingEnabled)
			.Serialize("twitter_enabled",ref IsTwitterSharingEnabled)
			.Serialize("vungle_rescue_enabled",ref IsVungleRescueEnabled)
			.Serialize("postgame_banners_enabled", ref IsPostgameBannersEnabled)
			.Serialize("max_rescues",ref MaxRescues)
			.Serialize("rescue_timer",ref RescueTimer)
			.Serialize("vungle_postgame_enabled",ref IsVunglePostgameEnabled)	//Make sure updated on server
			.Serialize("fallback_postgame_enabled",ref IsFallbackPostgameEnabled)	//Make sure updated on server
			.Serialize ("allow_offline_play",ref AllowOfflinePlay)
			.Serialize("postgame_fallback_chance",ref PostgameFallbackChance)	//Make sure updated on server
			;
			// Calling Serialize directly on the struct fields updates them in place, because no
			// copy is taken.
			PostgameAdSettings.Serialize(s.GetChildSerializer("postgame_ads"));
			AdBlockReminderSettings.Serialize(s.GetChildSerializer("postgame_adblock"));
		}
		public static LiveSettings Instance { get{ return LiveSettingsManager.Instance.Settings; } }
		
		
		public struct AdSpotSettings
		{
			public int		First;		// first interstitial on showtimes
			public int		Interval;	// after how many plays another interstitial shall be displayed
			
			internal void Serialize(SimpleJSerializer s)
			{
				s.Serialize("first",ref First);
				s.Serialize("interval",ref Interval);
			}
			
			/// <summary>
			/// With First 3 and Interval 5 this is true at 3, 8, 13 and so on. Counters below First
			/// are false, and an Interval of 0 or less disables the spot.
			/// </summary>
			public bool Check(int pCounter)
			{
				return Interval>0 && pCounter>=First && (pCounter-First)%Interval==0;
			}
		}
	}
}
