/*
 * Turns parser error codes and semantic messages into reports. A syntax error maps a numeric code
 * to fixed text, is wrapped with line, column and the sSQL text in a ParserError, is logged and is
 * then thrown. Semantic errors and warnings are instead written as lines to a replaceable
 * TextWriter and return normally. Only SemErr adds to count; SynErr and Warning leave it
 * unchanged. The three public fields are shared state, so a caller may swap errorStream or
 * errMsgFormat before use and read count afterwards.
 */
using System;
using System.IO;
using CyroTix.Framework.Logging;

namespace CyroTix.DbLayer.Lib.Parser.MsSql.Generated
{
    /// <summary>
    /// The fields below are public and unsynchronised, and every method reads or writes them
    /// directly, so all reports through one instance share one count, stream and format.
    /// </summary>
    [Serializable]
    public class Errors
    {
        /// <summary>
        /// A value of 0 after parsing means no semantic errors were reported; warnings may still
        /// have been written, and a syntax error surfaces as an exception instead.
        /// </summary>
        public int count = 0; // number of errors detected
        /// <summary>
        /// Only SemErr and Warning write here; SynErr never does. The default is the Console.Out in
        /// effect when the instance is created, so a later Console.SetOut does not redirect an
        /// existing instance. Assigning a StringWriter captures the messages in memory, and
        /// assigning null makes those four methods throw NullReferenceException.
        /// </summary>
        public TextWriter errorStream = Console.Out; // error messages go to this stream
        public String errMsgFormat = "-- line {0} col {1}: {2}"; // 0=line, 1=column, 2=text

