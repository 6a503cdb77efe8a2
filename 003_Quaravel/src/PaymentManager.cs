using System;
using System.Collections.Generic;
using UnityEngine;
using System.Security.Cryptography;
using System.Text;
using System.Linq;
using System.IO;
using Quaravel.JSON;
using Quaravel.Marketing;

namespace Quaravel
{
    /// <summary>
    /// Provides developers with methods to query products and verify in-app purchase receipts.
    /// </summary>
    public class PaymentManager
    {
		/// <summary>
		/// Storage key for the serialized list of Google purchases that got an Error from the
		/// backend. Renaming it orphans payments already saved on devices.
		/// </summary>
		const string UnreconciledGoogleIAPPaymentsStorageKey = "UnreconciledGoogleIAPPayments";
		const string UnreconciledAppleIAPPaymentsStorageKey = "UnreconciledAppleIAPPayments";
		const double ProductCacheLifespanInHours = 24.0;
        Connect _connect;
        IPaymentBackend _paymentBackend;
		MarketingEventDispatcher _marketingDispatcher;
		/// <summary>
		/// Keyed by client id, so a different client id never reads another client's cached list.
		/// </summary>
		Cache<List<Product>> _productCache = new Cache<List<Product>>();

		List<ReconcileGoogleIAPProductAttempt> _unreconciledGoogleIAPProducts = new List<ReconcileGoogleIAPProductAttempt>();
		List<ReconcileAppleIAPProductAttempt> _unreconciledAppleIAPProducts = new List<ReconcileAppleIAPProductAttempt>();

        internal PaymentManager (Connect pConnect, IPaymentBackend pPaymentBackend, MarketingEventDispatcher pMarketingDispatcher)
        {
            _connect = pConnect;
            _paymentBackend = pPaymentBackend;
			_marketingDispatcher = pMarketingDispatcher;
			// Restores the retry lists from device storage, so payments that failed before a
			// restart can still be reconciled.
			LoadUnreconciledPayments ();
		}

		/// <summary>
		/// Whether or not this client has unreconciled product. This can occur in the case that purchase receipt verification happened while the service was unavailable.
		/// </summary>
		public bool HasUnreconciledProducts
		{
			get
			{
				return _unreconciledGoogleIAPProducts.Count > 0 || _unreconciledAppleIAPProducts.Count > 0;
			}
		}

		/// <summary>
		/// The number of currently stored, unreconciled in-app purchases on this client. This can occur in the case that purchase receipt verification happened while the service was unavailable.
		/// </summary>
		public int NumberOfUnreconciledProducts
		{
			get
			{
				return _unreconciledGoogleIAPProducts.Count + _unreconciledAppleIAPProducts.Count;
			}
		}

        /// <summary>
        /// Query whether the payments service is available.
        /// </summary>
        /// <returns>Async boolean result.</returns>
		/// <remarks>
		/// You should call this before calling any other functions on this class to determine if the service is available.
		/// </remarks>
        public Async<bool> IsPaymentsAvailable ()
        {
            return _paymentBackend.IsReceiptVerifactionAvailable ();
        }

		internal void DeleteUnreconciledProducts()
		{
			// Clears memory first, so the lists and storage agree even when neither key is
			// present.
			_unreconciledAppleIAPProducts.Clear ();
			_unreconciledGoogleIAPProducts.Clear ();

			if (_connect.UserData.Storage.Has (UnreconciledGoogleIAPPaymentsStorageKey))
			{
				_connect.UserData.Storage.Delete (UnreconciledGoogleIAPPaymentsStorageKey);
				// Saved after each delete, so one removed key is kept even if the second delete or
				// save fails.
				_connect.UserData.Save ();
			}

			if (_connect.UserData.Storage.Has (UnreconciledAppleIAPPaymentsStorageKey))
			{
				_connect.UserData.Storage.Delete (UnreconciledAppleIAPPaymentsStorageKey);
				_connect.UserData.Save ();
			}
		}

