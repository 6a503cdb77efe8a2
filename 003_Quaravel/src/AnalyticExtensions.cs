/*
 * Turns a float price into an integer made of its digits.
 */
using UnityEngine;
using System.Text.RegularExpressions;

namespace Quaravel
{
	internal static class AnalyticExtensions
	{
		public static int TransactionEventFormat(this float pPrice)
		{
			string priceString = pPrice.ToString();
			string noDecimals = Regex.Replace(priceString, @"\D", string.Empty);

			int priceExponentFloor = Mathf.FloorToInt(Mathf.Log10(pPrice));
			// For 4.5, the digits are "45" and floor(log10 4.5) is 0, so padding to 3 gives 450.
			noDecimals = noDecimals.PadRight( 3 + priceExponentFloor, '0');
			return int.Parse(noDecimals);
		}
	}
}
