/*
 * Represents JSON data as a tagged value and converts it to and from text. Decode walks tokens
 * from a TextTokenizer by recursive descent and builds nested JValues, with objects backed by a
 * Dictionary and arrays by a List. Encode walks the same tree back out into a SourceStringBuilder
 * and can indent object members. Each JValue keeps its kind in _type and its payload in _value:
 * numbers are stored as double, and booleans and null carry no payload. Implicit casts to and from
 * int, float, double, string and bool let callers read and write values without checking the kind,
 * and each cast has a fixed fallback for kinds it does not match.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text;
using System.Globalization;
using SourceStringBuilder = Quaravel.SourceStringBuilder;

namespace EVDAFEN.JSON {
	/// <summary>
	/// The constructors set _type and _value together, and every reader switches on _type to decide
	/// how to interpret _value.
	/// </summary>
	public class JValue {
		public enum EncodeMode {
			Compact,
			Verbose
		}

		/// <summary>
		/// True and False are separate kinds, so a boolean's value lives in the tag and _value
		/// stays unset for it.
		/// </summary>
		public enum Type {
			String,
			Number,
			Object,
			Array,
			True,
			False,
			Null
		}

		private Type _type;
		/// <summary>
		/// Holds a string, a boxed double, a Dictionary or a List, depending on _type. It is null
		/// for booleans and Null.
		/// </summary>
		private System.Object _value;

		public JValue(string pString) {
			_value = pString;
			_type = Type.String;
		}

		/// <summary>
		/// The float is widened to double so that every number payload is a boxed double, which the
		/// Convert calls in the casts out expect.
		/// </summary>
		public JValue(float pNumber) {
			_value = (double)pNumber;
			_type = Type.Number;
		}
		
		public JValue(double pNumber) {
			_value = pNumber;
			_type = Type.Number;
		}

		public JValue(Dictionary<string, JValue> pObject) {
			_value = pObject;
			_type = Type.Object;
		}

		public JValue(List<JValue> pObject) {
			_value = pObject;
			_type = Type.Array;
		}

		public JValue(bool pValue) {
			_type = pValue ? Type.True : Type.False;
		}

		public JValue() {
			_type = Type.Null;
		}

		/// <summary>
		/// Accepts only null, int, float, double, bool or string, checked by exact runtime type.
		/// Any other type, such as long, throws ArgumentException. For example, a boxed int 5
		/// becomes Number with a boxed 5.0.
		/// </summary>
		public JValue(object pObject) {
			_value = pObject;
			if (pObject == null) {
				_type = Type.Null;
			} else if (pObject.GetType() == typeof(int) || pObject.GetType() == typeof(float) || pObject.GetType() == typeof(double)) {
				_type = Type.Number;
				_value = Convert.ToDouble(_value);
			} else if (pObject.GetType() == typeof(bool)) {
				_type = ((bool)pObject == true) ? Type.True : Type.False;
				_value = null;
			} else if (pObject.GetType() == typeof(string)) {
				_type = Type.String;
			} else {
				throw new ArgumentException("Invalid object type");
			}
		}

		/// <summary>
		/// Parses one value from the start of the text. Text left after that value is not examined.
		/// </summary>
		public static JValue Decode(string pString) {
			return DecodeValue(new TextTokenizer(pString));
		}

		/// <summary>
		/// Logs the message with the tokenizer's nearby text and returns without throwing. Each
		/// caller returns null right after it, so malformed input shows up as a null result rather
		/// than an exception.
		/// </summary>
		protected static void ThrowError(TextTokenizer pTokenizer, string pMessage) {
			Debug.LogError(pMessage + " near \"" + pTokenizer.NearContext + "\"");
		}

		/// <summary>
		/// The first token picks the kind, and objects and arrays recurse once for each member.
		/// </summary>
		protected static JValue DecodeValue(TextTokenizer pTokenizer) {
			string token = pTokenizer.TakeToken();
			if (token == "true") {
				// boolean true
				return new JValue(true);
			} else if (token == "false") {
				// boolean false
				return new JValue(false);
			} else if (token == "null") {
				// null
				return new JValue();
			} else if (token == "-" || Quaravel.StringExtensions.IsNumeric(token)) {
				// number
				string number = token;
				// The code expects the sign, integer digits, '.', fraction digits, 'e' and the
				// exponent sign as separate tokens, and glues them back into one string before
				// parsing. For example, '-', '1', '.', '5', 'e', '+', '3' rebuilds to "-1.5e+3",
				// which is -1500.
				if (token == "-") {
					number += pTokenizer.TakeToken();
				}
				// Peeking rather than taking means a number with no fraction leaves the next
				// token, such as ',' or a closer, for the caller.
				if (pTokenizer.PeekToken() == ".") {
					number += pTokenizer.TakeToken();
					number += pTokenizer.TakeToken();
				}
				// ToLower makes both 'e' and 'E' start an exponent.
				if (pTokenizer.PeekToken().ToLower() == "e") {
					number += pTokenizer.TakeToken();
					token = pTokenizer.TakeToken();
					number += token;
					// A signed exponent needs one more token for its digits. Without a sign, the
					// token just taken already held the digits.
					if (token == "+" || token == "-") {
						number += pTokenizer.TakeToken();
					}
				}
				// InvariantCulture keeps '.' as the decimal separator whatever the device locale
				// is.
				return new JValue(double.Parse(number, CultureInfo.InvariantCulture));
			} else if (token == "\"") {
				// string
				return new JValue(DecodeString(pTokenizer));
			} else if (token == "{") {
				// object
				Dictionary<string, JValue> dict = new Dictionary<string,JValue>();
				// For an empty object, the '}' is consumed so the caller continues after it.
				if (pTokenizer.PeekToken() == "}") {
					pTokenizer.TakeToken();
				} else {
					while (true) {
						// Every key must be a quoted string. After the opening quote, DecodeString
						// reads up to the closing one.
						pTokenizer.ExpectToken("\"");
						string key = DecodeString(pTokenizer);
						pTokenizer.ExpectToken(":");
						JValue value = DecodeValue(pTokenizer);
						// Dictionary.Add throws ArgumentException on a repeated key, so duplicate
						// keys in the input end decoding with an exception instead of a logged
						// error.
						dict.Add(key, value);

						// Anything other than ',' or '}' after a member is a logged error, and the
						// whole object becomes null.
						char punctation = pTokenizer.TakePunctuationToken();
						if (punctation == '}') {
							// ok end of dict
							break;
						} else if (punctation != ',') {
							ThrowError(pTokenizer, "Expected comma or }, got " + punctation);
							return null;
						}
					}
				}
				return new JValue(dict);
			} else if (token == "[") {
				// array
				List<JValue> list = new List<JValue>();
				// For an empty array, the ']' is consumed so the caller continues after it.
				if (pTokenizer.PeekToken() == "]") {
					pTokenizer.TakeToken();
				} else {
					while (true) {
						JValue value = DecodeValue(pTokenizer);
						list.Add(value);

						char punctation = pTokenizer.TakePunctuationToken();
						if (punctation == ']') {
							// ok end of array
							break;
						} else if (punctation != ',') {
							ThrowError(pTokenizer, "Expected comma or ], got " + punctation);
							return null;
						}
					}
				}
				return new JValue(list);
			} else {
				ThrowError(pTokenizer, "Couldn't decode value");
				return null;
			}
		}

		/// <summary>
		/// Called after the opening quote has been consumed. It reads raw characters, not tokens,
		/// until an unescaped quote, decoding JSON escapes along the way.
		/// </summary>
		protected static string DecodeString(TextTokenizer pTokenizer) {
			StringBuilder builder = new StringBuilder();
			while (true) {
				char character = pTokenizer.TakeCharacter();

				switch (character) {
				case '"':
					// end of string
					return builder.ToString();
				case '\\':
					// escape character
					character = pTokenizer.TakeCharacter();
					switch (character) {
					case '"':
					case '/':
					case '\\':
						builder.Append(character);
						break;
					case 'b':
						builder.Append('\b');
						break;
					case 'n':
						builder.Append('\n');
						break;
					case 'r':
						builder.Append('\r');
						break;
					case 'f':
						builder.Append('\f');
						break;
					case 't':
						builder.Append('\t');
						break;
					case 'u':
						string char32 = pTokenizer.TakeCharacters(4);
						builder.Append((char)int.Parse(char32, NumberStyles.HexNumber));
						break;
					default:
						// An unknown escape letter logs an error and makes the whole string null.
						ThrowError(pTokenizer, "Bad escape character");
						return null;
					}
					break;
				default:
					// normal character
					builder.Append(character);
					break;
				}
			}
			
		}

		/// <summary>
		/// Compact is the default and writes no whitespace.
		/// </summary>
		public string Encode(EncodeMode pMode = EncodeMode.Compact) {
			return Encode(this, pMode);
		}

		public static string Encode(JValue pValue, EncodeMode pMode = EncodeMode.Compact) {
			SourceStringBuilder builder = new SourceStringBuilder();
			EncodeInto(builder, pValue, pMode);
			return builder.ToString();
		}

		/// <summary>
		/// Writes straight into the shared builder so nested values recurse without building
		/// intermediate strings. Only objects get line breaks and indentation in Verbose mode;
		/// arrays stay on one line.
		/// </summary>
		protected static void EncodeInto(SourceStringBuilder pStringBuilder, JValue pValue, EncodeMode pMode) {
			bool first = true;
			switch (pValue._type) {
			case Type.Null:
				pStringBuilder.Append("null");
				break;
			case Type.True:
			case Type.False:
				// ToString goes through the string cast, which gives "true" or "false" for these
				// two kinds.
				pStringBuilder.Append(pValue.ToString());
				break;
			case Type.Number:
				double number = (double)pValue;
				// JSON has no literal for NaN or infinity, so such values are written as 0 and
				// logged, which keeps the output parseable.
				if (Double.IsNaN(number) || Double.IsInfinity(number)) {
					pStringBuilder.Append("0");
					Debug.LogError("Number JValue is NaN or INF");
				} else {
					// InvariantCulture writes '.' as the decimal separator, matching what
					// DecodeValue parses.
					pStringBuilder.Append(number.ToString(CultureInfo.InvariantCulture));
				}
				break;
			case Type.String:
				EncodeString(pValue.ToString(), pStringBuilder);
				break;
			case Type.Array:
				pStringBuilder.Append("[");
				first = true;
				// A foreach over a JValue uses its GetEnumerator, which yields array items in list
				// order.
				foreach (JValue value in pValue) {
					if (!first) {
						pStringBuilder.Append(',');
					}
					first = false;
					EncodeInto(pStringBuilder, value, pMode);
				}
				pStringBuilder.Append(']');
				break;
			case Type.Object:
				pStringBuilder.Append('{');
				if (pMode == EncodeMode.Verbose) {
					pStringBuilder.AppendLine();
					pStringBuilder.Indent();
				}
				first = true;
				// Members are written in the Dictionary's enumeration order, each key as a quoted,
				// escaped string.
				foreach (KeyValuePair<string, JValue> key in pValue.KeyValuePairs) {
					if (!first) {
						pStringBuilder.Append(',');
						if (pMode == EncodeMode.Verbose) {
							pStringBuilder.AppendLine();
						}
					}
					first = false;
					EncodeString(key.Key, pStringBuilder);
					pStringBuilder.Append(':');
					EncodeInto(pStringBuilder, key.Value, pMode);
				}
				if (pMode == EncodeMode.Verbose) {
					pStringBuilder.AppendLine();
					pStringBuilder.Unindent();
				}
				pStringBuilder.Append('}');
				break;
			}
		}

		/// <summary>
		/// Escapes the quote, the backslash and the five named control characters. '/' is written
		/// unescaped, although DecodeString also accepts \/.
		/// </summary>
		protected static void EncodeString(string pString, SourceStringBuilder pStringBuilder) {
			pStringBuilder.Append('"');

			foreach(char character in pString) {
				switch(character) {
				case '\b':
					pStringBuilder.Append("\\b");
					break;
				case '\n':
					pStringBuilder.Append("\\n");
					break;
				case '\t':
					pStringBuilder.Append("\\t");
					break;
				case '\r':
					pStringBuilder.Append("\\r");
					break;
				case '\f':
					pStringBuilder.Append("\\f");
					break;
				case '\\':
					pStringBuilder.Append("\\\\");
					break;
				case '"':
					pStringBuilder.Append("\\\"");
					break;
				default:
					pStringBuilder.Append(character);
					break;
				}
			}

			pStringBuilder.Append('"');
		}

		/// <summary>
		/// Each access builds a new instance, so callers can change the result without affecting
		/// any other value.
		/// </summary>
		public static JValue EmptyObject { 
			get {
				return new JValue(new Dictionary<string, JValue>());
			}
		}
		
		public static JValue EmptyArray { 
			get {
				return new JValue(new List<JValue>());
			}
		}
		
		public static JValue NullValue { 
			get {
				 return new JValue();
			}
		}

		public Type ValueType {
			get {
				return _type;
			}
		}

		public bool IsObject {
			get {
				return _type == Type.Object;
			}
		}

		public bool IsArray {
			get {
				return _type == Type.Array;
			}
		}

		public bool IsString {
			get {
				return _type == Type.String;
			}
		}
		
		public bool IsNull {
			get {
				return _type == Type.Null;
			}
		}
		
		public bool IsNumber {
			get {
				return _type == Type.Number;
			}
		}

		public bool IsBoolean {
			get {
				return _type == Type.True || _type == Type.False;
			}
		}

		/// <summary>
		/// Returns the stored dictionary itself, not a copy, so changes made through it change this
		/// JValue.
		/// </summary>
		public Dictionary<string, JValue> AsDictionary {
			get {
				if (!IsObject) {
					throw new InvalidOperationException("Value is not an object");
				}
				return (Dictionary<string, JValue>)_value;
			}
		}

		public List<JValue> AsList {
			get {
				if (!IsArray) {
					throw new InvalidOperationException("Value is not an array");
				}
				return (List<JValue>)_value;
			}
		}

		/// <summary>
		/// Builds a new array and copies the sequence in through the protected typed Add overloads.
		/// </summary>
		public static JValue FromEnumerable(IEnumerable<int> pValue) {
			JValue jo = EmptyArray;
			jo.Add(pValue);
			return jo;
		}

		public static JValue FromEnumerable(IEnumerable<float> pValue) {
			JValue jo = EmptyArray;
			jo.Add(pValue);
			return jo;
		}

		public static JValue FromEnumerable(IEnumerable<string> pValue) {
			JValue jo = EmptyArray;
			jo.Add(pValue);
			return jo;
		}

		public static JValue FromEnumerable(IEnumerable<bool> pValue) {
			JValue jo = EmptyArray;
			jo.Add(pValue);
			return jo;
		}

		/// <summary>
		/// Numbers go through the int cast, which rounds: 0.4 rounds to 0 and reads false, 0.6
		/// rounds to 1 and reads true, and -3 reads false. Strings, arrays and objects read true
		/// even when they are empty.
		/// </summary>
		public bool BoolValue {
			get {
				switch (_type) {
				case Type.False:
				case Type.Null:
					return false;
				case Type.Number:
					return (int)this > 0;
				default:
					return true;
				}
			}
		}

		/// <summary>
		/// Returns a bool for the boolean kinds, the boxed double for numbers, the string for
		/// strings, and null for Null.
		/// </summary>
		public System.Object NativeValue {
			get {
				if (IsObject || IsArray) {
					throw new InvalidOperationException("Cannot convert array or object to a native type");
				} else if (_type == Type.False || _type == Type.True) {
					return (bool)this;
				} else {
					return _value;
				}
			}
		}

		/// <summary>
		/// Returns the string cast's text, so a String comes back raw without quotes or escapes.
		/// Use Encode for JSON text.
		/// </summary>
		public override string ToString() {
			return (string)this;
		}

		// indexers
		public JValue this[string pKey] {
			// A missing key returns a new Null value instead of throwing. Indexing that Null again
			// by key throws, because it is not an object.
			get {
				if (!IsObject) {
					throw new InvalidOperationException("Value is not an object");
				}
				Dictionary<string, JValue> dict = AsDictionary;
				if (dict.ContainsKey(pKey)) {
					return dict[pKey];
				} else {
					return NullValue;
				}
			}
			set {
				if (!IsObject) {
					throw new InvalidOperationException("Value is not an object");
				}
				// Assigning replaces an existing key or adds a new one, unlike Add(string,
				// JValue), which throws on an existing key.
				AsDictionary[pKey] = value;
			}
		}

		public void Add(JValue pValue) {
			if (!IsArray) {
				throw new InvalidOperationException("Value is not an array");
			}
			AsList.Add(pValue);
		}
		
		protected void Add(IEnumerable<JValue> pEnumerable) {
			if (!IsArray) {
				throw new InvalidOperationException("Value is not an array");
			}
			foreach (JValue value in pEnumerable) {
				AsList.Add(value);
			}
		}
		
		/// <summary>
		/// The typed overloads are protected and serve FromEnumerable. Each element passes through
		/// an implicit cast to JValue.
		/// </summary>
		protected void Add(IEnumerable<int> pEnumerable) {
			if (!IsArray) {
				throw new InvalidOperationException("Value is not an array");
			}
			foreach (int value in pEnumerable) {
				AsList.Add(value);
			}
		}
		
		protected void Add(IEnumerable<float> pEnumerable) {
			if (!IsArray) {
				throw new InvalidOperationException("Value is not an array");
			}
			foreach (float value in pEnumerable) {
				AsList.Add(value);
			}
		}
		
		protected void Add(IEnumerable<string> pEnumerable) {
			if (!IsArray) {
				throw new InvalidOperationException("Value is not an array");
			}
			foreach (string value in pEnumerable) {
				AsList.Add(value);
			}
		}
		
		protected void Add(IEnumerable<bool> pEnumerable) {
			if (!IsArray) {
				throw new InvalidOperationException("Value is not an array");
			}
			foreach (bool value in pEnumerable) {
				AsList.Add(value);
			}
		}

		/// <summary>
		/// Dictionary.Add throws ArgumentException if the key already exists. Use the indexer to
		/// overwrite.
		/// </summary>
		public void Add(string pKey, JValue pValue) {	
			if (!IsObject) {
				throw new InvalidOperationException("Value is not an object");
			}
			AsDictionary.Add(pKey, pValue);
		}

		public bool ContainsKey(string pKey) {
			if (IsObject) {
				return AsDictionary.ContainsKey(pKey);
			} else {
				return false;
			}
		}
		
		// Returns JValues for all values in an object or array
		public IEnumerator<JValue> GetEnumerator() {
			// Objects yield only their values and drop their keys. Use KeyValuePairs to get both.
			if (IsObject) {
				return AsDictionary.Values.GetEnumerator();
			} else if (IsArray) {
				return AsList.GetEnumerator();
			} else {
				throw new InvalidOperationException("Value is not enumerable");
			}
		}
		
		/// <summary>
		/// Has no type check of its own and relies on AsDictionary to throw for non-objects.
		/// </summary>
		public IEnumerable<KeyValuePair<string, JValue>> KeyValuePairs {
			get {
				return AsDictionary;
			}
		}

		public bool IsEnumerable {
			get {
				return (IsObject || IsArray);
			}
		}

		// casting
		public static implicit operator JValue(int pValue) {
			// Casting to double first selects the double constructor, which keeps ints exact.
			// Otherwise overload resolution would pick the float constructor and round 16777217 to
			// 16777216.
			return new JValue((double)pValue);
		}
		
		public static implicit operator JValue(float pValue) {
			return new JValue(pValue);
		}
		
		public static implicit operator JValue(double pValue) {
			return new JValue(pValue);
		}

		public static implicit operator JValue(string pValue) {
			return new JValue(pValue);
		}

		public static implicit operator JValue(bool pValue) {
			return new JValue(pValue);
		}

		/// <summary>
		/// Convert.ToInt32 rounds to the nearest integer with halves going to even, so 2.5 gives 2
		/// and 3.5 gives 4. NaN or values outside the int range log an error and give 0. True gives
		/// 1 and every other kind gives 0.
		/// </summary>
		public static implicit operator int(JValue pValue) {
			switch (pValue._type) {
			case Type.Number:
				int integer;
				try {
					integer = Convert.ToInt32(pValue._value);
				} catch (OverflowException) {
					Debug.LogError("Failed to convert " + pValue._value + " to integer");
					integer = 0;
				}
				return integer;
			case Type.True:
				return 1;
			default:
				return 0;
			}
		}
		
		/// <summary>
		/// Strings are not parsed, so a String holding "3" reads as 0. True reads as 1.
		/// </summary>
		public static implicit operator double(JValue pValue) {
			switch (pValue._type) {
			case Type.Number:
				return Convert.ToDouble(pValue._value);
			case Type.True:
				return 1.0f;
			default:
				return 0.0f;
			}
		}

		public static implicit operator float(JValue pValue) {
			double value = (double)pValue;
			return (float)value;
		}
		
		/// <summary>
		/// Numbers use the double's default ToString, which follows the current culture, unlike
		/// Encode's invariant output.
		/// </summary>
		public static implicit operator string(JValue pValue) {
			switch (pValue._type) {
			case Type.True:
				return "true";
			case Type.False:
				return "false";
			case Type.Null:
				return string.Empty;
			case Type.Array:
				return "<Array>";
			case Type.Object:
				return "<Object>";
			default:
				if (pValue._value != null) {
					return pValue._value.ToString();
				} else {
					return string.Empty;
				}
			}
		}

		/// <summary>
		/// Follows BoolValue, so any String, including an empty one, converts to true.
		/// </summary>
		public static implicit operator bool(JValue pValue) {
			return pValue.BoolValue;
		}
	}

	public static class Extensions {

		/// <summary>
		/// Lets text be decoded with a call such as text.DecodeJSON().
		/// </summary>
		public static JValue DecodeJSON(this string pString) {
			return JValue.Decode(pString);
		}
	}
}
