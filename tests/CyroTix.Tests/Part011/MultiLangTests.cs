/*
 * Tests multilingual text: id lookup in the cached language tables, language codes and numbers,
 * field-id offsets per language, loading static and text-file tables, and strings that hold one
 * text per language. `Tokens.BindGerman` binds a German user token to the thread, registering
 * culture settings first if none are registered. Tests that depend on the token's main language
 * run inside that binding. The lookup tests load a cached table for Armenian before each call.
 */
using System.Collections.Generic;
using CyroTix.Framework.Session;
using CyroTix.Framework.Unity;
using CyroTix.Multilang.StaticCache;
using CyroTix.MultiLang;
using Unity;
using Xunit;

namespace CyroTix.Tests.Part011
{
    /// <summary>
    /// BindGerman returns a binding that the callers dispose with using, so the token only stays on
    /// the thread for that block.
    /// </summary>
    internal static class Tokens
    {
        /// <summary>A German token bound to the thread, with the culture settings the app's start registers.</summary>
        public static SecurityTokenThreadBinding BindGerman()
        {
            // Registers the culture settings only when none are present, so an existing
            // registration in the shared container is not replaced.
            if (!UnityBase.Container.IsRegistered<ICultureSettings>())
                UnityBase.Container.RegisterType<ICultureSettings, IgnoreCultureSettings>();
            return new SecurityTokenThreadBinding(new SecurityToken("tester", "de-DE", "DEF", TokenSource.System, TokenType.User, "de"));
        }
    }

    public class LangTextTests
    {
        // Armenian is used so no other test shares this language's cached table.
        private static void LoadTable()
        {
            // Ids 1, 5 and 7 have entries. The gaps (such as 3) and unknown ids (such as 9999)
            // exercise the fallbacks below.
            LangCache.Instance(LHLangs.Armenian, new SortedDictionary<int, string> { { 1, "x" }, { 5, "Save" }, { 7, "File @1 has @2 lines~End" } });
        }

        [Fact]
        public void T_TakesTheTableEntryForTheId()
        {
            LoadTable();
            // The number before '#' is the table id: 5 gives "Save" and the German text after the
            // hash is ignored.
            Assert.Equal("Save", LangHelper.T(LHLangs.Armenian, "5#Speichern"));
        }

        [Fact]
        public void T_FallsBackToTheTextAfterTheHash_ForAGapInTheTable()
        {
            LoadTable();
            // Id 3 has no entry, so the text after the hash is used.
            Assert.Equal("Laden", LangHelper.T(LHLangs.Armenian, "3#Laden"));
        }

        [Fact]
        public void T_ReplacesNumberedPlaceholdersAndTilde()
        {
            LoadTable();
            // Id 7's table text is used: @1 becomes "a.txt", @2 becomes 3, and '~' becomes a CR LF
            // line break.
            Assert.Equal("File a.txt has 3 lines\r\nEnd", LangHelper.T(LHLangs.Armenian, "7#Datei @1 hat @2 Zeilen", "a.txt", 3));
        }

        [Fact]
        public void T_KeepsTextWithoutNumericId_AndRawTextForIdZero()
        {
            // Text before '#' that is not a number counts as no id, and the whole string is
            // returned.
            Assert.Equal("Kein#Id", LangHelper.T(LHLangs.Armenian, "Kein#Id"));
            // Id 0 returns the input as it is, with the '~' left unreplaced.
            Assert.Equal("0#Roh~", LangHelper.T(LHLangs.Armenian, "0#Roh~"));
        }

        [Fact]
        public void T_ReturnsUnformattedText_WhenFormatFails()
        {
            // The braces make formatting fail, so the fallback text is returned with @1 still in
            // place.
            Assert.Equal("Wert @1 {x}", LangHelper.T(LHLangs.Armenian, "9999#Wert @1 {x}", 5));
        }
    }

    public class LangHelperTests
    {
        [Fact]
        public void TwoLetterCodes_RoundTripForEveryLanguage()
        {
            foreach (var lang in LangHelper.AllLanguages)
                Assert.Equal(lang, LangHelper.FromString(LangHelper.ToString(lang)));
            // Codes match without regard to case, and the region after the two letters is ignored.
            Assert.Equal(LHLangs.German, LangHelper.FromString("DE-at"));
            // An unknown code falls back to Default.
            Assert.Equal(LHLangs.Default, LangHelper.FromString("xx"));
        }

