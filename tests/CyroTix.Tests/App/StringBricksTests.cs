using System;
using System.IO;
using System.Linq;
using CyroTix.Process.GUI.Brick;
using CyroTix.Toolkit.Consts;
using ZalroNor;
using ZalroNor.Context.Impl;
using Xunit;

namespace CyroTix.Tests.App
{
    /// <summary>
    /// The string bricks (StringAPI, "str." in scripts): a mobile rule of the test's own copy of the demo installation
    /// through the app's rule runtime after sign-in, and the rules the bricks rest on.
    /// </summary>
    [Collection(CyroTix.Tests.Part008.UnityCollection.Name)]
    public sealed class StringBricksTests
    {
        [Fact]
        public void MobileRule_ReturnsWhatTheStringBricksMadeOfItsInput()
        {
            // Each run gets its own temporary folder, so runs never share or overwrite a copy.
            var folder = Path.Combine(Path.GetTempPath(), "cyrotix-stringbricks-" + Guid.NewGuid().ToString("N"));
            try
            {
                // The demo installation as the tests have it beside them, with the rule 0.Mobile.StringBricks added.
                foreach (var file in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "data"), "*", SearchOption.AllDirectories)
                    .Append(Path.Combine(AppContext.BaseDirectory, "installs.xml")))
                {
                    // The path relative to the tests' folder keeps the data/ layout beside
                    // installs.xml in the copy.
                    var copy = Path.Combine(folder, Path.GetRelativePath(AppContext.BaseDirectory, file));
                    Directory.CreateDirectory(Path.GetDirectoryName(copy));
                    File.Copy(file, copy);
                }
                // The rule's script goes only into the copy; the demo installation beside the
                // tests stays unchanged.
                File.Copy(Path.Combine(AppContext.BaseDirectory, "App", "StringBricks.script"),
                    Path.Combine(folder, "data", "DEMO", "Packages", "0", "Process", "Mobile", "Custom", "StringBricks.script"));

                using (var app = new DemoApp(Path.Combine(folder, "installs.xml")))
                {
                    app.SignIn();

                    var result = AppRuntimeFactory.Instance().ExecuteBaseOrSubRule("0.Mobile.StringBricks", new DictionaryAppContext(),
                        "text", "G-001 Kreiselpumpe Halle 1", "since", new DateTime(2024, 3, 5));

                    // For the text "G-001 Kreiselpumpe Halle 1" the rule returns five values
                    // joined by "|": "G-001", "Kreiselpumpe Halle 1", "001", the upper-cased words
                    // joined by commas, and "True".
                    Assert.Equal("G-001|Kreiselpumpe Halle 1|001|G-001,KREISELPUMPE,HALLE,1|True", result);
                }
            }
            finally
            {
                // Only a failing cleanup is ignored, so it cannot hide the test's own result.
                try { Directory.Delete(folder, true); } catch (IOException) { }
            }
        }

        [Fact]
        public void CutsPastTheEnd_RegexMatches_AndFormatWithArguments()
        {
            var str = StringAPI.Instance;

            // Cuts longer than the string return what there is: 10 characters from the left of
            // "G-001" give "G-001".
            Assert.Equal("G-001", str.Left(null, "G-001", 10));
            // The start position counts from 1: position 3 of "G-001" is the first "0", which
            // gives "001". A length of 0 takes everything to the end, and a start past the end
            // gives "".
            Assert.Equal("001", str.Mid(null, "G-001", 3, 10));
            Assert.Equal("001", str.Mid(null, "G-001", 3, 0));
            Assert.Equal("", str.Mid(null, "G-001", 9, 2));
            Assert.Equal("G-001", str.Right(null, "G-001", 10));
            Assert.Equal("", str.StringTrim(null, "G-001", 3, 3));

            // Matching ignores case: "w-002" matches "W-[0-9]+".
            Assert.True(str.MatchRegex(null, "Wartung w-002", "W-[0-9]+"));
            Assert.False(str.MatchRegex(null, "Wartung", "W-[0-9]+"));
            // Index 1 gives the captured group, index 2 the whole match, and no match gives null.
            Assert.Equal("002", str.RegexMatchResult(null, "Wartung W-002", "W-([0-9]+)", 1));
            Assert.Equal("W-002", str.RegexMatchResult(null, "Wartung W-002", "W-([0-9]+)", 2));
            Assert.Null(str.RegexMatchResult(null, "Wartung", "W-([0-9]+)", 0));

            Assert.Equal("G-001 hat 2 Wartungen", str.Format(null, "{0} hat {1} Wartungen", "G-001", 2));
            // The value stays out of the command text: {0} becomes @0 and "O'Neil" is kept
            // unchanged as that parameter's argument.
            var sql = str.FormatSqlWithParams(null, "SELECT 1 FROM T WHERE C = {0}", "O'Neil");
            Assert.Equal("SELECT 1 FROM T WHERE C = @0", str.GetSqlCommandString(null, sql));
            Assert.Equal("O'Neil", str.GetSqlStringArgument(null, sql, "@0"));
            // Only SafeSqlValue doubles the quote.
            Assert.Equal("O''Neil", str.SafeSqlValue(null, "O'Neil"));
        }

        [Fact]
        public void DatesCompareByDay_AndRuleExceptionListsKeepTheirErrors()
        {
            var str = StringAPI.Instance;
            var morning = new DateTime(2024, 3, 5, 8, 0, 0);
            var evening = new DateTime(2024, 3, 5, 18, 0, 0);

            // Dates compare by day only: 8:00 and 18:00 on the same day are equal, and the later
            // time is not greater.
            Assert.True(str.DateEqual(null, morning, evening));
            Assert.False(str.DateGreater(null, evening, morning));
            Assert.True(str.DateGreater(null, morning.AddDays(1), evening));
            // A null date is never greater.
            Assert.False(str.DateGreater(null, null, morning));
            Assert.True(str.DateTimeGreaterThan(null, evening, morning));
            // From the next morning back to the evening before is -1 day, although only 14 hours
            // lie between them.
            Assert.Equal(-1, str.DateDiff(null, morning.AddDays(1), evening));

            var env = new DictionaryAppContext();
            // Every exception created with this context carries the rule name stored here.
            env.Add("0.Mobile.Custom.Check", RuleArgNames.RuleName);
            // The null between the two errors is dropped from the list: two exceptions remain, in
            // their order.
            var errors = str.CreateRuleExceptionList(env, str.CreateRuleException2(env, 10001, "Kein Gerät"), null,
                str.CreateRuleException2(env, 10002, "Keine Wartung"));

            Assert.Equal(new[] { 10001, 10002 }, errors.Select(e => str.GetSysErrorNumber(env, e)));
            Assert.Equal(new[] { "Kein Gerät", "Keine Wartung" }, errors.Select(e => e.Message));
            Assert.All(errors, e => Assert.Equal("0.Mobile.Custom.Check", e.RuleName));
            // Null counts as an empty rule exception.
            Assert.True(str.IsRuleExceptionEmpty(env, null));
            Assert.False(str.IsRuleExceptionEmpty(env, str.CreateRuleException(env, 10003, "Abbruch")));
        }
    }
}
