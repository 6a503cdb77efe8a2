using System;

namespace Quaravel
{
	/// <summary>
	/// Stores verification results of attempts to reconcile Google IAP products on this client.
	/// </summary>
	public class ReconcileGoogleIAPProductAttempt
	{
		/// <summary>
		/// Starts as Error for entries built from storage or failed calls. Reconciliation
		/// overwrites it with the latest retry outcome.
		/// </summary>
		ReceiptVerificationResult _result;

		string _JSONData;
		string _signature;
		string _googleBillingVersion;
		string _currencyCode;
		float _price;
		bool _isRestore;

		/// <summary>
		/// Currency comes before price here, but the JSON, signature and billing version are what
		/// the backend re-verifies. All string fields must be non-null to be saved.
		/// </summary>
		internal ReconcileGoogleIAPProductAttempt (ReceiptVerificationResult pResult, string pJSONData, string pSignature, string pGoogleBillingVersion, string pCurrencyCode, float pPrice, bool pIsRestore)
		{
			_result = pResult;

			_JSONData = pJSONData;

			_signature = pSignature;

			_googleBillingVersion = pGoogleBillingVersion;

			_currencyCode = pCurrencyCode;

			_price = pPrice;

			_isRestore = pIsRestore;
		}

		/// <summary>
		/// The result of this receipt reconciliation.
		/// </summary>
		public ReceiptVerificationResult Result
		{
			get
			{
				return _result;
			}

			// Set only by the payment code in this assembly after a retry, so the outcome list can
			// report each item's latest result.
			internal set
			{
				_result = value;
			}
		}

		/// <summary>
		/// The JSON data returned as part of this product purchase.
		/// </summary>
		public string JSONData
		{
			// The raw store JSON, kept as given, because retries re-parse it for productId,
			// orderId and developerPayload.
			get
			{
				return _JSONData;
			}
		}

		/// <summary>
		/// The signature String provided by the Google Play app store when the in app purchase was purchased. This is used to perform hack verification on Quaravel's servers.
		/// </summary>
		public string Signature
		{
			get
			{
				return _signature;
			}
		}

		/// <summary>
		/// The version of the Google Play billing client which was used to perform the purchase of this IAP product.
		/// </summary>
		public string GoogleBillingVersion
		{
			get
			{
				return _googleBillingVersion;
			}
		}

		/// <summary>
		/// The currency code that the product was purchased in. This will be in the normal currency code format, such as AUD, GBP, USD etc.
		/// </summary>
		public string CurrencyCode
		{
			get
			{
				return _currencyCode;
			}
		}

		/// <summary>
		/// The price the product was purchased for.
		/// </summary>
		public float Price
		{
			get
			{
				return _price;
			}
		}

		/// <summary>
		/// Whether this payment also already paid for before - used when the user deletes the app and reinstalls it - the payment must be restored.
		/// </summary>
		public bool IsRestore
		{
			get
			{
				return _isRestore;
			}
		}
	}
}
