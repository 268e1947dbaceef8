using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using CyroTix.DbLayer.Lib.Parser.Structure;

namespace CyroTix.DbLayer.Lib.Parser.MsSql.Generated
{
	/// <summary>
	/// Recursive-descent parser for the T-SQL dialect of the db layer (written in the style of the
	/// Coco/R parsers beside it: la/t tokens, Get, Expect, SynErr with the codes of Errors). It builds
	/// the node tree the transformers read: Structure &gt; SQLStmtBlock &gt; SQLStmt {";" SQLStmt}.
	/// Every token node keeps the token text with the spaces that followed it in the input, so
	/// GenerateValue on the tree gives the statement back.
	/// </summary>
	public class Parser : IParser
	{
		#region token kinds (Scanner)
		public const int _EOF = 0;
		public const int _ident = 1;
		public const int _number = 2;
		public const int _quotedString = 3;
		/// <summary>
		/// These kinds must match the Scanner's numbering. IsCompareOp and IsWord rely on ranges of
		/// these values, so renumbering a kind can change which tokens count as operators or words.
		/// </summary>
		const int _semicolon = 4, _if = 5, _else = 6, _begin = 7, _end = 8, _limit = 9, _lpar = 10, _comma = 11, _rpar = 12,
			_for = 13, _xml = 14, _path = 15, _set = 16, _identity_insert = 17, _on = 18, _off = 19, _lbrack = 20, _rbrack = 21,
			_alter = 22, _table = 23, _column = 24, _null = 25, _not = 26, _with = 27, _check = 28, _nocheck = 29, _add = 30,
			_drop = 31, _constraint = 32, _all = 33, _enable = 34, _disable = 35, _trigger = 36, _select = 37, _distinct = 38,
			_from = 39, _where = 40, _having = 41, _outer = 42, _cross = 43, _apply = 44, _row_number = 45, _over = 46,
			_dense_rank = 47, _partition = 48, _by = 49, _into = 50, _union = 51, _equal = 52, _as = 53, _update = 54,
			_delete = 55, _top = 56, _percent = 57, _insert = 58, _values = 59, _create = 60, _unique = 61, _clustered = 62,
			_nonclustered = 63, _index = 64, _asc = 65, _desc = 66, _include = 67, _primary = 68, _using = 69, _value = 70,
			_identity = 72, _references = 73, _default = 74, _key = 75, _foreign = 76, _view = 80, _option = 81, _dot = 82,
			_some = 86, _any = 87, _exists = 88, _in = 89, _between = 90, _and = 91, _order = 92, _offset = 93, _row = 94,
			_rows = 95, _fetch = 96, _first = 97, _next = 98, _only = 99, _group = 100, _cube = 101, _rollup = 102, _or = 103,
			_xor = 104, _logAnd = 105, _logOr = 106, _plus = 107, _divide = 108, _star = 109, _modulo = 110, _minus = 111,
			_bitAnd = 112, _bitOr = 113, _is = 114, _greaterEqual = 115, _lessEqual = 116, _notEqual = 117, _notEqual2 = 118,
			_greater = 119, _less = 120, _like = 121, _inner = 122, _join = 123, _left = 124, _right = 125, _full = 126,
			_current_timestamp = 127, _scope_identity = 128, _ldots = 129, _query = 130, _modify = 131, _exist = 132, _n = 133,
			_at = 134, _questionMark = 135, _collate = 136, _datefirst = 137, _user = 143, _case = 160, _when = 161,
			_then = 162, _cast = 159, _convert = 163, _double = 179, _precision = 180, _datename = 188, _datepart = 189,
			_dateadd = 184, _datediff = 185, _lhsqlDelim = 250;
		const int maxT = 308;
		#endregion

		public Scanner scanner;
		public Errors errors;

		public Token t;    // last recognized token
		public Token la;   // lookahead token

		/// <summary>
		/// The whole token stream, EOF included, is read into this list before parsing. This lets
		/// Peek look any distance ahead and lets Save rewind to an earlier position.
		/// </summary>
		readonly List<Token> _tokens = new List<Token>();
		int _pos;
		/// <summary>
		/// This is the depth of nested Save calls. While it is above zero, a syntax error throws
		/// SpeculationFailed instead of being reported.
		/// </summary>
		int _speculating;
		Node _structure;

		/// <summary>
		/// Parses from the scanner's token stream; the comment pragmas (kinds above maxT) are dropped.
		/// </summary>
		public Parser(Scanner scanner)
		{
			this.scanner = scanner;
			errors = new Errors();
		}

		/// <summary>
		/// Root of the parsed tree (Structure node), null before Parse.
		/// </summary>
		public Node Structure
		{
			get { return _structure; }
		}

		public void Init(string sql)
		{
			// Init only resets the input. _pos and la are set by Parse, so Parse must run before
			// the parser is used.
			scanner = new Scanner(new MemoryStream(Encoding.UTF8.GetBytes(sql)));
			errors = new Errors();
			_tokens.Clear();
			_structure = null;
		}

		#region token handling

		sealed class SpeculationFailed : Exception
		{
		}

		void SynErr(int n)
		{
			// A failed trial is thrown out to Save, which rewinds. No error reaches errors while
			// any Save is active.
			if (_speculating > 0)
				throw new SpeculationFailed();
			errors.SynErr(la.line, la.col, n, scanner.SQLStatement);
		}

		void Get()
		{
			t = la;
			// At the last token, which is always EOF, the position stops moving. la then stays
			// EOF, and further Get calls only copy EOF into t.
			if (_pos < _tokens.Count - 1)
				_pos++;
			la = _tokens[_pos];
		}

		int Peek(int n)
		{
			// Peek(0) is the kind of la. Positions past the end report the last token, which is
			// EOF, so lookahead near the end never goes out of range.
			var i = Math.Min(_pos + n, _tokens.Count - 1);
			return _tokens[i].kind;
		}

		/// <summary>
		/// Text of the current lookahead as it stands in the tree: the token's text and its
		/// following spaces; where the scanner dropped a line break or tab between two tokens, one
		/// space keeps them apart.
		/// </summary>
		string LaText()
		{
			var val = la.val;
			var next = _pos + 1 < _tokens.Count ? _tokens[_pos + 1] : null;
			if (next != null && next.kind != _EOF && !val.EndsWith(" ") &&
				(next.line != la.line || next.col > la.col + val.Length))
				val += " ";
			return val;
		}

		Node Tok(NodeIdent ident)
		{
			var node = new Node(ident, LaText());
			Get();
			return node;
		}

		void Add(Node parent, NodeIdent ident)
		{
			parent.AddChild(Tok(ident));
		}

		void Expect(int n, Node parent, NodeIdent ident)
		{
			if (la.kind == n)
				Add(parent, ident);
			else
				SynErr(n);
		}

		/// <summary>
		/// Several keyword tokens as one node (e.g. "LEFT OUTER JOIN ").
		/// </summary>
		Node Toks(NodeIdent ident, params int[] kinds)
		{
			var sb = new StringBuilder();
			foreach (var kind in kinds)
			{
				// Every kind must match, in order. Under speculation the first mismatch throws
				// before its text is appended.
				if (la.kind != kind)
					SynErr(kind);
				sb.Append(LaText());
				Get();
			}
			return new Node(ident, sb.ToString());
		}

		/// <summary>
		/// Runs parse as a trial and keeps the result only when accept returns true. On rejection
		/// or SpeculationFailed, the position, t and la are put back and null is returned. The
		/// parse function must build into new nodes, because nothing added to existing nodes during
		/// a failed trial is undone. Other exceptions pass through, and finally still restores the
		/// depth.
		/// </summary>
		T Save<T>(Func<T> parse, Func<T, bool> accept) where T : class
		{
			var pos = _pos;
			var tt = t;
			_speculating++;
			try
			{
				var result = parse();
				if (accept(result))
					return result;
			}
			catch (SpeculationFailed)
			{
			}
			finally
			{
				_speculating--;
			}
			// This is reached both when accept rejects a complete result and when the trial
			// failed.
			_pos = pos;
			t = tt;
			la = _tokens[_pos];
			return null;
		}

		#endregion

		#region token classes

		/// <summary>
		/// These kinds lie inside the word range 5..305 but never count as words.
		/// </summary>
		static readonly HashSet<int> Punctuation = new HashSet<int>
		{
			_semicolon, _lpar, _comma, _rpar, _lbrack, _rbrack, _equal, _dot, _logAnd, _logOr, _plus, _divide, _star, _modulo,
			_minus, _bitAnd, _bitOr, _greaterEqual, _lessEqual, _notEqual, _notEqual2, _greater, _less, _ldots, _at,
			_questionMark, _datefirst, _lhsqlDelim, 306, 307
		};

		/// <summary>
		/// Keywords that end an expression or a name and so are never taken as identifier or alias.
		/// </summary>
		static readonly HashSet<int> Reserved = new HashSet<int>
		{
			_if, _else, _begin, _end, _limit, _for, _set, _on, _null, _not, _with, _all, _select, _distinct, _from, _where,
			_having, _outer, _cross, _apply, _over, _into, _union, _as, _update, _delete, _top, _insert, _values, _create,
			_asc, _desc, _option, _some, _any, _exists, _in, _between, _and, _order, _offset, _fetch, _group, _or, _xor,
			_is, _like, _inner, _join, _left, _right, _full, _collate, _case, _when, _then, _alter, _drop, _by, _using
		};

		static bool IsWord(int kind)
		{
			// Every kind from 5 to 305 that is not punctuation counts as a word, keywords
			// included. Keywords are therefore accepted wherever any word is allowed: collation
			// names, date parts, meta function names and user function name parts.
			return kind == _ident || (kind >= 5 && kind <= 305 && !Punctuation.Contains(kind));
		}

		bool IsName(int kind)
		{
			// Reserved kinds end a name or alias. In "SELECT a FROM t", FROM is not taken as the
			// alias of a.
			return IsWord(kind) && !Reserved.Contains(kind);
		}

		static bool IsCompareOp(int kind)
		{
			// This relies on _greaterEqual through _less being numbered 115 to 120 without gaps.
			return kind == _equal || (kind >= _greaterEqual && kind <= _less);
		}

		static bool IsArithOp(int kind)
		{
			// _logAnd and _logOr are treated as operators inside MathExpr. They are not the AND/OR
			// that join conditions.
			return kind == _plus || kind == _minus || kind == _star || kind == _divide || kind == _modulo ||
				   kind == _bitAnd || kind == _bitOr || kind == _logAnd || kind == _logOr;
		}

		static NodeIdent CompareIdent(int kind)
		{
			switch (kind)
			{
				case _greaterEqual: return NodeIdent.GreaterEqualThanToken;
				case _lessEqual: return NodeIdent.LessEqualThanToken;
				case _notEqual: return NodeIdent.NotEqualToken;
				case _notEqual2: return NodeIdent.NotEqual2Token;
				case _greater: return NodeIdent.GreaterThanToken;
				case _less: return NodeIdent.LessThanToken;
				// Only _equal reaches the default, since callers check IsCompareOp first.
				default: return NodeIdent.EqualToken;
			}
		}

		static NodeIdent ArithIdent(int kind)
		{
			switch (kind)
			{
				case _plus: return NodeIdent.PlusToken;
				case _minus: return NodeIdent.MinusToken;
				case _star: return NodeIdent.MultiplyToken;
				case _divide: return NodeIdent.DivideToken;
				case _modulo: return NodeIdent.ModuloToken;
				case _bitAnd: return NodeIdent.BitwiseAndToken;
				case _bitOr: return NodeIdent.BitwiseOrToken;
				case _logAnd: return NodeIdent.LogAndToken;
				// Only _logOr reaches the default, since callers check IsArithOp first.
				default: return NodeIdent.LogOrToken;
			}
		}

