using System.Collections.Generic;
using Quaravel;

namespace EVDAFEN
{
	/// <summary>
	/// The Google Play store as the game's purchasing service: purchases complete with their
	/// receipt (JSON and signature) and stay unverified until the server has checked them.
	/// </summary>
	public partial class GooglePlayPurchaseManager : IInAppPurchasingService
	{
		/// <summary>
		/// In-app billing API version that the receipts come from.
		/// </summary>
		public const string GoogleBillingVersion = "3";

		private Async<InAppPurchaseResult> _pendingPurchase;
		private string _pendingPurchaseSKU;
		private List<InAppPurchaseResult> _unverifiedProducts = new List<InAppPurchaseResult>();

		public bool IsInitialized
		{
			get { return _billingAvailable && IsReadyForPurchase; }
		}

		/// <summary>
		/// Google receipts are checked by the game's server.
		/// </summary>
		public bool UseThirdPartyVerification
		{
			get { return true; }
		}

		public string GetReadablePrice(string pSKU)
		{
			PurchaseProductData data = IsReadyForPurchase ? GetProductData(pSKU) : null;
			return data != null ? data.Price : string.Empty;
		}

		/// <summary>
		/// Completes with the receipt once the store has taken payment, or Failed. One purchase runs
		/// at a time.
		/// </summary>
		public Async<InAppPurchaseResult> Purchase(string pSKU, string pDeveloperPayload)
		{
			if (_pendingPurchase != null)
			{
				return Async<InAppPurchaseResult>.MakePrecompleted(new InAppPurchaseResult { State = InAppPurchaseState.Failed, SKU = pSKU });
			}
			_pendingPurchase = new Async<InAppPurchaseResult>();
			_pendingPurchaseSKU = pSKU;
			_currentPurchaseProductId = pSKU;
			Async<InAppPurchaseResult> purchase = _pendingPurchase;
			GoogleIAB.purchaseProduct(pSKU, pDeveloperPayload);
			return purchase;
		}

		public IEnumerable<InAppPurchaseResult> GetUnverifiedProducts()
		{
			return new List<InAppPurchaseResult>(_unverifiedProducts);
		}

		/// <summary>
		/// A verified receipt leaves the product owned until it is consumed; a rejected one drops the
		/// product from the purchase history.
		/// </summary>
		public void SetProductVerificationStatus(InAppPurchaseResult pProduct, bool pVerified)
		{
			_unverifiedProducts.Remove(pProduct);
			if (!pVerified)
			{
				SetPurchaseHistoryQuantity(pProduct.SKU, 0);
			}
		}

		public void SetProductVerificationStatus(string pSKU, bool pVerified)
		{
			_unverifiedProducts.RemoveAll(product => product.SKU == pSKU);
			if (!pVerified)
			{
				SetPurchaseHistoryQuantity(pSKU, 0);
			}
		}

		public ICollection<string> GetOwnedProducts()
		{
			List<string> owned = new List<string>();
			foreach (KeyValuePair<string, PurchaseItem> pair in _purchaseHistory)
			{
				if (pair.Value.quantity > 0 && !_unverifiedProducts.Exists(product => product.SKU == pair.Key))
				{
					owned.Add(pair.Key);
				}
			}
			return owned;
		}

		public void Consume(string pSKU)
		{
			GoogleIAB.consumeProduct(pSKU);
		}

		/// <summary>
		/// Purchases that the store's inventory restores are unverified, like new ones, until the
		/// server has checked them. Runs before the inventory is signalled as restored.
		/// </summary>
		private void HandleServiceInventoryRestored(List<GooglePurchase> pPurchases, List<GoogleSkuInfo> pSkus)
		{
			foreach (GooglePurchase purchase in pPurchases)
			{
				if (purchase.purchaseState == GooglePurchase.GooglePurchaseState.Purchased && !_unverifiedProducts.Exists(product => product.JSONData == purchase.originalJson))
				{
					_unverifiedProducts.Add(NewReceipt(purchase.productId, purchase.originalJson, purchase.signature, pSkus));
				}
			}
		}

		private void HandleServicePurchaseAwaitingVerification(string pPurchaseData, string pSignature)
		{
			string sku = Quaravel.JSON.JValue.Parse(pPurchaseData)["productId"].StringValue;
			InAppPurchaseResult result = NewReceipt(sku, pPurchaseData, pSignature, _productInfo);
			_unverifiedProducts.Add(result);
			CompletePendingPurchase(sku, result);
		}

		private static InAppPurchaseResult NewReceipt(string pSKU, string pPurchaseData, string pSignature, List<GoogleSkuInfo> pSkus)
		{
			GoogleSkuInfo info = pSkus == null ? null : pSkus.Find(skuInfo => skuInfo.productId == pSKU);
			return new InAppPurchaseResult
			{
				State = InAppPurchaseState.Succeeded,
				SKU = pSKU,
				JSONData = pPurchaseData,
				Signature = pSignature,
				GoogleBillingVersion = GoogleBillingVersion,
				Price = info != null ? info.priceAmountMicros / 1000000f : 0f,
				CurrencyCode = info != null ? info.priceCurrencyCode : string.Empty
			};
		}

		private void HandleServicePurchaseFailed(string pError)
		{
			CompletePendingPurchase(_pendingPurchaseSKU, new InAppPurchaseResult { State = InAppPurchaseState.Failed, SKU = _pendingPurchaseSKU });
		}

		private void CompletePendingPurchase(string pSKU, InAppPurchaseResult pResult)
		{
			if (_pendingPurchase != null && pSKU == _pendingPurchaseSKU)
			{
				Async<InAppPurchaseResult> purchase = _pendingPurchase;
				_pendingPurchase = null;
				_pendingPurchaseSKU = null;
				purchase.Complete(pResult);
			}
		}
	}
}
