using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

namespace EVDAFEN
{
    /// <summary>
    /// Publicly accesible interface for localized texts.
    /// It can also function as a fallback for corrupted localization files.
    /// </summary>
    public class LanguageManager
    {
        /// <summary>
        /// Its file is loaded at construction and supplies any string id the primary language
        /// lacks.
        /// </summary>
        private const string FallbackLanguageId = "en";

        /// <summary>
        /// Created on first access of Instance.
        /// </summary>
        private static LanguageManager _instance;

        private string _primaryLanguageId;
        private string _platform;

        /// <summary>
        /// Parsed files keyed by language id; each language is parsed at most once.
        /// </summary>
        private Dictionary<string, Dictionary<string, string[]>> _wordLists = new Dictionary<string, Dictionary<string, string[]>>();
        private Dictionary<string, string[]> _primaryWords;
        private Dictionary<string, string[]> _fallbackWords;
        private bool _hasFileForPrimaryLanguage;
        private CultureInfo _culture;

        /// <summary>
        /// This is a singleton class; access the instance through this property.
        /// </summary>
        public static LanguageManager Instance
        {
            // The first access loads files through Resources, so that is where the loading cost
            // falls.
            get { return _instance ?? (_instance = new LanguageManager()); }
        }

        private LanguageManager()
        {
            // When the system language is "en", this already loads the fallback file, and the
            // TryLoadLanguage call below just finds it cached.
            SetPrimaryLanguage(GetSystemLanguage());

            // Load fallback language; used if something goes wrong with the primary language
            if(!TryLoadLanguage(FallbackLanguageId))
                Debug.LogError("Failed to load fallback language; strings will be wrong");

            // Stays null if the "en" file is missing; lookups then use only the primary words.
            _wordLists.TryGetValue(FallbackLanguageId, out _fallbackWords);

            // InvariantCulture is read-only, so it is cloned before its NumberFormat is changed.
            _culture = (CultureInfo) CultureInfo.InvariantCulture.Clone();

            // Runs after both word lists are set, so these ids resolve through primary then
            // fallback. A missing id yields "***id***", which would become the separator.
            _culture.NumberFormat.NumberGroupSeparator = GetText("num_digit_group_delimiter");
            _culture.NumberFormat.NumberDecimalSeparator = GetText("num_decimal_delimiter");

            int numDigitGroupCount;
            // Group size is replaced only when the text parses as an int; otherwise the invariant
            // size of 3 stays. With "3" and "." as the delimiter, 1234567 formatted with "N0"
            // gives "1.234.567".
            if(int.TryParse(GetText("num_digit_group_count"), out numDigitGroupCount))
                _culture.NumberFormat.NumberGroupSizes = new int[] {numDigitGroupCount};
        }

        /// <summary>
        /// Primary language is the language currently selected by the player and means the game is preferring to 
        /// show texts from corresponsing language file.
        /// If the primary language is incomplete, unavailable or just Not The Right Language, the fallback language
        /// will be used as secondary language - and if something goes wrong there, you'll see
        /// "***[string id]***" instead of a proper text in the game
        /// </summary>
        public string PrimaryLanguageId
        {
            get { return _primaryLanguageId; }
            set { SetPrimaryLanguage(value); }
        }

        /// <summary>
        /// Tracker for whether everything we're after was loaded, or if we relied on a fallback
        /// which isn't quite accurate (eg. displays English in France instead of French)
        /// </summary>
        public bool HasFileForPrimaryLanguage
        {
            get { return _hasFileForPrimaryLanguage; }
        }

        /// <summary>
        /// This is used to figure out where what language is currently used on the user system.
        /// If we couldn't deduce the system language, the fallback language (defined by FallbackLanguageId) will be used.
        /// </summary>
        /// <returns>string with the system language code</returns>
        public string GetSystemLanguage()
        {
            // Languages with no mapping come back empty and are replaced by FallbackLanguageId.
            string exportString = GetIso639Code(Application.systemLanguage);

            if(String.IsNullOrEmpty(exportString))
                return FallbackLanguageId;

            return exportString;
        }

