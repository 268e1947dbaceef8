/*
 * Exercises the framework's small helpers through their public calls and checks each result
 * against known values. The helpers covered are currency metadata, little-endian byte packing,
 * command-line parsing, URL and pipe encoding, type-name filtering, version compatibility,
 * reflection lookup, argument guards, XML serialization, list utilities, color parsing,
 * synchronous task running and SHA-256 hashing. Every test builds its own inputs. The tests share
 * no fields and need no particular order. The private types `ToOneAssembly`, `Base` and `Item`
 * serve as fixtures for the type-mapping, reflection and serializer tests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CyroTix.Framework;
using CyroTix.Framework.Colors;
using CyroTix.Framework.Currency;
using CyroTix.Framework.Serialization;
using CyroTix.Framework.TypeMapping;
using CyroTix.Framework.Util;
using CyroTix.Toolkit;
using Xunit;

namespace CyroTix.Tests.Part008
{
    public class UtilTests
    {
        [Fact]
        public void Currency_EveryMemberHasItsIsoInfo()
        {
            Assert.Equal("EUR", CurrencyHelper.GetAttribute(LHCurrencies.Euro).Code);
            var all = CurrencyHelper.AllCurrencies();
            // The enum's values must run without gaps from 151 through 169, which is 19 members,
            // and each of them must carry a three-letter code.
            Assert.Equal(Enumerable.Range(151, 19), all.Select(c => (int)c));
            Assert.All(all, c => Assert.Equal(3, CurrencyHelper.GetAttribute(c).Code.Length));
        }

        [Fact]
        public void ByteHelper_WritesLittleEndian_AndReadsBack()
        {
            var stream = new MemoryStream();
            ByteHelper.UIntToStream(0x01020304u, stream);
            var guid = Guid.NewGuid();
            ByteHelper.GuidToStream(guid, stream);
            ByteHelper.UShortToStream(0xBEEF, stream);
            var bytes = stream.ToArray();
            // Little-endian order: 0x01020304 is written with its lowest byte first, so the stream
            // starts with 4, 3, 2, 1.
            Assert.Equal(new byte[] { 4, 3, 2, 1 }, bytes.Take(4));
            Assert.Equal(0x01020304u, ByteHelper.UIntFromByteArray(bytes, 0));
            // The offsets follow the write order: the uint takes bytes 0 to 3 and the Guid bytes 4
            // to 19, so the ushort begins at 4 + 16 = 20.
            Assert.Equal(guid, ByteHelper.GuidFromByteArray(bytes, 4));
            Assert.Equal((ushort)0xBEEF, ByteHelper.UShortFromByteArray(bytes, 20));

            // The writes left the position at the end (22), so the stream is rewound before it is
            // read back.
            stream.Position = 0;
            Assert.Equal(0x01020304u, ByteHelper.UIntFromStream(stream));
            Assert.Equal(guid, ByteHelper.GuidFromStream(stream));

            var longBytes = new byte[8];
            ByteHelper.LongToByteArray(-2L, longBytes);
            Assert.Equal(-2L, ByteHelper.LongFromByteArray(longBytes));
        }

        [Fact]
        public void CommandLine_ArgumentsAreParsed()
        {
            var args = new[] { "-Server", "host", "-port", "-verbose", "-Port", "81", "-trace-" };
            // Names match without regard to case, so "server" finds "-Server".
            Assert.Equal("host", CommonString.ParseArg(args, "server", "none"));
            // The first "-port" is followed by another switch and so has no value; the later
            // "-Port 81" supplies 81.
            Assert.Equal(81, CommonString.ParseArg(args, "port", 0));
            Assert.Equal("none", CommonString.ParseArg(args, "verbose", "none")); // no value follows
            Assert.True(CommonString.ArgExist(args, "VERBOSE"));
            Assert.True(CommonString.ParseArg(args, "verbose", false));
            // A trailing '-' on a switch turns it off, which overrides the default true.
            Assert.False(CommonString.ParseArg(args, "trace", true)); // "-trace-" switches it off
            // The escape character stays in the output, and a trailing separator produces a final
            // empty element.
            Assert.Equal(new[] { "a\\,b", "c", "" }, CommonString.SplitWithEscape("a\\,b,c,", ',', '\\'));
            // An escaped escape ("\\" twice) does not protect the comma that follows it, so the
            // text still splits into two parts.
            Assert.Equal(new[] { "a\\\\", "b" }, CommonString.SplitWithEscape("a\\\\,b", ',', '\\'));
        }

        [Fact]
        public void UrlDecode_ReadsWhatTheEncodersWrite()
        {
            // A pipe message's rule name is encoded as UTF-8 bytes; a character of two bytes decodes to itself.
            Assert.Equal("0.Prüfung, ü,", CyroTix.Toolkit.PipeCommunication.PipeUtils.RuleName(CyroTix.Toolkit.PipeCommunication.PipeUtils.EncodeRule("0.Prüfung, ü,", "key", "value")));
            // The input holds a literal "%2c". The encoder must escape the '%' so that decoding
            // gives "%2c" back and not a comma.
            Assert.Equal("a%2c b,ü", CommonString.UrlDecode(CommonString.UrlEncode("a%2c b,ü")));
        }

        /// <summary>
        /// Maps every assembly whose name starts with "cyrotix." to the single name "CyroTix".
        /// Returning null leaves other assemblies, such as mscorlib, unchanged.
        /// </summary>
        private sealed class ToOneAssembly : TypeMapperAdapter
        {
            protected override string MapType(string name, string assembly)
            {
                return assembly.StartsWith("cyrotix.") ? name + ",CyroTix" : null;
            }
        }

        [Fact]
        public void TypeNames_AreFilteredAndMapped()
        {
            var name = "System.Collections.Generic.List`1[[A.B, cyrotix.framework.lib, Version=1.0.0.0, Culture=neutral]], mscorlib, Version=4.0.0.0";
            // Version and Culture parts are removed, both inside the generic argument brackets and
            // after the outer type. The assembly names themselves are kept.
            Assert.Equal("System.Collections.Generic.List`1[[A.B, cyrotix.framework.lib]], mscorlib", TypeMapperAdapter.Filter(name));
            // After mapping, the space after each comma disappears and the inner assembly becomes
            // "CyroTix".
            Assert.Equal("System.Collections.Generic.List`1[[A.B,CyroTix]],mscorlib", new ToOneAssembly().Map(name));
            // A name with no assembly part passes through unchanged.
            Assert.Equal("A.B", TypeMapperAdapter.Filter("A.B"));
        }

        [Fact]
        public void Versions_AreCompatible_WhenMajorMinorBuildMatch_RevisionOnlyBefore11()
        {
            // At major version 11 the revisions (4 and 9) may differ. At 10, the same revision gap
            // makes the versions incompatible.
            Assert.True(VersionUtil.IsCompatible(new Version(11, 2, 3, 4), new Version(11, 2, 3, 9)));
            Assert.False(VersionUtil.IsCompatible(new Version(10, 2, 3, 4), new Version(10, 2, 3, 9)));
            Assert.False(VersionUtil.IsCompatible(new Version(11, 2, 3, 4), new Version(11, 2, 4, 4)));
            // The single-argument overload checks a version against the running product, so the
            // product's own version must pass.
            Assert.True(VersionUtil.IsCompatible(VersionUtil.GetProductVersion()));
        }

        /// <summary>
        /// The only constructor takes (string, Exception), which is the exact signature the lookups
        /// below probe.
        /// </summary>
        private class Base { public Base(string s, Exception e) { } }

        [Fact]
        public void TypeUtil_FindsMembersByExactSignature()
        {
            Assert.NotNull(TypeUtil.GetConstructor(typeof(Base), new[] { typeof(string), typeof(Exception) }));
            // A derived parameter type does not match: (string, ArgumentException) finds nothing.
            Assert.Null(TypeUtil.GetConstructor(typeof(Base), new[] { typeof(string), typeof(ArgumentException) }));
            // "EURO" finds the member "Euro" when the lookup is called with these flags.
            Assert.Equal("Euro", TypeUtil.GetMember(typeof(LHCurrencies), "EURO", false, false, true).Name);
            // 151 is the first value of the currency range checked above, and 150 lies just
            // outside it.
            Assert.True(TypeUtil.IsEnumDefined(typeof(LHCurrencies), 151));
            Assert.False(TypeUtil.IsEnumDefined(typeof(LHCurrencies), 150));
        }

        [Fact]
        public void Guard_RejectsNullEmptyAndWrongTypes()
        {
            // xUnit's Assert.Throws requires the exact exception type, so each guard must throw
            // ArgumentException itself and not a subclass.
            Assert.Throws<ArgumentException>(() => Guard.NotNull("m", null));
            Assert.Throws<ArgumentException>(() => Guard.NotNullOrEmpty("m", ""));
            // An ArgumentException instance is rejected where Exception is required, so the check
            // wants the exact type.
            Assert.Throws<ArgumentException>(() => Guard.IsType("m", typeof(Exception), new ArgumentException()));
            // With several allowed types, the value 3 matches int and no exception is thrown.
            Guard.IsType("m", typeof(string), typeof(int), 3);
            Assert.Throws<ArgumentException>(() => Guard.NotEqual("m", 2, 2));
            Assert.Throws<ArgumentException>(() => Guard.NotEmpty("m", Guid.Empty));
        }

        /// <summary>
        /// Public, because XmlSerializer can only handle public types.
        /// </summary>
        public class Item
        {
            public string Name { get; set; }
        }

        [Fact]
        public void XmlSerializerCache_RoundTrips_AndSkipsByteOrderMarks()
        {
            // The generic overload and the Type overload must return the same cached serializer.
            Assert.Same(XmlSerializerCache.GetSerializer<Item>(), XmlSerializerCache.GetSerializer(typeof(Item)));
            var xml = XmlSerializerCache.Serialize(new Item { Name = "Zähler" });
            // The leading U+FEFF byte order mark must be skipped before the XML is parsed.
            Assert.True(XmlSerializerCache.CanDeserialize<Item>("\uFEFF" + xml));
            Assert.Equal("Zähler", XmlSerializerCache.Deserialize<Item>("\uFEFF" + xml).Name);
            // A different root element yields false instead of an exception.
            Assert.False(XmlSerializerCache.CanDeserialize<Item>("<Other/>"));
        }

        [Fact]
        public void ListUtils_FindIndexAndSortedCopy()
        {
            var source = new List<int> { 3, 1, 2 };
            // 2 is the position of the value 2 in { 3, 1, 2 }.
            Assert.Equal(2, source.FindIndex(x => x == 2));
            Assert.Equal(-1, source.FindIndex(x => x == 9));
            Assert.Equal(new[] { 1, 2, 3 }, source.ToSortedList((a, b) => a.CompareTo(b)));
            // ToSortedList returns a sorted copy and leaves the source order as it was.
            Assert.Equal(new[] { 3, 1, 2 }, source);
        }

        [Fact]
        public void Colors_AreParsedFromHexAndNames()
        {
            // The hex digits are read in ARGB order, so 80 is the alpha.
            var c = ColorWrapper.ParseColor("#80102030", false);
            Assert.Equal("#80102030", c.ToString());
            // Six digits carry no alpha, so the alpha defaults to FF.
            Assert.Equal("#FF102030", ColorWrapper.ParseColor("#102030", false).ToString());
            Assert.Equal("#FFFF0000", ColorWrapper.ParseColor("Red", false).ToString());
            // In the three-digit short form each digit is doubled: #123 becomes 11, 22, 33.
            Assert.Equal("#FF112233", ColorWrapper.ParseColor("#123", false).ToString());
            // Five digits match no supported form, and the call returns null.
            Assert.Null(ColorWrapper.ParseColor("#12345", false));
            Assert.Null(ColorWrapper.ParseColor("nocolor", false));
            // With the flag set, null input gives a fully transparent black instead of null.
            Assert.Equal("#00000000", ColorWrapper.ParseColor(null, true).ToString());
            Assert.Equal(c.ToString(), new ColorWrapper(c).ToString());
            // The colors are compared by their text, so an equal but separate instance still
            // counts.
            Assert.Contains(ColorWrapper.PredefinedColors, p => p.ToString() == ColorWrapper.White.ToString());
        }

        [Fact]
        public void RunSync_RunsAnUnstartedTaskOnTheCallingThread()
        {
            var thread = System.Threading.Thread.CurrentThread.ManagedThreadId;
            var task = new System.Threading.Tasks.Task<int>(() => System.Threading.Thread.CurrentThread.ManagedThreadId);
            // The task was never started, so RunSync runs it on the calling thread; the lambda
            // returns that thread's id.
            Assert.Equal(thread, TaskUtil.RunSync(task));
            // A task cannot be started twice, so on a completed task RunSync must return the
            // stored result without starting it again.
            Assert.Equal(thread, TaskUtil.RunSync(task)); // completed: the result is returned again
            var ran = false;
            TaskUtil.RunSync(new System.Threading.Tasks.Task(() => ran = true));
            Assert.True(ran);
        }

        [Fact]
        public void RunSync_WaitsForATaskThatIsAlreadyRunning()
        {
            // Both tasks block on the gate until the delayed continuation sets it about 200 ms
            // later. This way RunSync finds them already running and has to wait.
            var gate = new System.Threading.ManualResetEventSlim();
            var task = System.Threading.Tasks.Task.Run(() => { gate.Wait(); return 7; });
            var plain = System.Threading.Tasks.Task.Run(() => gate.Wait());
            System.Threading.Tasks.Task.Delay(200).ContinueWith(_ => gate.Set());

            Assert.Equal(7, TaskUtil.RunSync(task));
            TaskUtil.RunSync(plain);
            Assert.True(plain.IsCompleted);
        }

        [Fact]
        public void Sha256_TextHashIsBase64OfTheUtf8Digest()
        {
            // The cast picks the string overload; null input must produce a digest and not throw.
            Assert.Equal("47DEQpj8HBSa+/TImW+5JCeuQeRkm5NMpJWZG3hSuFU=", Sha256.Hash((string)null));
            Assert.Equal("ungWv48Bz+pBQUDeXa4iI7ADYaOWF3qctBD/YfIAFa0=", Sha256.Hash("abc"));
        }
    }
}
