/*
 * Turns problems found while parsing SQL text into console output or exceptions. SynErr maps a
 * numeric syntax-error code to a message and always throws a ParserError, so the first syntax
 * error ends the parse instead of being counted. SemErr and Warning instead write a line to
 * errorStream, and only SemErr raises count. ParserError builds a multi-line report from the
 * position, the statement text, a caret line and the error text, and returns it through Message.
 * FatalError only passes a message on to Exception.
 */
using System;
using System.IO;

using CyroTix.DbLayer.Lib.Parser.Oracle.Generated;

namespace CyroTix.DbLayer.Lib.Parser.Oracle.Generated {

/// <summary>
/// Holds the shared output settings and the error tally. Its fields are public and mutable, so
/// errorStream and errMsgFormat can be replaced before any method is called. count is never reset
/// here, so it keeps growing across every call made on the same instance.
/// </summary>
public class Errors {
	/// <summary>
	/// Raised only by the two SemErr overloads. SynErr throws before anything could be counted, and
	/// Warning leaves the value unchanged, so a value of 0 does not mean that no syntax error or
	/// warning occurred.
	/// </summary>
	public int count = 0;                                    // number of errors detected
	/// <summary>
	/// Replacing this with another TextWriter, such as a StringWriter, redirects every SemErr and
	/// Warning line. Setting it to null makes those calls throw a NullReferenceException.
	/// </summary>
	public System.IO.TextWriter errorStream = Console.Out;   // error messages go to this stream
	public string errMsgFormat = "-- line {0} col {1}: {2}"; // 0=line, 1=column, 2=text

