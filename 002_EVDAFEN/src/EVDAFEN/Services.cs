using System;
using System.Collections.Generic;
using Quaravel;

namespace EVDAFEN
{
	public enum ServiceStatus
	{
		NotRegistered,
		Initializing,
		Ready,
		Unavailable
	}

	/// <summary>
	/// Creates, initialises and hands out the platform services: analytics, interstitial ads and
	/// the store. A service is handed out only once it is ready.
	/// </summary>
	public static class Services
	{
		private static Dictionary<Type, object> _services = new Dictionary<Type, object>();
		private static Dictionary<Type, ServiceStatus> _status = new Dictionary<Type, ServiceStatus>();
		private static Async _initialization;

		/// <summary>
		/// Completes once every service is ready or known to be unavailable. Later calls return the
		/// same Async.
		/// </summary>
		public static Async Initialize()
		{
			if (_initialization != null)
			{
				return _initialization;
			}
			_initialization = new Async();

			MetricsManager metrics = MetricsManager.Instance;
			metrics.Initialize();
			Register<IMetricsService>(metrics);

			IcyTowerAdManager ads = IcyTowerAdManager.Instance;
			ads.Initialize(qualeVex.BuildVariables.InneractiveAppId, string.Empty);
			Register<IInterstitialAdsService>(ads);

			// The store is ready once billing is supported and the inventory (owned products and
			// prices) has been read.
			GooglePlayPurchaseManager store = new GooglePlayPurchaseManager();
			_status[typeof(IInAppPurchasingService)] = ServiceStatus.Initializing;
			store.BillingIsAvailable += (bool pAvailable) =>
			{
				if (!pAvailable)
				{
					_status[typeof(IInAppPurchasingService)] = ServiceStatus.Unavailable;
					CompleteInitialization();
				}
			};
			store.PurchasesRestored += (bool pSuccess) =>
			{
				if (_status[typeof(IInAppPurchasingService)] == ServiceStatus.Initializing)
				{
					Register<IInAppPurchasingService>(store);
					CompleteInitialization();
				}
			};
			List<string> skus = new List<string>();
			foreach (IcyTowerClassicProduct product in IcyTowerClassicProduct.AllProducts)
			{
				skus.Add(product.SKU);
			}
			store.Initialize(skus.ToArray());

			return _initialization;
		}

		/// <summary>
		/// The ready service of type T, or null.
		/// </summary>
		public static T GetService<T>() where T : class
		{
			object service;
			if (GetStatus<T>() == ServiceStatus.Ready && _services.TryGetValue(typeof(T), out service))
			{
				return (T)service;
			}
			return null;
		}

		public static ServiceStatus GetStatus<T>()
		{
			ServiceStatus status;
			return _status.TryGetValue(typeof(T), out status) ? status : ServiceStatus.NotRegistered;
		}

		private static void Register<T>(T pService)
		{
			_services[typeof(T)] = pService;
			_status[typeof(T)] = ServiceStatus.Ready;
		}

		private static void CompleteInitialization()
		{
			if (!_initialization.IsCompleted)
			{
				_initialization.Complete();
			}
		}
	}
}
