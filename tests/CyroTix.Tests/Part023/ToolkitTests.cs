/*
 * Tests the toolkit helpers on their own, with no server: password hashes, version comparison,
 * type-name printing and reflection lookups, the DataTable surrogate, the lifetime cache, the app
 * counters, file stores and the cached and non-cached file-system layers, the named-pipe server
 * and client, the interval type, and XML serialization of a sorted list. Each test builds its own
 * objects. Tests that write to disk work in a folder named with a fresh GUID and delete it in
 * finally, so repeated or parallel runs do not collide. The private types Overloads, Marks,
 * RecordingChanges and Holder exist only as inputs to these tests.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using CyroTix.Toolkit.Cache;
using CyroTix.Toolkit.DB;
using CyroTix.Toolkit.Exceptions;
using CyroTix.Toolkit.Extension;
using CyroTix.Toolkit.FileStore;
using CyroTix.Toolkit.IO;
using CyroTix.Toolkit.IO.Cached;
using CyroTix.Toolkit.IO.NonCached;
using CyroTix.Toolkit.LifetimeCache;
using CyroTix.Toolkit.Lists;
using CyroTix.Toolkit.PipeCommunication;
using CyroTix.Toolkit.Serialization;
using CyroTix.Toolkit.Server;
using CyroTix.Toolkit.Util.Performance;
using System.Xml.Serialization;
using Xunit;
using ToolkitUtil = CyroTix.Toolkit.Util.Util;

namespace CyroTix.Tests.Part023
{
    public class ToolkitTests
    {
        [Fact]
        public void PasswordHashes_MatchTheServersSaltCheck()
        {
            // The hash of null is pinned to a fixed expected text, so any change to the hash
            // algorithm or its text encoding fails here first.
            Assert.Equal("47DEQpj8HBSa+/TImW+5JCeuQeRkm5NMpJWZG3hSuFU=", ToolkitUtil.ComputeHash(null));

            // The server keeps ComputeHash(password) and compares ComputeHash(stored + salt) with what the client sends.
            var stored = ToolkitUtil.ComputeHash("geheim");
            // The salt is appended as its decimal digits after the stored hash, so salt 4711 gives
            // ComputeHash(stored + "4711") on both sides.
            Assert.Equal(ToolkitUtil.ComputeHash(stored + "4711"), ToolkitUtil.BuildTransportHash("geheim", 4711));
            // Salts one apart must give different transport hashes, so each salt yields its own
            // value.
            Assert.NotEqual(ToolkitUtil.BuildTransportHash("geheim", 4711), ToolkitUtil.BuildTransportHash("geheim", 4712));
        }

        [Fact]
        public void Versions_HigherByRelease_EqualInAllParts()
        {
            Assert.True(ToolkitUtil.IsVersionHigher(new LhVersion("9.18.0.0"), new LhVersion("9.17.5.3")));
            Assert.False(ToolkitUtil.IsVersionHigher(new LhVersion("9.17.9.9"), new LhVersion("9.17.0.0")));
            // These two count as different releases for IsEqualRelease, which, as the next line
            // shows, is true only when every part matches.
            Assert.False(ToolkitUtil.IsEqualRelease(new LhVersion("9.17.9.9"), new LhVersion("9.17.0.0")));
            Assert.True(ToolkitUtil.IsEqualRelease(new LhVersion("9.17.2.0"), new LhVersion("9.17.2.0")));
        }

        [Fact]
        public void TypeNames_LoseVersionParts_AndStillResolve()
        {
            // The nullable int's assembly-qualified name also holds the full qualification of its
            // inner type in brackets, so both levels must lose Version and PublicKeyToken for the
            // checks below to pass.
            var name = ToolkitUtil.GetSimpleTypeName(typeof(int?).AssemblyQualifiedName);
            Assert.DoesNotContain("Version=", name);
            Assert.DoesNotContain("PublicKeyToken=", name);
            // The shortened name must still load through Type.GetType, so what remains has to stay
            // a valid type name.
            Assert.Equal(typeof(int?), Type.GetType(name));
            // SqlEscape doubles each single quote, as a SQL string literal needs.
            Assert.Equal("O''Brien", ToolkitUtil.SqlEscape("O'Brien"));
        }

        [Fact]
        public void PrettyPrint_GivesTheLabelsOfTheReplacementTable()
        {
            // Primitives get short labels and Nullable is dropped, so bool? prints as Bool; a
            // generic prints as Name(Args), without the arity suffix.
            Assert.Equal("Int", typeof(int).PrettyPrint());
            Assert.Equal("Bool", typeof(bool?).PrettyPrint());
            Assert.Equal("List(Long)", typeof(System.Collections.Generic.List<long>).PrettyPrint());
            // A full type name given as text gets the same label as the type itself.
            Assert.Equal("Int", "System.Int32".PrettyPrint());
        }

        [Fact]
        public void PrettyPrint_OfAFullNameText_LeavesTheTypesOwnNameToItsTypeLookup()
        {
            // Text naming a closed generic by its CLR full name comes back unchanged, while the
            // same kind of type passed as a Type object prints as List(Int16).
            Assert.Equal("System.Collections.Generic.List`1[System.Int16]", "System.Collections.Generic.List`1[System.Int16]".PrettyPrint());
            Assert.Equal("List(Int16)", typeof(System.Collections.Generic.List<short>).PrettyPrint());
        }

        [Fact]
        public void PrettyPrint_FromSeveralThreadsAtOnce_NamesEveryNewType()
        {
            // Ten argument types crossed with themselves give 100 distinct closed Tuple types, all
            // with the private Overloads class first, so no other test here prints them before
            // this one.
            var args = new[] { typeof(int), typeof(long), typeof(string), typeof(bool), typeof(double), typeof(decimal), typeof(Guid), typeof(byte), typeof(char), typeof(short) };
            var types = args.SelectMany(a => args.Select(b => typeof(Tuple<,,>).MakeGenericType(typeof(Overloads), a, b))).ToArray();
            // One row per thread and one column per type: 8 x 100 names.
            var names = new string[8, types.Length];
            // The barrier releases all eight threads together before each type, so all eight ask
            // for the same new name at the same moment.
            using (var barrier = new Barrier(8))
            {
                var threads = Enumerable.Range(0, 8).Select(t => new Thread(() =>
                {
                    for (var i = 0; i < types.Length; i++)
                    {
                        barrier.SignalAndWait();
                        // Each thread writes only its own row, so the array needs no lock.
                        names[t, i] = types[i].PrettyPrint();
                    }
                })).ToList();
                threads.ForEach(thread => thread.Start());
                threads.ForEach(thread => thread.Join());
            }

            // A null name or one without this prefix means a thread got an incomplete or wrong
            // result while the others were printing the same type.
            Assert.All(names.Cast<string>(), name => Assert.StartsWith("Tuple(ToolkitTests+Overloads,", name));
        }

        [Fact]
        public void CommonBaseClass_IsTheMostSpecificShared()
        {
            // MemoryStream and FileStream share Stream, and the null entry is passed over rather
            // than ending the search.
            Assert.Equal(typeof(Stream), ToolkitUtil.GetCommonBaseClass(new[] { typeof(MemoryStream), typeof(FileStream), null }));
            // int and string share only object as a base class, yet the result is IComparable, so
            // shared interfaces count and win over object.
            Assert.Equal(typeof(IComparable), ToolkitUtil.GetCommonBaseClass(new[] { typeof(int), typeof(string) }));
            // An empty list gives null.
            Assert.Null(ToolkitUtil.GetCommonBaseClass(new Type[0]));
        }

        [Fact]
        public void DataTableSurrogate_KeepsAPageOfRows_AndConvertsBack()
        {
            var table = new DataTable("T");
            table.Columns.Add(new DataColumn("Name", typeof(string)) { Caption = "Name of it" });
            table.Columns.Add("Count", typeof(int));
            // Row 3 gets DBNull in Name, so the page below can check how database nulls are
            // carried.
            for (var i = 0; i < 5; i++)
                table.Rows.Add(i == 3 ? (object)DBNull.Value : "n" + i, i);

            // Arguments 2 and 2 take rows from index 2 on, two of them: page row 0 is n2 and page
            // row 1 is the DBNull row.
            var page = new DataTableSurrogate(table, 2, 2);
            Assert.Equal(2, page.RecordCount);
            Assert.Equal(2, page.ColumnCount);
            Assert.Equal("n2", page.GetValue(0, 0));
            // The surrogate keeps DBNull as plain null.
            Assert.Null(page.GetValue(1, 0));
            Assert.Equal("Name of it", page.GetColumnByName("Name").Caption);
            // An unknown column name gives null, not an exception.
            Assert.Null(page.GetColumnByName("Nope"));

            // Converting back restores the column types and turns null into DBNull again.
            var back = page.ConvertToDataTable();
            Assert.Equal(2, back.Rows.Count);
            Assert.Equal(typeof(int), back.Columns["Count"].DataType);
            Assert.Equal(DBNull.Value, back.Rows[1]["Name"]);
            // A count of -1 takes every row from the start index, so (0, -1) keeps all five.
            Assert.Equal(5, new DataTableSurrogate(table, 0, -1).RecordCount);
        }

        [Fact]
        public void LifetimeCache_CreatesOnce_AndAgainWhenExpired()
        {
            var created = 0;
            // The factory counts its calls, so the value shows which call made it: a1 is the
            // first.
            var longLived = new LifetimeCache<string, string>(TimeSpan.FromMinutes(20), k => k + (++created));
            Assert.Equal("a1", longLived.Get("a"));
            Assert.Equal("a1", longLived["a"]);
            // The setter replaces the entry, and the factory is not called again for a.
            longLived["a"] = "set";
            Assert.Equal("set", longLived.Get("a"));

            // With a zero lifetime each entry has already expired by the next read, so the two
            // reads below call the factory twice and get b2 and b3.
            var expired = new LifetimeCache<string, string>(TimeSpan.Zero, k => k + (++created));
            Assert.NotEqual(expired.Get("b"), expired.Get("b"));
        }

        [Fact]
        public void AppWatch_BooksTimeAndCount()
        {
            // AppStatistics is shared by the whole process, so the test compares with the count it
            // read first rather than with a fixed number.
            var countBefore = AppStatistics.Get(AppCounter.StorageApiRetrieveCount);
            // Disposing the watch books the elapsed time on the first counter and one more call on
            // the second.
            using (var watch = new AppWatch(AppCounter.StorageApiRetrieveTime, AppCounter.StorageApiRetrieveCount))
                Thread.Sleep(2);
            Assert.Equal(countBefore + 1, AppStatistics.Get(AppCounter.StorageApiRetrieveCount));
            Assert.True(AppStatistics.Get(AppCounter.StorageApiRetrieveTime) > 0);
            // GetLong reads a counter by the name of its enum member; an unknown name gives 0.
            Assert.Equal(AppStatistics.Get(AppCounter.StorageApiRetrieveCount), AppStatistics.GetLong("StorageApiRetrieveCount"));
            Assert.Equal(0, AppStatistics.GetLong("NoSuchCounter"));
        }

        [Fact]
        public void FileStore_WritesAndReadsFiles()
        {
            // A fresh instance name gives each run its own folder; finally deletes the folder that
            // holds StorePath.
            var store = new DesktopFileStore("inst23-" + Guid.NewGuid().ToString("N"), "test");
            try
            {
                // Disposing the writer closes the stream before Exists and ReadFile look at the
                // file.
                using (var w = new StreamWriter(store.LoadFileStreamForWriteAsync("a.txt"), Encoding.UTF8))
                    w.Write("Grüße");
                Assert.True(store.Exists("a.txt"));
                Assert.Equal("Grüße", FileStoreUtil.ReadFile(store, "a.txt", Encoding.UTF8));
                // A missing binary file reads as null rather than throwing.
                Assert.Null(FileStoreUtil.ReadBinaryFile(store, "missing.bin"));
                store.Delete("a.txt");
                Assert.False(store.Exists("a.txt"));
            }
            finally
            {
                Directory.Delete(Path.GetDirectoryName(store.StorePath), true);
            }
        }

        [Fact]
        public void FileStore_RewritesShorterContent_WithoutTheOldTail()
        {
            var store = new DesktopFileStore("inst23-" + Guid.NewGuid().ToString("N"), "test");
            try
            {
                FileStoreUtil.WriteFile(store, "g.txt", Encoding.UTF8, "a longer text");
                // Writing a shorter text over a longer one must cut the file to the new length, or
                // the read would give "short" followed by the rest of the first text.
                FileStoreUtil.WriteFile(store, "g.txt", Encoding.UTF8, "short");
                Assert.Equal("short", FileStoreUtil.ReadFile(store, "g.txt", Encoding.UTF8));
            }
            finally
            {
                Directory.Delete(Path.GetDirectoryName(store.StorePath), true);
            }
        }

        /// <summary>
        /// Records each change callback as short text with file names only, so the expected list
        /// does not depend on the temp path.
        /// </summary>
        private sealed class RecordingChanges : IFileSystemChanges
        {
            public readonly System.Collections.Generic.List<string> Events = new System.Collections.Generic.List<string>();
            public void OnFileDelete(string path) { Events.Add("delete " + Path.GetFileName(path)); }
            public void OnFileCreated(string path) { Events.Add("create " + Path.GetFileName(path)); }
            public void OnDirectoryDeleted(string path) { Events.Add("rmdir " + Path.GetFileName(path)); }
            public void OnDirectoryCreated(string path) { Events.Add("mkdir " + Path.GetFileName(path)); }
            public void OnFileMove(string source, string target) { Events.Add("move " + Path.GetFileName(source) + " " + Path.GetFileName(target)); }
        }

        [Fact]
        public void CombinedFileSystem_WritesThroughAndReportsChanges()
        {
            var dir = Path.Combine(Path.GetTempPath(), "cyrotix023-" + Guid.NewGuid().ToString("N"));
            var changes = new RecordingChanges();
            // The structure part answers the existence and listing queries; the read-write part
            // performs the writes and reports them to the recorder.
            IFileSystem fs = new CombinedFileSystem(new NonCachedFileSystemStructure(), new NonCachedFileSystemReadWrite(changes));
            try
            {
                fs.DirectoryCreate(dir);
                var file = Path.Combine(dir, "x.txt");
                fs.WriteAllText(file, "1");
                Assert.True(fs.FileExists(file));
                Assert.Equal("1", fs.ReadAllText(file));
                // GetFiles returns full paths, not bare names.
                Assert.Equal(new[] { file }, fs.GetFiles(dir));
                fs.FileMove(file, Path.Combine(dir, "y.txt"));
                fs.FileDelete(Path.Combine(dir, "y.txt"));
                Assert.False(fs.FileExists(file));
                // The events arrive in call order, and the reads, existence checks and listing add
                // none.
                Assert.Equal(new[] { "mkdir " + Path.GetFileName(dir), "create x.txt", "move x.txt y.txt", "delete y.txt" }, changes.Events);
            }
            finally
            {
                // The directory may not exist if creating it failed, so the cleanup checks first.
                if (Directory.Exists(dir))
                    Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void CachedFileSystem_AnswersLikeTheDisk_BelowAndBesideItsDirectory()
        {
            var root = Path.Combine(Path.GetTempPath(), "cyrotix023-" + Guid.NewGuid().ToString("N"));
            var dir = Path.Combine(root, "data");
            var kept = Path.Combine(dir, "a", "kept.txt");
            // data2 begins with the same text as data but lies beside it, so b.txt must be
            // answered as a file outside the cached directory.
            var beside = Path.Combine(root, "data2", "b.txt");
            Directory.CreateDirectory(Path.GetDirectoryName(kept));
            Directory.CreateDirectory(Path.GetDirectoryName(beside));
            File.WriteAllText(kept, "1");
            File.WriteAllText(Path.Combine(dir, "a", "gone.txt"), "2");
            File.WriteAllText(beside, "3");
            try
            {
                // The cached structure covers only dir and also listens to the read-write part's
                // changes, so a delete through fs updates what it answers.
                var structure = new CachedFileSystemStructure(new NonCachedFileSystemStructure(), dir);
                IFileSystem fs = new CombinedFileSystem(structure, new NonCachedFileSystemReadWrite(structure));
                Assert.True(fs.FileExists(kept));
                Assert.True(fs.FileExists(beside));
                // After this delete the cache must report gone.txt missing while kept.txt in the
                // same folder still exists.
                fs.FileDelete(Path.Combine(dir, "a", "gone.txt"));
                Assert.False(fs.FileExists(Path.Combine(dir, "a", "gone.txt")));
                Assert.True(fs.FileExists(kept));
            }
            finally
            {
                Directory.Delete(root, true);
            }
        }

        [Fact]
        public void CachedReadWrite_MovedFileIsNoLongerReadFromItsOldPath()
        {
            var dir = Path.Combine(Path.GetTempPath(), "cyrotix023-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, "a.txt"), "text");
            try
            {
                // The reader caches files under dir on top of the disk structure and the disk
                // read-write part.
                var rw = new CachedReadWrite(new NonCachedFileSystemStructure(), new NonCachedFileSystemReadWrite(), dir);
                rw.FileMove(Path.Combine(dir, "a.txt"), Path.Combine(dir, "b.txt"));
                Assert.Equal("text", rw.ReadAllText(Path.Combine(dir, "b.txt")));
                // The old path must throw FileNotFoundException, as the disk would, instead of
                // returning cached text.
                Assert.Throws<FileNotFoundException>(() => rw.ReadAllText(Path.Combine(dir, "a.txt")));
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void WildcardMatch_TakesTheWholeName()
        {
            // The pattern must cover the whole name: *.txt matches a.b.txt but not a.txt.bak, and
            // *? matches any name of at least one character.
            Assert.True(FileSystemMatchHelper.IsMatch("a.b.txt", "*.txt"));
            Assert.True(FileSystemMatchHelper.IsMatch("abc", "*?"));
            Assert.False(FileSystemMatchHelper.IsMatch("a.txt.bak", "*.txt"));
            // The temp path is made to end in exactly one separator.
            var dir = Path.GetTempPath().TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            Assert.False(FileSystemMatchHelper.IsMatch(dir, dir, "*"));
        }

        [Fact]
        public void PipeServer_AnswersInFull_ListensOnAfterAFailedRequest_AndStaysStopped()
        {
            // A short random pipe name keeps parallel runs apart.
            var name = "cyrotix023-" + Guid.NewGuid().ToString("N").Substring(0, 8);
            var server = new PipeServer(name);
            // The handler throws for "fail" and otherwise answers with 5000 non-ASCII characters,
            // so a cut or wrongly decoded answer fails the equality below.
            server.PipeMessage += (message, reply) =>
            {
                if (message == "fail")
                    throw new InvalidOperationException(message);
                reply.HasAnswer = true;
                reply.Message = new string('ä', 5000);
            };
            server.Start();
            // The failing request runs on a task with a timeout, so a hung client fails the assert
            // instead of blocking the test.
            var failed = System.Threading.Tasks.Task.Run(() => new PipeClient().Send(name, "fail"));
            Assert.True(failed.Wait(TimeSpan.FromSeconds(20)));
            // The client has its answer once the server closes the connection, a moment before the server is done closing.
            Thread.Sleep(50);
            // The server must still answer in full after its handler threw.
            Assert.Equal(new string('ä', 5000), new PipeClient().Send(name, "long"));
            server.Stop();
            Thread.Sleep(50);
            // After Stop the client gets an empty string.
            Assert.Equal("", new PipeClient().Send(name, "long"));
        }

        [Fact]
        public void IntervallConverter_ReadsAndWritesText()
        {
            var converter = new IntervallTypeConverter();
            // "1:30" and plain "90" minutes both give the same interval of one hour and thirty
            // minutes.
            Assert.Equal(new Intervall(1, 30), converter.ConvertFrom("1:30"));
            Assert.Equal(new Intervall(1, 30), converter.ConvertFrom("90"));
            // Output pads hours and minutes to two digits.
            Assert.Equal("02:05", converter.ConvertTo(new Intervall(2, 5), typeof(string)));
            // Minutes of 60 or more after the colon are refused.
            Assert.Throws<FormatException>(() => converter.ConvertFrom("1:75"));
        }

        [Fact]
        public void Intervall_NegativeBelowAnHour_KeepsSignAndLength()
        {
            var noon = new DateTime(2024, 3, 5, 12, 0, 0);
            // A negative interval of less than an hour keeps its sign: -30 stays -30 minutes.
            Assert.Equal(-30, new Intervall(-30).TotalMinutes);
            // -90 minutes goes back an hour and a half, both as a TimeSpan and when combined with
            // a point in time.
            Assert.Equal(TimeSpan.FromMinutes(-90), new Intervall(-90).AsTimeSpan);
            Assert.Equal(noon.AddMinutes(-90), new Intervall(-90).Combine(noon));
        }

        /// <summary>
        /// Two Run overloads with different descriptions; the class also serves as the first type
        /// argument in the threaded PrettyPrint test.
        /// </summary>
        private class Overloads
        {
            [Description("number")] public void Run(int value) { }
            [Description("text")] public void Run(string value) { }
        }

        /// <summary>
        /// A flags enum whose members carry descriptions; First | Second is a value that no single
        /// member has.
        /// </summary>
        [Flags]
        private enum Marks
        {
            [Description("first")] First = 1,
            [Description("second")] Second = 2
        }

        [Fact]
        public void ReflectionCache_GivesAnEnumValueItsMembersAttributes_AndACombinationNone()
        {
            // A value equal to one member yields that member's attributes, and a combined value
            // with no member of its own yields none.
            Assert.Equal("second", ReflectionCache.ResolveCustomAttributes<DescriptionAttribute, Marks>((int)Marks.Second).Single().Description);
            Assert.Empty(ReflectionCache.ResolveCustomAttributes<DescriptionAttribute, Marks>((int)(Marks.First | Marks.Second)));
        }

        [Fact]
        public void ReflectionCache_GivesEachOverloadItsOwnAttributes()
        {
            // Both overloads share the name Run, so each must be told apart by its parameter type
            // to get its own description.
            var number = typeof(Overloads).GetMethod("Run", new[] { typeof(int) });
            var text = typeof(Overloads).GetMethod("Run", new[] { typeof(string) });
            Assert.Equal("number", ((DescriptionAttribute)ReflectionCache.ResolveCustomAttributes(number, typeof(DescriptionAttribute)).Single()).Description);
            Assert.Equal("text", ((DescriptionAttribute)ReflectionCache.ResolveCustomAttributes(text, typeof(DescriptionAttribute)).Single()).Description);
            // The overload that takes no attribute type must give the same result as the typed
            // one.
            Assert.Equal("number", ReflectionCache.ResolveCustomAttributes((MemberInfo)number).OfType<DescriptionAttribute>().Single().Description);
            Assert.Equal("text", ReflectionCache.ResolveCustomAttributes((MemberInfo)text).OfType<DescriptionAttribute>().Single().Description);
        }

        [Fact]
        public void SysError_KeepsEveryLevelOfTheInnerChain()
        {
            // SysError's InnerException is the wrapped exception's inner one, and the chain below
            // it stays whole.
            var error = new SysError(new Exception("outer", new Exception("middle", new Exception("inner"))), 1);
            Assert.Equal("middle", error.InnerException.Message);
            Assert.Equal("inner", error.InnerException.InnerException.Message);
        }

        /// <summary>
        /// Public, as XmlSerializer needs; After follows Tags, so reading Tags must stop exactly at
        /// its end.
        /// </summary>
        public class Holder
        {
            public SerializableSortedList<int, string> Tags { get; set; }
            public string After { get; set; }
        }

        [Fact]
        public void SerializableSortedList_RoundTripsThroughXml_InKeyOrder()
        {
            // Added as 5 then 2, the keys must be written as 2 then 5.
            var holder = new Holder { Tags = new SerializableSortedList<int, string> { { 5, "five" }, { 2, "two" } }, After = "x" };
            var serializer = new XmlSerializer(typeof(Holder));
            var text = new StringWriter();
            serializer.Serialize(text, holder);
            Assert.True(text.ToString().IndexOf("two") < text.ToString().IndexOf("five"));

            var back = (Holder)serializer.Deserialize(new StringReader(text.ToString()));
            // Keys come back sorted with their values, and After still being read shows the list
            // did not consume the next element.
            Assert.Equal(new[] { 2, 5 }, back.Tags.Keys);
            Assert.Equal("five", back.Tags[5]);
            Assert.Equal("x", back.After);
        }
    }
}
