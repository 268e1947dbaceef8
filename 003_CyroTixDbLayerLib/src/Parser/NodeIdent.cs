/*
 * Labels every kind of node the SQL parser can put into its structure tree with an int value. The
 * labels cover single keywords and symbols such as SelectToken or CommaToken, composite statements
 * such as CreateTableStmt, and function calls such as RoundFunction. Node is fixed at 0, and every
 * other member is written as the member before it plus one. The values therefore form one unbroken
 * run from 0 to TableNameFunction at 629, and no two members share a value as long as each
 * initializer names its direct predecessor. A member's number comes from its position in the
 * chain, not from its name.
 */
namespace CyroTix.DbLayer.Lib.Parser
{
    /// <summary>
    /// Kennzeichnet den Typ den ein Knoten im Strukturbaum haben kann.
    /// </summary>

    public enum NodeIdent
    {
        // *** ERWEITERUNG AM ANFANG: LETZTE NUMMER + 1
        #region generelle Identifikatoren

        Node = 0,
        /// <summary>
        /// Node is the enum's default value, so default(NodeIdent) and any NodeIdent field never
        /// assigned read as Node (0). SQL follows as 1, and the Ms Sql region below continues the
        /// count at 2 with BeginEndStmt.
        /// </summary>
        SQL = Node + 1,

        #endregion

        #region Ms Sql spezifische Syntax

        /// <summary>
        /// --> Mssql, Ms Sql Sonderfunktionen
        /// </summary>
        BeginEndStmt = SQL + 1,
        /// <summary>
        /// BeginToken is 3, IfStmt 4, and so on down to DecOpToken at 19. To add a member between
        /// two existing ones, the next member's initializer must also be changed to point at the
        /// new member. Otherwise the new member and its successor both evaluate to the old
        /// predecessor plus one, and the two names become equal values.
        /// </summary>
        BeginToken = BeginEndStmt + 1,
        IfStmt = BeginToken + 1,
        DefaultStmt = IfStmt + 1,
        NewIdFunction = DefaultStmt + 1,
        IsNumericFunction = NewIdFunction + 1,
        IsNumericToken = IsNumericFunction + 1,
        NewIdToken = IsNumericToken + 1,
        SysGuidFunction = NewIdToken + 1,
        SysGuidToken = SysGuidFunction + 1,
        CreateTriggerStmt = SysGuidToken + 1,
        IdentityConstraint = CreateTriggerStmt + 1,
        UniqueIdentifierToken = IdentityConstraint + 1,
        EnclosedDataType = UniqueIdentifierToken + 1,
        IncrementStmt = EnclosedDataType + 1,
        IncOpToken = IncrementStmt + 1,
        DecrementStmt = IncOpToken + 1,
        /// <summary>
        /// DecOpToken is 19. ApplyStmt, though it stands under its own summary, is still DecOpToken
        /// + 1 = 20. The summaries in this region group members for the reader but never restart
        /// the numbering.
        /// </summary>
        DecOpToken = DecrementStmt + 1,

        /// <summary>
        /// --> Sql Server Tabellenfunktionen :: Anf. 
        /// </summary>
        ApplyStmt = DecOpToken + 1,
        ApplyToken = ApplyStmt + 1,
        CrossToken = ApplyToken + 1,
        /// <summary>
        /// ApplyToken, CrossToken and OuterToken are 21, 22 and 23. ConvertDecimalStmt under the
        /// next summary continues at 24.
        /// </summary>
        OuterToken = CrossToken + 1,

        /// <summary>
        /// --> Mssql, Mssql Sonderfunktionen
        /// </summary>
        ConvertDecimalStmt = OuterToken + 1,
        ConvertFloatStmt = ConvertDecimalStmt + 1,
        ConvertMoneyStmt = ConvertFloatStmt + 1,
        DecimalToken = ConvertMoneyStmt + 1,
        DatefirstToken = DecimalToken + 1,
        DatefirstParameter = DatefirstToken + 1,
        WeekDayToken = DatefirstParameter + 1,
        WeekToken = WeekDayToken + 1,
        IsoWeekToken = WeekToken + 1,
        /// <summary>
        /// QuarterToken is 33, closing the run that began with ConvertDecimalStmt at 24.
        /// PreparedVariable below takes 34 and PreparedVariableOle 35.
        /// </summary>
        QuarterToken = IsoWeekToken + 1,

        /// <summary>
        /// --> Mssql, Sql Kommandos auf prepared Variablen
        /// </summary>
        PreparedVariable =  QuarterToken + 1,
        PreparedVariableOle = PreparedVariable + 1,

        /// <summary>
        /// --> BigPipeMs Sql Sonderfunktionen
        /// </summary>
        CollateStmt =  PreparedVariableOle + 1,
        CollateToken = CollateStmt + 1,
        CollationName = CollateToken + 1,
        QuestionMarkToken = CollationName + 1,
        /// <summary>
        /// AtToken is 40. RecursiveJoinStmt, TableAliasAsToken and ServerPrefix follow as 41, 42
        /// and 43, each a group of one member under its own summary, and ServerPrefix is the last
        /// member inside the region.
        /// </summary>
        AtToken = QuestionMarkToken + 1,

        /// <summary>
        /// --> Sql Server :: Anf. Rekursive Joins
        /// </summary>
        RecursiveJoinStmt =  AtToken + 1,

        /// <summary>
        /// --> Sql Server	: Kommando-Folge "AS" nach Tabellen
        /// </summary>
        TableAliasAsToken =  RecursiveJoinStmt + 1,

        /// <summary>
        /// --> Mssql, Ms Sql::	Einleitung von Serveradressen
        /// </summary>
        ServerPrefix =  TableAliasAsToken + 1,

