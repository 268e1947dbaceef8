/*
 * Serializable pair of two table numbers, one left and one right, with no behavior; consumers read
 * and write the public fields directly.
 */
using System;
using CyroTix.MultiLang;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables;
using CyroTix.Server.DbLayer.Api.Lib.Util;
using CyroTix.Toolkit.Exceptions;
using CyroTix.Toolkit.Session;
using CyroTix.Toolkit.Util;
using CyroTix.Toolkit.Util.Performance;
using CyroTix.DefLib.Common.Enum;
using CyroTix.DefLib.Access.Db;
using CyroTix.DefLib.Core;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Enum;
using CyroTix.Server.Network.Lib.Session;
using CyroTix.Server.Configuration.Lib;
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Server.Network.Lib.Exceptions;
using CyroTix.Server.Network.Lib.Io.Dispatcher;
using System.Transactions;
using CyroTix.Framework.Serialization;

using IChangeRange = CyroTix.Server.DbLayer.Api.Lib.AppCommunication.IChangeRange;
using CTable = System.Int32;

namespace CyroTix.Server.DbLayer.Api.Lib.AppCommunication
{
    [Serializable]
    [LanronoSerializable]
    public class TransLinkPair
    {
        /// <summary>
        /// Both fields are plain ints even though CTable aliases int in this file; because the
        /// class is [Serializable], renaming or retyping them changes its serialized form.
        /// </summary>
        public int LeftTabelNo;
        public int RightTableNo;
    }
}
