using System;
using System.Collections.Generic;
using CyroTix.Db.Connectionlib.SQL;
using Xunit;

namespace CyroTix.Tests.Part002
{
    public class StatementTests
    {
        [Fact]
        public void MultiInsert_NumbersEachRowsParameters()
        {
            // Each row dictionary becomes one bracketed value list, with the row index appended to
            // each parameter name: @a becomes @a0 and @a1.
            var stmt = new Statement("INSERT INTO T (A, B) VALUES ", new List<Dictionary<string, object>>
            {
                new Dictionary<string, object> { { "@a", 1 }, { "@b", "x" } },
                new Dictionary<string, object> { { "@a", 2 }, { "@b", "y" } }
            });

            Assert.Equal("INSERT INTO T (A, B) VALUES (@a0, @b0), (@a1, @b1)", stmt.Sql);
            Assert.Equal(new Dictionary<string, object> { { "@a0", 1 }, { "@b0", "x" }, { "@a1", 2 }, { "@b1", "y" } }, stmt.Parameter);
        }

        [Fact]
        public void HumanReadableSql_QuotesAndEscapesTheValues()
        {
            var stmt = new Statement("SELECT * FROM T WHERE A = @a AND B = @b AND C = @c AND D = @d", null,
                new SqlArg("@a", "O'Neil"), new SqlArg("@b", null), new SqlArg("@c", new DateTime(2024, 5, 6, 7, 8, 9)), new SqlArg("@d", 42));

            // ToString inlines the values for reading: single quotes are doubled, null becomes
            // NULL, the date is written as '2024-05-06 07:08:09', and numbers stay bare.
            Assert.Equal("SELECT * FROM T WHERE A = 'O''Neil' AND B = NULL AND C = '2024-05-06 07:08:09' AND D = 42", stmt.ToString());
        }
    }
}