        #endregion

        /// <summary>
        /// --> Ms Sql :: Anf. 
        /// </summary>
        Structure =  ServerPrefix + 1,
        /// <summary>
        /// Structure (44) lies outside the Ms Sql region, yet its value is derived from
        /// ServerPrefix inside it. Any member added to the region therefore shifts Structure,
        /// SQLStmt (45), SQLStmtBlock (46) and every later value by the same amount.
        /// </summary>
        SQLStmt =  Structure + 1,
        SQLStmtBlock =  SQLStmt + 1,

        // -----------------------------------------------------------------------------------------------------------------------------------------
        //
        // ACHTUNG: Die DML Teile MÜSSEN im Tokenanalyzer VOR den DDL Tokens stehen, um Analyse-Fehler zu vermeiden!!
        //
        // -----------------------------------------------------------------------------------------------------------------------------------------

        SelectStmt =  SQLStmtBlock + 1,
        /// <summary>
        /// SelectStmt is 47, so IntoExpr is 48. From SelectStmt down to SysDateToken each member is
        /// exactly one above the entry listed before it. Any member in that stretch therefore has
        /// the value 47 plus its distance from SelectStmt: FromExpr, six entries after SelectStmt,
        /// is 53.
        /// </summary>
        IntoExpr =  SelectStmt + 1,
        UnionExpr =  IntoExpr + 1,
        FieldExprList =  UnionExpr + 1,
        MathExpr =  FieldExprList + 1,
        ValueList =  MathExpr + 1,
        FromExpr =  ValueList + 1,
        TblExprList =  FromExpr + 1,
        /// <summary>
        /// The statement kinds here show the numeric order between DML and DDL members: SelectStmt
        /// 47, UpdateStmt 55, FieldExprValue 56, DeleteStmt 57, InsertStmt 58, then CreateStmt 59
        /// and CreateTableStmt 60. Any comparison by value keeps the DML kinds below the DDL kinds
        /// only while this order is preserved.
        /// </summary>
        UpdateStmt =  TblExprList + 1,
        FieldExprValue =  UpdateStmt + 1,
        DeleteStmt =  FieldExprValue + 1,
        InsertStmt =  DeleteStmt + 1,
        CreateStmt =  InsertStmt + 1,
        CreateTableStmt =  CreateStmt + 1,
        DropTableStmt =  CreateTableStmt + 1,
        AlterStmt =  DropTableStmt + 1,
        ColumnDefinition =  AlterStmt + 1,
        ColumnConstraint =  ColumnDefinition + 1,
        PrimaryKeyConstraint =  ColumnConstraint + 1,
        ForeignKeyConstraint =  PrimaryKeyConstraint + 1,
        CreateViewStmt =  ForeignKeyConstraint + 1,
        ViewExpr =  CreateViewStmt + 1,
        SchemaName =  ViewExpr + 1,
        ViewName =  SchemaName + 1,
        ViewAttribute =  ViewName + 1,
        DropStmt =  ViewAttribute + 1,
        DropViewStmt =  DropStmt + 1,
        /// <summary>
        /// WhereExpr, WhereExpr1 and WhereExpr2 are three separate members (74, 75, 76), as are
        /// WhereCompPart, WhereCompPart1 and WhereCompPart2 (77 to 79). The trailing digit is part
        /// of the name only and has no link to the numeric value.
        /// </summary>
        WhereExpr =  DropViewStmt + 1,
        WhereExpr1 =  WhereExpr + 1,
        WhereExpr2 =  WhereExpr1 + 1,
        WhereCompPart =  WhereExpr2 + 1,
        WhereCompPart1 =  WhereCompPart + 1,
        WhereCompPart2 =  WhereCompPart1 + 1,
        AllExpr =  WhereCompPart2 + 1,
        SomeExpr =  AllExpr + 1,
        AnyExpr =  SomeExpr + 1,
        ExistsExpr =  AnyExpr + 1,
        InExpr =  ExistsExpr + 1,
        ClosedInExpr =  InExpr + 1,
        BetweenExpr =  ClosedInExpr + 1,
        OrderByExpr =  BetweenExpr + 1,
        GroupByExpr =  OrderByExpr + 1,
        HavingExpr =  GroupByExpr + 1,
        LogicalOps =  HavingExpr + 1,
        ArithOps =  LogicalOps + 1,
        CompareOps =  ArithOps + 1,
        LikeExpr =  CompareOps + 1,
        JoinStmt =  LikeExpr + 1,
        JoinAndExpr =  JoinStmt + 1,
        TblExpr =  JoinAndExpr + 1,
        FieldExpr =  TblExpr + 1,
        ClosedFieldExpr =  FieldExpr + 1,
        ColumnName =  ClosedFieldExpr + 1,
        EnclosedColumnName =  ColumnName + 1,
        TableName =  EnclosedColumnName + 1,
        TableAlias =  TableName + 1,
        EnclosedTableName =  TableAlias + 1,
        ColumnAlias =  EnclosedTableName + 1,
        TableNamePrefix =  ColumnAlias + 1,
        DataBasePrefix =  TableNamePrefix + 1,
        DbOwnerPrefix =  DataBasePrefix + 1,
        Value =  DbOwnerPrefix + 1,
        ValueToken =  Value + 1,
        UniCodePrefixToken =  ValueToken + 1,
        ConvertToDateToken =  UniCodePrefixToken + 1,
        ValueFunctionExpr =  ConvertToDateToken + 1,
        ValueFunctionArgList =  ValueFunctionExpr + 1,
        ValueFunctionArg =  ValueFunctionArgList + 1,
        ColumnFunctionExpr =  ValueFunctionArg + 1,
        UserFunction =  ColumnFunctionExpr + 1,
        DataLengthFunction =  UserFunction + 1,
        IsNullFunction =  DataLengthFunction + 1,
        CharIndexStartPos =  IsNullFunction + 1,
        CharSet =  CharIndexStartPos + 1,
        /// <summary>
        /// The character set tokens run from US7ASCIIToken at 121 to WE8ISO8859P1Token at 127. They
        /// sit between CharSet (120) and TopExpr (128), and their names are used exactly as
        /// written.
        /// </summary>
        US7ASCIIToken =  CharSet + 1,
        WE8DECToken =  US7ASCIIToken + 1,
        WE8HPToken =  WE8DECToken + 1,
        F7DECToken =  WE8HPToken + 1,
        WE8EBCDIC500Token =  F7DECToken + 1,
        WE8PC850Token =  WE8EBCDIC500Token + 1,
        WE8ISO8859P1Token =  WE8PC850Token + 1,
        TopExpr =  WE8ISO8859P1Token + 1,
        TopConstraint =  TopExpr + 1,
        AggregateFunctions =  TopConstraint + 1,
        AvgFunction =  AggregateFunctions + 1,
        SumFunction =  AvgFunction + 1,
        CastFunction =  SumFunction + 1,
        CastArgument =  CastFunction + 1,
        CastTarget =  CastArgument + 1,
        CaseFunction =  CastTarget + 1,
        CaseOperand =  CaseFunction + 1,
        WhenClause =  CaseOperand + 1,
        /// <summary>
        /// WhenOperand, WhenOperand1 and WhenOperand2 (139 to 141) and WhenCompPart with its two
        /// numbered forms (142 to 144) follow the same naming pattern as the Where members. They
        /// are distinct values, so code handling one of them does not cover the others.
        /// </summary>
        WhenOperand =  WhenClause + 1,
        WhenOperand1 =  WhenOperand + 1,
        WhenOperand2 =  WhenOperand1 + 1,
        WhenCompPart =  WhenOperand2 + 1,
        WhenCompPart1 =  WhenCompPart + 1,
        WhenCompPart2 =  WhenCompPart1 + 1,
        Result =  WhenCompPart2 + 1,
        ElseClause =  Result + 1,
        ConvertStmt =  ElseClause + 1,
        DataType =  ConvertStmt + 1,
        DateStyle =  DataType + 1,
        /// <summary>
        /// Related date names are separate members with their own values: DateFunctions 150,
        /// DatePartFunction 156, DatePart 160, Date 161, and further down DatePartToken 350 and
        /// DateToken 568. A check against one of them never matches the others.
        /// </summary>
        DateFunctions =  DateStyle + 1,
        DateAddFunction =  DateFunctions + 1,
        DateDiffFunction =  DateAddFunction + 1,
        GetDateFunction =  DateDiffFunction + 1,
        GetUtcDateFunction =  GetDateFunction + 1,
        DateNameFunction =  GetUtcDateFunction + 1,
        DatePartFunction =  DateNameFunction + 1,
        YearFunction =  DatePartFunction + 1,
        MonthFunction =  YearFunction + 1,
        DayFunction =  MonthFunction + 1,
        DatePart =  DayFunction + 1,
        Date =  DatePart + 1,
        DateColumn =  Date + 1,
        /// <summary>
        /// MathFunctions is 163, directly followed by AbsFunction 164 through TanFunction 187. The
        /// enum itself links the group name to these members only by adjacent numbering; it is an
        /// ordinary value, not a flag or a range that the type enforces.
        /// </summary>
        MathFunctions =  DateColumn + 1,
        AbsFunction =  MathFunctions + 1,
        AcosFunction =  AbsFunction + 1,
        AsinFunction =  AcosFunction + 1,
        AtanFunction =  AsinFunction + 1,
        Atn2Function =  AtanFunction + 1,
        CeilingFunction =  Atn2Function + 1,
        CosFunction =  CeilingFunction + 1,
        CotFunction =  CosFunction + 1,
        DegreesFunction =  CotFunction + 1,
        ExpFunction =  DegreesFunction + 1,
        FloorFunction =  ExpFunction + 1,
        LogFunction =  FloorFunction + 1,
        Log10Function =  LogFunction + 1,
        PiFunction =  Log10Function + 1,
        ModuloFunction =  PiFunction + 1,
        PowerFunction =  ModuloFunction + 1,
        RadiansFunction =  PowerFunction + 1,
        RandFunction =  RadiansFunction + 1,
        RoundFunction =  RandFunction + 1,
        SignFunction =  RoundFunction + 1,
        SinFunction =  SignFunction + 1,
        SqrtFunction =  SinFunction + 1,
        SquareFunction =  SqrtFunction + 1,
        TanFunction =  SquareFunction + 1,
        /// <summary>
        /// StringFunctions is 188, and the string function members after it end with UpperFunction
        /// at 215. The LHSQL members that follow start at LHSQLExpr 216 and run to
        /// LHSQLFunctionArgs at 220.
        /// </summary>
        StringFunctions =  TanFunction + 1,
        AsciiFunction =  StringFunctions + 1,
        CharFunction =  AsciiFunction + 1,
        CharIndexFunction =  CharFunction + 1,
        DifferenceFunction =  CharIndexFunction + 1,
        LeftFunction =  DifferenceFunction + 1,
        LenFunction =  LeftFunction + 1,
        LowerFunction =  LenFunction + 1,
        NcharFunction =  LowerFunction + 1,
        PatIndexFunction =  NcharFunction + 1,
        QuoteNameFunction =  PatIndexFunction + 1,
        ReplaceFunction =  QuoteNameFunction + 1,
        ReplicateFunction =  ReplaceFunction + 1,
        ReverseFunction =  ReplicateFunction + 1,
        RightFunction =  ReverseFunction + 1,
        SoundexFunction =  RightFunction + 1,
        SpaceFunction =  SoundexFunction + 1,
        StrFunction =  SpaceFunction + 1,
        StrLength =  StrFunction + 1,
        StrDecimal =  StrLength + 1,
        StuffFunction =  StrDecimal + 1,
        StuffStartPos =  StuffFunction + 1,
        StuffLength =  StuffStartPos + 1,
        SubStringFunction =  StuffLength + 1,
        SubStrStartPos =  SubStringFunction + 1,
        SubStrLength =  SubStrStartPos + 1,
        UniCodeFunction =  SubStrLength + 1,
        UpperFunction =  UniCodeFunction + 1,
        LHSQLExpr =  UpperFunction + 1,
        LHSQLBeginDelim =  LHSQLExpr + 1,
        LHSQLEndDelim =  LHSQLBeginDelim + 1,
        LHSQLFunctionIdent =  LHSQLEndDelim + 1,
        LHSQLFunctionArgs =  LHSQLFunctionIdent + 1,
        /// <summary>
        /// SubSelect is 221 and SelectToken 222, both separate from SelectStmt at 47. Token,
        /// statement and sub-select kinds for the same keyword each have their own value.
        /// </summary>
        SubSelect =  LHSQLFunctionArgs + 1,
        SelectToken =  SubSelect + 1,
        AllToken =  SelectToken + 1,
        DistinctToken =  AllToken + 1,
        FromToken =  DistinctToken + 1,
        WhereToken =  FromToken + 1,
        IntoToken =  WhereToken + 1,
        UnionToken =  IntoToken + 1,
        EqualToken =  UnionToken + 1,
        CommaToken =  EqualToken + 1,
        OpeningBracketToken =  CommaToken + 1,
        ClosingBracketToken =  OpeningBracketToken + 1,
        UpdateToken =  ClosingBracketToken + 1,
        SetToken =  UpdateToken + 1,
        DeleteToken =  SetToken + 1,
        InsertToken =  DeleteToken + 1,
        ValuesToken =  InsertToken + 1,
        CreateToken =  ValuesToken + 1,
        TableToken =  CreateToken + 1,
        NotToken =  TableToken + 1,
        NullToken =  NotToken + 1,
        PrimaryToken =  NullToken + 1,
        KeyToken =  PrimaryToken + 1,
        ForeignToken =  KeyToken + 1,
        ReferencesToken =  ForeignToken + 1,
        ViewToken =  ReferencesToken + 1,
        AsToken =  ViewToken + 1,
        WithToken =  AsToken + 1,
        CheckToken =  WithToken + 1,
        OptionToken =  CheckToken + 1,
        SemicolonToken =  OptionToken + 1,
        DotToken =  SemicolonToken + 1,
        IdentToken =  DotToken + 1,
        EncryptionToken =  IdentToken + 1,
        SchemabindingToken =  EncryptionToken + 1,
        ViewmetadataToken =  SchemabindingToken + 1,
        DropToken =  ViewmetadataToken + 1,
        SomeToken =  DropToken + 1,
        AnyToken =  SomeToken + 1,
        ExistsToken =  AnyToken + 1,
        InToken =  ExistsToken + 1,
        BetweenToken =  InToken + 1,
        AndToken =  BetweenToken + 1,
        /// <summary>
        /// OrderToken (264) and ByToken (265) are single members, while OrderByToken further down
        /// is a separate value, 499. A parser may produce either form, and code checking for one
        /// does not see the other.
        /// </summary>
        OrderToken =  AndToken + 1,
        ByToken =  OrderToken + 1,
        AscToken =  ByToken + 1,
        DescToken =  AscToken + 1,
        GroupToken =  DescToken + 1,
        HavingToken =  GroupToken + 1,
        OrToken =  HavingToken + 1,
        XorToken =  OrToken + 1,
        LogAndToken =  XorToken + 1,
        LogOrToken =  LogAndToken + 1,
        PlusToken =  LogOrToken + 1,
        StarToken =  PlusToken + 1,
        ModuloToken =  StarToken + 1,
        MinusToken =  ModuloToken + 1,
        IsToken =  MinusToken + 1,
        /// <summary>
        /// The comparison tokens run from GreaterEqualThanToken 279 to LessThanToken 284.
        /// NotEqualToken (281) and NotEqual2Token (282) are two distinct values, so both must be
        /// handled wherever inequality is recognised.
        /// </summary>
        GreaterEqualThanToken =  IsToken + 1,
        LessEqualThanToken =  GreaterEqualThanToken + 1,
        NotEqualToken =  LessEqualThanToken + 1,
        NotEqual2Token =  NotEqualToken + 1,
        GreaterThanToken =  NotEqual2Token + 1,
        LessThanToken =  GreaterThanToken + 1,
        LikeToken =  LessThanToken + 1,
        /// <summary>
        /// InnerJoinToken through FullJoinToken are 286 to 289, JoinToken 290 and OnToken 291. The
        /// longer join families further down use Inner, Left and Right variants after a base member
        /// in that order.
        /// </summary>
        InnerJoinToken =  LikeToken + 1,
        LeftJoinToken =  InnerJoinToken + 1,
        RightJoinToken =  LeftJoinToken + 1,
        FullJoinToken =  RightJoinToken + 1,
        JoinToken =  FullJoinToken + 1,
        OnToken =  JoinToken + 1,
        DoubleDotToken =  OnToken + 1,
        /// <summary>
        /// QuotedStringToken is 293, SignedNumber 294 and NumberToken 295. DataTypeNumberToken,
        /// added much later at 567, is a different value from NumberToken.
        /// </summary>
        QuotedStringToken =  DoubleDotToken + 1,
        SignedNumber =  QuotedStringToken + 1,
        NumberToken =  SignedNumber + 1,
        ToCharToken =  NumberToken + 1,
        LowerToken =  ToCharToken + 1,
        UpperToken =  LowerToken + 1,
        DateTimeToken =  UpperToken + 1,
        CurrentTimeStampToken =  DateTimeToken + 1,
        UserToken =  CurrentTimeStampToken + 1,
        DataLengthToken =  UserToken + 1,
        IsNullToken =  DataLengthToken + 1,
        TopToken =  IsNullToken + 1,
        PercentToken =  TopToken + 1,
        TiesToken =  PercentToken + 1,
        ChecksumAggToken =  TiesToken + 1,
        CountToken =  ChecksumAggToken + 1,
        CountBigToken =  CountToken + 1,
        GroupingToken =  CountBigToken + 1,
        MaxToken =  GroupingToken + 1,
        MinToken =  MaxToken + 1,
        StdevToken =  MinToken + 1,
        StdevpToken =  StdevToken + 1,
        VarToken =  StdevpToken + 1,
        VarpToken =  VarToken + 1,
        AvgToken =  VarpToken + 1,
        SumToken =  AvgToken + 1,
        CastToken =  SumToken + 1,
        CaseToken =  CastToken + 1,
        EndToken =  CaseToken + 1,
        WhenToken =  EndToken + 1,
        ThenToken =  WhenToken + 1,
        IfToken =  ThenToken + 1,
        ElseToken =  IfToken + 1,
        ConvertToken =  ElseToken + 1,
        NVarCharToken =  ConvertToken + 1,
        VarBinaryToken =  NVarCharToken + 1,
        TextToken =  VarBinaryToken + 1,
        BitToken =  TextToken + 1,
        SmallIntToken =  BitToken + 1,
        /// <summary>
        /// IntToken (332) and IntegerToken (335) are distinct members, with TinyIntToken and
        /// BigIntToken between them. The data type token run spans NVarCharToken 327 to
        /// NumericToken 338.
        /// </summary>
        IntToken =  SmallIntToken + 1,
        TinyIntToken =  IntToken + 1,
        BigIntToken =  TinyIntToken + 1,
        IntegerToken =  BigIntToken + 1,
        FloatToken =  IntegerToken + 1,
        DoublePrecisionToken =  FloatToken + 1,
        NumericToken =  DoublePrecisionToken + 1,
        XmlToken =  NumericToken + 1,
        UsingToken =  XmlToken + 1,
        ForToken =  UsingToken + 1,
        PathToken =  ForToken + 1,
        PropertyToken =  PathToken + 1,
        GeometryToken =  PropertyToken + 1,
        DateaddToken =  GeometryToken + 1,
        DateDiffToken =  DateaddToken + 1,
        GetDateToken =  DateDiffToken + 1,
        GetUtcDateToken =  GetDateToken + 1,
        DateNameToken =  GetUtcDateToken + 1,
        DatePartToken =  DateNameToken + 1,
        YearToken =  DatePartToken + 1,
        MonthToken =  YearToken + 1,
        DayToken =  MonthToken + 1,
        HourToken =  DayToken + 1,
        MinuteToken =  HourToken + 1,
        AbsToken =  MinuteToken + 1,
        AcosToken =  AbsToken + 1,
        ASINToken =  AcosToken + 1,
        AtanToken =  ASINToken + 1,
        Atn2Token =  AtanToken + 1,
        CeilingToken =  Atn2Token + 1,
        CosToken =  CeilingToken + 1,
        CotToken =  CosToken + 1,
        DegreesToken =  CotToken + 1,
        ExpToken =  DegreesToken + 1,
        FloorToken =  ExpToken + 1,
        LogToken =  FloorToken + 1,
        Log10Token =  LogToken + 1,
        PiToken =  Log10Token + 1,
        PowerToken =  PiToken + 1,
        RadiansToken =  PowerToken + 1,
        RandToken =  RadiansToken + 1,
        RoundToken =  RandToken + 1,
        SignToken =  RoundToken + 1,
        SinToken =  SignToken + 1,
        SqrtToken =  SinToken + 1,
        SquareToken =  SqrtToken + 1,
        TanToken =  SquareToken + 1,
        AsciiToken =  TanToken + 1,
        CharToken =  AsciiToken + 1,
        CharIndexToken =  CharToken + 1,
        DifferenceToken =  CharIndexToken + 1,
        LeftToken =  DifferenceToken + 1,
        LenToken =  LeftToken + 1,
        NcharToken =  LenToken + 1,
        PatIndexToken =  NcharToken + 1,
        QuoteNameToken =  PatIndexToken + 1,
        ReplaceToken =  QuoteNameToken + 1,
        ReplicateToken =  ReplaceToken + 1,
        ReverseToken =  ReplicateToken + 1,
        RightToken =  ReverseToken + 1,
        SoundexToken =  RightToken + 1,
        SpaceToken =  SoundexToken + 1,
        StrToken =  SpaceToken + 1,
        StuffToken =  StrToken + 1,
        SubStringToken =  StuffToken + 1,
        /// <summary>
        /// TrimToken is 397, followed by LHTrimToken, LHRTrimToken and LHLTrimToken (398 to 400).
        /// The Ltrim and Rtrim pairs come after them, interleaving token and function members:
        /// LtrimToken 401, LtrimFunction 402, TrimFunction 403, RtrimToken 404, RtrimFunction 405.
        /// </summary>
        TrimToken =  SubStringToken + 1,
        LHTrimToken =  TrimToken + 1,
        LHRTrimToken =  LHTrimToken + 1,
        LHLTrimToken =  LHRTrimToken + 1,
        LtrimToken =  LHLTrimToken + 1,
        LtrimFunction =  LtrimToken + 1,
        TrimFunction =  LtrimFunction + 1,
        RtrimToken =  TrimFunction + 1,
        RtrimFunction =  RtrimToken + 1,
        UniCodeToken =  RtrimFunction + 1,
        LHSQLDelimToken =  UniCodeToken + 1,
        /// <summary>
        /// The join families from AliasTableToken (408) to RightAliasJoinWithOnToken (436) each
        /// list a base member followed by its Inner, Left and Right forms. In each of these
        /// families the Left form is the base plus two.
        /// </summary>
        AliasTableToken =  LHSQLDelimToken + 1,
        AliasJoinToken =  AliasTableToken + 1,
        InnerAliasJoinToken =  AliasJoinToken + 1,
        LeftAliasJoinToken =  InnerAliasJoinToken + 1,
        RightAliasJoinToken =  LeftAliasJoinToken + 1,
        ExplicitJoinToken =  RightAliasJoinToken + 1,
        InnerExplicitJoinToken =  ExplicitJoinToken + 1,
        LeftExplicitJoinToken =  InnerExplicitJoinToken + 1,
        RightExplicitJoinToken =  LeftExplicitJoinToken + 1,
        ExplicitJoinMasterToken =  RightExplicitJoinToken + 1,
        InnerExplicitJoinMasterToken =  ExplicitJoinMasterToken + 1,
        LeftExplicitJoinMasterToken =  InnerExplicitJoinMasterToken + 1,
        RightExplicitJoinMasterToken =  LeftExplicitJoinMasterToken + 1,
        ExplicitAliasJoinToken =  RightExplicitJoinMasterToken + 1,
        InnerExplicitAliasJoinToken =  ExplicitAliasJoinToken + 1,
        LeftExplicitAliasJoinToken =  InnerExplicitAliasJoinToken + 1,
        RightExplicitAliasJoinToken =  LeftExplicitAliasJoinToken + 1,
        ExplicitAliasJoinMasterToken =  RightExplicitAliasJoinToken + 1,
        InnerExplicitAliasJoinMasterToken =  ExplicitAliasJoinMasterToken + 1,
        LeftExplicitAliasJoinMasterToken =  InnerExplicitAliasJoinMasterToken + 1,
        RightExplicitAliasJoinMasterToken =  LeftExplicitAliasJoinMasterToken + 1,
        JoinWithOnToken =  RightExplicitAliasJoinMasterToken + 1,
        InnerJoinWithOnToken =  JoinWithOnToken + 1,
        LeftJoinWithOnToken =  InnerJoinWithOnToken + 1,
        RightJoinWithOnToken =  LeftJoinWithOnToken + 1,
        AliasJoinWithOnToken =  RightJoinWithOnToken + 1,
        InnerAliasJoinWithOnToken =  AliasJoinWithOnToken + 1,
        LeftAliasJoinWithOnToken =  InnerAliasJoinWithOnToken + 1,
        RightAliasJoinWithOnToken =  LeftAliasJoinWithOnToken + 1,
        ColumnToken =  RightAliasJoinWithOnToken + 1,
        ColumnLangToken =  ColumnToken + 1,
        ColumnNameToken =  ColumnLangToken + 1,
        ColumnValueToken =  ColumnNameToken + 1,
        NoCheckToken =  ColumnValueToken + 1,
        EnableToken =  NoCheckToken + 1,
        DisableToken =  EnableToken + 1,
        TriggerName =  DisableToken + 1,
        TriggerToken =  TriggerName + 1,
        ConstraintName =  TriggerToken + 1,
        ConcatExpr =  ConstraintName + 1,
        ConcatToken =  ConcatExpr + 1,
        DefaultToken =  ConcatToken + 1,
        ActionToken =  DefaultToken + 1,
        RoundLength = ActionToken + 1,
        RoundType = RoundLength + 1,
        ClusteredToken = RoundType + 1,
        NonClusteredToken = ClusteredToken + 1,
        IncludeToken = NonClusteredToken + 1,
        ConvertNVarCharStmt = IncludeToken + 1,
        ConvertDateTimeStmt = ConvertNVarCharStmt + 1,
        ConvertDateStmt = ConvertDateTimeStmt + 1,
        ConvertIntStmt = ConvertDateStmt + 1,
        ConvertBigIntStmt = ConvertIntStmt + 1,
        ConvertUniqueIdentifierStmt = ConvertBigIntStmt + 1,
        SetIdentityInsertStmt = ConvertUniqueIdentifierStmt + 1,
        IdentityInsertToken = SetIdentityInsertStmt + 1,
        OffToken = IdentityInsertToken + 1,
        ScopeIdentityStmt = OffToken + 1,
        ScopeIdentityToken = ScopeIdentityStmt + 1,
        CatValToken = ScopeIdentityToken + 1,
        LimitStmt = CatValToken + 1,
        LimitToken = LimitStmt + 1,
        ForXMLPathStmt = LimitToken + 1,
        RowNumberExpr = ForXMLPathStmt + 1,
        RowNumberToken = RowNumberExpr + 1,
        OverToken = RowNumberToken + 1,
        PartitionByExpr = OverToken + 1,
        PartitionToken = PartitionByExpr + 1,
        LDotsToken = PartitionToken + 1,
        JoinMasterToken = LDotsToken + 1,
        InnerJoinMasterToken = JoinMasterToken + 1,
        LeftJoinMasterToken = InnerJoinMasterToken + 1,
        RightJoinMasterToken = LeftJoinMasterToken + 1,
        /// <summary>
        /// In this family the order differs: AliasJoinMasterToken is 481, InnerAliasJoinMasterToken
        /// 482, RightAliasJoinMasterToken 483 and LeftAliasJoinMasterToken 484. Unlike the
        /// JoinMasterToken family just above (477 to 480, with Left at 479), the offsets of the
        /// Right and Left forms from the base are swapped here.
        /// </summary>
        AliasJoinMasterToken = RightJoinMasterToken + 1,
        InnerAliasJoinMasterToken = AliasJoinMasterToken + 1,
        RightAliasJoinMasterToken = InnerAliasJoinMasterToken + 1,
        LeftAliasJoinMasterToken = RightAliasJoinMasterToken + 1,
        /// <summary>
        /// Ident is 485, Name 486 and EnclosedIdent 487, all separate from IdentToken at 253.
        /// </summary>
        Ident = LeftAliasJoinMasterToken + 1,
        Name = Ident + 1,
        EnclosedIdent = Name + 1,
        ImageToken = EnclosedIdent + 1,
        AlterToken = ImageToken + 1,
        AlterTblStmt = AlterToken + 1,
        AddToken = AlterTblStmt + 1,
        MultiplyToken = AddToken + 1,
        CascadeToken = MultiplyToken + 1,
        ConstraintToken = CascadeToken + 1,
        ChrToken = ConstraintToken + 1,
        ChrFunction = ChrToken + 1,
        InStrFunction = ChrFunction + 1,
        InStrToken = InStrFunction + 1,
        OrderByToken = InStrToken + 1,
        UniqueToken = OrderByToken + 1,
        DivideToken = UniqueToken + 1,
        CubeToken = DivideToken + 1,
        /// <summary>
        /// RollupToken is 503, and RollUpToken further down is 557. The names differ only in letter
        /// case, and C# treats them as two members with two values.
        /// </summary>
        RollupToken = CubeToken + 1,
        IndexToken = RollupToken + 1,
        CreateIndexStmt = IndexToken + 1,
        CreateXmlIndexStmt = CreateIndexStmt + 1,
        PrimaryKey = CreateXmlIndexStmt + 1,
        ColumnConstraintName = PrimaryKey + 1,
        IndexName = ColumnConstraintName + 1,
        NoToken = IndexName + 1,
        SingleFieldConstraint = NoToken + 1,
        DropIndexStmt = SingleFieldConstraint + 1,
        IdentityToken = DropIndexStmt + 1,
        DoubleQuoteToken = IdentityToken + 1,
        UpdateSpeedUpColumnToken = DoubleQuoteToken + 1,
        SpeedUpColumnToken = UpdateSpeedUpColumnToken + 1,
        BlobToken = SpeedUpColumnToken + 1,
        SequenceToken = BlobToken + 1,
        CurrvalToken = SequenceToken + 1,
        AlterSessionStmt = CurrvalToken + 1,
        SessionToken = AlterSessionStmt + 1,
        CurrentSchemaToken = SessionToken + 1,
        DropSequenceStmt = CurrentSchemaToken + 1,
        CreateSequenceStmt = DropSequenceStmt + 1,
        IncrementToken = CreateSequenceStmt + 1,
        StartToken = IncrementToken + 1,
        SequenceName = StartToken + 1,
        TriggersToken = SequenceName + 1,
        ToCharFunction = TriggersToken + 1,
        AddMonthsFunction = ToCharFunction + 1,
        AddMonthsToken = AddMonthsFunction + 1,
        ExtractFunction = AddMonthsToken + 1,
        ExtractToken = ExtractFunction + 1,
        /// <summary>
        /// Months_BetweenFunction (534) and Months_BetweenToken (535) are separate from the later
        /// MonthsBetweenFunction (571) and MonthsBetweenToken (572). Each pair has its own values.
        /// </summary>
        Months_BetweenFunction = ExtractToken + 1,
        Months_BetweenToken = Months_BetweenFunction + 1,
        DateFormatToken = Months_BetweenToken + 1,
        IgnoredDate = DateFormatToken + 1,
        SysDateFunction = IgnoredDate + 1,
        /// <summary>
        /// SysDateToken is 539, the last member of the run that starts at SelectStmt. CeilFunction
        /// continues the same chain at 540, so the comment between them does not break the
        /// numbering.
        /// </summary>
        SysDateToken = SysDateFunction + 1,
        // 2.1.0:
        CeilFunction = SysDateToken + 1,
        CeilToken = CeilFunction + 1,
        LengthFunction = CeilToken + 1,
        LengthToken = LengthFunction + 1,
        SubStrFunction = LengthToken + 1,
        SubStrToken = SubStrFunction + 1,
        /// <summary>
        /// NVLFunction (546) and NVLToken (547) differ only in case from NvlFunction (577) and
        /// NvlToken (578) further down. They are four distinct values.
        /// </summary>
        NVLFunction = SubStrToken + 1,
        NVLToken = NVLFunction + 1,
        ToNumberFunction = NVLToken + 1,
        ToNumberToken = ToNumberFunction + 1,
        NlsNumbericCharToken = ToNumberToken + 1,
        ToDateToken = NlsNumbericCharToken + 1,
        NumberFormatToken = ToDateToken + 1,
        FromDualExpr = NumberFormatToken + 1,
        FromDualToken = FromDualExpr + 1,
        WhereRowNumToken = FromDualToken + 1,
        RollUpCubeClause = WhereRowNumToken + 1,
        RollUpToken = RollUpCubeClause + 1,
        GroupingSetsClause = RollUpToken + 1,
        SetsToken = GroupingSetsClause + 1,
        TemporaryToken = SetsToken + 1,
        ColumnNameList = TemporaryToken + 1,
        TableIndexClause = ColumnNameList + 1,
        GlobalToken = TableIndexClause + 1,
        /// <summary>
        /// ClosingBracket is 564 and is a different member from ClosingBracketToken at 232.
        /// </summary>
        ClosingBracket = GlobalToken + 1,
        ReferencesClause = ClosingBracket + 1,
        ClobToken = ReferencesClause + 1,
        DataTypeNumberToken = ClobToken + 1,
        DateToken = DataTypeNumberToken + 1,
        ModifyToken = DateToken + 1,
        ToDateFunction = ModifyToken + 1,
        MonthsBetweenFunction = ToDateFunction + 1,
        MonthsBetweenToken = MonthsBetweenFunction + 1,
        LnFunction = MonthsBetweenToken + 1,
        LnToken = LnFunction + 1,
        RpadFunction = LnToken + 1,
        RpadToken = RpadFunction + 1,
        NvlFunction = RpadToken + 1,
        NvlToken = NvlFunction + 1,
        DecodeStmt = NvlToken + 1,
        DecodeToken = DecodeStmt + 1,
        FormatFunction = DecodeToken + 1,
        FormatToken = FormatFunction + 1,
        ZColumn = FormatToken + 1,
        XQueryToken = ZColumn + 1,
        XValueToken = XQueryToken + 1,
        XModifyToken = XValueToken + 1,
        XExistToken = XModifyToken + 1,
        /// <summary>
        /// The XPath members run from XPathQueryFunction 588 to XPathStmt 596, pairing each
        /// function member with a token member one above it. XQueryToken through XExistToken (584
        /// to 587) precede them.
        /// </summary>
        XPathQueryFunction = XExistToken + 1,
        XPathQueryToken = XPathQueryFunction + 1,
        XPathValueFunction = XPathQueryToken + 1,
        XPathValueToken = XPathValueFunction + 1,
        XPathModifyFunction = XPathValueToken + 1,
        XPathModifyToken = XPathModifyFunction + 1,
        XPathExistFunction = XPathModifyToken + 1,
        XPathExistToken = XPathExistFunction + 1,
        XPathStmt = XPathExistToken + 1,
        IgnoredGetDateFunction = XPathStmt + 1,
        ConvertFunction = IgnoredGetDateFunction + 1,
        DateFormat = ConvertFunction + 1,
        CastDataTypeFunction = DateFormat + 1,
        MoneyToken = CastDataTypeFunction + 1,
        LastIDToken = MoneyToken + 1,
        /// <summary>
        /// WeekOfYearToken is 603. Restriction follows at 604, and the single-line comment above it
        /// is not an XML doc block, so it does not change the value.
        /// </summary>
        WeekOfYearToken = LastIDToken + 1,
        /// Mandorverzeichnisversion
        Restriction = WeekOfYearToken + 1,
        /// <summary>
        /// UserRestriction is 605, and the restriction kinds end with TemplateRestriction at 611.
        /// The filter operand members start right after it at 612.
        /// </summary>
        UserRestriction = Restriction + 1,
        MandatorRestriction = UserRestriction + 1,
        NonMandatorRestriction = MandatorRestriction + 1,
        MandatorRestrictionUtransViews = NonMandatorRestriction + 1,
        ParentRestriction = MandatorRestrictionUtransViews + 1,
        StoreRestriction = ParentRestriction + 1,
        TemplateRestriction = StoreRestriction + 1,
        FilterFieldOperand = TemplateRestriction + 1,
        FilterLiteralOperand = FilterFieldOperand + 1,
        FilterSubselectOperand = FilterLiteralOperand + 1,
        FilterFormulaOperand = FilterSubselectOperand + 1,
        FilterAndOperation = FilterFormulaOperand + 1,
        FilterCompareOperation = FilterAndOperation + 1,
        FilterOrOperation = FilterCompareOperation + 1,
        /// <summary>
        /// FilterAndOparator (619) and FilterOrOparator (620) are separate from FilterAndOperation
        /// (616) and FilterOrOperation (618). The names are kept exactly as written, and code
        /// matching on them must use the exact spelling.
        /// </summary>
        FilterAndOparator = FilterOrOperation + 1,
        FilterOrOparator = FilterAndOparator + 1,
	    DenseRankExpr = FilterOrOparator + 1,
	    DenseRankToken = DenseRankExpr + 1,
	    OffsetFetchExpr = DenseRankToken + 1,
		/// <summary>
		/// BitwiseAndToken is 624 and BitwiseOrToken 625. These are distinct from AndToken (263),
		/// LogAndToken (272), OrToken (270) and LogOrToken (273).
		/// </summary>
		BitwiseAndToken = OffsetFetchExpr + 1,
		BitwiseOrToken = BitwiseAndToken + 1,
		BitwiseAndFunction = BitwiseOrToken + 1,
        BitwiseOrFunction = BitwiseAndFunction + 1,
		FieldNameFunction = BitwiseOrFunction + 1,
		/// <summary>
		/// TableNameFunction is the last member at 629 and has no trailing comma. To append a
		/// member, add a comma here and write the new member as TableNameFunction + 1 (630).
		/// Appending this way leaves every existing value unchanged.
		/// </summary>
		TableNameFunction = FieldNameFunction + 1
    }
}