		/// <summary>
		/// Function keyword: (function node, name token, group node or Node for none).
		/// </summary>
		static readonly Dictionary<int, NodeIdent[]> Functions = new Dictionary<int, NodeIdent[]>
		{
			{ 147, new[] { NodeIdent.AggregateFunctions, NodeIdent.ChecksumAggToken, NodeIdent.Node } },
			{ 148, new[] { NodeIdent.AggregateFunctions, NodeIdent.CountToken, NodeIdent.Node } },
			{ 149, new[] { NodeIdent.AggregateFunctions, NodeIdent.CountBigToken, NodeIdent.Node } },
			{ 150, new[] { NodeIdent.AggregateFunctions, NodeIdent.GroupingToken, NodeIdent.Node } },
			{ 151, new[] { NodeIdent.AggregateFunctions, NodeIdent.MaxToken, NodeIdent.Node } },
			{ 152, new[] { NodeIdent.AggregateFunctions, NodeIdent.MinToken, NodeIdent.Node } },
			{ 153, new[] { NodeIdent.AggregateFunctions, NodeIdent.StdevToken, NodeIdent.Node } },
			{ 154, new[] { NodeIdent.AggregateFunctions, NodeIdent.StdevpToken, NodeIdent.Node } },
			{ 155, new[] { NodeIdent.AggregateFunctions, NodeIdent.VarToken, NodeIdent.Node } },
			{ 156, new[] { NodeIdent.AggregateFunctions, NodeIdent.VarpToken, NodeIdent.Node } },
			{ 157, new[] { NodeIdent.AvgFunction, NodeIdent.AvgToken, NodeIdent.Node } },
			{ 158, new[] { NodeIdent.SumFunction, NodeIdent.SumToken, NodeIdent.Node } },
			{ 138, new[] { NodeIdent.LowerFunction, NodeIdent.LowerToken, NodeIdent.StringFunctions } },
			{ 139, new[] { NodeIdent.UpperFunction, NodeIdent.UpperToken, NodeIdent.StringFunctions } },
			{ 140, new[] { NodeIdent.FormatFunction, NodeIdent.FormatToken, NodeIdent.StringFunctions } },
			{ 141, new[] { NodeIdent.IsNumericFunction, NodeIdent.IsNumericToken, NodeIdent.ColumnFunctionExpr } },
			{ 142, new[] { NodeIdent.NewIdFunction, NodeIdent.NewIdToken, NodeIdent.ColumnFunctionExpr } },
			{ 144, new[] { NodeIdent.DataLengthFunction, NodeIdent.DataLengthToken, NodeIdent.ColumnFunctionExpr } },
			{ 145, new[] { NodeIdent.IsNullFunction, NodeIdent.IsNullToken, NodeIdent.ColumnFunctionExpr } },
			{ 128, new[] { NodeIdent.ScopeIdentityStmt, NodeIdent.ScopeIdentityToken, NodeIdent.Node } },
			{ 186, new[] { NodeIdent.GetDateFunction, NodeIdent.GetDateToken, NodeIdent.DateFunctions } },
			{ 187, new[] { NodeIdent.GetUtcDateFunction, NodeIdent.GetUtcDateToken, NodeIdent.DateFunctions } },
			{ 190, new[] { NodeIdent.YearFunction, NodeIdent.YearToken, NodeIdent.DateFunctions } },
			{ 191, new[] { NodeIdent.MonthFunction, NodeIdent.MonthToken, NodeIdent.DateFunctions } },
			{ 192, new[] { NodeIdent.DayFunction, NodeIdent.DayToken, NodeIdent.DateFunctions } },
			{ 206, new[] { NodeIdent.AbsFunction, NodeIdent.AbsToken, NodeIdent.MathFunctions } },
			{ 207, new[] { NodeIdent.AcosFunction, NodeIdent.AcosToken, NodeIdent.MathFunctions } },
			{ 208, new[] { NodeIdent.AsinFunction, NodeIdent.ASINToken, NodeIdent.MathFunctions } },
			{ 209, new[] { NodeIdent.AtanFunction, NodeIdent.AtanToken, NodeIdent.MathFunctions } },
			{ 210, new[] { NodeIdent.Atn2Function, NodeIdent.Atn2Token, NodeIdent.MathFunctions } },
			{ 211, new[] { NodeIdent.CeilingFunction, NodeIdent.CeilingToken, NodeIdent.MathFunctions } },
			{ 212, new[] { NodeIdent.CosFunction, NodeIdent.CosToken, NodeIdent.MathFunctions } },
			{ 213, new[] { NodeIdent.CotFunction, NodeIdent.CotToken, NodeIdent.MathFunctions } },
			{ 214, new[] { NodeIdent.DegreesFunction, NodeIdent.DegreesToken, NodeIdent.MathFunctions } },
			{ 215, new[] { NodeIdent.ExpFunction, NodeIdent.ExpToken, NodeIdent.MathFunctions } },
			{ 216, new[] { NodeIdent.FloorFunction, NodeIdent.FloorToken, NodeIdent.MathFunctions } },
			{ 217, new[] { NodeIdent.LogFunction, NodeIdent.LogToken, NodeIdent.MathFunctions } },
			{ 218, new[] { NodeIdent.Log10Function, NodeIdent.Log10Token, NodeIdent.MathFunctions } },
			{ 219, new[] { NodeIdent.PiFunction, NodeIdent.PiToken, NodeIdent.MathFunctions } },
			{ 220, new[] { NodeIdent.PowerFunction, NodeIdent.PowerToken, NodeIdent.MathFunctions } },
			{ 221, new[] { NodeIdent.RadiansFunction, NodeIdent.RadiansToken, NodeIdent.MathFunctions } },
			{ 222, new[] { NodeIdent.RandFunction, NodeIdent.RandToken, NodeIdent.MathFunctions } },
			{ 223, new[] { NodeIdent.RoundFunction, NodeIdent.RoundToken, NodeIdent.MathFunctions } },
			{ 224, new[] { NodeIdent.SignFunction, NodeIdent.SignToken, NodeIdent.MathFunctions } },
			{ 225, new[] { NodeIdent.SinFunction, NodeIdent.SinToken, NodeIdent.MathFunctions } },
			{ 226, new[] { NodeIdent.SqrtFunction, NodeIdent.SqrtToken, NodeIdent.MathFunctions } },
			{ 227, new[] { NodeIdent.SquareFunction, NodeIdent.SquareToken, NodeIdent.MathFunctions } },
			{ 228, new[] { NodeIdent.TanFunction, NodeIdent.TanToken, NodeIdent.MathFunctions } },
			{ 229, new[] { NodeIdent.AsciiFunction, NodeIdent.AsciiToken, NodeIdent.StringFunctions } },
			{ 230, new[] { NodeIdent.CharFunction, NodeIdent.CharToken, NodeIdent.StringFunctions } },
			{ 231, new[] { NodeIdent.CharIndexFunction, NodeIdent.CharIndexToken, NodeIdent.StringFunctions } },
			{ 232, new[] { NodeIdent.ConcatExpr, NodeIdent.ConcatToken, NodeIdent.StringFunctions } },
			{ 233, new[] { NodeIdent.DifferenceFunction, NodeIdent.DifferenceToken, NodeIdent.StringFunctions } },
			{ 234, new[] { NodeIdent.LenFunction, NodeIdent.LenToken, NodeIdent.StringFunctions } },
			{ 235, new[] { NodeIdent.LtrimFunction, NodeIdent.LtrimToken, NodeIdent.StringFunctions } },
			{ 236, new[] { NodeIdent.NcharFunction, NodeIdent.NcharToken, NodeIdent.StringFunctions } },
			{ 237, new[] { NodeIdent.PatIndexFunction, NodeIdent.PatIndexToken, NodeIdent.StringFunctions } },
			{ 238, new[] { NodeIdent.QuoteNameFunction, NodeIdent.QuoteNameToken, NodeIdent.StringFunctions } },
			{ 239, new[] { NodeIdent.ReplaceFunction, NodeIdent.ReplaceToken, NodeIdent.StringFunctions } },
			{ 240, new[] { NodeIdent.ReplicateFunction, NodeIdent.ReplicateToken, NodeIdent.StringFunctions } },
			{ 241, new[] { NodeIdent.ReverseFunction, NodeIdent.ReverseToken, NodeIdent.StringFunctions } },
			{ 242, new[] { NodeIdent.RtrimFunction, NodeIdent.RtrimToken, NodeIdent.StringFunctions } },
			{ 243, new[] { NodeIdent.SoundexFunction, NodeIdent.SoundexToken, NodeIdent.StringFunctions } },
			{ 244, new[] { NodeIdent.SpaceFunction, NodeIdent.SpaceToken, NodeIdent.StringFunctions } },
			{ 245, new[] { NodeIdent.StrFunction, NodeIdent.StrToken, NodeIdent.StringFunctions } },
			{ 246, new[] { NodeIdent.StuffFunction, NodeIdent.StuffToken, NodeIdent.StringFunctions } },
			{ 247, new[] { NodeIdent.SubStringFunction, NodeIdent.SubStringToken, NodeIdent.StringFunctions } },
			{ 248, new[] { NodeIdent.TrimFunction, NodeIdent.TrimToken, NodeIdent.StringFunctions } },
			{ 249, new[] { NodeIdent.UniCodeFunction, NodeIdent.UniCodeToken, NodeIdent.StringFunctions } },
			{ _left, new[] { NodeIdent.LeftFunction, NodeIdent.LeftToken, NodeIdent.StringFunctions } },
			{ _right, new[] { NodeIdent.RightFunction, NodeIdent.RightToken, NodeIdent.StringFunctions } },
		};

		/// <summary>
		/// Date part keywords of DATEADD, DATEDIFF, DATEPART and DATENAME.
		/// </summary>
		static NodeIdent DatePartIdent(int kind)
		{
			switch (kind)
			{
				case 190: case 193: return NodeIdent.YearToken;
				case 191: case 194: return NodeIdent.MonthToken;
				case 192: case 195: return NodeIdent.DayToken;
				case 196: case 197: return NodeIdent.HourToken;
				case 198: case 199: return NodeIdent.MinuteToken;
				case 200: case 201: return NodeIdent.WeekDayToken;
				case 202: case 203: return NodeIdent.WeekToken;
				case 204: return NodeIdent.IsoWeekToken;
				case 205: return NodeIdent.QuarterToken;
				// Any other word still parses as a date part and keeps IdentToken.
				default: return NodeIdent.IdentToken;
			}
		}

		/// <summary>
		/// Data type keywords (CAST, CONVERT, column definitions).
		/// </summary>
		static NodeIdent DataTypeIdent(int kind)
		{
			switch (kind)
			{
				case 164: return NodeIdent.MoneyToken;
				case 165: return NodeIdent.FloatToken;
				case 166: return NodeIdent.DecimalToken;
				case 167: return NodeIdent.IntToken;
				case 168: return NodeIdent.BigIntToken;
				case 169: return NodeIdent.NVarCharToken;
				case 170: return NodeIdent.DateTimeToken;
				case 171: return NodeIdent.DateToken;
				case 172: return NodeIdent.UniqueIdentifierToken;
				case 173: return NodeIdent.VarBinaryToken;
				case 174: return NodeIdent.TextToken;
				case 175: return NodeIdent.BitToken;
				case 176: return NodeIdent.SmallIntToken;
				case 177: return NodeIdent.TinyIntToken;
				case 178: return NodeIdent.IntegerToken;
				case 179: return NodeIdent.DoublePrecisionToken;
				case 181: return NodeIdent.NumericToken;
				case 182: return NodeIdent.ImageToken;
				case 183: return NodeIdent.GeometryToken;
				case _xml: return NodeIdent.XmlToken;
				// Type names not listed here are kept as IdentToken rather than rejected.
				default: return NodeIdent.IdentToken;
			}
		}

		/// <summary>
		/// CONVERT target types and the argument list node each one builds.
		/// </summary>
		static NodeIdent ConvertIdent(int kind)
		{
			switch (kind)
			{
				case 169: return NodeIdent.ConvertNVarCharStmt;
				case 170: return NodeIdent.ConvertDateTimeStmt;
				case 171: return NodeIdent.ConvertDateStmt;
				case 167: return NodeIdent.ConvertIntStmt;
				case 168: return NodeIdent.ConvertBigIntStmt;
				case 165: return NodeIdent.ConvertFloatStmt;
				case 166: return NodeIdent.ConvertDecimalStmt;
				case 172: return NodeIdent.ConvertUniqueIdentifierStmt;
				case 164: return NodeIdent.ConvertMoneyStmt;
				// Any other target type builds the generic ConvertFunction node.
				default: return NodeIdent.ConvertFunction;
			}
		}

