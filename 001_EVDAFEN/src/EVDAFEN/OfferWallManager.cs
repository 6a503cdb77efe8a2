using System.Collections.Generic;

namespace EVDAFEN
{
	using UnityEngine;
	using System;

	/// <summary>
	/// Base for offer-wall back ends. It raises RedeemedCurrency for rewards and keeps per-location
	/// counters that pace featured offers.
	/// </summary>
	public abstract class OfferWallManager
	{
		public event System.Action<string, int> RedeemedCurrency;
		public event System.Action Initialized;


		private static OfferWallManager _instance = null;
		/// <summary>
		/// Remaining presses before the next featured offer, keyed by location name. The counters
		/// are kept only in memory, on this instance.
		/// </summary>
		private Dictionary<string, int> _showFeaturedOfferInvocationCounters = new Dictionary<string, int>();


		public static OfferWallManager Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new DummyOfferWallManager();
				}
				return _instance;
			}
		}

		/// <summary>
		/// Initializes the offer wall (this has to be called before anything else)
		/// </summary>
		/// <param name="pName">Name of user</param>
		/// <param name="pAppId">Application ID</param>
		public abstract void Initialize(string pName, string pAppId);

		public abstract bool IsInitialized { get; }

		/// <summary>
		/// Shows offer wall (fullscreen on iPhone/Mac, at point on iPad/Mac)
		/// </summary>
		/// <param name="pPointAtScreenPositionWhenIpad">Screen position to point at when on iPad/Mac</param>
		public abstract void ShowOfferWall(Vector2 pPointAtScreenPositionWhenIpad);

		/// <summary>
		/// Shows the featured offer
		/// </summary>
		public abstract void ShowFeaturedOffer();

		/// <summary>
		/// Fire off a notification for an action performed by the user
		/// </summary>
		/// <param name="pActionId">Action ID</param>
		public abstract void PostAction(int pActionId);


		protected bool HasRedemptionEventListeners
		{
			get
			{
				return RedeemedCurrency != null;
			}
		}


		protected void OnInitialized()
		{
			if (Initialized != null)
			{
				Initialized();
			}
		}

		/// <summary>
		/// Offerwall says the user redeemed currency
		/// </summary>
		/// <param name="pCurrencyId">Currency identifier</param>
		/// <param name="pAmount">Amount redeemed</param>
		protected void RedeemCurrency(string pCurrencyId, int pAmount)
		{
			// Without a listener the redeemed amount is only logged. Listeners must be attached
			// before the offer wall can report a redemption.
			if (HasRedemptionEventListeners)
			{
				RedeemedCurrency(pCurrencyId, pAmount);
			}
			else
			{
				Debug.LogError("Redeemed currency, but nothing is listening for events - currency lost");
			}
		}

		/// <summary>
		/// Notify the offer system about offer wall button press, to track how often a featured offer should be shown.
		/// Will show a featured offer every pStartCounter/pEveryX times.
		/// Example: ShowFeaturedOfferEveryXTimes("init-button", 10, 5) - will show a featured offer for the first time
		/// after 10 button presses, after which a new offer will be shown after every 5 button presses.
		/// </summary>
		/// <param name="pHowOften">How often to show featured offer</param>
		/// <param name="pLocation">Name of location to track</param>
		public void ShowFeaturedOfferEveryXTimes(int pStartCounter, int pHowOften, string pLocation)
		{
			// Zero disables featured offers. The call returns before touching the counter.
			if (pHowOften == 0)
			{
				Debug.Log("Featured offers are disabled by interval setting");
				return;
			}

			// Presses while offline are not counted and do not bring the next offer closer.
			if (Application.internetReachability == NetworkReachability.NotReachable)
			{
				return;
			}

			int invocations = 0;
			// A location seen for the first time starts from pStartCounter.
			if (!_showFeaturedOfferInvocationCounters.TryGetValue(pLocation, out invocations))
			{
				invocations = pStartCounter;
			}

			// Example with pStartCounter 10 and pHowOften 5: calls 1 to 9 store 9 down to 1, call
			// 10 reaches 0 and shows an offer, then every 5th call shows one. A start of 1 or less
			// shows an offer on the first call.
			--invocations;
			if (invocations <= 0)
			{
				ShowFeaturedOffer();
				invocations = pHowOften;
			}

			_showFeaturedOfferInvocationCounters[pLocation] = invocations;
		}

		public event System.Action ShowedFeaturedOffer;

		protected void OnShowedFeaturedOffer()
		{
			if (ShowedFeaturedOffer != null)
			{
				ShowedFeaturedOffer();
			}
		}
	}
}
