/*
 * Describes one chunk request for a stored document file. Its identifying fields match those of
 * DmsFileRequestResponse, and ChunkStart with MaxChunkSize pick the byte window to read. An
 * instance is the only argument of GetRequestedFileChunk, which hands back the bytes as a byte
 * array.
 */
using System;
using System.ComponentModel.Design.Serialization;
using System.Linq;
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
using CyroTix.Toolkit.DB;
using CyroTix.Toolkit.Exceptions;
using CyroTix.Toolkit.Session;

namespace CyroTix.Dms.Lib.Api
{
    /// <summary>
    ///     Settings for downloading large files from the server for document management
    /// </summary>
    [Serializable]
    public class DmsFileChunkDownloadInfo
    {
        public Guid Guid { get; set; }
        public Guid? ChangeRangeGuid { get; set; }
        public string DocumentName { get; set; }
        public string Version { get; set; }
        public string FileExtension { get; set; }
        /// <summary>
        /// This is a long, so a start offset can go past int.MaxValue (2,147,483,647). A file whose
        /// long Length exceeds that range needs such offsets.
        /// </summary>
        public long ChunkStart { get; set; }
        /// <summary>
        /// This is an int, unlike ChunkStart, so a single chunk never exceeds int.MaxValue bytes,
        /// which is also the largest length a byte array can report.
        /// </summary>
        public int MaxChunkSize { get; set; }
    }
}
