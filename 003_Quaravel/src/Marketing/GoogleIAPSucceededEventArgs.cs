/*
 * Carries the details of a finished Google Play purchase or restore to marketing event callbacks.
 * These are the product id, signature, order id, price, currency code and restore flag. Every
 * value is set once by the constructor and exposed read-only.
 */
using System;

namespace Quaravel.Marketing
{
	class GoogleIAPSucceededEventArgs : EventArgs
	{
		private string _productId;
		private string _signature;
		private string _orderId;
		private float _price;
		private string _currencyCode;
		private bool _isRestore;

        public GoogleIAPSucceededEventArgs(string pProductID, string pSignature, string pOrderId, 
            float pPrice, string pCurrencyCode, bool pIsRestore)
		{
			_productId = pProductID;
			_signature = pSignature;
			_orderId = pOrderId;
			_price = pPrice;
			_currencyCode = pCurrencyCode;
			_isRestore = pIsRestore;
		}

		public string ProductId { get { return _productId; } }
		public string Signature { get { return _signature; } }
		public string OrderId { get { return _orderId; } }
		public float Price { get { return _price; } }
		public string CurrencyCode { get { return _currencyCode; } }
		public bool IsRestore { get { return _isRestore; } }
	}
}