        /// <summary>
        /// returns a string containing the ISO-639 code that represents a given language;
        /// returns String.Empty if no suitable language could be found.
        /// </summary>
        /// <param name='pLanguage'>
        /// A specific language
        /// </param> 
        public static string GetIso639Code(SystemLanguage pLanguage)
        {
            // The returned code is also the resource file name under Languages/, so changing a
            // code means renaming that file.
            switch(pLanguage)
            {
                case SystemLanguage.Afrikaans:
                    return "af";

                case SystemLanguage.Arabic:
                    return "ar";

                case SystemLanguage.Basque:
                    return "eu";

                case SystemLanguage.Belarusian:
                    return "be";

                case SystemLanguage.Bulgarian:
                    return "bg";

                case SystemLanguage.Catalan:
                    return "ca";

                case SystemLanguage.Chinese:
                    return "zh";

                case SystemLanguage.Czech:
                    return "cs";

                case SystemLanguage.Danish:
                    return "da";

                case SystemLanguage.Dutch:
                    return "nl";

                case SystemLanguage.English:
                    return "en";

                case SystemLanguage.Estonian:
                    return "ee";

                case SystemLanguage.Faroese:
                    return "fo";

                case SystemLanguage.Finnish:
                    return "fi";

                case SystemLanguage.French:
                    return "fr";

                case SystemLanguage.German:
                    return "de";

                case SystemLanguage.Greek:
                    return "el";

                case SystemLanguage.Hebrew:
                    return "he";

                case SystemLanguage.Hungarian:
                    return "hu";

                case SystemLanguage.Icelandic:
                    return "is";

                case SystemLanguage.Indonesian:
                    return "id";

                case SystemLanguage.Italian:
                    return "it";

                case SystemLanguage.Japanese:
                    return "ja";

                case SystemLanguage.Korean:
                    return "ko";

                case SystemLanguage.Latvian:
                    return "lv";

                case SystemLanguage.Lithuanian:
                    return "lt";

                case SystemLanguage.Norwegian:
                    return "no";

                case SystemLanguage.Polish:
                    return "pl";

                case SystemLanguage.Portuguese:
                    return "pt";

                case SystemLanguage.Romanian:
                    return "ro";

                case SystemLanguage.Russian:
                    return "ru";

                case SystemLanguage.SerboCroatian:
                    return "hr";

                case SystemLanguage.Slovak:
                    return "sk";

                case SystemLanguage.Slovenian:
                    return "sl";

                case SystemLanguage.Spanish:
                    return "es";

                case SystemLanguage.Swedish:
                    return "sv";

                case SystemLanguage.Thai:
                    return "th";

                case SystemLanguage.Turkish:
                    return "tr";

                case SystemLanguage.Ukrainian:
                    return "uk";

                case SystemLanguage.Vietnamese:
                    return "vi";

                // Empty result means unmapped; GetSystemLanguage turns it into the fallback id.
                default:
                    return string.Empty;
            }
        }

        private Dictionary<string, string[]> GetWordList(string pLanguage)
        {
            Dictionary<string, string[]> wordList;
            if(!_wordLists.TryGetValue(pLanguage, out wordList))
                wordList = null;

            return wordList;
        }

        /// <summary>
        /// Sets the current language by ID. Texts missing from it are taken from the fallback language.
        /// </summary>
        /// <param name="pLanguageId">ID of the selected language</param>
        public void SetPrimaryLanguage(string pLanguageId)
        {
            _primaryLanguageId = pLanguageId;
            // A language already in _wordLists is not loaded again.
            if(!_wordLists.ContainsKey(_primaryLanguageId))
            {
                _hasFileForPrimaryLanguage = TryLoadLanguage(_primaryLanguageId);
            }

            // _primaryWords becomes null if the file could not be loaded, and lookups then fall
            // through to the fallback words.
            _wordLists.TryGetValue(_primaryLanguageId, out _primaryWords);
        }

