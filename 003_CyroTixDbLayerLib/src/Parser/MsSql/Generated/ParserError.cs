using System;

namespace CyroTix.DbLayer.Lib.Parser.MsSql.Generated
{
    /// <summary>
    /// Thrown by the scanner when the input cannot be read at all.
    /// </summary>
    public class FatalError : Exception
    {
        public FatalError(string m) : base(m) { }
    }

    /// <summary>
    /// A syntax error: header with line and column, the statement, a caret line under the column,
    /// then the error text (as the Oracle parser's ParserError).
    /// </summary>
    public class ParserError : ApplicationException
    {
        readonly string sErrorMessage;

        public override string Message
        {
            get { return sErrorMessage; }
        }

        public ParserError(int line, int col, string n, string s)
        {
            sErrorMessage = "Error while parsing SQL-Statement in line " + line + " col " + col + ":"
                + Environment.NewLine + Environment.NewLine + s + Environment.NewLine
                + new string(' ', Math.Max(0, col - 1)) + "^" + Environment.NewLine + n;
        }
    }
}
