/*
 * Tracks pending record changes for app communication. ModificationCollection maps each record
 * reader to its own dictionary of field values with before values. Its Add locks the record
 * through ChangeRangeAdapter before storing it. ModifiedRecordsCollection keeps change containers
 * by GlobalKey, plus a non-serialized list of the records that are not mirror transactions, so
 * that list must be rebuilt from the containers after deserialization. The two classes at the end
 * only hold fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CyroTix.Framework.Serialization;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly;
using CyroTix.Server.DbLayer.Api.Lib.Util;

namespace CyroTix.Server.DbLayer.Api.Lib.AppCommunication
{
    [Serializable]
    public class ModificationCollection
    {
        #region MEMBERS

        private readonly IDictionary<StateTableReader, Dictionary<int, FieldValueWithBeforeValue>> _fieldChanges = new Dictionary<StateTableReader, Dictionary<int, FieldValueWithBeforeValue>>();

        #endregion

        #region PROPERTIES

        public bool ContainsKey(StateTableReader reader)
        {
            return FieldChanges.ContainsKey(reader);
        }

        /// <summary>
        /// Throws KeyNotFoundException for a reader that has no entry; use TryGetValue when the
        /// entry may be absent.
        /// </summary>
        public Dictionary<int, FieldValueWithBeforeValue> this[StateTableReader key]
        {
            get { return FieldChanges[key]; }
        }

        public int RecordCount
        {
            get { return FieldChanges.Count; }
        }

        public IEnumerable<StateTableReader> Records
        {
            get { return FieldChanges.Keys; }
        }

        /// <summary>
        /// Returns the live dictionary, so callers can add entries directly and skip the locking
        /// done in Add.
        /// </summary>
        public IDictionary<StateTableReader, Dictionary<int, FieldValueWithBeforeValue>> FieldChanges
        {
            get { return this._fieldChanges; }
        }

        #endregion
        
        #region METHODS

        public virtual void Remove(StateTableReader record)
        {
            this.FieldChanges.Remove(record);
        }

        /// <summary>
        /// Locking runs first, so if it throws, nothing is stored. A record that is already present
        /// makes the dictionary Add throw after the lock step has already run.
        /// </summary>
        public virtual void Add(ChangeRangeAdapter changeRange, IApiSession session, StateTableReader record, Dictionary<int, FieldValueWithBeforeValue> recordModifications)
        {
            ChangeRangeAdapter.Locking(changeRange, record, session, "");
            this.FieldChanges.Add(record, recordModifications);
        }

        public bool TryGetValue(StateTableReader reader, out Dictionary<int, FieldValueWithBeforeValue> recordModifications)
        {
            return this.FieldChanges.TryGetValue(reader, out recordModifications);
        }

        public void Clear()
        {
            this.FieldChanges.Clear();
        }

        public override int GetHashCode()
        {
            // XOR of the entry hash codes, so the result does not depend on enumeration order, and
            // an empty collection hashes to 0.
            return this.FieldChanges.Aggregate(0, (current, o) => current ^ o.GetHashCode());
        }

        #endregion
    }
    
    [Serializable]
    [System.Diagnostics.DebuggerDisplay("[ModifiedRecordsCollection(Count={Count})]")]
    public class ModifiedRecordsCollection
    {
        public Dictionary<GlobalKey, ChangeContainer> ModificationContainers = new Dictionary<GlobalKey, ChangeContainer>();

        /// <summary>
        /// Not serialized, so it is null after deserialization until RebuildModifiedRecords
        /// recreates it.
        /// </summary>
        [NonSerialized]
        public List<StateTableReader> ModifiedRecords = new List<StateTableReader>();

        public int Count => ModificationContainers.Count;

        /// <summary>
        /// The container is stored first, so a duplicate key throws before the list changes. A
        /// record that is not a StateTableReader makes the cast throw after its container is
        /// already stored.
        /// </summary>
        public void Add(GlobalKey key, ChangeContainer changeContainer, IRecord irecord)
        {
            this.ModificationContainers.Add(key, changeContainer);
            // Records that are mirror transactions are kept only in ModificationContainers, never
            // in ModifiedRecords.
            if (irecord.IsMirrorTrans)
            {
                return;
            }

            this.ModifiedRecords.Add((StateTableReader) irecord);
        }

        public void Remove(GlobalKey key)
        {
            if (this.ModificationContainers.TryGetValue(key, out ChangeContainer changeContainer))
            {
                this.ModificationContainers.Remove(key);
                if (changeContainer.Record.IsMirrorTrans)
                {
                    return;
                }

                // The `as` cast gives null for a record that is not a StateTableReader.
                // List.Remove drops only the first matching entry.
                this.ModifiedRecords.Remove(changeContainer.Record as StateTableReader);
            }
        }

        internal void ClearModifiedRecords()
        {
            this.ModifiedRecords.Clear();
        }

        /// <summary>
        /// Recreates the list from the containers, skipping mirror-transaction records, so it
        /// matches ModificationContainers again.
        /// </summary>
        internal void RebuildModifiedRecords()
        {
            if (this.ModifiedRecords == null)
            {
                this.ModifiedRecords = new List<StateTableReader>();
            }
            this.ModifiedRecords.Clear();
            foreach (var modificationContainer in this.ModificationContainers.Values)
            {
                if (!modificationContainer.Record.IsMirrorTrans)
                {
                    this.ModifiedRecords.Add(modificationContainer.Record as StateTableReader);
                }
            }
        }

        /// <summary>
        /// With fullReplace, the incoming dictionary is copied, so later edits to newChanges do not
        /// leak in. Otherwise it merges: for key A already present and key B new, A's container is
        /// overwritten without touching ModifiedRecords, while B is added and its record listed
        /// unless it is a mirror transaction.
        /// </summary>
        internal void UpdateModificationContainers(Dictionary<GlobalKey, ChangeContainer> newChanges, bool fullReplace = false)
        {
            if (fullReplace)
            {
                this.ModificationContainers = new Dictionary<GlobalKey, ChangeContainer>(newChanges);
                this.RebuildModifiedRecords();
            }
            else
            {
                foreach (var newChange in newChanges)
                {
                    if (this.ModificationContainers.ContainsKey(newChange.Key))
                    {
                        this.ModificationContainers[newChange.Key] = newChange.Value;
                    }
                    else
                    {
                        this.ModificationContainers.Add(newChange.Key, newChange.Value);
                        if (!newChange.Value.Record.IsMirrorTrans)
                        {
                            this.ModifiedRecords.Add(newChange.Value.Record as StateTableReader);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Clears both structures together so the list never keeps records whose containers are
        /// gone.
        /// </summary>
        internal void Clear()
        {
            this.ModificationContainers.Clear();
            this.ClearModifiedRecords();
        }
    }

    /// <summary>
    /// Field holder marked for both .NET and Lanrono serialization, with no behaviour of its own.
    /// </summary>
    [Serializable]
    [LanronoSerializable]
    public class ParsedFieldFormula
    {
        public bool IsDrawnField;
        public int FId;
        public string Formular;
        public string Result;
    }

    [Serializable]
    [LanronoSerializable]
    public class NonExistingCatalogFId
    {
        public int FId;
        public int PkFId;
        public int TableNo;
        public object Value;
    }
}