        /// <summary>
        /// Useful for strings whose value changes per store. For example the button purchase screen or
        /// the rate the game screen works differently on Google Play, the Amazon store or the iOS app store.
        /// </summary>
        /// <param name="pPlatform"></param>
        public void SetPlatform(string pPlatform)
        {
            // Prepended to ids in NormalizeStringId with no separator; null or empty turns
            // platform variants off.
            _platform = pPlatform;
        }

        /// <summary>
        /// Tries to find the text by its stringId.
        /// Parameters are useful to dynamically modify the text (Scores, Player Names, ...)
        /// </summary>
        /// <param name="pStringId">Id of the requested text</param>
        /// <param name="pOutText">The result text</param>
        /// <param name="pParameters">Optional parameters to string.Format</param>
        /// <returns></returns>
        public bool TryGetText(string pStringId, out string pOutText, params object[] pParameters)
        {
            return TryGetText(0, pStringId, out pOutText, pParameters);
        }

        private string[] GetTextArray(string pStringId)
        {
            string stringId = NormalizeStringId(pStringId);

            string[] outText;
            // Primary words first, then fallback; null only when neither has the id.
            if(_primaryWords == null || !_primaryWords.TryGetValue(stringId, out outText))
            {
                if(_fallbackWords == null || !_fallbackWords.TryGetValue(stringId, out outText))
                {
                    return null;
                }
            }

            return outText;
        }

        /// <summary>
        /// Tries to find the index'th text by its stringId.
        /// Parameters are useful to dynamically modify the text (Scores, Player Names, ...)
        /// </summary>
        /// <param name="pIndex">Index of the text to grab from the string lists</param>
        /// <param name="pStringId">Id of the requested text</param>
        /// <param name="pOutText">The result text</param>
        /// <param name="pParameters">Optional parameters to string.Format</param>
        /// <returns></returns>
        public bool TryGetText(int pIndex, string pStringId, out string pOutText, params object[] pParameters)
        {
            string[] parts = GetTextArray(pStringId);

            if(parts == null)
            {
                pOutText = string.Empty;
                return false;
            }

            // An index outside the array counts as not found, so GetText shows the "***id***"
            // marker.
            if(pIndex < 0 || pIndex >= parts.Length)
            {
                pOutText = string.Empty;
                return false;
            }
            
            // Without parameters the text is returned verbatim, so braces need no escaping. With
            // parameters, literal braces must be doubled.
            if(pParameters.Length > 0)
            {
                try
                {
                    // Formats with _culture so numbers use the separators loaded from the language
                    // file.
                    pOutText = string.Format(_culture, parts[pIndex], pParameters);
                }
                catch(FormatException exception)
                {
                    // A bad format string, such as "{1}" with one argument, is reported as a
                    // failed lookup instead of being thrown.
                    Debug.LogError("String format error: " + exception.Message);
                    pOutText = string.Empty;
                    return false;
                }
            }
            else
            {
                pOutText = parts[pIndex];
            }

            return true;
        }


        /// <summary>
        /// Gets the text by its stringId or "***[stringId]***" if not found (Parameters
        /// are useful to dynamically modify the text (Scores, Player Names, ...))
        /// </summary>
        /// <param name="pStringId">Id of the requested text</param>
        /// <param name="pParameters">Optional parameters to string.Format</param>
        /// <returns>Localized string or "***[stringId]***" if not found</returns>
        public string GetText(string pStringId, params object[] pParameters)
        {
            return GetText(0, pStringId, pParameters);
        }