		/// <summary>
		/// Attempts to reconcile any unreconciled Google IAP products with the service. Use this if you suspect there are payments which could not be verified with the payment service. Any calls to verify receipts which result in an error will be stored on the local device, and by calling this method they can possibly be reconciled.
		/// </summary>
		/// <returns>The async results of payment reconciliation.</returns>
		public Async<List<ReconcileGoogleIAPProductAttempt>> ReconcileGoogleIAPProducts()
		{
			// When nothing is pending, returns an already-completed empty list and makes no
			// backend call.
			if (_unreconciledGoogleIAPProducts.Count == 0)
			{
				return Async<List<ReconcileGoogleIAPProductAttempt>>.MakePrecompleted (new List<ReconcileGoogleIAPProductAttempt>());
			}

			if (Connect.EnableDebugLogging)
			{
				Debug.Log ("Started reconciling Google IAP products");
			}

			// The pending list is copied and then cleared before retrying. Each retry that errors
			// again adds a fresh entry through ProcessGoogleIAPReceipt, so an item that still
			// fails appears once, not twice.
			List<ReconcileGoogleIAPProductAttempt> productsToReconcile = new List<ReconcileGoogleIAPProductAttempt> (_unreconciledGoogleIAPProducts);

			_unreconciledGoogleIAPProducts.Clear ();

			Async<List<ReconcileGoogleIAPProductAttempt>> reconcileAsync = new Async<List<ReconcileGoogleIAPProductAttempt>> ();

			List<Async<ReceiptVerificationResult>> asyncList = new List<Async<ReceiptVerificationResult>> ();

			for (int i = 0; i < productsToReconcile.Count; ++i)
			{
				ReconcileGoogleIAPProductAttempt currentProduct = productsToReconcile [i];

				// Each attempt gets its own Result, so callers can see which items succeeded,
				// failed or errored this round.
				asyncList.Add (ProcessGoogleIAPReceipt (currentProduct.JSONData, currentProduct.Signature, currentProduct.GoogleBillingVersion, currentProduct.Price, currentProduct.CurrencyCode, currentProduct.IsRestore).Then (pResult => {
					currentProduct.Result = pResult;

					return pResult;
				}));
			}

			// Runs once every retry has finished, so the single save afterwards captures all
			// re-added errors.
			Async.WaitMultiple (asyncList, (List<ReceiptVerificationResult> pResults) => {

				if (Connect.EnableDebugLogging)
				{
					for (int i = 0; i < productsToReconcile.Count; ++i)
					{
						if (productsToReconcile [i].Result == ReceiptVerificationResult.Error)
						{
							Debug.Log ("Failed to reconcile product with jsondata:" + productsToReconcile[i].JSONData);
						}
					}
				}

				if (Connect.EnableDebugLogging)
				{
					Debug.Log ("Completed reconciling Google IAP products");
				}

				// Persists the pending list as it stands after this round. Succeeded and Failed
				// items are dropped from storage here.
				SaveUnreconciledPayments();

				// The returned list holds every attempted item, not only the ones still pending.
				reconcileAsync.Complete(productsToReconcile);

			});

			return reconcileAsync;
		}


