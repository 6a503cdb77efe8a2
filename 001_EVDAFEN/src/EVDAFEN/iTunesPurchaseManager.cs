/*
 * The constructor throws NotSupportedException, so this manager cannot be created. Its members
 * report unavailable and no product data, RestorePurchases and Purchase throw the same exception,
 * and IsReadyForPurchase returns true.
 */
using System;

namespace EVDAFEN
{
	public class iTunesPurchaseManager : PurchaseManager
	{
		public iTunesPurchaseManager()
		{
			throw new NotSupportedException("This manager is not supported on this platform");
		}

		public override void Initialize(string[] pAvailableSKUs)
		{
			_availableSKUs	= pAvailableSKUs;
		}
		
		public override bool IsAvailable
		{
			get
			{
				return false;
			}
		}

		public override void RequestData (string[] pProductIds)
		{
		}

		public override PurchaseProductData GetProductData(string pProductId)
		{
			return null;
		}

		public override void RestorePurchases()
		{	
			throw new NotSupportedException("This manager is not supported on this platform");
		}
		
		public override void Purchase(string pProductId, int pQuantity)
		{
			throw new NotSupportedException("This manager is not supported on this platform");
		}

		public override bool IsReadyForPurchase 
		{
			get {
				return true;
			}
		}
	}
}
