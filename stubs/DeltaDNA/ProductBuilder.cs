// Stand-in for the DeltaDNA analytics SDK (namespace Quaravel.DeltaDNA as its callers name it): builds the products
// part of a transaction event.
using System.Collections.Generic;

namespace Quaravel.DeltaDNA
{
	public class ProductBuilder
	{
		private Dictionary<string, object> dict = new Dictionary<string, object>();

		public ProductBuilder AddRealCurrency(string currencyType, int currencyAmount)
		{
			var realCurrency = new Dictionary<string, object>();
			realCurrency.Add("realCurrencyType", currencyType);
			realCurrency.Add("realCurrencyAmount", currencyAmount);
			dict["realCurrency"] = realCurrency;
			return this;
		}

		public Dictionary<string, object> ToDictionary()
		{
			return dict;
		}
	}
}