        /// <summary>
        /// Process the receipt of a google IAP product. This should be called immediately after a google IAP is received on the device side and after the transaction has been acknowledged with google inc.
        /// </summary>
        /// <param name="pJSONData">The JSON string callback that is provided by the google play store on purchasing a product</param>
        /// <param name="pSignature">The signature provided by the google play store on purchasing a product.</param>
        /// <param name="pPrice">The amount charged for this purchase in a particular currency</param>
        /// <param name="pCurrencyCode">The currency code of the currency that was used to purchase the IAP product.</param>
        /// <param name="pIsRestore">Whether this payment also already paid for before - used when the user deletes the app and reinstalls it - the payment must be restored</param>
        /// <returns>An async representing the result of the ProcessGoogleIAPReceipt request</returns>
		public Async<ReceiptVerificationResult> ProcessGoogleIAPReceipt (string pJSONData, string pSignature, string pGoogleBillingVersion, float pPrice, string pCurrencyCode, bool pIsRestore)
		{
			// Throws or misbehaves if pJSONData is not valid JSON or lacks productId or orderId.
			// No check is done here.
			JValue JSONResult = JValue.Parse (pJSONData);

			string productId = JSONResult ["productId"].ToString ();

			string orderId = JSONResult ["orderId"].ToString ();

			GoogleIAPSucceededEventArgs googleEventArgs = new GoogleIAPSucceededEventArgs (productId, pSignature, orderId, pPrice, pCurrencyCode, pIsRestore);

            // Determine whether this item has a developer payload - this is information added by us in order to identify that this is a quaravel product 
            JValue JsonDeveloperPayload = JValue.Parse(JSONResult["developerPayload"].ToString());
            // A payload with a fromId key sends the purchase to the user-bound ProcessGoogleIAP
            // path. Any other payload uses the anonymous VerifyGoogleIAP path.
            bool hasQuaravelDeveloperPayload = JsonDeveloperPayload != null && JsonDeveloperPayload.ContainsKey("fromId");

			if (Connect.EnableDebugLogging)
			{
                Debug.Log("JsonData: " + JSONResult.Format());
				Debug.Log ("Checking android receipt for product: " + productId + ". Has developer payload: " + hasQuaravelDeveloperPayload);
			}

			// The user-bound path needs both an authorized connection and the game's own payload.
			// Otherwise the receipt is only verified.
			if (_connect.IsAuthorized && hasQuaravelDeveloperPayload)
			{
				return _connect.Users.GetLocalUser ().Then (localUser => {

					return localUser.GetUserInfo ().Then (localUserInfo => {
						return _paymentBackend.ProcessGoogleIAP (localUserInfo.UserId, pJSONData, pSignature, pGoogleBillingVersion).Then (pResult => {
							if (pResult == ReceiptVerificationResult.Succeeded)
							{
								// Marketing hears about a success only after the backend confirms
								// it.
								_marketingDispatcher.Dispatch (MarketingEventType.GoogleIAPSucceeded, googleEventArgs);
							}
							else if (pResult == ReceiptVerificationResult.Failed)
							{
								if (Connect.EnableDebugLogging)
								{
									Debug.Log ("Process Google IAP receipt came back as FAILED, probably a hack attempt");
								}

								// Failed means the backend rejected the receipt, so it is reported
								// as suspected fraud and never stored for retry.
								PaymentsHackedEventArgs args = new PaymentsHackedEventArgs ("Possible hack, In app purchase - process receipt for Android failed");

								_marketingDispatcher.Dispatch (MarketingEventType.PaymentHacked, args);
							}
							else if (pResult == ReceiptVerificationResult.Error)
							{
								// Error means the backend could not decide, so the receipt is kept
								// and saved at once to survive a restart.
								ReconcileGoogleIAPProductAttempt reconcileAttempt = new ReconcileGoogleIAPProductAttempt (ReceiptVerificationResult.Error, pJSONData, pSignature, pGoogleBillingVersion, pCurrencyCode, pPrice, pIsRestore);

								_unreconciledGoogleIAPProducts.Add (reconcileAttempt);

								SaveUnreconciledPayments ();

								if (Connect.EnableDebugLogging)
								{
									Debug.Log ("Process Google IAP receipt came back with an error. Storing for reconciliation later. JSONData:" + pJSONData);
								}
							}

							return pResult;
						});
					});
				});
			}
			else
			{
				return _paymentBackend.VerifyGoogleIAP (pJSONData, pSignature, pGoogleBillingVersion).Then (pResult => {
					if (pResult == ReceiptVerificationResult.Succeeded)
					{
						_marketingDispatcher.Dispatch (MarketingEventType.GoogleIAPSucceeded, googleEventArgs);
					}
					else if (pResult == ReceiptVerificationResult.Failed)
					{
						if (Connect.EnableDebugLogging)
						{
							Debug.Log ("Process Google IAP receipt came back as FAILED, probably a hack attempt");
						}

						PaymentsHackedEventArgs args = new PaymentsHackedEventArgs ("Possible hack, In app purchase - verify receipt for Android failed");

						_marketingDispatcher.Dispatch (MarketingEventType.PaymentHacked, args);
					}
					else if (pResult == ReceiptVerificationResult.Error)
					{
						// Same retry storage as the authorized branch. Reconciling later may take
						// the other branch if authorization has changed by then.
						ReconcileGoogleIAPProductAttempt reconcileAttempt = new ReconcileGoogleIAPProductAttempt (ReceiptVerificationResult.Error, pJSONData, pSignature, pGoogleBillingVersion, pCurrencyCode, pPrice, pIsRestore);

						_unreconciledGoogleIAPProducts.Add (reconcileAttempt);

						SaveUnreconciledPayments ();

						if (Connect.EnableDebugLogging)
						{
							Debug.Log ("Verifying Google IAP receipt came back with an error. Storing for reconciliation later. JSONData:" + pJSONData);
						}
					}

					return pResult;
				});
			}
		}



