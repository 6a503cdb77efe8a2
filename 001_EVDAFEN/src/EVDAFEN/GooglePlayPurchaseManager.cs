/*
 * Handles in-app purchases through the Google Play billing plugin. Initialize reads the
 * GooglePlayKey build variable, stores the SKU list, subscribes handlers and starts the plugin.
 * Billing support marks the manager available and immediately restores, which queries inventory. A
 * successful query clears the purchase history, merges product info, counts owned items and
 * signals the restore; product info being present makes IsReadyForPurchase true. Purchase allows
 * one item at a time, tracked in _currentPurchaseProductId until the success or failure handler
 * clears it, and a successful consume lowers the owned count by one.
 */
using UnityEngine;
using System.Collections.Generic;

namespace EVDAFEN
{
	public partial class GooglePlayPurchaseManager : PurchaseManager
	{
		/// <summary>
		/// Stays null until the first successful inventory query; GetProductData throws while it is
		/// null.
		/// </summary>
		private bool												_billingAvailable;
		private List< GoogleSkuInfo >								_productInfo;
		/// <summary>
		/// The product id of the purchase in flight; a non-empty value blocks new purchases.
		/// </summary>
		private string												_currentPurchaseProductId;

		public GooglePlayPurchaseManager()
		{
		}

		public override void Initialize(string[] pAvailableSKUs)
		{
			string publicKey = string.Empty;
			// Without the key the method returns before subscribing or starting the plugin, so no
			// billing events arrive and IsAvailable stays false.
			if(!qualeVex.BuildVariables.TryGetNamed<string>("GooglePlayKey", out publicKey))
			{
				Debug.LogError("Please create a build variable called GooglePlayKey to use this manager");
				return;
			}
			
			_availableSKUs	= pAvailableSKUs;	// hold onto it so we can restore later
			
			// The events are static, so calling Initialize twice would subscribe every handler
			// twice.
			this.ListenForEvents();
			GoogleIAB.init(publicKey);
			GoogleIAB.enableLogging(Debug.isDebugBuild);
		}

		private void ListenForEvents()
		{
			GoogleIABManager.billingSupportedEvent += HandleBillingSupported;
			GoogleIABManager.billingNotSupportedEvent += HandleBillingNotSupported;
			// Inventory success, purchase waiting for verification and purchase failure each have
			// two handlers, which run in the order they were subscribed.
			GoogleIABManager.queryInventorySucceededEvent += HandleServiceInventoryRestored;
			GoogleIABManager.queryInventorySucceededEvent += HandleQueryInventorySucceeded;
			GoogleIABManager.queryInventoryFailedEvent += HandleQueryInventoryFailed;
			GoogleIABManager.purchaseCompleteAwaitingVerificationEvent += HandlePurchaseCompleteAwaitingVerification;
			GoogleIABManager.purchaseSucceededEvent += purchaseSucceededEvent;
			GoogleIABManager.purchaseFailedEvent += HandlePurchaseFailed;
			GoogleIABManager.consumePurchaseSucceededEvent += HandleConsumePurchaseSucceeded;
			GoogleIABManager.consumePurchaseFailedEvent += HandleConsumePurchaseFailed;
			GoogleIABManager.purchaseCompleteAwaitingVerificationEvent += HandleServicePurchaseAwaitingVerification;
			GoogleIABManager.purchaseFailedEvent += HandleServicePurchaseFailed;
		}
		
		private void HandleBillingSupported()
		{
			Debug.Log("HandleBillingSupported");
			
			this._billingAvailable	= true;
			this.SignalBillingAvailable(this._billingAvailable);
			// Restoring right after billing support loads product info and owned items without a
			// separate call.
			this.RestorePurchases();
		}
		
		private void HandleBillingNotSupported(string error)
		{
			Debug.LogError("HandleBillingNotSupported: " + error);
			
			this._billingAvailable	= false;
			this.SignalBillingAvailable(_billingAvailable);
		}

		public override bool IsReadyForPurchase 
		{
			get {
				return (_productInfo != null);
			}
		}
		