		/// <summary>
		/// Name token of a meta function #Name(...)#; names without their own token are IdentToken.
		/// </summary>
		static readonly Dictionary<string, NodeIdent> MetaFunctions = new Dictionary<string, NodeIdent>(StringComparer.OrdinalIgnoreCase)
		{
			{ "table", NodeIdent.TableToken }, { "column", NodeIdent.ColumnToken }, { "columnname", NodeIdent.ColumnNameToken },
			{ "columnvalue", NodeIdent.ColumnValueToken }, { "columnlang", NodeIdent.ColumnLangToken },
			{ "catval", NodeIdent.CatValToken }, { "lastid", NodeIdent.LastIDToken }, { "weekofyear", NodeIdent.WeekOfYearToken },
			{ "concat", NodeIdent.ConcatToken }, { "converttodate", NodeIdent.ConvertToDateToken },
			{ "aliastable", NodeIdent.AliasTableToken }, { "join", NodeIdent.JoinToken }, { "innerjoin", NodeIdent.InnerJoinToken },
			{ "leftjoin", NodeIdent.LeftJoinToken }, { "rightjoin", NodeIdent.RightJoinToken },
			{ "joinmaster", NodeIdent.JoinMasterToken }, { "innerjoinmaster", NodeIdent.InnerJoinMasterToken },
			{ "leftjoinmaster", NodeIdent.LeftJoinMasterToken }, { "rightjoinmaster", NodeIdent.RightJoinMasterToken },
			{ "aliasjoinmaster", NodeIdent.AliasJoinMasterToken }, { "inneraliasjoinmaster", NodeIdent.InnerAliasJoinMasterToken },
			{ "leftaliasjoinmaster", NodeIdent.LeftAliasJoinMasterToken }, { "rightaliasjoinmaster", NodeIdent.RightAliasJoinMasterToken },
			{ "aliasjoin", NodeIdent.AliasJoinToken }, { "inneraliasjoin", NodeIdent.InnerAliasJoinToken },
			{ "leftaliasjoin", NodeIdent.LeftAliasJoinToken }, { "rightaliasjoin", NodeIdent.RightAliasJoinToken },
			{ "explicitjoin", NodeIdent.ExplicitJoinToken }, { "innerexplicitjoin", NodeIdent.InnerExplicitJoinToken },
			{ "leftexplicitjoin", NodeIdent.LeftExplicitJoinToken }, { "rightexplicitjoin", NodeIdent.RightExplicitJoinToken },
			{ "explicitjoinmaster", NodeIdent.ExplicitJoinMasterToken }, { "innerexplicitjoinmaster", NodeIdent.InnerExplicitJoinMasterToken },
			{ "leftexplicitjoinmaster", NodeIdent.LeftExplicitJoinMasterToken }, { "rightexplicitjoinmaster", NodeIdent.RightExplicitJoinMasterToken },
			{ "explicitaliasjoin", NodeIdent.ExplicitAliasJoinToken }, { "innerexplicitaliasjoin", NodeIdent.InnerExplicitAliasJoinToken },
			{ "leftexplicitaliasjoin", NodeIdent.LeftExplicitAliasJoinToken }, { "rightexplicitaliasjoin", NodeIdent.RightExplicitAliasJoinToken },
			{ "explicitaliasjoinmaster", NodeIdent.ExplicitAliasJoinMasterToken }, { "innerexplicitaliasjoinmaster", NodeIdent.InnerExplicitAliasJoinMasterToken },
			{ "leftexplicitaliasjoinmaster", NodeIdent.LeftExplicitAliasJoinMasterToken }, { "rightexplicitaliasjoinmaster", NodeIdent.RightExplicitAliasJoinMasterToken },
			{ "joinwithon", NodeIdent.JoinWithOnToken }, { "innerjoinwithon", NodeIdent.InnerJoinWithOnToken },
			{ "leftjoinwithon", NodeIdent.LeftJoinWithOnToken }, { "rightjoinwithon", NodeIdent.RightJoinWithOnToken },
			{ "aliasjoinwithon", NodeIdent.AliasJoinWithOnToken }, { "inneraliasjoinwithon", NodeIdent.InnerAliasJoinWithOnToken },
			{ "leftaliasjoinwithon", NodeIdent.LeftAliasJoinWithOnToken }, { "rightaliasjoinwithon", NodeIdent.RightAliasJoinWithOnToken },
			{ "speedupcolumn", NodeIdent.SpeedUpColumnToken }, { "updatespeedupcolumn", NodeIdent.UpdateSpeedUpColumnToken },
			{ "xquery", NodeIdent.XQueryToken }, { "xvalue", NodeIdent.XValueToken }, { "xexist", NodeIdent.XExistToken },
			{ "xmodify", NodeIdent.XModifyToken },
		};

		#endregion

		/// <summary>
		/// Reads the whole token stream and parses it; a syntax error throws ParserError (through
		/// Errors.SynErr).
		/// </summary>
		public void Parse()
		{
			_tokens.Clear();
			Token tok;
			do
			{
				tok = scanner.Scan();
				// EOF has kind 0 and is always kept, so the list is never empty and always ends
				// with EOF.
				if (tok.kind <= maxT)
					_tokens.Add(tok);
			} while (tok.kind != _EOF);
			_pos = 0;
			la = _tokens[0];
			// t starts as an empty token rather than null, so a read of t.kind before the first
			// Get does not throw.
			t = new Token { val = "" };

			_structure = new Node(NodeIdent.Structure);
			var block = new Node(NodeIdent.SQLStmtBlock);
			_structure.AddChild(block);
			while (la.kind != _EOF)
			{
				block.AddChild(SQLStmt());
				// Any run of semicolons between statements is kept as SemicolonToken nodes under
				// the block. An empty input leaves the block without children.
				while (la.kind == _semicolon)
					Add(block, NodeIdent.SemicolonToken);
			}
		}

		#region statements

		bool StartsStatement()
		{
			switch (la.kind)
			{
				case _select: case _update: case _delete: case _insert: case _create: case _drop: case _alter:
				case _if: case _begin: case _set:
					return true;
				case _lpar:
					// A bracket starts a statement only when SELECT follows it, as in "(SELECT
					// ...) UNION ...".
					return Peek(1) == _select;
				default:
					return false;
			}
		}

		Node SQLStmt()
		{
			var stmt = new Node(NodeIdent.SQLStmt);
			switch (la.kind)
			{
				case _select:
					stmt.AddChild(SelectStmt());
					break;
				case _lpar:
					if (Peek(1) != _select)
						SynErr(309);
					stmt.AddChild(SelectOperand());
					break;
				case _update:
					stmt.AddChild(UpdateStmt());
					break;
				case _delete:
					stmt.AddChild(DeleteStmt());
					break;
				case _insert:
					stmt.AddChild(InsertStmt());
					break;
				case _create:
					stmt.AddChild(CreateStmt());
					break;
				case _drop:
					stmt.AddChild(DropStmt());
					break;
				case _alter:
					stmt.AddChild(AlterStmt());
					break;
				case _if:
					stmt.AddChild(IfStmt());
					break;
				case _begin:
					stmt.AddChild(BeginEndStmt());
					break;
				case _set:
					stmt.AddChild(SetIdentityInsertStmt());
					break;
				default:
					SynErr(309);
					break;
			}
			return stmt;
		}

		/// <summary>
		/// ( SELECT ... ) at statement level, e.g. the left side of a UNION.
		/// </summary>
		Node SelectOperand()
		{
			var node = new Node(NodeIdent.SubSelect);
			Add(node, NodeIdent.OpeningBracketToken);
			node.AddChild(SelectStmt());
			Expect(_rpar, node, NodeIdent.ClosingBracketToken);
			SelectTail(node);
			return node;
		}

		Node IfStmt()
		{
			var node = new Node(NodeIdent.IfStmt);
			Add(node, NodeIdent.IfToken);
			node.AddChild(WhereExpr(NodeIdent.WhereExpr));
			node.AddChild(SQLStmt());
			// A semicolon before ELSE is taken into the IF node so that the ELSE still binds to
			// this IF. Only one statement follows the condition; several need BEGIN ... END.
			if (la.kind == _semicolon)
				Add(node, NodeIdent.SemicolonToken);
			if (la.kind == _else)
			{
				Add(node, NodeIdent.ElseToken);
				node.AddChild(SQLStmt());
			}
			return node;
		}

		Node BeginEndStmt()
		{
			var node = new Node(NodeIdent.BeginEndStmt);
			Add(node, NodeIdent.BeginToken);
			var block = new Node(NodeIdent.SQLStmtBlock);
			while (la.kind != _end)
			{
				// A missing END is reported as an expected END, at EOF.
				if (la.kind == _EOF)
					SynErr(_end);
				block.AddChild(SQLStmt());
				while (la.kind == _semicolon)
					Add(block, NodeIdent.SemicolonToken);
			}
			node.AddChild(block);
			Add(node, NodeIdent.EndToken);
			return node;
		}

		Node SetIdentityInsertStmt()
		{
			var node = new Node(NodeIdent.SetIdentityInsertStmt);
			Add(node, NodeIdent.SetToken);
			Expect(_identity_insert, node, NodeIdent.IdentityInsertToken);
			node.AddChild(TblExpr(false));
			if (la.kind == _on)
				Add(node, NodeIdent.OnToken);
			else if (la.kind == _off)
				Add(node, NodeIdent.OffToken);
			else
				SynErr(325);
			return node;
		}

		Node SelectStmt()
		{
			var node = new Node(NodeIdent.SelectStmt);
			Expect(_select, node, NodeIdent.SelectToken);
			if (la.kind == _all)
				Add(node, NodeIdent.AllToken);
			else if (la.kind == _distinct)
				Add(node, NodeIdent.DistinctToken);
			if (la.kind == _top)
				node.AddChild(TopExpr());
			// Only the select list allows column aliases. Column lists use FieldExprList(false).
			node.AddChild(FieldExprList(true));
			if (la.kind == _into)
			{
				var into = new Node(NodeIdent.IntoExpr);
				Add(into, NodeIdent.IntoToken);
				into.AddChild(TblExpr(false));
				node.AddChild(into);
			}
			// FROM is optional, so "SELECT 1" parses with no FromExpr.
			FromAndWhere(node);
			if (la.kind == _group)
				node.AddChild(GroupByExpr());
			if (la.kind == _having)
			{
				var having = new Node(NodeIdent.HavingExpr);
				Add(having, NodeIdent.HavingToken);
				having.AddChild(WhereExpr(NodeIdent.WhereExpr));
				node.AddChild(having);
			}
			SelectTail(node);
			return node;
		}

		/// <summary>
		/// ORDER BY, OFFSET/FETCH, LIMIT, FOR XML PATH and UNION after a select.
		/// </summary>
		void SelectTail(Node node)
		{
			// The tail clauses are accepted only in this order. For example, an ORDER BY after
			// LIMIT is left unparsed here.
			if (la.kind == _order)
				node.AddChild(OrderByExpr());
			if (la.kind == _offset)
				node.AddChild(OffsetFetchExpr());
			if (la.kind == _limit)
				node.AddChild(LimitStmt());
			if (la.kind == _for)
				node.AddChild(ForXmlPathStmt());
			if (la.kind == _union)
			{
				var union = new Node(NodeIdent.UnionExpr);
				Add(union, NodeIdent.UnionToken);
				if (la.kind == _all)
					Add(union, NodeIdent.AllToken);
				// The right side parses its own tail, so "A UNION B UNION C" nests: C's union node
				// hangs under B's statement, not beside it.
				union.AddChild(la.kind == _lpar ? SelectOperand() : SelectStmt());
				node.AddChild(union);
			}
		}

		Node TopExpr()
		{
			var node = new Node(NodeIdent.TopExpr);
			Add(node, NodeIdent.TopToken);
			var constraint = new Node(NodeIdent.TopConstraint);
			if (la.kind == _lpar)
			{
				Add(node, NodeIdent.OpeningBracketToken);
				constraint.AddChild(FieldExpr());
				node.AddChild(constraint);
				Expect(_rpar, node, NodeIdent.ClosingBracketToken);
			}
			else if (la.kind == _number)
			{
				Add(constraint, NodeIdent.NumberToken);
				node.AddChild(constraint);
			}
			else if (la.kind == _at || la.kind == _questionMark)
			{
				constraint.AddChild(PreparedVariable());
				node.AddChild(constraint);
			}
			else
				SynErr(398);
			if (la.kind == _percent)
				Add(node, NodeIdent.PercentToken);
			if (la.kind == _with && Peek(1) == 146)
			{
				Add(node, NodeIdent.WithToken);
				Add(node, NodeIdent.TiesToken);
			}
			return node;
		}

