using System.Collections.Generic;
using Quaravel;

namespace EVDAFEN
{
	public enum InAppPurchaseState
	{
		Succeeded,
		Failed
	}

	/// <summary>
	/// A store purchase as the store reported it: its receipt (JSON and signature) goes to the
	/// server for verification.
	/// </summary>
	public class InAppPurchaseResult
	{
		public InAppPurchaseState State;
		public string SKU;
		public string JSONData;
		public string Signature;
		public string GoogleBillingVersion;
		public float Price;
		public string CurrencyCode;
	}

	/// <summary>
	/// The store that Services hands out. A purchase made through Purchase stays unverified until
	/// SetProductVerificationStatus; owned products are the store's unconsumed purchases that are
	/// not waiting for verification.
	/// </summary>
	public interface IInAppPurchasingService
	{
		bool IsInitialized { get; }
		bool UseThirdPartyVerification { get; }
		string GetReadablePrice(string pSKU);
		Async<InAppPurchaseResult> Purchase(string pSKU, string pDeveloperPayload);
		IEnumerable<InAppPurchaseResult> GetUnverifiedProducts();
		void SetProductVerificationStatus(InAppPurchaseResult pProduct, bool pVerified);
		void SetProductVerificationStatus(string pSKU, bool pVerified);
		ICollection<string> GetOwnedProducts();
		void Consume(string pSKU);
	}
}
