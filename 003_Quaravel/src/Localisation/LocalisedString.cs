namespace Quaravel.Localisation
{
	/// <summary>
	/// A text looked up by id, as it is in the language file (not yet converted for rendering).
	/// </summary>
	public class LocalisedString
	{
		public LocalisedString(string pValue)
		{
			UnconvertedStringValue = pValue;
		}

		public string UnconvertedStringValue { get; private set; }
	}
}
