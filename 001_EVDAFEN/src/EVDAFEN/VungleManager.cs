namespace EVDAFEN
{
	using System;
	using UnityEngine;

	/// <summary>
	/// Base for video-ad back ends. Derived classes call the protected On methods to log and raise
	/// AdStarted, AdViewed and AdEnded.
	/// </summary>
	public abstract class VungleManager 
	{
		public enum Gender
		{
			/// <summary>
			/// None is -1 so it stays apart from the 0 and 1 values.
			/// </summary>
			None = -1,
			Male = 0,
			Female = 1,
		}


		/// <summary>Invoked when a video ad has been viewed. First parameter is seconds viewed, second is seconds of ad length.</summary>
		public event System.Action<double, double> AdViewed;
		/// <summary>Invoked when a video ad is started/begins. </summary>
		public event System.Action AdStarted;
		/// <summary>Invoked when a video ad is completed/ends. </summary>
		public event System.Action AdEnded;


		private static VungleManager _instance = null;

		public static VungleManager Instance
		{
			get
			{
				if (_instance == null)
				{
					// _instance is private and assigned only here: the Android back end on Android,
					// else a VungleManagerIOS.
					_instance = Application.platform == RuntimePlatform.Android ? (VungleManager)new VungleManagerAndroid() : new VungleManagerIOS();
				}
				return _instance;
			}
		}


		/// <summary>Is Vungle available for use on this platform?</summary>
		public bool IsAvailable { get; protected set; }


		/// <summary>Initializes the SDK to use for displaying adverts. ("SDK")</summary>
		/// <param name="appId">The application ID for the application instance in the Vungle Dashboard.</param>
		public abstract void Initialize(string appId);


		/// <summary>Initializes the SDK to use for displaying adverts. ("SDK")</summary>
		/// <param name="appId">The application ID for the application instance in the Vungle Dashboard.</param>
		/// <param name="age">The age of the current user (used for targeting).</param>
		/// <param name="gender">The gender of the current user (used for targeting).</param>
		public abstract void Initialize(string appId, int age, Gender gender);


		/// <summary>Check if a video is available to display.</summary>
		public abstract bool IsVideoAvailable { get; }


		/// <summary>Set whether to play sound during video ads. Defaults to false.</summary>
		/// <param name="value">Whether to play sound during video ads.</param>
		public abstract bool IsSoundEnabled { get; set; }


		/// <summary>Displays an advert if one is cached and ready.</summary>
		public abstract void DisplayAdvert();


		/// <summary>Plays a Video advert which will give an opportunity for an in-game incentive.</summary>
		public abstract void DisplayIncentivizedAdvert(bool showCloseButton = false);


		/// <summary>
		/// Plays a Video advert which will give an opportunity for an in-game reward.
		/// Passing in a name will include that name in the V4VCComplete event made available to each subscriber.
		/// </summary>
		public abstract void DisplayIncentivizedAdvert(bool showCloseButton, string name);


		/// <summary>Invoke the Viewed event</summary>
		/// <param name="pSecondsSeen">Seconds viewed</param>
		/// <param name="pSecondsTotal">Total advertisement length in seconds</param>
		protected void OnAdViewed(double pSecondsSeen, double pSecondsTotal)
		{
			Debug.Log(string.Format("Ad viewed, saw {0:#.1}/{1:#.1}", pSecondsSeen, pSecondsTotal));
			// The log line is written even when no handler is attached. Handlers receive both
			// values unchanged.
			if (AdViewed != null)
			{
				AdViewed(pSecondsSeen, pSecondsTotal);
			}
		}


		/// <summary>Invoke the AdStarted event</summary>
		protected void OnAdStarted()
		{
			Debug.Log("Ad started");
			// Each On method logs first, then raises its event only if a handler is attached.
			if (AdStarted != null)
			{
				AdStarted();
			}
		}


		/// <summary>Invoke the AdEnded event</summary>
		protected void OnAdEnded()
		{
			Debug.Log("Ad ended");
			if (AdEnded != null)
			{
				AdEnded();
			}
		}
		
		/// <summary>Protected constructor to prevent direct instantiation</summary>
		protected VungleManager()
		{
		}
	}
}