        /// <summary>
        /// Gets the text by its stringId or "***[stringId]***" if not found (Parameters
        /// are useful to dynamically modify the text (Scores, Player Names, ...))
        /// </summary>
        /// <param name="pIndex">Index of the stiring to grab from the string lists</param>
        /// <param name="pStringId">Id of the requested text</param>
        /// <param name="pParameters">Optional parameters to string.Format</param>
        /// <returns>Localized string or "***[stringId]***" if not found</returns>
        public string GetText(int pIndex, string pStringId, params object[] pParameters)
        {
            string textValue;
            // The marker shows the id as passed, before lower-casing. A missing "Title" shows
            // "***Title***".
            if(!TryGetText(pIndex, pStringId, out textValue, pParameters)) // Failed to find text
                textValue = string.Format("***{0}***", pStringId);

            return textValue;
        }

        public int GetCount(string pStringId)
        {
            string[] parts = GetTextArray(pStringId);

            if(parts == null)
            {
                // Unknown ids count as zero entries.
                return 0;
            }

            return parts.Length;
        }

        private string NormalizeStringId(string pStringId)
        {
            // Ids are lower-cased here, but file keys are stored as written, so a key with
            // capitals in the file is never found.
            string normalizedStringId = pStringId.ToLower();

            if(!string.IsNullOrEmpty(_platform))
            {
                // The platform variant is looked up only in the primary words. With platform
                // "ios_" and id "rate_text", "ios_rate_text" is used if the primary file has it.
                if(_primaryWords != null && _primaryWords.ContainsKey(_platform + normalizedStringId))
                {
                    normalizedStringId = _platform + normalizedStringId;
                }
            }

            return normalizedStringId;
        }

        /// <summary>
        /// Loads the Language file using Resources.Load();
        /// </summary>
        /// <param name="pLanguageId"></param>
        /// <returns></returns>
        public bool TryLoadLanguage(string pLanguageId)
        {
            // Already-loaded languages return true without reloading.
            if(_wordLists.ContainsKey(pLanguageId))
                return true;

            // A French file would be at "Languages/fr".
            TextAsset file = (TextAsset) Resources.Load("Languages/" + pLanguageId);
            if(file == null)
                return false;

            Dictionary<string, string[]> wordList = new Dictionary<string, string[]>();

            using(StringReader reader = new StringReader(file.text))
            {
                string line;
                while((line = reader.ReadLine()) != null)
                {
                    line = line.Trim();

                    // Lines are trimmed first, so indented "#" lines are comments too.
                    if(line.Length == 0 || line[0] == '#')
                        continue; // Whitespace or comment

                    // Lines with no "=" or more than one are skipped, so values cannot contain
                    // "=". Key and value are not trimmed: "a = b" stores key "a " with value " b".
                    string[] parts = line.Split(new char[] {'='});
                    if(parts == null || parts.Length != 2)
                        continue;

                    string key = parts[0];
                    string val = parts[1];

                    // "@array" starts a block where each following line until "@end" is one
                    // element. "tips=@array", "A", "B", "@end" stores ["A", "B"], and GetText(1,
                    // "tips") returns "B".
                    if(val == "@array")
                    {
                        List<string> arrayValues = new List<string>();

                        // Inside a block, blank and "#" lines become elements. A file that ends
                        // before "@end" still stores the lines collected so far.
                        while((line = reader.ReadLine()) != null)
                        {
                            line = line.Trim();
                            if(line == "@end")
                                break;

                            arrayValues.Add(UnescapeString(line));
                        }

                        // A later duplicate key replaces the earlier one.
                        wordList[key] = arrayValues.ToArray();
                    }
                    else
                    {
                        wordList[key] = new string[] {UnescapeString(val)};
                    }
                }
            }

            // The ContainsKey check at the top keeps this Add from meeting an existing key.
            _wordLists.Add(pLanguageId, wordList);

            Debug.Log(string.Format("Loaded language \"{0}\" ok", pLanguageId));

            return true;
        }

        private string UnescapeString(string s)
        {
            // Only \n and \t are unescaped; other backslash sequences stay as written.
            return s.Replace("\\n", "\n").Replace("\\t", "\t");
        }
    }
}
