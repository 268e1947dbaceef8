using ZalroNor.Context;
using ZalroNor.Util;
using CyroTix.DefLib.Access.Db;
using CyroTix.DefLib.Access.Db.Impl;
using CyroTix.DefLib.Access.Dtd;
using CyroTix.Framework.Logging;
using CyroTix.Framework.Session;
using CyroTix.Process.Lib.Util;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Api;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Enum;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly;
using CyroTix.Server.DbLayer.Api.Lib.Util;
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Toolkit.Consts;
using CyroTix.Toolkit.Session;
using CyroTix.Db.Connectionlib.SQL;
using CyroTix.MultiLang;
using CyroTix.Restricts.Extension;
using System;
using System.Collections.Generic;
using System.Linq;
using FromServerOnly = CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly;

namespace CyroTix.DBLayer.Traditional.API
{
    public partial class LhStateTableApi : ILhStateTableApiScripting
    {
        public IList<FromServerOnly.IRecord> TransRecordSuccessorsEx(IAppContext env, FromServerOnly.IRecord record, int? defno, object filterTree)
        {
            // A StateTableTemplate is rejected even though it is a record, so followers are only
            // looked up for concrete records; both rejections log and return null rather than an
            // empty list.
            if (record == null || record is FromServerOnly.StateTableTemplate)
            {
                DebugLog.Log(env, LogCategories.ErrorAll, "GetTransRecordSuccessors", LangHelper.T("3622#Der reingereichte Datensatz ist null oder der Typ ist nicht korrekt"));
                return null;
            }

            // Followers are fetched under the current thread's restriction options and the change
            // range taken from env, so callers only see records their restrictions allow.
            var stateTables = CallableFactory.Call<IRecordApi>().GetFollowers(
                record.Key.UniqueId,
                record.Key.DefDbTableNo,
                StateTableAccess.ChangeRangeFromEnv(env),
                defno,
                CallableFactory.IsClient,
                env.Find<IApiSession>(RuleArgNames.ApiSession),
                RestrictionSet.GetRestrictionOptions(SecurityToken.FromThread())
            );
            var ret = new List<FromServerOnly.IRecord>();
            // Only a delegate taking a record is applied as a filter; any other filterTree value,
            // null included, returns every follower unfiltered.
            if (filterTree is Func<FromServerOnly.IRecord, object> filter)
            {
                foreach (var st in stateTables)
                {
                    // The filter result goes through Helper.ReturnToBool, so the delegate may
                    // return a non-boolean value; a record is kept only when that conversion
                    // yields true.
                    if (Helper.ReturnToBool(filter(st)))
                    {
                        ret.Add(st);
                    }
                }
            }
            else
            {
                ret.AddRange(stateTables);
            }

            return ret;
        }

        public FromServerOnly.IRecord CreateTransRecordWithValues(IAppContext env, int defDbTableNo, FromServerOnly.IRecord parent, FromServerOnly.IRecord source, IList<FIdPair> fIdPairs, params FieldValue[] values)
        {
            return CreateTransRecordWithValues2(env, defDbTableNo, parent, source, null, fIdPairs, values);
        }

        public FromServerOnly.IRecord CreateTransRecordWithValues2(IAppContext env, int defDbTableNo, FromServerOnly.IRecord parent, FromServerOnly.IRecord source, Guid? guid, IList<FIdPair> fIdPairs, params FieldValue[] values)
        {
            // The template check comes before the null/type check so a template parent is logged
            // with its own message (3623) instead of the generic one.
            if (parent is FromServerOnly.StateTableTemplate)
            {
                DebugLog.Log(env, LogCategories.ErrorAll, "CreateTransRecordWithValues", LangHelper.T("3623#Der Typ des reingereichten Datensatzes ist nicht korrekt"));
                return null;
            }

            if (parent == null || (parent.Type != StateTableType.Object && parent.Type != StateTableType.Catalog))
            {
                DebugLog.Log(env, LogCategories.ErrorAll, "CreateTransRecordWithValues", LangHelper.T("3622#Der reingereichte Datensatz ist null oder der Typ ist nicht korrekt"));
                return null;
            }

            var parentDefDbObjCat = (DefDbObjCat)parent.Key.DefDb();
            // Only transaction tables that are physical children of the parent's definition
            // qualify; a table number defined for the parent but not a physical child falls
            // through to the error at the end.
            foreach (var trans in parentDefDbObjCat.Transes.Where(t => parentDefDbObjCat.IsTransPhysicalChild(t.Trans.TableNo)))
            {
                if (trans.Trans.TableNo == defDbTableNo)
                {
                    // The parent is cast to StateTableReader here; a parent of another IRecord
                    // type fails the cast with an exception rather than returning null.
                    var st = StateTableAccess.CreateTransRecord(env, defDbTableNo, (FromServerOnly.StateTableReader)parent, null, guid);

                    // Explicit values come first and mapped source values are appended after them,
                    // so if both target the same field the source value is set later in the list.
                    var valuesToSet = new List<FieldValue>();
                    if (values != null)
                    {
                        valuesToSet.AddRange(values);
                    }

                    // Copying from the source needs both source and fIdPairs; either being null
                    // skips the mapping silently.
                    if (source != null && fIdPairs != null)
                    {
                        var sourceDefDb = DefUtils.DefDb(source.Key.DefDbTableNo);
                        var destinationDefDb = DefUtils.DefDb(st.Key.DefDbTableNo);
                        // Each pair maps FId1 on the source definition to FId2 on the new record's
                        // definition; pairs where either field id is unknown are dropped without
                        // logging.
                        var fieldValueFromPairs = fIdPairs.Select(fIdPair => new
                            {
                                fIdPair,
                                sourceField = sourceDefDb.FieldsFId(fIdPair.FId1)
                            })
                            .Select(c => new
                            {
                                c.fIdPair,
                                c.sourceField,
                                destinationField = destinationDefDb.FieldsFId(c.fIdPair.FId2)
                            })
                            .Where(c => c.sourceField != null && c.destinationField != null)
                            .Select(c => new FieldValue(c.destinationField, StateTableAccess.GetFieldValue<object>(env, c.sourceField.FId, source)))
                            .ToList();
                        valuesToSet.AddRange(fieldValueFromPairs);
                    }

                    // SetValue is skipped when nothing is to be set, so with no values and no
                    // usable pairs the record is returned exactly as created.
                    if (valuesToSet.Count > 0)
                    {
                        StateTableAccess.SetValue(env, st, valuesToSet.ToArray());
                    }

                    return st;
                }
            }

            DebugLog.Log(env, LogCategories.ErrorAll, "CreateTransRecordWithValues", LangHelper.T("3575#Bewegungen können nur zu Objekten/Katalogen angelegt werden wenn diese in der DefDb-Datei definiert und über die Opp freigeschaltet sind."));
            return null;
        }

