/*
 * Reads and writes a transaction-type state table record and collects the records that hang off
 * it. A record of a double-sided table can have a mirror reader. Its data object, obtained through
 * StateTableManager, holds a link to the main record, and every value getter and setter on the
 * mirror is forwarded to that main record with the field id mapped through Utils.MainFieldsFId.
 * Child lists (utrans, assigned utrans, series records, links) are built in two stages: rows are
 * fetched from the server through CallableFactory APIs, then pending work from a
 * ChangeRangeAdapter is merged on top, and for utrans the session's modifications are merged as
 * well. Series template helpers mark one record of a series as the template and share one series
 * guid across the series.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.Serialization;
using CyroTix.DefLib.Access;
using CyroTix.DefLib.Access.Db.Impl;
using CyroTix.DefLib.Common;
using CyroTix.DefLib.Common.Enum;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Api;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Enum;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly.Data;
using CyroTix.Server.DbLayer.Api.Lib.Util;
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Server.Network.Lib.Dispatcher;
using CyroTix.Framework;
using CyroTix.Framework.Logging;
using CyroTix.Framework.Session;
using CyroTix.Framework.Utils;
using CyroTix.Db.Connectionlib.SQL;
using CyroTix.Toolkit.Session;
using CyroTix.Toolkit.Util.Performance;
using CyroTix.Vfm.Common.StateTables;
using CyroTix.DefLib.Access.Db;

namespace CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly
{
    /// <summary>
    /// Reader for records whose table definition is a DefDbTrans. Its state lives in a
    /// StateTableTransData held in the inherited _data field, so any two readers over the same data
    /// object see the same main-side and other-side links.
    /// </summary>
    [Serializable]
    [DebuggerDisplay("[StateTableTransReader(Key={Key})]")]
    public sealed class StateTableTransReader :
        StateTableReader
    {
        /// <summary>
        /// Wraps existing data and rejects any data object that is not a StateTableTransData,
        /// because the Data property below casts _data to that type.
        /// </summary>
        internal StateTableTransReader(StateTableData data)
            : base(data)
        {
            if (!(data is StateTableTransData))
            {
                throw new ArgumentException("only StateTableTransData is allowed in Trans");
            }
        }

        #region Constructors

        /// <summary>
        /// Deserialization constructor. The factory handed to the base builds a fresh
        /// StateTableTransData and takes its key from the serialized "Key" entry of info.
        /// </summary>
        internal StateTableTransReader(SerializationInfo info, StreamingContext context) :
            base(info, context, key => new StateTableTransData(info.GetValue("Key", typeof(StateTableKey)) as StateTableKey))
        {
        }

        /// <summary>
        /// Builds the mirror-side reader of record. The key from CreateMirrorKey is looked up in
        /// the StateTableManager singleton with a factory that builds a StateTableTransData for
        /// that key, and the main-side link is then stored on the resulting data.
        /// </summary>
        internal StateTableTransReader(StateTableTransReader record, IApiSession session)
            : base(StateTableManager.Instance(null).Get(CreateMirrorKey(record, session), key => new StateTableTransData((StateTableKey)key), null))
        {
            // Setting the main side is what makes this reader forward all value access to record.
            // Because the link is stored on the data, every reader over that data forwards too.
            Data.TransRecordMainSide = record;
        }

        /// <summary>
        /// Takes data that is already typed as StateTableTransData, so no type check is needed
        /// here.
        /// </summary>
        public StateTableTransReader(StateTableTransData data) :
            base(data)
        {
        }

        /// <summary>
        /// Looks the key up in the StateTableManager singleton. The field values go both to the
        /// factory, which builds new data from them, and to Get itself. The guards require non-null
        /// values and a key whose table definition is a DefDbTrans.
        /// </summary>
        public StateTableTransReader(StateTableKey readerKey, Dictionary<int, object> data) :
            base(StateTableManager.Instance(null).Get(readerKey, key => new StateTableTransData(readerKey, data), data))
        {
            Guard.NotNull("data may never be null", data);
            Guard.IsType("key should be a DefDbTrans", typeof(DefDbTrans), readerKey.DefDb());
        }

        #endregion
        #region Properties

        /// <summary>
        /// Set only by the mirror constructor. When it is not null, this reader is the mirror side
        /// and all value access goes through this record.
        /// </summary>
        public StateTableTransReader TransRecordMainSide => Data.TransRecordMainSide;

        /// <summary>
        /// Link from a record to its other side, kept on the data object. GetOtherSide fills it and
        /// SetSyncWithWebClientFlag follows it.
        /// </summary>
        public StateTableTransReader TransRecordOtherSide
        {
            get { return Data.TransRecordOtherSide; }
            set { Data.TransRecordOtherSide = value; }
        }

        /// <summary>
        /// Hides the base Data with the typed data. The cast throws InvalidCastException if _data
        /// is of another type.
        /// </summary>
        internal new StateTableTransData Data => (StateTableTransData) _data;

        /// <summary>
        /// True only for a table that is both double-sided and marked as mirroring. A definition
        /// that is not a DefDbTrans yields false instead of throwing.
        /// </summary>
        public override bool IsMirrorTrans
        {
            get
            {
                var defDb = Key.DefDb() as DefDbTrans;
                return defDb != null && defDb.IsDoubleSidedTrans && defDb.IsMirroringTrans;
            }
        }

        #endregion

        /// <summary>
        /// A trans counts as global when its parent's object-category definition is global. When
        /// Parent returns null, the result is false.
        /// </summary>
        public override bool IsGlobal(ChangeRangeAdapter changeRange, IApiSession session)
        {
            var state = Parent(changeRange, session);
            return ((state?.Key.DefDb() as DefDbObjCat)?.IsGlobal ?? false);
        }

        #region Overriden Value Getters

        /// <summary>
        /// Each value getter follows one pattern. On a mirror reader, the requested field id is
        /// mapped to its main-side id with Utils.MainFieldsFId, resolved to an IField on the main
        /// record's definition and read from the main record. Otherwise the base reader's own
        /// values are used.
        /// </summary>
        public override T ValueBefore<T>(ChangeRangeAdapter cr, IField field, IApiSession session, RestrictionSet restrictionOptions = null)
        {
            if (TransRecordMainSide != null)
            {
                return TransRecordMainSide.ValueBefore<T>(cr, TransRecordMainSide.Key.DefDb().IFieldsFId(Utils.MainFieldsFId(field.FId)), session, restrictionOptions);
            }
            return base.ValueBefore<T>(cr, field, session, restrictionOptions);
        }

        public override T Value<T>(ChangeRangeAdapter changeRange, IField field, IApiSession session, RestrictionSet restrictionOptions = null)
        {
            if (TransRecordMainSide != null)
            {
                // The mapped field is resolved against the main side's definition, as in the other
                // getters.
                return TransRecordMainSide.Value<T>(changeRange, TransRecordMainSide.Key.DefDb().IFieldsFId(Utils.MainFieldsFId(field.FId)), session, restrictionOptions);
            }
            return base.Value<T>(changeRange, field, session, restrictionOptions);
        }

        /// <summary>
        /// Same forwarding as ValueBefore, but through the main record's DbValueBefore.
        /// </summary>
        public override T DbValueBefore<T>(ChangeRangeAdapter cr, IField field, IApiSession session)
        {
            if (TransRecordMainSide != null)
            {
                return TransRecordMainSide.DbValueBefore<T>(cr, TransRecordMainSide.Key.DefDb().IFieldsFId(Utils.MainFieldsFId(field.FId)), session);
            }
            return base.DbValueBefore<T>(cr, field, session);
        }

        /// <summary>
        /// Same forwarding for DbValue, so a mirror reader never answers from its own data.
        /// </summary>
        public override T DbValue<T>(ChangeRangeAdapter cr, IField field, IApiSession session)
        {
            if (TransRecordMainSide != null)
            {
                return TransRecordMainSide.DbValue<T>(cr, TransRecordMainSide.Key.DefDb().IFieldsFId(Utils.MainFieldsFId(field.FId)), session);
            }
            return base.DbValue<T>(cr, field, session);
        }

        #endregion
        #region Overriden Value Setters

        /// <summary>
        /// Each forwarded FieldValue is rebuilt against the main record's table number. Null
        /// entries stay null, so the forwarded array has the same length as values.
        /// </summary>
        public override void SetValueImplicit(ChangeRangeAdapter changeRange, IApiSession session, params FieldValue[] values)
        {
            if (TransRecordMainSide != null)
            {
                // The write goes through the main record, so a value set on the mirror side lands
                // on the main side, each field mapped to its main-side field id as in the getters.
                TransRecordMainSide.SetValueImplicit(changeRange, session, values.Select(v => v == null ? null : new FieldValue(TransRecordMainSide.Key.DefDbTableNo, Utils.MainFieldsFId(v.FId), v.Value)).ToArray());
                return;
            }
            base.SetValueImplicit(changeRange, session, values);
        }

        /// <summary>
        /// A reader with a main side returns without refreshing. Only a reader without a main side
        /// calls the base refresh.
        /// </summary>
        public override void UpdateDbValues()
        {
            if (TransRecordMainSide != null)
            {
                return;
            }
            base.UpdateDbValues();
        }

        #endregion

        /// <summary>
        /// A mirror reader gets a fresh mirror reader over the same main record, which goes through
        /// CreateMirrorKey and the StateTableManager again. Any other reader has its key and data
        /// rewrapped as a StateTableObjCatReader.
        /// </summary>
        public StateTableReader AsImplicit(ChangeRangeAdapter changeRange, IApiSession session, RestrictionSet restrictionOptions)
        {
            StateTableReader implicitRecord;
            if (TransRecordMainSide != null)
            {
                implicitRecord = new StateTableTransReader(TransRecordMainSide, session);
            }
            else
            {
                implicitRecord = new StateTableObjCatReader(Key, Data);
            }

            return implicitRecord;
        }

        /// <summary>
        /// Clears the base cache and then the main record's cache, so values this mirror forwards
        /// are not served from a stale main-side cache.
        /// </summary>
        internal override void ResetPropertyCache()
        {
            base.ResetPropertyCache();
            TransRecordMainSide?.ResetPropertyCache();
        }

        #region Custom Props

        /// <summary>
        /// Throws InvalidCastException when the key's definition is not a DefDbTrans, unlike
        /// IsMirrorTrans, which returns false.
        /// </summary>
        public DefDbTrans KeyDefDb => (DefDbTrans) Key.DefDb();
        /// <summary>
        /// Resolves the parent object from the ParentTableNo and ParentUniqueId fields as seen
        /// through the change range, then retrieves it through a StateTableKey with a null second
        /// argument. Each failing step writes a log line and returns null: either field is empty,
        /// no record is found, or the record is not an object reader.
        /// </summary>
        public StateTableObjCatReader Parent(ChangeRangeAdapter changeRange, IApiSession session)
        {
            DefDb defDb = Key.DefDb();
            int? parentTableNo = ValueType<int>(changeRange, defDb.FieldsFId(FKenns.ParentTableNo), session);
            Guid? guid = ValueType<Guid>(changeRange, defDb.FieldsFId(FKenns.ParentUniqueId), session);
            if (!guid.HasValue || !parentTableNo.HasValue)
            {
                LogWrapper.Write("parentguid / parenttbl is null for: " + Key);
                return null;
            }

            StateTableKey key = new StateTableKey(parentTableNo.Value.DefDb(), null, guid.Value);
            StateTableReader state = key.Retrieve(session, null, changeRange);
            if (state == null)
            {
                LogWrapper.Write("parent could not be loaded for: " + key + " on trans: " + Key);
                return null;
            }

            StateTableObjCatReader parent = state as StateTableObjCatReader;
            if (parent == null)
            {
                LogWrapper.Write("parent on trans: " + Key + " is not an object");
                return null;
            }

            return parent;
        }

        /// <summary>
        /// Casts without a check, so it throws for a key whose definition is not a DefDbTrans.
        /// </summary>
        public bool IsDoubleSided => ((DefDbTrans)Key.DefDb()).IsDoubleSidedTrans;

        /// <summary>
        /// A mirror yields the record it forwards to; any other reader yields itself.
        /// </summary>
        public StateTableTransReader MainSide => TransRecordMainSide ?? this;

        /// <summary>
        /// For a reader without a main side, the mirror reader is built once and stored in
        /// TransRecordOtherSide on the data, so later calls return that same instance. A value
        /// already stored there is returned as is.
        /// </summary>
        public StateTableTransReader GetOtherSide(IApiSession session) => TransRecordOtherSide ?? (TransRecordOtherSide = (TransRecordMainSide != null ? this : new StateTableTransReader(this, session)));

        /// <summary>
        /// Reads the stored database value with no change range, so a parent table set only in
        /// pending work is not seen. Returns -1 when the field is empty.
        /// </summary>
        public int GetParentTableNo(IApiSession session) => (DbValueType<int>(null, Key.DefDb().FieldsFId(FKenns.ParentTableNo), session) ?? -1);

        /// <summary>
        /// Calls the per-table overload once for each utrans table of this trans definition and
        /// concatenates the lists in definition order. Each table's list is merged with the change
        /// range, and none is sorted.
        /// </summary>
        public List<StateTableUTransReader> UTrans(ChangeRangeAdapter changeRange, IApiSession session,
            RestrictionSet restrictionOptions = null, bool checkChangeRangeOnly = false)
        {
            DefDbTrans defDb = (DefDbTrans)Key.DefDb();
            List<StateTableUTransReader> result = new List<StateTableUTransReader>();
            foreach (UTransChild utransChild in defDb.UTranses)
            {
                result.AddRange(UTrans(changeRange, utransChild.UTrans.TableNo, session, restrictionOptions, checkChangeRangeOnly: checkChangeRangeOnly));
            }

            return result;
        }
        /// <summary>
        /// Builds the utrans children of one table in three steps: rows from the server, then the
        /// change range and session merged in, then an optional in-memory sort. With
        /// checkChangeRangeOnly the server query is skipped and only pending and session items
        /// remain. With no change range the server list is returned as is, so there sort only sets
        /// the server's descending order.
        /// </summary>
        public IEnumerable<StateTableUTransReader> UTrans(ChangeRangeAdapter changeRange, int utransTblNo, IApiSession session,
            RestrictionSet restrictionOptions = null, bool sort = false, bool ignoreReOrderedUtranses = false,
            bool checkChangeRangeOnly = false)
        {
            // Times and counts every call, covering both the server query and the merge.
            using (new AppWatch(AppCounter.TransUTransTime, AppCounter.TransUTransCounter))
            {
                List<StateTableUTransReader> list = new List<StateTableUTransReader>();
                if (!checkChangeRangeOnly)
                {
                    // A trans created in the current change range has no rows on the server yet,
                    // so the query is skipped for it.
                    if (changeRange == null || !changeRange.IsRecordCreated(this))
                    {
                        FIdOrderSet order = null;
                        if (sort)
                        {
                            order = new FIdOrderSet(new FIdOrder(DbOrder.Desc, FKenns.UtransSortOrder));
                        }
                        // Server query by this record's table number and unique id. When order is
                        // set, results are sorted by UtransSortOrder in descending order.
                        var utransReaders = CallableFactory.Call<IRecordApi>().GetUTransChildren(utransTblNo, Key.DefDbTableNo, Key.UniqueId, order, restrictionOptions, session);

                        list.AddRange(utransReaders);
                    }
                }

                // Without a change range, no merge and no in-memory sort happen.
                if (changeRange == null)
                {
                    return list;
                }

                // A new, empty SqlArgSet is passed as the filter, so CheckFilter accepts every
                // pending item.
                ApplyChangeRangeAndSessionToCachedUTransList(changeRange, list, utransTblNo, session,new SqlArgSet(), ignoreReOrderedUtranses);
                if (!sort)
                {
                    return list;
                }
                // The sort field is looked up on the utrans table, and its id is resolved again on
                // each record's own definition. The final order is ascending. Null entries get the
                // key 1, and records with an empty sort value get null, which sorts before every
                // number; for example, the values 3, empty and 1 come out as empty, 1, 3.
                Field utrSortField = DefUtils.Field(utransTblNo, (int)FKenns.UtransSortOrder);
                //sort
                return list.OrderBy(r => (r == null) ? (int?)1 : r.ValueType<int>(changeRange, r.Key.DefDb().FieldsFId((int)utrSortField), null)).ToList();
            }
        }

        /// <summary>
        /// Filtered variant. It narrows children by the parent clause plus an optional caller
        /// filter, supports paging and merges pending work afterwards. count and startIndex reach
        /// the query only when startIndex is zero or more.
        /// </summary>
        public IEnumerable<StateTableUTransReader> UTrans(ChangeRangeAdapter changeRange, int utransTblNo,
            IApiSession session, Tuple<string, SqlArgSet> filter, RestrictionSet restrictionOptions = null,
            bool sort = false, int startIndex = -1, int count = -1, FIdOrderSet order = null)
        {
            using (new AppWatch(AppCounter.TransUTransTime, AppCounter.TransUTransCounter))
            {
                List<StateTableUTransReader> result = new List<StateTableUTransReader>();
                if (result.Count > 0)
                {
                    count -= result.Count;
                }

                // The parent clause comes back as SQL text with its own argument set. The caller's
                // arguments are appended into that same set, so both parts of the combined text
                // find their arguments.
                var internalFilter = FilterApiHelper.BuildParentClause(utransTblNo, this, changeRange, session);
                Tuple<string, SqlArgSet> finalizedFilter;
                // An empty or missing caller filter leaves the parent clause alone. Otherwise, for
                // a parent clause P and caller filter F, the text sent is "P AND F".
                if (filter != null && !string.IsNullOrEmpty(filter.Item1))
                {
                    internalFilter.Item2.AddRange(filter.Item2);
                    finalizedFilter = new Tuple<string, SqlArgSet>(string.Format("{0} AND {1}", internalFilter.Item1, filter.Item1), internalFilter.Item2);
                }
                else
                {
                    finalizedFilter = internalFilter;
                }

                // sort replaces any order the caller passed with ascending UtransSortOrder.
                if (sort)
                {
                    order = new FIdOrderSet(new FIdOrder(DbOrder.Asc, FKenns.UtransSortOrder));
                }

                IEnumerable<StateTableUTransReader> readers;

                // Only the paged query uses the combined filter text. The other branch asks for
                // children by parent key, with only order and restrictions.
                if (startIndex >= 0)
                {
                    readers = CallableFactory.Call<IFilterApi>().InternalRetrievePage(
                        utransTblNo, -1, finalizedFilter.Item1, finalizedFilter.Item2, count,
                        startIndex, order, session, restrictionOptions).Cast<StateTableUTransReader>();
                }
                else
                {
                    readers = CallableFactory.Call<IRecordApi>().GetUTransChildren(utransTblNo, Key.DefDbTableNo,
                        Key.UniqueId, order, restrictionOptions, session);
                }

                // Adds each server reader that is not already in result by Equals. Any is
                // evaluated again for each element as result grows, so duplicates in the server
                // answer are dropped.
                foreach (StateTableUTransReader utransReader in readers.Where(utransReader => !result.Any(rec => rec.Equals(utransReader))))
                {
                    result.Add(utransReader);
                }

                if (changeRange != null)
                {
                    // Pending changes are merged into the server rows, so pending items come after
                    // them and removed items are dropped. Only the filter's argument set is used to
                    // test them; the SQL text is not.
                    ApplyChangeRangeAndSessionToCachedUTransList(changeRange, result, utransTblNo, session, filter?.Item2);
                }

                return result;
            }
        }

        /// <summary>
        /// Merges pending work into a utrans list for table utransTblNo whose parent trans is this
        /// record. On the client, or when the utrans cache is off, it walks the change range's
        /// records and deletions itself. Otherwise it uses the change range's precomputed added and
        /// removed items for this trans. When a session is given, the session's modified utrans
        /// records are then applied. Anything added must pass CheckFilter.
        /// </summary>
        private void ApplyChangeRangeAndSessionToCachedUTransList(ChangeRangeAdapter changeRange, ICollection<StateTableUTransReader> list, int utransTblNo, IApiSession session, SqlArgSet filter = null, bool ignoreReorderedUtranses = false)
        {
            if (CallableFactory.IsClient || !UTransCache.UTransCacheEnabled)
            {
                // With ignoreReorderedUtranses, only the change range's excluded records are
                // checked instead of all its records.
                IEnumerable<StateTableReader> recordsToCheck = ignoreReorderedUtranses ? changeRange.GetExcludedRecords() : changeRange.Records;
                foreach (StateTableReader reader in recordsToCheck)
                {
                    if (reader.Key.DefDbTableNo != utransTblNo)
                    {
                        continue;
                    }

                    if (!(reader is StateTableUTransReader uTrans))
                    {
                        continue;
                    }

                    // A utrans created in this change range is added when its parent trans, as
                    // seen in the change range, is this record. It is never removed by this
                    // branch.
                    if (changeRange.IsRecordCreated(uTrans))
                    {
                        if (uTrans.GetOTrans(changeRange, session)?.Key == Key)
                        {
                            if (!list.Contains(uTrans))
                            {
                                if (this.CheckFilter(uTrans, filter, changeRange, session))
                                {
                                    list.Add(uTrans);
                                }
                            }
                        }

                        continue;
                    }

                    // Other utrans records are compared by parent trans before (no change range or
                    // session) and after pending changes. Example: a utrans moved from trans A to
                    // this trans B has old A and new B, so B's list gains it, while from A's view
                    // it is removed.
                    StateTableTransReader oldOTrans = uTrans.GetOTrans(null, null);
                    StateTableTransReader newOTrans = uTrans.GetOTrans(changeRange, session);
                    if (oldOTrans == null)
                    {
                        if (newOTrans == null)
                        {
                            continue;
                        }

                        if (list.Contains(uTrans))
                        {
                            continue;
                        }

                        if (!this.CheckFilter(uTrans, filter, changeRange, session))
                        {
                            continue;
                        }

                        // Besides Contains, a match on unique id also blocks the add, so a
                        // different reader instance for the same row is not added twice.
                        if (newOTrans.Key.Equals(Key) && list.All(r => r.Key.UniqueId != uTrans.Key.UniqueId))
                        {
                            list.Add(uTrans);
                        }
                    }
                    else if (newOTrans == null)
                    {
                        // When the parent reference is cleared, the utrans is removed only from
                        // its former parent's list.
                        if (oldOTrans.Key.Equals(Key) && list.Any(r => r.Key.UniqueId == uTrans.Key.UniqueId))
                        {
                            list.Remove(uTrans);
                        }
                    }
                    else if (oldOTrans.Key != newOTrans.Key)
                    {
                        // When the parent changes, the utrans is removed from the old parent's
                        // list, or added to the new parent's list if it is absent and passes the
                        // filter.
                        if (oldOTrans.Key.Equals(Key) && list.Any(r => r.Key.UniqueId == uTrans.Key.UniqueId))
                        {
                            list.Remove(uTrans);
                        }
                        else if (!list.Contains(uTrans) && newOTrans.Key.Equals(Key) && list.All(r => r.Key.UniqueId != uTrans.Key.UniqueId) &&
                            this.CheckFilter(uTrans, filter, changeRange, session))
                        {
                            list.Add(uTrans);
                        }
                    }
                }

                // Deleted utrans records of this table whose parent trans, in the change range, is
                // this record are removed last, after the additions above.
                foreach (DeletionContainer dContainer in changeRange.DeletionContainers.Values)
                {
                    if (dContainer.Record.Key.DefDbTableNo == utransTblNo)
                    {
                        StateTableUTransReader uTrans = dContainer.Record as StateTableUTransReader;
                        if (uTrans != null && uTrans.GetOTrans(changeRange, session)?.Key == Key && list.Contains(uTrans))
                        {
                            list.Remove(uTrans);
                        }
                    }
                }
            }
            else
            {
                // Cache path. The change range's utrans cache is keyed by this record's GlobalKey
                // and holds one item per utrans table. Nothing changes when there is no entry for
                // this trans or table.
                GlobalKey key = new GlobalKey(Key);
                List<UTransCacheItem> cacheItems;
                if (changeRange.UTransCache.TryGet(key, out cacheItems))
                {
                    var uTransCacheItem = cacheItems.FirstOrDefault(item => item.TableNo == utransTblNo);
                    if (uTransCacheItem != null)
                    {
                        foreach (var added in uTransCacheItem.Added)
                        {
                            if (list.Contains(added))
                            {
                                continue;
                            }

                            if (this.CheckFilter(added, filter, changeRange, session))
                            {
                                list.Add(added);
                            }
                        }

                        // Removals run after additions, so an item listed in both ends up removed.
                        foreach (var removed in uTransCacheItem.Removed)
                        {
                            list.Remove(removed);
                        }
                    }
                }
            }

            // Without a session there are no session modifications to apply.
            if (session == null)
            {
                return;
            }

            //after change range has been applied to cache. applies possible session changes on trans referrals
            foreach (StateTableReader changed in session.Modifications)
            {
                // Session modifications use the same old and new parent rules as the change range
                // loop, but created records get no special case and there is no deletion pass.
                if (changed.Key.DefDbTableNo != utransTblNo)
                {
                    continue;
                }

                if (!(changed is StateTableUTransReader uTrans))
                {
                    continue;
                }
                StateTableTransReader oldOTrans = uTrans.GetOTrans(null, null);
                StateTableTransReader newOTrans = uTrans.GetOTrans(changeRange, session);
                if (oldOTrans == null)
                {
                    if (newOTrans == null)
                    {
                        continue;
                    }

                    if (list.Contains(uTrans))
                    {
                        continue;
                    }

                    if (!newOTrans.Key.Equals(Key) || !list.All(r => r.Key.UniqueId != uTrans.Key.UniqueId) ||
                        !this.CheckFilter(uTrans, filter, changeRange, session))
                    {
                        continue;
                    }

                    list.Add(uTrans);
                }
                else if (newOTrans == null)
                {
                    if (oldOTrans.Key.Equals(Key) && list.Any(r => r.Key.UniqueId == uTrans.Key.UniqueId))
                    {
                        list.Remove(uTrans);
                    }
                }
                else if (oldOTrans.Key != newOTrans.Key)
                {
                    if (oldOTrans.Key.Equals(Key) && list.Any(r => r.Key.UniqueId == uTrans.Key.UniqueId))
                    {
                        list.Remove(uTrans);
                    }
                    else if (!list.Contains(uTrans) && newOTrans.Key.Equals(Key) &&
                             list.All(r => r.Key.UniqueId != uTrans.Key.UniqueId) &&
                             this.CheckFilter(uTrans, filter, changeRange, session))
                    {
                        list.Add(uTrans);
                    }
                }
            }
        }

        /// <summary>
        /// Accepts a record when every FIdArg in filters matches its value. Other argument types
        /// are ignored, as are FIdArgs whose field is not on the record's table, and a null set
        /// accepts everything. Example: a set with one FIdArg for field F with value 2 rejects a
        /// record whose F value does not contain 2 as judged by FieldExtensions.ValueContains.
        /// </summary>
        private bool CheckFilter(IRecord record, SqlArgSet filters = null, ChangeRangeAdapter changeRange = null, IApiSession session = null, RestrictionSet restrictions = null)
        {
            if (filters == null)
            {
                return true;
            }
            for (int i = 0; i < filters.Count; i++)
            {
                FIdArg arg = filters[i] as FIdArg;
                if (arg != null)
                {
                    Field field = record.Key.DefDb().FieldsFId(arg.FId);
                    if (field == null)
                    {
                        continue;
                    }

                    // The value is read through the change range and session, so pending edits
                    // count.
                    object val = record.Value<object>(changeRange, field, session, restrictions);
                    if (!FieldExtensions.ValueContains(field, val, arg.Value))
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Collects assigned utrans records for each assigned utrans definition of this trans, in
        /// definition order, under the same timing counter as UTrans.
        /// </summary>
        public List<StateTableUTransReader> AssignedUTrans(ChangeRangeAdapter changeRange, IApiSession session, RestrictionSet restrictionOptions)
        {
            using (new AppWatch(AppCounter.TransUTransTime, AppCounter.TransUTransCounter))
            {
                DefDbTrans defDb = (DefDbTrans)Key.DefDb();
                List<StateTableUTransReader> result = new List<StateTableUTransReader>();
                foreach (DefDbUTrans utransDefDb in defDb.AssignedUTrans)
                {
                    result.AddRange(AssignedUTrans(changeRange, utransDefDb, session, restrictionOptions));
                }

                return result;
            }
        }

        /// <summary>
        /// Assigned utrans of one table are those whose ChildTransGuid equals this record's unique
        /// id, not those with this record as parent. The guard requires this trans to be the child
        /// trans table of that utrans table.
        /// </summary>
        private IEnumerable<StateTableUTransReader> AssignedUTrans(ChangeRangeAdapter changeRange, DefDbUTrans utransDefDb, IApiSession session, RestrictionSet restrictionOptions)
        {
            DefGuard.IsChildTrans("the current trans is not the childTrans of utransTblNo", Key.DefDbTableNo, utransDefDb.TableNo);
            int utransTblNo = utransDefDb.TableNo;
            List<StateTableUTransReader> list = new List<StateTableUTransReader>();
            // A trans created in the change range has no server rows, so only pending records can
            // apply.
            if (changeRange == null || !changeRange.IsRecordCreated(this))
            {
                IEnumerable<StateTableUTransReader> enumerable = CallableFactory.Call<IRecordApi>().GetAssignedUTrans(utransDefDb.TableNo, Key.UniqueId, restrictionOptions, session);

                foreach (StateTableUTransReader stateTableUTransReader in enumerable)
                {
                    list.Add(stateTableUTransReader);
                }
            }

            if (changeRange == null)
            {
                return list;
            }

            // Only the change range is merged; the session is not consulted for assigned utrans.
            ApplyChangeRangeToCachedAssignedUTransList(changeRange, list, utransTblNo);
            return list;
        }

        /// <summary>
        /// Adds utrans records created in the change range whose ChildTransGuid is this record's
        /// unique id, then removes those held in a deletion container.
        /// </summary>
        private void ApplyChangeRangeToCachedAssignedUTransList(ChangeRangeAdapter changeRange, List<StateTableUTransReader> list, int utransTblNo)
        {
            foreach (StateTableReader reader in changeRange.Records)
            {
                if (changeRange.IsRecordCreated(reader) && reader.Key.DefDbTableNo == utransTblNo)
                {
                    StateTableUTransReader uTrans = reader as StateTableUTransReader;
                    if (uTrans != null && !list.Contains(uTrans) && uTrans.ChildTransGuid == Key.UniqueId)
                    {
                        list.Add(uTrans);
                    }
                }
            }

            // A deleted record is removed only while its ChildTransGuid still points at this
            // record.
            foreach (DeletionContainer dContainer in changeRange.DeletionContainers.Values)
            {
                IRecord iReader = dContainer.Record;
                if (iReader.Key.DefDbTableNo == utransTblNo)
                {
                    StateTableUTransReader uTrans = iReader as StateTableUTransReader;
                    if (uTrans != null && list.Contains(uTrans) && uTrans.ChildTransGuid == Key.UniqueId)
                    {
                        list.Remove(uTrans);
                    }
                }
            }
        }

        public override StateTableType Type => StateTableType.Trans;

        /// <summary>
        /// Returns the records that share this record's series guid, with pending work applied. It
        /// starts from server rows for the same parent table and trans table, removes records
        /// deleted in the change range, adds trans records from the change range with the same
        /// guid, and drops the first template found. Without a series guid the list is empty;
        /// without a change range the server list is returned with any template still in it.
        /// </summary>
        public List<StateTableTransReader> GetSeriesRecords(ChangeRangeAdapter changeRange, IApiSession session, RestrictionSet restrictionOptions)
        {
            Field seriesIdField = Key.DefDb().FieldsFId((int)FKenns.TransSeriesGuid);

            Guid? value = ValueType<Guid>(changeRange, seriesIdField, session);
            if (!value.HasValue)
            {
                return new List<StateTableTransReader>();
            }

            List<StateTableTransReader> list = CallableFactory.Call<IRecordApi>().GetTransRecords(
                GetParentTableNo(session), Key.DefDbTableNo, (int)FKenns.TransSeriesGuid,
                value.Value, restrictionOptions, session).ToList();

            if (changeRange == null)
            {
                return list;
            }

            // A copy is iterated because list is changed inside the loop, and removing from a List
            // while enumerating it throws.
            var outDated = list.ToArray();
            foreach (var old in outDated)
            {
                // A record counts as deleted when the change range holds a deletion container
                // under its GlobalKey.
                if (changeRange.DeletionContainers.ContainsKey(new GlobalKey(old.Key)))
                {
                    list.Remove(old);
                }
            }


            // Every pending trans record is checked whatever its table, using the series field
            // from this record's definition.
            foreach (StateTableReader reader in changeRange.Records.Where(r => r.Type == StateTableType.Trans))
            {
                Guid? innerValue = reader.ValueType<Guid>(changeRange, seriesIdField, session);
                if (innerValue.HasValue && innerValue.Value == value && !list.Contains<StateTableReader>(reader))
                {
                    list.Add(reader as StateTableTransReader);
                }
            }
            // wenn ein transsatz als gruppen vorlage markiert wurde, 
            // so ist dieser bei einer neuanlage nicht noch einmal zurückzugeben
            StateTableTransReader templateRecord = list.Where(r => r.Type == StateTableType.Trans)
                .FirstOrDefault(@record => @record.IsTemplate(changeRange, session));
            // Only the first template found is removed.
            if (templateRecord != null)
            {
                list.Remove(templateRecord);
            }
            return list;
        }

        #endregion

        #region Template Stuff

        /// <summary>
        /// Makes value the template of this record's series. The static overload does the work, and
        /// its boolean result is dropped.
        /// </summary>
        public void SetSerienTemplate(ChangeRangeAdapter changeRange, IApiSession session, StateTableReader value, RestrictionSet restrictionOptions)
        {
            SetSerienTemplate(changeRange, session, this, value, restrictionOptions);
        }

        public StateTableTransReader GetSerienTemplate(ChangeRangeAdapter changeRange, IApiSession session, RestrictionSet restrictionOptions = null)
        {
            return GetSerienTemplate(changeRange, this, session, restrictionOptions);
        }

        
        /// <summary>
        /// Throws a plain Exception when the parent unique id is empty, whereas Parent returns null
        /// in that case.
        /// </summary>
        public Guid GetParentUniqueId(ChangeRangeAdapter changeRange, IApiSession session)
        {
            Guid? val = this.ValueType<Guid>(changeRange, Key.DefDb().FieldsFId(FKenns.ParentUniqueId), session);
            if (val.HasValue)
            {
                return val.Value;
            }
            else
            {                
                throw new Exception("Bewegung ohne gefüllten Parent Bezug");
            }
        }

        // will create an StateTableKey based on a Trans Record.
        public static StateTableKey CreateMirrorKey(StateTableTransReader record, IApiSession session)
        {            
            // The mirror key combines the mirrored trans definition, the object category taken
            // from this record's XparentTableNo (read without a change range) and the same unique
            // id, so both sides share one id.
            DefDbTrans mirrorDefDb = ((DefDbTrans)record.Key.DefDb()).MirroredTrans;

            SecurityToken.FromThread();            
            return new StateTableKey(mirrorDefDb, (DefDbObjCat)record.ValueType<int>(null, record.Key.DefDb().FieldsFId(FKenns.XparentTableNo), 0, session).DefDb(), record.Key.UniqueId);
        }

        /// <summary>
        /// Finds the template of record's series. It first searches change range records of the
        /// same table that carry the same series guid and are templates, then asks the server by
        /// parent table, table and guid. Returns null when the table has no series field, the guid
        /// is empty, no template exists or the server's template is deleted in the change range. By
        /// the time the server is asked, record must be a StateTableTransReader, since it is cast
        /// for GetParentTableNo.
        /// </summary>
        public static StateTableTransReader GetSerienTemplate(ChangeRangeAdapter changeRange, StateTableReader record, IApiSession session, RestrictionSet restrictionOptions = null)
        {
            if (record == null)
            {
                throw new ArgumentNullException("record");
            }

            DefDb defDb = record.Key.DefDb();
            Field seriesField = defDb.FieldsFId(FKenns.TransSeriesGuid);
            if (seriesField == null)
            {
                return null;
            }

            Guid? value = record.ValueType<Guid>(changeRange, seriesField, session);
            if (!value.HasValue)
            {
                return null;
            }

            // Pending records are searched before the server, so a template set in this change
            // range is found before it is saved.
            if (changeRange != null)
            {
                foreach (StateTableReader cre in changeRange.Records)
                {
                    if (cre.Key.DefDbTableNo == record.Key.DefDbTableNo)
                    {
                        Guid? innerValue = cre.ValueType<Guid>(changeRange, defDb.FieldsFId(FKenns.TransSeriesGuid), session);
                        bool isTemplate = cre.IsTemplate(changeRange, session);
                        if (innerValue.HasValue && innerValue.Value == value && isTemplate)
                        {
                            return (StateTableTransReader)cre;
                        }
                    }
                }
            }

            int parentTableNo = ((StateTableTransReader) record).GetParentTableNo(session);            
            StateTableTransReader template = CallableFactory.Call<IRecordApi>().GetSeriesTemplate(parentTableNo,defDb.TableNo, value.Value, restrictionOptions, session);
            if (template == null)
            {
                return null;
            }

            // A server template that is deleted in the pending change range counts as absent.
            if (changeRange != null && changeRange.IsRecordDeleted(template))
            {
                return null;
            }

            return template;
        }
       
        // returns true if the 'record' was associated to template - false in all other cases 
        public static bool SetSerienTemplate(ChangeRangeAdapter changeRange, IApiSession session, StateTableReader record, StateTableReader newValue, RestrictionSet restrictionOptions)
        {
            // record must not be null, and newValue is read for its table number before any other
            // check. changeRange is used for every write, so it must not be null once a write is
            // reached.
            if (record == null)
            {
                throw new ArgumentNullException("record");
            }

            // The series and template fields are both looked up on newValue's table. A table
            // without a series field, or a record that is neither trans nor utrans, returns false
            // with nothing written.
            Field seriesIdField = DefUtils.Field(newValue.Key.DefDbTableNo, (int)FKenns.TransSeriesGuid);

            if(seriesIdField == null ||
                (record.Type != StateTableType.Trans && record.Type != StateTableType.UTrans))
            {
                return false;
            }

            Field templateField = DefUtils.Field(newValue.Key.DefDbTableNo, (int)FKenns.FlagTemplate);

            // check if new series instance is template, if not, cosntruct template and set template (send by proxy to the server)
            if (!newValue.IsTemplate(changeRange, session))
            {
                changeRange.SetValueImplicit(newValue, session, new FieldValue(templateField, true));
            }

            
            Guid? guid = newValue.ValueType<Guid>(changeRange, seriesIdField, session);            
            // serie id for the series (set initially if no exists)
            if (!FieldExtensions.IsFilled(seriesIdField, guid))
            {
                // A new guid is made only when the template has no filled series id; otherwise
                // record joins the template's existing series.
                guid = Guid.NewGuid();
                // zuerst auf Vorlage setzen!
                changeRange.SetValueImplicit(newValue, session, new FieldValue(seriesIdField, guid));
            }

            //dann erst die serieId setzen, da ansonsten schon das Setzen der serieId verboten werden kann
            //da das Template nocht nicht als Template klassifiziert wurde
            changeRange.SetValueImplicit(record, session, new FieldValue(seriesIdField, guid));

            // When newValue is not a trans reader, the work ends here. Only a trans template also
            // marks the trans records of its utranses.
            StateTableTransReader transReader = newValue as StateTableTransReader;
            if (transReader == null)
            {
                return true;
            }

            DefDbTrans defDb = record.Key.DefDb() as DefDbTrans;
            if (defDb != null)
            {
                // On the server every utrans table is processed; on the client only tables the
                // current rights settings allow selecting from.
                RightsSettings rSettings = RightsSettings.GetRightSettings();
                foreach (UTransChild utransChild in defDb.UTranses)
                {
                    int tableNo = utransChild.UTrans.TableNo;
                    if (!CallableFactory.IsClient ||
                        rSettings.CheckTableRight(TableRights.Select, tableNo))
                    {

                        // Children are read from the template, newValue, through the change range.
                        // Each is turned into its trans record, whose template flag is set to 1
                        // unless it already reads 1.
                        IEnumerable<StateTableUTransReader> utrans = transReader.UTrans(changeRange, tableNo, session);
                        foreach (StateTableUTransReader uTransReader in utrans)
                        {
                            StateTableTransReader trans = uTransReader.AsTrans(changeRange, session);
                            int? isPos = trans.ValueType<int>(changeRange, templateField, session);
                            if (isPos != 1)
                            {
                                changeRange.SetValueImplicit(trans, session, new FieldValue(templateField, "1"));
                            }
                        }

                    }
                }
            }

            return true;
        }

        #endregion

        #region Performance Hacks

        /// <summary>
        /// Passes the flag on to assigned utrans records for a non-mirror trans, and to the other
        /// side of a double-sided pair. The equality check at the top ends the recursion between
        /// the sides: if the other side calls back into this record, that call finds the flag
        /// already set and returns.
        /// </summary>
        public override void SetSyncWithWebClientFlag(bool flag, ChangeRangeAdapter changeRange, IApiSession session,
            RestrictionSet restrictionOptions = null)
        {
            if (_data.SyncWithWebClient == flag)
            {
                return;
            }

            _data.SyncWithWebClient = flag;
            // Assigned utrans are loaded, which can query the server, and their data flags are set
            // directly without recursing into them.
            if (!IsMirrorTrans)
            {
                IEnumerable<StateTableUTransReader> utrans =
                    AssignedUTrans(changeRange, session, restrictionOptions);
                foreach (StateTableUTransReader uTransReader in utrans)
                {
                    uTransReader.Data.SyncWithWebClient = flag;
                }
            }

            // Single-sided tables stop after the assigned utrans.
            if (!IsDoubleSided)
            {
                return;
            }

            // A mirror with a known main record pushes the flag to it; otherwise the stored other
            // side, if any, is updated. No other side is created here.
            if (IsMirrorTrans && TransRecordMainSide != null)
            {
                TransRecordMainSide.SetSyncWithWebClientFlag(flag, changeRange, session, restrictionOptions);
            }
            else if (TransRecordOtherSide != null)
            {
                TransRecordOtherSide.SetSyncWithWebClientFlag(flag, changeRange, session, restrictionOptions);
            }
        }

        /// <summary>
        /// Gets the LinkReaders for Predecessor.
        /// </summary>
        /// <param name="changeRange">The change range.</param>
        /// <param name="session">The session.</param>
        public List<StateTableLinkReader> GetLinkReaderForPredecessor(ChangeRangeAdapter changeRange, IApiSession session)
        {
            // Pending link records whose predecessor has this record's unique id are collected
            // first. Server links matched by OtransGuid follow, skipping any already present.
            List<StateTableLinkReader> result = new List<StateTableLinkReader>();

            if (changeRange != null)
            {
                foreach (var record in changeRange.Records)
                {
                    if (record.Type == StateTableType.Link)
                    {
                        StateTableLinkReader link = (StateTableLinkReader)record;
                        if (link.GetPredecessor(changeRange, session).Key.UniqueId == Key.UniqueId)
                        {
                            result.Add(link);
                        }
                    }
                }
            }

            // The server query fetches all links whose OtransGuid equals this unique id, and only
            // those not already in result are appended.
            var readers = CallableFactory.Call<IFilterApi>().InternalRetrieveAll(
                1, -1, null, new SqlArgSet
                {
                    new FIdArg(FKenns.OtransGuid, Key.UniqueId)
                }, null, session, null);

            if (readers != null)
            {
                var converted = readers.Cast<StateTableLinkReader>();
                result.AddRange(converted.Where(rec => !result.Contains(rec)));
            }

            return result;
        }

        /// <summary>
        /// Gets the LinkReaders for Successor.
        /// </summary>
        /// <param name="changeRange">The change range.</param>
        /// <param name="session">The session.</param>
        public List<StateTableLinkReader> GetLinkReaderForSuccessor(ChangeRangeAdapter changeRange, IApiSession session)
        {
            // Works like the predecessor lookup, but matches by successor. The server is asked
            // only for the first link whose ChildTransGuid equals this unique id, so at most one
            // server link is added.
            List<StateTableLinkReader> result = new List<StateTableLinkReader>();

            if (changeRange != null)
            {
                foreach (var record in changeRange.Records)
                {
                    if (record.Type == StateTableType.Link)
                    {
                        StateTableLinkReader link = (StateTableLinkReader)record;
                        if (link.GetSuccessor(changeRange, session).Key.UniqueId == Key.UniqueId)
                        {
                            result.Add(link);
                        }
                    }
                }
            }

            StateTableLinkReader reader = CallableFactory.Call<IFilterApi>().InternalRetrieveFirst(1, -1, null, new SqlArgSet
            {
                {new FIdArg(FKenns.ChildTransGuid, Key.UniqueId)}
            }, null, session, null) as StateTableLinkReader;

            // The server link is added only if the change range has not already supplied it.
            if (reader != null && !result.Contains(reader))
            {
                result.Add(reader);
            }

            return result;
        }

        #endregion
    }
}
