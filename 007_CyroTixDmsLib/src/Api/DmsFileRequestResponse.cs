/*
 * Carries the result of Checkout, View, Publish and Get: the identity and version of a document
 * file, its total byte Length and a list of record readers. The identifying fields match those of
 * DmsFileChunkDownloadInfo, so a caller can copy them into a chunk request after this response
 * arrives. The class is marked Serializable so it can cross the client-server boundary as a whole.
 */
using System;
using System.Collections.Generic;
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
    ///     Settings for downloading large files to the client for document management
    /// </summary>
    [Serializable]
    public class DmsFileRequestResponse
    {
        public Guid Guid { get; set; }
        public Guid? ChangeRangeGuid { get; set; }
        public string DocumentName { get; set; }
        public string Version { get; set; }
        public string FileExtension { get; set; }
        /// <summary>
        /// This is a long, matching the long ChunkStart of DmsFileChunkDownloadInfo, so file sizes
        /// above int.MaxValue fit.
        /// </summary>
        public long Length { get; set; }
        /// <summary>
        /// The property is settable with no default, so it is null unless whoever builds the
        /// response assigns a list.
        /// </summary>
        public IList<StateTableReader> Records { get; set; }
    }
}
