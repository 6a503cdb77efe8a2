using System;

namespace EVDAFEN
{
	using UnityEngine;
	using System.Collections.Generic;
	
	/// <summary>
	/// Base for store back ends. It keeps a per-product purchase history saved in
	/// PersistentStorage, and reports results through two sets of events.
	/// </summary>
	public abstract class PurchaseManager
	{
		public delegate void PostPurchaseSuccessHandler(string pProductId, int pQuantity, string pTransactionId);
		public delegate void PostPurchaseFailureHandler(string pProductId, string pReason);
		public delegate void PostPurchaseCancelledHandler(string pProductId);

		public event PostPurchaseSuccessHandler OnPostPurchase;
		public event PostPurchaseFailureHandler OnPostPurchaseFailure;
		public event PostPurchaseCancelledHandler OnPostPurchaseCancelled;


		/// <summary>Invoked after a successful purchase. First parameter is product ID, second is transaction ID.</summary>
		public event System.Action<string, string> PurchaseSucceeded;
		/// <summary>Invoked if a purchase fails. First parameter is cancellation flag, second parameter is product ID, third is failure reason.</summary>
		public event System.Action<bool, string, string> PurchaseFailed;
		/// <summary>Invoked if a requested bulk purchase is restored. Parameter is success indicator.</summary>
		public event System.Action<bool> PurchasesRestored;
		/// <summary>Invoked when billing/payment is available to the user. Parameter is true if available.</summary>
		public event System.Action<bool> BillingIsAvailable;


		private static PurchaseManager _instance = null;
		protected string[] _availableSKUs;
		protected string _pendingProductId = string.Empty;
		protected int _pendingQuantity;
		protected Dictionary<string, PurchaseItem> _purchaseHistory; 
		/// <summary>
		/// Field initializers run before the constructor body, so this storage exists when the
		/// constructor loads history.
		/// </summary>
		private PersistentStorage _historyStorage = new PersistentStorage("ufugapurchases");


		/// <summary>Singleton accessor</summary>
		public static PurchaseManager Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new DummyPurchaseManager();
				}

