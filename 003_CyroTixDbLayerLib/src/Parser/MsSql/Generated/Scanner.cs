/*
 * Splits SQL text into Token objects. It reads characters one at a time from a Buffer and
 * lowercases them for matching, while keeping their original case for each token's text. It then
 * runs a character-driven state machine whose first state comes from the start table. Identifier
 * tokens are then matched against keywords. Scan consumes tokens and Peek looks ahead through a
 * linked list that begins at a dummy token, so the parser can look forward and rewind with
 * ResetPeek. The whole input is also decoded once as UTF-8 and exposed through SQLStatement.
 */
namespace CyroTix.DbLayer.Lib.Parser.MsSql.Generated {
using System;
using System.IO;

public class Scanner {
	const char EOL = '\n';
	/// <summary>
	/// Token kind returned when the state for the current character is -1, which the start table
	/// assigns to Buffer.EOF.
	/// </summary>
	const int eofSym = 0; /* pdt */
	/// <summary>
	/// Highest regular token kind; Peek skips any token whose kind is above this, which here means
	/// line comments (309) and kind 310.
	/// </summary>
	const int maxT = 308;
	/// <summary>
	/// Kind given to input that matches no token, including partial matches that fall back to case
	/// 0, such as "12." or a lone "!".
	/// </summary>
	const int noSym = 308;


	public Buffer buffer; // scanner buffer
	
	Token t;          // current token
	int ch;           // current input character
	int pos;          // byte position of current character
	int col;          // column number of current character
	int line;         // line number of current character
	/// <summary>
	/// NextCh returns EOL for each count still held here before it reads from the buffer again.
	/// </summary>
	int oldEols;      // EOLs that appeared in a comment;
	/// <summary>
	/// Keyed by the lowercased first character of a token; a character with no entry gets state 0
	/// in NextToken and becomes a noSym token.
	/// </summary>
	System.Collections.Generic.Dictionary<int,int> start; // maps first token character to start state
	/// <summary>
	/// Same character as ch but not lowercased, so token text keeps the case it had in the input.
	/// </summary>
	char valCh;       // current input character (for token.val)

	/// <summary>
	/// Head of the look-ahead list: Scan advances it as tokens are consumed, and Peek appends to
	/// the list behind it.
	/// </summary>
	private Token tokens;     // list of tokens already peeked (first token is a dummy)
	private Token pt;         // current peek token
	private int tlen;       // length of current token
	/// <summary>
	/// Grown by AddCh when full, so a token may be longer than the starting 128 characters.
	/// </summary>
	private char[] tval = new char[128]; // text of current token


	/// <summary>
	/// Whole buffer contents decoded as UTF-8 at construction, before any token is read.
	/// </summary>
	string sSQL;

	public string SQLStatement {
        get {
            return this.sSQL;
        }
	}
		
	public Scanner (string fileName) {
		try {
            // FileShare.Read lets other readers keep the file open while it is scanned.
            var stream = new System.IO.FileStream(fileName, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read);
            buffer = new Buffer(stream, false);
            // Decodes every byte of buffer.buf, so the text is available from the start regardless
            // of how far scanning has gone.
            this.sSQL = System.Text.Encoding.UTF8.GetString(buffer.buf);
			Init();
		} catch (IOException) {
			// Only IOException is turned into FatalError; any other exception from opening the
			// file passes out unchanged.
			throw new FatalError("Cannot open file " + fileName);
		}
	}
	
	public Scanner (Stream s) {
		// Stream input is always read through UTF8Buffer, whereas the file constructor switches to
		// UTF8Buffer only when Init finds a byte order mark.
		buffer = new UTF8Buffer(new Buffer(s, true));
        this.sSQL = System.Text.Encoding.UTF8.GetString(buffer.buf, 0, buffer.buf.Length);
        Init();
	}