		/// <summary>
		/// Attempts to reconcile any unreconciled Apple IAP products with the service. Use this if you suspect there are payments which could not be verified with the payment service. Any calls to verify receipts which result in an error will be stored on the local device, and by calling this method they can possibly be reconciled.
		/// </summary>
		/// <returns>The async results of payment reconciliation.</returns>
		public Async<List<ReconcileAppleIAPProductAttempt>> ReconcileAppleIAPProducts()
		{
			// When nothing is pending, returns an already-completed empty list and makes no
			// backend call.
			if (_unreconciledAppleIAPProducts.Count == 0)
			{
				return Async<List<ReconcileAppleIAPProductAttempt>>.MakePrecompleted (new List<ReconcileAppleIAPProductAttempt>());
			}

			if (Connect.EnableDebugLogging)
			{
				Debug.Log ("Started reconciling Apple IAP products");
			}

			// Copy then clear, as for Google: items that error again are re-added by
			// ProcessAppleIAPReceipt, not duplicated.
			List<ReconcileAppleIAPProductAttempt> productsToReconcile = new List<ReconcileAppleIAPProductAttempt> (_unreconciledAppleIAPProducts);

			_unreconciledAppleIAPProducts.Clear ();

			Async<List<ReconcileAppleIAPProductAttempt>> reconcileAsync = new Async<List<ReconcileAppleIAPProductAttempt>> ();

			List<Async<ReceiptVerificationResult>> asyncList = new List<Async<ReceiptVerificationResult>> ();

			for (int i = 0; i < productsToReconcile.Count; ++i)
			{
				ReconcileAppleIAPProductAttempt currentProduct = productsToReconcile [i];

				asyncList.Add (ProcessAppleIAPReceipt (currentProduct.ProductId, currentProduct.Receipt, currentProduct.CurrencyCode, currentProduct.Price, currentProduct.AppleTransactionId, currentProduct.IsRestore).Then (pResult => {
					currentProduct.Result = pResult;

					return pResult;
				}));
			}

			// Saves once after all retries finish. The list then holds only items that errored
			// again.
			Async.WaitMultiple (asyncList, (List<ReceiptVerificationResult> pResults) => {

				if (Connect.EnableDebugLogging)
				{
					for (int i = 0; i < productsToReconcile.Count; ++i)
					{
						if (productsToReconcile [i].Result == ReceiptVerificationResult.Error)
						{
							Debug.LogError ("Failed to reconcile product with productID:" + productsToReconcile[i].ProductId);
						}
					}
				}

				if (Connect.EnableDebugLogging)
				{
					Debug.Log ("Completed reconciling Apple IAP products");
				}

				SaveUnreconciledPayments();

				reconcileAsync.Complete(productsToReconcile);

			});

			return reconcileAsync;
		}


