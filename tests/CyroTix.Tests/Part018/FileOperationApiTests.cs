using System;
using System.IO;
using CyroTix.Server.CoreApi.Lib;
using Xunit;

namespace CyroTix.Tests.Part018
{
    /// <summary>
    /// The server's file operation api (paths not relative to the data path).
    /// </summary>
    public class FileOperationApiTests : IDisposable
    {
        private readonly string _root = Path.Combine(Path.GetTempPath(), "cyrotix-018-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            if (Directory.Exists(_root)) Directory.Delete(_root, true);
        }

        [Fact]
        public void DirectoryCopy_CopiesTree_AndKeepsExistingTargetWithoutOverwrite()
        {
            var api = new FileOperationApi();
            string src = Path.Combine(_root, "src"), dest = Path.Combine(_root, "dest");
            // The folders "src/sub" are not created first, so FileWriteAllText has to create
            // missing folders itself.
            api.FileWriteAllText(Path.Combine(src, "sub", "a.txt"), "one");

            Assert.True(api.DirectoryCopy(src, dest, false));
            // FileReadAllLines returns the file's text as one string here.
            Assert.Equal("one", api.FileReadAllLines(Path.Combine(dest, "sub", "a.txt")));

            api.FileWriteAllText(Path.Combine(src, "sub", "a.txt"), "two");
            // Without overwrite, an existing target file makes the copy report false and keeps the
            // old content.
            Assert.False(api.DirectoryCopy(src, dest, false));
            Assert.Equal("one", File.ReadAllText(Path.Combine(dest, "sub", "a.txt")));

            // With overwrite, the same copy succeeds and replaces the file.
            Assert.True(api.DirectoryCopy(src, dest, true));
            Assert.Equal("two", File.ReadAllText(Path.Combine(dest, "sub", "a.txt")));
        }

        [Fact]
        public void GetFiles_TakesSeveralPatternsSeparatedByBar()
        {
            var api = new FileOperationApi();
            foreach (var name in new[] { "a.car", "b.lhu_car", "c.txt" })
                api.FileWriteAllText(Path.Combine(_root, name), name);

            // "b.lhu_car" ends in "car" but not in ".car", so neither pattern matches it.
            var files = api.GetFiles(_root, "*.car|*.txt");

            Assert.Equal(new[] { "a.car", "c.txt" }, Array.ConvertAll(files, Path.GetFileName));
            // A missing folder gives an empty result rather than an exception.
            Assert.Empty(api.GetFiles(Path.Combine(_root, "missing")));
        }
    }
}
