/*
 * Reads and writes a state-table record that links a predecessor trans record to a successor trans
 * record. Every constructor but the serialization ones gets its StateTableLinkData from
 * StateTableManager under a key from CreateKey, so readers with the same unique id share one data
 * object. The field-wise constructor checks the table numbers with DefGuard, then stores the guid,
 * table number, parent guid, parent table number and mandant id of each side, plus two timestamps.
 * GetPredecessor and GetSuccessor read those fields back within a change range and look up the
 * matching trans record, and IsGlobal relies on them.
 */
using CyroTix.DefLib.Access;
using CyroTix.DefLib.Common.Enum;
using CyroTix.Framework.Session;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Enum;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly.Data;
using CyroTix.Server.DbLayer.Api.Lib.Util;
using CyroTix.Toolkit.Session;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.Serialization;

namespace CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly
{

    [Serializable]
    [DebuggerDisplay("[StateTableLinkReader(Key={Key})]")]
    public sealed class StateTableLinkReader
        : StateTableReader
    {

        /// <summary>
        /// The predecessor decides when it is found, even if it is not global; the successor is
        /// asked only when no predecessor is found, and with neither found the result is false.
        /// </summary>
        public override bool IsGlobal(ChangeRangeAdapter changeRange, IApiSession session)
        {
            var pred = GetPredecessor(changeRange, session, null);
            if (pred != null)
            {
                return pred.IsGlobal(changeRange, session);
            }
            var succ = GetSuccessor(changeRange, session, null);
            return succ != null && succ.IsGlobal(changeRange, session);
        }

        /// <summary>
        /// The creator ignores the key it is given and reads "Key" from the serialization info
        /// itself.
        /// </summary>
        internal StateTableLinkReader(SerializationInfo info, StreamingContext context)
            : base(info, context, key => new StateTableLinkData(info.GetValue("Key", typeof(StateTableKey)) as StateTableKey))
        { }



        public StateTableLinkReader(SerializationInfo info, StreamingContext context, Func<StateTableKey, StateTableData> funcCreator)
            : base(info, context, funcCreator)
        { }

        public StateTableLinkReader(StateTableData data)
            : base(data)
        { }

        public
         StateTableLinkReader(StateTableData dataObj, StateTableKey readerKey)
            : base(dataObj, readerKey)
        { }

        /// <summary>
        /// The guards run after the shared data has been fetched but before any field is written.
        /// </summary>
        public StateTableLinkReader(Guid g, Guid predecessorGuid, int predecessorTblNo, Guid predecessorParentGuid, int predecessorParentTblNo, int predecessorMandantId,
                                                Guid successorGuid, int successorTblNo, Guid successorParentGuid, int successorParentTblNo, int successorMandantId,
                                                RestrictionSet restricts,
                                                IApiSession session,
                                                DateTime timeStamp, DateTime crTimeStamp)
            : this(StateTableManager.Instance().Get(CreateKey(g, restricts, session), key => new StateTableLinkData(key)) as StateTableLinkData)
        {
            // Both sides must name trans tables whose parents are objcat tables, and each parent
            // table number must be the parent of its own trans table.
            DefGuard.IsTrans("predecessorTblNo should be a trans table", predecessorTblNo);
            DefGuard.IsTrans("successorTblNo should be a trans table", successorTblNo);
            DefGuard.IsObjCat("predecessorParentTblNo should be a objcat table", predecessorParentTblNo);
            DefGuard.IsObjCat("successorParentTblNo should be a objcat table", successorParentTblNo);

            DefGuard.IsTransParent("successorParentTblNo should be the parent of successorTblNo", successorParentTblNo, successorTblNo);
            DefGuard.IsTransParent("predecessorParentTblNo should be the parent of predecessorTblNo", predecessorParentTblNo, predecessorTblNo);

            // Otrans fields hold the predecessor side and ChildTrans fields hold the successor
            // side; GetPredecessor and GetSuccessor read exactly these fields back.
            this.Data.SetFieldValue((int)FKenns.UniqueId, g);
            this.Data.SetFieldValue((int)FKenns.OtransGuid, predecessorGuid);
            this.Data.SetFieldValue((int)FKenns.OtransTableNo, predecessorTblNo);
            this.Data.SetFieldValue((int)FKenns.OtransParentGuid, predecessorParentGuid);
            this.Data.SetFieldValue((int)FKenns.OtransParentTableNo, predecessorParentTblNo);
            this.Data.SetFieldValue((int)FKenns.OtransMandatorId, predecessorMandantId);

            this.Data.SetFieldValue((int)FKenns.ChildTransGuid, successorGuid);
            this.Data.SetFieldValue((int)FKenns.ChildTransTableNo, successorTblNo);
            this.Data.SetFieldValue((int)FKenns.ChildTransParentGuid, successorParentGuid);
            this.Data.SetFieldValue((int)FKenns.ChildTransParentTableNo, successorParentTblNo);
            this.Data.SetFieldValue((int)FKenns.ChildTransMandatorId, successorMandantId);

            this.Data.SetFieldValue((int)FKenns.TimeStamp, timeStamp);
            this.Data.SetFieldValue((int)FKenns.CrTimeStamp, crTimeStamp);
        }


        /// <summary>
        /// Only readerKey.UniqueId goes into the key, and the dictionary is passed both to the
        /// creator and to Get.
        /// </summary>
        public StateTableLinkReader(StateTableKey readerKey, Dictionary<int, object> data, RestrictionSet restricts, IApiSession session)
            : this(StateTableManager.Instance().Get(CreateKey(readerKey.UniqueId, restricts, session), key => new StateTableLinkData(key, data), data) as StateTableLinkData)
        {
        }


        public override StateTableType Type
        {
            get
            {
                return StateTableType.Link;
            }
        }

        /// <summary>
        /// Hides the base Data with a typed view of the same _data object.
        /// </summary>
        internal new StateTableLinkData Data
        {
            get
            {
                return (StateTableLinkData)_data;
            }
        }


        public StateTableTransReader GetSuccessor(ChangeRangeAdapter changeRange, IApiSession session, RestrictionSet restrictionOptions = null)
        {
            // recId holds the table number and otherTabId the record guid, so FindTransRecord gets
            // parent table number, table number and guid in that order.
            var recId = ValueType<int>(changeRange, FKenns.ChildTransTableNo, session).Value;
            var otherTabId = ValueType<Guid>(changeRange, FKenns.ChildTransGuid, session).Value;
            var parentTabID = ValueType<int>(changeRange, FKenns.ChildTransParentTableNo, session).Value;

            return StateTableAccess.FindTransRecord(changeRange, session, parentTabID, recId, otherTabId, restrictionOptions);
        }


        /// <summary>
        /// Mirrors GetSuccessor field by field, reading the Otrans values instead.
        /// </summary>
        public StateTableTransReader GetPredecessor(ChangeRangeAdapter changeRange, IApiSession session, RestrictionSet restrictionOptions = null)
        {
            var recId = ValueType<int>(changeRange, FKenns.OtransTableNo, session).Value;
            var otherTabId = ValueType<Guid>(changeRange, FKenns.OtransGuid, session).Value;
            var parentTabID = ValueType<int>(changeRange, FKenns.OtransParentTableNo, session).Value;

            return StateTableAccess.FindTransRecord(changeRange, session, parentTabID, recId, otherTabId, restrictionOptions);
        }


        /// <summary>
        /// The key is built only from DefUtils.DefDb(1), a null second part and the unique id;
        /// restrictionOptions and session do not change it, so one id maps to one shared entry.
        /// </summary>
        public static StateTableKey CreateKey(Guid transLinkUniqueId, RestrictionSet restrictionOptions, IApiSession session)
        {
            // Its result is discarded; the call only runs for its effects before the key is built.
            SecurityToken.FromThread();
            return new StateTableKey(DefUtils.DefDb(1)
                , null
                , transLinkUniqueId);
        }
    }
}