	/// <summary>
	/// Looks up the text for code n and throws it together with the position and the whole
	/// statement text sSQL. Nothing is written to errorStream and count is not changed.
	/// </summary>
	public void SynErr (int line, int col, int n, string sSQL) {
		string s;
		// Several codes share one text, for instance 213 through 220 all read "invalid
		// AlterTblStmt", so the message alone does not tell those cases apart.
		switch (n) {
			// Reported when the end of the input is required but more text follows.
			case 0: s = "EOF expected"; break;
			// Codes 1 to 3 name a token class rather than a fixed spelling, so the message does
			// not quote the text that was wanted.
			case 1: s = "ident expected"; break;
			case 2: s = "number expected"; break;
			case 3: s = "quotedString expected"; break;
			// From here on, each message quotes the literal keyword or symbol that was required at
			// this position.
			case 4: s = "\"alter\" expected"; break;
			case 5: s = "\"session\" expected"; break;
			case 6: s = "\"set\" expected"; break;
			case 7: s = "\"current_schema\" expected"; break;
			case 8: s = "\"table\" expected"; break;
			case 9: s = "\"modify\" expected"; break;
			case 10: s = "\"null\" expected"; break;
			case 11: s = "\"not\" expected"; break;
			case 12: s = "\"with\" expected"; break;
			case 13: s = "\"check\" expected"; break;
			case 14: s = "\"nocheck\" expected"; break;
			case 15: s = "\"add\" expected"; break;
			case 16: s = "\",\" expected"; break;
			case 17: s = "\"drop\" expected"; break;
			case 18: s = "\"(\" expected"; break;
			case 19: s = "\")\" expected"; break;
			case 20: s = "\"column\" expected"; break;
			case 21: s = "\"constraint\" expected"; break;
			case 22: s = "\"cascade\" expected"; break;
			case 23: s = "\"all\" expected"; break;
			case 24: s = "\"enable\" expected"; break;
			case 25: s = "\"disable\" expected"; break;
			case 26: s = "\"triggers\" expected"; break;
			case 27: s = "\"select\" expected"; break;
			case 28: s = "\"distinct\" expected"; break;
			case 29: s = "\"from\" expected"; break;
			case 30: s = "\"where\" expected"; break;
			case 31: s = "\"into\" expected"; break;
			case 32: s = "\"union\" expected"; break;
			case 33: s = "\"=\" expected"; break;
			case 34: s = "\"as\" expected"; break;
			case 35: s = "\"update\" expected"; break;
			case 36: s = "\"delete\" expected"; break;
			case 37: s = "\"insert\" expected"; break;
			case 38: s = "\"values\" expected"; break;
			case 39: s = "\"create\" expected"; break;
			case 40: s = "\"sequence\" expected"; break;
			case 41: s = "\"increment\" expected"; break;
			case 42: s = "\"by\" expected"; break;
			case 43: s = "\"start\" expected"; break;
			case 44: s = "\".\" expected"; break;
			case 45: s = "\"global\" expected"; break;
			case 46: s = "\"temporary\" expected"; break;
			case 47: s = "\"on\" expected"; break;
			case 48: s = "\"commit\" expected"; break;
			case 49: s = "\"preserve\" expected"; break;
			case 50: s = "\"rows\" expected"; break;
			case 51: s = "\"unique\" expected"; break;
			case 52: s = "\"default\" expected"; break;
			case 53: s = "\"references\" expected"; break;
			case 54: s = "\"primary\" expected"; break;
			case 55: s = "\"key\" expected"; break;
			case 56: s = "\"index\" expected"; break;
			case 57: s = "\"asc\" expected"; break;
			case 58: s = "\"desc\" expected"; break;
			case 59: s = "\"foreign\" expected"; break;
			case 60: s = "\"no\" expected"; break;
			case 61: s = "\"action\" expected"; break;
			case 62: s = "\"view\" expected"; break;
			case 63: s = "\"option\" expected"; break;
			case 64: s = "\";\" expected"; break;
			case 65: s = "\"encryption\" expected"; break;
			case 66: s = "\"schemabinding\" expected"; break;
			case 67: s = "\"view_metadata\" expected"; break;
			case 68: s = "\"some\" expected"; break;
			case 69: s = "\"any\" expected"; break;
			case 70: s = "\"exists\" expected"; break;
			case 71: s = "\"in\" expected"; break;
			case 72: s = "\"between\" expected"; break;
			case 73: s = "\"and\" expected"; break;
			case 74: s = "\"order\" expected"; break;
			case 75: s = "\"group\" expected"; break;
			case 76: s = "\"having\" expected"; break;
			case 77: s = "\"rollup\" expected"; break;
			case 78: s = "\"cube\" expected"; break;
			case 79: s = "\"grouping\" expected"; break;
			case 80: s = "\"sets\" expected"; break;
			case 81: s = "\"or\" expected"; break;
			case 82: s = "\"xor\" expected"; break;
			case 83: s = "\"&&\" expected"; break;
			case 84: s = "\"||\" expected"; break;
			case 85: s = "\"+\" expected"; break;
			case 86: s = "\"/\" expected"; break;
			case 87: s = "\"*\" expected"; break;
			case 88: s = "\"-\" expected"; break;
			case 89: s = "\"is\" expected"; break;
			case 90: s = "\">=\" expected"; break;
			case 91: s = "\"<=\" expected"; break;
			case 92: s = "\"!=\" expected"; break;
			case 93: s = "\"<>\" expected"; break;
			case 94: s = "\">\" expected"; break;
			case 95: s = "\"<\" expected"; break;
			case 96: s = "\"like\" expected"; break;
			case 97: s = "\"inner\" expected"; break;
			case 98: s = "\"join\" expected"; break;
			case 99: s = "\"left\" expected"; break;
			case 100: s = "\"right\" expected"; break;
			case 101: s = "\"lower\" expected"; break;
			case 102: s = "\"upper\" expected"; break;
			case 103: s = "\"datetime\" expected"; break;
			case 104: s = "\"sys_guid\" expected"; break;
			case 105: s = "\"decode\" expected"; break;
			case 106: s = "\"months_between\" expected"; break;
			case 107: s = "\"extract\" expected"; break;
			case 108: s = "\"year\" expected"; break;
			case 109: s = "\"month\" expected"; break;
			case 110: s = "\"day\" expected"; break;
			case 111: s = "\"to_date\" expected"; break;
			case 112: s = "\"to_char\" expected"; break;
			case 113: s = "\"to_number\" expected"; break;
			case 114: s = "\"user\" expected"; break;
			case 115: s = "\"nvl\" expected"; break;
			case 116: s = "\"top\" expected"; break;
			case 117: s = "\"percent\" expected"; break;
			case 118: s = "\"ties\" expected"; break;
			case 119: s = "\"checksum_agg\" expected"; break;
			case 120: s = "\"count\" expected"; break;
			case 121: s = "\"count_big\" expected"; break;
			case 122: s = "\"max\" expected"; break;
			case 123: s = "\"min\" expected"; break;
			case 124: s = "\"stdev\" expected"; break;
			case 125: s = "\"stdevp\" expected"; break;
			case 126: s = "\"var\" expected"; break;
			case 127: s = "\"varp\" expected"; break;
			case 128: s = "\"avg\" expected"; break;
			case 129: s = "\"sum\" expected"; break;
			case 130: s = "\"cast\" expected"; break;
			case 131: s = "\"case\" expected"; break;
			case 132: s = "\"end\" expected"; break;
			case 133: s = "\"when\" expected"; break;
			case 134: s = "\"then\" expected"; break;
			case 135: s = "\"else\" expected"; break;
			case 136: s = "\"convert\" expected"; break;
			case 137: s = "\"us7ascii\" expected"; break;
			case 138: s = "\"we8dec\" expected"; break;
			case 139: s = "\"we8hp\" expected"; break;
			case 140: s = "\"f7dec\" expected"; break;
			case 141: s = "\"we8ebcdic500\" expected"; break;
			case 142: s = "\"we8pc850\" expected"; break;
			case 143: s = "\"we8iso8859p1\" expected"; break;
			case 144: s = "\"varchar2\" expected"; break;
			case 145: s = "\"clob\" expected"; break;
			case 146: s = "\"number\" expected"; break;
			case 147: s = "\"float\" expected"; break;
			case 148: s = "\"double\" expected"; break;
			case 149: s = "\"precision\" expected"; break;
			case 150: s = "\"date\" expected"; break;
			case 151: s = "\"numeric\" expected"; break;
			case 152: s = "\"int\" expected"; break;
			case 153: s = "\"add_months\" expected"; break;
			case 154: s = "\"datediff\" expected"; break;
			case 155: s = "\"sysdate\" expected"; break;
			case 156: s = "\"getutcdate\" expected"; break;
			case 157: s = "\"datename\" expected"; break;
			case 158: s = "\"datepart\" expected"; break;
			case 159: s = "\"hour\" expected"; break;
			case 160: s = "\"minute\" expected"; break;
			case 161: s = "\"abs\" expected"; break;
			case 162: s = "\"acos\" expected"; break;
			case 163: s = "\"asin\" expected"; break;
			case 164: s = "\"atan\" expected"; break;
			case 165: s = "\"atn2\" expected"; break;
			case 166: s = "\"ceil\" expected"; break;
			case 167: s = "\"cos\" expected"; break;
			case 168: s = "\"cot\" expected"; break;
			case 169: s = "\"degrees\" expected"; break;
			case 170: s = "\"exp\" expected"; break;
			case 171: s = "\"floor\" expected"; break;
			case 172: s = "\"ln\" expected"; break;
			case 173: s = "\"log\" expected"; break;
			case 174: s = "\"mod\" expected"; break;
			case 175: s = "\"power\" expected"; break;
			case 176: s = "\"round\" expected"; break;
			case 177: s = "\"sign\" expected"; break;
			case 178: s = "\"sin\" expected"; break;
			case 179: s = "\"sqrt\" expected"; break;
			case 180: s = "\"tan\" expected"; break;
			case 181: s = "\"instr\" expected"; break;
			case 182: s = "\"ascii\" expected"; break;
			case 183: s = "\"chr\" expected"; break;
			case 184: s = "\"charindex\" expected"; break;
			case 185: s = "\"length\" expected"; break;
			case 186: s = "\"ltrim\" expected"; break;
			case 187: s = "\"replace\" expected"; break;
			case 188: s = "\"reverse\" expected"; break;
			case 189: s = "\"rtrim\" expected"; break;
			case 190: s = "\"soundex\" expected"; break;
			case 191: s = "\"rpad\" expected"; break;
			case 192: s = "\"substr\" expected"; break;
			case 193: s = "\"trim\" expected"; break;
			case 194: s = "\"#\" expected"; break;
			case 195: s = "\"aliastable\" expected"; break;
			case 196: s = "\"innerjoin\" expected"; break;
			case 197: s = "\"leftjoin\" expected"; break;
			case 198: s = "\"rightjoin\" expected"; break;
			case 199: s = "\"aliasjoin\" expected"; break;
			case 200: s = "\"inneraliasjoin\" expected"; break;
			case 201: s = "\"leftaliasjoin\" expected"; break;
			case 202: s = "\"rightaliasjoin\" expected"; break;
			case 203: s = "\"columnname\" expected"; break;
			case 204: s = "\"concat\" expected"; break;
			case 205: s = "\"lastid\" expected"; break;
			case 206: s = "\"\\u0022\" expected"; break;
			case 207: s = "??? expected"; break;
			case 208: s = "invalid SQL"; break;
			// From code 208 on, the text names a whole construct that could not be matched at this
			// point, rather than one missing token.
			case 209: s = "invalid InsertStmt"; break;
			case 210: s = "invalid CreateStmt"; break;
			case 211: s = "invalid DropStmt"; break;
			case 212: s = "invalid AlterStmt"; break;
			case 213: s = "invalid AlterTblStmt"; break;
			case 214: s = "invalid AlterTblStmt"; break;
			case 215: s = "invalid AlterTblStmt"; break;
			case 216: s = "invalid AlterTblStmt"; break;
			case 217: s = "invalid AlterTblStmt"; break;
			case 218: s = "invalid AlterTblStmt"; break;
			case 219: s = "invalid AlterTblStmt"; break;
			case 220: s = "invalid AlterTblStmt"; break;
			case 221: s = "invalid TblExpr"; break;
			case 222: s = "invalid ColumnName"; break;
			case 223: s = "invalid ColumnName"; break;
			case 224: s = "invalid ColumnName"; break;
			case 225: s = "invalid DataType"; break;
			case 226: s = "invalid ColumnConstraint"; break;
			case 227: s = "invalid Ident"; break;
			case 228: s = "invalid FieldExprList"; break;
			case 229: s = "invalid FromExpr"; break;
			case 230: s = "invalid WhereExpr"; break;
			case 231: s = "invalid GroupByExpr"; break;
			case 232: s = "invalid TableName"; break;
			case 233: s = "invalid FieldExpr"; break;
			case 234: s = "invalid FieldExpr"; break;
			case 235: s = "invalid MathExpr"; break;
			case 236: s = "invalid MathExpr"; break;
			case 237: s = "invalid ArithOps"; break;
			case 238: s = "invalid Value"; break;
			case 239: s = "invalid JoinStmt"; break;
			case 240: s = "invalid FieldExprValue"; break;
			case 241: s = "invalid CreateTableStmt"; break;
			case 242: s = "invalid CreateTableStmt"; break;
			case 243: s = "invalid CreateTableStmt"; break;
			case 244: s = "invalid CreateTableStmt"; break;
			case 245: s = "invalid SingleFieldConstraint"; break;
			case 246: s = "invalid IndexName"; break;
			case 247: s = "invalid ForeignKeyConstraint"; break;
			case 248: s = "invalid ForeignKeyConstraint"; break;
			case 249: s = "invalid ForeignKeyConstraint"; break;
			case 250: s = "invalid ForeignKeyConstraint"; break;
			case 251: s = "invalid ForeignKeyConstraint"; break;
			case 252: s = "invalid ViewExpr"; break;
			case 253: s = "invalid ViewAttribute"; break;
			case 254: s = "invalid DropViewStmt"; break;
			case 255: s = "invalid WhereExpr1"; break;
			case 256: s = "invalid WhereExpr2"; break;
			case 257: s = "invalid LogicalOps"; break;
			case 258: s = "invalid WhereCompPart"; break;
			case 259: s = "invalid WhereCompPart1"; break;
			case 260: s = "invalid WhereCompPart2"; break;
			case 261: s = "invalid CompareOps"; break;
			case 262: s = "invalid InExpr"; break;
			case 263: s = "invalid RollUpCubeClause"; break;
			case 264: s = "invalid GroupingSetsClause"; break;
			case 265: s = "invalid HavingExpr"; break;
			case 266: s = "invalid HavingExpr"; break;
			case 267: s = "invalid HavingExpr"; break;
			case 268: s = "invalid ClosedFieldExpr"; break;
			case 269: s = "invalid ClosedFieldExpr"; break;
			case 270: s = "invalid ColumnFunctionExpr"; break;
			case 271: s = "invalid ColumnAlias"; break;
			case 272: s = "invalid ValueFunctionExpr"; break;
			case 273: s = "invalid ValueFunctionArg"; break;
			case 274: s = "invalid ExtractFunction"; break;
			case 275: s = "invalid AggregateFunctions"; break;
			case 276: s = "invalid DateFunctions"; break;
			case 277: s = "invalid MathFunctions"; break;
			case 278: s = "invalid StringFunctions"; break;
			case 279: s = "invalid TopConstraint"; break;
			case 280: s = "invalid CastArgument"; break;
			case 281: s = "invalid CharSet"; break;
			case 282: s = "invalid DatePart"; break;
			case 283: s = "invalid Date"; break;
			case 284: s = "invalid LHSQLFunctionIdent"; break;
			case 285: s = "invalid LHSQLFunctionArgs"; break;

			// Codes outside the table still produce a message. For n = 300 the text is "error
			// 300", and negative codes are handled the same way.
			default: s = "error " + n; break;
		}
		// Every path through the switch reaches this throw, so SynErr never returns normally. The
		// caret in the resulting message marks col within sSQL.
		throw new ParserError(line, col, s, sSQL);
	}

