/*
 * Declares the operations a document version control service offers, as method signatures only.
 * File retrieval through Checkout, View, Publish and Get returns a DmsFileRequestResponse. File
 * content moves separately, as byte arrays read through GetRequestedFileChunk or sent with chunk
 * upload info through Commit, Put and CreateHistoryEntry. Record changes mostly come back as
 * StateTableReader lists. Calls are shaped by a RestrictionSet, an optional change range Guid and
 * an IApiSession.
 */
using System;
using System.Collections.Generic;
using CyroTix.Dms.Lib.Documents;
using CyroTix.Server.Configuration.Lib.Editors;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly;
using CyroTix.Server.DbLayer.Api.Lib.Util;
using CyroTix.Server.Network.Lib.Dispatcher;
using CyroTix.Toolkit.DB;
using CyroTix.Toolkit.Exceptions;
using CyroTix.Toolkit.Session;

namespace CyroTix.Dms.Lib.Api
{
    /// <summary>
    /// Most members end with a CallSource that defaults to Client when omitted. Five have none:
    /// GetRequestedFileChunk, CheckDirectorySize, DeleteDocumentFolder, GetLastCheckoutUser and
    /// GetLastRevision.
    /// </summary>
    public interface IDmsVersionControlApi
    {
        DmsFileRequestResponse Checkout(Guid documentId, string comment, string actionPath
            , RestrictionSet restrictionOptions, IApiSession session
            , CallSource callSource = CallSource.Client);

        /// <summary>
        /// Takes only the chunk descriptor, with no document id, restriction set or session, so
        /// everything the read needs must come through chunkDownloadInfo.
        /// </summary>
        byte[] GetRequestedFileChunk(DmsFileChunkDownloadInfo chunkDownloadInfo);

        /// <summary>
        /// Each call carries one data array together with its chunk upload info, rather than a
        /// whole file or a stream.
        /// </summary>
        IList<StateTableReader> Commit(Guid documentId, string commitPath, DmsFileChunkUploadInfo chunkUploadInfo
            , byte[] data, string comment, RestrictionSet restrictionOptions, IApiSession session
            , CallSource callSource = CallSource.Client);

        /// <summary>
        /// Unlike most members, the session comes first here. Revision and fileExtension default to
        /// null, and changeRangeGuid may also be null.
        /// </summary>
        DmsFileRequestResponse View(IApiSession session, Guid? changeRangeGuid, Guid documentId
            , RestrictionSet restrictionOptions, string revision = null, string fileExtension = null
            , CallSource callSource = CallSource.Client);

        string LastVersion(Guid documentId, RestrictionSet restrictionOptions
            , CallSource callSource = CallSource.Client);

        /// <summary>
        /// The caller supplies the hash as a Base64 string and gets back only a yes-or-no result.
        /// </summary>
        bool CompareHashes(Guid documentId, string base64MdHash, RestrictionSet restrictionOptions
            , CallSource callSource = CallSource.Client);

        /// <summary>
        /// Revert takes no revision and returns readers. RevertToRevision, below, needs a revision
        /// string and returns only a bool.
        /// </summary>
        IList<StateTableReader> Revert(Guid documentId, RestrictionSet restrictionOptions
            , CallSource callSource = CallSource.Client);

        bool RevertToRevision(Guid documentId, string revision, RestrictionSet restrictionOptions
            , CallSource callSource = CallSource.Client);

        DmsFileRequestResponse Publish(Guid documentId, string comment, string actionPath
            , RestrictionSet restrictionOptions, CallSource callSource = CallSource.Client);

        string LastActionPath(Guid documentId, TermEntry termEntry, RestrictionSet restrictionOptions, CallSource callSource = CallSource.Client);

        IList<StateTableReader> ChangeVersionNumber(Guid documentId, string versionNumber, string comment
            , RestrictionSet restrictionOptions, IApiSession session, CallSource callSource = CallSource.Client);

        string GetUrlInDocument(Guid documentId, RestrictionSet restrictionOptions, string revision = null, CallSource callSource = CallSource.Client);

        /// <summary>
        /// Takes the same chunk upload info and data pair as Commit, but with a revision file name
        /// instead of a comment, restrictions or session, and it returns nothing.
        /// </summary>
        void Put(Guid documentId, string revisionFileName, DmsFileChunkUploadInfo chunkUploadInfo, byte[] data, CallSource callSource = CallSource.Client);

        DmsFileRequestResponse Get(Guid guid, string version, Guid? changeRangeGuid, RestrictionSet restrictionOptions, CallSource callSource = CallSource.Client);

        bool CheckDirectorySize(long fileLength);

        void DeleteDocumentFolder(Guid documentGuid);

