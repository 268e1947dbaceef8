/*
 * Reads state tables whose definition is an object or a catalog. The constructors get
 * StateTableObjCatData through the StateTableManager instance, then check the key's definition
 * type. TypeCatalog follows an object's type field to the matching record in its type catalog.
 * Trans collects a catalog's transaction children by querying IRecordApi, then adds pending
 * records from a ChangeRangeAdapter and drops pending deletions. IsGlobal and Type are both worked
 * out from the key's definition type.
 */
using JetBrains.Annotations;
using CyroTix.DefLib.Access.Db;
using CyroTix.DefLib.Access.Db.Impl;
using CyroTix.DefLib.Common.Enum;
using CyroTix.Framework;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Api;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Enum;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly.Data;
using CyroTix.Server.DbLayer.Api.Lib.Util;
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Server.Network.Lib.Dispatcher;
using CyroTix.Toolkit.Session;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using static CyroTix.Server.DbLayer.Api.Lib.StateTableManager;

namespace CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly
{
    [Serializable]
    public sealed class StateTableObjCatReader : StateTableReader
    {
        public StateTableObjCatReader(StateTableKey readerKey, [NotNull] StateTableData data) : base(
            Instance().Get(readerKey, key => new StateTableObjCatData(key, data)), readerKey)
        {
            // The guard runs after the base constructor, so the key is checked only after data for
            // it has already been obtained.
            Guard.IsType("should be an object or catalog", typeof(DefDbObject), typeof(DefDbObjCat),
                readerKey.DefDb());
        }

        public StateTableObjCatReader(StateTableKey readerKey, [NotNull] Dictionary<int, object> data) :
            base(Instance().Get(readerKey, key => new StateTableObjCatData(key, data), data), readerKey)
        {
            Guard.IsType("should be an object or catalog", typeof(DefDbObject), typeof(DefDbObjCat),
                readerKey.DefDb());
        }

        public StateTableObjCatReader([NotNull] StateTableObjCatData data) : base(data) { }

        /// <summary>
        /// The factory builds data from the serialized "Key" entry alone and passes none of the
        /// record values.
        /// </summary>
        internal StateTableObjCatReader(SerializationInfo info, StreamingContext context) :
            base(info, context, key => new StateTableObjCatData(info.GetValue("Key", typeof(StateTableKey)) as StateTableKey)) { }

        /// <summary>
        /// Only a catalog's own IsGlobal flag counts, so objects and any other definition types are
        /// never global.
        /// </summary>
        public override bool IsGlobal(ChangeRangeAdapter changeRange, IApiSession session) =>
            (Key.DefDb() as DefDbObjCat)?.IsGlobal ?? false;

        public StateTableReader TypeCatalog(ChangeRangeAdapter changeRange, IApiSession session,
            RestrictionSet restrictionOptions = null)
        {
            var defdb = Key.DefDb();
            // The value of the AllType field is passed unchanged as the id of the catalog record
            // to look up.
            var klassId = Value<object>(changeRange, defdb.FieldsFId(FKenns.AllType), session, null);
            // The cast throws InvalidCastException when the key is a catalog, so this works only
            // on object readers.
            var catalog = ((DefDbObject)defdb).TypeCat;
            return CallableFactory.Call<IRecordApi>().GetObjCatByObjCatId(catalog.TableNo, klassId,
                restrictionOptions, session);
        }

        public IEnumerable<StateTableTransReader> Trans(ChangeRangeAdapter cr, IApiSession session,
            RestrictionSet restrictions = null, int? transTblNo = null, FIdOrderSet orderSet = null)
        {
            var result = new List<StateTableTransReader>();
            // With no table number, every trans table listed on the catalog is queried, and a
            // non-catalog key returns an empty list.
            if (transTblNo == null)
            {
                if (!(Key.DefDb() is DefDbObjCat catalog)) return result;
                foreach (var transChild in catalog.Transes)
                    try
                    {
                        // A SecurityException from one table is swallowed, so that table is
                        // skipped while the others still add their rows.
                        Trans(cr, session, restrictions, transChild.Trans.TableNo, result, orderSet);
                    }
                    catch (System.Security.SecurityException)
                    {
                    }
            }
            else
            {
                // With an explicit table number, no catalog check is made and exceptions are not
                // caught.
                Trans(cr, session, restrictions, transTblNo.Value, result, orderSet);
            }

            return result;
        }

        /// <summary>
        /// Appends to the caller's list instead of returning one, so several tables build up in
        /// query order.
        /// </summary>
        private void Trans(ChangeRangeAdapter cr, IApiSession session, RestrictionSet restrictions, int transTblNo,
            List<StateTableTransReader> result, FIdOrderSet orderSet = null)
        {
            var stateTableTransReaders = CallableFactory.Call<IRecordApi>()
                .GetTransChildren(transTblNo, Key, orderSet, restrictions, session);
            result.AddRange(stateTableTransReaders);
            // Without a change range, the database rows are the whole answer.
            if (cr == null)
                return;
            //because the ChangeRange can contain records that have not been written into the database, we need to augment the databse results with those results
            foreach (var record in cr.Records)
            {
                if (!(record is StateTableTransReader transReader))
                    continue;
                if (transReader.Key.DefDbTableNo != transTblNo)
                    continue;
                var transKlassRef = transReader.ValueType<Guid>(cr, FKenns.ParentUniqueId, session);
                var isTemplate = transReader.IsTemplate(cr, session);
                // A pending record is added only when it is in this table, names this reader's
                // UniqueId as parent, is not a template, and is not already in the list.
                if (transKlassRef == Key.UniqueId && !isTemplate && !result.Contains(transReader))
                    result.Add(transReader);
            }

            //next, checking if there are any Trans that have to be deleted
            foreach (var deletion in cr.DeletionContainers.Values)
            {
                if (!(deletion.Record is StateTableTransReader transReader))
                    continue;
                if (transReader.Key.DefDbTableNo != transTblNo)
                    continue;
                // Deletions are applied after additions, so a record that is both added and
                // deleted in the change range ends up absent.
                if (result.Contains(transReader))
                    result.Remove(transReader);
            }
        }

        public override StateTableType Type
        {
            get
            {
                // Object is tested before catalog, and any other definition type throws
                // ArgumentException.
                if (Key.DefDb() is DefDbObject) return StateTableType.Object;
                if (Key.DefDb() is DefDbObjCat) return StateTableType.Catalog;
                throw new ArgumentException("wrong statetable type for key");
            }
        }
    }
}