	/// <summary>
	/// Reports an error without stopping. It writes a positioned line through errMsgFormat and adds
	/// one to count, so several errors can be collected on one instance.
	/// </summary>
	public void SemErr (int line, int col, string s) {
		errorStream.WriteLine(errMsgFormat, line, col, s);
		count++;
	}
	
	/// <summary>
	/// Behaves like the positioned overload but writes s exactly as given, with no line or column,
	/// and still adds one to count.
	/// </summary>
	public void SemErr (string s) {
		errorStream.WriteLine(s);
		count++;
	}
	
	/// <summary>
	/// Writes a positioned line in the same format as SemErr but leaves count alone, so warnings
	/// never show up in count.
	/// </summary>
	public void Warning (int line, int col, string s) {
		errorStream.WriteLine(errMsgFormat, line, col, s);
	}
	
	/// <summary>
	/// Writes s as given, without a position, and does not touch count.
	/// </summary>
	public void Warning(string s) {
		errorStream.WriteLine(s);
	}
} // Errors


/// <summary>
/// Carries only a message, passed straight to Exception. Unlike ParserError, it adds no position
/// and no statement text.
/// </summary>
public class FatalError: Exception {
	public FatalError(string m): base(m) {}
}

/// <summary>
/// Its whole Message is built once in the constructor, so printing Message in a monospaced view
/// lines the caret up under the reported column.
/// </summary>
public class ParserError : ApplicationException
    {
        /// <summary>
        /// Copied from the constructor arguments. The caret loop below treats col 1 as the first
        /// character of the caret line.
        /// </summary>
        int iLine;
        int iCol;
        string sS;
        /// <summary>
        /// Fixed at the end of the constructor and not changed afterwards, so Message gives the
        /// same text however often it is read.
        /// </summary>
        string sErrorMessage;

