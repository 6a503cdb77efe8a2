using System.Globalization;

namespace Quaravel.Localisation
{
	/// <summary>
	/// A language by its ISO-639 code, as LanguageManager names its files.
	/// </summary>
	public class QuaravelCultureInfo
	{
		private readonly CultureInfo _culture;

		public QuaravelCultureInfo(string pLanguageCode)
		{
			LanguageCode = pLanguageCode;
			try
			{
				_culture = CultureInfo.GetCultureInfo(pLanguageCode);
			}
			catch (CultureNotFoundException)
			{
				// The runtime has no data for it; the code stands in for the name.
				_culture = null;
			}
		}

		public string LanguageCode { get; private set; }

		public string NativeName
		{
			get { return _culture != null ? _culture.NativeName : LanguageCode; }
		}

		public bool IsRightToLeft
		{
			get { return _culture != null && _culture.TextInfo.IsRightToLeft; }
		}
	}
}