		Node FieldExprList(bool aliases)
		{
			var node = new Node(NodeIdent.FieldExprList);
			node.AddChild(FieldExpr(aliases));
			while (la.kind == _comma)
			{
				Add(node, NodeIdent.CommaToken);
				node.AddChild(FieldExpr(aliases));
			}
			return node;
		}

		Node GroupByExpr()
		{
			var node = new Node(NodeIdent.GroupByExpr);
			Add(node, NodeIdent.GroupToken);
			Expect(_by, node, NodeIdent.ByToken);
			node.AddChild(FieldExpr());
			while (la.kind == _comma)
			{
				Add(node, NodeIdent.CommaToken);
				node.AddChild(FieldExpr());
			}
			if (la.kind == _with && (Peek(1) == _rollup || Peek(1) == _cube))
			{
				Add(node, NodeIdent.WithToken);
				// Once WITH has been consumed, la is the ROLLUP or CUBE token itself.
				Add(node, la.kind == _rollup ? NodeIdent.RollupToken : NodeIdent.CubeToken);
			}
			return node;
		}

		Node OrderByExpr()
		{
			var node = new Node(NodeIdent.OrderByExpr);
			node.AddChild(Toks(NodeIdent.OrderByToken, _order, _by));
			while (true)
			{
				node.AddChild(FieldExpr());
				if (la.kind == _asc)
					Add(node, NodeIdent.AscToken);
				else if (la.kind == _desc)
					Add(node, NodeIdent.DescToken);
				if (la.kind != _comma)
					break;
				Add(node, NodeIdent.CommaToken);
			}
			return node;
		}

		/// <summary>
		/// OFFSET n ROW[S] [FETCH FIRST|NEXT m ROW[S] ONLY]
		/// </summary>
		Node OffsetFetchExpr()
		{
			var node = new Node(NodeIdent.OffsetFetchExpr);
			// OFFSET, ROW/ROWS, FETCH, FIRST/NEXT and ONLY are all stored as IdentToken, so
			// transformers see them as plain words.
			Add(node, NodeIdent.IdentToken);
			node.AddChild(FieldExpr());
			if (la.kind == _row || la.kind == _rows)
				Add(node, NodeIdent.IdentToken);
			else
				SynErr(386);
			if (la.kind == _fetch)
			{
				Add(node, NodeIdent.IdentToken);
				if (la.kind == _first || la.kind == _next)
					Add(node, NodeIdent.IdentToken);
				else
					SynErr(387);
				node.AddChild(FieldExpr());
				if (la.kind == _row || la.kind == _rows)
					Add(node, NodeIdent.IdentToken);
				else
					SynErr(388);
				Expect(_only, node, NodeIdent.IdentToken);
			}
			return node;
		}

		/// <summary>
		/// LIMIT(count) or LIMIT(offset, count): children LIMIT ( n [, n] ).
		/// </summary>
		Node LimitStmt()
		{
			var node = new Node(NodeIdent.LimitStmt);
			Add(node, NodeIdent.LimitToken);
			Expect(_lpar, node, NodeIdent.OpeningBracketToken);
			LimitValue(node);
			if (la.kind == _comma)
			{
				Add(node, NodeIdent.CommaToken);
				LimitValue(node);
			}
			Expect(_rpar, node, NodeIdent.ClosingBracketToken);
			return node;
		}

		void LimitValue(Node node)
		{
			if (la.kind == _number)
				Add(node, NodeIdent.NumberToken);
			else if (la.kind == _at || la.kind == _questionMark)
				node.AddChild(PreparedVariable());
			else
				SynErr(_number);
		}

		Node ForXmlPathStmt()
		{
			var node = new Node(NodeIdent.ForXMLPathStmt);
			Add(node, NodeIdent.ForToken);
			Expect(_xml, node, NodeIdent.XmlToken);
			Expect(_path, node, NodeIdent.PathToken);
			if (la.kind == _lpar)
			{
				Add(node, NodeIdent.OpeningBracketToken);
				Expect(_quotedString, node, NodeIdent.QuotedStringToken);
				Expect(_rpar, node, NodeIdent.ClosingBracketToken);
			}
			while (la.kind == _comma)
			{
				Add(node, NodeIdent.CommaToken);
				if (!IsWord(la.kind))
					SynErr(_ident);
				Add(node, NodeIdent.IdentToken);
			}
			return node;
		}

		Node UpdateStmt()
		{
			var node = new Node(NodeIdent.UpdateStmt);
			Add(node, NodeIdent.UpdateToken);
			if (la.kind == _top)
				node.AddChild(TopExpr());
			node.AddChild(TblExpr(true));
			Expect(_set, node, NodeIdent.SetToken);
			node.AddChild(FieldExprValue());
			while (la.kind == _comma)
			{
				Add(node, NodeIdent.CommaToken);
				node.AddChild(FieldExprValue());
			}
			FromAndWhere(node);
			return node;
		}

		/// <summary>
		/// The optional [FROM from] [WHERE condition] of a SELECT, UPDATE or DELETE.
		/// </summary>
		void FromAndWhere(Node node)
		{
			if (la.kind == _from)
			{
				Add(node, NodeIdent.FromToken);
				node.AddChild(FromExpr());
			}
			if (la.kind == _where)
			{
				Add(node, NodeIdent.WhereToken);
				node.AddChild(WhereExpr(NodeIdent.WhereExpr));
			}
		}

		/// <summary>
		/// column = expression (or column.modify(...)) of an UPDATE's SET list.
		/// </summary>
		Node FieldExprValue()
		{
			var node = new Node(NodeIdent.FieldExprValue);
			// This is checked before FieldExpr so that a number or string on the left of "=" is
			// rejected with its own code.
			if (!(IsName(la.kind) || la.kind == _lbrack || la.kind == _lhsqlDelim || la.kind == _at))
				SynErr(362);
			var column = FieldExpr();
			node.AddChild(column);
			// column.modify('...') changes the xml value in place and has no "= value"
			if (la.kind != _equal && column.GetDescendant(NodeIdent.XPathModifyFunction) != null)
				return node;
			if (la.kind == _equal)
				Add(node, NodeIdent.EqualToken);
			else
				SynErr(363);
			node.AddChild(FieldExpr());
			return node;
		}

		Node DeleteStmt()
		{
			var node = new Node(NodeIdent.DeleteStmt);
			Add(node, NodeIdent.DeleteToken);
			if (la.kind == _from)
				Add(node, NodeIdent.FromToken);
			node.AddChild(TblExpr(true));
			FromAndWhere(node);
			return node;
		}

		/// <summary>
		/// INSERT [INTO] table [( fields )] VALUES ( values ) {, ( values )} | select | DEFAULT VALUES.
		/// FieldExprList and ValueList alternate item and comma, as InsertStmtTransformer expects.
		/// </summary>
		Node InsertStmt()
		{
			var node = new Node(NodeIdent.InsertStmt);
			Add(node, NodeIdent.InsertToken);
			if (la.kind == _into)
				Add(node, NodeIdent.IntoToken);
			node.AddChild(TblExpr(false));
			// "(" followed by SELECT is the source query, as in "INSERT INTO t (SELECT ...)", not
			// a column list.
			if (la.kind == _lpar && Peek(1) != _select)
			{
				Add(node, NodeIdent.OpeningBracketToken);
				node.AddChild(FieldExprList(false));
				Expect(_rpar, node, NodeIdent.ClosingBracketToken);
			}
			if (la.kind == _values)
			{
				Add(node, NodeIdent.ValuesToken);
				while (true)
				{
					Expect(_lpar, node, NodeIdent.OpeningBracketToken);
					var values = new Node(NodeIdent.ValueList);
					values.AddChild(FieldExpr());
					while (la.kind == _comma)
					{
						Add(values, NodeIdent.CommaToken);
						values.AddChild(FieldExpr());
					}
					node.AddChild(values);
					// The closing bracket goes under InsertStmt, not under ValueList, so a
					// ValueList holds only values and commas.
					Expect(_rpar, node, NodeIdent.ClosingBracketToken);
					if (la.kind != _comma)
						break;
					Add(node, NodeIdent.CommaToken);
				}
			}
			else if (la.kind == _select)
				node.AddChild(SelectStmt());
			else if (la.kind == _lpar)
				node.AddChild(SelectOperand());
			else if (la.kind == _default)
			{
				Add(node, NodeIdent.DefaultToken);
				Expect(_values, node, NodeIdent.ValuesToken);
			}
			else
				SynErr(313);
			return node;
		}

		#endregion

		#region DDL

		Node CreateStmt()
		{
			var node = new Node(NodeIdent.CreateStmt);
			Add(node, NodeIdent.CreateToken);
			if (la.kind == _table)
				node.AddChild(CreateTableStmt());
			else if (la.kind == _view)
				node.AddChild(CreateViewStmt());
			else if (la.kind == _unique || la.kind == _clustered || la.kind == _nonclustered || la.kind == _index)
				node.AddChild(CreateIndexStmt());
			else
				SynErr(314);
			return node;
		}

		Node CreateTableStmt()
		{
			var node = new Node(NodeIdent.CreateTableStmt);
			Add(node, NodeIdent.TableToken);
			node.AddChild(TblExpr(false));
			Expect(_lpar, node, NodeIdent.OpeningBracketToken);
			while (true)
			{
				if (la.kind == _constraint || la.kind == _primary || la.kind == _foreign || la.kind == _unique)
					node.AddChild(TableConstraint());
				else if (IsName(la.kind) || la.kind == _lbrack)
					node.AddChild(ColumnDefinition());
				else
					SynErr(364);
				if (la.kind != _comma)
					break;
				Add(node, NodeIdent.CommaToken);
			}
			Expect(_rpar, node, NodeIdent.ClosingBracketToken);
			return node;
		}

		/// <summary>
		/// name type { constraint }: NULL, NOT NULL, IDENTITY[(seed, inc)], PRIMARY KEY, DEFAULT ...,
		/// REFERENCES ..., CONSTRAINT name, COLLATE name.
		/// </summary>
		Node ColumnDefinition()
		{
			var node = new Node(NodeIdent.ColumnDefinition);
			var column = new Node(NodeIdent.ColumnName);
			column.AddChild(Ident());
			node.AddChild(column);
			node.AddChild(DataType());
			// Constraints run up to the next comma, ")", ";", EOF or a token that starts a
			// statement. The t.kind == _on exception keeps "ON DELETE CASCADE" inside the
			// definition, even though DELETE starts a statement.
			while (la.kind != _comma && la.kind != _rpar && la.kind != _EOF && la.kind != _semicolon && (t.kind == _on || !StartsStatement()))
			{
				if (la.kind == _identity)
				{
					var identity = new Node(NodeIdent.IdentityConstraint);
					Add(identity, NodeIdent.IdentityToken);
					if (la.kind == _lpar)
						Balanced(identity);
					node.AddChild(identity);
				}
				else
				{
					var constraint = new Node(NodeIdent.ColumnConstraint);
					if (la.kind == _lpar)
						Balanced(constraint);
					else
						constraint.AddChild(Tok(LooseIdent(la.kind)));
					node.AddChild(constraint);
				}
			}
			return node;
		}

		/// <summary>
		/// [CONSTRAINT name] PRIMARY KEY ... | FOREIGN KEY ... | UNIQUE ... up to the next comma.
		/// </summary>
		Node TableConstraint()
		{
			var ident = NodeIdent.ColumnConstraint;
			var node = new Node(ident);
			while (la.kind != _comma && la.kind != _rpar && la.kind != _EOF)
			{
				// The node type follows the last PRIMARY or FOREIGN seen, so "CONSTRAINT pk
				// PRIMARY KEY (id)" becomes a PrimaryKeyConstraint. UNIQUE and other constraints
				// stay ColumnConstraint.
				if (la.kind == _primary)
					node.Ident = NodeIdent.PrimaryKeyConstraint;
				else if (la.kind == _foreign)
					node.Ident = NodeIdent.ForeignKeyConstraint;
				if (la.kind == _lpar)
					Balanced(node);
				else
					node.AddChild(Tok(LooseIdent(la.kind)));
			}
			return node;
		}