        /// <summary>
        /// Needed because the base constructor is called without a message. Without this override,
        /// callers would see the default exception text instead of the formatted report.
        /// </summary>
        public override string Message
        {
            get
            {
                return sErrorMessage;
            }
        }

        /// <summary>
        /// n is the error text and s is the statement text, in that order. Swapping them at a call
        /// site puts the error text above the caret and the SQL below it.
        /// </summary>
        public ParserError(int line, int col, string n, string s)
        {
            iLine = line;
            iCol = col;
            sS = s;
            // The report starts with the position, then a blank line, then the statement, so the
            // statement stands apart from the heading.
            sErrorMessage = "Error while parsing SQL-Statement in line " + iLine + " col " + iCol + ":";
            sErrorMessage += Environment.NewLine;
            sErrorMessage += Environment.NewLine;
            // The caret line is placed after the whole of s, so its columns line up with the last
            // line of s.
            sErrorMessage += s;
            sErrorMessage += Environment.NewLine;
            // Pads with col - 1 spaces so the caret sits under column col. For col 5 the loop runs
            // for i = 1 to 4 and writes four spaces. For col 1 or below it writes none, and the
            // caret sits at the start of its line.
            for (int i = 1; i < iCol; i++) {
                sErrorMessage += " ";
            }
            sErrorMessage += "^";
            sErrorMessage += Environment.NewLine;
            // The error text from SynErr comes last, on its own line after the caret.
            sErrorMessage += n;
        }
    } // ParserError

}
