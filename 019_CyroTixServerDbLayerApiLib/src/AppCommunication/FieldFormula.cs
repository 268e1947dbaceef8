/*
 * Serializable data holder with no behavior that carries a formula string for one field,
 * identified by an integer field id, plus a flag marking the field as drawn; because it uses
 * [Serializable], renaming or retyping its fields changes its serialized form.
 */
using System;
using CyroTix.MultiLang;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly;
using CyroTix.Server.DbLayer.Api.Lib.Util;
using CyroTix.Toolkit.Exceptions;
using CyroTix.Toolkit.Util;
using CyroTix.Toolkit.Util.Performance;
using CyroTix.DefLib.Common.Enum;
using CyroTix.DefLib.Access.Db;
using CyroTix.DefLib.Core;
using CyroTix.DefLib.Core.Structure;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Enum;
using CyroTix.Server.Network.Lib.Io.Dispatcher;
using CyroTix.Server.Network.Lib.Session;
using CyroTix.MultiLang.LanguageEntities;
using CObject = System.Int32;
using CProp = System.Int32;
using CValue = System.Object;
using CyroTix.Framework.Serialization;

namespace CyroTix.Server.DbLayer.Api.Lib.AppCommunication
{
    [Serializable]
    [LanronoSerializable]
    public class FieldFormula
    {
        public bool IsDrawnField;
        public int FId;
        public string Formula;
    }
}
