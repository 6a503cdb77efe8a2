/*
 * Wraps a StringBuilder to emit indented text, writing the indentation lazily. Each line break
 * records how many tabs the next line needs, and the tabs are written only when the next text
 * arrives. Indent and Unindent change the level and adjust that pending count, so a level change
 * made right after a line break still applies to the following line. JValue's Verbose formatting
 * relies on this to place a closing brace at the outer level.
 */
using System;
using System.Text;

namespace Quaravel
{
    public class SourceStringBuilder
    {
        StringBuilder _builder = new StringBuilder();
        const Char IndentCharacter = '\t';
        Int32 _indentLevel;
        Int32 _pendingIndents;

        public SourceStringBuilder Indent()
        {
            _indentLevel++;
            if (_pendingIndents < _indentLevel)
                _pendingIndents = _indentLevel;
            return this;
        }

        public SourceStringBuilder Unindent()
        {
            _indentLevel--;
            // AppendLine set the pending count to the old level, so lowering it here makes the
            // next line, such as a closing brace, use the new level.
            if (_pendingIndents > _indentLevel)
                _pendingIndents = _indentLevel;
            return this;
        }

        public SourceStringBuilder OpenBlock()
        {
            return AppendLine(" {").Indent();
        }

        public SourceStringBuilder CloseBlock()
        {
            return Unindent().AppendLine("}");
        }

        /// <summary>
        /// The post-decrement leaves the counter at -1 once drained, so nothing more is written on
        /// this line until a line break or Indent sets it again.
        /// </summary>
        void AppendPendingIndents()
        {
            while (_pendingIndents-- > 0)
                _builder.Append(IndentCharacter);
        }

        public SourceStringBuilder AppendLine()
        {
            AppendPendingIndents();
            _builder.AppendLine();
            _pendingIndents = _indentLevel;
            return this;
        }

        public SourceStringBuilder AppendLine(String line)
        {
            AppendPendingIndents();
            _builder.AppendLine(line);
            _pendingIndents = _indentLevel;
            return this;
        }

        public SourceStringBuilder Append(String txt)
        {
            AppendPendingIndents();
            if (!String.IsNullOrEmpty(txt))
            {
                _builder.Append(txt);
                if (txt.IndexOf('\n') >= 0)
                    _pendingIndents = _indentLevel;
            }
            return this;
        }

        public SourceStringBuilder Append(Char c)
        {
            AppendPendingIndents();
            _builder.Append(c);
            if (c == '\n')
                _pendingIndents = _indentLevel;
            return this;
        }

        public SourceStringBuilder Append(Int32 txt)
        {
            AppendPendingIndents();
            _builder.Append(txt);
            return this;
        }

        public SourceStringBuilder Append(Double txt)
        {
            AppendPendingIndents();
            _builder.Append(txt);
            return this;
        }

        /// <summary>
        /// Only the format string is scanned for '\n'; a line break supplied through an argument
        /// does not reset the pending indent.
        /// </summary>
        public SourceStringBuilder AppendFormat(String txt, params Object[] args)
        {
            AppendPendingIndents();
            _builder.AppendFormat(txt, args);
            if (txt.IndexOf('\n') >= 0)
                _pendingIndents = _indentLevel;
            return this;
        }
        
        public SourceStringBuilder AppendFormat(String txt, Object arg0)
        {
            AppendPendingIndents();
            _builder.AppendFormat(txt, arg0);
            if (txt.IndexOf('\n') >= 0)
                _pendingIndents = _indentLevel;
            return this;
        }

        public override String ToString()
        {
            return _builder.ToString();
        }
    }
}