        /// <summary>
        /// Change and creation times are split into nullable DateTime and Intervall pairs, any of
        /// which may be null. Categorie, deleteUnlinked and isLinkedRecordGlobal are optional.
        /// </summary>
        StateTableReader CreateDocument(IApiSession session, DocumentType type, string path, string originalPath, string file
            , RestrictionSet restrictionOptions, string importSessionId, long fileSize
            , string fileExtension, string checkedIn, DateTime? dateChanged, Intervall? timeChanged, DateTime? dmsDateCreated, Intervall? timeFileCreated
            , string categorie = null, bool deleteUnlinked = false, bool isLinkedRecordGlobal = false, CallSource callSource = CallSource.Client);

        StateTableTransReader CreateLink(StateTableKey key, StateTableKey keyDocument
            , RestrictionSet restrictionOptions, IApiSession session, Guid? changeRangeGuid, CallSource callSource = CallSource.Client);

        StateTableReader GetCategoryReader(int tblNo, Guid guid, CallSource callSource = CallSource.Client);

        StateTableReader GetDocument(Guid guid, RestrictionSet restrictionOptions
            , CallSource callSource = CallSource.Client);

        StateTableReader GetDocumentByFileName(string fileName, RestrictionSet restrictionOptions, IApiSession session
            , CallSource callSource = CallSource.Client);

        List<Document> BuildDocumentList(IApiSession session, Guid? changeRangeGuid
            , RestrictionSet restrictionOptions, StateTableKey key, string documentFilter = null
            , CallSource callSource = CallSource.Client);

        List<IRecord> BuildDocumentLinkList(IApiSession session, Guid? changeRangeGuid
            , RestrictionSet restrictionOptions, StateTableKey key, string documentFilter = null
            , CallSource callSource = CallSource.Client);

        /// <summary>
        /// keyDocument defaults to null, so callers may pass only the first key.
        /// </summary>
        bool DocumentLinksExist(StateTableKey key, StateTableKey keyDocument = null
            , CallSource callSource = CallSource.Client);

        DocumentLink BuildLink(StateTableKey documentRecordKey, StateTableKey key
            , RestrictionSet restrictionOptions, Guid? changeRangeGuid, CallSource callSource = CallSource.Client);

        VersionControlState GetLastVersionControlState(StateTableKey documentRecordKey
            , RestrictionSet restrictionOptions, Guid? changeRangeGuid, CallSource callSource = CallSource.Client);

        /// <summary>
        /// Unlike the neighbouring lookups, this one has no CallSource parameter.
        /// </summary>
        string GetLastCheckoutUser(StateTableKey documentRecordKey, RestrictionSet restrictionOptions
            , Guid? changeRangeGuid);

        void DeleteHistoryAndLinks(StateTableKey documentRecordKey, RestrictionSet restrictionOptions
            , IApiSession session, Guid? changeRangeGuid, CallSource callSource = CallSource.Client);

        List<Document> BuildDocumentListByHash(RestrictionSet restrictionOptions, string hash
            , CallSource callSource = CallSource.Client);

        IEnumerable<DocumentRevision> BuildRevisions(StateTableKey documentRecordKey, RestrictionSet restrictionOptions
            , Guid? changeRangeGuid, CallSource callSource = CallSource.Client);

        IRecord GetLastRevision(StateTableKey documentRecordKey, RestrictionSet restrictionOptions, Guid? changeRangeGuid, IApiSession session);

        /// <summary>
        /// Takes the same file metadata as CreateDocument, but a crId and key instead of a session.
        /// It has no isLinkedRecordGlobal option and returns a DocumentAndChangeRange.
        /// </summary>
        DocumentAndChangeRange CreateDocumentObjectWithTrans(Guid crId, StateTableKey key
            , DocumentType type, string path, string originalPath, string file
            , RestrictionSet restrictionOptions, string importSessionId, long fileSize
            , string fileExtension, string checkedIn, DateTime? dateChanged, Intervall? timeChanged, DateTime? dmsDateCreated, Intervall? timeFileCreated
            , string categorie = null, bool deleteUnlinked = false, CallSource callSource = CallSource.Client);

        /// <summary>
        /// Takes Commit's chunk upload info, data and comment, plus a crId and the document name.
        /// </summary>
        IList<StateTableReader> CreateHistoryEntry(Guid crId, Guid documentId, string documentName, string commitPath, DmsFileChunkUploadInfo chunkUploadInfo
            , byte[] data, string comment, RestrictionSet restrictionOptions
            , IApiSession session, CallSource callSource = CallSource.Client);

        bool DeleteAssociatedDocument(Guid documentGuid, CallSource callSource = CallSource.Client);

        /// <summary>
        /// Returns a list of SysError values, while the other delete members return a bool or
        /// nothing.
        /// </summary>
        IList<SysError> DeleteLink(StateTableKey documentRecordKey, StateTableKey readerKey
            , RestrictionSet restrictionOptions, IApiSession session, Guid? changeRangeGuid
            , CallSource callSource = CallSource.Client);
    }
}