        public FromServerOnly.IRecord CreateTransRecord(IAppContext env, int defDbTableNo, FromServerOnly.IRecord parent, int? clientId, Guid? guid = null)
        {
            if (parent == null || (parent.Type != StateTableType.Object && parent.Type != StateTableType.Catalog))
            {
                DebugLog.Log(env, LogCategories.ErrorAll, "CreateTransRecord", LangHelper.T("3622#Der reingereichte Datensatz ist null oder der Typ ist nicht korrekt"));
                return null;
            }

            var parentDefDbObjCat = (DefDbObjCat)parent.Key.DefDb();
            foreach (var trans in parentDefDbObjCat.Transes.Where(t => parentDefDbObjCat.IsTransPhysicalChild(t.Trans.TableNo)))
            {
                if (trans.Trans.TableNo == defDbTableNo)
                {
                    // Unlike CreateTransRecordWithValues2, a template parent is not rejected here,
                    // and the as-cast passes null for a parent that is not a StateTableReader.
                    return StateTableAccess.CreateTransRecord(env, defDbTableNo, parent as FromServerOnly.StateTableReader, clientId, guid);
                }
            }

            DebugLog.Log(env, LogCategories.ErrorAll, "CreateTransRecord", LangHelper.T("3575#Bewegungen können nur zu Objekten/Katalogen angelegt werden wenn diese in der DefDb-Datei definiert und über die Opp freigeschaltet sind."));
            return null;
        }

        public FromServerOnly.IRecord GetRecord(IAppContext env, int defNo, int fId, object search, int? clientId, bool? useRestrictions, bool? useStoreRestrictions)
        {
            // A null restriction set means no security context applies, and the lookup then runs
            // unrestricted; clientId and useRestrictions are ignored in that case.
            var currentRestriction = RestrictionSet.GetRestrictionOptions(SecurityToken.FromThread());

            if (currentRestriction == null)
            {
                // Both retrieval calls return just the first record whose field fId matches
                // search, or null when none does.
                return CallableFactory.Call<IFilterApi>().InternalRetrieveFirst(
                    defNo,
                    -1,
                    null,
                    new SqlArgSet { new FIdArg(fId, search) },
                    null,
                    env.Find<IApiSession>(RuleArgNames.ApiSession),
                    null,
                    false,
                    false
                );
            }

            if (clientId != null)
            {
                // The clone changes only the client restriction for this lookup and leaves the
                // thread's restriction set unchanged.
                currentRestriction = currentRestriction.CloneAndChangeMandatorRestriction(clientId.Value);
            }

            if (useRestrictions != null)
            {
                // User restrictions are removed only for an explicit false; null and true both
                // keep them.
                if (!useRestrictions.Value)
                {
                    currentRestriction = currentRestriction.CloneAndRemoveUserRestrictions();
                }
            }

            return CallableFactory.Call<IFilterApi>().InternalRetrieveFirst(
                defNo,
                -1,
                null,
                new SqlArgSet { new FIdArg(fId, search) },
                null,
                env.Find<IApiSession>(RuleArgNames.ApiSession),
                currentRestriction,
                false,
                false
            );
        }

        public FromServerOnly.IRecord GetRecordEx(IAppContext env, int defNo, int? ifTransObjCatDefNo, int fId,
            object search, int? clientId, bool? useRestrictions, bool? useStoreRestrictions)
        {
            return this.GetRecordNew(env, defNo, ifTransObjCatDefNo, fId, search, clientId, useRestrictions, useStoreRestrictions);
        }

        public FromServerOnly.IRecord GetRecordNew(IAppContext env, int defNo, int? ifTransObjCatDefNo, int fId,
            object search, int? clientId, bool? useRestrictions = null, bool? useStoreRestrictions = null)
        {
            // The extra arguments are fixed as null, -1 and true on every call through this
            // method.
            return this.GetRecordNew2(env, defNo, ifTransObjCatDefNo, fId, search, clientId, null, -1,
                true, useRestrictions, useStoreRestrictions);
        }
    }
}