	/// <summary>
	/// Must run after buffer is set: it reads the first character, so ch already holds the first
	/// input character when NextToken is first called.
	/// </summary>
	void Init () {
		pos = -1; line = 1; col = 0; oldEols = 0;
		NextCh();
		// A leading 0xEF must be followed by 0xBB and 0xBF or scanning stops with FatalError; once
		// the mark is accepted the buffer is wrapped in UTF8Buffer and the column is reset so the
		// mark does not count.
		if (ch == 0xEF) { // check optional byte order mark for UTF-8
			NextCh(); int ch1 = ch;
			NextCh(); int ch2 = ch;
			if (ch1 != 0xBB || ch2 != 0xBF) {
				throw new FatalError(String.Format("illegal byte order mark: EF {0,2:X} {1,2:X}", ch1, ch2));
			}
			buffer = new UTF8Buffer(buffer); col = 0;
			NextCh();
		}
		start = new System.Collections.Generic.Dictionary<int, int> (128);
		// Lowercase letters, digits-free identifier starters ':', '\\', '_' and the four codes
		// above 127 also accepted in state 1 all open an identifier; uppercase needs no entry
		// because NextCh lowercases ch.
		for (int i = 58; i <= 58; ++i) start[i] = 1;
		for (int i = 92; i <= 92; ++i) start[i] = 1;
		for (int i = 95; i <= 95; ++i) start[i] = 1;
		for (int i = 97; i <= 122; ++i) start[i] = 1;
		for (int i = 223; i <= 223; ++i) start[i] = 1;
		for (int i = 228; i <= 228; ++i) start[i] = 1;
		for (int i = 246; i <= 246; ++i) start[i] = 1;
		for (int i = 252; i <= 252; ++i) start[i] = 1;
		// Digits start a number in state 2.
		for (int i = 48; i <= 57; ++i) start[i] = 2;
		for (int i = 10; i <= 10; ++i) start[i] = 8;
		for (int i = 13; i <= 13; ++i) start[i] = 8;
		// '-' can become a minus sign (111), a negative number when a digit follows, or a "--"
		// line comment.
		start[45] = 42; 
		// A single quote opens a string literal handled by states 5 and 10.
		start[39] = 5; 
		start[59] = 11; 
		start[40] = 12; 
		start[44] = 13; 
		start[41] = 14; 
		start[91] = 15; 
		start[93] = 16; 
		start[61] = 17; 
		// '.' gives kind 82, or 129 for "..".
		start[46] = 43; 
		start[38] = 44; 
		start[124] = 45; 
		start[43] = 46; 
		start[47] = 20; 
		start[42] = 21; 
		start[37] = 22; 
		start[62] = 47; 
		start[60] = 48; 
		start[33] = 25; 
		// '@' gives kind 134 alone; "@@" must be followed by "datefirst" to give kind 137.
		start[64] = 49; 
		start[63] = 29; 
		start[35] = 40; 
		// Maps end of input to state -1 so NextToken reports eofSym.
		start[Buffer.EOF] = -1;
		// The dummy head lets Scan and Peek treat the first real token like any later one, reached
		// through next.
		pt = tokens = new Token();  // first token is a dummy
	}
	
	void NextCh() {
		// Pending line ends are replayed as EOL without reading or advancing pos.
		if (oldEols > 0) { ch = EOL; oldEols--; } 
		else {
			// Position is taken before Read, so pos marks where the current character starts.
			pos = buffer.Pos;
		// buffer reads unicode chars, if UTF8 has been detected
			ch = buffer.Read(); col++;
		// replace isolated '\r' by '\n' in order to make
		// eol handling uniform across Windows, Unix and Mac
			if (ch == '\r' && buffer.Peek() != '\n') ch = EOL;
			// A "\r\n" pair counts one line: '\r' is left as is when followed by '\n', and only
			// the '\n' increments line.
			if (ch == EOL) { line++; col = 0; }
		}
		valCh = (char)ch;
		// Lowercasing after valCh is saved means states compare against lowercase letters while
		// the token text keeps its case.
		if (ch != Buffer.EOF) { ch = Char.ToLowerInvariant((char) ch); }
	}
	
