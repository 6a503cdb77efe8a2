/*
 * Wraps the purchase manager for the game's one store product, giving each purchase request a
 * callback that fires once when the store reports a result. The lazily created singleton
 * subscribes to the manager's success and failure events in its constructor. Purchase stores the
 * callback under its SKU and starts the store purchase, or reports success at once if the product
 * is already owned. Both event handlers go through DispatchCompleteHandler.
 */
using UnityEngine;
using System.Collections.Generic;

namespace EVDAFEN
{
	public class ItcPurchases
	{
		public static class SKUs
		{
			public const string AdBlock = "com.belvotor.icytowerclassic.removeads";
			public static readonly string[] AllSKUs
				= new string[] { AdBlock};
		}
				
		private static ItcPurchases _instance;
		
		public static ItcPurchases Instance
		{
            get
            {
                // Created on first access, and the constructor's event subscriptions begin only
                // then, so results reported before Instance is first read never reach these
                // handlers.
                if (_instance == null)
                    _instance = new ItcPurchases();
                return _instance;
            }
		}


		/// <summary>
		/// Holds at most one pending callback per SKU, so a second Purchase of the same SKU before
		/// a result replaces the first callback.
		/// </summary>
		private Dictionary<string, System.Action<bool>> _completeHandlers
			= new Dictionary<string, System.Action<bool>>();
		

		private ItcPurchases()
		{
            PurchaseManager.Instance.PurchaseSucceeded += HandlePurchaseSucceeded;
            PurchaseManager.Instance.PurchaseFailed += HandlePurchaseFailed;
		}

		public void RestorePurchases()
		{
			PurchaseManager.Instance.RestorePurchases();
		}
		
		private void DispatchCompleteHandler(string pSKU, bool pSuccess)
		{
			System.Action<bool> handler;
			if (_completeHandlers.TryGetValue(pSKU, out handler))
			{
				// Removing before invoking lets the callback start a new Purchase of the same SKU
				// without that new entry being deleted afterwards.
				_completeHandlers.Remove(pSKU);
				if (handler != null)
				{
					handler(pSuccess);
				}
			}
		}
		
		private void HandlePurchaseFailed(bool pCanceled, string pSKU, string pReason)
		{
			Debug.LogWarning(string.Format("Purchasing {0} failed: {1}", pSKU, pReason));
			DispatchCompleteHandler(pSKU, false);
		}
		
		private void HandlePurchaseSucceeded(string pSKU, string pTransactionId)
		{
			Debug.Log("Purchase_completeHandlersd " + pSKU);
			
			switch (pSKU)
			{
            case SKUs.AdBlock:
                ItcMetrics.LogEvent("RemoveAdsSuccess", ItcMetrics.StandardParams.HighestFloorEver | ItcMetrics.StandardParams.BestScoreEver | ItcMetrics.StandardParams.LongestComboEver | ItcMetrics.StandardParams.Location | ItcMetrics.StandardParams.GamesPlayed | ItcMetrics.StandardParams.Rank);
                break;
			}
			
			DispatchCompleteHandler(pSKU, true);
		}
			
		public bool GetOwnsProduct(string pSKU)
		{
			// A product counts as owned when the manager's recorded quantity for the SKU is above
			// zero.
			return PurchaseManager.Instance.GetPurchaseItem(pSKU).quantity > 0;
		}
		
		public void Purchase(string pSKU, System.Action<bool> pCompleteHandler)
		{
			if (GetOwnsProduct(pSKU))
			{
				// An owned product skips the store and stores no entry, so no later event will
				// invoke this callback.
				if (pCompleteHandler != null)
				{
					pCompleteHandler(true);
				}
			}
			else
			{
				_completeHandlers[pSKU] = pCompleteHandler;

				switch (pSKU)
				{
                case SKUs.AdBlock:
                    PurchaseAdBlock();
                    break;
				}
			}
		}
		
        private void PurchaseAdBlock()
        {
            ItcMetrics.LogEvent("RemoveAdsTry", ItcMetrics.StandardParams.HighestFloorEver | ItcMetrics.StandardParams.BestScoreEver | ItcMetrics.StandardParams.LongestComboEver | ItcMetrics.StandardParams.Location | ItcMetrics.StandardParams.GamesPlayed | ItcMetrics.StandardParams.Rank);
            PurchaseManager.Instance.Purchase(SKUs.AdBlock, 1);
        }
	}
}
