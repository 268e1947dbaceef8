/*
 * Implements IDmsVersionControlApi by handing every call to an IProxy. Each method passes its own
 * name as a string literal, plus its parameters in declaration order, to FakeInvoke, and casts the
 * returned object to its declared return type. No method holds logic or state beyond the proxy
 * field, so results, side effects and errors all come from the proxy. The names are literals
 * rather than nameof, so renaming a method or reordering its parameters without editing its
 * FakeInvoke call puts the two out of step. Methods returning void discard whatever FakeInvoke
 * returns.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design.Serialization;
using System.Timers;
using CyroTix.Dms.Lib.Documents;
using CyroTix.Framework;
using CyroTix.Framework.Serialization;
using CyroTix.Multilang.Lib;
using CyroTix.Server.Configuration.Lib;
using CyroTix.Server.Configuration.Lib.Access.DatabaseUtils.DbValueAdapters;
using CyroTix.Server.Configuration.Lib.Access.DocInfo;
using CyroTix.Server.Configuration.Lib.Access.HashCalculation;
using CyroTix.Server.Configuration.Lib.Access.IniFileAccess;
using CyroTix.Server.Configuration.Lib.Access.ListEntry;
using CyroTix.Server.Configuration.Lib.Access.LocalFileAccess;
using CyroTix.Server.Configuration.Lib.Editors;
using CyroTix.Server.DbLayer.Api.Lib;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly;
using CyroTix.Server.DbLayer.Api.Lib.Util;
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Server.Network.Lib.Dispatcher;
using CyroTix.Toolkit;
using CyroTix.Toolkit.DB;
using CyroTix.Toolkit.Exceptions;
using CyroTix.Toolkit.Session;

namespace CyroTix.Dms.Lib.Api
{
    /// <summary>
    ///     Puts a mockup layer over all DMS version control methods for client-server dependent testing.
    /// </summary>
    public class DmsVersionControlApiMockUp : IDmsVersionControlApi
    {
        /// <summary>
        /// This field is the only state. The constructor sets it once and every method reads it;
        /// nothing reassigns it later, although it is not readonly.
        /// </summary>
        private IProxy _proxy;

        /// <summary>
        /// There is no null check. A null proxy is accepted here and fails with a
        /// NullReferenceException only at the first interface call.
        /// </summary>
        public DmsVersionControlApiMockUp(IProxy proxy)
        {
            _proxy = proxy;
        }

        #region Versionskontrollfunktionen

        /// <summary>
        ///     Creates a document and reserves it for editing
        /// </summary>
        /// <param name="comment">Checkin comment text</param>
        /// <param name="actionPath">Action path for checkin</param>
        /// <param name="restrictionOptions">Session checkstatus</param>
        /// <param name="session">Session for extended access rights</param>
        public DmsFileRequestResponse Checkout(Guid documentId, string comment, string actionPath,
            RestrictionSet restrictionOptions, IApiSession session, CallSource callSource)
        {
            // This is a reference-type cast. A null result passes through as null, while an object
            // of any other type throws InvalidCastException.
            return (DmsFileRequestResponse) _proxy.FakeInvoke("Checkout", documentId, comment, actionPath,
                restrictionOptions, session, callSource);
        }

        public byte[] GetRequestedFileChunk(DmsFileChunkDownloadInfo chunkDownloadInfo)
        {
            // The chunk window is whatever the proxy makes of ChunkStart and MaxChunkSize. Nothing
            // here bounds MaxChunkSize or compares it with the length of the returned array.
            return (byte[]) _proxy.FakeInvoke("GetRequestedFileChunk", chunkDownloadInfo);
        }

        public IList<StateTableReader> Commit(Guid documentId, string commitPath, DmsFileChunkUploadInfo chunkUploadInfo,
            byte[] data, string comment, RestrictionSet restrictionOptions, IApiSession session, CallSource callSource)
        {
            // The data array and its chunk position are forwarded together in one call. This layer
            // keeps nothing between calls, so it does not assemble pieces.
            return (IList<StateTableReader>) _proxy.FakeInvoke("Commit", documentId, commitPath, chunkUploadInfo, data,
                comment, restrictionOptions, session, callSource);
        }

        public DmsFileRequestResponse View(IApiSession session, Guid? changeRangeGuid, Guid documentId,
            RestrictionSet restrictionOptions, string revision, string fileExtension, CallSource callSource)
        {
            // The argument order given to FakeInvoke follows this signature, with session first,
            // not the order Checkout uses.
            return (DmsFileRequestResponse) _proxy.FakeInvoke("View", session, changeRangeGuid, documentId,
                restrictionOptions, revision, fileExtension, callSource);
        }

        public string LastVersion(Guid documentId, RestrictionSet restrictionOptions, CallSource callSource)
        {
            // The string cast accepts null. The format of the version text is whatever the proxy
            // returns.
            return (string) _proxy.FakeInvoke("LastVersion", documentId, restrictionOptions, callSource);
        }

        public bool CompareHashes(Guid documentId, string base64MdHash, RestrictionSet restrictionOptions,
            CallSource callSource)
        {
            // This is an unboxing cast to bool. A null result throws NullReferenceException, and a
            // boxed value of any other type throws InvalidCastException.
            return (bool) _proxy.FakeInvoke("CompareHashes", documentId, base64MdHash, restrictionOptions, callSource);
        }

        public IList<StateTableReader> Revert(Guid documentId, RestrictionSet restrictionOptions, CallSource callSource)
        {
            // This returns a list, while RevertToRevision returns a bool, so the two calls need
            // differently typed results from the proxy.
            return (IList<StateTableReader>) _proxy.FakeInvoke("Revert", documentId, restrictionOptions, callSource);
        }

        public bool RevertToRevision(Guid documentId, string revision, RestrictionSet restrictionOptions,
            CallSource callSource)
        {
            return (bool) _proxy.FakeInvoke("RevertToRevision", documentId, revision, restrictionOptions, callSource);
        }

        /// <summary>
        ///     Publishes the document to the next revision, marks it as released and clears editor field
        /// </summary>
        /// <param name="comment">Checkin comment text</param>
        /// <param name="actionPath">Action path for checkin</param>
        public DmsFileRequestResponse Publish(Guid documentId, string comment, string actionPath,
            RestrictionSet restrictionOptions, CallSource callSource)
        {
            // Publish has the same response type as Checkout but takes no session argument, so
            // FakeInvoke receives one argument fewer.
            return (DmsFileRequestResponse) _proxy.FakeInvoke("Publish", documentId, comment, actionPath,
                restrictionOptions, callSource);
        }

        public string LastActionPath(Guid documentId, TermEntry termEntry, RestrictionSet restrictionOptions,
            CallSource callSource)
        {
            return (string) _proxy.FakeInvoke("LastActionPath", documentId, termEntry, restrictionOptions, callSource);
        }

        public IList<StateTableReader> ChangeVersionNumber(Guid documentId, string versionNumber, string comment,
            RestrictionSet restrictionOptions, IApiSession session, CallSource callSource)
        {
            return (IList<StateTableReader>) _proxy.FakeInvoke("ChangeVersionNumber", documentId, versionNumber, comment,
                restrictionOptions, session, callSource);
        }

        /// <summary>
        ///     Returns a url to the google viewer instance
        /// </summary>
        public string GetUrlInDocument(Guid documentId, RestrictionSet restrictionOptions, string revision,
            CallSource callSource)
        {
            // The proxy supplies the string, and nothing here checks that it is a well-formed URL.
            return (string) _proxy.FakeInvoke("GetUrlInDocument", documentId, restrictionOptions, revision, callSource);
        }

        #endregion

        #region Versionskontrollfunktionen auf Dateiebene

        /// <summary>
        ///     Puts a file onto the server
        /// </summary>
        public void Put(Guid documentId, string revisionFileName, DmsFileChunkUploadInfo chunkUploadInfo, byte[] data,
            CallSource callSource)
        {
            // This is a void method, so whatever FakeInvoke returns is dropped. The only feedback
            // a caller can get from it is an exception thrown by the proxy.
            _proxy.FakeInvoke("Put", documentId, revisionFileName, chunkUploadInfo, data, callSource);
        }

        /// <summary>
        ///     Gets a file for requested document id and version number
        /// </summary>
        public DmsFileRequestResponse Get(Guid guid, string version, Guid? changeRangeGuid,
            RestrictionSet restrictionOptions, CallSource callSource)
        {
            return (DmsFileRequestResponse) _proxy.FakeInvoke("Get", guid, version, changeRangeGuid, restrictionOptions,
                callSource);
        }

        /// <summary>
        ///     Rough estimation of the size of the upcoming file and sufficient tempspace for chunk merging
        ///     Another safety estimation is done when saving the file
        /// </summary>
        public bool CheckDirectorySize(long fileLength)
        {
            // The size estimate happens behind the proxy. This method adds no arithmetic of its
            // own and unboxes the answer to bool, as CompareHashes does.
            return (bool) _proxy.FakeInvoke("CheckDirectorySize", fileLength);
        }

        /// <summary>
        ///     Deletes the document folder for the specified guid
        /// </summary>
        public void DeleteDocumentFolder(Guid documentGuid)
        {
            // This is void like Put, and unlike most methods here it passes no CallSource.
            _proxy.FakeInvoke("DeleteDocumentFolder", documentGuid);
        }

        #endregion

        #region Einlesungsfunktionen

        public StateTableReader CreateDocument(IApiSession session, DocumentType type, string path, string originalPath,
            string file, RestrictionSet restrictionOptions, string importSessionId, long fileSize, string fileExtension,
            string checkedIn, DateTime? dateChanged, Intervall? timeChanged, DateTime? dmsDateCreated,
            Intervall? timeFileCreated, string categorie, bool deleteUnlinked, bool isLinkedRecordGlobal,
            CallSource callSource)
        {
            // Eighteen arguments go out in one fixed order. Nullable dates and Intervall values
            // box to null when unset, so FakeInvoke sees null rather than a default value.
            return (StateTableReader) _proxy.FakeInvoke("CreateDocument", session, type, path, originalPath, file,
                restrictionOptions, importSessionId, fileSize, fileExtension, checkedIn, dateChanged, timeChanged,
                dmsDateCreated, timeFileCreated, categorie, deleteUnlinked, isLinkedRecordGlobal, callSource);
        }

        public StateTableTransReader CreateLink(StateTableKey key, StateTableKey keyDocument,
            RestrictionSet restrictionOptions, IApiSession session, Guid? changeRangeGuid, CallSource callSource)
        {
            // The cast is to StateTableTransReader, a different type from the StateTableReader
            // that CreateDocument returns.
            return (StateTableTransReader) _proxy.FakeInvoke("CreateLink", key, keyDocument, restrictionOptions, session,
                changeRangeGuid, callSource);
        }

        #endregion

        #region Readers

        public StateTableReader GetCategoryReader(int tblNo, Guid guid, CallSource callSource)
        {
            // tblNo is forwarded unchanged, with no range check at this layer.
            return (StateTableReader) _proxy.FakeInvoke("GetCategoryReader", tblNo, guid, callSource);
        }

        public StateTableReader GetDocument(Guid guid, RestrictionSet restrictionOptions, CallSource callSource)
        {
            return (StateTableReader) _proxy.FakeInvoke("GetDocument", guid, restrictionOptions, callSource);
        }

        public StateTableReader GetDocumentByFileName(string fileName, RestrictionSet restrictionOptions,
            IApiSession session, CallSource callSource)
        {
            return (StateTableReader) _proxy.FakeInvoke("GetDocumentByFileName", fileName, restrictionOptions, session,
                callSource);
        }

        public List<Document> BuildDocumentList(IApiSession session, Guid? changeRangeGuid,
            RestrictionSet restrictionOptions, StateTableKey key, string documentFilter, CallSource callSource)
        {
            // This casts to the concrete List<Document>. An array or any other IList<Document>
            // from the proxy throws InvalidCastException, unlike the interface casts used for
            // IList results.
            return (List<Document>) _proxy.FakeInvoke("BuildDocumentList", session, changeRangeGuid,
                restrictionOptions, key, documentFilter, callSource);
        }

        public List<IRecord> BuildDocumentLinkList(IApiSession session, Guid? changeRangeGuid,
            RestrictionSet restrictionOptions, StateTableKey key, string documentFilter, CallSource callSource)

        {
            // The same concrete List cast rule applies as in BuildDocumentList, with IRecord
            // elements and an identical parameter list.
            return (List<IRecord>) _proxy.FakeInvoke("BuildDocumentLinkList", session, changeRangeGuid,
                restrictionOptions, key, documentFilter, callSource);
        }

        public bool DocumentLinksExist(StateTableKey key, StateTableKey keyDocument, CallSource callSource)
        {
            // This unboxes to bool, so a null result throws NullReferenceException.
            return (bool) _proxy.FakeInvoke("DocumentLinksExist", key, keyDocument, callSource);
        }

        public DocumentLink BuildLink(StateTableKey documentRecordKey, StateTableKey key,
            RestrictionSet restrictionOptions, Guid? changeRangeGuid, CallSource callSource)
        {
            return (DocumentLink) _proxy.FakeInvoke("BuildLink", documentRecordKey, key, restrictionOptions,
                changeRangeGuid, callSource);
        }

        /// <summary>
        ///     Verfahren zum Senden eines Status für die Versionskontrolle
        /// </summary>
        /// <param name="documentRecordKey">StateTableKey des Segments des Hauptschlüssels</param>
        /// <param name="restrictionOptions">DbRestrinctionObject</param>
        /// <param name="changeRangeGuid">ChangeRangeGuid</param>
        public VersionControlState GetLastVersionControlState(StateTableKey documentRecordKey,
            RestrictionSet restrictionOptions, Guid? changeRangeGuid, CallSource callSource)
        {
            return (VersionControlState) _proxy.FakeInvoke("GetLastVersionControlState", documentRecordKey,
                restrictionOptions, changeRangeGuid, callSource);
        }

        /// <summary>
        ///     Returns the account name of the last checkout user
        /// </summary>
        public string GetLastCheckoutUser(StateTableKey documentRecordKey, RestrictionSet restrictionOptions,
            Guid? changeRangeGuid)
        {
            // In this reader group, this method and GetLastRevision take no CallSource, so the
            // proxy receives no such argument from them.
            return (string) _proxy.FakeInvoke("GetLastCheckoutUser", documentRecordKey, restrictionOptions,
                changeRangeGuid);
        }

        public void DeleteHistoryAndLinks(StateTableKey documentRecordKey, RestrictionSet restrictionOptions,
            IApiSession session, Guid? changeRangeGuid, CallSource callSource)
        {
            _proxy.FakeInvoke("DeleteHistoryAndLinks", documentRecordKey, restrictionOptions, session, changeRangeGuid,
                callSource);
        }

        public List<Document> BuildDocumentListByHash(RestrictionSet restrictionOptions, string hash,
            CallSource callSource)
        {
            // The hash string is forwarded as given. Results must come back as a concrete
            // List<Document>, under the same cast rule as BuildDocumentList.
            return (List<Document>) _proxy.FakeInvoke("BuildDocumentListByHash", restrictionOptions, hash, callSource);
        }

        public IEnumerable<DocumentRevision> BuildRevisions(StateTableKey documentRecordKey,
            RestrictionSet restrictionOptions, Guid? changeRangeGuid, CallSource callSource)
        {
            // This is an interface cast, so arrays, lists or any other
            // IEnumerable<DocumentRevision> are accepted. A lazily evaluated sequence runs only
            // when the caller enumerates it.
            return (IEnumerable<DocumentRevision>) _proxy.FakeInvoke("BuildRevisions", documentRecordKey,
                restrictionOptions, changeRangeGuid, callSource);
        }

        public IRecord GetLastRevision(StateTableKey documentRecordKey, RestrictionSet restrictionOptions,
            Guid? changeRangeGuid, IApiSession session)
        {
            // This passes session instead of a CallSource as its last argument.
            return (IRecord) _proxy.FakeInvoke("GetLastRevision", documentRecordKey, restrictionOptions, changeRangeGuid,
                session);
        }

        #endregion

        #region appendix

        public DocumentAndChangeRange CreateDocumentObjectWithTrans(Guid crId, StateTableKey key, DocumentType type,
            string path, string originalPath, string file, RestrictionSet restrictionOptions, string importSessionId,
            long fileSize, string fileExtension, string checkedIn, DateTime? dateChanged, Intervall? timeChanged,
            DateTime? dmsDateCreated, Intervall? timeFileCreated, string categorie, bool deleteUnlinked,
            CallSource callSource)
        {
            // This keeps CreateDocument's order from type to deleteUnlinked. It starts with crId
            // and key instead of session and has no isLinkedRecordGlobal, so it is also eighteen
            // arguments.
            return (DocumentAndChangeRange) _proxy.FakeInvoke("CreateDocumentObjectWithTrans", crId, key, type, path,
                originalPath, file, restrictionOptions, importSessionId, fileSize, fileExtension, checkedIn,
                dateChanged, timeChanged, dmsDateCreated, timeFileCreated, categorie, deleteUnlinked, callSource);
        }

        public IList<StateTableReader> CreateHistoryEntry(Guid crId, Guid documentId, string documentName,
            string commitPath, DmsFileChunkUploadInfo chunkUploadInfo, byte[] data, string comment,
            RestrictionSet restrictionOptions, IApiSession session, CallSource callSource)
        {
            // This takes Commit's arguments in Commit's order, adding crId at the front and
            // documentName after documentId.
            return (IList<StateTableReader>) _proxy.FakeInvoke("CreateHistoryEntry", crId, documentId, documentName,
                commitPath, chunkUploadInfo, data, comment, restrictionOptions, session, callSource);
        }

        public bool DeleteAssociatedDocument(Guid documentGuid, CallSource callSource)
        {
            // The bool unboxing rule of CompareHashes applies here too.
            return (bool) _proxy.FakeInvoke("DeleteAssociatedDocument", documentGuid, callSource);
        }

        public IList<SysError> DeleteLink(StateTableKey documentRecordKey, StateTableKey readerKey,
            RestrictionSet restrictionOptions, IApiSession session, Guid? changeRangeGuid, CallSource callSource)
        {
            // The errors list comes straight from the proxy. A null or empty list passes through
            // this layer unchanged.
            return (IList<SysError>) _proxy.FakeInvoke("DeleteLink", documentRecordKey, readerKey, restrictionOptions,
                session, changeRangeGuid, callSource);
        }

        #endregion
    }
}