		/// <summary>
		/// Process the receipt of an apple IAP product. This should be called immediately after an Apple IAP is received and verified on the device side.
		/// </summary>
		/// <param name="pProductId">The product ID that was provided by the Apple IAP that was bought</param>
		/// <param name="pReceipt">The receipt token which was provided by the device by Apple that can be used to verify the purchase</param>
		/// <param name="pCurrencyCode">The currency code of the currency that was used to purchase the IAP product.</param>
		/// <param name="pPrice">The amount charged for this purchase in a particular currency</param>
		/// <param name="pAppleTransactionId">The transaction ID given by Apple for this purchase</param>
		/// <param name="pIsRestore">Whether this payment also already paid for before - used when the user deletes the app and reinstalls it - the payment must be restored</param>
		/// <returns>An async representing the result of the ProcessAppleIAPReceipt request</returns>
		public Async<ReceiptVerificationResult> ProcessAppleIAPReceipt(string pProductId, string pReceipt, string pCurrencyCode, float pPrice, string pAppleTransactionId, bool pIsRestore)
		{
			AppleIAPSucceededEventArgs appleArgs = new AppleIAPSucceededEventArgs (pProductId, pReceipt, pPrice, pCurrencyCode, pAppleTransactionId, pIsRestore);

			// Unlike Google, Apple has no payload check. Authorization alone picks the user-bound
			// path.
			if (_connect.IsAuthorized)
			{
				return _connect.Users.GetLocalUser ().Then (localUser => {
					return localUser.GetUserInfo ().Then (localUserInfo => {
						return _paymentBackend.ProcessAppleIAP (localUserInfo.UserId, pReceipt, pCurrencyCode, pPrice, pAppleTransactionId).Then (pResult => {
							if (pResult == ReceiptVerificationResult.Succeeded)
							{
								_marketingDispatcher.Dispatch (MarketingEventType.AppleIAPSucceeded, appleArgs);
							}
							else if (pResult == ReceiptVerificationResult.Failed)
							{
								PaymentsHackedEventArgs args = new PaymentsHackedEventArgs ("Possible hack, In app purchase - process receipt for iOS failed");

								_marketingDispatcher.Dispatch (MarketingEventType.PaymentHacked, args);
							}
							else if (pResult == ReceiptVerificationResult.Error)
							{
								// Entries rebuilt from storage also start as Error, matching this
								// constructor call.
								ReconcileAppleIAPProductAttempt reconcileAttempt = new ReconcileAppleIAPProductAttempt (ReceiptVerificationResult.Error, pProductId, pReceipt, pCurrencyCode, pAppleTransactionId, pPrice, pIsRestore);

								_unreconciledAppleIAPProducts.Add(reconcileAttempt);

								SaveUnreconciledPayments ();

								if (Connect.EnableDebugLogging)
								{
									Debug.Log ("Processing Apple IAP receipt came back with an error. Storing for reconciliation later. ProductID:" + pProductId);
								}
							}

							return pResult;
						});
					});
				});
			}
			else
			{
				// VerifyAppleIAP takes only the receipt. Price, currency and transaction id reach
				// only marketing and retry storage.
				return _paymentBackend.VerifyAppleIAP (pReceipt).Then (pResult => {

					if (pResult == ReceiptVerificationResult.Succeeded)
					{
						_marketingDispatcher.Dispatch (MarketingEventType.AppleIAPSucceeded, appleArgs);
					}
					else if (pResult == ReceiptVerificationResult.Failed)
					{
						PaymentsHackedEventArgs args = new PaymentsHackedEventArgs ("Possible hack, In app purchase - verify receipt for iOS failed");

						_marketingDispatcher.Dispatch (MarketingEventType.PaymentHacked, args);
					}
					else if (pResult == ReceiptVerificationResult.Error)
					{
						ReconcileAppleIAPProductAttempt reconcileAttempt = new ReconcileAppleIAPProductAttempt (ReceiptVerificationResult.Error, pProductId, pReceipt, pCurrencyCode, pAppleTransactionId, pPrice, pIsRestore);

						_unreconciledAppleIAPProducts.Add(reconcileAttempt);

						SaveUnreconciledPayments ();

						if (Connect.EnableDebugLogging)
						{
							Debug.Log ("Verifying Apple IAP receipt came back with an error. Storing for reconciliation later. ProductID:" + pProductId);
						}
					}

					return pResult;
				});
			}
		}

        /// <summary>
        /// List all the products on offer for IAP
        /// </summary>
        /// <returns>An async representing the result of the ListProducts request</returns>
        public Async<List<Product>> GetProducts()
        {
			// Unauthorized callers get a completed null, not an empty list. Callers must handle
			// null.
			if (!_connect.IsAuthorized)
			{
				return Async<List<Product>>.MakePrecompleted (null);
			}

			List<Product> list = new List<Product>();

			// TryGet overwrites list. The initial empty list is only used if that call leaves it
			// unchanged.
			bool cacheSuccess = _productCache.TryGet (_connect.ClientId, out list);

			if (!cacheSuccess)
			{
				return _paymentBackend.GetProductList ().Then (productList => {
					// A null backend result is not cached, so the next call queries the backend
					// again.
					if (productList != null)
					{
						// Lifespan is passed in seconds: 24 hours gives 86400.
						_productCache.Update (_connect.ClientId, productList, (int)TimeSpan.FromHours (ProductCacheLifespanInHours).TotalSeconds);
					}

					return productList;
				});
			}

			return Async<List<Product>>.MakePrecompleted (list);
        }