        /// <summary>
        /// Never returns normally: it picks message text for n, builds a ParserError from line,
        /// col, that text and sSQL, logs it and throws it. The position and statement reach the
        /// catcher through the exception rather than through errorStream or count. sSQL is not
        /// inspected here, only forwarded, so a null or empty value is passed on as it is.
        /// </summary>
        public void SynErr(int line, int col, int n, String sSQL) {
            // Every branch of the switch, default included, assigns s before its break, which
            // satisfies C#'s definite-assignment rule for the use of s after the switch.
            String s;
            // Codes 0 to 308 say which item was expected at the error position, and 309 to 421
            // name a grammar rule for which no alternative matched. n itself is not put into the
            // text, so codes that share the same text cannot be told apart afterwards.
            switch (n) {
                // Codes 0 to 3 name token classes and are shown unquoted; from code 4 on, each
                // expected keyword or symbol appears inside double quotes, so code 39 yields
                // "from" expected with the quotes included.
                case 0: s = "EOF expected"; break;
				case 1: s = "ident expected"; break;
				case 2: s = "number expected"; break;
				case 3: s = "quotedString expected"; break;
				case 4: s = "\";\" expected"; break;
				case 5: s = "\"if\" expected"; break;
				case 6: s = "\"else\" expected"; break;
				case 7: s = "\"begin\" expected"; break;
				case 8: s = "\"end\" expected"; break;
				case 9: s = "\"limit\" expected"; break;
				case 10: s = "\"(\" expected"; break;
				case 11: s = "\",\" expected"; break;
				case 12: s = "\")\" expected"; break;
				case 13: s = "\"for\" expected"; break;
				case 14: s = "\"xml\" expected"; break;
				case 15: s = "\"path\" expected"; break;
				case 16: s = "\"set\" expected"; break;
				case 17: s = "\"identity_insert\" expected"; break;
				case 18: s = "\"on\" expected"; break;
				case 19: s = "\"off\" expected"; break;
				case 20: s = "\"[\" expected"; break;
				case 21: s = "\"]\" expected"; break;
				case 22: s = "\"alter\" expected"; break;
				case 23: s = "\"table\" expected"; break;
				case 24: s = "\"column\" expected"; break;
				case 25: s = "\"null\" expected"; break;
				case 26: s = "\"not\" expected"; break;
				case 27: s = "\"with\" expected"; break;
				case 28: s = "\"check\" expected"; break;
				case 29: s = "\"nocheck\" expected"; break;
				case 30: s = "\"add\" expected"; break;
				case 31: s = "\"drop\" expected"; break;
				case 32: s = "\"constraint\" expected"; break;
				case 33: s = "\"all\" expected"; break;
				case 34: s = "\"enable\" expected"; break;
				case 35: s = "\"disable\" expected"; break;
				case 36: s = "\"trigger\" expected"; break;
				case 37: s = "\"select\" expected"; break;
				case 38: s = "\"distinct\" expected"; break;
				case 39: s = "\"from\" expected"; break;
				case 40: s = "\"where\" expected"; break;
				case 41: s = "\"having\" expected"; break;
				case 42: s = "\"outer\" expected"; break;
				case 43: s = "\"cross\" expected"; break;
				case 44: s = "\"apply\" expected"; break;
				case 45: s = "\"row_number\" expected"; break;
				case 46: s = "\"over\" expected"; break;
				case 47: s = "\"dense_rank\" expected"; break;
				case 48: s = "\"partition\" expected"; break;
				case 49: s = "\"by\" expected"; break;
				case 50: s = "\"into\" expected"; break;
				case 51: s = "\"union\" expected"; break;
				case 52: s = "\"=\" expected"; break;
				case 53: s = "\"as\" expected"; break;
				case 54: s = "\"update\" expected"; break;
				case 55: s = "\"delete\" expected"; break;
				case 56: s = "\"top\" expected"; break;
				case 57: s = "\"percent\" expected"; break;
				case 58: s = "\"insert\" expected"; break;
				case 59: s = "\"values\" expected"; break;
				case 60: s = "\"create\" expected"; break;
				case 61: s = "\"unique\" expected"; break;
				case 62: s = "\"clustered\" expected"; break;
				case 63: s = "\"nonclustered\" expected"; break;
				case 64: s = "\"index\" expected"; break;
				case 65: s = "\"asc\" expected"; break;
				case 66: s = "\"desc\" expected"; break;
				case 67: s = "\"include\" expected"; break;
				case 68: s = "\"primary\" expected"; break;
				case 69: s = "\"using\" expected"; break;
				case 70: s = "\"value\" expected"; break;
				case 71: s = "\"property\" expected"; break;
				case 72: s = "\"identity\" expected"; break;
				case 73: s = "\"references\" expected"; break;
				case 74: s = "\"default\" expected"; break;
				case 75: s = "\"key\" expected"; break;
				case 76: s = "\"foreign\" expected"; break;
				case 77: s = "\"no\" expected"; break;
				case 78: s = "\"action\" expected"; break;
				case 79: s = "\"cascade\" expected"; break;
				case 80: s = "\"view\" expected"; break;
				case 81: s = "\"option\" expected"; break;
				case 82: s = "\".\" expected"; break;
				case 83: s = "\"encryption\" expected"; break;
				case 84: s = "\"schemabinding\" expected"; break;
				case 85: s = "\"view_metadata\" expected"; break;
				case 86: s = "\"some\" expected"; break;
				// Codes 105 to 120, except 114, name operators by their exact characters; code
				// 115, for example, reports the two-character symbol ">=" as a single expected
				// item.
				case 87: s = "\"any\" expected"; break;
				case 88: s = "\"exists\" expected"; break;
				case 89: s = "\"in\" expected"; break;
				case 90: s = "\"between\" expected"; break;
				case 91: s = "\"and\" expected"; break;
				case 92: s = "\"order\" expected"; break;
				case 93: s = "\"offset\" expected"; break;
				case 94: s = "\"row\" expected"; break;
				case 95: s = "\"rows\" expected"; break;
				case 96: s = "\"fetch\" expected"; break;
				case 97: s = "\"first\" expected"; break;
				case 98: s = "\"next\" expected"; break;
				case 99: s = "\"only\" expected"; break;
				case 100: s = "\"group\" expected"; break;
				case 101: s = "\"cube\" expected"; break;
				case 102: s = "\"rollup\" expected"; break;
				case 103: s = "\"or\" expected"; break;
				case 104: s = "\"xor\" expected"; break;
				case 105: s = "\"&&\" expected"; break;
				case 106: s = "\"||\" expected"; break;
				case 107: s = "\"+\" expected"; break;
				case 108: s = "\"/\" expected"; break;
				case 109: s = "\"*\" expected"; break;
				case 110: s = "\"%\" expected"; break;
				case 111: s = "\"-\" expected"; break;
				case 112: s = "\"&\" expected"; break;
				case 113: s = "\"|\" expected"; break;
				case 114: s = "\"is\" expected"; break;
				case 115: s = "\">=\" expected"; break;
				case 116: s = "\"<=\" expected"; break;
				case 117: s = "\"!=\" expected"; break;
				case 118: s = "\"<>\" expected"; break;
				case 119: s = "\">\" expected"; break;
				case 120: s = "\"<\" expected"; break;
				case 121: s = "\"like\" expected"; break;
				case 122: s = "\"inner\" expected"; break;
				case 123: s = "\"join\" expected"; break;
				case 124: s = "\"left\" expected"; break;
				case 125: s = "\"right\" expected"; break;
				case 126: s = "\"full\" expected"; break;
				case 127: s = "\"current_timestamp\" expected"; break;
				case 128: s = "\"scope_identity\" expected"; break;
				case 129: s = "\"..\" expected"; break;
				case 130: s = "\"query\" expected"; break;
				case 131: s = "\"modify\" expected"; break;
				case 132: s = "\"exist\" expected"; break;
				case 133: s = "\"n\" expected"; break;
				case 134: s = "\"@\" expected"; break;
				case 135: s = "\"?\" expected"; break;
				case 136: s = "\"collate\" expected"; break;
				case 137: s = "\"@@datefirst\" expected"; break;
				case 138: s = "\"lower\" expected"; break;
				case 139: s = "\"upper\" expected"; break;
				case 140: s = "\"format\" expected"; break;
				case 141: s = "\"isnumeric\" expected"; break;
				case 142: s = "\"newid\" expected"; break;
				case 143: s = "\"user\" expected"; break;
				case 144: s = "\"datalength\" expected"; break;
				case 145: s = "\"isnull\" expected"; break;
				// Codes 164 to 183 are mostly data type names; the text reports only the name that
				// was expected, not what was actually found.
				case 146: s = "\"ties\" expected"; break;
				case 147: s = "\"checksum_agg\" expected"; break;
				case 148: s = "\"count\" expected"; break;
				case 149: s = "\"count_big\" expected"; break;
				case 150: s = "\"grouping\" expected"; break;
				case 151: s = "\"max\" expected"; break;
				case 152: s = "\"min\" expected"; break;
				case 153: s = "\"stdev\" expected"; break;
				case 154: s = "\"stdevp\" expected"; break;
				case 155: s = "\"var\" expected"; break;
				case 156: s = "\"varp\" expected"; break;
				case 157: s = "\"avg\" expected"; break;
				case 158: s = "\"sum\" expected"; break;
				case 159: s = "\"cast\" expected"; break;
				case 160: s = "\"case\" expected"; break;
				case 161: s = "\"when\" expected"; break;
				case 162: s = "\"then\" expected"; break;
				case 163: s = "\"convert\" expected"; break;
				case 164: s = "\"money\" expected"; break;
				case 165: s = "\"float\" expected"; break;
				case 166: s = "\"decimal\" expected"; break;
				case 167: s = "\"int\" expected"; break;
				case 168: s = "\"bigint\" expected"; break;
				case 169: s = "\"nvarchar\" expected"; break;
				case 170: s = "\"datetime\" expected"; break;
				case 171: s = "\"date\" expected"; break;
				case 172: s = "\"uniqueidentifier\" expected"; break;
				case 173: s = "\"varbinary\" expected"; break;
				case 174: s = "\"text\" expected"; break;
				case 175: s = "\"bit\" expected"; break;
				case 176: s = "\"smallint\" expected"; break;
				case 177: s = "\"tinyint\" expected"; break;
				case 178: s = "\"integer\" expected"; break;
				case 179: s = "\"double\" expected"; break;
				case 180: s = "\"precision\" expected"; break;
				case 181: s = "\"numeric\" expected"; break;
				case 182: s = "\"image\" expected"; break;
				case 183: s = "\"geometry\" expected"; break;
				case 184: s = "\"dateadd\" expected"; break;
				case 185: s = "\"datediff\" expected"; break;
				case 186: s = "\"getdate\" expected"; break;
				case 187: s = "\"getutcdate\" expected"; break;
				case 188: s = "\"datename\" expected"; break;
				case 189: s = "\"datepart\" expected"; break;
				case 190: s = "\"year\" expected"; break;
				case 191: s = "\"month\" expected"; break;
				case 192: s = "\"day\" expected"; break;
				case 193: s = "\"yyyy\" expected"; break;
				case 194: s = "\"mm\" expected"; break;
				case 195: s = "\"dd\" expected"; break;
				case 196: s = "\"hour\" expected"; break;
				case 197: s = "\"hh\" expected"; break;
				case 198: s = "\"minute\" expected"; break;
				case 199: s = "\"mi\" expected"; break;
				case 200: s = "\"weakday\" expected"; break;
				case 201: s = "\"dw\" expected"; break;
				case 202: s = "\"week\" expected"; break;
				case 203: s = "\"wk\" expected"; break;
				case 204: s = "\"iso_week\" expected"; break;
				case 205: s = "\"quarter\" expected"; break;
				case 206: s = "\"abs\" expected"; break;
				case 207: s = "\"acos\" expected"; break;
				case 208: s = "\"asin\" expected"; break;
				case 209: s = "\"atan\" expected"; break;
				case 210: s = "\"atn2\" expected"; break;
				case 211: s = "\"ceiling\" expected"; break;
				case 212: s = "\"cos\" expected"; break;
				case 213: s = "\"cot\" expected"; break;
				case 214: s = "\"degrees\" expected"; break;
				case 215: s = "\"exp\" expected"; break;
				case 216: s = "\"floor\" expected"; break;
				case 217: s = "\"log\" expected"; break;
				case 218: s = "\"log10\" expected"; break;
				case 219: s = "\"pi\" expected"; break;
				case 220: s = "\"power\" expected"; break;
				case 221: s = "\"radians\" expected"; break;
				case 222: s = "\"rand\" expected"; break;
				case 223: s = "\"round\" expected"; break;
				case 224: s = "\"sign\" expected"; break;
				case 225: s = "\"sin\" expected"; break;
				case 226: s = "\"sqrt\" expected"; break;
				case 227: s = "\"square\" expected"; break;
				case 228: s = "\"tan\" expected"; break;
				case 229: s = "\"ascii\" expected"; break;
				case 230: s = "\"char\" expected"; break;
				case 231: s = "\"charindex\" expected"; break;
				case 232: s = "\"concat\" expected"; break;
				// Codes 251 to 305 expect single-word items such as aliastable and lastid,
				// reported in the same quoted form as the keywords above.
				case 233: s = "\"difference\" expected"; break;
				case 234: s = "\"len\" expected"; break;
				case 235: s = "\"ltrim\" expected"; break;
				case 236: s = "\"nchar\" expected"; break;
				case 237: s = "\"patindex\" expected"; break;
				case 238: s = "\"quotename\" expected"; break;
				case 239: s = "\"replace\" expected"; break;
				case 240: s = "\"replicate\" expected"; break;
				case 241: s = "\"reverse\" expected"; break;
				case 242: s = "\"rtrim\" expected"; break;
				case 243: s = "\"soundex\" expected"; break;
				case 244: s = "\"space\" expected"; break;
				case 245: s = "\"str\" expected"; break;
				case 246: s = "\"stuff\" expected"; break;
				case 247: s = "\"substring\" expected"; break;
				case 248: s = "\"trim\" expected"; break;
				case 249: s = "\"unicode\" expected"; break;
				case 250: s = "\"#\" expected"; break;
				case 251: s = "\"aliastable\" expected"; break;
				case 252: s = "\"innerjoin\" expected"; break;
				case 253: s = "\"leftjoin\" expected"; break;
				case 254: s = "\"rightjoin\" expected"; break;
				case 255: s = "\"joinmaster\" expected"; break;
				case 256: s = "\"innerjoinmaster\" expected"; break;
				case 257: s = "\"leftjoinmaster\" expected"; break;
				case 258: s = "\"rightjoinmaster\" expected"; break;
				case 259: s = "\"aliasjoinmaster\" expected"; break;
				case 260: s = "\"inneraliasjoinmaster\" expected"; break;
				case 261: s = "\"leftaliasjoinmaster\" expected"; break;
				case 262: s = "\"rightaliasjoinmaster\" expected"; break;
				case 263: s = "\"aliasjoin\" expected"; break;
				case 264: s = "\"inneraliasjoin\" expected"; break;
				case 265: s = "\"leftaliasjoin\" expected"; break;
				case 266: s = "\"rightaliasjoin\" expected"; break;
				case 267: s = "\"explicitjoin\" expected"; break;
				case 268: s = "\"innerexplicitjoin\" expected"; break;
				case 269: s = "\"leftexplicitjoin\" expected"; break;
				case 270: s = "\"rightexplicitjoin\" expected"; break;
				case 271: s = "\"explicitjoinmaster\" expected"; break;
				case 272: s = "\"innerexplicitjoinmaster\" expected"; break;
				case 273: s = "\"leftexplicitjoinmaster\" expected"; break;
				case 274: s = "\"rightexplicitjoinmaster\" expected"; break;
				case 275: s = "\"explicitaliasjoin\" expected"; break;
				case 276: s = "\"innerexplicitaliasjoin\" expected"; break;
				case 277: s = "\"leftexplicitaliasjoin\" expected"; break;
				case 278: s = "\"rightexplicitaliasjoin\" expected"; break;
				case 279: s = "\"explicitaliasjoinmaster\" expected"; break;
				case 280: s = "\"innerexplicitaliasjoinmaster\" expected"; break;
				case 281: s = "\"leftexplicitaliasjoinmaster\" expected"; break;
				case 282: s = "\"rightexplicitaliasjoinmaster\" expected"; break;
				case 283: s = "\"joinwithon\" expected"; break;
				case 284: s = "\"innerjoinwithon\" expected"; break;
				case 285: s = "\"leftjoinwithon\" expected"; break;
				case 286: s = "\"rightjoinwithon\" expected"; break;
				case 287: s = "\"aliasjoinwithon\" expected"; break;
				case 288: s = "\"inneraliasjoinwithon\" expected"; break;
				case 289: s = "\"leftaliasjoinwithon\" expected"; break;
				// Code 308 closes the expected-item range and, unlike the codes before it, names
				// no particular token in its text.
				case 290: s = "\"rightaliasjoinwithon\" expected"; break;
				// From here on, the text names a rule that could not be matched rather than a
				// missing item, so code 327 yields invalid Value.
				case 291: s = "\"columnlang\" expected"; break;
				// Codes 310 and 311 produce identical text, as do other runs below, such as 316 to
				// 324 for AlterTblStmt and 343 to 346 for HavingExpr. The logged message alone
				// does not reveal which code in a run was raised.
				case 292: s = "\"columnname\" expected"; break;
				case 293: s = "\"columnvalue\" expected"; break;
				case 294: s = "\"lastid\" expected"; break;
				case 295: s = "\"catval\" expected"; break;
				case 296: s = "\"weekofyear\" expected"; break;
				case 297: s = "\"speedupcolumn\" expected"; break;
				case 298: s = "\"updatespeedupcolumn\" expected"; break;
				case 299: s = "\"xquery\" expected"; break;
				case 300: s = "\"xvalue\" expected"; break;
				case 301: s = "\"xexist\" expected"; break;
				case 302: s = "\"xmodify\" expected"; break;
				case 303: s = "\"converttodate\" expected"; break;
				case 304: s = "\"fieldname\" expected"; break;
				case 305: s = "\"tablename\" expected"; break;
				case 306: s = "\"++\" expected"; break;
				case 307: s = "\"--\" expected"; break;
				case 308: s = "??? expected"; break;
				case 309: s = "invalid SQLStmt"; break;
				case 310: s = "invalid IfStmt"; break;
				case 311: s = "invalid IfStmt"; break;
				case 312: s = "invalid UpdateStmt"; break;
				case 313: s = "invalid InsertStmt"; break;
				case 314: s = "invalid CreateStmt"; break;
				case 315: s = "invalid DropStmt"; break;
				case 316: s = "invalid AlterTblStmt"; break;
				case 317: s = "invalid AlterTblStmt"; break;
				case 318: s = "invalid AlterTblStmt"; break;
				case 319: s = "invalid AlterTblStmt"; break;
				case 320: s = "invalid AlterTblStmt"; break;
				case 321: s = "invalid AlterTblStmt"; break;
				case 322: s = "invalid AlterTblStmt"; break;
				case 323: s = "invalid AlterTblStmt"; break;
				case 324: s = "invalid AlterTblStmt"; break;
				case 325: s = "invalid SetIdentityInsertStmt"; break;
				case 326: s = "invalid WhereExpr"; break;
				case 327: s = "invalid Value"; break;
				case 328: s = "invalid TblExpr"; break;
				case 329: s = "invalid Ident"; break;
				case 330: s = "invalid Name"; break;
				case 331: s = "invalid ColumnName"; break;
				case 332: s = "invalid ColumnName"; break;
				case 333: s = "invalid DataType"; break;
				case 334: s = "invalid DataType"; break;
				case 335: s = "invalid EnclosedDataType"; break;
				case 336: s = "invalid ColumnDefinition"; break;
				case 337: s = "invalid ColumnConstraint"; break;
				case 338: s = "invalid TopExpr"; break;
				case 339: s = "invalid FieldExprList"; break;
				case 340: s = "invalid FieldExprList"; break;
				case 341: s = "invalid FromExpr"; break;
				case 342: s = "invalid GroupByExpr"; break;
				case 343: s = "invalid HavingExpr"; break;
				case 344: s = "invalid HavingExpr"; break;
				case 345: s = "invalid HavingExpr"; break;
				case 346: s = "invalid HavingExpr"; break;
				case 347: s = "invalid OrderByExpr"; break;
				case 348: s = "invalid OrderByExpr"; break;
				case 349: s = "invalid ApplyStmt"; break;
				case 350: s = "invalid TableName"; break;
				case 351: s = "invalid TableName"; break;
				case 352: s = "invalid FieldExpr"; break;
				case 353: s = "invalid FieldExpr"; break;
				case 354: s = "invalid FieldExpr"; break;
				case 355: s = "invalid MathExpr"; break;
				case 356: s = "invalid MathExpr"; break;
				case 357: s = "invalid ColumnAlias"; break;
				case 358: s = "invalid ArithOps"; break;
				case 359: s = "invalid JoinStmt"; break;
				case 360: s = "invalid JoinStmt"; break;
				case 361: s = "invalid JoinStmt"; break;
				case 362: s = "invalid FieldExprValue"; break;
				case 363: s = "invalid FieldExprValue"; break;
				case 364: s = "invalid CreateTableStmt"; break;
				case 365: s = "invalid CreateTableStmt"; break;
				case 366: s = "invalid SingleFieldConstraint"; break;
				case 367: s = "invalid ForeignKeyConstraint"; break;
				case 368: s = "invalid ForeignKeyConstraint"; break;
				case 369: s = "invalid ForeignKeyConstraint"; break;
				case 370: s = "invalid ForeignKeyConstraint"; break;
				case 371: s = "invalid ForeignKeyConstraint"; break;
				case 372: s = "invalid ViewExpr"; break;
				case 373: s = "invalid ViewAttribute"; break;
				case 374: s = "invalid DropViewStmt"; break;
				case 375: s = "invalid WhereExpr1"; break;
				case 376: s = "invalid WhereExpr2"; break;
				case 377: s = "invalid LogicalOps"; break;
				case 378: s = "invalid WhereCompPart"; break;
				case 379: s = "invalid WhereCompPart1"; break;
				case 380: s = "invalid WhereCompPart2"; break;
				case 381: s = "invalid CompareOps"; break;
				case 382: s = "invalid InExpr"; break;
				case 383: s = "invalid ClosedInExpr"; break;
				case 384: s = "invalid ClosedFieldExpr"; break;
				case 385: s = "invalid ClosedFieldExpr"; break;
				case 386: s = "invalid OffsetFetchExpr"; break;
				case 387: s = "invalid OffsetFetchExpr"; break;
				case 388: s = "invalid OffsetFetchExpr"; break;
				// Each conversion target has its own rule and code, so codes 407 to 416 show which
				// kind of conversion failed; only 407 and 408 share a text.
				case 389: s = "invalid ColumnFunctionExpr"; break;
				case 390: s = "invalid PreparedVariable"; break;
				case 391: s = "invalid ValueFunctionExpr"; break;
				case 392: s = "invalid ValueFunctionArg"; break;
				case 393: s = "invalid AggregateFunctions"; break;
				case 394: s = "invalid ConvertStmt"; break;
				case 395: s = "invalid DateFunctions"; break;
				case 396: s = "invalid MathFunctions"; break;
				case 397: s = "invalid StringFunctions"; break;
				case 398: s = "invalid TopConstraint"; break;
				case 399: s = "invalid CastArgument"; break;
				case 400: s = "invalid CastTarget"; break;
				case 401: s = "invalid WhenOperand"; break;
				case 402: s = "invalid WhenOperand1"; break;
				case 403: s = "invalid WhenOperand2"; break;
				case 404: s = "invalid WhenCompPart"; break;
				case 405: s = "invalid WhenCompPart1"; break;
				case 406: s = "invalid WhenCompPart2"; break;
				case 407: s = "invalid ConvertNVarCharStmt"; break;
				case 408: s = "invalid ConvertNVarCharStmt"; break;
				case 409: s = "invalid ConvertDateTimeStmt"; break;
				case 410: s = "invalid ConvertDateStmt"; break;
				case 411: s = "invalid ConvertIntStmt"; break;
				case 412: s = "invalid ConvertBigIntStmt"; break;
				case 413: s = "invalid ConvertFloatStmt"; break;
				case 414: s = "invalid ConvertDecimalStmt"; break;
				case 415: s = "invalid ConvertUniqueIdentifierStmt"; break;
				case 416: s = "invalid ConvertMoneyStmt"; break;
				case 417: s = "invalid DateAddFunction"; break;
				case 418: s = "invalid DatePart"; break;
				case 419: s = "invalid Date"; break;
				case 420: s = "invalid LHSQLFunctionIdent"; break;
				case 421: s = "invalid LHSQLFunctionArgs"; break;

                // Any code outside 0 to 421, negative values included, falls through to a generic
                // text built from the number, so n = 500 gives error 500 and n = -1 gives error
                // -1.
                default: s = "error " + n; break;
            }

            // line, col and sSQL go into the exception unchanged alongside the chosen text, so
            // whoever catches it gets the position and the full statement without any further
            // lookup.
            ParserError err = new ParserError(line, col, s, sSQL);
            // Logging runs before the throw, so the error is recorded even when a caller catches
            // the exception and carries on.
            LogWrapper.LogException(err, err.Message, default(LogCategories));
            // The throw unwinds out of the caller, so code placed after a SynErr call never runs;
            // only a catch further up the call chain sees the error.
            throw err;
		}
        
        /// <summary>
        /// Reports a problem at a known position and returns, so the caller keeps going. The text
        /// is formatted with errMsgFormat, and each call adds exactly one to count, so repeated
        /// reports of the same problem are counted again.
        /// </summary>
        public void SemErr(int line, int col, String s) {
			errorStream.WriteLine(errMsgFormat, line, col, s);
			count++;
		}
        
        /// <summary>
        /// Variant without a position: s is written as the whole line, without errMsgFormat, so a
        /// string containing braces is printed literally. count still goes up by one.
        /// </summary>
        public void SemErr(String s) {
			errorStream.WriteLine(s);
			count++;
		}
        
        /// <summary>
        /// Same output shape as SemErr(line, col, s), but count is left unchanged, so a caller that
        /// checks count for success is not affected by warnings.
        /// </summary>
        public void Warning(int line, int col, String s) {
			errorStream.WriteLine(errMsgFormat, line, col, s);
		}
        
        /// <summary>
        /// Writes s verbatim as a line, with no position prefix and no change to count; an empty s
        /// produces a blank line.
        /// </summary>
        public void Warning(String s) {
			errorStream.WriteLine(s);
		}
    } // Errors
}