	/// <summary>
	/// Appends the current original-case character to tval and then advances to the next character;
	/// for example the 129th character doubles the array from 128 to 256.
	/// </summary>
	void AddCh() {
		if (tlen >= tval.Length) {
			var newBuf = new char[2 * tval.Length];
			Array.Copy(tval, 0, newBuf, 0, tval.Length);
			tval = newBuf;
		}
		tval[tlen++] = valCh;
		NextCh();
	}

/// <summary>
/// Reassigns t.kind only when the whole token text equals one of the listed words; any other text
/// keeps the kind set by NextToken.
/// </summary>
void CheckLiteral() {
  // sql is case insesitive - convert t.val to lowercase for comparison
	var vall = t.val.ToLowerInvariant();
	// Matching is exact on the full lowercased text, so a keyword that is only a prefix of a
	// longer identifier does not match.
	switch (vall) { 
	case "if": t.kind = 5; break;
	case "else": t.kind = 6; break;
	case "begin": t.kind = 7; break;
	case "end": t.kind = 8; break;
	case "limit": t.kind = 9; break;
	case "for": t.kind = 13; break;
	case "xml": t.kind = 14; break;
	case "path": t.kind = 15; break;
	case "set": t.kind = 16; break;
	case "identity_insert": t.kind = 17; break;
	case "on": t.kind = 18; break;
	case "off": t.kind = 19; break;
	case "alter": t.kind = 22; break;
	case "table": t.kind = 23; break;
	case "column": t.kind = 24; break;
	case "null": t.kind = 25; break;
	case "not": t.kind = 26; break;
	case "with": t.kind = 27; break;
	case "check": t.kind = 28; break;
	case "nocheck": t.kind = 29; break;
	case "add": t.kind = 30; break;
	case "drop": t.kind = 31; break;
	case "constraint": t.kind = 32; break;
	case "all": t.kind = 33; break;
	case "enable": t.kind = 34; break;
	case "disable": t.kind = 35; break;
	case "trigger": t.kind = 36; break;
	case "select": t.kind = 37; break;
	case "distinct": t.kind = 38; break;
	case "from": t.kind = 39; break;
	case "where": t.kind = 40; break;
	case "having": t.kind = 41; break;
	case "outer": t.kind = 42; break;
	case "cross": t.kind = 43; break;
	case "apply": t.kind = 44; break;
	case "row_number": t.kind = 45; break;
	case "over": t.kind = 46; break;
	case "dense_rank": t.kind = 47; break;
	case "partition": t.kind = 48; break;
	case "by": t.kind = 49; break;
	case "into": t.kind = 50; break;
	case "union": t.kind = 51; break;
	case "as": t.kind = 53; break;
	case "update": t.kind = 54; break;
	case "delete": t.kind = 55; break;
	case "top": t.kind = 56; break;
	case "percent": t.kind = 57; break;
	case "insert": t.kind = 58; break;
	case "values": t.kind = 59; break;
	case "create": t.kind = 60; break;
	case "unique": t.kind = 61; break;
	case "clustered": t.kind = 62; break;
	case "nonclustered": t.kind = 63; break;
	case "index": t.kind = 64; break;
	case "asc": t.kind = 65; break;
	case "desc": t.kind = 66; break;
	case "include": t.kind = 67; break;
	case "primary": t.kind = 68; break;
	case "using": t.kind = 69; break;
	case "value": t.kind = 70; break;
	case "property": t.kind = 71; break;
	case "identity": t.kind = 72; break;
	case "references": t.kind = 73; break;
	case "default": t.kind = 74; break;
	case "key": t.kind = 75; break;
	case "foreign": t.kind = 76; break;
	case "no": t.kind = 77; break;
	case "action": t.kind = 78; break;
	case "cascade": t.kind = 79; break;
	case "view": t.kind = 80; break;
	case "option": t.kind = 81; break;
	case "encryption": t.kind = 83; break;
	case "schemabinding": t.kind = 84; break;
	case "view_metadata": t.kind = 85; break;
	case "some": t.kind = 86; break;
	case "any": t.kind = 87; break;
	case "exists": t.kind = 88; break;
	case "in": t.kind = 89; break;
	case "between": t.kind = 90; break;
	case "and": t.kind = 91; break;
	case "order": t.kind = 92; break;
	case "offset": t.kind = 93; break;
	case "row": t.kind = 94; break;
	case "rows": t.kind = 95; break;
	case "fetch": t.kind = 96; break;
	case "first": t.kind = 97; break;
	case "next": t.kind = 98; break;
	case "only": t.kind = 99; break;
	case "group": t.kind = 100; break;
	case "cube": t.kind = 101; break;
	case "rollup": t.kind = 102; break;
	case "or": t.kind = 103; break;
	case "xor": t.kind = 104; break;
	case "is": t.kind = 114; break;
	case "like": t.kind = 121; break;
	case "inner": t.kind = 122; break;
	case "join": t.kind = 123; break;
	case "left": t.kind = 124; break;
	case "right": t.kind = 125; break;
	case "full": t.kind = 126; break;
	case "current_timestamp": t.kind = 127; break;
	case "scope_identity": t.kind = 128; break;
	case "query": t.kind = 130; break;
	case "modify": t.kind = 131; break;
	case "exist": t.kind = 132; break;
	case "n": t.kind = 133; break;
	case "collate": t.kind = 136; break;
	case "lower": t.kind = 138; break;
	case "upper": t.kind = 139; break;
	case "format": t.kind = 140; break;
	case "isnumeric": t.kind = 141; break;
	case "newid": t.kind = 142; break;
	case "user": t.kind = 143; break;
	case "datalength": t.kind = 144; break;
	case "isnull": t.kind = 145; break;
	case "ties": t.kind = 146; break;
	case "checksum_agg": t.kind = 147; break;
	case "count": t.kind = 148; break;
	case "count_big": t.kind = 149; break;
	case "grouping": t.kind = 150; break;
	case "max": t.kind = 151; break;
	case "min": t.kind = 152; break;
	case "stdev": t.kind = 153; break;
	case "stdevp": t.kind = 154; break;
	case "var": t.kind = 155; break;
	case "varp": t.kind = 156; break;
	case "avg": t.kind = 157; break;
	case "sum": t.kind = 158; break;
	case "cast": t.kind = 159; break;
	case "case": t.kind = 160; break;
	case "when": t.kind = 161; break;
	case "then": t.kind = 162; break;
	case "convert": t.kind = 163; break;
	case "money": t.kind = 164; break;
	case "float": t.kind = 165; break;
	case "decimal": t.kind = 166; break;
	case "int": t.kind = 167; break;
	case "bigint": t.kind = 168; break;
	case "nvarchar": t.kind = 169; break;
	case "datetime": t.kind = 170; break;
	case "date": t.kind = 171; break;
	case "uniqueidentifier": t.kind = 172; break;
	case "varbinary": t.kind = 173; break;
	case "text": t.kind = 174; break;
	case "bit": t.kind = 175; break;
	case "smallint": t.kind = 176; break;
	case "tinyint": t.kind = 177; break;
	case "integer": t.kind = 178; break;
	case "double": t.kind = 179; break;
	case "precision": t.kind = 180; break;
	case "numeric": t.kind = 181; break;
	case "image": t.kind = 182; break;
	case "geometry": t.kind = 183; break;
	case "dateadd": t.kind = 184; break;
	case "datediff": t.kind = 185; break;
	case "getdate": t.kind = 186; break;
	case "getutcdate": t.kind = 187; break;
	case "datename": t.kind = 188; break;
	case "datepart": t.kind = 189; break;
	case "year": t.kind = 190; break;
	case "month": t.kind = 191; break;
	case "day": t.kind = 192; break;
	case "yyyy": t.kind = 193; break;
	case "mm": t.kind = 194; break;
	case "dd": t.kind = 195; break;
	case "hour": t.kind = 196; break;
	case "hh": t.kind = 197; break;
	case "minute": t.kind = 198; break;
	case "mi": t.kind = 199; break;
	case "weakday": t.kind = 200; break;
	case "dw": t.kind = 201; break;
	case "week": t.kind = 202; break;
	case "wk": t.kind = 203; break;
	case "iso_week": t.kind = 204; break;
	case "quarter": t.kind = 205; break;
	case "abs": t.kind = 206; break;
	case "acos": t.kind = 207; break;
	case "asin": t.kind = 208; break;
	case "atan": t.kind = 209; break;
	case "atn2": t.kind = 210; break;
	case "ceiling": t.kind = 211; break;
	case "cos": t.kind = 212; break;
	case "cot": t.kind = 213; break;
	case "degrees": t.kind = 214; break;
	case "exp": t.kind = 215; break;
	case "floor": t.kind = 216; break;
	case "log": t.kind = 217; break;
	case "log10": t.kind = 218; break;
	case "pi": t.kind = 219; break;
	case "power": t.kind = 220; break;
	case "radians": t.kind = 221; break;
	case "rand": t.kind = 222; break;
	case "round": t.kind = 223; break;
	case "sign": t.kind = 224; break;
	case "sin": t.kind = 225; break;
	case "sqrt": t.kind = 226; break;
	case "square": t.kind = 227; break;
	case "tan": t.kind = 228; break;
	case "ascii": t.kind = 229; break;
	case "char": t.kind = 230; break;
	case "charindex": t.kind = 231; break;
	case "concat": t.kind = 232; break;
	case "difference": t.kind = 233; break;
	case "len": t.kind = 234; break;
	case "ltrim": t.kind = 235; break;
	case "nchar": t.kind = 236; break;
	case "patindex": t.kind = 237; break;
	case "quotename": t.kind = 238; break;
	case "replace": t.kind = 239; break;
	case "replicate": t.kind = 240; break;
	case "reverse": t.kind = 241; break;
	case "rtrim": t.kind = 242; break;
	case "soundex": t.kind = 243; break;
	case "space": t.kind = 244; break;
	case "str": t.kind = 245; break;
	case "stuff": t.kind = 246; break;
	case "substring": t.kind = 247; break;
	case "trim": t.kind = 248; break;
	case "unicode": t.kind = 249; break;
	case "aliastable": t.kind = 251; break;
	case "innerjoin": t.kind = 252; break;
	case "leftjoin": t.kind = 253; break;
	case "rightjoin": t.kind = 254; break;
	case "joinmaster": t.kind = 255; break;
	case "innerjoinmaster": t.kind = 256; break;
	case "leftjoinmaster": t.kind = 257; break;
	case "rightjoinmaster": t.kind = 258; break;
	case "aliasjoinmaster": t.kind = 259; break;
	case "inneraliasjoinmaster": t.kind = 260; break;
	case "leftaliasjoinmaster": t.kind = 261; break;
	case "rightaliasjoinmaster": t.kind = 262; break;
	case "aliasjoin": t.kind = 263; break;
	case "inneraliasjoin": t.kind = 264; break;
	case "leftaliasjoin": t.kind = 265; break;
	case "rightaliasjoin": t.kind = 266; break;
	case "explicitjoin": t.kind = 267; break;
	case "innerexplicitjoin": t.kind = 268; break;
	case "leftexplicitjoin": t.kind = 269; break;
	case "rightexplicitjoin": t.kind = 270; break;
	case "explicitjoinmaster": t.kind = 271; break;
	case "innerexplicitjoinmaster": t.kind = 272; break;
	case "leftexplicitjoinmaster": t.kind = 273; break;
	case "rightexplicitjoinmaster": t.kind = 274; break;
	case "explicitaliasjoin": t.kind = 275; break;
	case "innerexplicitaliasjoin": t.kind = 276; break;
	case "leftexplicitaliasjoin": t.kind = 277; break;
	case "rightexplicitaliasjoin": t.kind = 278; break;
	case "explicitaliasjoinmaster": t.kind = 279; break;
	case "innerexplicitaliasjoinmaster": t.kind = 280; break;
	case "leftexplicitaliasjoinmaster": t.kind = 281; break;
	case "rightexplicitaliasjoinmaster": t.kind = 282; break;
	case "joinwithon": t.kind = 283; break;
	case "innerjoinwithon": t.kind = 284; break;
	case "leftjoinwithon": t.kind = 285; break;
	case "rightjoinwithon": t.kind = 286; break;
	case "aliasjoinwithon": t.kind = 287; break;
	case "inneraliasjoinwithon": t.kind = 288; break;
	case "leftaliasjoinwithon": t.kind = 289; break;
	case "rightaliasjoinwithon": t.kind = 290; break;
	case "columnlang": t.kind = 291; break;
	case "columnname": t.kind = 292; break;
	case "columnvalue": t.kind = 293; break;
	case "lastid": t.kind = 294; break;
	case "catval": t.kind = 295; break;
	case "weekofyear": t.kind = 296; break;
	case "speedupcolumn": t.kind = 297; break;
	case "updatespeedupcolumn": t.kind = 298; break;
	case "xquery": t.kind = 299; break;
	case "xvalue": t.kind = 300; break;
	case "xexist": t.kind = 301; break;
	case "xmodify": t.kind = 302; break;
	case "converttodate": t.kind = 303; break;
	case "fieldname": t.kind = 304; break;
	case "tablename": t.kind = 305; break;
	// Matches only a comment token that is exactly two dashes with nothing after it, not even a
	// line break.
	case "--": t.kind = 307; break;
	default: break;
	}
}


