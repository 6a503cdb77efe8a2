/*
 * Runs the app's one-time startup: it starts the service layer, sets the frame rate, loads live
 * settings and initializes Quaravel. Once the services are ready, PostServiceInit checks which
 * platform services exist. For purchases, it first reconciles any pending products with Quaravel
 * when there are some. It then checks unverified receipts through Quaravel, credits hard currency
 * for each known owned product and consumes that product. Metrics retention and interstitial ads
 * start only when their services are present.
 */
using UnityEngine;
using System.Collections.Generic;
using EVDAFEN;
using Quaravel;

public class CommonInitialization : MonoBehaviour
{
	/// <summary>
	/// Static, so only the first Awake of any CommonInitialization in the process does the setup,
	/// even if the component is loaded again with a later scene.
	/// </summary>
	private static bool _isInitialized = false;
		
	public void Awake() 
		{
		if(!_isInitialized) 
		{
			_isInitialized = true;
			// PostServiceInit is the completion callback of service initialization, and it is
			// where every IAP, metrics and ads service lookup happens.
			Services.Initialize().Wait(PostServiceInit);
			Application.targetFrameRate = 50;
			// The empty callback matters only for the refresh path; Preload does its loading
			// whether or not anyone is notified.
			LiveSettingsManager.Instance.Preload(()=>{});
			Debug.Log("Android ID: "+DeviceInfo.AndroidId);
			Debug.Log("Initing Quaravel");
			QuaravelManager.Instance.Initialize();
		}
	}
	
	void PostServiceInit()
	{
		if(Services.GetService<IInAppPurchasingService>()!=null)	// returns null if IAP not available
		{
			PaymentManager payments = QuaravelManager.Instance.Connection.Payments;
			// With nothing to reconcile, unverified purchases are processed at once; otherwise
			// reconciliation runs first so its verification flags are set before that processing
			// starts.
			if (!payments.HasUnreconciledProducts) InitializeAndProcessUnverifiedProducts();
			else
			{
				IInAppPurchasingService iapService = Services.GetService<IInAppPurchasingService>();
				// Each attempt's JSONData is parsed for its productId. Succeeded marks the product
				// verified and collects it for the popup if the catalog knows the id, Failed marks
				// it unverified, and any other result leaves its status as it was.
				payments.ReconcileGoogleIAPProducts().Wait(delegate(List<ReconcileGoogleIAPProductAttempt> pReconcileAttempts)
				{
					List<IcyTowerClassicProduct> recoveredIDs = new List<IcyTowerClassicProduct>();
					for (int i=0; i<pReconcileAttempts.Count; i++)
					{
						Quaravel.JSON.JValue json = Quaravel.JSON.JValue.Parse( pReconcileAttempts[i].JSONData);
						string pid = json["productId"].ToString();
						if (pReconcileAttempts[i].Result== ReceiptVerificationResult.Succeeded)
						{
							iapService.SetProductVerificationStatus(pid,true);
							IcyTowerClassicProduct product = IcyTowerClassicProduct.GetProduct(pid);
							if (product!=null) recoveredIDs.Add(product);
						}
						else if (pReconcileAttempts[i].Result== ReceiptVerificationResult.Failed)
						{
							// no valid token for that item, remove from database
							iapService.SetProductVerificationStatus(pid,false);
						}
					}
					// Called only after every attempt has been applied, so receipt processing and
					// crediting see the reconciled flags.
					InitializeAndProcessUnverifiedProducts();
					if (recoveredIDs.Count>0) IAPReconciledPopup.Show(recoveredIDs);
				});
			}

			// log and send product prices
			Debug.Log("Requesting prices for "+IcyTowerClassicProduct.AllProducts.Count+" products.");
			// This price log runs as soon as reconciliation has been started, without waiting for
			// its callback.
			foreach (IcyTowerClassicProduct product in IcyTowerClassicProduct.AllProducts)
				Debug.Log(product.SKU+" = "+Services.GetService<IInAppPurchasingService>().GetReadablePrice(product.SKU));
		}
		else Debug.LogWarning("Initing IAPs - IAPs not available on this platform. IAP service status: " + Services.GetStatus<IInAppPurchasingService>());

		if (Services.GetService<IMetricsService>() == null)
		{
			Debug.LogWarning("Initing Metrics - Metrics not avaialble on this platform.");
		}
		else
		{
			Debug.Log("Initing Metrics - " + Services.GetService<IMetricsService>());
			AbsoluteRetention.TryMeasure();
		}
		
		if (Services.GetService<IInterstitialAdsService>() == null)
		{
			Debug.LogWarning("Initing Ads - Ads not avaialble on this platform.");
		}
		else 
		{
			Debug.Log("Initing Ads");
			IcyTowerAdManager.Instance.InitInterstitialAdsService();
		}
	}
	