		Node CreateViewStmt()
		{
			var node = new Node(NodeIdent.CreateViewStmt);
			Add(node, NodeIdent.ViewToken);
			var name = new Node(NodeIdent.ViewName);
			name.AddChild(TableName());
			node.AddChild(name);
			// ALTER VIEW reuses this method, so its tree also holds a CreateViewStmt, placed under
			// AlterStmt.
			if (la.kind == _lpar)
			{
				Add(node, NodeIdent.OpeningBracketToken);
				node.AddChild(FieldExprList(false));
				Expect(_rpar, node, NodeIdent.ClosingBracketToken);
			}
			if (la.kind == _with)
			{
				Add(node, NodeIdent.WithToken);
				while (true)
				{
					var attribute = new Node(NodeIdent.ViewAttribute);
					if (la.kind == 83)
						Add(attribute, NodeIdent.EncryptionToken);
					else if (la.kind == 84)
						Add(attribute, NodeIdent.SchemabindingToken);
					else if (la.kind == 85)
						Add(attribute, NodeIdent.ViewmetadataToken);
					else
						SynErr(373);
					node.AddChild(attribute);
					if (la.kind != _comma)
						break;
					Add(node, NodeIdent.CommaToken);
				}
			}
			Expect(_as, node, NodeIdent.AsToken);
			node.AddChild(la.kind == _lpar ? SelectOperand() : SelectStmt());
			if (la.kind == _with)
			{
				Add(node, NodeIdent.WithToken);
				Expect(_check, node, NodeIdent.CheckToken);
				Expect(_option, node, NodeIdent.OptionToken);
			}
			return node;
		}

		Node CreateIndexStmt()
		{
			var node = new Node(NodeIdent.CreateIndexStmt);
			if (la.kind == _unique)
				Add(node, NodeIdent.UniqueToken);
			if (la.kind == _clustered)
				Add(node, NodeIdent.ClusteredToken);
			else if (la.kind == _nonclustered)
				Add(node, NodeIdent.NonClusteredToken);
			Expect(_index, node, NodeIdent.IndexToken);
			var name = new Node(NodeIdent.IndexName);
			name.AddChild(Ident());
			node.AddChild(name);
			Expect(_on, node, NodeIdent.OnToken);
			node.AddChild(TblExpr(false));
			Expect(_lpar, node, NodeIdent.OpeningBracketToken);
			node.AddChild(OrderedColumnList());
			Expect(_rpar, node, NodeIdent.ClosingBracketToken);
			if (la.kind == _include)
			{
				Add(node, NodeIdent.IncludeToken);
				Expect(_lpar, node, NodeIdent.OpeningBracketToken);
				node.AddChild(OrderedColumnList());
				Expect(_rpar, node, NodeIdent.ClosingBracketToken);
			}
			// Index options after the column lists are kept loosely, token by token, up to the end
			// of the statement.
			while (la.kind != _EOF && la.kind != _semicolon && !StartsStatement())
			{
				if (la.kind == _lpar)
					Balanced(node);
				else
					node.AddChild(Tok(LooseIdent(la.kind)));
			}
			return node;
		}

		Node OrderedColumnList()
		{
			var node = new Node(NodeIdent.ColumnNameList);
			while (true)
			{
				var column = new Node(NodeIdent.ColumnName);
				column.AddChild(Ident());
				node.AddChild(column);
				if (la.kind == _asc)
					Add(node, NodeIdent.AscToken);
				else if (la.kind == _desc)
					Add(node, NodeIdent.DescToken);
				if (la.kind != _comma)
					break;
				Add(node, NodeIdent.CommaToken);
			}
			return node;
		}

		Node DropStmt()
		{
			var node = new Node(NodeIdent.DropStmt);
			Add(node, NodeIdent.DropToken);
			if (la.kind == _table)
			{
				var drop = new Node(NodeIdent.DropTableStmt);
				Add(drop, NodeIdent.TableToken);
				drop.AddChild(TblExpr(false));
				node.AddChild(drop);
			}
			else if (la.kind == _view)
			{
				var drop = new Node(NodeIdent.DropViewStmt);
				Add(drop, NodeIdent.ViewToken);
				var name = new Node(NodeIdent.ViewName);
				name.AddChild(TableName());
				drop.AddChild(name);
				node.AddChild(drop);
			}
			else if (la.kind == _index)
			{
				var drop = new Node(NodeIdent.DropIndexStmt);
				Add(drop, NodeIdent.IndexToken);
				var name = new Node(NodeIdent.IndexName);
				name.AddChild(Ident());
				drop.AddChild(name);
				Expect(_on, drop, NodeIdent.OnToken);
				drop.AddChild(TblExpr(false));
				node.AddChild(drop);
			}
			else
				SynErr(315);
			return node;
		}

		/// <summary>
		/// ALTER TABLE t ADD coldef|constraint {, ...} | ALTER COLUMN coldef | DROP ... |
		/// [WITH CHECK|NOCHECK] CHECK|NOCHECK CONSTRAINT ... | ENABLE|DISABLE TRIGGER ...; ALTER VIEW.
		/// </summary>
		Node AlterStmt()
		{
			var node = new Node(NodeIdent.AlterStmt);
			Add(node, NodeIdent.AlterToken);
			if (la.kind == _view)
			{
				node.AddChild(CreateViewStmt());
				return node;
			}
			var alter = new Node(NodeIdent.AlterTblStmt);
			Expect(_table, alter, NodeIdent.TableToken);
			alter.AddChild(TblExpr(false));
			switch (la.kind)
			{
				case _add:
					Add(alter, NodeIdent.AddToken);
					while (true)
					{
						if (la.kind == _constraint || la.kind == _primary || la.kind == _foreign || la.kind == _unique)
							alter.AddChild(TableConstraint());
						else if (IsName(la.kind) || la.kind == _lbrack)
							alter.AddChild(ColumnDefinition());
						else
							SynErr(317);
						if (la.kind != _comma)
							break;
						Add(alter, NodeIdent.CommaToken);
					}
					break;
				case _alter:
					Add(alter, NodeIdent.AlterToken);
					Expect(_column, alter, NodeIdent.ColumnToken);
					alter.AddChild(ColumnDefinition());
					break;
				case _drop: case _with: case _check: case _nocheck: case _enable: case _disable:
					// DROP does not end the loop even though it starts a statement, so "DROP
					// CONSTRAINT x" stays inside this ALTER TABLE. Any other statement start ends
					// it.
					while (la.kind != _EOF && la.kind != _semicolon && !(StartsStatement() && la.kind != _drop))
					{
						if (la.kind == _lpar)
							Balanced(alter);
						else
							alter.AddChild(Tok(LooseIdent(la.kind)));
					}
					break;
				default:
					SynErr(316);
					break;
			}
			node.AddChild(alter);
			return node;
		}

		/// <summary>
		/// ( ... ) with any tokens inside, nested brackets included.
		/// </summary>
		void Balanced(Node parent)
		{
			Expect(_lpar, parent, NodeIdent.OpeningBracketToken);
			// Nested brackets are flattened into the same parent. "(10, (2))" gives (,
			// NumberToken, CommaToken, (, NumberToken, ), ).
			while (la.kind != _rpar)
			{
				if (la.kind == _EOF)
					SynErr(_rpar);
				if (la.kind == _lpar)
					Balanced(parent);
				else
					parent.AddChild(Tok(LooseIdent(la.kind)));
			}
			Add(parent, NodeIdent.ClosingBracketToken);
		}

		static NodeIdent LooseIdent(int kind)
		{
			switch (kind)
			{
				case _number: return NodeIdent.NumberToken;
				case _quotedString: return NodeIdent.QuotedStringToken;
				case _comma: return NodeIdent.CommaToken;
				case _dot: return NodeIdent.DotToken;
				case _not: return NodeIdent.NotToken;
				case _null: return NodeIdent.NullToken;
				case _primary: return NodeIdent.PrimaryToken;
				case _key: return NodeIdent.KeyToken;
				case _foreign: return NodeIdent.ForeignToken;
				case _references: return NodeIdent.ReferencesToken;
				case _default: return NodeIdent.DefaultToken;
				case _constraint: return NodeIdent.ConstraintToken;
				case _unique: return NodeIdent.UniqueToken;
				case _clustered: return NodeIdent.ClusteredToken;
				case _nonclustered: return NodeIdent.NonClusteredToken;
				case _on: return NodeIdent.OnToken;
				case _delete: return NodeIdent.DeleteToken;
				case _update: return NodeIdent.UpdateToken;
				case _drop: return NodeIdent.DropToken;
				case _column: return NodeIdent.ColumnToken;
				case _check: return NodeIdent.CheckToken;
				case _nocheck: return NodeIdent.NoCheckToken;
				case _with: return NodeIdent.WithToken;
				case _all: return NodeIdent.AllToken;
				case _enable: return NodeIdent.EnableToken;
				case _disable: return NodeIdent.DisableToken;
				case _trigger: return NodeIdent.TriggerToken;
				case _asc: return NodeIdent.AscToken;
				case _desc: return NodeIdent.DescToken;
				case _collate: return NodeIdent.CollateToken;
				case 77: return NodeIdent.NoToken;
				case 78: return NodeIdent.ActionToken;
				case 79: return NodeIdent.CascadeToken;
				case _lbrack: return NodeIdent.OpeningBracketToken;
				case _rbrack: return NodeIdent.ClosingBracketToken;
				case _equal: return NodeIdent.EqualToken;
				default: return NodeIdent.IdentToken;
			}
		}

		/// <summary>
		/// type [ ( n [, n] | MAX ) ]; DOUBLE PRECISION as one token.
		/// </summary>
		Node DataType()
		{
			var node = new Node(NodeIdent.DataType);
			if (la.kind == _double)
			{
				// "DOUBLE PRECISION" becomes one node holding both texts. DOUBLE alone gets the
				// same token type.
				node.AddChild(Peek(1) == _precision
					? Toks(NodeIdent.DoublePrecisionToken, _double, _precision)
					: Tok(NodeIdent.DoublePrecisionToken));
			}
			else if (IsWord(la.kind))
				Add(node, DataTypeIdent(la.kind));
			else
				SynErr(333);
			if (la.kind == _lpar)
			{
				var enclosed = new Node(NodeIdent.EnclosedDataType);
				Add(enclosed, NodeIdent.OpeningBracketToken);
				// A word here covers MAX, as in NVARCHAR(MAX).
				if (la.kind == _number)
					Add(enclosed, NodeIdent.NumberToken);
				else if (IsWord(la.kind))
					Add(enclosed, NodeIdent.IdentToken);
				else
					SynErr(335);
				if (la.kind == _comma)
				{
					Add(enclosed, NodeIdent.CommaToken);
					Expect(_number, enclosed, NodeIdent.NumberToken);
				}
				Expect(_rpar, enclosed, NodeIdent.ClosingBracketToken);
				node.AddChild(enclosed);
			}
			return node;
		}

		#endregion

		#region FROM

		Node FromExpr()
		{
			var node = new Node(NodeIdent.FromExpr);
			node.AddChild(TableSource());
			while (true)
			{
				if (la.kind == _comma)
				{
					Add(node, NodeIdent.CommaToken);
					node.AddChild(TableSource());
				}
				else if (la.kind == _inner || la.kind == _left || la.kind == _right || la.kind == _full || la.kind == _join ||
						 (la.kind == _cross && Peek(1) == _join))
					node.AddChild(JoinStmt());
				else if ((la.kind == _cross || la.kind == _outer) && Peek(1) == _apply)
				{
					var apply = new Node(NodeIdent.ApplyStmt);
					Add(apply, la.kind == _cross ? NodeIdent.CrossToken : NodeIdent.OuterToken);
					Add(apply, NodeIdent.ApplyToken);
					apply.AddChild(TableSource());
					node.AddChild(apply);
				}
				else
					break;
			}
			return node;
		}

