namespace EVDAFEN.JSON
{
	/// <summary>
	/// The tokenizer JValue decodes with: Quaravel's TokenStream under the names the JSON code calls.
	/// Public, as the protected JValue methods take it. At the end of input PeekToken gives "".
	/// </summary>
	public class TextTokenizer
	{
		private Quaravel.TokenStream _stream;

		public TextTokenizer(string pText)
		{
			_stream = new Quaravel.TokenStream(pText);
		}

		public string NearContext
		{
			get { return _stream.NearContext; }
		}

		public string TakeToken()
		{
			return _stream.Read();
		}

		public string PeekToken()
		{
			return _stream.Peek() ?? string.Empty;
		}

		public bool ExpectToken(string pToken)
		{
			return _stream.ExpectToken(pToken);
		}

		public char TakePunctuationToken()
		{
			return _stream.ReadPunctuationToken();
		}

		public char TakeCharacter()
		{
			return _stream.ReadSingleCharacter();
		}

		public string TakeCharacters(int pCount)
		{
			return _stream.ReadCharacters(pCount);
		}
	}
}
