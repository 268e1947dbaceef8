/*
 * Handles catalog value lookup, copying of document links from one record to another, mandator
 * lookup and catalog cleanup for the record API. Calls marked as coming from the client first pass
 * a table rights check; server calls skip it. Reads go through the filter API obtained from
 * CallableFactory, optionally seen through a change range so pending edits are included.
 * CopyDocumentLinks writes nothing directly: it creates and checks new link records inside the
 * change range it was given and returns that range to the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CyroTix.Db.Connectionlib.RecordSet.DataSet;
using CyroTix.Db.Connectionlib.SQL;
using CyroTix.DefLib.Access.Db;
using CyroTix.DefLib.Access.Db.Impl;
using CyroTix.DefLib.Common.Enum;
using CyroTix.Framework.Logging;
using CyroTix.Framework.Session;
using CyroTix.Restricts.Extension;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Api;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Enum;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly;
using CyroTix.Server.DbLayer.Api.Lib.Util;
using CyroTix.Server.DbLayer.Lib.Db;
using CyroTix.Server.DbLayer.Lib.Db.Helper;
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Server.Network.Lib.Dispatcher;
using CyroTix.Toolkit.DB;
using CyroTix.Toolkit.Session;
using NodaTime;

namespace CyroTix.Server.DbLayer.Lib.ApiAdapter
{
    public partial class RecordApi : IRecordApi
    {
        /// <summary>
        /// Finds the first record of an object-category table whose searchFId field matches the
        /// lowercased search text, then returns that record's fId value, or null when the table is
        /// not an object category, nothing matches or fId is not a field of the table.
        /// </summary>
        public object GetObjCatFieldValue(int defNo, int fId, string search, int searchFId = 5,
                                          Guid? crId = null, RestrictionSet restrictions = null,
                                          IApiSession session = null, CallSource callSource = CallSource.Server)
        {
            if (callSource == CallSource.Client)
                CheckTableRightsCatalogOrView(defNo, fId);

            DefDbObjCat defDb = DefUtils.DefDb(defNo) as DefDbObjCat;
            if (defDb == null)
            {
                return null;
            }

            // Lowercased with the invariant culture, so the value sent to the filter does not
            // depend on the server's culture.
            search                = search.ToLowerInvariant();
            // When several records match, the ascending order on the search field decides which
            // one comes back first.
            StateTableReader item = CallableFactory.Call<IFilterApi>()
                    .InternalRetrieveFirst(defNo, -1, null, new SqlArgSet { new FIdArg(searchFId, search, true) }, new FIdOrderSet { new FIdOrder(DbOrder.Asc, searchFId) }, session, restrictions);
            if (item == null)
            {
                return null;
            }

            Field field = defDb.FieldsFId(fId);
            if (field == null)
            {
                return null;
            }

            // With no crId the value is read without a change range; with one, pending changes of
            // that range take part in the read.
            ChangeRangeAdapter changeRange = null;
            if (crId != null)
            {
                changeRange = ChangeRangeManager.GetChangeRange((Guid)crId, session);
            }

            return StateTableAccess.GetFieldValue<object>(session, changeRange, null, field.FId, item);
        }

        /// <summary>
        /// Adds a link to the target record for each document object linked to the source record
        /// that the target is not yet linked to. Returns null when no change range is found,
        /// nothing is linked to the source, or the target's record type is not handled.
        /// </summary>
        public ChangeRangeAdapter CopyDocumentLinks(IApiSession session, Guid? changeRangeGuid,
                                                    StateTableKey sourceKey, StateTableKey targetKey,
                                                    CallSource callSource = CallSource.Server)
        {
            // The change range is looked up without a session; a missing guid and an unknown range
            // both end the copy before anything is read.
            ServerChangeRange changeRange = changeRangeGuid.HasValue ? ChangeRangeManager.GetChangeRange((Guid)changeRangeGuid, null) : null;
            if (changeRange == null)
            {
                return null;
            }

            RestrictionSet restrictions = RestrictionSet.GetRestrictionOptions(SecurityToken.FromThread());
            int            mnd          = SecurityToken.FromThread().MandantId;

            List<StateTableTransReader> targetLinks = new List<StateTableTransReader>();

            // the mandant of global ObjectCategory-tables is always 0:
            DefDbObjCat source = DefUtils.DefDb(86) as DefDbObjCat;
            if (source != null && restrictions != null && source.IsGlobal)
            {
                mnd          = 0;
                restrictions =restrictions.CloneAndRemoveMandatorRestrictions();
            }

            // Read failures are logged and swallowed, so the copy goes on with only the links
            // still collected from the change range.
            try
            {
                StateTableReader record = sourceKey.Retrieve(session, restrictions, changeRange);
                SqlArgSet args = new SqlArgSet
                {
                    new FIdArg(FKenns.DmsLinkZugeordneterMandant, mnd, null, false),
                    new FIdArg(FKenns.DmsLinkZugeordneteTabelle, sourceKey.DefDbTableNo, null, false),
                    new FIdArg(FKenns.DmsLinkZugeordGuid, record.ValueType<Guid>(changeRange, FKenns.UniqueId, session), null, false),
                    new FIdArg((FKenns) 9021, "V", null, false)
                };
                // The parent clause's arguments are appended to args right after its text is
                // added, so the filter text and its parameters stay in step.
                string filter = FilterApiHelper.BuildAnd(349, args.Cast<FIdArg>().ToArray());
                Tuple<string, SqlArgSet> parentClause = FilterApiHelper.BuildParentClause(349, 86);
                filter = filter + " AND " + parentClause.Item1;
                args.AddRange(parentClause.Item2);
                StateTableReader[] links = CallableFactory.Call<IFilterApi>()
                        .InternalRetrieveAll(349, -1, filter, args, null, session, restrictions);
                if (links != null)
                {
                    targetLinks.AddRange(links.Cast<StateTableTransReader>());
                }
            }
            catch (Exception e)
            {
                LogWrapper.LogException(e, "error while reading document links");
            }

            // Deferred LINQ query: it is evaluated again each time it is enumerated, at both uses
            // below, against the current records of the change range.
            IEnumerable<StateTableReader> changedLinks = changeRange.Records
                                           .Where(record => record.Key.DefDbTableNo == 349);

            // ToList runs before AddRange, so the Exists check only skips links already read from
            // the database, by matching record unique ids.
            targetLinks.AddRange(changedLinks
                                           .Where(record => record.ValueType<Guid>(changeRange, FKenns.DmsLinkZugeordGuid, session) == (sourceKey.UniqueId))
                                           .Where(record => !targetLinks.Exists(stored => stored.Key.UniqueId == record.Key.UniqueId))
                                           .Cast<StateTableTransReader>()
                                           .ToList());

            // Nothing is linked to the source, so no target record is read and the change range is
            // not returned.
            if (targetLinks.Count == 0)
            {
                return null;
            }

            StateTableReader targetRecord = targetKey.Retrieve(session, restrictions, changeRange);
            // Despite its name, this list gathers the links already attached to the target record.
            // It is only used for the existence check in the loop, so duplicates in it do no harm.
            List<StateTableTransReader> sourceLinks = new List<StateTableTransReader>();
            try
            {
                SqlArgSet args = new SqlArgSet
                {
                    new FIdArg(FKenns.DmsLinkZugeordneterMandant, mnd, null, false),
                    new FIdArg(FKenns.DmsLinkZugeordneteTabelle, targetKey.DefDbTableNo, null, false),
                    new FIdArg(FKenns.DmsLinkZugeordGuid, targetRecord.ValueType<Guid>(changeRange, FKenns.UniqueId, session), null, false),
                    new FIdArg((FKenns) 9021, "V", null, false)
                };
                string filter = FilterApiHelper.BuildAnd(349, args.Cast<FIdArg>().ToArray());
                Tuple<string, SqlArgSet> parentClause = FilterApiHelper.BuildParentClause(349, 86);
                filter = filter + " AND " + parentClause.Item1;
                args.AddRange(parentClause.Item2);
                StateTableReader[] links = CallableFactory.Call<IFilterApi>()
                        .InternalRetrieveAll(349, -1, filter, args, null, session, restrictions);
                if (links != null)
                {
                    sourceLinks.AddRange(links.Cast<StateTableTransReader>());
                }
            }
            catch (Exception e)
            {
                LogWrapper.LogException(e, "error while reading document links");
            }

            sourceLinks.AddRange(changedLinks.Where(record =>
                    record.ValueType<Guid>(changeRange, FKenns.DmsLinkZugeordGuid, session) == (targetKey.UniqueId))
                    .Cast<StateTableTransReader>());

            DefDb linkDef = DefUtils.DefDb(349);

            Field fieldObjGuidTarget = DefUtils.Field(targetKey.DefDbTableNo, 999);
            Field fieldFKeyTarget;
            object   targetParentGuid;
            // The record type chooses the foreign-key field (FId 5 for catalog and object, 6 for
            // trans and utrans) and how the parent guid written into each new link is found.
            switch (targetRecord.Type)
            {
                case StateTableType.Catalog:
                case StateTableType.Object:
                    fieldFKeyTarget  = DefUtils.Field(targetKey.DefDbTableNo, 5);
                    targetParentGuid = targetRecord.ValueType<Guid>(changeRange, fieldObjGuidTarget, session);
                    break;
                case StateTableType.Trans:
                    fieldFKeyTarget  = DefUtils.Field(targetKey.DefDbTableNo, 6);
                    targetParentGuid = ((StateTableTransReader) targetRecord).GetParentUniqueId(changeRange, session);
                    break;
                // A utrans record is turned into its trans form, and targetRecord and targetKey
                // are replaced, so the new links point at that trans record and its key.
                case StateTableType.UTrans:
                {
                    StateTableTransReader targetAsTrans = ((StateTableUTransReader) targetRecord).AsTrans(changeRange, session);
                    targetRecord = targetAsTrans;
                    targetKey    = targetAsTrans.Key;
                    fieldFKeyTarget  = DefUtils.Field(targetKey.DefDbTableNo, 6);
                    targetParentGuid = targetAsTrans.GetParentUniqueId(changeRange, session);
                    break;
                }
                // For any other type no links are created, even though links were already read.
                default:
                    return null;
            }

            // Each source link's parent is a document object. A new link to the target is made
            // under it unless a target link already has that same parent.
            foreach (StateTableTransReader link in targetLinks)
            {
                StateTableObjCatReader docObject = link.Parent(changeRange, session);
                bool linkAlreadyExists = sourceLinks.Exists(targetLink =>
                        targetLink.GetParentUniqueId(changeRange, session)
                        == ((StateTableReader)docObject).Key.UniqueId);
                if (!linkAlreadyExists)
                {
                    // get current timezone of user
                    DateTimeZone timeZone = NodaTime.TimeZones.TzdbDateTimeZoneSource.Default.ForId(SecurityToken.FromThread().TimeZone);
                    // get datetime of current timezone
                    LocalDateTime localDateTime = SystemClock.Instance.GetCurrentInstant().InZone(timeZone).LocalDateTime;
                    // local time depending on user time zone
                    DateTime accessedOnTime = localDateTime.ToDateTimeUnspecified();
                    // The new link is created as a child of the document object inside the change
                    // range.
                    StateTableReader newLink = changeRange.Create(linkDef, session, docObject, null, null, null, null, null, null, null, null, restrictions);
                    // Fills the new link's fields: mandant, target table number, target unique id,
                    // the target's foreign-key text and parent guid, and the local time. The time
                    // is also stored as an hour and minute interval, for example 14:35 gives
                    // Intervall(14, 35).
                    changeRange.Check(session, newLink, true, restrictions, true, false,
                        new FieldValue(DefUtils.Field(349, 9201), mnd),
                        new FieldValue(DefUtils.Field(349, 9202), targetKey.DefDbTableNo),
                        new FieldValue(DefUtils.Field(349, 9204), targetKey.UniqueId),
                        new FieldValue(DefUtils.Field(349, 9205), "I"),
                        new FieldValue(DefUtils.Field(349, 11), "Dokumentzuordnung"),
                        new FieldValue(DefUtils.Field(349, 138), accessedOnTime),
                        new FieldValue(DefUtils.Field(349, 148), new Intervall(accessedOnTime.Hour, accessedOnTime.Minute)),
                        new FieldValue(DefUtils.Field(349, 9021), "V"),
                        new FieldValue(DefUtils.Field(349, 9203), targetRecord.Value<string>(changeRange, fieldFKeyTarget, session)),
                        new FieldValue(DefUtils.Field(349, 9225), targetParentGuid));
                }
            }

            // The caller gets back the same change range, now holding the new links.
            return changeRange;
        }

        public int GetMandatorId(int defdbno, int fid, string search)
        {
            // Stays 0 when the query returns no record set or no rows.
            int mandatorNo = 0;

            DefDb db = DefUtils.DefDb(defdbno);

            Statement statement = new Statement(
            "SELECT TOP 1 " + db.FieldsFId(FKenns.MandatorId).ColumnName + " FROM " + db.DbTable + " WHERE "
                    + db.FieldsFId(fid).ColumnName + " = " + "@p0",
                new Dictionary<string, object> { { "@p0", search } });
            using (DataSetRecordSet recordSet = CallableFactory.Call<IRecordApi>().InternalExecuteQuery(statement, null, -1, -1, false))
            {
                if (recordSet == null || recordSet.Tables[0].Rows.Count <= 0)
                {
                    return mandatorNo;
                }

                // The first column of the first row is the only one selected, the mandator value.
                // A database null turns into an empty string here and leads to the first
                // exception.
                string mandatorNoStr = recordSet.Tables[0].Rows[0][0].ToString();
                if (string.IsNullOrEmpty(mandatorNoStr))
                {
                    throw new Exception("Table " + defdbno + " has no mandator?");
                }

                // For example "3" parses to 3; text such as "x" is not an integer and throws.
                if (!int.TryParse(mandatorNoStr, out mandatorNo))
                {
                    throw new Exception("Table " + defdbno + " has strange mandator!");
                }
            }

            return mandatorNo;
        }

        /// <summary>
        /// Client calls need Update rights on the catalog table. The result comes from
        /// CatalogHelper, run with a new SqlExecutionHandle for this call alone.
        /// </summary>
        public bool CatalogCleanUp(int catTblNo, Guid catGuid, string oldValue, string newValue, CallSource callSource = CallSource.Server)
        {
            if (callSource == CallSource.Client)
                CheckTableRights(catTblNo, TableRights.Update);

            return CatalogHelper.CatalogCleanUp(catTblNo, catGuid, oldValue, newValue, new SqlExecutionHandle());
        }
    }
}