		Node JoinStmt()
		{
			var node = new Node(NodeIdent.JoinStmt);
			switch (la.kind)
			{
				case _inner:
					node.AddChild(Toks(NodeIdent.InnerJoinToken, _inner, _join));
					break;
				case _left:
					node.AddChild(Peek(1) == _outer ? Toks(NodeIdent.LeftJoinToken, _left, _outer, _join) : Toks(NodeIdent.LeftJoinToken, _left, _join));
					break;
				case _right:
					node.AddChild(Peek(1) == _outer ? Toks(NodeIdent.RightJoinToken, _right, _outer, _join) : Toks(NodeIdent.RightJoinToken, _right, _join));
					break;
				case _full:
					node.AddChild(Peek(1) == _outer ? Toks(NodeIdent.FullJoinToken, _full, _outer, _join) : Toks(NodeIdent.FullJoinToken, _full, _join));
					break;
				case _cross:
					// CROSS JOIN takes no ON and is stored with a plain JoinToken.
					node.AddChild(Toks(NodeIdent.JoinToken, _cross, _join));
					node.AddChild(TableSource());
					return node;
				case _join:
					Add(node, NodeIdent.JoinToken);
					break;
				default:
					SynErr(359);
					break;
			}
			node.AddChild(TableSource());
			if (la.kind == _on)
			{
				Add(node, NodeIdent.OnToken);
				node.AddChild(WhereExpr(NodeIdent.WhereExpr));
			}
			else
				SynErr(360);
			return node;
		}

		/// <summary>
		/// A table, a #meta function#, a derived table ( select ) alias or a bracketed join.
		/// Derived tables have the shape Structure.CreateSubSelectStmtNode builds.
		/// </summary>
		Node TableSource()
		{
			if (la.kind == _lpar)
			{
				// A derived table nests as FromExpr ( FromExpr > TblExpr > SubSelect ) alias, with
				// the brackets and the alias on the outer FromExpr. A bracket not followed by
				// SELECT holds a bracketed join list.
				var outer = new Node(NodeIdent.FromExpr);
				Add(outer, NodeIdent.OpeningBracketToken);
				if (la.kind == _select)
				{
					var inner = new Node(NodeIdent.FromExpr);
					var tblExpr = new Node(NodeIdent.TblExpr);
					var subSelect = new Node(NodeIdent.SubSelect);
					subSelect.AddChild(SelectStmt());
					tblExpr.AddChild(subSelect);
					inner.AddChild(tblExpr);
					outer.AddChild(inner);
				}
				else
					outer.AddChild(FromExpr());
				Expect(_rpar, outer, NodeIdent.ClosingBracketToken);
				TableAlias(outer);
				return outer;
			}
			return TblExpr(true);
		}

		Node TblExpr(bool alias)
		{
			var node = new Node(NodeIdent.TblExpr);
			// A name directly followed by "(" is read as a table-valued function only when aliases
			// are allowed. With alias false, as in "INSERT INTO t (a, b)", the bracket is left for
			// the column list.
			if (la.kind == _lhsqlDelim)
				node.AddChild(LHSQLExpr());
			else if (alias && (IsName(la.kind) || la.kind == _lbrack) && Peek(1) == _lpar)
				node.AddChild(UserFunction());
			else if (la.kind == _at)
				node.AddChild(PreparedVariable());
			else if (IsName(la.kind) || la.kind == _lbrack)
			{
				var name = TableName();
				node.AddChild(name);
				// The spaces after the name stand beside it, so a TableName replaced by a whole
				// expression (Restricts) still keeps its distance to the next word.
				var last = name.ChildNodes[name.ChildNodes.Count - 1];
				var trimmed = last.Value.TrimEnd();
				if (trimmed.Length < last.Value.Length)
				{
					// Example: a last IdentToken "Orders  " becomes "Orders" plus a SpaceToken "
					// " under TblExpr.
					node.AddChild(NodeIdent.SpaceToken, last.Value.Substring(trimmed.Length));
					last.Value = trimmed;
				}
			}
			else
				SynErr(328);
			if (alias)
			{
				TableAlias(node);
				// Table hints such as WITH (NOLOCK) are kept as loose tokens. A WITH not followed
				// by "(" is left for the caller.
				if (la.kind == _with && Peek(1) == _lpar)
				{
					Add(node, NodeIdent.WithToken);
					Balanced(node);
				}
			}
			return node;
		}

		void TableAlias(Node parent)
		{
			// After AS an alias is required. Without AS, an alias is taken only when a name or "["
			// follows.
			if (la.kind == _as)
				Add(parent, NodeIdent.TableAliasAsToken);
			else if (!(IsName(la.kind) || la.kind == _lbrack))
				return;
			var alias = new Node(NodeIdent.TableAlias);
			alias.AddChild(Ident());
			parent.AddChild(alias);
		}

		/// <summary>
		/// [db.][owner.]name: the prefixes as DataBasePrefix/DbOwnerPrefix nodes, the name itself as
		/// IdentToken directly under TableName (bracketed: [ IdentToken ]).
		/// </summary>
		Node TableName()
		{
			var node = new Node(NodeIdent.TableName);
			var parts = new List<Node>();
			var seps = new List<Node>();
			while (true)
			{
				parts.Add(Ident());
				if (la.kind == _dot)
					seps.Add(Tok(NodeIdent.DotToken));
				else if (la.kind == _ldots)
					seps.Add(Tok(NodeIdent.LDotsToken));
				else
					break;
			}
			for (var i = 0; i < parts.Count - 1; i++)
			{
				// The last prefix before the name is the owner, and earlier ones are databases.
				// "db.dbo.t" gives DataBasePrefix db and DbOwnerPrefix dbo. "db..t" has only two
				// parts, so db becomes a DbOwnerPrefix followed by an LDotsToken.
				var prefix = new Node(i == parts.Count - 2 ? NodeIdent.DbOwnerPrefix : NodeIdent.DataBasePrefix);
				prefix.AddChild(parts[i]);
				node.AddChild(prefix);
				node.AddChild(seps[i]);
			}
			// The name's Ident wrapper is dropped. A bracketed name puts its [, IdentToken and ]
			// directly under TableName.
			foreach (var child in parts[parts.Count - 1].ChildNodes)
			{
				if (child.Ident == NodeIdent.EnclosedIdent)
				{
					foreach (var inner in child.ChildNodes)
						node.AddChild(inner);
				}
				else
					node.AddChild(child);
			}
			return node;
		}

		#endregion

		#region WHERE

		/// <summary>
		/// condition {AND|OR condition}; each condition a WhereExpr1.
		/// </summary>
		Node WhereExpr(NodeIdent ident)
		{
			var node = new Node(ident);
			node.AddChild(WhereExpr1());
			// AND, OR and XOR form a flat list with no precedence. Transformers get conditions and
			// LogicalOps nodes in alternation.
			while (la.kind == _and || la.kind == _or || la.kind == _xor)
			{
				var op = new Node(NodeIdent.LogicalOps);
				Add(op, la.kind == _and ? NodeIdent.AndToken : la.kind == _or ? NodeIdent.OrToken : NodeIdent.XorToken);
				node.AddChild(op);
				node.AddChild(WhereExpr1());
			}
			return node;
		}

		bool ContinuesPredicate()
		{
			// A number with a leading minus continues the expression, because "a -1" can arrive as
			// the name a followed by the number -1.
			return IsCompareOp(la.kind) || IsArithOp(la.kind) || la.kind == _in || la.kind == _like || la.kind == _between ||
				   la.kind == _is || (la.kind == _not && (Peek(1) == _in || Peek(1) == _like || Peek(1) == _between)) ||
				   (la.kind == _number && la.val.StartsWith("-"));
		}

		Node WhereExpr1()
		{
			var node = new Node(NodeIdent.WhereExpr1);
			// Leading NOTs, any number of them, stay as tokens ahead of the condition.
			while (la.kind == _not)
				Add(node, NodeIdent.NotToken);
			if (la.kind == _exists)
			{
				var exists = new Node(NodeIdent.ExistsExpr);
				Add(exists, NodeIdent.ExistsToken);
				Expect(_lpar, exists, NodeIdent.OpeningBracketToken);
				var subSelect = new Node(NodeIdent.SubSelect);
				subSelect.AddChild(SelectStmt());
				exists.AddChild(subSelect);
				Expect(_rpar, exists, NodeIdent.ClosingBracketToken);
				node.AddChild(exists);
				return node;
			}
			// "(a = 1 OR b = 2)" is a bracketed condition, but "(a + 1) = 2" starts with a
			// bracketed operand. The group is tried first and kept only if no operator follows its
			// closing bracket. Otherwise Save rewinds and the bracket is parsed as an operand.
			if (la.kind == _lpar && Peek(1) != _select)
			{
				var group = Save(() =>
				{
					var g = new Node(NodeIdent.WhereExpr2);
					Add(g, NodeIdent.OpeningBracketToken);
					g.AddChild(WhereExpr(NodeIdent.WhereExpr));
					Expect(_rpar, g, NodeIdent.ClosingBracketToken);
					return g;
				}, g => !ContinuesPredicate());
				if (group != null)
				{
					node.AddChild(group);
					return node;
				}
			}
			Predicate(node);
			return node;
		}

		/// <summary>
		/// expr [ compare expr | [NOT] LIKE expr | [NOT] IN (...) | [NOT] BETWEEN a AND b | IS [NOT] NULL ].
		/// </summary>
		void Predicate(Node node)
		{
			node.AddChild(FieldExpr());
			if (IsCompareOp(la.kind))
			{
				var op = new Node(NodeIdent.CompareOps);
				Add(op, CompareIdent(la.kind));
				node.AddChild(op);
				// ALL, ANY and SOME after a comparison take only a subquery.
				if (la.kind == _all || la.kind == _any || la.kind == _some)
				{
					var quantified = new Node(la.kind == _all ? NodeIdent.AllExpr : la.kind == _any ? NodeIdent.AnyExpr : NodeIdent.SomeExpr);
					Add(quantified, la.kind == _all ? NodeIdent.AllToken : la.kind == _any ? NodeIdent.AnyToken : NodeIdent.SomeToken);
					Expect(_lpar, quantified, NodeIdent.OpeningBracketToken);
					var subSelect = new Node(NodeIdent.SubSelect);
					subSelect.AddChild(SelectStmt());
					quantified.AddChild(subSelect);
					Expect(_rpar, quantified, NodeIdent.ClosingBracketToken);
					node.AddChild(quantified);
				}
				else
					node.AddChild(FieldExpr());
				return;
			}
			// NOT is consumed here only before IN, LIKE or BETWEEN. If none of the cases below
			// follows, the predicate is the operand alone.
			if (la.kind == _not && (Peek(1) == _in || Peek(1) == _like || Peek(1) == _between))
				Add(node, NodeIdent.NotToken);
			switch (la.kind)
			{
				case _like:
				{
					var like = new Node(NodeIdent.LikeExpr);
					Add(like, NodeIdent.LikeToken);
					like.AddChild(FieldExpr());
					// ESCAPE has no token kind of its own. It is recognised by its text in any
					// case, trimmed because token texts carry their trailing spaces.
					if (la.kind == _ident && la.val.Trim().Equals("escape", StringComparison.OrdinalIgnoreCase))
					{
						Add(like, NodeIdent.IdentToken);
						like.AddChild(FieldExpr());
					}
					node.AddChild(like);
					break;
				}
				case _in:
				{
					var inExpr = new Node(NodeIdent.InExpr);
					Add(inExpr, NodeIdent.InToken);
					Expect(_lpar, inExpr, NodeIdent.OpeningBracketToken);
					if (la.kind == _select)
					{
						var subSelect = new Node(NodeIdent.SubSelect);
						subSelect.AddChild(SelectStmt());
						inExpr.AddChild(subSelect);
					}
					else
					{
						var values = new Node(NodeIdent.ValueList);
						values.AddChild(FieldExpr());
						while (la.kind == _comma)
						{
							Add(values, NodeIdent.CommaToken);
							values.AddChild(FieldExpr());
						}
						inExpr.AddChild(values);
					}
					Expect(_rpar, inExpr, NodeIdent.ClosingBracketToken);
					node.AddChild(inExpr);
					break;
				}
				case _between:
				{
					var between = new Node(NodeIdent.BetweenExpr);
					Add(between, NodeIdent.BetweenToken);
					between.AddChild(FieldExpr());
					Expect(_and, between, NodeIdent.AndToken);
					between.AddChild(FieldExpr());
					node.AddChild(between);
					break;
				}
				case _is:
					Add(node, NodeIdent.IsToken);
					if (la.kind == _not)
						Add(node, NodeIdent.NotToken);
					Expect(_null, node, NodeIdent.NullToken);
					break;
			}
		}

