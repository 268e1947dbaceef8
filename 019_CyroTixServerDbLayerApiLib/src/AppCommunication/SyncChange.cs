/*
 * Serializable carrier for one record's field changes: a KeyTimeStamp together with a map from
 * integer field id (the CField alias) to a FieldValueWithBeforeValue. It has no behavior, and
 * readers and writers use the public fields directly.
 */
using System;
using System.Collections.Generic;
using CyroTix.MultiLang;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly;
using CyroTix.Server.DbLayer.Api.Lib.Util;
using CyroTix.Toolkit.Util;
using CyroTix.Toolkit.Util.Performance;
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Server.Network.Lib.Exceptions;
using CyroTix.Server.Network.Lib.Io.Dispatcher;
using CyroTix.DefLib.Common.Enum;
using CyroTix.Framework.Serialization;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Enum;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Api;
using CyroTix.Server.Configuration.Lib;
using CyroTix.Server.Network.Lib.Io.Server;
using CyroTix.Server.Network.Lib.Session;
using CyroTix.Toolkit.Exceptions;
using CyroTix.Toolkit.Session;
using CyroTix.DefLib.Access.Db;
using CyroTix.DefLib.Core;
using CField = System.Int32;

namespace CyroTix.Server.DbLayer.Api.Lib.AppCommunication
{
    [Serializable]
    [LanronoSerializable]
    public class SyncChange
    {
        public KeyTimeStamp TimeStamp;
        /// <summary>
        /// Keyed by field id, so each field appears at most once per change; a second entry for the
        /// same field must replace the first rather than be added.
        /// </summary>
        public Dictionary<CField, FieldValueWithBeforeValue> Changes;
    }
}