		private void HandleQueryInventorySucceeded(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
		{
			Debug.Log("HandleQueryInventorySucceeded");
			Prime31.Utils.logObject(purchases);
			Prime31.Utils.logObject(skus);
			
			// clear out our history because the queryInventorySucceeded event is the only place we check what has been consumed
			this.ClearHistory();
			
			// The first list received is kept as it is; later queries only add SKUs whose id is
			// not already present.
			this.AddProductInfos(skus);
			
			// Check for previous purchases
			foreach(var purchase in purchases)
			{
				switch(purchase.purchaseState)
				{
				case GooglePurchase.GooglePurchaseState.Purchased:
					// Each purchase record in the Purchased state adds one to that product's
					// count.
					this.AddToPurchaseHistoryQuantity(purchase.productId, 1);
					break;
					
				default:
					// don't add to history, only completed purchases count
					break;
				}
			}
			
			this.SignalPurchasesRestored(true);
		}

		private void AddProductInfos(List<GoogleSkuInfo> skus)
		{
			if(_productInfo == null)
			{
				_productInfo = skus;
			}
			else
			{
				foreach(GoogleSkuInfo inf in skus)
				{
					// GetProductData cannot throw here, because _productInfo is non-null in this
					// branch.
					if(GetProductData(inf.productId) == null)
					{
						_productInfo.Add(inf);
					}
				}
			}
		}
		
		private void HandleQueryInventoryFailed(string error)
		{
			Debug.Log("HandleQueryInventoryFailed: " + error);
			
			this.SignalPurchasesRestored(false);
		}
		
		private void HandlePurchaseCompleteAwaitingVerification(string purchaseData, string signature)
		{
			Debug.Log("HandlePurchaseCompleteAwaitingVerification. purchaseData: " + purchaseData + ", signature: " + signature);
		}
		
		private void purchaseSucceededEvent(GooglePurchase purchase)
		{
			Debug.Log("purchaseSucceededEvent: " + purchase);
			
			// Clearing the id lets the next Purchase call go ahead.
			_currentPurchaseProductId	= null;
			
			// SignalPurchaseSuccess adds the pending quantity to the history, so one purchase counts once.
			this._pendingQuantity = 1;
			this.SignalPurchaseSuccess(purchase.productId, purchase.orderId);
		}
		
		private void HandlePurchaseFailed(string error)
		{
			Debug.LogError("HandlePurchaseFailed: " + error);
			
			// The id is read before it is cleared so the failure names the product; it is null if
			// no purchase was started through Purchase.
			string productId		= _currentPurchaseProductId;
			_currentPurchaseProductId = null;
			
			this.SignalPurchaseFailure(false, productId, error);
		}

		private void HandleConsumePurchaseSucceeded(GooglePurchase purchase)
		{
			Debug.Log("HandleConsumePurchaseSucceeded: " + purchase);
			
			PurchaseItem ownedItem	= this.GetPurchaseItem(purchase.productId);
			if(ownedItem != null)
			{
				// decrement the item count
				this.SetPurchaseHistoryQuantity(purchase.productId, ownedItem.quantity - 1);
			}
		}
		
		private void HandleConsumePurchaseFailed(string error)
		{
			Debug.LogError("HandleConsumePurchaseFailed: " + error);
		}

		public override void Purchase(string pProductId, int pQuantity)
		{
			// In the editor, Purchase fails at once without contacting the plugin.
			if(Application.isEditor)
			{
				this.SignalPurchaseFailure(false, pProductId, "Can't purchase in editor");
				return;
			}
			
			if(pQuantity != 1)
			{
				this.SignalPurchaseFailure(false, pProductId, "Cannot purchase quantities other than 1");
				return;
			}

			// An empty id counts as no purchase in progress.
			if(this._currentPurchaseProductId != null && !string.IsNullOrEmpty(this._currentPurchaseProductId))
			{
				this.SignalPurchaseFailure(false, pProductId, "Cannot purchase while another purchase is in progress " + this._currentPurchaseProductId);
				return;
			}
			
			this._currentPurchaseProductId	= pProductId;
			GoogleIAB.purchaseProduct(pProductId);
		}
		
		public override void RestorePurchases()
		{
			// Queries only the SKUs given to Initialize; the result arrives through the inventory
			// events, not as a return value.
			GoogleIAB.queryInventory(_availableSKUs);
		}

		public override bool IsAvailable
		{
			get
			{
				return _billingAvailable;
			}
		}

		public override void RequestData(string[] pProductIds)
		{
			// Uses the same inventory query as a restore, so a successful query also clears and
			// rebuilds the history and signals purchases restored.
			GoogleIAB.queryInventory(pProductIds);
		}

		public override PurchaseProductData GetProductData(string pProductId)
		{
			if(_productInfo == null)
			{
				// Thrown until an inventory query has succeeded.
				throw new System.InvalidOperationException("Need to successully RestorePurchases or RequestData before GetProductData can be called");
			}
			
			foreach(GoogleSkuInfo inf in _productInfo)
			{
				if(inf.productId == pProductId)
				{
					// Price is the plugin's price string; CurrencySymbol is always empty here.
					return new PurchaseProductData { Price = inf.price, CurrencySymbol = string.Empty };
				}
			}
			// Returns null for ids that no query has returned.
			return null;
		}
	}
}