		/// <summary>
		/// Rewrites both keys in full from memory each call. The field order here must match
		/// LoadUnreconciledPayments exactly.
		/// </summary>
		void SaveUnreconciledPayments()
		{
			using (var memStream = new MemoryStream())
			{
				using (var binWriter = new BinaryWriter(memStream))
				{
					// Count prefix, then one record per item. BinaryWriter writes each string
					// length-prefixed, so a null field throws.
					binWriter.Write (_unreconciledGoogleIAPProducts.Count);

					foreach (ReconcileGoogleIAPProductAttempt product in _unreconciledGoogleIAPProducts)
					{
						binWriter.Write (product.CurrencyCode);
						binWriter.Write (product.GoogleBillingVersion);
						binWriter.Write (product.JSONData);
						binWriter.Write (product.Price);
						binWriter.Write (product.Signature);
						binWriter.Write (product.IsRestore);
					}
				}

				_connect.UserData.Storage.Set (UnreconciledGoogleIAPPaymentsStorageKey, memStream.ToArray ());
				_connect.UserData.Save ();
			}

			using (var memStream = new MemoryStream())
			{
				using (var binWriter = new BinaryWriter(memStream))
				{
					binWriter.Write (_unreconciledAppleIAPProducts.Count);

					foreach (ReconcileAppleIAPProductAttempt product in _unreconciledAppleIAPProducts)
					{
						// Apple record order: transaction id, currency, price, product id,
						// receipt, restore flag.
						binWriter.Write (product.AppleTransactionId);
						binWriter.Write (product.CurrencyCode);
						binWriter.Write (product.Price);
						binWriter.Write (product.ProductId);
						binWriter.Write (product.Receipt);
						binWriter.Write (product.IsRestore);
					}
				}

				_connect.UserData.Storage.Set (UnreconciledAppleIAPPaymentsStorageKey, memStream.ToArray ());
				_connect.UserData.Save ();
			}
		}

		/// <summary>
		/// Used only at construction. Reading stops after count records, so a truncated blob throws
		/// from the reader.
		/// </summary>
		void LoadUnreconciledPayments()
		{
			_unreconciledGoogleIAPProducts.Clear ();

			if (_connect.UserData.Storage.Has (UnreconciledGoogleIAPPaymentsStorageKey))
			{
				using (var memStream = new MemoryStream(_connect.UserData.Storage.GetBytes (UnreconciledGoogleIAPPaymentsStorageKey)))
				using (var binReader = new BinaryReader(memStream))
				{
					// Record order must mirror SaveUnreconciledPayments: currency, billing
					// version, json, price, signature, restore flag.
					int count = binReader.ReadInt32 ();

					while (count-- > 0)
					{
						string currencyCode = binReader.ReadString ();
						string googleBillingVersion = binReader.ReadString ();
						string jsonData = binReader.ReadString ();
						float price = binReader.ReadSingle ();
						string signature = binReader.ReadString ();
						bool isRestore = binReader.ReadBoolean ();

						ReconcileGoogleIAPProductAttempt reconcileAttempt = new ReconcileGoogleIAPProductAttempt (ReceiptVerificationResult.Error, jsonData, signature, googleBillingVersion, currencyCode, price, isRestore);

						_unreconciledGoogleIAPProducts.Add (reconcileAttempt);
					}
				}
			}

			// Apple entries are loaded independently of the Google key, so either key may be
			// absent.
			_unreconciledAppleIAPProducts.Clear ();

			if (_connect.UserData.Storage.Has (UnreconciledAppleIAPPaymentsStorageKey))
			{
				using (var memStream = new MemoryStream(_connect.UserData.Storage.GetBytes (UnreconciledAppleIAPPaymentsStorageKey)))
				using (var binReader = new BinaryReader(memStream))
				{
					int count = binReader.ReadInt32 ();

					while (count-- > 0)
					{
						string appleTransactionId = binReader.ReadString ();
						string currencyCode = binReader.ReadString ();
						float price = binReader.ReadSingle ();
						string productId = binReader.ReadString ();
						string receipt = binReader.ReadString ();
						bool isRestore = binReader.ReadBoolean ();

						ReconcileAppleIAPProductAttempt reconcileAttempt = new ReconcileAppleIAPProductAttempt (ReceiptVerificationResult.Error, productId, receipt, currencyCode, appleTransactionId, price, isRestore);

						_unreconciledAppleIAPProducts.Add (reconcileAttempt);
					}
				}
			}
		}
	}
}
