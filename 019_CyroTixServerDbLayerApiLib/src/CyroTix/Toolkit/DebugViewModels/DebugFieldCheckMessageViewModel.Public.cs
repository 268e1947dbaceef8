/*
 * Serializable description of one field check result: the field id and table number it belongs to,
 * a tooltip text, whether it counts as an error, and the associated values.
 */
using System; 
using CyroTix.Framework.Session;
using CyroTix.Toolkit;
using CyroTix.Framework.Logging;
using CyroTix.DefLib.Core;
using CyroTix.DefLib.Access.BusinessServices;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication;

namespace CyroTix.Toolkit.DebugViewModels {
    [Serializable]
    public class DebugFieldCheckMessageViewModel : IDebugViewModel {

        /// <summary>
        /// Leaves Values and FieldToolTip null and both numbers zero.
        /// </summary>
        public DebugFieldCheckMessageViewModel() {
        }

        /// <summary>
        /// Assigns the arguments directly; Values keeps the caller's array, so changing that array
        /// afterwards changes this message too.
        /// </summary>
        public DebugFieldCheckMessageViewModel(Int32  fId, 
                                               Int32  defDbTableNo, 
                                               String fieldToolTip, 
                                               Boolean isError,
                                               String[]  values) {
            FId = fId;
            DefDbTableNo = defDbTableNo;
            FieldToolTip = fieldToolTip;
            IsError = isError;
            Values = values;
        }

        /// <summary>
        /// Field Id
        /// </summary>
        public Int32 FId { get; set; }

        /// <summary>
        /// table no
        /// </summary>
        public Int32 DefDbTableNo { get; set; }
        
        /// <summary>
        /// Field Missing
        /// </summary>
        public String FieldToolTip { get; set; }

        /// <summary>
        /// Does validation result in error
        /// </summary>
        public Boolean IsError { get; set; }

        /// <summary>
        /// missing values
        /// </summary>
        public String[] Values { get; set; }
    }
}
