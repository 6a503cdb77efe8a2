/*
 * Android ad manager that starts the Vungle SDK once and connects its ad events and the app's
 * pause and resume to it. Display, availability and sound calls reach VungleAndroid only after
 * initialization.
 */
namespace EVDAFEN {
	using UnityEngine;

	public class VungleManagerAndroid : VungleManager
	{
		private bool _initialized;
	
		public override void Initialize(string appId)
		{
			if( !_initialized )
			{
				IsAvailable = true;
				VungleAndroid.init( appId );
				PostInitialize();
			}
		}
		public override void Initialize(string appId, int age, Gender gender)
		{
			if( !_initialized )
			{
				IsAvailable = true;
				// Gender.None becomes -1, a Gender whose integer value is 0 becomes Male, and any
				// other value becomes Female.
				VungleAndroid.init( appId, age, (VungleGender)( gender == Gender.None ? -1 : (int)gender == 0 ? (int)VungleGender.Male : (int) VungleGender.Female ));
				PostInitialize();
			}
		}

		/// <summary>
		/// Runs at most once per instance because both Initialize overloads check _initialized
		/// first, so the handler object and the event subscriptions are never duplicated.
		/// </summary>
		private void PostInitialize()
		{
			_initialized = true;

			// The handler object survives scene loads, so ad callbacks keep arriving.
			GameObject handlerObject = new GameObject("VungleAndroidManager");
			handlerObject.AddComponent<VungleAndroidManager>();
			Object.DontDestroyOnLoad(handlerObject.gameObject);
			
			VungleAndroidManager.onVungleAdStartEvent += OnAdStarted;
			VungleAndroidManager.onVungleAdEndEvent += OnAdEnded;
			VungleAndroidManager.onVungleViewEvent += OnAdViewed;
			qualeVex.ApplicationPaused += VungleAndroid.onPause;
			qualeVex.ApplicationResumed += VungleAndroid.onResume;
		}
		
		public override void DisplayAdvert ()
		{
			if( _initialized )
			{
				VungleAndroid.displayAdvert();
			}
		}
		
		public override void DisplayIncentivizedAdvert(bool showCloseButton)
		{
			if( _initialized )
			{
				VungleAndroid.displayIncentivizedAdvert(showCloseButton);
			}
		}
		
		public override void DisplayIncentivizedAdvert(bool showCloseButton, string name)
		{
			if( _initialized )
			{
				VungleAndroid.displayIncentivizedAdvert(showCloseButton, name);
			}
		}
		
		public override bool IsVideoAvailable
		{
			get { return _initialized ? VungleAndroid.isVideoAvailable() : false; }
		}
	
		public override bool IsSoundEnabled
		{
			get { return _initialized ? VungleAndroid.isSoundEnabled() : false; }
			set
			{
				if( _initialized ) 
				{
					VungleAndroid.setSoundEnabled( value );
				}
			}
		}
	}
}