		#endregion

		#region expressions

		Node FieldExpr()
		{
			return FieldExpr(false);
		}

		/// <summary>
		/// A value expression: one operand, or MathExpr (operand op operand ...) for several;
		/// with aliases (select list) followed by [AS] ColumnAlias.
		/// </summary>
		Node FieldExpr(bool aliases)
		{
			var first = Operand();
			Node node;
			// Operators and operands form a flat MathExpr with no precedence. A negative number
			// literal joins without an ArithOps node, so "a -1" gives MathExpr [a, -1].
			if (IsArithOp(la.kind) || (la.kind == _number && la.val.StartsWith("-")))
			{
				node = new Node(NodeIdent.FieldExpr);
				var math = new Node(NodeIdent.MathExpr);
				math.AddChild(first);
				while (IsArithOp(la.kind) || (la.kind == _number && la.val.StartsWith("-")))
				{
					if (la.kind != _number)
					{
						var op = new Node(NodeIdent.ArithOps);
						Add(op, ArithIdent(la.kind));
						math.AddChild(op);
					}
					math.AddChild(Operand());
				}
				node.AddChild(math);
			}
			else
				node = first;
			if (la.kind == _collate)
			{
				var collate = new Node(NodeIdent.CollateStmt);
				Add(collate, NodeIdent.CollateToken);
				var name = new Node(NodeIdent.CollationName);
				if (!IsWord(la.kind))
					SynErr(_ident);
				Add(name, NodeIdent.IdentToken);
				collate.AddChild(name);
				node.AddChild(collate);
			}
			if (aliases)
			{
				if (la.kind == _as)
				{
					Add(node, NodeIdent.AsToken);
					if (!(IsWord(la.kind) || la.kind == _lbrack || la.kind == _quotedString))
						SynErr(357);
				}
				// A quoted string counts as an alias only directly after AS; in "SELECT a 'x'" it
				// is not taken.
				if (IsName(la.kind) || la.kind == _lbrack || (la.kind == _quotedString && t.kind == _as))
				{
					var alias = new Node(NodeIdent.ColumnAlias);
					if (la.kind == _quotedString)
						Add(alias, NodeIdent.QuotedStringToken);
					else
						alias.AddChild(Ident(true));
					node.AddChild(alias);
				}
			}
			return node;
		}

		/// <summary>
		/// One operand as a FieldExpr node.
		/// </summary>
		Node Operand()
		{
			var node = new Node(NodeIdent.FieldExpr);
			switch (la.kind)
			{
				case _lpar:
					Add(node, NodeIdent.OpeningBracketToken);
					if (la.kind == _select)
					{
						var subSelect = new Node(NodeIdent.SubSelect);
						subSelect.AddChild(SelectStmt());
						node.AddChild(subSelect);
					}
					else
						node.AddChild(FieldExpr());
					Expect(_rpar, node, NodeIdent.ClosingBracketToken);
					return node;
				case _lhsqlDelim:
					node.AddChild(LHSQLExpr());
					return node;
				case _number: case _quotedString: case _null: case _at: case _questionMark:
					node.AddChild(Value());
					return node;
				// N is the unicode prefix only directly before a quoted string. Otherwise it falls
				// through and is read as a name.
				case _n:
					if (Peek(1) == _quotedString)
					{
						node.AddChild(Value());
						return node;
					}
					break;
				case _minus: case _plus:
				{
					var op = new Node(NodeIdent.ArithOps);
					Add(op, ArithIdent(la.kind));
					node.AddChild(op);
					// Unary signs nest, so "- -a" gives two ArithOps levels.
					node.AddChild(Operand());
					return node;
				}
				case _star:
				{
					var column = new Node(NodeIdent.ColumnName);
					Add(column, NodeIdent.StarToken);
					node.AddChild(column);
					return node;
				}
				case _case:
					node.AddChild(CaseFunction());
					return node;
				// CAST, CONVERT, the ranking keywords and the date keywords fall through to the
				// name path below when no "(" follows, so they can still be column names.
				case _cast:
					if (Peek(1) == _lpar)
					{
						node.AddChild(CastFunction());
						return node;
					}
					break;
				case _convert:
					if (Peek(1) == _lpar)
					{
						node.AddChild(ConvertStmt());
						return node;
					}
					break;
				case _row_number: case _dense_rank:
					if (Peek(1) == _lpar)
					{
						node.AddChild(RankingExpr());
						return node;
					}
					break;
				case _dateadd: case _datediff: case _datepart: case _datename:
					if (Peek(1) == _lpar)
					{
						var columnFunction = new Node(NodeIdent.ColumnFunctionExpr);
						var dateFunctions = new Node(NodeIdent.DateFunctions);
						dateFunctions.AddChild(DatePartFunction());
						columnFunction.AddChild(dateFunctions);
						node.AddChild(columnFunction);
						return node;
					}
					break;
				case _current_timestamp:
					Add(node, NodeIdent.CurrentTimeStampToken);
					return node;
				// USER alone is the USER token. USER(...) goes to the user function path below.
				case _user:
					if (Peek(1) != _lpar)
					{
						Add(node, NodeIdent.UserToken);
						return node;
					}
					break;
				case _datefirst:
					Add(node, NodeIdent.DatefirstToken);
					return node;
			}
			NodeIdent[] function;
			if (Peek(1) == _lpar && Functions.TryGetValue(la.kind, out function))
			{
				var call = Function(function[0], function[1]);
				// The third entry in Functions decides the wrapping. Node adds the call as it is.
				// ColumnFunctionExpr wraps it once. Any other value wraps it in that group node
				// and then in ColumnFunctionExpr.
				if (function[2] == NodeIdent.Node)
					node.AddChild(call);
				else
				{
					var columnFunction = new Node(NodeIdent.ColumnFunctionExpr);
					if (function[2] == NodeIdent.ColumnFunctionExpr)
						columnFunction.AddChild(call);
					else
					{
						var group = new Node(function[2]);
						group.AddChild(call);
						columnFunction.AddChild(group);
					}
					node.AddChild(columnFunction);
				}
				return node;
			}
			if (IsName(la.kind) || la.kind == _lbrack || la.kind == _n)
			{
				if (IsUserFunction())
				{
					var columnFunction = new Node(NodeIdent.ColumnFunctionExpr);
					columnFunction.AddChild(UserFunction());
					node.AddChild(columnFunction);
				}
				else
					node.AddChild(ColumnName());
				return node;
			}
			SynErr(352);
			return node;
		}

		/// <summary>
		/// name[.name...] directly followed by "(" (not an xml method column.query(...) etc.).
		/// </summary>
		bool IsUserFunction()
		{
			// Walks the dotted name, skipping a bracketed part up to its "]". "dbo.fn(x)" gives
			// true and "t.col" gives false. "col.value('...', 'int')" also gives false, because
			// query, value, exist and modify before "(" are xml methods.
			var i = 0;
			while (true)
			{
				if (Peek(i) == _lbrack)
				{
					while (Peek(i) != _rbrack && Peek(i) != _EOF)
						i++;
				}
				i++;
				if (Peek(i) == _dot)
				{
					i++;
					var method = Peek(i);
					if ((method == _query || method == _value || method == _exist || method == _modify) && Peek(i + 1) == _lpar)
						return false;
					continue;
				}
				return Peek(i) == _lpar;
			}
		}

		Node Value()
		{
			var node = new Node(NodeIdent.Value);
			switch (la.kind)
			{
				case _n:
					Add(node, NodeIdent.UniCodePrefixToken);
					Add(node, NodeIdent.QuotedStringToken);
					break;
				case _quotedString:
					Add(node, NodeIdent.QuotedStringToken);
					break;
				case _number:
					Add(node, NodeIdent.NumberToken);
					break;
				case _null:
					Add(node, NodeIdent.NullToken);
					break;
				case _at: case _questionMark:
					node.AddChild(PreparedVariable());
					break;
				default:
					SynErr(327);
					break;
			}
			return node;
		}

		/// <summary>
		/// @name (or @@name) and the OLE placeholder ?.
		/// </summary>
		Node PreparedVariable()
		{
			if (la.kind == _questionMark)
			{
				var ole = new Node(NodeIdent.PreparedVariableOle);
				Add(ole, NodeIdent.QuestionMarkToken);
				return ole;
			}
			var node = new Node(NodeIdent.PreparedVariable);
			Expect(_at, node, NodeIdent.AtToken);
			if (!IsWord(la.kind))
				SynErr(390);
			Add(node, NodeIdent.IdentToken);
			return node;
		}

		/// <summary>
		/// [prefix.]...column | [prefix.]* | column.query|value|exist|modify(...).
		/// </summary>
		Node ColumnName()
		{
			var node = new Node(NodeIdent.ColumnName);
			var parts = new List<Node>();
			var seps = new List<Node>();
			Node tail = null;
			while (true)
			{
				parts.Add(Ident());
				if (la.kind != _dot && la.kind != _ldots)
					break;
				seps.Add(Tok(la.kind == _dot ? NodeIdent.DotToken : NodeIdent.LDotsToken));
				if (la.kind == _star)
				{
					tail = Tok(NodeIdent.StarToken);
					break;
				}
				if ((la.kind == _query || la.kind == _value || la.kind == _exist || la.kind == _modify) && Peek(1) == _lpar)
				{
					tail = XPathFunction();
					break;
				}
			}
			// Without a tail, the last part is the column. With "*" or an xml method as tail,
			// every part is a prefix. Roles count back from the end: "db.dbo.t.c" gives
			// DataBasePrefix db, DbOwnerPrefix dbo, TableNamePrefix t, then c.
			var names = tail == null ? parts.Count - 1 : parts.Count;
			for (var i = 0; i < names; i++)
			{
				var ident = i == names - 1 ? NodeIdent.TableNamePrefix : i == names - 2 ? NodeIdent.DbOwnerPrefix : NodeIdent.DataBasePrefix;
				// Before an xml method the column part stays bare instead of becoming a
				// TableNamePrefix. "col.value(...)" gives Ident, DotToken, XPathValueFunction.
				if (tail != null && tail.Ident != NodeIdent.StarToken && i == names - 1)
				{
					node.AddChild(parts[i]);
					node.AddChild(seps[i]);
					continue;
				}
				var prefix = new Node(ident);
				prefix.AddChild(parts[i]);
				node.AddChild(prefix);
				node.AddChild(seps[i]);
			}
			node.AddChild(tail ?? parts[parts.Count - 1]);
			return node;
		}

		Node XPathFunction()
		{
			NodeIdent function, token;
			switch (la.kind)
			{
				case _query: function = NodeIdent.XPathQueryFunction; token = NodeIdent.XPathQueryToken; break;
				case _value: function = NodeIdent.XPathValueFunction; token = NodeIdent.XPathValueToken; break;
				case _exist: function = NodeIdent.XPathExistFunction; token = NodeIdent.XPathExistToken; break;
				default: function = NodeIdent.XPathModifyFunction; token = NodeIdent.XPathModifyToken; break;
			}
			var node = new Node(function);
			Add(node, token);
			Add(node, NodeIdent.OpeningBracketToken);
			while (true)
			{
				var stmt = new Node(NodeIdent.XPathStmt);
				Expect(_quotedString, stmt, NodeIdent.QuotedStringToken);
				node.AddChild(stmt);
				if (la.kind != _comma)
					break;
				Add(node, NodeIdent.CommaToken);
			}
			Expect(_rpar, node, NodeIdent.ClosingBracketToken);
			return node;
		}

		/// <summary>
		/// Ident &gt; IdentToken, or Ident &gt; EnclosedIdent &gt; [ IdentToken ] for bracketed names.
		/// </summary>
		Node Ident(bool anyWord = false)
		{
			var node = new Node(NodeIdent.Ident);
			if (la.kind == _lbrack)
			{
				var enclosed = new Node(NodeIdent.EnclosedIdent);
				Add(enclosed, NodeIdent.OpeningBracketToken);
				var sb = new StringBuilder();
				while (la.kind != _rbrack)
				{
					if (la.kind == _EOF)
						SynErr(_rbrack);
					sb.Append(LaText());
					Get();
				}
				// The text between the brackets becomes one IdentToken with its inner spacing, so
				// "[Order Date]" gives "Order Date". "[]" adds no IdentToken.
				if (sb.Length > 0)
					enclosed.AddChild(NodeIdent.IdentToken, sb.ToString());
				Add(enclosed, NodeIdent.ClosingBracketToken);
				node.AddChild(enclosed);
			}
			else if (IsName(la.kind) || (anyWord && IsWord(la.kind)))
				Add(node, NodeIdent.IdentToken);
			else
				SynErr(329);
			return node;
		}

