/*
 * Purchase manager that reports itself unavailable and not ready. It stores nothing, returns no
 * product data, and answers every Purchase with a failure.
 */
namespace EVDAFEN
{
	public class DummyPurchaseManager : PurchaseManager
	{
		public DummyPurchaseManager()
		{
		}

		public override void Initialize(string[] pAvailableSKUs)
		{			
		}

		public override bool IsAvailable
		{
			get
			{
				return false;
			}
		}

		public override void RestorePurchases()
		{	
		}
		
		public override void Purchase(string pProductId, int pQuantity)
		{
			// The failure is signalled 1.5 seconds later through qualeVex.Instance.Delay, after
			// Purchase has already returned.
			qualeVex.Instance.Delay(1.5f, () =>
				{
					this.SignalPurchaseFailure(false, pProductId, "Dummy manager");
					
				});
		}

		public override void RequestData (string[] pProductIds)
		{
		}

		public override PurchaseProductData GetProductData(string pProductId)
		{
			return null;
		}

		public override bool IsReadyForPurchase 
		{
			get {
				return false;
			}
		}
	}
}
