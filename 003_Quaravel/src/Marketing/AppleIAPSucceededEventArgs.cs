/*
 * Carries the details of a finished Apple in-app purchase or restore to marketing event callbacks.
 * These are the product id, receipt, price, currency code, Apple transaction id and restore flag.
 * Every value is set once by the constructor and exposed read-only.
 */
using System;

namespace Quaravel.Marketing
{
	class AppleIAPSucceededEventArgs : EventArgs
	{
		private string _productId;
		private string _receipt;
		private float _price;
		private string _currencyCode;
		private string _appleTransactionId;
		private bool _isRestore;

		public AppleIAPSucceededEventArgs (string pProductID, string pReceipt, float pPrice, string pCurrencyCode, string pAppleTransactionID, bool pIsRestore)
		{
			_productId = pProductID;
			_receipt = pReceipt;
			_price = pPrice;
			_currencyCode = pCurrencyCode;
            _appleTransactionId = pAppleTransactionID;
			_isRestore = pIsRestore;
		}

		public string ProductId { get { return _productId; } }
		public string Receipt { get { return _receipt; } }
		public float Price { get { return _price; } }
		public string CurrencyCode { get { return _currencyCode; } }
		public string AppleTransactionId { get { return _appleTransactionId; } }
		public bool IsRestore { get { return _isRestore; } }

	}
}
