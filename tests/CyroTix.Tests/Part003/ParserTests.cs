using System.IO;
using System.Linq;
using System.Text;
using CyroTix.DbLayer.Lib.Parser;
using CyroTix.DbLayer.Lib.Parser.MsSql.Generated;
using CyroTix.DbLayer.Lib.Parser.Structure;
using Xunit;

namespace CyroTix.Tests.Part003
{
    public class ParserTests
    {
        static Node Parse(string sql)
        {
            var parser = new Parser(new Scanner(new MemoryStream(Encoding.UTF8.GetBytes(sql))));
            parser.Parse();
            return parser.Structure;
        }

        [Theory]
        [InlineData("SELECT * FROM #table(2747)# WHERE #column(2747, 18545)# = @loginname AND #column(2747, 23715)# = @source")]
        [InlineData("SELECT COUNT(*) as licenseCount FROM #table(2747)# WHERE #column(2747, 23715)# = @source")]
        [InlineData("SELECT #column(126, 2938)# firstname, #column(126, 12)# as lastname FROM #table(126)# WHERE #column(126, 18545)# = @loginname")]
        [InlineData("INSERT INTO #table(2747)# (#column(2747, 5)#, #column(2747, 18545)#,#column(2747, 2938)#, CRTIMESTAMP, TIMESTEMP, G) VALUES (@licenseid, @loginname, @firstname, GETDATE(), GETDATE(), NEWID())")]
        [InlineData("SELECT TOP 1 #Column(12, 5)# FROM #Table(12)# WHERE SUBSTRING(#Column(12, 5)#, 1, 3) = 'ABC' AND ISNUMERIC(SUBSTRING(#Column(12, 5)#, 4, 2))=1 AND SUBSTRING(#Column(12, 5)#, 4, 2) NOT LIKE '%.%' AND NOT SUBSTRING(#Column(12, 5)#, 4, 2) ='-' AND LEN(#Column(12, 5)#) = 5 ORDER BY #Column(12, 5)# DESC")]
        [InlineData("SELECT MAX(CONVERT(BIGINT, CONVERT(MONEY, #Column(12, 5)#))) FROM #Table(12)# WHERE ISNUMERIC(#Column(12, 5)#) = 1 ")]
        [InlineData("UPDATE #Table(12)# SET #column(12,100001)# = isnull(#Column(12,100001)#,0) + 1 WHERE G=@f999")]
        [InlineData("DELETE FROM #Table(12)# WHERE #Column(12, 999)# = @field")]
        [InlineData("SELECT a.x, b.y AS z, [Order Date] FROM T_A a INNER JOIN T_B b ON a.G = b.PG AND b.X IS NOT NULL LEFT OUTER JOIN T_C c ON c.G = a.G WHERE a.x IN (1, 2, 3) OR (b.y BETWEEN 1 AND 5 AND NOT a.x LIKE 'a%') GROUP BY a.x, b.y HAVING COUNT(*) > 1 ORDER BY a.x ASC, b.y DESC")]
        [InlineData("SELECT DISTINCT TOP (10) x FROM (SELECT x FROM T WHERE EXISTS (SELECT 1 FROM U WHERE U.G = T.G)) sub UNION ALL SELECT y FROM V")]
        [InlineData("SELECT CASE WHEN a = 1 THEN 'x' WHEN a > 2 THEN 'y' ELSE NULL END AS c, CASE a WHEN 1 THEN 2 END FROM T")]
        [InlineData("SELECT CAST(x AS NVARCHAR(50)), DATEADD(dd, -1, GETDATE()), DATEDIFF(day, a, '2020-01-01'), YEAR(d), ROW_NUMBER() OVER (ORDER BY x) rn FROM T ORDER BY x OFFSET 10 ROWS FETCH NEXT 20 ROWS ONLY")]
        [InlineData("SELECT x FROM T LIMIT(0,10)")]
        [InlineData("SELECT N'abc', -5, a-1, (a + b) * 2 FROM T WHERE (SELECT COUNT(*) FROM U) > 0")]
        [InlineData("CREATE TABLE T_X (G UNIQUEIDENTIFIER NOT NULL PRIMARY KEY, Z INT IDENTITY(1,1) NOT NULL, N NVARCHAR(MAX) NULL DEFAULT (''), CONSTRAINT FK_X FOREIGN KEY (G) REFERENCES T_Y (G) ON DELETE CASCADE)")]
        [InlineData("DROP TABLE T_X; DROP VIEW V_X")]
        [InlineData("CREATE VIEW V_X AS SELECT a FROM T")]
        [InlineData("ALTER TABLE T_X ADD C1 INT NULL, C2 NVARCHAR(20)")]
        [InlineData("ALTER TABLE T_X NOCHECK CONSTRAINT ALL")]
        [InlineData("IF NOT EXISTS (SELECT 1 FROM T WHERE a = 1) BEGIN INSERT INTO T (a) VALUES (1); UPDATE T SET b = 2 END ELSE DELETE FROM T")]
        [InlineData("SET IDENTITY_INSERT T_X ON")]
        [InlineData("SELECT x.query('/a/b'), #ColumnValue(12, 5, @order0, 0)# FROM T x WHERE #COLUMNNAME(12, 5, 0)# >= #ColumnValue(12, 5, @order0, 0)#")]
        public void RoundTrip_GivesTheStatementBack(string sql)
        {
            Assert.Equal(sql.Trim(), Parse(sql).GenerateValue().Trim());
        }
    }
}
