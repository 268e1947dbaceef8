/*
 * Tests the SQL parser and the layers built on its Node tree. ParserTests parse text through
 * Scanner and Parser, then check that GenerateValue gives the statement back, how the tree is
 * shaped and how ParserError messages are laid out. RestrictsTests check how AddRestrictions
 * rewrites a statement to restrict a table. DbLayerTransformTests check the rewrites
 * DbLayer.Transform applies for MsSql and Oracle, along with WHERE extension, splitting a buffer
 * into statements, meta-function errors and InsertStmtTransformer. Meta expressions such as
 * #column(2747, 18545)# are parsed as part of the grammar.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using CyroTix.DbLayer.Lib.Layer;
using CyroTix.DbLayer.Lib.Parser;
using CyroTix.DbLayer.Lib.Parser.MsSql.Generated;
using CyroTix.DbLayer.Lib.Parser.Structure;
using CyroTix.DbLayer.Lib.Restricts;
using CyroTix.DbLayer.Lib.Transformer.MetaInformationTransformer;
using CyroTix.Framework;
using Xunit;

namespace CyroTix.Tests.Part003
{
    public class ParserTests
    {
        /// <summary>
        /// Encodes the text as UTF-8 for the Scanner, runs the parser and returns the root of its
        /// tree. A syntax error throws ParserError from here.
        /// </summary>
        static Node Parse(string sql)
        {
            var parser = new Parser(new Scanner(new MemoryStream(Encoding.UTF8.GetBytes(sql))));
            parser.Parse();
            return parser.Structure;
        }

        /// <summary>
        /// Each statement must come back verbatim: keyword case, #Column as against #column,
        /// "12,100001" without a space, the doubled quote in N'a''b', XML methods, joins,
        /// sub-selects, CASE, window functions, paging, DDL, several statements split by ";" and
        /// IF/BEGIN/END blocks.
        /// </summary>
        [Theory]
        [InlineData("SELECT * FROM #table(2747)# WHERE #column(2747, 18545)# = @loginname AND #column(2747, 23715)# = @source")]
        [InlineData("SELECT #column(126, 2938)# firstname, #column(126, 12)# as lastname, COUNT(*) as n FROM #table(126)# WHERE #column(126, 18545)# = @loginname")]
        [InlineData("INSERT INTO #table(2747)# (#column(2747, 5)#, #column(2747, 18545)#, CRTIMESTAMP, G) VALUES (@licenseid, @loginname, GETDATE(), NEWID())")]
        [InlineData("SELECT TOP 1 #Column(12, 5)# FROM #Table(12)# WHERE SUBSTRING(#Column(12, 5)#, 1, 3) = 'ABC' AND ISNUMERIC(SUBSTRING(#Column(12, 5)#, 4, 2))=1 AND SUBSTRING(#Column(12, 5)#, 4, 2) NOT LIKE '%.%' AND NOT LEN(#Column(12, 5)#) = 5 ORDER BY #Column(12, 5)# DESC")]
        [InlineData("SELECT MAX(CONVERT(BIGINT, CONVERT(MONEY, #Column(12, 5)#))) FROM #Table(12)# WHERE ISNUMERIC(#Column(12, 5)#) = 1")]
        [InlineData("UPDATE #Table(12)# SET #column(12,100001)# = isnull(#Column(12,100001)#,0) + 1, X = N'a''b' WHERE G=@f999")]
        [InlineData("UPDATE T_SET SET SETTINGS.modify('delete /a/b') WHERE SETTINGS.value('(/a/@t)[1]','nvarchar(max)') = 'x'")]
        [InlineData("DELETE FROM #Table(12)# WHERE #Column(12, 999)# = @field")]
        [InlineData("SELECT a.x, b.y AS z, [Order Date] FROM T_A a INNER JOIN T_B b ON a.G = b.PG AND b.X IS NOT NULL LEFT OUTER JOIN T_C c ON c.G = a.G WHERE a.x IN (1, 2, 3) OR (b.y BETWEEN 1 AND 5 AND NOT a.x LIKE 'a%') GROUP BY a.x, b.y HAVING COUNT(*) > 1 ORDER BY a.x ASC, b.y DESC")]
        [InlineData("SELECT DISTINCT TOP (10) x FROM (SELECT x FROM T WHERE EXISTS (SELECT 1 FROM U WHERE U.G = T.G)) sub UNION ALL SELECT y FROM V WHERE y NOT IN (SELECT y FROM W)")]
        [InlineData("SELECT CASE WHEN a = 1 THEN 'x' WHEN a > 2 THEN 'y' ELSE NULL END AS c, CASE a WHEN 1 THEN 2 END FROM T")]
        [InlineData("SELECT CAST(x AS NVARCHAR(50)), DATEADD(dd, -1, GETDATE()), DATEDIFF(day, a, '2020-01-01'), ROW_NUMBER() OVER (ORDER BY x) rn, a-1, (a + b) * 2 FROM T ORDER BY x OFFSET 10 ROWS FETCH NEXT 20 ROWS ONLY")]
        [InlineData("SELECT x FROM T LIMIT(0,10)")]
        [InlineData("CREATE TABLE T_X (G UNIQUEIDENTIFIER NOT NULL PRIMARY KEY, Z INT IDENTITY(1,1) NOT NULL, N NVARCHAR(MAX) NULL DEFAULT (''), CONSTRAINT FK_X FOREIGN KEY (G) REFERENCES T_Y (G) ON DELETE CASCADE)")]
        [InlineData("CREATE VIEW V_X AS SELECT a FROM T; DROP TABLE T_X; DROP VIEW V_X")]
        [InlineData("ALTER TABLE T_X ADD C1 INT NULL, C2 NVARCHAR(20)")]
        [InlineData("IF NOT EXISTS (SELECT 1 FROM T WHERE a = 1) BEGIN INSERT INTO T (a) VALUES (1); UPDATE T SET b = 2 END ELSE DELETE FROM T")]
        [InlineData("SET IDENTITY_INSERT T_X ON")]
        public void RoundTrip_GivesTheStatementBack(string sql)
        {
            // Only surrounding whitespace is ignored; everything inside has to match.
            Assert.Equal(sql, Parse(sql).GenerateValue().Trim());
        }

        [Fact]
        public void LineBreaksBetweenTokens_BecomeSpaces()
        {
            // "\n", "\r\n" and "\t" between tokens each become one space. There is no Trim here,
            // so no outer whitespace may appear either.
            Assert.Equal("SELECT a FROM T WHERE b = 1", Parse("SELECT a\nFROM T\r\nWHERE\tb = 1").GenerateValue());
        }

        [Fact]
        public void Tree_HasTheShapeTheTransformersRead()
        {
            var root = Parse("SELECT t.a AS x FROM T_A t WHERE #Column(12, 5)# = @p ORDER BY x DESC");
            // One SQLStmt node per statement.
            var stmts = root.GetNodes(NodeIdent.SQLStmt);
            Assert.Single(stmts);
            var select = stmts[0].GetChild(NodeIdent.SelectStmt);
            // TableName sits under FromExpr → TblExpr, and the alias is its sibling rather than
            // its child.
            var tableName = select.GetChild(NodeIdent.FromExpr).GetChild(NodeIdent.TblExpr).GetChild(NodeIdent.TableName);
            Assert.Equal("T_A", tableName.GetChild(NodeIdent.IdentToken).Value);
            Assert.NotNull(tableName.GetSibling(NodeIdent.TableAlias));
            Assert.Equal("x", select.GetChild(NodeIdent.FieldExprList).GetChild(NodeIdent.FieldExpr).GetChild(NodeIdent.ColumnAlias).GenerateValue().Trim());
            Assert.NotNull(select.GetChild(NodeIdent.WhereExpr));
            var orderBy = select.GetChild(NodeIdent.OrderByExpr);
            // The indexer gives children by position, so the ORDER BY token comes before the sort
            // expressions.
            Assert.Equal(NodeIdent.OrderByToken, orderBy[0].Ident);
            Assert.Single(orderBy.GetNodes(NodeIdent.DescToken));

            // SqlFunction reads the meta expression: the name as written ("Column") and the
            // arguments as strings.
            var function = new SqlFunction(root.GetDescendant(NodeIdent.LHSQLExpr));
            Assert.Equal("Column", function.Name);
            Assert.Equal(new[] { "12", "5" }, function.Arguments);
        }

        /// <summary>
        /// Columns are 1-based. "SELECT " takes 7 characters, so the misplaced FROM starts at col
        /// 8. The unclosed "IN (1, 2" statement is 32 characters long, so the error sits at col 33,
        /// just past its end.
        /// </summary>
        [Theory]
        [InlineData("SELECT FROM T", "invalid FieldExpr", 8)]
        [InlineData("UPDATE T x = 1", "\"set\" expected", 12)]
        [InlineData("SELECT a FROM T WHERE b IN (1, 2", "\")\" expected", 33)]
        [InlineData("GRANT ALL", "invalid SQLStmt", 1)]
        public void SyntaxError_ThrowsParserErrorWithTheExpectation(string sql, string message, int col)
        {
            var error = Assert.Throws<ParserError>(() => Parse(sql));
            var lines = error.Message.Replace("\r", "").Split('\n');
            Assert.Equal("Error while parsing SQL-Statement in line 1 col " + col + ":", lines[0]);
            Assert.Equal(sql, lines[2]);
            Assert.Equal(message, lines[4]);
        }
    }

    /// <summary>
    /// AddRestrictions replaces a matching table reference with "(SELECT * FROM T_A T_A_RESTR WHERE
    /// …)", aliased with the table's own alias or, failing that, its name. Other tables, including
    /// those in nested sub-selects, are left alone.
    /// </summary>
    public class RestrictsTests
    {
        [Fact]
        public void AddRestrictions_WrapsTheRestrictedTableInASubSelect()
        {
            // The value is written into the SQL unquoted, as "M = 5".
            var restrict = new RestrictInfo { TableName = "T_A", ColumnName = "M", ResOperator = "=", Value = "5", SingleDbRestriction = "" };
            var sql = new CyroTix.DbLayer.Lib.Restricts.Restricts().AddRestrictions("SELECT * FROM T_A WHERE x = 1 AND y IN (SELECT y FROM T_B)", new List<RestrictInfo> { restrict });
            Assert.Equal("SELECT * FROM (SELECT * FROM T_A T_A_RESTR WHERE M = 5) T_A WHERE x = 1 AND y IN (SELECT y FROM T_B)", sql);
        }

        [Fact]
        public void AddRestrictions_KeepsTheTablesOwnAlias_AndMatchesTheNameInAnyCase()
        {
            var restrict = new RestrictInfo { TableName = "T_A", ColumnName = "M", ResOperator = "=", Value = "5", SingleDbRestriction = "" };
            // The lower-case "t_a" still matches. The sub-select uses the name from RestrictInfo,
            // and the alias "a" is kept outside it.
            var sql = new CyroTix.DbLayer.Lib.Restricts.Restricts().AddRestrictions("SELECT a.x FROM t_a a WHERE a.x = 1", new List<RestrictInfo> { restrict });
            Assert.Equal("SELECT a.x FROM (SELECT * FROM T_A T_A_RESTR WHERE M = 5) a WHERE a.x = 1", sql);
        }

        [Fact]
        public void AddRestrictions_AndsTwoRestrictionsOfOneTable()
        {
            var onM = new RestrictInfo { TableName = "T_A", ColumnName = "M", ResOperator = "=", Value = "5", SingleDbRestriction = "" };
            var onN = new RestrictInfo { TableName = "T_A", ColumnName = "N", ResOperator = "<", Value = "6", SingleDbRestriction = "" };
            var sql = new CyroTix.DbLayer.Lib.Restricts.Restricts().AddRestrictions("SELECT * FROM T_A", new List<RestrictInfo> { onM, onN });
            // With two restrictions, each condition is put in parentheses and they are joined with
            // AND.
            Assert.Equal("SELECT * FROM (SELECT * FROM T_A T_A_RESTR WHERE (M = 5) AND (N < 6)) T_A", sql);
        }

        [Fact]
        public void AddRestrictions_PassesSyntaxErrorsOn()
        {
            // The statement is parsed even when there are no restrictions, so a syntax error
            // surfaces as ParserError.
            Assert.Throws<ParserError>(() => new CyroTix.DbLayer.Lib.Restricts.Restricts().AddRestrictions("SELECT * FROM", new List<RestrictInfo>()));
        }
    }

    public class DbLayerTransformTests
    {
        /// <summary>
        /// Both layers share a name and database and differ only in DbTypes.
        /// </summary>
        static readonly DbLayer.Lib.Layer.DbLayer Layer = new DbLayer.Lib.Layer.DbLayer("part003-tests", DbTypes.MsSql, "db");
        static readonly DbLayer.Lib.Layer.DbLayer OracleLayer = new DbLayer.Lib.Layer.DbLayer("part003-tests", DbTypes.Oracle, "db");

        [Fact]
        public void Transform_MarksStringLiteralsUnicode()
        {
            // A plain literal gets the N prefix, and one that already has it is left unchanged.
            Assert.Equal("UPDATE T SET x = N'y', z = N'w' WHERE G = @g", Layer.Transform("UPDATE T SET x = 'y', z = N'w' WHERE G = @g"));
        }

        [Fact]
        public void Transform_TurnsLimitIntoRowNumberPaging()
        {
            // LIMIT(10,20) takes the first number as the starting row and the second as the count:
            // TOP(20) of the rows with rowNumber >= 10. Only the start and a middle part are
            // checked, because the ORDER BY inside is not fixed here.
            var sql = Layer.Transform("SELECT a FROM T ORDER BY a LIMIT(10,20)");
            Assert.StartsWith("SELECT TOP(20) * FROM (SELECT ROW_NUMBER() OVER (ORDER BY", sql);
            // The inner select also gains the column T.Z, with each column given a bracketed
            // alias.
            Assert.Contains("FROM (SELECT a  [a] , T.Z [T.Z] FROM T ) rownumber) topalias WHERE rowNumber >= 10 ORDER BY rowNumber ASC", sql);
        }

        [Fact]
        public void AddToWhereExpr_AddsAWhereOrExtendsIt()
        {
            // Without a WHERE, one is added. With one, the new condition is appended after the old
            // one with AND.
            Assert.Equal("SELECT a FROM T WHERE b = 1", Layer.AddToWhereExpr("SELECT a FROM T", "b = 1").Trim());
            Assert.Equal("SELECT a FROM T WHERE c = 2 AND b = 1", Layer.AddToWhereExpr("SELECT a FROM T WHERE c = 2", "b = 1"));
        }

        [Fact]
        public void TransformSqlStmtsFromBuffer_SplitsStatementsOnLines()
        {
            // Newlines separate the statements, a trailing ";" is dropped, and each statement is
            // transformed, so 'x' becomes N'x'.
            var stmts = Layer.TransformSqlStmtsFromBuffer("UPDATE T SET a = 'x'\nDELETE FROM U;\nINSERT INTO V (a) VALUES (1)");
            Assert.Equal(new[] { "UPDATE T SET a = N'x'", "DELETE FROM U", "INSERT INTO V (a) VALUES (1)" },
                stmts.Select(s => s.GenerateValue().Trim()).ToArray());
        }

        [Fact]
        public void UnknownMetaFunction_Throws()
        {
            // "Nope" is not a known meta function, so the transform throws.
            Assert.Throws<MetaInformationException>(() => Layer.Transform("SELECT #Nope(1)# FROM T"));
        }

        /// <summary>
        /// Oracle reads dates stored as 'yyyy.MM.dd' through TO_DATE. Adding 3 years becomes
        /// ADD_MONTHS by 3*12, and DATEDIFF becomes MONTHS_BETWEEN with its operands swapped (F2
        /// first). The expected strings keep the generator's spacing, such as no space before FROM.
        /// </summary>
        [Theory]
        [InlineData("SELECT DATEADD(day, 5, F1) FROM T", "SELECT TO_CHAR(TO_DATE(F1,'yyyy.MM.dd')+(5))FROM T")]
        [InlineData("SELECT DATEADD(year, 3, F1) FROM T", "SELECT TO_CHAR(ADD_MONTHS(TO_DATE(F1,'yyyy.MM.dd'),3*12),'yyyy.MM.dd')FROM T")]
        [InlineData("SELECT DATEDIFF(month, F1, F2) FROM T", "SELECT MONTHS_BETWEEN(TO_DATE(F2,'yyyy.MM.dd'),TO_DATE(F1,'yyyy.MM.dd'))FROM T")]
        [InlineData("SELECT DATENAME(day, F1) FROM T", "SELECT EXTRACT(DAY FROM TO_DATE(F1,'yyyy.MM.dd'))FROM T")]
        [InlineData("SELECT DATENAME(weekday, F1) FROM T", "SELECT TO_CHAR(TO_DATE(F1,'yyyy.MM.dd'),'DAY')FROM T")]
        [InlineData("SELECT DATENAME(quarter, F1) FROM T", "SELECT TO_CHAR(TO_DATE(F1,'yyyy.MM.dd'),'Q')FROM T")]
        [InlineData("SELECT YEAR(F1) FROM T", "SELECT EXTRACT( YEAR  FROM F1) FROM T")]
        public void Transform_Oracle_WritesDateFunctionsInOracleForm(string sql, string oracle)
        {
            Assert.Equal(oracle, OracleLayer.Transform(sql));
        }

        [Fact]
        public void Transform_Oracle_LimitsByRowNum()
        {
            // TOP n becomes "ROWNUM <= n". With an existing WHERE, the old condition is put in
            // parentheses so that its OR does not swallow the limit.
            Assert.Equal("SELECT * FROM T WHERE ROWNUM <= 5", OracleLayer.Transform("SELECT TOP 5 * FROM T"));
            Assert.Equal("SELECT 1 FROM T WHERE ROWNUM <= 1", OracleLayer.Transform("SELECT TOP 1 1 FROM T"));
            Assert.Equal("SELECT a, b FROM T WHERE (a = 1 OR b = 2) AND  ROWNUM <= 5", OracleLayer.Transform("SELECT TOP 5 a, b FROM T WHERE a = 1 OR b = 2"));
            // LIMIT(11,10) gives myRowNum BETWEEN 11 AND GREATEST(11, 1) + 10 - 1, which is 20, so
            // rows 11 to 20.
            Assert.Equal("SELECT * FROM (SELECT ROWNUM myRowNum, a  FROM (SELECT * FROM T )) WHERE myRowNum BETWEEN 11 AND GREATEST(11, 1) + 10 - 1",
                OracleLayer.Transform("SELECT a FROM T LIMIT(11,10)"));
        }

        [Fact]
        public void InsertStmtTransformer_DropsColumnsWithoutDefinition_AndTheirValues()
        {
            // #Column(999999, 1)# has no definition, so the transformer removes that column and
            // the value at the same position (2), keeping 1 and 3.
            var tree = DbTransformChain.GenerateTransInfo("INSERT INTO T (a, #Column(999999, 1)#, b) VALUES (1, 2, 3)", true);
            new InsertStmtTransformer().Transform(tree, null);
            Assert.Equal("INSERT INTO T (a, b) VALUES (1, 3)", tree.GenerateValue());
        }
    }
}
