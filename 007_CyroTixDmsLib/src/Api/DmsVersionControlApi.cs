using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using CyroTix.Db.Connectionlib.Pool;
using CyroTix.Db.Connectionlib.RecordSet.DataSet;
using CyroTix.Db.Connectionlib.SQL;
using CyroTix.DefLib.Common.Enum;
using CyroTix.Dms.Lib.Documents;
using CyroTix.Framework.Session;
using CyroTix.Server.Configuration.Lib.Editors;
using CyroTix.Server.Configuration.Lib.Util;
using CyroTix.Server.CoreApi.Lib;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly;
using CyroTix.Server.DbLayer.Api.Lib.Util;
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Server.Network.Lib.Dispatcher;
using CyroTix.Toolkit.DB;
using CyroTix.Toolkit.Exceptions;
using CyroTix.Toolkit.Session;

namespace CyroTix.Dms.Lib.Api
{
    /// <summary>
    /// Server side of <see cref="IDmsVersionControlApi"/>: documents are records of table 86, their links to business
    /// records rows of 349 and their version control actions rows of 358 (state, version number, stored file, hash).
    /// The revisions' files lie under the installation's data path in DMS\&lt;document guid&gt;, one file per upload,
    /// named by the guid of the revision row that stored it.
    /// </summary>
    public class DmsVersionControlApi : IDmsVersionControlApi
    {
        /// <summary>
        /// Name of the file a commit's chunks are gathered in until the last one has arrived.
        /// </summary>
        private const string UploadFileName = "upload.tmp";

        #region Versionskontrollfunktionen

        /// <summary>
        /// Records the check-out (state <see cref="VersionControlState.CheckedOut"/>) and describes the current file.
        /// </summary>
        public DmsFileRequestResponse Checkout(Guid documentId, string comment, string actionPath
            , RestrictionSet restrictionOptions, IApiSession session, CallSource callSource = CallSource.Client)
        {
            return Response(documentId, null, AddAction(documentId, VersionControlState.CheckedOut, comment, actionPath));
        }

        /// <summary>
        /// Reads at most MaxChunkSize bytes from ChunkStart of the requested revision's file (the current one when no
        /// version is given); past the end the chunk is empty.
        /// </summary>
        public byte[] GetRequestedFileChunk(DmsFileChunkDownloadInfo chunkDownloadInfo)
        {
            var revision = FileRevision(chunkDownloadInfo.Guid, chunkDownloadInfo.Version);
            using (var file = File.OpenRead(RevisionFile(chunkDownloadInfo.Guid, revision)))
            {
                var length = (int)Math.Max(0, Math.Min(chunkDownloadInfo.MaxChunkSize, file.Length - chunkDownloadInfo.ChunkStart));
                var chunk = new byte[length];
                file.Position = Math.Min(chunkDownloadInfo.ChunkStart, file.Length);
                file.ReadExactly(chunk, 0, length);
                return chunk;
            }
        }

