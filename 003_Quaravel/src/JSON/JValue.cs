/*
 * Holds one JSON value as a type tag plus a boxed payload, and converts it to and from text.
 * Parsing pulls tokens from a TokenStream and descends recursively through ParseValue. Quoted text
 * is read as raw characters by ParseString. Most failures are logged through Unity's
 * Debug.LogError and returned as null. Formatting walks the same tree recursively through
 * FormatInto into a SourceStringBuilder, which supplies the tab indentation of Verbose mode.
 * Objects and arrays own a mutable Dictionary or List that the accessors, indexer and Add methods
 * change in place, and numbers also keep a truncated 64-bit copy for the integer getters.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;

namespace Quaravel.JSON
{
    /// <summary>
    /// The value is itself enumerable: objects yield their member values and arrays yield their
    /// elements, so the same foreach serves both containers.
    /// </summary>
    public class JValue : IEnumerable<JValue>
    {
        /// <summary>
        /// Booleans are two separate tags, True and False, so a boolean carries no payload and
        /// IsBoolean has to test both.
        /// </summary>
        public enum Type
        {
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
        /// Holds a string for String, a boxed double or boxed long for Number, a Dictionary for
        /// Object and a List for Array. It is null for True, False and Null.
        /// </summary>
        private object _value;
        /// <summary>
        /// Meaningful only for Number; for floating-point input it is the value truncated toward
        /// zero, e.g. 2.9 gives 2 and -2.9 gives -2, and IntValue and LongValue read it instead of
        /// _value.
        /// </summary>
        private long _longValue; //!< Needed so we can detect Int64's correctly

        public JValue(string pString)
        {
            _value = pString;
            _type = Type.String;
        }

        public JValue(float pNumber)
        {
            // The float is stored widened to double, so DoubleValue and FloatValue read the same
            // kind of payload as the double constructor produces.
            _value = (double) pNumber;
            _longValue = (long) pNumber;
            _type = Type.Number;
        }

        public JValue(double pNumber)
        {
            _value = pNumber;
            _longValue = (long) pNumber;
            _type = Type.Number;
        }

        public JValue(long pNumber)
        {
            // Integers from the int and long overloads stay exact as a boxed long, and Format
            // writes them as such.
            _value = pNumber;
            _longValue = pNumber;
            _type = Type.Number;
        }

        public JValue(Dictionary<string, JValue> pObject)
        {
            _value = pObject;
            _type = Type.Object;
        }

        public JValue(List<JValue> pObject)
        {
            _value = pObject;
            _type = Type.Array;
        }

        /// <summary>
        /// No payload is set; the tag alone carries the value, and NativeObjectValue rebuilds the
        /// bool from it.
        /// </summary>
        public JValue(bool pValue)
        {
            _type = pValue ? Type.True : Type.False;
        }

        /// <summary>
        /// Starts a fresh array and appends each string through the protected Add overload, which
        /// converts every element with the implicit string operator.
        /// </summary>
        public JValue(IEnumerable<string> pList)
        {
            _value = new List<JValue>();
            _type = Type.Array;
            Add(pList);
        }

        /// <summary>
        /// Each int goes through the implicit int operator, so elements are stored as exact longs
        /// and format without a fractional part.
        /// </summary>
        public JValue(IEnumerable<int> pList)
        {
            _value = new List<JValue>();
            _type = Type.Array;
            Add(pList);
        }

        public JValue(IEnumerable<float> pList)
        {
            _value = new List<JValue>();
            _type = Type.Array;
            Add(pList);
        }

        /// <summary>
        /// A parameterless value is an empty object, not Null; the Null property and object
        /// initializers start here and then overwrite the fields.
        /// </summary>
        public JValue()
            : this(Type.Object)
        {
        }

        /// <summary>
        /// True, False and Null get no payload. Number starts as a boxed double 0.0 with _longValue
        /// 0, so it formats as 0.
        /// </summary>
        public JValue(Type pType)
        {
            _type = pType;

            switch (_type)
            {
                case Type.Object:
                    _value = new Dictionary<string, JValue>();
                    break;

                case Type.Array:
                    _value = new List<JValue>();
                    break;

                case Type.Number:
                    _value = 0.0d;
                    break;

                case Type.String:
                    _value = string.Empty;
                    break;
            }
        }

        /// <summary>
        /// Accepts only null or the exact runtime types int, float, double, bool and string.
        /// Anything else, including a boxed long, a short or a collection, throws
        /// ArgumentException.
        /// </summary>
        public JValue(object pObject)
        {
            _value = pObject;

            if (pObject == null)
            {
                _type = Type.Null;
            }
            else if (pObject.GetType() == typeof (int) || pObject.GetType() == typeof (float) || pObject.GetType() == typeof (double))
            {
                _type = Type.Number;
                _value = Convert.ToDouble(_value);
                _longValue = (long) (double) _value;
            }
            else if (pObject.GetType() == typeof (bool))
            {
                _type = (bool) pObject ? Type.True : Type.False;
                // The payload is dropped so _value stays null, matching the bool constructor.
                _value = null;
            }
            else if (pObject.GetType() == typeof (string))
            {
                _type = Type.String;
            }
            else
            {
                throw new ArgumentException("Invalid object type");
            }
        }

        /// <summary>
        /// Returns null without logging when the file is missing. Otherwise the file is opened
        /// read-only with shared read access and closed once parsing returns.
        /// </summary>
        public static JValue ParseFile(string pPath, ParseOptions pOptions)
        {
            if (!File.Exists(pPath))
                return null;

            using (FileStream file = File.Open(pPath, FileMode.Open, FileAccess.Read, FileShare.Read))
                return Parse(file, pOptions);
        }

        public static JValue ParseFile(string pPath)
        {
            return ParseFile(pPath, ParseOptions.Default);
        }

        public static JValue Parse(string pString, ParseOptions pOptions)
        {
            return ParseValue(new TokenStream(pString), pOptions);
        }

        public static JValue Parse(string pString)
        {
            return Parse(pString, ParseOptions.Default);
        }

        /// <summary>
        /// The TokenStream is not disposed here, so the caller's stream is left open for the caller
        /// to close.
        /// </summary>
        public static JValue Parse(Stream pStream, ParseOptions pOptions)
        {
            return ParseValue(new TokenStream(pStream), pOptions);
        }

        public static JValue Parse(Stream pStream)
        {
            return Parse(pStream, ParseOptions.Default);
        }

        /// <summary>
        /// The context shown is the next unread token, fetched by NearContext through Peek and put
        /// back. It therefore names what follows the point of failure rather than the token that
        /// caused it.
        /// </summary>
        private static void ReportError(TokenStream pTokenizer, ParseOptions pOptions, string pMessage)
        {
            if ((pOptions & ParseOptions.SuppressErrorMessages) == 0)
                Debug.LogError(String.Format("{0} near \"{1}\"", pMessage, pTokenizer.NearContext));
        }

        /// <summary>
        /// Flags enum: options are tested with a bitwise and, as ReportError does, and Default is
        /// the empty set.
        /// </summary>
        [Flags]
        public enum ParseOptions
        {
            SuppressErrorMessages = 1,

            Default = 0
        }

        /// <summary>
        /// Recursive-descent core: reads one token, dispatches on it, and recurses for object
        /// members and array elements. Every failure path returns null, and each caller checks for
        /// null and returns null in turn, so one error unwinds the whole parse. Only double.Parse,
        /// ushort.Parse and a duplicate object key throw instead.
        /// </summary>
        private static JValue ParseValue(TokenStream pTokenizer, ParseOptions pOptions)
        {
            string token = pTokenizer.Read();

            // A null token means the tokenizer reached end of input, e.g. when parsing an empty or
            // whitespace-only string.
            if (token == null)
            {
                ReportError(pTokenizer, pOptions, "Unexpected end of stream");
                return null;
            }

            // The tokenizer groups a run of letters into one token, so literals are matched
            // case-sensitively as whole tokens.
            if (token == "true")
            {
                return new JValue(true);
            }
            if (token == "false")
            {
                return new JValue(false);
            }
            if (token == "null")
            {
                // Null builds a new instance on each call, so a parsed tree never shares one Null
                // object.
                return Null;
            }

            // The tokenizer splits a number wherever digits, letters and punctuation meet, so the
            // pieces are stitched back into one string here. For -2.5e-3 the tokens are "-", "2",
            // ".", "5", "e", "-", "3". The sign takes the next token, the fraction branch adds "."
            // and "5", and the exponent branch adds "e" and "-", sees a sign and reads "3", giving
            // "-2.5e-3".
            if (token == "-" || StringExtensions.IsNumeric(token))
            {
                string numberString = token;
                if (token == "-")
                    numberString += pTokenizer.Read();

                // Peek leaves the token in the putback slot. When no fraction or exponent follows,
                // the peeked token, such as a comma, is still there for the caller's next read.
                if (pTokenizer.Peek() == ".")
                {
                    string part1, part2;
                    if (!pTokenizer.TryRead(out part1) || !pTokenizer.TryRead(out part2))
                    {
                        ReportError(pTokenizer, pOptions, "Unexpected end of stream");
                        return null;
                    }

                    numberString += part1 + part2;
                }

                // The null guard covers end of input right after the number, and ToLower lets both
                // e and E start an exponent.
                if ((pTokenizer.Peek() ?? string.Empty).ToLower() == "e")
                {
                    string part1, part2;
                    if (!pTokenizer.TryRead(out part1) || !pTokenizer.TryRead(out part2))
                        return null;

                    numberString += part1;
                    numberString += part2;

                    // A signed exponent needs one more token because the sign is punctuation and
                    // splits from its digits; without a sign, part2 already holds the digits.
                    if (part2 == "+" || part2 == "-")
                    {
                        if (!pTokenizer.TryRead(out part2))
                        {
                            ReportError(pTokenizer, pOptions, "Unexpected end of stream");
                            return null;
                        }
                        numberString += part2;
                    }
                }

                // Every parsed number goes through the double constructor, even integers, so a
                // parsed 3 is stored as 3.0. Invariant culture keeps '.' as the decimal separator.
                // Malformed text, such as "-" followed by a run of letters, makes double.Parse
                // throw FormatException instead of returning null.
                return new JValue(double.Parse(numberString, CultureInfo.InvariantCulture));
            }
            // The quote is a single punctuation token. The body is then read raw by ParseString,
            // bypassing tokenization so that whitespace and punctuation inside the string survive.
            if (token == @"""")
            {
                String result = ParseString(pTokenizer, pOptions);
                if (result == null)
                    return null;

                return new JValue(result);
            }
            if (token == "{")
            {
                Dictionary<string, JValue> subOjbect = new Dictionary<string, JValue>();

                // Peeking for the closing brace handles {}. Otherwise the loop requires a member
                // each pass, so a trailing comma as in {"a":1,} fails at the open-quote check.
                if (pTokenizer.Peek() == "}")
                    pTokenizer.Read();
                else
                {
                    while (true)
                    {
                        // ExpectToken consumes the token even when it does not match.
                        if (!pTokenizer.ExpectToken(@""""))
                        {
                            ReportError(pTokenizer, pOptions, "Expected open-quote");
                            return null;
                        }

                        string key = ParseString(pTokenizer, pOptions);

                        if (key == null)
                            return null;

                        if (!pTokenizer.ExpectToken(":"))
                        {
                            ReportError(pTokenizer, pOptions, "Expected colon");
                            return null;
                        }

                        JValue value = ParseValue(pTokenizer, pOptions);

                        if (value == null)
                            return null;

                        // Dictionary.Add throws ArgumentException on a repeated key, so input like
                        // {"a":1,"a":2} ends in an exception rather than a null result.
                        subOjbect.Add(key, value);

                        // ReadPunctuationToken yields '\0' when the next token is not punctuation
                        // or input has ended. That character then fails the comma test and appears
                        // in the message.
                        char c = pTokenizer.ReadPunctuationToken();
                        if (c == '}')
                            break;
                        if (c != ',')
                        {
                            ReportError(pTokenizer, pOptions, "Expected comma or close-curly-bracket, got " + c);
                            return null;
                        }
                    }
                }

                return new JValue(subOjbect);
            }
            if (token == "[")
            {
                List<JValue> subArray = new List<JValue>();

                // Peeking lets [] produce an empty list without first trying to parse an element.
                if (pTokenizer.Peek() == "]")
                    pTokenizer.Read();
                else
                {
                    while (true)
                    {
                        JValue value = ParseValue(pTokenizer, pOptions);

                        if (value == null)
                            return null;

                        subArray.Add(value);

                        char c = pTokenizer.ReadPunctuationToken();
                        if (c == ']')
                            break;
                        if (c != ',')
                        {
                            ReportError(pTokenizer, pOptions, "Expected comma or close-square-bracket, got " + c);
                            return null;
                        }
                    }
                }

                return new JValue(subArray);
            }
            ReportError(pTokenizer, pOptions, "Couldn't decode value");
            return null;
        }

        /// <summary>
        /// Reads characters straight from the underlying reader up to the closing quote. It must be
        /// called right after the opening quote token is consumed, with no peeked token pending,
        /// because raw reads do not see the putback slot. Returns null on end of input or an
        /// unknown escape.
        /// </summary>
        private static string ParseString(TokenStream pTokenizer, ParseOptions pOptions)
        {
            StringBuilder builder = new StringBuilder();

            while (true)
            {
                char c = pTokenizer.ReadSingleCharacter();

                switch (c)
                {
                    // ReadSingleCharacter maps end of input to '\0', so a literal NUL character
                    // inside the text is also treated as end of stream.
                    case '\0':
                        ReportError(pTokenizer, pOptions, "Unexpected end of stream");
                        return null;

                    case '\"':
                        return builder.ToString();

                    case '\\':

                        c = pTokenizer.ReadSingleCharacter();

                        switch (c)
                        {
                            case '\0':
                                ReportError(pTokenizer, pOptions, "Unexpected end of stream");
                                return null;

                            case '\"':
                            case '/':
                            case '\\':
                                builder.Append(c);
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
                                // Exactly four characters are parsed as hex and appended as one
                                // UTF-16 code unit, e.g. 0041 gives 'A', so a character beyond the
                                // Basic Multilingual Plane arrives as two escapes, one per
                                // surrogate. Too few or non-hex characters make ushort.Parse throw
                                // FormatException instead of returning null.
                                string unicodeSequence = pTokenizer.ReadCharacters(4);
                                ushort utf16Code = ushort.Parse(unicodeSequence, NumberStyles.HexNumber);
                                builder.Append((char) utf16Code);
                                break;

                            default:
                                ReportError(pTokenizer, pOptions, "Bad escape character");
                                return null;
                        }
                        break;

                    default:
                        builder.Append(c);
                        break;
                }
            }
        }

        /// <summary>
        /// Compact emits no whitespace. Verbose puts each object member on its own tab-indented
        /// line and adds a space after array commas and after colons.
        /// </summary>
        public enum FormatMode
        {
            Compact,
            Verbose
        }

        public string Format()
        {
            return Format(FormatMode.Compact);
        }

        public string Format(FormatMode pMode)
        {
            return Format(this, pMode);
        }

        public static string Format(JValue pValue, FormatMode pMode)
        {
            SourceStringBuilder sb = new SourceStringBuilder();

            FormatInto(sb, pValue, pMode);
            return sb.ToString();
        }

        /// <summary>
        /// Recursive writer: arrays always stay on one line, while in Verbose mode objects start a
        /// new indented line per member through SourceStringBuilder's Indent and AppendLine. For
        /// {"a":1,"b":[1,2]} Verbose writes {, a newline, a tab and "a": 1, a comma and newline, a
        /// tab and "b": [1, 2], a newline, then } with no tab. The brace has no tab because
        /// Unindent runs after the final AppendLine.
        /// </summary>
        private static void FormatInto(SourceStringBuilder pStringBuilder, JValue pValue, FormatMode pMode)
        {
            bool first = true;

            switch (pValue._type)
            {
                case Type.Null:
                    pStringBuilder.Append("null");
                    break;

                case Type.True:
                    pStringBuilder.Append("true");
                    break;

                case Type.False:
                    pStringBuilder.Append("false");
                    break;

                case Type.Number:
                    // Numbers built from int or long keep a boxed long and print exactly. Every
                    // other number prints as a double in invariant culture, so a large parsed
                    // integer such as 9007199254740993 can come back with different final digits.
                    if (pValue._value is long)
                        pStringBuilder.Append(((long) pValue._value).ToString(CultureInfo.InvariantCulture));
                    else
                        pStringBuilder.Append(pValue.DoubleValue.Value.ToString(CultureInfo.InvariantCulture));
                    break;

                case Type.String:
                    FormatString(pValue.StringValue, pStringBuilder);
                    break;

                case Type.Array:
                    pStringBuilder.Append("[");

                    first = true;

                    // This foreach binds to the public GetEnumerator, which throws for scalars,
                    // but this branch only runs for arrays.
                    foreach (JValue v in pValue)
                    {
                        if (!first)
                        {
                            pStringBuilder.Append(',');
                            if (pMode == FormatMode.Verbose)
                                pStringBuilder.Append(' ');
                        }
                        first = false;

                        FormatInto(pStringBuilder, v, pMode);
                    }

                    pStringBuilder.Append(']');

                    break;

                case Type.Object:
                    pStringBuilder.Append('{');

                    if (pMode == FormatMode.Verbose)
                    {
                        pStringBuilder.AppendLine();
                        pStringBuilder.Indent();
                    }

                    first = true;

                    // Member order is whatever order the Dictionary enumerates.
                    foreach (var kvp in pValue.Fields)
                    {
                        if (!first)
                        {
                            pStringBuilder.Append(',');
                            if (pMode == FormatMode.Verbose)
                                pStringBuilder.AppendLine();
                        }
                        first = false;

                        FormatString(kvp.Key, pStringBuilder);
                        pStringBuilder.Append(':');
                        if (pMode == FormatMode.Verbose)
                            pStringBuilder.Append(' ');

                        FormatInto(pStringBuilder, kvp.Value, pMode);
                    }

                    // The closing AppendLine sets a pending indent at the inner level, and
                    // Unindent then lowers it, so the closing brace lands at the outer level.
                    if (pMode == FormatMode.Verbose)
                    {
                        pStringBuilder.AppendLine();
                        pStringBuilder.Unindent();
                    }

                    pStringBuilder.Append('}');
                    break;
            }
        }

        private static void FormatString(string pString, SourceStringBuilder pStringBuilder)
        {
            pStringBuilder.Append('\"');

            foreach (char c in pString)
            {
                switch (c)
                {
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
                        pStringBuilder.Append(@"\\");
                        break;

                    case '\"':
                        pStringBuilder.Append("\\\"");
                        break;

                    default:
                        if (c >= 256)
                        {
                            pStringBuilder.AppendFormat(@"\u{0:x4}", (int) c);
                        }
                        else
                        {
                            pStringBuilder.Append(c);
                        }
                        break;
                }
            }

            pStringBuilder.Append('\"');
        }

        /// <summary>
        /// Arrays and objects are deep-copied recursively, so edits to the copy's containers do not
        /// reach the original. Strings, numbers, booleans and Null return this same instance, not a
        /// copy.
        /// </summary>
        public JValue Clone()
        {
            switch (_type)
            {
                case Type.Array:
                    {
                        // AsList is evaluated again on each use, including its type check; the new
                        // list's capacity matches the source count.
                        var list = new List<JValue>(AsList.Count);
                        for (int i = 0; i < AsList.Count; i++)
                            list.Add(AsList[i].Clone());

                        return new JValue(list);
                    }

                case Type.Object:
                    {
                        var dict = new Dictionary<string, JValue>(AsDictionary.Count);
                        foreach (var kvp in AsDictionary)
                            dict.Add(kvp.Key, kvp.Value.Clone());

                        return new JValue(dict);
                    }
            }

            return this;
        }

        public static JValue CreateObject()
        {
            return new JValue(new Dictionary<string, JValue>());
        }

        public static JValue CreateArray()
        {
            return new JValue(new List<JValue>());
        }

        /// <summary>
        /// Each call returns a new instance, so two Nulls are never the same reference; test with
        /// IsNull rather than ==. The object initializer runs the parameterless constructor, which
        /// allocates a Dictionary before _value is overwritten with null.
        /// </summary>
        public static JValue Null
        {
            get { return new JValue {_type = Type.Null, _value = null}; }
        }

        public Type ValueType
        {
            get { return _type; }
        }

        public bool IsObject
        {
            get { return _type == Type.Object; }
        }

        public bool IsArray
        {
            get { return _type == Type.Array; }
        }

        public bool IsString
        {
            get { return _type == Type.String; }
        }

        public bool IsNull
        {
            get { return _type == Type.Null; }
        }

        public bool IsNumber
        {
            get { return _type == Type.Number; }
        }

        public bool IsBoolean
        {
            get { return _type == Type.True || _type == Type.False; }
        }

        /// <summary>
        /// Returns the live dictionary, not a copy, so changes made through it alter this value
        /// directly.
        /// </summary>
        public Dictionary<string, JValue> AsDictionary
        {
            get
            {
                if (!IsObject)
                    throw new InvalidOperationException("Value is not an object");
                return (Dictionary<string, JValue>) _value;
            }
        }

        public List<JValue> AsList
        {
            get
            {
                if (!IsArray)
                    throw new InvalidOperationException("Value is not an array");
                return (List<JValue>) _value;
            }
        }

        /// <summary>
        /// Non-arrays give an empty array instead of throwing. Non-number elements become 0, and
        /// fractions are truncated through _longValue, e.g. [1, 2.9, "x"] gives {1, 2, 0}.
        /// </summary>
        public int[] AsIntArray
        {
            get
            {
                if (!IsArray)
                    return new int[0];

                var list = AsList;
                var array = new int[list.Count];
                for (int i = 0; i < list.Count; i++)
                    array[i] = list[i].IntValue ?? 0;
                return array;
            }
        }

        /// <summary>
        /// Non-string elements become null entries; numbers are not converted to text.
        /// </summary>
        public string[] AsStringArray
        {
            get
            {
                if (!IsArray)
                    return new string[0];

                var list = AsList;
                var array = new string[list.Count];
                for (int i = 0; i < list.Count; i++)
                    array[i] = list[i].StringValue;
                return array;
            }
        }

        #region Implicit conversion


        /// <summary>
        /// The int goes through the long constructor, so it stays an exact integer and formats
        /// without a fractional part, unlike float and double.
        /// </summary>
        public static implicit operator JValue(int pValue)
        {
            return new JValue((long) pValue);
        }

        /// <summary>
        /// The float is widened to double, so FloatValue returns it exactly, but Format prints the
        /// double's digits, which can show binary rounding for values like 0.1f.
        /// </summary>
        public static implicit operator JValue(float pValue)
        {
            return new JValue(pValue);
        }

        public static implicit operator JValue(double pValue)
        {
            return new JValue(pValue);
        }

        public static implicit operator JValue(string pValue)
        {
            return new JValue(pValue);
        }

        public static implicit operator JValue(bool pValue)
        {
            return new JValue(pValue);
        }

        /// <summary>
        /// Builds a new array and converts each element with the matching implicit operator. This
        /// mirrors the IEnumerable constructors and adds a bool overload that the constructors
        /// lack.
        /// </summary>
        public static JValue FromEnumerable(IEnumerable<int> pValue)
        {
            var result = CreateArray();
            result.Add(pValue);
            return result;
        }

        public static JValue FromEnumerable(IEnumerable<float> pValue)
        {
            var result = CreateArray();
            result.Add(pValue);
            return result;
        }

        public static JValue FromEnumerable(IEnumerable<string> pValue)
        {
            var result = CreateArray();
            result.Add(pValue);
            return result;
        }

        public static JValue FromEnumerable(IEnumerable<bool> pValue)
        {
            var result = CreateArray();
            result.Add(pValue);
            return result;
        }

        #endregion

        public bool? BoolValue
        {
            get
            {
                if (_type == Type.True)
                    return true;

                if (_type == Type.False)
                    return false;

                return null;
            }
        }

        /// <summary>
        /// Non-numbers give null. The fraction was already dropped when _longValue was set, e.g.
        /// -2.9 gives -2, and the result is then narrowed to int.
        /// </summary>
        public int? IntValue
        {
            get { return _type == Type.Number ? (int) _longValue : (int?) null; }
        }

        public long? LongValue
        {
            get { return _type == Type.Number ? _longValue : (long?) null; }
        }

        public double? DoubleValue
        {
            get { return _type == Type.Number ? Convert.ToDouble(_value) : (double?) null; }
        }

        public float? FloatValue
        {
            get { return _type == Type.Number ? (float) Convert.ToDouble(_value) : (float?) null; }
        }

        /// <summary>
        /// Only String values return text; numbers and booleans give null here, unlike ToString.
        /// </summary>
        public string StringValue
        {
            get { return _type == Type.String ? (string) _value : (string) null; }
        }

        /// <summary>
        /// Returns the raw payload: a string, a boxed double or long, a bool rebuilt from the tag,
        /// or null for Null. Containers throw.
        /// </summary>
        public object NativeObjectValue
        {
            get
            {
                if (IsObject || IsArray)
                    throw new InvalidOperationException("Cannot convert array or object to a native type");

                if (_type == Type.False || _type == Type.True)
                    return BoolValue.Value;

                return _value;
            }
        }

        /// <summary>
        /// Gives display text, not JSON: strings are unquoted and unescaped, Null is empty, and
        /// containers become placeholders. Numbers use the current culture through object.ToString.
        /// Use Format for JSON output.
        /// </summary>
        public override string ToString()
        {
            switch (_type)
            {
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
                    if (_value != null)
                        return _value.ToString();
                    else
                        return string.Empty;
            }
        }

        /// <summary>
        /// The getter never throws: a missing key or a non-object yields a fresh Null, so chains
        /// like v["a"]["b"] return Null instead of failing. The setter replaces an existing key,
        /// unlike Add(string, JValue), which throws on duplicates.
        /// </summary>
        public JValue this[string pKey]
        {
            get
            {
                if (!IsObject)
                    return Null;

                Dictionary<string, JValue> dict = AsDictionary;

                if (dict.ContainsKey(pKey))
                    return dict[pKey];

                return Null;
            }

            set
            {
                if (!IsObject)
                    throw new InvalidOperationException("Value is not an object");

                AsDictionary[pKey] = value;
            }
        }

        /// <summary>
        /// Appends to the live list; non-arrays throw, unlike the indexer getter.
        /// </summary>
        public void Add(JValue pValue)
        {
            if (!IsArray)
                throw new InvalidOperationException("Value is not an array");

            AsList.Add(pValue);
        }

        /// <summary>
        /// Each protected overload appends every element through an implicit conversion. The
        /// constructors and FromEnumerable call them right after making the value an array, so the
        /// array check passes there.
        /// </summary>
        protected void Add(IEnumerable<JValue> pEnumerable)
        {
            if (!IsArray)
                throw new InvalidOperationException("Value is not an array");

            foreach (JValue value in pEnumerable) AsList.Add(value);
        }

        protected void Add(IEnumerable<int> pEnumerable)
        {
            if (!IsArray)
                throw new InvalidOperationException("Value is not an array");

            foreach (var value in pEnumerable) AsList.Add(value);
        }

        protected void Add(IEnumerable<float> pEnumerable)
        {
            if (!IsArray)
                throw new InvalidOperationException("Value is not an array");

            foreach (var value in pEnumerable) AsList.Add(value);
        }

        protected void Add(IEnumerable<string> pEnumerable)
        {
            if (!IsArray)
                throw new InvalidOperationException("Value is not an array");

            foreach (var value in pEnumerable) AsList.Add(value);
        }

        protected void Add(IEnumerable<bool> pEnumerable)
        {
            if (!IsArray)
                throw new InvalidOperationException("Value is not an array");

            foreach (var value in pEnumerable) AsList.Add(value);
        }

        /// <summary>
        /// Dictionary.Add throws ArgumentException if the key already exists; use the indexer
        /// setter to replace a member.
        /// </summary>
        public void Add(string pKey, JValue pValue)
        {
            if (!IsObject)
                throw new InvalidOperationException("Value is not an object");

            AsDictionary.Add(pKey, pValue);
        }

        public bool ContainsKey(string pKey)
        {
            if (IsObject)
                return AsDictionary.ContainsKey(pKey);
            return false;
        }

        /// <summary>
        /// Used by foreach on a variable of type JValue, and throws for scalars. The explicit
        /// interface versions below yield nothing for scalars instead, so LINQ or code holding an
        /// IEnumerable&lt;JValue&gt; sees a scalar as empty.
        /// </summary>
        public IEnumerator<JValue> GetEnumerator()
        {
            if (IsObject)
                return AsDictionary.Values.GetEnumerator();
            if (IsArray)
                return AsList.GetEnumerator();

            throw new InvalidOperationException("Value is not enumerable");
        }

        /// <summary>
        /// A lazy iterator: the IsObject check runs at the first MoveNext, and non-objects yield
        /// nothing rather than throwing. Changing the dictionary while enumerating throws, as with
        /// any Dictionary.
        /// </summary>
        public IEnumerable<KeyValuePair<string, JValue>> Fields
        {
            get
            {
                if (IsObject)
                {
                    foreach (KeyValuePair<string, JValue> kvp in AsDictionary)
                        yield return kvp;
                }
            }
        }

        public bool IsEnumerable
        {
            get { return IsObject || IsArray; }
        }

        #region IEnumerable<JValue> Members

        IEnumerator<JValue> IEnumerable<JValue>.GetEnumerator()
        {
            if (IsObject)
                return AsDictionary.Values.GetEnumerator();
            if (IsArray)
                return AsList.GetEnumerator();

            return new List<JValue>().GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        /// <summary>
        /// The non-generic path matches the generic interface version: containers enumerate their
        /// contents and scalars are empty.
        /// </summary>
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            if (IsObject)
                return AsDictionary.Values.GetEnumerator();
            if (IsArray)
                return AsList.GetEnumerator();

            return new List<JValue>().GetEnumerator();
        }

        #endregion
    }
}
