// Stand-in for the store's purchase signing: the billing stand-in signs purchase JSON with a key that only the
// stand-ins know, and the server stand-in checks it (HMAC-SHA256, base64).
using System;
using System.Security.Cryptography;
using System.Text;

namespace StandIn.Server
{
	public static class PurchaseSignature
	{
		private static readonly byte[] Key = Encoding.UTF8.GetBytes("stand-in billing: purchase signing key");

		public static string Sign(string purchaseJson)
		{
			return Convert.ToBase64String(HMACSHA256.HashData(Key, Encoding.UTF8.GetBytes(purchaseJson ?? string.Empty)));
		}

		public static bool Verify(string purchaseJson, string signature)
		{
			if (string.IsNullOrEmpty(purchaseJson) || string.IsNullOrEmpty(signature))
			{
				return false;
			}
			byte[] given;
			try
			{
				given = Convert.FromBase64String(signature);
			}
			catch (FormatException)
			{
				return false;
			}
			return CryptographicOperations.FixedTimeEquals(given, HMACSHA256.HashData(Key, Encoding.UTF8.GetBytes(purchaseJson)));
		}
	}
}