	/// <summary>
	/// Skips leading whitespace, records where the token starts, consumes its first character, then
	/// follows the state machine until no transition fits; breaking out sets the text from tval,
	/// while the identifier and comment paths set it and return early so CheckLiteral can read
	/// t.val.
	/// </summary>
	Token NextToken() {
		// Tab, line feed, vertical tab and carriage return are skipped without producing a token.
		while (ch >= 9 && ch <= 10 || ch == 13
		) NextCh();
		// Each space is appended to the previous token's text and moves that token's pos to the
		// space; before the first token t is null and spaces are dropped.
		while (ch == 32) { if (t != null) { t.val += " "; t.pos = pos; } NextCh(); }
		t = new Token();
		t.pos = pos; t.col = col; t.line = line; 
		int state;
		// A missing key means the character cannot start any token, giving state 0.
		try { state = start[ch]; } 
		catch (System.Collections.Generic.KeyNotFoundException) { state = 0; }
		// The first character is consumed before the switch, so the -1 and 0 cases need no further
		// NextCh.
		tlen = 0; AddCh();
		
		switch (state) {
			case -1: { t.kind = eofSym; break; } // NextCh already done
			case 0: { t.kind = noSym; break; }   // NextCh already done
			case 1:
				// Identifiers continue over digits, ':', '\\', '_', letters and the same four
				// codes above 127, and are then checked against the keyword list.
				if ((ch >= '0' && ch <= ':') || ch == '\\' || ch == '_' || (ch >= 'a' && ch <= 'z') || ch == 223 || ch == 228 || ch == 246 || ch == 252) {AddCh(); goto case 1;}
				else {t.kind = 1; t.val = new String(tval, 0, tlen); CheckLiteral(); return t;}
			case 2:
				// Digits loop in state 9; a '.' must be followed by a digit, so "3.14" goes 2, 4,
				// 3, 3 and ends as kind 2, while "12." ends as noSym.
				if (ch >= '0' && ch <= '9') {AddCh(); goto case 9;}
				else if (ch == '.') {AddCh(); goto case 4;}
				else {t.kind = 2; break;}
			case 3:
				if (ch >= '0' && ch <= '9') {AddCh(); goto case 3;}
				else {t.kind = 2; break;}
			case 4:
				if (ch >= '0' && ch <= '9') {AddCh(); goto case 3;}
				else {goto case 0;}
			case 5:
				// Any character other than a single quote stays inside the string.
				if ((ch >= 0 && ch <= '&') || (ch >= '(' && ch <= 65535)) {AddCh(); goto case 5;}
				else if (ch == 39) {AddCh(); goto case 10;}
				else {goto case 0;}
			case 6:
				// Reads a "--" comment to the end of the line, including the line break itself in
				// the text, and gives kind 309.
				if ((ch >= 0 && ch <= '\t') || (ch >= 11 && ch <= '\f') || (ch >= 14 && ch <= 65535)) {AddCh(); goto case 6;}
				else if (ch == 10 || ch == 13) {AddCh(); goto case 7;}
				else {t.kind = 309; t.val = new String(tval, 0, tlen); CheckLiteral(); return t;}
			case 7:
				{t.kind = 309; t.val = new String(tval, 0, tlen); CheckLiteral(); return t;}
			case 8:
				{t.kind = 310; break;}
			case 9:
				if (ch >= '0' && ch <= '9') {AddCh(); goto case 9;}
				else if (ch == '.') {AddCh(); goto case 4;}
				else {t.kind = 2; break;}
			case 10:
				// A doubled quote continues the string, so 'it''s' is one kind 3 token; a single
				// closing quote ends it.
				if (ch == 39) {AddCh(); goto case 5;}
				else {t.kind = 3; break;}
			case 11:
				{t.kind = 4; break;}
			case 12:
				{t.kind = 10; break;}
			case 13:
				{t.kind = 11; break;}
			case 14:
				{t.kind = 12; break;}
			case 15:
				{t.kind = 20; break;}
			case 16:
				{t.kind = 21; break;}
			case 17:
				{t.kind = 52; break;}
			case 18:
				{t.kind = 105; break;}
			case 19:
				{t.kind = 106; break;}
			case 20:
				{t.kind = 108; break;}
			case 21:
				{t.kind = 109; break;}
			case 22:
				{t.kind = 110; break;}
			case 23:
				{t.kind = 115; break;}
			case 24:
				{t.kind = 116; break;}
			case 25:
				// '!' is only valid as "!="; a lone '!' becomes noSym.
				if (ch == '=') {AddCh(); goto case 26;}
				else {goto case 0;}
			case 26:
				{t.kind = 117; break;}
			case 27:
				{t.kind = 118; break;}
			case 28:
				{t.kind = 129; break;}
			case 29:
				{t.kind = 135; break;}
			case 30:
				// States 30 to 38 accept "datefirst" letter by letter after "@@"; any other letter
				// gives noSym with the text read so far.
				if (ch == 'd') {AddCh(); goto case 31;}
				else {goto case 0;}
			case 31:
				if (ch == 'a') {AddCh(); goto case 32;}
				else {goto case 0;}
			case 32:
				if (ch == 't') {AddCh(); goto case 33;}
				else {goto case 0;}
			case 33:
				if (ch == 'e') {AddCh(); goto case 34;}
				else {goto case 0;}
			case 34:
				if (ch == 'f') {AddCh(); goto case 35;}
				else {goto case 0;}
			case 35:
				if (ch == 'i') {AddCh(); goto case 36;}
				else {goto case 0;}
			case 36:
				if (ch == 'r') {AddCh(); goto case 37;}
				else {goto case 0;}
			case 37:
				if (ch == 's') {AddCh(); goto case 38;}
				else {goto case 0;}
			case 38:
				if (ch == 't') {AddCh(); goto case 39;}
				else {goto case 0;}
			case 39:
				{t.kind = 137; break;}
			case 40:
				{t.kind = 250; break;}
			case 41:
				{t.kind = 306; break;}
			case 42:
				// A digit right after '-' makes the minus part of the number, so "-5" is a single
				// kind 2 token.
				if (ch >= '0' && ch <= '9') {AddCh(); goto case 2;}
				else if (ch == '-') {AddCh(); goto case 6;}
				else {t.kind = 111; break;}
			case 43:
				if (ch == '.') {AddCh(); goto case 28;}
				else {t.kind = 82; break;}
			case 44:
				if (ch == '&') {AddCh(); goto case 18;}
				else {t.kind = 112; break;}
			case 45:
				if (ch == '|') {AddCh(); goto case 19;}
				else {t.kind = 113; break;}
			case 46:
				if (ch == '+') {AddCh(); goto case 41;}
				else {t.kind = 107; break;}
			case 47:
				// ">=" gives 115 and a lone '>' gives 119.
				if (ch == '=') {AddCh(); goto case 23;}
				else {t.kind = 119; break;}
			case 48:
				// "<=" gives 116, "<>" gives 118, and a lone '<' gives 120.
				if (ch == '=') {AddCh(); goto case 24;}
				else if (ch == '>') {AddCh(); goto case 27;}
				else {t.kind = 120; break;}
			case 49:
				if (ch == '@') {AddCh(); goto case 30;}
				else {t.kind = 134; break;}

		}
		// Set here for every path that breaks out of the switch, holding all characters consumed
		// for this token.
		t.val = new String(tval, 0, tlen);
		
		return t;
	}

	/// <summary>
	/// Returns the next unconsumed token: it is taken from the peeked list when one was already
	/// read, otherwise straight from NextToken, and in that case comment tokens above maxT are
	/// returned as is.
	/// </summary>
	public Token Scan () {
		if (tokens.next == null) {
			return NextToken();
		} else {
			// Moving pt as well means the next Peek starts just after the token returned here.
			pt = tokens = tokens.next;
			return tokens;
		}
	}

	/// <summary>
	/// Each call returns the token after the previous Peek result and does not consume it; new
	/// tokens are linked onto the list so Scan later returns them in the same order.
	/// </summary>
	public Token Peek () {
		if (pt.next == null) {
			do {
				pt = pt.next = NextToken();
			} while (pt.kind > maxT); // skip pragmas
		} else {
			do {
				pt = pt.next;
			} while (pt.kind > maxT);
		}
		return pt;
	}

	/// <summary>
	/// Rewinds look-ahead so the next Peek returns the first token not yet returned by Scan.
	/// </summary>
	public void ResetPeek () { pt = tokens; }

} // end Scanner;
}
