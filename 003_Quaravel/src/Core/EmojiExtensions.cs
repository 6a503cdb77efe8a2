using System.Text;

namespace Quaravel.Core
{
	public static class EmojiExtensions
	{
		/// <summary>
		/// The text without emoji (pictographs, symbols, dingbats, flags, skin tones) and the joiners and
		/// variation selectors that combine them, which the text fonts cannot draw.
		/// </summary>
		public static string RemoveEmojis(this string pText)
		{
			if (string.IsNullOrEmpty(pText))
			{
				return pText;
			}

			StringBuilder output = new StringBuilder(pText.Length);
			foreach (Rune rune in pText.EnumerateRunes())
			{
				if (!IsEmoji(rune.Value))
				{
					output.Append(rune.ToString());
				}
			}
			return output.ToString();
		}

		private static bool IsEmoji(int pCodePoint)
		{
			return (pCodePoint >= 0x1F000 && pCodePoint <= 0x1FAFF)
				|| (pCodePoint >= 0x2600 && pCodePoint <= 0x27BF)
				|| (pCodePoint >= 0x2B00 && pCodePoint <= 0x2BFF)
				|| (pCodePoint >= 0xFE00 && pCodePoint <= 0xFE0F)
				|| (pCodePoint >= 0xE0020 && pCodePoint <= 0xE007F)
				|| pCodePoint == 0x200D
				|| pCodePoint == 0x20E3;
		}
	}
}
