/*
 * Splits text into tokens by character class: runs of digits, runs of letters, and single
 * punctuation characters, with whitespace skipped between tokens. One token can be put back, which
 * is how Peek works: it reads a token and stores it for the next read. Raw character reads bypass
 * both the tokenizer and the putback slot, so callers must use them only when no peeked token is
 * pending. End of input is kept in a flag that is set once the reader has nothing more to peek.
 */
using System;
using System.IO;
using System.Text;
using UnityEngine;

namespace Quaravel
{
    class TokenStream : IDisposable
    {
        public enum TokenType {
            Identifier,
            Digits,
            Punctuation,
            Whitespace
        };

        TextReader reader_;
        StringBuilder parsingToken_ = new StringBuilder(1024);
        /// <summary>
        /// Holds at most one token. Null or empty means nothing is pending, so an empty token
        /// cannot be put back.
        /// </summary>
        string m_putbackToken;
        bool m_isEOF;

        public TokenStream(string pText)
        {
            reader_ = new StringReader(pText);
        }

        public TokenStream(Stream pStream)
        {
            reader_ = new StreamReader(pStream);
        }

        /// <summary>
        /// Disposing a StreamReader also closes the stream it wraps.
        /// </summary>
        public void Dispose()
        {
            if (reader_ != null)
            {
                reader_.Dispose();
            }
        }

        /// <summary>
        /// Peeks rather than reads, so producing error context does not consume input.
        /// </summary>
        public string NearContext { get { return Peek(); } }

        public string Read() { string token; TokenType type; return GetNextToken(out token, out type) ? token : null; }
        public bool TryRead(out string pToken) { TokenType type; return GetNextToken(out pToken, out type); }
        /// <summary>
        /// A second Peek returns the same token because GetNextToken serves the putback slot first.
        /// At end of input it stores null and returns null.
        /// </summary>
        public string Peek() { var result = Read(); m_putbackToken = result; return result; }

        /// <summary>
        /// A non-punctuation token is still consumed even though '\0' is returned for it.
        /// </summary>
        public char ReadPunctuationToken() { 
            SkipWhitespace();
            string token = ReadToken(TokenType.Punctuation);
            return token != null ? token[0] : (char)0;
        }

        public string ReadToken(TokenType pExpectedType)
        {
            string token;
            TokenType tokenType;
            GetNextToken(out token, out tokenType);

            return (tokenType == pExpectedType) ? token : null;
        }

        public bool ExpectToken(string pToken)
        {
            var actualToken = Read();
            return actualToken == pToken;
        }

        /// <summary>
        /// A putback token's type is recomputed from its first character. At end of input this
        /// returns false with a null token and type Digits, so ReadToken for any other type gives
        /// null. For "ab12," successive calls give "ab", "12" and ",".
        /// </summary>
        protected bool GetNextToken(out string pToken, out TokenType pType)
        {
            //
            // Do we have a putback token?
            // Easy, just use that!
            //
            if (!String.IsNullOrEmpty(m_putbackToken))
            {
                pToken = m_putbackToken;
                pType = GetTokenTypeOfCharacter(m_putbackToken[0]);
                m_putbackToken = null;
                return true;
            }

            SkipWhitespace();

            if (m_isEOF)
            {
                pToken = null;
                pType = TokenType.Digits;
                return false;
            }

            char c = (char)reader_.Read();

            pType = GetTokenTypeOfCharacter(c);

            // Punctuation is never grouped, so "-" and "{}" yield one token per character.
            if (pType == TokenType.Punctuation)
            {
                pToken = c.ToString();
                return true;
            }

            parsingToken_.Length = 0;
            parsingToken_.Append(c);

            // Reaching end of input here still returns the token just built; the flag makes the
            // following call return false.
            while (!m_isEOF)
            {
                int readValue = reader_.Peek();
                if (readValue < 0)
                {
                    m_isEOF = true;
                    break;
                }

                c = (char)readValue;
                TokenType newType = GetTokenTypeOfCharacter(c);
                if (newType != pType)
                {
                    break; // end of token.
                }

                parsingToken_.Append(c);
                reader_.Read();
            }

            pToken = parsingToken_.ToString();
            return true;
        }

        public char ReadSingleCharacter()
        {
            int value = reader_.Read();
            return value < 0 ? '\0' : (char)value;
        }

        /// <summary>
        /// A single Read may fill fewer than pCount characters near end of input, and unfilled
        /// slots stay '\0'.
        /// </summary>
        public string ReadCharacters(int pCount)
        {
            char[] buffer = new char[pCount];
            reader_.Read(buffer, 0, pCount);
            return new string(buffer);
        }

        /// <summary>
        /// Char.IsDigit and Char.IsLetter accept any Unicode digit or letter, not only ASCII. Every
        /// other non-whitespace character, including '.', '-' and '"', counts as punctuation.
        /// </summary>
        protected TokenStream.TokenType GetTokenTypeOfCharacter(char pChar)
        {
            if (Char.IsWhiteSpace(pChar))
            {
                return TokenType.Whitespace;
            }

            if (Char.IsDigit(pChar))
            {
                return TokenType.Digits;
            }

            if (Char.IsLetter(pChar))
            {
                return TokenType.Identifier;
            }

            return TokenType.Punctuation;
        }


        protected void SkipWhitespace()
        {
            while (true)
            {
                int rawNext = reader_.Peek();
                if (rawNext < 0)
                {
                    m_isEOF = true;
                    break;
                }

                if (!Char.IsWhiteSpace((char)rawNext))
                    break;

                reader_.Read();
            }
        }
    }
}
