/*
 * Serializable result of a debug change check, carrying the validation error flag, per-record
 * field check messages, per-record field modifications with before values, and system errors.
 */
using System; 
using System.Collections.Generic;  
using CyroTix.Framework.Session;
using CyroTix.Toolkit; 
using CyroTix.Framework.Logging;
using CyroTix.DefLib.Core;
using CyroTix.DefLib.Access.BusinessServices;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication;

namespace CyroTix.Toolkit.DebugViewModels {
    [Serializable]
    public class DebugChangeViewModel : IDebugViewModel {

        /// <summary>
        /// Parameterless constructor; all properties stay null or false until they are set.
        /// </summary>
        public DebugChangeViewModel() {
        }

        /// <summary>
        /// Constructor - should only used in Serialisation
        /// </summary>
        /// <param name="hasError"></param>
        /// <param name="messages"></param>
        /// <param name="modifications"></param>
        /// <param name="sysErrors"></param>
        public DebugChangeViewModel(Boolean                                                                hasError,
                                    Dictionary<DebugIRecordViewModel, Dictionary<int, DebugFieldCheckMessageViewModel>>     messages,
                                    Dictionary<DebugIRecordViewModel, Dictionary<int, DebugFieldValueWithBeforeValueViewModel>> modifications,
                                    List<Object>                                                           sysErrors) {
            // Assigns the arguments as given, with no copy and no null check, so the dictionaries
            // are shared with the caller.
            HasError = hasError;
            // Both Messages and Modifications use record instances as keys with reference
            // equality, since DebugIRecordViewModel does not override Equals or GetHashCode.
            Messages = messages;
            Modifications = modifications;
            SysErrors = sysErrors;
        }

        /// <summary>
        /// Does a CanSave - validation have errors?
        /// </summary>
        public Boolean HasError { get; set; }

        /// <summary>
        /// CanSave - messages
        /// </summary>
        public Dictionary<DebugIRecordViewModel, Dictionary<int, DebugFieldCheckMessageViewModel>> Messages { get; set; }

        /// <summary>
        /// Modifications
        /// </summary>
        public Dictionary<DebugIRecordViewModel, Dictionary<int, DebugFieldValueWithBeforeValueViewModel>> Modifications { get; set; }

        /// <summary>
        /// Sys Errors
        /// </summary>
        public List<Object> SysErrors { get; set; }
    }
}