	/// <summary>
	/// Both callers reach this only after the IAP service was found non-null, so iapService is used
	/// without a check.
	/// </summary>
	private static void InitializeAndProcessUnverifiedProducts()
	{
		IInAppPurchasingService iapService = Services.GetService<IInAppPurchasingService>();
		
		if(iapService.UseThirdPartyVerification)
		{
			List<InAppPurchaseResult> unverifiedProducts = new List<InAppPurchaseResult>(iapService.GetUnverifiedProducts());
			if(unverifiedProducts != null)
			{
				List<Async> processors = new List<Async>();
				for(int i = 0; i < unverifiedProducts.Count; i++)
				{
					// Declared inside the loop so each Then delegate captures its own product
					// rather than the shared loop index.
					InAppPurchaseResult unverifiedProduct = unverifiedProducts[i];
					
					processors.Add(QuaravelManager.Instance.Connection.Payments.ProcessGoogleIAPReceipt(unverifiedProduct.JSONData,
																										 unverifiedProduct.Signature, 
																										 unverifiedProduct.GoogleBillingVersion,
																										 unverifiedProduct.Price,
																										 unverifiedProduct.CurrencyCode,
																										 true).Then(delegate(ReceiptVerificationResult pResult)
					{
						if(pResult == ReceiptVerificationResult.Succeeded) 
						{
							iapService.SetProductVerificationStatus(unverifiedProduct, true);
						}
						else if(pResult == ReceiptVerificationResult.Failed) 
						{
							Debug.LogError("Receipt verification for Google failed! Possible hack detected");
							iapService.SetProductVerificationStatus(unverifiedProduct, false);
						}
					}));
				}
				
				// Owned products are credited only after every receipt check has reported back, so
				// verification flags from this pass are already set.
				Async.WaitMultiple(processors, delegate () {
					InitializeOwnedProducts();
				});
			}
			else InitializeOwnedProducts();
		}
		else InitializeOwnedProducts(); // Calling functions on IInAppPurchasingService without verifying receipts has been depricated!
	}
	
	/// <summary>
	/// Loops over a copy of the owned list, so the loop does not depend on whether Consume changes
	/// that list. Tokens are credited before the purchase is consumed. SKUs that GetProduct does
	/// not know are neither credited nor consumed.
	/// </summary>
	private static void InitializeOwnedProducts()
	{
		// Process owned items
		
		Debug.Log("Initing IAPs - You own "+Services.GetService<IInAppPurchasingService>().GetOwnedProducts().Count+" products.");
		
		foreach(string product in new List<string>(Services.GetService<IInAppPurchasingService>().GetOwnedProducts()))
		{
			IcyTowerClassicProduct p = IcyTowerClassicProduct.GetProduct(product);
			if(p!=null)
			{
				Debug.Log("Consuming product: "+p.SKU+" ("+HardCurrencyManager.Instance.Amount+")");
				HardCurrencyManager.Instance.Earn(p.tokens);
				Debug.Log("After consuming product: ("+HardCurrencyManager.Instance.Amount+")");
				Services.GetService<IInAppPurchasingService>().Consume(product);
			}
		}
	}
}
