/*
 * Holds a product's price and currency symbol as plain strings.
 */
using UnityEngine;

namespace EVDAFEN
{
	public class PurchaseProductData
	{
		public string CurrencySymbol;
		public string Price;
	}
}
