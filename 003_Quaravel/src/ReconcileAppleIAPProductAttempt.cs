namespace Quaravel
{
	/// <summary>
	/// Stores verification results of attempts to reconcile Apple IAP products on this client.
	/// </summary>
	public class ReconcileAppleIAPProductAttempt
	{
		/// <summary>
		/// Starts as Error for every stored entry. The reconcile pass sets it to the outcome of the
		/// latest retry.
		/// </summary>
		ReceiptVerificationResult _result;

		string _productId;
		string _receipt;
		string _currencyCode;
		string _appleTransactionId;
		float _price;
		bool _isRestore;

		/// <summary>
		/// Note the argument order: the transaction id comes before price. Stored records use a
		/// different order, so match by name when changing either.
		/// </summary>
		internal ReconcileAppleIAPProductAttempt (ReceiptVerificationResult pResult, string pProductID, string pReceipt, string pCurrencyCode, string pAppleTransactionID, float pPrice, bool pIsRestore)
		{
			_result = pResult;

			_productId = pProductID;

			_receipt = pReceipt;

			_currencyCode = pCurrencyCode;

			_appleTransactionId = pAppleTransactionID;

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

			// Only the payment code in this assembly updates the result after a retry, so callers
			// see it as read-only.
			internal set
			{
				_result = value;
			}
		}

		/// <summary>
		/// The Apple Product ID the in app purchase was for.
		/// </summary>
		public string ProductId
		{
			get
			{
				return _productId;
			}
		}

		/// <summary>
		/// The receipt token.
		/// </summary>
		public string Receipt
		{
			get
			{
				return _receipt;
			}
		}

		/// <summary>
		/// The currency the product was purchased in - in the form of AUD, USD, GBP etc.
		/// </summary>
		public string CurrencyCode
		{
			get
			{
				return _currencyCode;
			}
		}

		/// <summary>
		/// The Apple Transaction ID provided by Apple for this purchase.
		/// </summary>
		public string AppleTransactionId
		{
			get
			{
				return _appleTransactionId;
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
