/*
 * Carries where one uploaded piece sits in a sequence of pieces. Commit, Put and
 * CreateHistoryEntry take it next to the byte array that holds that piece. It carries no document
 * identity, because those methods receive the document id as a separate argument.
 */
using System;
using System.ComponentModel.Design.Serialization;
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
    ///     Settings for uploading large files to server for document management
    /// </summary>
    [Serializable]
    public class DmsFileChunkUploadInfo
    {
        /// <summary>
        /// Nothing here relates ChunkPart to ChunkCount or sets a range for either. Whether parts
        /// count from zero or one is up to the code that fills and reads them.
        /// </summary>
        public int ChunkPart { get; set; }
        public int ChunkCount { get; set; }
    }
}
