/*
 * Reads two startup switches from the command line into static flags and logs the resulting
 * values. The flags stay false until EvalCommandLine runs.
 */
using System;
using CyroTix.Toolkit;
using CyroTix.Framework.Logging;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly.Data;
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Api;
using CyroTix.Server.DbLayer.Api.Lib.Util;
using CyroTix.Server.Network.Lib.Dispatcher;
using CyroTix.Toolkit.Session;

namespace CyroTix.Server.DbLayer.Api.Lib {
    public static class StateTableFlags {

        /// <summary>
        /// Argument names looked up by CommonString.ArgExist; each flag becomes true only when its
        /// name appears in args.
        /// </summary>
        public const String ArgDisableChangeLockExceptions = "disablechangelockexceptions";
        public const String ArgDisableLocking = "disablelocking";

        /// <summary>
        /// eval
        /// </summary>
        /// <param name="args"></param>
        public static void EvalCommandLine(String[] args) {

            DisableChangeLockExceptions = CommonString.ArgExist(args, ArgDisableChangeLockExceptions);
            DisableLocking = CommonString.ArgExist(args, ArgDisableLocking);

            // Logs both values even when they are false, so the log shows the state of each
            // switch.
            LogWrapper.Write(String.Concat("[Flag] change lock exceptions disabled: ", DisableChangeLockExceptions.ToString()), LogCategories.Info);
            LogWrapper.Write(String.Concat("[Flag] locking disabled: ", DisableLocking.ToString()), LogCategories.Info);
        }

        public static Boolean DisableChangeLockExceptions { get; set; }
        public static Boolean DisableLocking { get; set; }
    }
}
