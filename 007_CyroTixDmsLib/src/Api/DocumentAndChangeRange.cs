/*
 * Pairs a Document with a ChangeRangeAdapter. CreateDocumentObjectWithTrans returns it, so one
 * call can hand back both objects together. Both properties are settable with no checks, so either
 * may be null, and the class carries two serialization attributes so it can be sent as a unit.
 */
using System;
using System.ComponentModel.Design.Serialization;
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
using CyroTix.Toolkit.DB;
using CyroTix.Toolkit.Exceptions;
using CyroTix.Toolkit.Session;

namespace CyroTix.Dms.Lib.Api
{
    [LanronoSerializable]
    [Serializable]
    public class DocumentAndChangeRange
    {
        public Document Document { get; set; }
        public ChangeRangeAdapter ChangeRange { get; set; }
    }
}
