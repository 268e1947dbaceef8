/*
 * Serializable pair of a field's current value and its value before the change, tagged with the
 * field id and a table number.
 */
using System; 
using CyroTix.Framework.Session;
using CyroTix.DefLib.Common.Enum;
using CyroTix.Toolkit;
using CyroTix.Framework.Logging;
using CyroTix.DefLib.Core;
using CyroTix.DefLib.Access.BusinessServices;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication;

namespace CyroTix.Toolkit.DebugViewModels {
    [Serializable]
    public class DebugFieldValueWithBeforeValueViewModel : IDebugViewModel {

        public DebugFieldValueWithBeforeValueViewModel() {
        }

        /// <summary>
        /// Stores both values as object references, so mutable values are shared with the caller;
        /// either value may be null.
        /// </summary>
        public DebugFieldValueWithBeforeValueViewModel(Object value, Object valueBevore, Int32 fId, Int32 defDbNo) {
            Value = value;
            ValueBevore = valueBevore;
            FId = fId;
            DefDbNo = defDbNo;
        }

        /// <summary>
        /// Value
        /// </summary>
        public Object Value { get; set; }

        /// <summary>
        /// ValueBevore
        /// </summary>
        public Object ValueBevore { get; set; }

        /// <summary>
        /// FId
        /// </summary>
        public Int32 FId { get; set; }

        /// <summary>
        /// DefDbNo
        /// </summary>
        public Int32 DefDbNo { get; set; }
    }
}
