using System;
using System.IO;
using System.Linq;
using CyroTix.Dms.Lib.Api;
using CyroTix.Dms.Lib.Documents;
using CyroTix.Mobile.Helper;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly;
using CyroTix.Tests.Part008;
using CyroTix.Tests.Server;
using CyroTix.Toolkit.DB;
using Xunit;

namespace CyroTix.Tests.Part007
{
	/// <summary>
	/// The documents of a demo card through the started server (DemoServer, behind the licence check), called as the
	/// app's DmsManager and DocumentsView call them.
	/// </summary>
	[Collection(UnityCollection.Name)]
	public sealed class DmsVersionControlApiTests
	{
		/// <summary>The first demo card (Geräte, table 110).</summary>
		private static readonly StateTableKey Card = new StateTableKey(new Guid("20000000-0000-0000-0000-000000000001"), 110, 0);

		/// <summary>
		/// Byte i is i * seed cut to its low eight bits, so seed 7 gives 0, 7, 14, ... and seed 3
		/// differs from it from the second byte on.
		/// </summary>
		private static byte[] Content(int length, int seed) => Enumerable.Range(0, length).Select(i => (byte)(i * seed)).ToArray();

		/// <summary>
		/// Every chunk is committed with the same device path and comment.
		/// </summary>
		private static void Upload(IDmsVersionControlApi dms, Guid document, byte[] data, string comment) =>
			DocumentHelper.UploadDocumentChunks(data, (info, chunk) => { dms.Commit(document, "/sdcard/Download/pumpe.pdf", info, chunk, comment, null, null); return true; });

		private static byte[] Download(IDmsVersionControlApi dms, DmsFileRequestResponse response) =>
			DocumentHelper.DownloadDocumentChunks(response, info => dms.GetRequestedFileChunk(info));

		[Fact]
		public void DocumentOfACard_IsCheckedOutCommittedDownloadedRevertedFoundByHashAndUnlinked()
		{
			using (var server = new DemoServer())
			{
				// the app's client keeps its session (SecurityToken.ClientToken); the readers it receives belong to its installation
				using var session = server.SignIn().Bind();
				var dms = server.Call<IDmsVersionControlApi>();
				// 4194304 + 1000 bytes is more than one 4 MB chunk, so the upload and the
				// downloads each take two chunks.
				var first = Content(4194304 + 1000, 7);
				var second = Content(5000, 3);
				var now = DateTime.Now;

				// The size is given in whole kilobytes: (4194304 + 1000) / 1024 = 4096.
				var document = dms.CreateDocument(null, DocumentType.DMS, Path.Combine(server.DataPath, "DMS"), "/sdcard/Download/pumpe.pdf", "pumpe.pdf",
					null, null, first.Length / 1024, "pdf", "Eingecheckt", now, new Intervall(now.Hour, now.Minute), now, new Intervall(now.Hour, now.Minute));
				var guid = document.Key.UniqueId;
				Upload(dms, guid, first, null);
				dms.CreateLink(Card, document.Key, null, null, null);

				var listed = Assert.Single(dms.BuildDocumentList(null, null, null, Card));
				Assert.Equal(guid, listed.DocumentGuid);
				Assert.Equal("pumpe.pdf", listed.FileName);

				// The checkout reports the version being checked out, which is 1 after the first
				// upload.
				var checkout = dms.Checkout(guid, "Prüfung", "/sdcard/Download", null, null);
				Assert.Equal("1", checkout.Version);
				Assert.Equal(VersionControlState.CheckedOut, dms.GetLastVersionControlState(document.Key, null, null));
				// A commit after the checkout raises the version to 2.
				Upload(dms, guid, second, "geprüft");
				Assert.Equal(VersionControlState.Committed, dms.GetLastVersionControlState(document.Key, null, null));

				var current = dms.View(null, null, guid, null);
				Assert.Equal("2", current.Version);
				Assert.Equal(second, Download(dms, current));
				// The older content can still be downloaded by asking for its version string.
				Assert.Equal(first, Download(dms, dms.View(null, null, guid, null, "1")));
				// A request for the png extension of this pdf document yields null.
				Assert.Null(dms.View(null, null, guid, null, null, "png"));
				// Revisions are listed newest first. The checkout has its own entry at version 1,
				// and the creation has an empty revision.
				Assert.Equal(new[] { "2 Eingecheckt", "1 CheckedOut", "1 Eingecheckt", " Eingecheckt" }, dms.BuildRevisions(document.Key, null, null).Select(r => r.Revision + " " + r.AllDesc));

				// Reverting makes the first content current again, so only the hash of the first
				// content finds the document.
				Assert.True(dms.RevertToRevision(guid, "1", null));
				Assert.Equal(first, Download(dms, dms.View(null, null, guid, null)));
				Assert.Equal(guid, Assert.Single(dms.BuildDocumentListByHash(null, Utils.GetFileHash(first))).DocumentGuid);
				Assert.Empty(dms.BuildDocumentListByHash(null, Utils.GetFileHash(second)));
				// Field 9105 of the last revision names the file, which lies in DMS\<guid> under
				// the data path.
				Assert.True(File.Exists(Path.Combine(server.DataPath, "DMS", guid.ToString(), ((StateTableReader)dms.GetLastRevision(document.Key, null, null, null)).Value<string>(null, 9105, null))));

				// DeleteLink returns an empty result, and afterwards the card lists no documents.
				Assert.Empty(dms.DeleteLink(document.Key, Card, null, null, null));
				Assert.Empty(dms.BuildDocumentList(null, null, null, Card));
			}
		}

		[Fact]
		public void RevertKeepsTheVersion_ARenumberedVersionIsCountedOn_AndTheFolderGoesWithTheDocument()
		{
			using (var server = new DemoServer())
			{
				using var session = server.SignIn().Bind();
				var dms = server.Call<IDmsVersionControlApi>();
				var document = dms.CreateDocument(null, DocumentType.DMS, "DMS", "/sdcard/a.txt", "a.txt", null, null, 0, "txt", "Eingecheckt", null, null, null, null);
				var guid = document.Key.UniqueId;
				Upload(dms, guid, Content(10, 1), null);

				dms.Checkout(guid, null, "/sdcard", null, null);
				// Revert after a checkout leaves the version at 1.
				dms.Revert(guid, null);
				Assert.Equal(VersionControlState.Reverted, dms.GetLastVersionControlState(document.Key, null, null));
				Assert.Equal("1", dms.View(null, null, guid, null).Version);
				// There is no revision 9, so RevertToRevision returns false.
				Assert.False(dms.RevertToRevision(guid, "9", null));

				// After renumbering to 5, Publish reports 5 and the next upload counts on to 6.
				dms.ChangeVersionNumber(guid, "5", "Freigabe", null, null);
				Assert.Equal("5", dms.Publish(guid, null, "/sdcard/out", null).Version);
				Assert.Equal(VersionControlState.Published, dms.GetLastVersionControlState(document.Key, null, null));
				// An empty upload still makes version 6, and its download is empty.
				Upload(dms, guid, Content(0, 1), null);
				var current = dms.View(null, null, guid, null);
				Assert.Equal("6", current.Version);
				Assert.Empty(Download(dms, current));

				// Deleting the folder removes DMS\<guid> under the data path.
				dms.DeleteDocumentFolder(guid);
				Assert.False(Directory.Exists(Path.Combine(server.DataPath, "DMS", guid.ToString())));
			}
		}
	}
}
