/*
 * Adds extension helpers for integer formatting with digit grouping, Roman numerals, hex,
 * character-class checks, word wrapping, Base64 and unescaping. The public FormatInteger overloads
 * all lead to one private routine that reads the static DigitGroupSeparator and DigitGroupCount
 * fields, so changing those fields affects every later call.
 */
using System;
using System.Text;

namespace Quaravel
{
	/// <summary>
	/// Provides helper methods for the string class.
	/// </summary>
	internal static class StringExtensions
	{
		private static readonly char[] _hexCharacters = { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'a', 'b', 'c', 'd', 'e', 'f' };
		private static readonly int[] _romanNumeralValues = { 1000, 900, 500, 400, 100, 90, 50, 40, 10, 9, 5, 4, 1 };
		private static readonly string[] _romanNumerals = { "M", "CM", "D", "CD", "C", "XC", "L", "XL", "X", "IX", "V", "IV", "I" };

		public static char DigitGroupSeparator = ',';
		public static int DigitGroupCount = 3;

		public static string FormatInteger(this int pValue)
		{
			return FormatInteger((long)pValue);
		}

		/// <summary>
		/// Goes straight to the private overload with the sign flag set; the int converts
		/// implicitly to long.
		/// </summary>
		public static string FormatIntegerWithExplicitSign(this int pValue)
		{
			return FormatInteger(pValue, true);
		}

		public static string FormatInteger(this long pValue)
		{
			return FormatInteger(pValue, false);
		}

		/// <summary>
		/// Digits are filled right to left into a 32-char buffer, with every (DigitGroupCount+1)th
		/// slot from the right holding the separator. With the defaults, 1234567 fills 7, 6, 5,
		/// then ',', then 4, 3, 2, then ',', then 1, giving "1,234,567".
		/// </summary>
		private static string FormatInteger(this long pValue, bool pAddSignForPositiveNumbers)
		{
			if (pValue == 0) { return "0"; }

			char[] digits = new char[32];
			long val = Math.Abs(pValue);
			int index = digits.Length - 1;
			while (val > 0 && index >= 0)
			{
				// digits.Length - index is the 1-based position from the right, so with a group
				// count of 3 positions 4, 8, 12 and so on are separators. A separator slot
				// consumes no digit, and the loop ends once val reaches 0, so no separator
				// precedes the leading digit.
				if (((digits.Length - index) % (DigitGroupCount + 1)) == 0)
				{
					digits[index] = DigitGroupSeparator;
				}
				else
				{
					digits[index] = (char)('0' + (val % 10));
					val /= 10;
				}
				index--;
			}
			// The sign goes in the slot just left of the highest digit. Zero returned earlier, so
			// it never gets a '+'.
			if (pValue < 0)
			{
				digits[index--] = '-';
			}
			else if (pValue > 0 && pAddSignForPositiveNumbers)
			{
				digits[index--] = '+';
			}

			// index + 1 is the leftmost filled slot.
			return new string(digits, index + 1, digits.Length - (index + 1));
		}

		/// <summary>
		/// Greedy: repeatedly subtracts the largest table value that fits, so 1994 becomes M, CM,
		/// XC, IV = "MCMXCIV". Zero or negative input yields an empty string.
		/// </summary>
		public static string ToRomanNumerals(this int pInput)
		{
			StringBuilder result = new StringBuilder();
			// Loop through each of the values to diminish the number
			for (int i = 0; i < _romanNumeralValues.Length; i++)
			{
				while (pInput >= _romanNumeralValues[i])
				{
					// Subtract the number from the value
					pInput -= _romanNumeralValues[i];
					// Add the roman numeral
					result.Append(_romanNumerals[i]);
				}
			}
			return result.ToString();
		}

		/// <summary>
		/// Two lowercase hex characters per byte, high nibble first, so 0x3A gives "3a".
		/// </summary>
		public static string ToHexString(this byte[] pBytes)
		{
			char[] val = new char[pBytes.Length * 2];
			for (int i = 0; i < pBytes.Length; i++)
			{
				val[i * 2] = _hexCharacters[(pBytes[i] >> 4) & 0xf];
				val[i * 2 + 1] = _hexCharacters[pBytes[i] & 0xf];
			}
			return new string(val);
		}

