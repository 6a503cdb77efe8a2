/*
 * Wraps Unity WWW requests in an Async result and supplies URL encoding helpers. The public
 * OpenURL overloads build the headers and payload (form data, JSON formatted compactly and encoded
 * as UTF-8, or raw bytes with a Content-Type), log them when debug logging is on, and all pass
 * into the private OpenURL(WWW). That method completes the Async when the request finishes and
 * starts a timeout monitor at the same time. Both paths check IsCompleted first, so whichever
 * finishes first decides the result and the other does nothing. The URL helpers percent-encode
 * UTF-8 bytes, join parameter dictionaries into query strings and split them back.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

using Quaravel.JSON;

namespace Quaravel
{
    internal static class Http
    {
        public delegate void URLHandler(bool pSuccess, UnityEngine.WWW pWWW);

        /// <summary>
        /// A byte is written literally only when it is in the unreserved set and not in this set;
        /// every other byte becomes %hh.
        /// </summary>
        private const string UrlEncodeReservedCharacters   = "!*'();:@&=+$,/?#[]";
        private const string UrlEncodeUnreservedCharacters = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789-_.~";

        /// <summary>
        /// The monitor checks after 30 s and then re-checks in cycles of 30 s plus a 5 s progress
        /// sample, so a request that keeps moving is given up on after at most 30*4 + 5*3 = 135 s.
        /// </summary>
        private const float _wwwTimeOutInSeconds = 30f;
        private const int _maxTimeoutIterations = 3;

        #region [ Get ]

        /// <summary>
        /// Does nothing unless Connect.EnableDebugLogging is set; the payload is logged as if it
        /// were UTF-8 text.
        /// </summary>
        private static void LogDebugInfo(string pURL, byte[] pPayload, Dictionary<string, string> pHeaders)
        {
            if (Connect.EnableDebugLogging)
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("HTTP ")
                    .Append(pURL)
                    .AppendLine();

                if (pHeaders != null)
                {
                    foreach (var lItem in pHeaders)
                    {
                        sb.AppendFormat("{0}: {1}\n", lItem.Key, lItem.Value);
                    }
                }

                if (pPayload != null)
                {
                    sb.AppendLine(Encoding.UTF8.GetString(pPayload));
                }

                UnityEngine.Debug.Log(sb.ToString());
            }
        }

        public static Async<UnityEngine.WWW> OpenURL(string pURL)
        {
            LogDebugInfo(pURL, null, null);

            return OpenURL(new UnityEngine.WWW(pURL));
        }

        public static Async<UnityEngine.WWW> OpenURL(string pURL, Dictionary<string, string> pHeaders)
        {
            if (pHeaders == null)
            {
                return OpenURL(pURL);
            }

            LogDebugInfo(pURL, null, pHeaders);

            return OpenURL(new UnityEngine.WWW(pURL, null, pHeaders));
        }

        public static Async<UnityEngine.WWW> OpenURL(string pURL, UnityEngine.WWWForm pForm)
        {
            LogDebugInfo(pURL, pForm.data, null);

            return OpenURL(new UnityEngine.WWW(pURL, pForm));
        }

        public static Async<UnityEngine.WWW> OpenURL(string pURL, UnityEngine.WWWForm pForm, Dictionary<string, string> pHeaders)
        {
            if (pHeaders == null)
            {
                return OpenURL(pURL, pForm);
            }

            // The headers are copied so the caller's dictionary is left unchanged, and the form's
            // own headers replace caller headers of the same name.
            var lHeaders = new Dictionary<string, string>(pHeaders);
            foreach (var lItem in pForm.headers)
            {
                lHeaders[lItem.Key] = lItem.Value;
            }

            LogDebugInfo(pURL, pForm.data, lHeaders);

            return OpenURL(new UnityEngine.WWW(pURL, pForm.data, lHeaders));
        }

        public static Async<UnityEngine.WWW> OpenURL(string pURL, JValue pJson)
        {
            string lStringOfJsonText = pJson.Format(JValue.FormatMode.Compact);
            byte[] lPayload = System.Text.Encoding.UTF8.GetBytes(lStringOfJsonText);

            return OpenURL(pURL, lPayload, "application/json", null);
        }

        public static Async<UnityEngine.WWW> OpenURL(string pURL, JValue pJson, Dictionary<string, string> pHeaders)
        {
            string lStringOfJsonText = pJson.Format(JValue.FormatMode.Compact);
            byte[] lPayload = System.Text.Encoding.UTF8.GetBytes(lStringOfJsonText);

            return OpenURL(pURL, lPayload, "application/json", pHeaders);
        }

        public static Async<UnityEngine.WWW> OpenURL(string pURL, byte[] pPayload, string pContentType)
        {
            return OpenURL(pURL, pPayload, pContentType, null);
        }

        public static Async<UnityEngine.WWW> OpenURL(string pURL, byte[] pPayload, string pContentType, Dictionary<string, string> pExtraHeaders)
        {
            var lHeaders = new Dictionary<string, string>();
            // Content-Type is set before the extra headers are added, so an extra header with the
            // same key replaces it.
            lHeaders["Content-Type"] = pContentType;

            if (pExtraHeaders != null)
            {
                foreach (var lItem in pExtraHeaders)
                {
                    lHeaders[lItem.Key] = lItem.Value;
                }
            }

            LogDebugInfo(pURL, pPayload, lHeaders);

            return OpenURL(new UnityEngine.WWW(pURL, pPayload, lHeaders));
        }

        private static Async<UnityEngine.WWW> OpenURL(UnityEngine.WWW pWWW)
        {
            // The Async may be completed either by the request callback or by the timeout monitor;
            // a timed-out result is the WWW with isDone still false.
            Async<UnityEngine.WWW> returnAsync = new Async<UnityEngine.WWW>();

            Timer.WaitFor(pWWW).Wait((UnityEngine.WWW pCompletedRequest) =>
            {
                if (!returnAsync.IsCompleted)
                {
                    if (!string.IsNullOrEmpty(pCompletedRequest.error))
                    {
                        string lLogMessage = string.Format("HTTP: {0} ({1})", pCompletedRequest.error, pCompletedRequest.url);

                        // Errors beginning with "404" are treated as expected: they are logged as
                        // info only when debug logging is on, and any other error is logged as an
                        // error.
                        if (!pCompletedRequest.error.StartsWith("404"))
                        {
                            UnityEngine.Debug.LogError(lLogMessage);
                        }
                        else if (Connect.EnableDebugLogging)
                        {
                            UnityEngine.Debug.Log(lLogMessage);
                        }
                    }

                    returnAsync.Complete(pCompletedRequest);
                }
            });

            // Started as iteration 0; the monitor runs next to the Wait callback and never cancels
            // it.
            MonitorTimeout(pWWW, returnAsync, 0);

            return returnAsync;
        }

        private static void MonitorTimeout(UnityEngine.WWW pWWW, Async<UnityEngine.WWW> pReturnAsync, int pIteration=0)
        {
            Timer.Delay(_wwwTimeOutInSeconds, () =>
            {
                // If the request finished or was already completed, the monitor stops and
                // schedules nothing more.
                if (!pReturnAsync.IsCompleted && pWWW != null && !pWWW.isDone)
                {
                    // The request is given up on when the retry limit is reached, or when neither
                    // download nor upload has moved at all after 30 s.
                    if (pIteration >= _maxTimeoutIterations
                        || pWWW.progress == 0 && pWWW.uploadProgress == 0)
                    {
                        pReturnAsync.Complete(pWWW);
                    }
                    else
                    {
                        // Progress is sampled now and compared again 5 s later to tell a stalled
                        // transfer from a slow one.
                        float lDownloadedUntil = pWWW.progress;
                        float lUploadedUntil = pWWW.uploadProgress;

                        Timer.Delay(5f, () =>
                        {
                            if (!pReturnAsync.IsCompleted && !pWWW.isDone)
                            {
                                // A transfer counts as stalled only if the sampled value was above
                                // zero and has not changed. For example, progress 0.4 followed by
                                // 0.4 completes the Async, while 0.4 followed by 0.6 starts the
                                // next cycle.
                                if (lDownloadedUntil > 0 && pWWW.progress == lDownloadedUntil
                                    || lUploadedUntil > 0 && lUploadedUntil == pWWW.uploadProgress)
                                {
                                    pReturnAsync.Complete(pWWW);
                                }
                                else
                                {
                                    MonitorTimeout(pWWW, pReturnAsync, pIteration + 1);
                                }
                            }
                        });
                    }
                }
            });
        }

        #endregion

        #region [ URL Handling ]

        /// <summary>
        /// '+' becomes a space, %HH becomes one byte, and any other char is stored as a single
        /// byte; the bytes are then decoded as UTF-8. For example, "a%C3%A9+b" gives bytes 61 C3 A9
        /// 20 62, which decode to "aé b". Each char gives at most one byte, so a buffer the length
        /// of the string is enough.
        /// </summary>
        public static string UrlDecode(this string pString)
        {
            byte[] lByteString = new byte[pString.Length];
            int n = 0;
            for (int i = 0; i < pString.Length; i++)
            {
                if (pString[i] == '+')
                {
                    lByteString[n++] = 0x20;
                }
                else if (pString[i] == '%')
                {
                    // Fewer than two characters follow the '%'. For "ab%4", i=2 and the length 4
                    // is less than 5, so the loop stops and "ab" is returned.
                    if (pString.Length < i + 3)
                    {
                        UnityEngine.Debug.LogError("Bad urlencoded string");
                        break;
                    }

                    string lHHString = pString.Substring(i + 1, 2);
                    i += 2;

                    byte lByteCharacter = (Byte)0;
                    if (!Byte.TryParse(lHHString, NumberStyles.HexNumber, null, out lByteCharacter))
                    {
                        UnityEngine.Debug.LogError("Bad urlencode entity: " + lHHString);
                        break;
                    }

                    lByteString[n++] = lByteCharacter;
                }
                else
                {
                    // Only chars below 0x100 fit in a byte; on a larger char, or on bad hex,
                    // decoding stops and the bytes gathered so far are returned.
                    if (pString[i] >= 0x100)
                    {
                        UnityEngine.Debug.LogError("Character out of range");
                        break;
                    }

                    lByteString[n++] = (byte)pString[i];
                }
            }

            return Encoding.UTF8.GetString(lByteString, 0, n);
        }

        private static void UrlEncode(string pString, StringBuilder pSB)
        {
            byte[] lByteString = Encoding.UTF8.GetBytes(pString);

            // Each UTF-8 byte is cast to char for the lookup, so bytes at or above 0x80 match
            // neither set and are always escaped. For example, "é" becomes "%c3%a9" in lowercase
            // hex.
            for (int i = 0; i < lByteString.Length; ++i)
            {
                if (UrlEncodeReservedCharacters.IndexOf((char)lByteString[i]) >= 0 ||
                    UrlEncodeUnreservedCharacters.IndexOf((char)lByteString[i]) < 0)
                {
                    pSB.AppendFormat("%{0:x2}", lByteString[i]);
                }
                else
                {
                    pSB.Append((char)lByteString[i]);
                }
            }
        }

        public static string UrlEncode(this string pString)
        {
            StringBuilder sb = new StringBuilder();
            UrlEncode(pString, sb);

            return sb.ToString();
        }

        public static string UrlEncode(this Dictionary<string, string> pParameters)
        {
            StringBuilder sb = new StringBuilder();
            // Pairs are written in the dictionary's enumeration order. The first pair always adds
            // at least "=", so "&" goes only between pairs.
            foreach (KeyValuePair<string, string> lKeypair in pParameters)
            {
                if (sb.Length != 0)
                {
                    sb.Append("&");
                }

                UrlEncode(lKeypair.Key, sb);
                sb.Append("=");
                UrlEncode(lKeypair.Value, sb);
            }

            return sb.ToString();
        }

        public static Dictionary<string, string> URLDecodeParameters(string pParameters)
        {
            var lReturn = new Dictionary<string, string>();

            // Each piece must contain '=': a piece without one, including the whole input being an
            // empty string, makes lSplit[1] throw. Text after a second '=' is dropped, and a
            // repeated key makes Dictionary.Add throw.
            string[] lKeyValues = pParameters.Split('&');
            foreach (string lKeyValue in lKeyValues)
            {
                string[] lSplit = lKeyValue.Split('=');
                lReturn.Add(UrlDecode(lSplit[0]), UrlDecode(lSplit[1]));
            }

            return lReturn;
        }

        public static string MakeUrl(string pBaseURL, Dictionary<string, string> pParameters)
        {
            string lReturn = pBaseURL;
            if (pParameters != null && pParameters.Count > 0)
            {
                lReturn += "?" + UrlEncode(pParameters);
            }

            return lReturn;
        }

        public static void OpenWebBrowser(string pUrl, bool pUseInternalIfPossible)
        {
            // The URL is always handed to Unity's Application.OpenURL.
            UnityEngine.Application.OpenURL(pUrl);
        }

        #endregion

        #region [ WWW ]

        public static string GetHeader(this UnityEngine.WWW www, string header)
        {
            foreach (var lKeyValPair in www.responseHeaders)
            {
                // Header names are compared without regard to case, and the first match is
                // returned; null means the header is absent.
                if (lKeyValPair.Key.Equals(header, StringComparison.InvariantCultureIgnoreCase))
                {
                    return lKeyValPair.Value;
                }
            }

            return null;
        }

        #endregion
    }
}