				return _instance;
			}
		}


		/// <summary>Protected constructor to prevent direct instantiation</summary>
		protected PurchaseManager()
		{
			// Runs in the base constructor, before any derived constructor code, so history is in
			// memory ahead of Initialize.
			LoadPurchaseHistory();
		}


		/// <summary>Perform platform-specific setup</summary>
		/// <param name="pAvailableSKUs">Product IDs that can be bought, or in case of bulk-buy, the ones that are available for request</param>
		public abstract void Initialize(string[] pAvailableSKUs);


		/// <summary>Invoke a purchase</summary>
		/// <param name="pProductId">Product ID</param>
		/// <param name="pQuantity">Quantity</param>
		public abstract void Purchase(string pProductId, int pQuantity);


		/// <summary>Restore purchases</summary>
		public abstract void RestorePurchases();


		/// <summary>Checks if purchasing is possible on this device and platform</summary>
		public abstract bool IsAvailable { get; }


		/// <summary>Checks if the manager is ready for a purchase (or bulk purchase)</summary>
		public abstract bool IsReadyForPurchase { get; }


		/// <summary>Save purchase history</summary>
		protected void SavePurchaseHistory()
		{
			// Storage is emptied first so that products removed from the dictionary, for example
			// by ClearHistory, do not stay stored.
			_historyStorage.Delete();
			
			foreach (KeyValuePair<string, PurchaseItem> pair in _purchaseHistory)
			{
				// Each value is the item's ToString text, which LoadPurchaseHistory reads back
				// with Unpack.
				_historyStorage.Set(pair.Key, pair.Value.ToString(), true);
			}
		}


		/// <summary>Load purchase history</summary>
		protected void LoadPurchaseHistory()
		{
			// Replaces the in-memory history with what storage holds. An empty store gives an
			// empty history.
			_purchaseHistory = new Dictionary<string, PurchaseItem>();
			
			Dictionary<string, string> dict = _historyStorage.GetAll();
			foreach (KeyValuePair<string, string> pair in dict)
			{
				PurchaseItem item = new PurchaseItem();
				item.Unpack(pair.Value);
				_purchaseHistory.Add(pair.Key, item);
			}
		}
		

		/// <summary>Adds a quantity to a product purchase history</summary>
		/// <param name="pProductId">Product ID</param>
		/// <param name="pQuantity">Quantity</param>
		protected void AddToPurchaseHistoryQuantity(string pProductId, int pQuantity)
		{
			uDebug.Info("AddToPurchaseHistoryQuantity: " + pProductId + " / " + pQuantity);
			
			PurchaseItem item = GetPurchaseItem(pProductId);
			// The entry is created if missing, and a negative pQuantity lowers the count. The
			// whole history is rewritten on every call.
			item.quantity += pQuantity;
			
			SavePurchaseHistory();
		}
		

		/// <summary>
		/// Sets quantity of a product purchase history
		/// </summary>
		/// <param name="pProductId">Product ID</param>
		/// <param name="pQuantity">Quantity</param>
		protected void SetPurchaseHistoryQuantity(string pProductId, int pQuantity)
		{
			PurchaseItem item = GetPurchaseItem(pProductId);
			item.quantity = pQuantity;
			
			SavePurchaseHistory();
		}
		

		/// <summary>
		/// Sets product information on a purchase history
		/// </summary>
		/// <param name="pProductId">Product ID</param>
		/// <param name="pTitle">String title attribute</param>
		/// <param name="pDescription">String description attribute</param>
		/// <param name="pPrice">String price attribute</param>
		protected void SetPurchaseHistoryData(string pProductId, string pTitle, string pDescription, string pPrice)
		{
			// Not saved here. These values reach storage only with the next SavePurchaseHistory.
			PurchaseItem item = GetPurchaseItem(pProductId);
			item.title = pTitle;
			item.description = pDescription;
			item.price = pPrice;
		}
		

		/// <summary>
		/// Checks if a product ID has been purchased, i.e. quantity has been changed
		/// </summary>
		/// <returns><c>true</c>, if the product ID has been purchased, <c>false</c> otherwise.</returns>
		/// <param name="pProductId">Product ID</param>
		public bool HasPurchased(string pProductId)
		{
			// Only a quantity above zero counts, so an entry created by GetPurchaseItem with
			// nothing added is not a purchase.
			return _purchaseHistory.ContainsKey(pProductId) && _purchaseHistory[pProductId].quantity > 0;
		}
		

		/// <summary>Checks if anything at all has been purchased</summary>
		public bool HasPurchasedAnything()
		{
			foreach (KeyValuePair<string, PurchaseItem> product in _purchaseHistory)
			{
				if (HasPurchased(product.Key))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Gets the purchase history item of a product, adding an empty one if none exists yet
		/// </summary>
		/// <returns>The purchase history item</returns>
		public PurchaseItem GetPurchaseItem(string pProductSKU)
		{
			// Reading an unknown SKU adds an empty entry to the history as a side effect.
			if (!_purchaseHistory.ContainsKey(pProductSKU))
			{
				PurchaseItem newItem = new PurchaseItem()
				{
					ProductSKU = pProductSKU
				};
				
				_purchaseHistory.Add(pProductSKU, newItem);
				return newItem;
			}
			
			return _purchaseHistory[pProductSKU];
		}
		

		/// <summary>Clears purchase history</summary>
		public void ClearHistory()
		{
			_purchaseHistory = new Dictionary<string, PurchaseItem>();
			SavePurchaseHistory();
		}


		/// <summary>Request data from the store-related service</summary>
		/// <param name="pProductIds">One or more product IDs</param>
		public abstract void RequestData(string[] pProductIds);


		/// <summary>Retrieve data about a product</summary>
		/// <param name="pProductId">Product ID</param>
		/// <returns>Purchase product data or null if no such product ID was found</returns>
		public abstract PurchaseProductData GetProductData(string pProductId);


		/// <summary>Resets pending flags</summary>
		protected void ResetPendingRequest()
		{
			// Only the product id is cleared. _pendingQuantity keeps its last value.
			_pendingProductId = string.Empty;
		}


		/// <summary>Signal a successful purchase</summary>
		/// <param name="pProductId">Product ID</param>
		/// <param name="pTransactionId">Transaction ID</param>
		protected void SignalPurchaseSuccess(string pProductId, string pTransactionId)
		{
			// A quantity of 0 is recorded as 1. ResetPendingRequest leaves _pendingQuantity
			// untouched, so a later success with no new quantity set reuses the last one.
			if (_pendingQuantity == 0)
			{
				_pendingQuantity = 1; // fallback if pending quantity is unset, i.e. 1 if not set
			}

			// History is updated and saved before any listener runs, so HasPurchased already
			// returns true inside the handlers.
			AddToPurchaseHistoryQuantity(pProductId, _pendingQuantity);
			
			if (PurchaseSucceeded != null)
			{
				PurchaseSucceeded(pProductId, pTransactionId);
			}
			else
			{
				uDebug.Log(uDebug.Level.ERROR, "Purchase success notification was ignored");
			}

			if (OnPostPurchase != null)
			{
				OnPostPurchase(pProductId, _pendingQuantity, pTransactionId);
			}

			ResetPendingRequest();
		}


		/// <summary>Signal a failed purchase</summary>
		/// <param name="pWasCancelled">Indicator if purchase was cancelled</param>
		/// <param name="pProductId">Product ID</param>
		/// <param name="pReason">Reason for failed purchase</param>
		protected void SignalPurchaseFailure(bool pWasCancelled, string pProductId, string pReason)
		{
			// PurchaseFailed fires for both cancellations and failures. After it, exactly one of
			// the two handler events below fires.
			if (PurchaseFailed != null)
			{
				PurchaseFailed(pWasCancelled, pProductId, pReason);
			}
			else
			{
				uDebug.Log(uDebug.Level.WARNING, "Purchase failure notification was ignored");
			}

			if (pWasCancelled)
			{
				if (OnPostPurchaseCancelled != null)
				{
					OnPostPurchaseCancelled(pProductId);
				}
			}
			else
			{
				if (OnPostPurchaseFailure != null)
				{
					OnPostPurchaseFailure(pProductId, pReason);
				}
			}

			ResetPendingRequest();
		}


		/// <summary>Signal that purchases have been restored</summary>
		/// <param name="pSuccess">Success status</param>
		protected void SignalPurchasesRestored(bool pSuccess)
		{
			if (PurchasesRestored != null)
			{
				PurchasesRestored(pSuccess);
			}
		}


		/// <summary>Signal that in-app purchases are available or not</summary>
		/// <param name="pIsAvailable">True if user is able to purchase items</param>
		protected void SignalBillingAvailable(bool pIsAvailable)
		{
			if (BillingIsAvailable != null)
			{
				BillingIsAvailable(pIsAvailable);
			}
		}
	}
}
