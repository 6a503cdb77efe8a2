/*
 * Adds hashing extension methods for strings and byte arrays that return either raw digests or hex
 * strings produced by ToHexString. Strings are UTF-8 encoded before hashing. All MD5 calls share
 * one static provider, while each HMAC call creates and disposes its own keyed instance.
 */
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace Quaravel
{
    internal static class Crypto
    {
        static MD5CryptoServiceProvider _md5Provider = new MD5CryptoServiceProvider();

        public static string MD5(this string pStringToHash)
        {
            return pStringToHash.MD5Bytes().ToHexString();
        }

        public static string MD5(this byte[] pBytesToHash)
        {
            return pBytesToHash.MD5Bytes().ToHexString();
        }

        public static byte[] MD5Bytes(this string pStringToHash)
        {
            return _md5Provider.ComputeHash(Encoding.UTF8.GetBytes(pStringToHash));
        }

        public static byte[] MD5Bytes(this byte[] pBytesToHash)
        {
            return _md5Provider.ComputeHash(pBytesToHash);
        }

        /// <summary>
        /// Hashes only pLength bytes starting at pOffset; offset 4 with length 8 covers indices 4
        /// through 11.
        /// </summary>
        public static byte[] MD5Bytes(this byte[] pBytesToHash, int pOffset, int pLength)
        {
            return _md5Provider.ComputeHash(pBytesToHash, pOffset, pLength);
        }

        public static string HMACSHA256(this string pStringToHash, string pSecret)
        {
            // The secret is ASCII-encoded but the message UTF-8, so a secret with non-ASCII
            // characters gives a different key than its UTF-8 bytes would.
            using (var hmac = new HMACSHA256(Encoding.ASCII.GetBytes(pSecret)))
            {
                var bytes = Encoding.UTF8.GetBytes(pStringToHash);
                return hmac.ComputeHash(bytes).ToHexString();
            }
        }

        public static string HMACSHA1(this string pStringToHash, string pSecret)
        {
            using (var hmac = new HMACSHA1(Encoding.ASCII.GetBytes(pSecret)))
            {
                var bytes = Encoding.UTF8.GetBytes(pStringToHash);
                return hmac.ComputeHash(bytes).ToHexString();
            }
        }

    }
}