        [Fact]
        public void LangNumbers_AreTheInverseOfLangFromNo()
        {
            foreach (var lang in LangHelper.AllLanguages)
                Assert.Equal(lang, LHLang.LangFromNo(LHLang.GetLangNo(lang)));
            Assert.Equal("030", LHLang.GetLangNo(LHLangs.Japanese));
            // A number with no language gives Default.
            Assert.Equal(LHLangs.Default, LHLang.LangFromNo("021"));
        }

        [Fact]
        public void FieldIdOffsets_FollowTheTokensMainLanguage()
        {
            using (Tokens.BindGerman())
            {
                // With German as the main language, "de" leaves the field id unchanged, and "en"
                // adds 2000000 (15 becomes 2000015).
                Assert.Equal(15, LangHelper.GetFIdFromLang("de", 15));
                Assert.Equal(2000015, LangHelper.GetFIdFromLang("en", 15));
                // GetLangFromFId is the inverse of that offset.
                Assert.Equal("en", LangHelper.GetLangFromFId(2000015, 15));
                Assert.Equal("de", LangHelper.GetLangFromFId(15, 15));
                Assert.Equal("", LHLang.GetLangNo("de"));
            }
        }

        [Fact]
        public void StaticTables_MapEachLanguageToItsOwnTable()
        {
            var factory = new StaticLangCacheFactory();
            // Assert.Same requires the factory to hand out the static array itself, not a copy.
            Assert.Same(StaticLangCacheHR.Entries, factory.ReadLangCache(LHLangs.Croatian));
            Assert.Same(StaticLangCacheCS.Entries, factory.ReadLangCache(LHLangs.Czech));
            Assert.Empty(factory.ReadLangCache(LHLangs.Default));
        }

        [Fact]
        public void ParseLang_PlacesTextsAtTheirIds_AndSkipsLinesWithoutHash()
        {
            // Each text lands at the index of its id, whatever the line order. Index 0 stays
            // empty, and the line "ohne" has no '#' and is skipped. The highest id, 3, gives a
            // length of 4.
            var entries = FileLangCacheFactory.ParseLang("1#a\r\n3#c\r\nohne\r\n2#b");
            Assert.Equal(new[] { "", "a", "b", "c" }, entries);
        }

        [Fact]
        public void ParseLang_ReadsFilesWithNewlineOnlyLineEndings()
        {
            // Bare LF line endings split the same way, and the trailing newline adds no entry.
            Assert.Equal(new[] { "", "a", "b" }, FileLangCacheFactory.ParseLang("1#a\n2#b\n"));
        }
    }

    public class MultiLangStringTests
    {
        private enum Colour
        {
            /// <summary>
            /// Id 9998 is not in the Armenian table, so the text after the hash is the value that
            /// comes back.
            /// </summary>
            [Lang("9998#Rot")] Red,
            /// <summary>
            /// Without an attribute the enum member's name is used.
            /// </summary>
            Green,
        }

        [Fact]
        public void ToString_BracketsTheMainLanguageText_WhenTheLanguageIsEmpty()
        {
            using (Tokens.BindGerman())
            {
                var mls = new MultiLangString();
                mls[LHLangs.German] = "Haus";
                mls[LHLangs.English] = "House";
                Assert.Equal("House", mls.ToString(LHLangs.English));
                // French has no text. With the flag set, the main language's text (German from the
                // bound token) is returned in brackets; without the flag the result is empty.
                Assert.Equal("[Haus]", mls.ToString(LHLangs.French, true));
                Assert.Equal("", mls.ToString(LHLangs.French));
                // Get() returns the main language's text.
                Assert.Equal("Haus", mls.Get());
            }
        }

        [Fact]
        public void EmptyIfNull_SetsUnsetLanguagesToEmptyText()
        {
            var mls = new MultiLangString();
            mls.EmptyIfNull();
            Assert.Equal("", mls[LHLangs.English]);
        }

        [Fact]
        public void LangEntryString_TakesTheIdBeforeTheHash()
        {
            // Only the part before the first '#' is read as the id; the rest is ignored.
            Assert.Equal(42, MultiLangStringLangId.CreateLangEntryStringFromLangEntry("42#a#b").LangDbEntry);
            // Text without a '#' is rejected with ArgumentException.
            Assert.Throws<System.ArgumentException>(() => MultiLangStringLangId.CreateLangEntryStringFromLangEntry("ohne"));
        }

        [Fact]
        public void EnumLangAttribute_GivesTheTextOrTheName()
        {
            Assert.Equal("Rot", LangAttribute.ConvertEnumAttrToLang(Colour.Red, null));
            Assert.Equal("Green", LangAttribute.ConvertEnumAttrToLang(Colour.Green, null));
        }
    }
}
