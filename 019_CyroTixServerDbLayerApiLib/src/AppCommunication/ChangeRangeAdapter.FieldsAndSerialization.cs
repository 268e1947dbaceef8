/*
 * Keeps the pending changes of a change range: modification containers, deletion containers, old
 * database values, data options and per-field change history, all keyed by GlobalKey.
 * GetObjectData packs eight state flags into one byte and writes the rest under single-letter
 * keys. OnDeserialization then completes the restored dictionaries and rebuilds the
 * modified-record list from them. The query methods group modified records by table number, narrow
 * them to created records, pick out records whose only change is the sort order, and turn field
 * messages into SysError entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Text.RegularExpressions;
using CyroTix.DefLib.Access.Db;
using CyroTix.DefLib.Common.Enum;
using CyroTix.MultiLang;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Enum;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Interfaces;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly;
using CyroTix.Server.DbLayer.Api.Lib.Util;
using CyroTix.Toolkit.DebugViewModels;
using CyroTix.Toolkit.Exceptions;
using CyroTix.Toolkit.Serialization;
using CyroTix.Toolkit.Session;

namespace CyroTix.Server.DbLayer.Api.Lib.AppCommunication
{
    public abstract partial class ChangeRangeAdapter : IDisposable, ISerializable, IDebugValue, ISyncWithWebClient, IChangeRange, IDeserializationCallback
    {
        #region fields
        /// <summary>
        /// Only its ModificationContainers are serialized, under key "c"; its ModifiedRecords are
        /// rebuilt from them in OnDeserialization.
        /// </summary>
        public ModifiedRecordsCollection ModifiedRecordsCollection = new ModifiedRecordsCollection();
        /// <summary>
        /// Serialized as a whole under key "d" and completed in OnDeserialization.
        /// </summary>
        protected internal Dictionary<GlobalKey, DeletionContainer> _deletionContainers = new Dictionary<GlobalKey, DeletionContainer>();

        public Dictionary<GlobalKey, Dictionary<string, object>> DataOptions = new Dictionary<GlobalKey, Dictionary<string, object>>();

        /// <summary>
        /// dictionary containing changehistory for each field of an object
        /// </summary>
        [NonSerialized]
        public Dictionary<GlobalKey, Dictionary<int, ulong>> FieldChangeHistory = new Dictionary<GlobalKey, Dictionary<int, ulong>>();

        /// <summary>
        /// Old DB-values of a every field changed during transaction
        /// </summary>
        public Dictionary<GlobalKey, Dictionary<int, object>> DbOldValues = new Dictionary<GlobalKey, Dictionary<int, object>>();

        /// <summary>
        /// A new Guid for every constructed instance, written under key "g".
        /// </summary>
        protected Guid _instanceId = Guid.NewGuid();
        #endregion

        /// <summary>
        /// Matches only non-empty strings that contain no '~' anywhere.
        /// </summary>
        private static Regex LoginRegEx = new Regex("^[^~]+$", RegexOptions.Compiled);

        protected ChangeRangeAdapter()
        {
        }

        /// <summary>
        /// Whatever reads this data back must use the same single-letter keys, so renaming a key
        /// breaks reading data that was serialized earlier.
        /// </summary>
        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Each flag takes its own bit, for example LockObtained and IsBroken together give
            // 0b1001 = 9. Bit 1 is set while committing, inside or outside a save context.
            var miscBits = (byte)((LockObtained ? LockObtainedBit : 0) |
                                  (IsInCommitting ? IsInCommittingBit : 0) |
                                  (IsBroken ? IsBrokenBit : 0) |
                                  (IsInSaveContext ? IsInSaveContextBit : 0) |
                                  (IsDead ? IsDeadBit : 0) |
                                  (UtransListChanged ? UTransListChangedBit : 0) |
                                  (_disposed ? DisposedBit : 0) |
                                  (_isClone ? CloneBit : 0)
                            );

            // Written explicitly as a byte so the packed flags keep their one-byte form.
            info.AddValue("a", miscBits, typeof(byte));
            info.AddValue("b", _dataContext);
            info.AddValue("c", ModifiedRecordsCollection.ModificationContainers);
            info.AddValue("d", _deletionContainers);
            info.AddValue("e", _saveErrors);
            info.AddValue("j", DbOldValues);
            info.AddValue("g", _instanceId);
            info.AddValue("h", LockPriority);
            info.AddValue("i", AffectedRecords);
        }

        /// <summary>
        /// Dictionaries restored by the formatter get their entries only once their own
        /// OnDeserialization runs, so both container sets are completed first and the rebuild comes
        /// after.
        /// </summary>
        public void OnDeserialization(object sender)
        {
            ModifiedRecordsCollection.ModificationContainers.OnDeserialization(sender);
            _deletionContainers.OnDeserialization(sender);
            ModifiedRecordsCollection.RebuildModifiedRecords();
        }

        /// <summary>
        /// Skips null message groups, null messages and non-error messages; with no errors the
        /// result is an empty array, not null.
        /// </summary>
        public SysError[] ConvertMessagesToSysErrors()
        {
            var errorList = new List<SysError>();

            // errors in Fields
            var messages = Messages();
            foreach (var key in messages.Keys)
            {
                var checkMessages = messages[key];
                if (checkMessages != null)
                {
                    foreach (var message in checkMessages.Values)
                    {
                        if (message != null && message.IsError)
                        {
                            // The tooltip text becomes the exception message, and the record's
                            // UniqueId and DefDbTableNo come from the group's key.
                            errorList.Add(new SysError(new Exception(message.FieldToolTip), message.MessageId, string.Empty, message.RuleName, key.UniqueId, message.FId, key.DefDbTableNo));
                        }
                    }
                }
            }
            
            return errorList.ToArray();
        }

        public List<StateTableReader> GetExcludedRecords()
        {
            // A container qualifies only if its single modification is the UtransSortOrder field
            // and its record is a StateTableReader; for example, a container holding
            // UtransSortOrder plus one other field is left out.
            return ModifiedRecordsCollection.ModificationContainers.Where(modification => modification.Value.Modifications.Count == 1 && modification.Value.Modifications.First().Key == (int)FKenns.UtransSortOrder && modification.Value.Record is StateTableReader).Select(modification => (StateTableReader)modification.Value.Record).ToList();
        }

        /// <summary>
        /// Returns false for null, for a record with no container, and for a container whose
        /// modification set is empty.
        /// </summary>
        public bool HasModifcations(IRecord record)
        {
            if (record == null)
            {
                return false;
            }
            var recordKey = new GlobalKey(record.Key);
            ChangeContainer currentMods;
            return ModifiedRecordsCollection.ModificationContainers.TryGetValue(recordKey, out currentMods) && currentMods.Modifications.Any();
        }


        /// <summary>
        /// Groups the UniqueIds of the modified records by DefDbTableNo; tables with no modified
        /// record get no entry.
        /// </summary>
        public Dictionary<int, HashSet<Guid>> ModifiedRecordGuids()
        {
            var modifiedRecordGuids = new Dictionary<int, HashSet<Guid>>();
            foreach (var record in ModifiedRecordsCollection.ModifiedRecords)
            {
                var defTableItemNo = record.Key.DefDbTableNo;
                var uniqueId = record.Key.UniqueId;
                if (!modifiedRecordGuids.ContainsKey(defTableItemNo))
                {
                    modifiedRecordGuids[defTableItemNo] = new HashSet<Guid>();
                }
                modifiedRecordGuids[defTableItemNo].Add(uniqueId);
            }
            return modifiedRecordGuids;
        }

        /// <summary>
        /// Same grouping as ModifiedRecordGuids, but it keeps the records themselves, so equal
        /// records collapse into one set entry.
        /// </summary>
        public Dictionary<int, HashSet<IRecord>> ModifiedRecords()
        {
            var modifiedRecords = new Dictionary<int, HashSet<IRecord>>();
            foreach (var record in ModifiedRecordsCollection.ModifiedRecords)
            {
                var defTableItemNo = record.Key.DefDbTableNo;
                if (!modifiedRecords.ContainsKey(defTableItemNo))
                {
                    modifiedRecords[defTableItemNo] = new HashSet<IRecord>();
                }
                modifiedRecords[defTableItemNo].Add(record);
            }
            return modifiedRecords;
        }

        public Dictionary<int, HashSet<IRecord>> CreatedRecords()
        {
            // Works on a fresh result from ModifiedRecords, so filtering it leaves the tracked
            // collection untouched.
            var createdRecords = ModifiedRecords();
            foreach (var hashsets in createdRecords.Values)
            {
                // A table whose modified records were all pre-existing keeps its key with an empty
                // set.
                hashsets.RemoveWhere(record => !IsRecordCreated(record));
            }
            return createdRecords;
        }

        public Dictionary<int, HashSet<Guid>> CreatedRecordGuids()
        {
            // Projects CreatedRecords to UniqueIds, including any empty per-table sets.
            return CreatedRecords().ToDictionary(item => item.Key, item => new HashSet<Guid>(item.Value.Select(record => record.Key.UniqueId)));
        }
    }
}