		/// <summary>
		/// Generic call: function &gt; name ( [DISTINCT|ALL] arg {, arg} | * ) with each argument a
		/// FieldExpr, so [2] is the first argument.
		/// </summary>
		Node Function(NodeIdent function, NodeIdent token)
		{
			var node = new Node(function);
			Add(node, token);
			Expect(_lpar, node, NodeIdent.OpeningBracketToken);
			// DISTINCT or ALL allows a single argument, held in a FieldExpr beside the keyword, as
			// in COUNT(DISTINCT a). A comma after that argument then fails at the closing bracket.
			if (la.kind == _distinct || la.kind == _all)
			{
				var argument = new Node(NodeIdent.FieldExpr);
				Add(argument, la.kind == _distinct ? NodeIdent.DistinctToken : NodeIdent.AllToken);
				argument.AddChild(FieldExpr());
				node.AddChild(argument);
			}
			else if (la.kind != _rpar)
			{
				node.AddChild(FieldExpr());
				while (la.kind == _comma)
				{
					Add(node, NodeIdent.CommaToken);
					node.AddChild(FieldExpr());
				}
			}
			Expect(_rpar, node, NodeIdent.ClosingBracketToken);
			// && binds tighter than ||, so this reads: OVER follows, and the call is an aggregate,
			// SUM or AVG. An OVER after any other function is not consumed here.
			if (la.kind == _over && function == NodeIdent.AggregateFunctions || la.kind == _over && (function == NodeIdent.SumFunction || function == NodeIdent.AvgFunction))
				OverClause(node);
			return node;
		}

		Node UserFunction()
		{
			var node = new Node(NodeIdent.UserFunction);
			var name = new Node(NodeIdent.Name);
			// Ident(true) lets keyword-named parts through.
			name.AddChild(Ident(true));
			while (la.kind == _dot)
			{
				Add(name, NodeIdent.DotToken);
				name.AddChild(Ident(true));
			}
			node.AddChild(name);
			Expect(_lpar, node, NodeIdent.OpeningBracketToken);
			if (la.kind != _rpar)
			{
				node.AddChild(FieldExpr());
				while (la.kind == _comma)
				{
					Add(node, NodeIdent.CommaToken);
					node.AddChild(FieldExpr());
				}
			}
			Expect(_rpar, node, NodeIdent.ClosingBracketToken);
			return node;
		}

		/// <summary>
		/// DATEADD(part, n, date), DATEDIFF(part, date, date), DATEPART(part, date), DATENAME(part,
		/// date): [2] DatePart, the dates as Date nodes.
		/// </summary>
		Node DatePartFunction()
		{
			NodeIdent function, token;
			switch (la.kind)
			{
				case _dateadd: function = NodeIdent.DateAddFunction; token = NodeIdent.DateaddToken; break;
				case _datediff: function = NodeIdent.DateDiffFunction; token = NodeIdent.DateDiffToken; break;
				case _datename: function = NodeIdent.DateNameFunction; token = NodeIdent.DateNameToken; break;
				default: function = NodeIdent.DatePartFunction; token = NodeIdent.DatePartToken; break;
			}
			var node = new Node(function);
			Add(node, token);
			Expect(_lpar, node, NodeIdent.OpeningBracketToken);
			var part = new Node(NodeIdent.DatePart);
			if (!IsWord(la.kind))
				SynErr(418);
			Add(part, DatePartIdent(la.kind));
			node.AddChild(part);
			Expect(_comma, node, NodeIdent.CommaToken);
			// DATEADD takes the number before the date, and DATEDIFF takes a second date after it.
			// DATEPART and DATENAME take one date.
			if (function == NodeIdent.DateAddFunction)
			{
				node.AddChild(FieldExpr());
				Expect(_comma, node, NodeIdent.CommaToken);
			}
			node.AddChild(Date());
			if (function == NodeIdent.DateDiffFunction)
			{
				Expect(_comma, node, NodeIdent.CommaToken);
				node.AddChild(Date());
			}
			else if (function == NodeIdent.DateAddFunction && la.kind == _comma)
			{
				// project extension: DATEADD(part, n, date, style) for the NVARCHAR conversion
				Add(node, NodeIdent.CommaToken);
				Expect(_number, node, NodeIdent.NumberToken);
			}
			Expect(_rpar, node, NodeIdent.ClosingBracketToken);
			return node;
		}

		/// <summary>
		/// Date &gt; QuotedStringToken | DateColumn &gt; ColumnName | FieldExpr.
		/// </summary>
		Node Date()
		{
			var node = new Node(NodeIdent.Date);
			// A string literal that stands alone as the argument stays a QuotedStringToken. One
			// followed by anything else, as in "'x' + y", is read as a FieldExpr.
			if (la.kind == _quotedString && (Peek(1) == _comma || Peek(1) == _rpar))
				Add(node, NodeIdent.QuotedStringToken);
			else
			{
				var expr = FieldExpr();
				// A bare column is wrapped as DateColumn > ColumnName, and its FieldExpr is
				// dropped.
				if (expr.ChildsCount == 1 && expr[0].Ident == NodeIdent.ColumnName)
				{
					var column = new Node(NodeIdent.DateColumn);
					column.AddChild(expr[0]);
					node.AddChild(column);
				}
				else
					node.AddChild(expr);
			}
			return node;
		}

		/// <summary>
		/// CAST ( CastArgument AS CastTarget &gt; DataType ).
		/// </summary>
		Node CastFunction()
		{
			var node = new Node(NodeIdent.CastFunction);
			Add(node, NodeIdent.CastToken);
			Expect(_lpar, node, NodeIdent.OpeningBracketToken);
			var argument = new Node(NodeIdent.CastArgument);
			argument.AddChild(FieldExpr());
			node.AddChild(argument);
			Expect(_as, node, NodeIdent.AsToken);
			var target = new Node(NodeIdent.CastTarget);
			target.AddChild(DataType());
			node.AddChild(target);
			Expect(_rpar, node, NodeIdent.ClosingBracketToken);
			return node;
		}

		/// <summary>
		/// CONVERT ( Convert*Stmt ) where Convert*Stmt is type [(len)] , value [, style].
		/// </summary>
		Node ConvertStmt()
		{
			var node = new Node(NodeIdent.ConvertStmt);
			Add(node, NodeIdent.ConvertToken);
			Expect(_lpar, node, NodeIdent.OpeningBracketToken);
			if (!IsWord(la.kind))
				SynErr(394);
			// The node type is chosen from the type keyword before DataType consumes it.
			// DataType's children are then moved here, so CONVERT(NVARCHAR(50), x) gives
			// ConvertNVarCharStmt [NVarCharToken, EnclosedDataType, CommaToken, FieldExpr] with no
			// DataType node.
			var arguments = new Node(ConvertIdent(la.kind));
			var dataType = DataType();
			foreach (var child in dataType.ChildNodes)
				arguments.AddChild(child);
			Expect(_comma, arguments, NodeIdent.CommaToken);
			arguments.AddChild(FieldExpr());
			if (la.kind == _comma)
			{
				Add(arguments, NodeIdent.CommaToken);
				Expect(_number, arguments, NodeIdent.NumberToken);
			}
			node.AddChild(arguments);
			Expect(_rpar, node, NodeIdent.ClosingBracketToken);
			return node;
		}

		/// <summary>
		/// CASE [operand] WHEN ... THEN ... {WHEN ...} [ELSE ...] END.
		/// </summary>
		Node CaseFunction()
		{
			var node = new Node(NodeIdent.CaseFunction);
			Add(node, NodeIdent.CaseToken);
			// Anything other than WHEN after CASE makes this a simple CASE with an operand. Its
			// WHEN values are expressions, while a searched CASE's WHEN holds conditions.
			var simple = la.kind != _when;
			if (simple)
			{
				var operand = new Node(NodeIdent.CaseOperand);
				operand.AddChild(FieldExpr());
				node.AddChild(operand);
			}
			if (la.kind != _when)
				SynErr(_when);
			while (la.kind == _when)
			{
				var when = new Node(NodeIdent.WhenClause);
				Add(when, NodeIdent.WhenToken);
				var whenOperand = new Node(NodeIdent.WhenOperand);
				whenOperand.AddChild(simple ? FieldExpr() : WhereExpr(NodeIdent.WhereExpr));
				when.AddChild(whenOperand);
				Expect(_then, when, NodeIdent.ThenToken);
				var result = new Node(NodeIdent.Result);
				result.AddChild(FieldExpr());
				when.AddChild(result);
				node.AddChild(when);
			}
			if (la.kind == _else)
			{
				var elseClause = new Node(NodeIdent.ElseClause);
				Add(elseClause, NodeIdent.ElseToken);
				elseClause.AddChild(FieldExpr());
				node.AddChild(elseClause);
			}
			Expect(_end, node, NodeIdent.EndToken);
			return node;
		}

		/// <summary>
		/// ROW_NUMBER() OVER (...) / DENSE_RANK() OVER (...), shaped as Structure.CreateRowNumberExpr.
		/// </summary>
		Node RankingExpr()
		{
			var rowNumber = la.kind == _row_number;
			var node = new Node(rowNumber ? NodeIdent.RowNumberExpr : NodeIdent.DenseRankExpr);
			Add(node, rowNumber ? NodeIdent.RowNumberToken : NodeIdent.DenseRankToken);
			Expect(_lpar, node, NodeIdent.OpeningBracketToken);
			Expect(_rpar, node, NodeIdent.ClosingBracketToken);
			OverClause(node);
			return node;
		}

		void OverClause(Node node)
		{
			Expect(_over, node, NodeIdent.OverToken);
			Expect(_lpar, node, NodeIdent.OpeningBracketToken);
			if (la.kind == _partition)
			{
				var partition = new Node(NodeIdent.PartitionByExpr);
				Add(partition, NodeIdent.PartitionToken);
				Expect(_by, partition, NodeIdent.ByToken);
				partition.AddChild(FieldExpr());
				while (la.kind == _comma)
				{
					Add(partition, NodeIdent.CommaToken);
					partition.AddChild(FieldExpr());
				}
				node.AddChild(partition);
			}
			if (la.kind == _order)
				node.AddChild(OrderByExpr());
			Expect(_rpar, node, NodeIdent.ClosingBracketToken);
		}

		/// <summary>
		/// #Name(arg, ...)#: LHSQLExpr &gt; # LHSQLFunctionIdent ( LHSQLFunctionArgs ) #, the args
		/// FieldExprs separated by CommaTokens.
		/// </summary>
		Node LHSQLExpr()
		{
			var node = new Node(NodeIdent.LHSQLExpr);
			Expect(_lhsqlDelim, node, NodeIdent.LHSQLBeginDelim);
			var ident = new Node(NodeIdent.LHSQLFunctionIdent);
			if (!IsWord(la.kind))
				SynErr(420);
			NodeIdent token;
			// Meta function names match by trimmed text, in any case. An unknown name still
			// parses, as IdentToken.
			if (!MetaFunctions.TryGetValue(la.val.Trim(), out token))
				token = NodeIdent.IdentToken;
			Add(ident, token);
			node.AddChild(ident);
			Expect(_lpar, node, NodeIdent.OpeningBracketToken);
			var args = new Node(NodeIdent.LHSQLFunctionArgs);
			if (la.kind != _rpar)
			{
				args.AddChild(FieldExpr());
				while (la.kind == _comma)
				{
					Add(args, NodeIdent.CommaToken);
					// An empty argument, as in "#f(a,,b)#" or "#f(a,)#", is rejected.
					if (la.kind == _comma || la.kind == _rpar)
						SynErr(421);
					args.AddChild(FieldExpr());
				}
			}
			node.AddChild(args);
			Expect(_rpar, node, NodeIdent.ClosingBracketToken);
			Expect(_lhsqlDelim, node, NodeIdent.LHSQLEndDelim);
			return node;
		}

		#endregion
	}
}
