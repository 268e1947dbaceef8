using System;
using System.Text;

namespace CyroTix.Process.Lib.Interpreter.Blocks
{
    /// <summary>
    /// Collects the source text the blocks write, keeping the indentation of nested blocks.
    /// A new line starts with one tab per indent level, written when the line gets its first text.
    /// </summary>
    public class ScriptBuilder
    {
        private readonly StringBuilder _sb = new StringBuilder();
        private int _indent;
        private bool _lineStart;

        /// <summary>
        /// Appends the specified text.
        /// </summary>
        public ScriptBuilder Append(string value)
        {
            if (!string.IsNullOrEmpty(value))
            {
                WriteIndent();
                _sb.Append(value);
            }
            return this;
        }

        /// <summary>
        /// Appends the specified character.
        /// </summary>
        public ScriptBuilder Append(char value)
        {
            WriteIndent();
            _sb.Append(value);
            return this;
        }

        /// <summary>
        /// Appends a value in its invariant text form (for example an int without a suffix).
        /// </summary>
        public ScriptBuilder Append(object value)
        {
            return Append(Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Appends the specified text and ends the line; the next line is indented to the current level.
        /// </summary>
        public ScriptBuilder AppendLine(string value)
        {
            Append(value);
            _sb.Append("\r\n");
            _lineStart = true;
            return this;
        }

        /// <summary>
        /// Indents the following lines one level deeper.
        /// </summary>
        public void IncreaseIndent()
        {
            _indent++;
        }

        /// <summary>
        /// Takes back one indent level.
        /// </summary>
        public void DecreaseIndent()
        {
            if (_indent > 0)
                _indent--;
        }

        /// <summary>
        /// Opens a block: the lines written until the returned object is disposed are indented one level deeper.
        /// </summary>
        /// <param name="noIndent">If set to <c>true</c> (compressed output) the indent level stays as it is.</param>
        public IDisposable CreateBlock(bool noIndent)
        {
            return new Block(this, !noIndent);
        }

        /// <summary>
        /// Returns the collected source.
        /// </summary>
        public override string ToString()
        {
            return _sb.ToString();
        }

        private void WriteIndent()
        {
            if (!_lineStart)
                return;
            _lineStart = false;
            _sb.Append('\t', _indent);
        }

        private sealed class Block : IDisposable
        {
            private ScriptBuilder _owner;

            public Block(ScriptBuilder owner, bool indent)
            {
                if (indent)
                {
                    _owner = owner;
                    owner.IncreaseIndent();
                }
            }

            public void Dispose()
            {
                _owner?.DecreaseIndent();
                _owner = null;
            }
        }
    }
}