        /// <summary>
        /// Gathers the chunks of one upload; the last chunk makes the file a new revision (state
        /// <see cref="VersionControlState.Committed"/>, the next version number) and returns the document and that
        /// revision record; earlier chunks return an empty list.
        /// </summary>
        public IList<StateTableReader> Commit(Guid documentId, string commitPath, DmsFileChunkUploadInfo chunkUploadInfo
            , byte[] data, string comment, RestrictionSet restrictionOptions, IApiSession session
            , CallSource callSource = CallSource.Client)
        {
            var folder = DocumentFolder(documentId);
            Directory.CreateDirectory(folder);
            var upload = Path.Combine(folder, UploadFileName);
            if (!DocumentHelper.AppendChunk(chunkUploadInfo, upload, data))
            {
                return new List<StateTableReader>();
            }

            var revisionGuid = Guid.NewGuid();
            var hash = DocumentHelper.FileHash(upload);
            File.Move(upload, Path.Combine(folder, revisionGuid.ToString()));
            var revisions = Revisions(documentId);
            var last = revisions.LastOrDefault();
            var version = revisions.Select(r => int.TryParse(Text(r, FKenns.DmsVersionNo), out var no) ? no : 0)
                .DefaultIfEmpty(0).Max() + 1;
            var values = RevisionValues(documentId, last, VersionControlState.Committed, comment);
            values[(int)FKenns.DmsVersionNo] = version.ToString();
            values[(int)FKenns.DmsAktionDateiname] = revisionGuid.ToString();
            values[(int)FKenns.DmsHash] = hash;
            values[(int)FKenns.DmsAktionPfadBearbeitung] = commitPath;
            var revision = Insert(NamedTables.TransDmsRevision, revisionGuid, values);

            var now = DateTime.Now;
            Update(NamedTables.ObjDms, documentId, new Dictionary<int, object>
            {
                { (int)FKenns.DmsDokumentGeändertAm, now.Date },
                { (int)FKenns.DmsDokumentZeitGeändert, new Intervall(now.Hour, now.Minute) }
            });
            return new List<StateTableReader> { GetDocument(documentId, restrictionOptions), revision };
        }

