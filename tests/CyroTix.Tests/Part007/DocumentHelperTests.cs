using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CyroTix.Dms.Lib.Api;
using CyroTix.Dms.Lib.Documents;
using Xunit;

namespace CyroTix.Tests.Part007
{
	public class DocumentHelperTests
	{
		/// <summary>
		/// 4 MB, the largest chunk size.
		/// </summary>
		private const int FourMb = 4194304;

		[Fact]
		public void UploadSendsNumberedChunksOfAtMostFourMegabytes()
		{
			var data = Enumerable.Range(0, 10 * 1024 * 1024).Select(i => (byte)i).ToArray();
			var received = new List<byte>();
			var parts = new List<string>();

			DocumentHelper.UploadDocumentChunks(data, (info, chunk) =>
			{
				parts.Add(info.ChunkPart + "/" + info.ChunkCount + ":" + chunk.Length);
				received.AddRange(chunk);
				return true;
			});

			// 10 MB splits into 4 MB, 4 MB and a 2 MB rest. Parts are numbered from 1 and carry
			// the total count.
			Assert.Equal(new[] { "1/3:" + FourMb, "2/3:" + FourMb, "3/3:" + (data.Length - 2 * FourMb) }, parts);
			Assert.Equal(data, received.ToArray());
		}

		[Fact]
		public void EmptyUploadStillSendsOneChunk()
		{
			var parts = new List<string>();
			// Empty data still goes out as part 1 of 1 with zero bytes.
			DocumentHelper.UploadDocumentChunks(new byte[0], (info, chunk) => { parts.Add(info.ChunkPart + "/" + info.ChunkCount + ":" + chunk.Length); return true; });
			Assert.Equal(new[] { "1/1:0" }, parts);
		}

		[Fact]
		public void DownloadAsksFromEachPositionAndJoinsTheChunks()
		{
			var data = Enumerable.Range(0, FourMb + 10).Select(i => (byte)(i * 7)).ToArray();
			var guid = Guid.NewGuid();
			var request = new DmsFileRequestResponse { Guid = guid, Length = data.Length, Version = "2", FileExtension = "pdf" };
			var starts = new List<long>();
			Func<DmsFileChunkDownloadInfo, byte[]> server = info =>
			{
				Assert.Equal(guid, info.Guid);
				starts.Add(info.ChunkStart);
				// The fake server returns at most MaxChunkSize bytes, starting at ChunkStart.
				return data.Skip((int)info.ChunkStart).Take(info.MaxChunkSize).ToArray();
			};

			Assert.Equal(data, DocumentHelper.DownloadDocumentChunks(request, server));
			var stream = new MemoryStream();
			DocumentHelper.DownloadDocumentChunks(request, stream, server);
			Assert.Equal(data, stream.ToArray());
			// FourMb + 10 bytes need two chunks, so both downloads ask from 0 and from 4 MB.
			Assert.Equal(new long[] { 0, FourMb, 0, FourMb }, starts);
		}

		[Fact]
		public void PathVariablesAreSwappedBothWays()
		{
			// Matching ignores case and the result comes back lower-cased. $DOCS is chosen over
			// its prefix $D, and the entry with the empty name is not used for these paths.
			var vars = new[] { Tuple.Create("", @"c:\ignored"), Tuple.Create("$DOCS", @"\\srv\Docs"), Tuple.Create("$D", @"d:\x") };

			Assert.Equal(@"\\srv\docs\a.pdf", DocumentHelper.ReplaceVariableWithRealPath(@"$Docs\A.pdf", vars));
			Assert.Equal(@"$docs\a.pdf", DocumentHelper.ReplaceRealPathWithVariable(@"\\SRV\docs\A.pdf", vars));
			// A path with no variable and no listed root comes back unchanged, case included.
			Assert.Equal(@"e:\A.pdf", DocumentHelper.ReplaceVariableWithRealPath(@"e:\A.pdf", vars));
		}

		[Fact]
		public void EqualContentsGiveEqualHashes()
		{
			Assert.Equal(DocumentHelper.FileHash(new byte[] { 1, 2, 3 }), DocumentHelper.FileHash(new byte[] { 1, 2, 3 }));
			Assert.NotEqual(DocumentHelper.FileHash(new byte[] { 1, 2, 3 }), DocumentHelper.FileHash(new byte[] { 1, 2, 4 }));
		}

		[Fact]
		public void ChunksOfAnUploadStartTheFileAnewAndAppendUntilTheLastPart()
		{
			var file = Path.GetTempFileName();
			try
			{
				File.WriteAllBytes(file, new byte[] { 9, 9, 9, 9 });
				// The first part overwrites the old four bytes and returns false. The last part
				// appends and returns true.
				Assert.False(DocumentHelper.AppendChunk(new DmsFileChunkUploadInfo { ChunkPart = 1, ChunkCount = 2 }, file, new byte[] { 1, 2 }));
				Assert.True(DocumentHelper.AppendChunk(new DmsFileChunkUploadInfo { ChunkPart = 2, ChunkCount = 2 }, file, new byte[] { 3 }));

				Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(file));
				// Hashing the file gives the same result as hashing its bytes.
				Assert.Equal(DocumentHelper.FileHash(new byte[] { 1, 2, 3 }), DocumentHelper.FileHash(file));
			}
			finally
			{
				File.Delete(file);
			}
		}
	}
}