		/// <summary>
		/// Uses char.IsLetterOrDigit, so non-ASCII letters and digits also count; null or empty
		/// gives false.
		/// </summary>
		public static bool IsAlphanumeric(this string pString)
		{
			if (string.IsNullOrEmpty(pString))
			{
				return false;
			}
			for (int i = 0; i < pString.Length; ++i)
			{
				if (!char.IsLetterOrDigit(pString[i])) { return false; }
			}
			return true;
		}

		/// <summary>
		/// char.IsDigit accepts any Unicode decimal digit, not only 0-9.
		/// </summary>
		public static bool IsNumeric(this string pString)
		{
			if (string.IsNullOrEmpty(pString)) { return false; }
			for (int i = 0; i < pString.Length; ++i)
			{
				if (!char.IsDigit(pString[i])) { return false; }
			}
			return true;
		}

		/// <summary>
		/// True only for a non-empty string of letters or digits whose first character is not a
		/// digit.
		/// </summary>
		public static bool IsValidCSharpIdentifier(this string pString)
		{
			if (string.IsNullOrEmpty(pString) || char.IsDigit(pString[0]) || !IsAlphanumeric(pString))
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// lineLength is the space left on the current line, and each word costs its length plus
		/// one trailing space. A word that does not fit starts a new line. With a limit of 10, "aa
		/// bbbbbbb cc" becomes "aa \nbbbbbbb cc", keeping the space before the break.
		/// </summary>
		public static string WordWrap(this string pString, int pMaxCharactersPerLine)
		{
			if (string.IsNullOrEmpty(pString)) { return string.Empty; }

			int lineLength = pMaxCharactersPerLine;
			// Consecutive separators produce empty words, and each one still adds a space.
			string[] words = pString.Split(new char[] { ' ', '\t', '\n' });
			StringBuilder wrapped = new StringBuilder();
			foreach (string word in words)
			{
				if ((word.Length + 1) > lineLength)
				{
					wrapped.Append('\n');
					lineLength = pMaxCharactersPerLine - word.Length;
				}
				else
				{
					lineLength -= word.Length + 1;
				}

				wrapped.Append(word).Append(" ");
			}
			// Trim removes the final space, and also the leading newline produced when the first
			// word exceeds the limit.
			return wrapped.ToString().Trim();
		}

		public static string Base64Encode(this byte[] pBytes)
		{
			return Convert.ToBase64String(pBytes);
		}

		/// <summary>
		/// Encodes only the first pLength bytes.
		/// </summary>
		public static string Base64Encode(this byte[] pBytes, int pLength)
		{
			return Convert.ToBase64String(pBytes, 0, pLength);
		}

		/// <summary>
		/// Convert.FromBase64String throws FormatException for text that is not valid Base64.
		/// </summary>
		public static byte[] Base64Decode(this string pString)
		{
			return Convert.FromBase64String(pString);
		}

		// https://en.wikipedia.org/wiki/Escape_sequences_in_C#Table_of_escape_sequences
		public static string Unescape(this string pString)
		{
			// Works in a single left-to-right pass, and the ++i consumes the escaped character. A
			// doubled backslash followed by n therefore becomes one backslash and a literal n, not
			// a newline.
			StringBuilder builder = new StringBuilder(pString.Length);
			for (int i = 0; i < pString.Length; i++)
			{
				if (pString[i] == '\\')
				{
					++i;
					if (i < pString.Length)
					{
						switch (pString[i])
						{
						case 't':
							builder.Append('\t');
							break;
						case 'r':
							builder.Append('\r');
							break;
						case 'n':
							builder.Append('\n');
							break;
						case '\\':
							builder.Append('\\');
							break;
						case '"':
							builder.Append('"');
							break;
						case '\'':
							builder.Append('\'');
							break;
						default:
							// other escape sequences are left un-expanded.
							// e.g. the string "foo \\bar" is unescaped to "foo \bar"
							// but the string "foo \\qbar" is not unescaped.
							builder.Append('\\').Append(pString[i]);
							break;
						}
					}
				}
				else
				{
					builder.Append(pString[i]);
				}
			}
			return builder.ToString();
		}
	}
}