        /// <summary>
        /// Describes the file of the given revision (the current one for null); null when the document has no file
        /// or when another file extension is asked than the stored one (no converted copy is kept).
        /// </summary>
        public DmsFileRequestResponse View(IApiSession session, Guid? changeRangeGuid, Guid documentId
            , RestrictionSet restrictionOptions, string revision = null, string fileExtension = null
            , CallSource callSource = CallSource.Client)
        {
            var document = GetDocument(documentId, restrictionOptions);
            var stored = document == null ? null : Text(document, FKenns.DmsFileExtension);
            if (document == null || fileExtension != null && !string.Equals(fileExtension.TrimStart('.'), stored?.TrimStart('.'), StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }
            var fileRevision = FileRevision(documentId, revision, false);
            if (fileRevision == null)
            {
                return null;
            }
            var response = Response(documentId, fileRevision, null);
            response.ChangeRangeGuid = changeRangeGuid;
            return response;
        }

        public string LastVersion(Guid documentId, RestrictionSet restrictionOptions
            , CallSource callSource = CallSource.Client) => throw new NotSupportedException();

        public bool CompareHashes(Guid documentId, string base64MdHash, RestrictionSet restrictionOptions
            , CallSource callSource = CallSource.Client) => throw new NotSupportedException();

        /// <summary>
        /// Takes back the last check-out: a record of state <see cref="VersionControlState.Reverted"/> keeps the
        /// version and file that were current before it. Returns the document and that record.
        /// </summary>
        public IList<StateTableReader> Revert(Guid documentId, RestrictionSet restrictionOptions
            , CallSource callSource = CallSource.Client)
        {
            return new List<StateTableReader> { GetDocument(documentId, restrictionOptions), AddAction(documentId, VersionControlState.Reverted, null, null) };
        }

        /// <summary>
        /// Makes the file of the named revision the current one again (state
        /// <see cref="VersionControlState.RevertToRevision"/>, that revision's number); false when the document has no
        /// such revision.
        /// </summary>
        public bool RevertToRevision(Guid documentId, string revision, RestrictionSet restrictionOptions
            , CallSource callSource = CallSource.Client)
        {
            var target = FileRevision(documentId, revision, false);
            if (target == null)
            {
                return false;
            }
            var values = RevisionValues(documentId, target, VersionControlState.RevertToRevision, null);
            Insert(NamedTables.TransDmsRevision, Guid.NewGuid(), values);
            return true;
        }

        /// <summary>
        /// Records the publication (state <see cref="VersionControlState.Published"/>, to actionPath) and describes the
        /// current file.
        /// </summary>
        public DmsFileRequestResponse Publish(Guid documentId, string comment, string actionPath
            , RestrictionSet restrictionOptions, CallSource callSource = CallSource.Client)
        {
            return Response(documentId, null, AddAction(documentId, VersionControlState.Published, comment, actionPath));
        }

        public string LastActionPath(Guid documentId, TermEntry termEntry, RestrictionSet restrictionOptions, CallSource callSource = CallSource.Client)
            => throw new NotSupportedException();

        /// <summary>
        /// Gives the current file a new version number (state <see cref="VersionControlState.VersionNoChanged"/>)
        /// without an upload. Returns the document and that record.
        /// </summary>
        public IList<StateTableReader> ChangeVersionNumber(Guid documentId, string versionNumber, string comment
            , RestrictionSet restrictionOptions, IApiSession session, CallSource callSource = CallSource.Client)
        {
            var values = RevisionValues(documentId, FileRevision(documentId, null, false), VersionControlState.VersionNoChanged, comment);
            values[(int)FKenns.DmsVersionNo] = versionNumber;
            return new List<StateTableReader> { GetDocument(documentId, restrictionOptions), Insert(NamedTables.TransDmsRevision, Guid.NewGuid(), values) };
        }

        public string GetUrlInDocument(Guid documentId, RestrictionSet restrictionOptions, string revision = null, CallSource callSource = CallSource.Client)
            => throw new NotSupportedException();

        public void Put(Guid documentId, string revisionFileName, DmsFileChunkUploadInfo chunkUploadInfo, byte[] data, CallSource callSource = CallSource.Client)
            => throw new NotSupportedException();

        public DmsFileRequestResponse Get(Guid guid, string version, Guid? changeRangeGuid, RestrictionSet restrictionOptions, CallSource callSource = CallSource.Client)
            => throw new NotSupportedException();

        public bool CheckDirectorySize(long fileLength) => throw new NotSupportedException();

        /// <summary>
        /// Removes the folder of the document's revision files (nothing when there is none).
        /// </summary>
        public void DeleteDocumentFolder(Guid documentGuid)
        {
            var folder = DocumentFolder(documentGuid);
            if (Directory.Exists(folder))
            {
                Directory.Delete(folder, true);
            }
        }

        #endregion

        #region Dokumente und Verknüpfungen

        /// <summary>
        /// Writes the document record and its first version control record (no state yet, checkedIn as its action);
        /// the file follows by <see cref="Commit"/>.
        /// </summary>
        public StateTableReader CreateDocument(IApiSession session, DocumentType type, string path, string originalPath, string file
            , RestrictionSet restrictionOptions, string importSessionId, long fileSize
            , string fileExtension, string checkedIn, DateTime? dateChanged, Intervall? timeChanged, DateTime? dmsDateCreated, Intervall? timeFileCreated
            , string categorie = null, bool deleteUnlinked = false, bool isLinkedRecordGlobal = false, CallSource callSource = CallSource.Client)
        {
            var now = DateTime.Now;
            var documentId = Guid.NewGuid();
            var document = Insert(NamedTables.ObjDms, documentId, new Dictionary<int, object>
            {
                { (int)FKenns.DmsDokumentDateiname, file },
                { (int)FKenns.DmsDokumentRevisionsnr, Path.GetFileNameWithoutExtension(file) },
                { (int)FKenns.DmsDokumentPfad, path },
                { (int)FKenns.DmsDefaultCheckout, originalPath },
                { (int)FKenns.DmsDocType, type.ToString() },
                { (int)FKenns.DmsFileSize, (int)fileSize },
                { (int)FKenns.DmsFileExtension, fileExtension },
                { (int)FKenns.DmsDokumentKategorie, categorie },
                { (int)FKenns.DmsDeleteUnlinked, deleteUnlinked },
                { (int)FKenns.ImportSession, importSessionId },
                { (int)FKenns.DmsDokumentErfasstVon, SecurityToken.FromThread().UserId },
                { (int)FKenns.DmsDokumentErfasstAm, now.Date },
                { (int)FKenns.DmsDokumentZeitErfasst, new Intervall(now.Hour, now.Minute) },
                { (int)FKenns.DmsDokumentGeändertAm, dateChanged },
                { (int)FKenns.DmsDokumentZeitGeändert, timeChanged },
                { (int)FKenns.DmsDateCreated, dmsDateCreated },
                { (int)FKenns.DmsTimeCreated, timeFileCreated }
            });
            var values = RevisionValues(documentId, null, VersionControlState.None, null);
            values[(int)FKenns.TransDescr] = checkedIn;
            Insert(NamedTables.TransDmsRevision, Guid.NewGuid(), values);
            return document;
        }

        /// <summary>
        /// Links the business record key to the document keyDocument (a row of 349 under the document that names the
        /// record's client, table and guid).
        /// </summary>
        public StateTableTransReader CreateLink(StateTableKey key, StateTableKey keyDocument
            , RestrictionSet restrictionOptions, IApiSession session, Guid? changeRangeGuid, CallSource callSource = CallSource.Client)
        {
            return (StateTableTransReader)Insert(NamedTables.TransDmsLink, Guid.NewGuid(), new Dictionary<int, object>
            {
                { (int)FKenns.ParentUniqueId, keyDocument.UniqueId },
                { (int)FKenns.DmsLinkZugeordneterMandant, SecurityToken.FromThread().MandantId },
                { (int)FKenns.DmsLinkZugeordneteTabelle, key.DefDbTableNo },
                { (int)FKenns.DmsLinkZugeordGuid, key.UniqueId }
            });
        }

        public StateTableReader GetCategoryReader(int tblNo, Guid guid, CallSource callSource = CallSource.Client)
            => throw new NotSupportedException();

        /// <summary>
        /// The document record, null when there is none.
        /// </summary>
        public StateTableReader GetDocument(Guid guid, RestrictionSet restrictionOptions
            , CallSource callSource = CallSource.Client)
        {
            return Select(NamedTables.ObjDms, "G = @guid", new Dictionary<string, object> { { "guid", guid } }).FirstOrDefault();
        }

        public StateTableReader GetDocumentByFileName(string fileName, RestrictionSet restrictionOptions, IApiSession session
            , CallSource callSource = CallSource.Client) => throw new NotSupportedException();

        /// <summary>
        /// The documents linked to the record key, each with its link.
        /// </summary>
        public List<Document> BuildDocumentList(IApiSession session, Guid? changeRangeGuid
            , RestrictionSet restrictionOptions, StateTableKey key, string documentFilter = null
            , CallSource callSource = CallSource.Client)
        {
            var links = Select(NamedTables.TransDmsLink, Column(NamedTables.TransDmsLink, FKenns.DmsLinkZugeordneteTabelle) + " = @table AND "
                + Column(NamedTables.TransDmsLink, FKenns.DmsLinkZugeordGuid) + " = @guid",
                new Dictionary<string, object> { { "table", key.DefDbTableNo }, { "guid", key.UniqueId } });
            return links.Cast<StateTableTransReader>()
                .Select(link => new Document(GetDocument(GuidValue(link, FKenns.ParentUniqueId), restrictionOptions), new DocumentLink(link, null)))
                .ToList();
        }

        public List<IRecord> BuildDocumentLinkList(IApiSession session, Guid? changeRangeGuid
            , RestrictionSet restrictionOptions, StateTableKey key, string documentFilter = null
            , CallSource callSource = CallSource.Client) => throw new NotSupportedException();

        public bool DocumentLinksExist(StateTableKey key, StateTableKey keyDocument = null
            , CallSource callSource = CallSource.Client) => throw new NotSupportedException();

        public DocumentLink BuildLink(StateTableKey documentRecordKey, StateTableKey key
            , RestrictionSet restrictionOptions, Guid? changeRangeGuid, CallSource callSource = CallSource.Client)
            => throw new NotSupportedException();

        /// <summary>
        /// State of the document's last version control record; None without one.
        /// </summary>
        public VersionControlState GetLastVersionControlState(StateTableKey documentRecordKey
            , RestrictionSet restrictionOptions, Guid? changeRangeGuid, CallSource callSource = CallSource.Client)
        {
            var last = Revisions(documentRecordKey.UniqueId).LastOrDefault();
            return last == null ? VersionControlState.None : (VersionControlState)(last.ValueType<int>(null, FKenns.AllState, null) ?? 0);
        }

        public string GetLastCheckoutUser(StateTableKey documentRecordKey, RestrictionSet restrictionOptions
            , Guid? changeRangeGuid) => throw new NotSupportedException();

        public void DeleteHistoryAndLinks(StateTableKey documentRecordKey, RestrictionSet restrictionOptions
            , IApiSession session, Guid? changeRangeGuid, CallSource callSource = CallSource.Client)
            => throw new NotSupportedException();

        /// <summary>
        /// The documents whose current file has the given hash (Base64 of its MD5, as <see cref="DocumentHelper.FileHash(byte[])"/>).
        /// </summary>
        public List<Document> BuildDocumentListByHash(RestrictionSet restrictionOptions, string hash
            , CallSource callSource = CallSource.Client)
        {
            var revisionTable = NamedTables.TransDmsRevision.DefDb().DbTable;
            var parent = Column(NamedTables.TransDmsRevision, FKenns.ParentUniqueId);
            var order = Column(NamedTables.TransDmsRevision, FKenns.DmsGlobalVersionNo);
            var file = Column(NamedTables.TransDmsRevision, FKenns.DmsAktionDateiname);
            var condition = $"G IN (SELECT r.{parent} FROM {revisionTable} r WHERE r.{Column(NamedTables.TransDmsRevision, FKenns.DmsHash)} = @hash"
                + $" AND r.{order} = (SELECT MAX(l.{order}) FROM {revisionTable} l WHERE l.{parent} = r.{parent} AND l.{file} IS NOT NULL))";
            return Select(NamedTables.ObjDms, condition, new Dictionary<string, object> { { "hash", hash } })
                .Select(document => new Document(document))
                .ToList();
        }

        /// <summary>
        /// The document's version control records, the newest (the current revision) first.
        /// </summary>
        public IEnumerable<DocumentRevision> BuildRevisions(StateTableKey documentRecordKey, RestrictionSet restrictionOptions
            , Guid? changeRangeGuid, CallSource callSource = CallSource.Client)
        {
            return Revisions(documentRecordKey.UniqueId).AsEnumerable().Reverse().Select(r => new DocumentRevision(
                Text(r, FKenns.DmsVersionNo),
                Text(r, FKenns.TransDescr),
                Text(r, FKenns.DmsAktionAusführender),
                r.ValueType<DateTime>(null, FKenns.TransStartDate, null)?.ToShortDateString(),
                Text(r, FKenns.DmsAktionBemerkung),
                r.ValueType<Intervall>(null, FKenns.TransStartTime, null) ?? new Intervall(0, 0))).ToList();
        }

        /// <summary>
        /// The document's last version control record, null without one.
        /// </summary>
        public IRecord GetLastRevision(StateTableKey documentRecordKey, RestrictionSet restrictionOptions, Guid? changeRangeGuid, IApiSession session)
        {
            return Revisions(documentRecordKey.UniqueId).LastOrDefault();
        }

        public DocumentAndChangeRange CreateDocumentObjectWithTrans(Guid crId, StateTableKey key
            , DocumentType type, string path, string originalPath, string file
            , RestrictionSet restrictionOptions, string importSessionId, long fileSize
            , string fileExtension, string checkedIn, DateTime? dateChanged, Intervall? timeChanged, DateTime? dmsDateCreated, Intervall? timeFileCreated
            , string categorie = null, bool deleteUnlinked = false, CallSource callSource = CallSource.Client)
            => throw new NotSupportedException();

        public IList<StateTableReader> CreateHistoryEntry(Guid crId, Guid documentId, string documentName, string commitPath, DmsFileChunkUploadInfo chunkUploadInfo
            , byte[] data, string comment, RestrictionSet restrictionOptions
            , IApiSession session, CallSource callSource = CallSource.Client) => throw new NotSupportedException();

        public bool DeleteAssociatedDocument(Guid documentGuid, CallSource callSource = CallSource.Client)
            => throw new NotSupportedException();

        /// <summary>
        /// Removes the link between the document and the record readerKey; the document itself stays.
        /// </summary>
        public IList<SysError> DeleteLink(StateTableKey documentRecordKey, StateTableKey readerKey
            , RestrictionSet restrictionOptions, IApiSession session, Guid? changeRangeGuid
            , CallSource callSource = CallSource.Client)
        {
            var table = NamedTables.TransDmsLink;
            Execute($"DELETE FROM {table.DefDb().DbTable} WHERE {Column(table, FKenns.ParentUniqueId)} = @document AND "
                + $"{Column(table, FKenns.DmsLinkZugeordneteTabelle)} = @table AND {Column(table, FKenns.DmsLinkZugeordGuid)} = @guid",
                new Dictionary<string, object> { { "document", documentRecordKey.UniqueId }, { "table", readerKey.DefDbTableNo }, { "guid", readerKey.UniqueId } });
            return new List<SysError>();
        }

        #endregion

        #region Revisionen und Dateien

        /// <summary>
        /// The folder of the document's revision files: DMS\&lt;guid&gt; under the installation's data path.
        /// </summary>
        private static string DocumentFolder(Guid documentId)
        {
            return Path.Combine(CallableFactory.Call<IAdminApi>().GetDataPath(SecurityToken.InstallIdFromThread()), "DMS", documentId.ToString());
        }

        private static string RevisionFile(Guid documentId, StateTableReader revision)
        {
            return Path.Combine(DocumentFolder(documentId), Text(revision, FKenns.DmsAktionDateiname));
        }

        /// <summary>
        /// The document's version control records (358) by their running number.
        /// </summary>
        private static List<StateTableReader> Revisions(Guid documentId)
        {
            return Select(NamedTables.TransDmsRevision, Column(NamedTables.TransDmsRevision, FKenns.ParentUniqueId) + " = @document",
                    new Dictionary<string, object> { { "document", documentId } })
                .OrderBy(r => r.ValueType<int>(null, FKenns.DmsGlobalVersionNo, null) ?? 0)
                .ToList();
        }

        /// <summary>
        /// The last record of the given version (the last one at all for null) that names a file; throws when there
        /// is none unless required is false.
        /// </summary>
        private static StateTableReader FileRevision(Guid documentId, string version, bool required = true)
        {
            var revision = Revisions(documentId).LastOrDefault(r => Text(r, FKenns.DmsAktionDateiname) != null
                                                                    && (version == null || Text(r, FKenns.DmsVersionNo) == version));
            if (revision == null && required)
            {
                throw new FileNotFoundException($"document {documentId} has no file of version {version ?? "(current)"}");
            }
            return revision;
        }

        /// <summary>
        /// Writes a version control record of the given state that keeps the current version and file.
        /// </summary>
        private static StateTableReader AddAction(Guid documentId, VersionControlState state, string comment, string actionPath)
        {
            var values = RevisionValues(documentId, FileRevision(documentId, null, false), state, comment);
            values[(int)FKenns.DmsActionPath] = actionPath;
            return Insert(NamedTables.TransDmsRevision, Guid.NewGuid(), values);
        }

        /// <summary>
        /// Values of a new version control record: the next running number, state, user, date and time, comment, and
        /// the version, file and hash of basedOn (none for null).
        /// </summary>
        private static Dictionary<int, object> RevisionValues(Guid documentId, StateTableReader basedOn, VersionControlState state, string comment)
        {
            var now = DateTime.Now;
            return new Dictionary<int, object>
            {
                { (int)FKenns.ParentUniqueId, documentId },
                { (int)FKenns.DmsGlobalVersionNo, Revisions(documentId).Select(r => r.ValueType<int>(null, FKenns.DmsGlobalVersionNo, null) ?? 0).DefaultIfEmpty(0).Max() + 1 },
                { (int)FKenns.AllState, (int)state },
                { (int)FKenns.TransDescr, Description(state) },
                { (int)FKenns.DmsAktionAusführender, SecurityToken.FromThread().UserId },
                { (int)FKenns.TransStartDate, now.Date },
                { (int)FKenns.TransStartTime, new Intervall(now.Hour, now.Minute) },
                { (int)FKenns.DmsAktionBemerkung, comment },
                { (int)FKenns.DmsVersionNo, basedOn == null ? null : Text(basedOn, FKenns.DmsVersionNo) },
                { (int)FKenns.DmsAktionDateiname, basedOn == null ? null : Text(basedOn, FKenns.DmsAktionDateiname) },
                { (int)FKenns.DmsHash, basedOn == null ? null : Text(basedOn, FKenns.DmsHash) }
            };
        }

        /// <summary>
        /// A record's action: a check-in (commit) and a publication by their terms (TermsDefinitions.Dms.CheckedIn,
        /// TermsDefinitions.Dms.Published), the other states by their names.
        /// </summary>
        private static string Description(VersionControlState state)
        {
            return state == VersionControlState.Committed || state == VersionControlState.Published
                ? SvoAccessManager.Instance()[0].TermEntry("TermsDefinitions.Dms." + (state == VersionControlState.Committed ? "CheckedIn" : "Published")).DefaultValue
                : state.ToString();
        }

        /// <summary>
        /// What the client needs to fetch the file of revision (the current one for null) chunk by chunk.
        /// </summary>
        private static DmsFileRequestResponse Response(Guid documentId, StateTableReader revision, StateTableReader action)
        {
            revision = revision ?? FileRevision(documentId, null);
            var document = GetDocumentRecord(documentId);
            return new DmsFileRequestResponse
            {
                Guid = documentId,
                DocumentName = Text(document, FKenns.DmsDokumentDateiname),
                Version = Text(revision, FKenns.DmsVersionNo),
                FileExtension = Text(document, FKenns.DmsFileExtension),
                Length = new FileInfo(RevisionFile(documentId, revision)).Length,
                Records = action == null ? null : new List<StateTableReader> { document, action }
            };
        }

        private static StateTableReader GetDocumentRecord(Guid documentId)
        {
            return Select(NamedTables.ObjDms, "G = @guid", new Dictionary<string, object> { { "guid", documentId } }).First();
        }

        #endregion

        #region Datensätze

        private static string Text(StateTableReader record, FKenns field)
        {
            return record.Value<object>(null, field, null)?.ToString();
        }

        private static Guid GuidValue(StateTableReader record, FKenns field)
        {
            return record.ValueType<Guid>(null, field, null) ?? Guid.Empty;
        }

        private static string Column(int tableNo, FKenns field)
        {
            return tableNo.DefDb().FieldsFId(field).ColumnName;
        }

        /// <summary>
        /// The records of the table that meet the condition, each built from its row by the table's definition.
        /// </summary>
        private static List<StateTableReader> Select(int tableNo, string condition, Dictionary<string, object> parameters)
        {
            var defDb = tableNo.DefDb();
            var result = new List<StateTableReader>();
            using (var set = DbConnectionPool.Pool(SecurityToken.InstallIdFromThread())
                       .ExecuteQuery<DataSetRecordSet>(new Statement($"SELECT * FROM {defDb.DbTable} WHERE {condition}", parameters), false))
            {
                if (set.Tables.Count == 0)
                {
                    return result;
                }
                var columns = set.Tables[0].Columns;
                foreach (DataRow row in set.Tables[0].Rows)
                {
                    var values = new Dictionary<int, object>();
                    foreach (var field in defDb.Fields.Where(f => f.ColumnName != null && columns.Contains(f.ColumnName)))
                    {
                        values[field.FId] = FromDb(row[field.ColumnName], field.FieldType);
                    }
                    result.Add(Record(tableNo, (Guid)values[(int)FKenns.UniqueId], values));
                }
            }
            return result;
        }

        /// <summary>
        /// Writes a new row of the table with the guid, the session's client and the values, and returns its record.
        /// </summary>
        private static StateTableReader Insert(int tableNo, Guid guid, Dictionary<int, object> values)
        {
            var defDb = tableNo.DefDb();
            values[(int)FKenns.UniqueId] = guid;
            values[(int)FKenns.MandatorId] = SecurityToken.FromThread().MandantId;
            if (values.ContainsKey((int)FKenns.ParentUniqueId))
            {
                values[(int)FKenns.ParentTableNo] = NamedTables.ObjDms;
            }
            var parameters = values.ToDictionary(v => "p" + v.Key, v => ToDb(v.Value));
            Execute($"INSERT INTO {defDb.DbTable} ({string.Join(", ", values.Keys.Select(fid => defDb.FieldsFId(fid).ColumnName))}) "
                    + $"VALUES ({string.Join(", ", values.Keys.Select(fid => "@p" + fid))})", parameters);
            return Record(tableNo, guid, values);
        }

        private static void Update(int tableNo, Guid guid, Dictionary<int, object> values)
        {
            var defDb = tableNo.DefDb();
            var parameters = values.ToDictionary(v => "p" + v.Key, v => ToDb(v.Value));
            parameters["guid"] = guid;
            Execute($"UPDATE {defDb.DbTable} SET {string.Join(", ", values.Keys.Select(fid => defDb.FieldsFId(fid).ColumnName + " = @p" + fid))} WHERE G = @guid", parameters);
        }

        private static void Execute(string sql, Dictionary<string, object> parameters)
        {
            DbConnectionPool.Pool(SecurityToken.InstallIdFromThread()).ExecuteNonQuery(new Statement(sql, parameters), false);
        }

        /// <summary>
        /// Documents are objects; links and revisions are movements under their document.
        /// </summary>
        private static StateTableReader Record(int tableNo, Guid guid, Dictionary<int, object> values)
        {
            return tableNo == NamedTables.ObjDms
                ? new StateTableObjCatReader(new StateTableKey(guid, tableNo, 0), values)
                : (StateTableReader)new StateTableTransReader(new StateTableKey(guid, tableNo, NamedTables.ObjDms), values);
        }

        /// <summary>
        /// A time is kept as its minutes, a missing value as NULL.
        /// </summary>
        private static object ToDb(object value)
        {
            return value is Intervall time ? time.TotalMinutes : value ?? DBNull.Value;
        }

        private static object FromDb(object value, FieldType type)
        {
            if (value == null || value is DBNull)
            {
                return null;
            }
            switch (type)
            {
                case FieldType.Guid:
                    return value is Guid ? value : new Guid(value.ToString());
                case FieldType.Time:
                    return new Intervall((double)Convert.ToInt32(value));
                case FieldType.Date:
                    return Convert.ToDateTime(value);
                case FieldType.Number:
                case FieldType.SmallNumber:
                    return Convert.ToInt32(value);
                case FieldType.Bool:
                    return Convert.ToBoolean(value);
                default:
                    return value.ToString();
            }
        }

        #endregion
    }
}
