/*
 * Manages UTrans records under a Trans record: listing them, creating one after a predecessor or
 * under a parent, computing the next sort value, and linking an existing record at a chosen
 * position. Each public method first checks its inputs. When a check fails it writes a localized
 * DebugLog entry and returns null (or -1); otherwise it takes the change range and session out of
 * the IAppContext under RuleArgNames keys and delegates to StateTableAccess or the reader types.
 * The field keyed FKenns.UtransSortOrder carries the order of the UTrans records. Inserting at a
 * position raises every sibling at or after it by one before the new record receives that
 * position, and these values are written through the change range with SetValueImplicit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalroNor.Context;
using CyroTix.DefLib.Access.Db;
using CyroTix.DefLib.Access.Db.Impl;
using CyroTix.DefLib.Common.Enum;
using CyroTix.Framework.Logging;
using CyroTix.Framework.Session;
using CyroTix.Process.Lib.Util;
using CyroTix.Server.CoreApi.Lib;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly;
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Toolkit.Consts;
using CyroTix.Toolkit.Session;
using CyroTix.MultiLang;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Enum;
using CyroTix.Server.DbLayer.Api.Lib.Util;

namespace CyroTix.DBLayer.Traditional.API
{
    public partial class LhStateTableApi : ILhStateTableApiScripting
    {
        /// <summary>
        /// UTrans aller ChildTrans
        /// </summary>
        /// <param name="env"></param>
        /// <param name="record"></param>
        /// <returns></returns>
        public IList<IRecord> GetAllUTransFromChildTrans(IAppContext env, IRecord record)
        {
            // Only a StateTableTransReader can list its assigned UTrans; any other type, and null,
            // fails the pattern match and yields null rather than an empty list.
            if (!(record is StateTableTransReader iRecord))
            {
                DebugLog.Log(env, LogCategories.Brick, "GetOTransRecordFromUTransRecord", LangHelper.T("3623#Der Typ des reingereichten Datensatzes ist nicht korrekt")); //LngDefaultText
                return null;
            }

            // The `as` cast yields null when the context holds an IChangeRange that is not a
            // ChangeRangeAdapter.
            var changeRange = env.Find<IChangeRange>(RuleArgNames.ChangeRange) as ChangeRangeAdapter;
            var session = env.Find<IApiSession>(RuleArgNames.Session);

            // Restriction options are built from the current thread's security token, and the lazy
            // sequence is materialized into a list of IRecord.
            return iRecord.AssignedUTrans(changeRange, session, RestrictionSet.GetRestrictionOptions(SecurityToken.FromThread()))
                .Cast<IRecord>().ToList();
        }

        /// <summary>
        /// Erstellt und initialisiert eine neue UTrans im Nachfolger. Der Nachfolger muss ein berechnetes Übergabefeld haben, mit dem die Verpointerung hergestellt wird.
        /// </summary>
        /// <remarks>Sollte nur verwendet werden, wenn der Vorgänger eine UTrans ist. Im Vorgänger muss (gemäß der PreLoads) auf jeden Fall das Feld des Übergabefeld sein.</remarks>
        // ReSharper disable once OptionalParameterHierarchyMismatch
        public IRecord CreateUTransRecordSuccessor(IAppContext env, int defDbTableNo, IRecord predecessor,
            IRecord parent, Guid? guid = null)
        {
            // Null records and StateTableTemplate instances are refused for both predecessor and
            // parent, and null is returned without creating anything.
            if (predecessor == null || predecessor is StateTableTemplate || parent == null || parent is StateTableTemplate)
            {
                DebugLog.Log(env, LogCategories.Brick, "CreateUTransRecordSuccessor",
                    LangHelper.T("3622#Der reingereichte Datensatz ist null oder der Typ ist nicht korrekt")); //LngDefaultText
                return null;
            }

            // The table number must resolve to a DefDbUTrans definition, otherwise nothing is
            // created.
            if (!(DefUtils.DefDb(defDbTableNo) is DefDbUTrans))
            {
                DebugLog.Log(env, LogCategories.Brick, "CreateUTransRecordSuccessor",
                    LangHelper.T("3684#Die reingereichte DefNo ist keine Unterbewegung")); //LngDefaultText
                return null;
            }

            var apiSession = env.Find<IApiSession>(RuleArgNames.Session);
            var changeRange = StateTableAccess.ChangeRangeFromEnv(env);

            // This direct cast throws InvalidCastException when the predecessor passed the checks
            // above but is not a StateTableUTransReader, instead of logging and returning null.
            var privateIRecord = (StateTableUTransReader)predecessor;

            // The predecessor's own parent, resolved through the change range and session, is
            // passed along with the given parent; the optional guid is forwarded as it stands.
            var record = StateTableAccess.CreateUTransRecordSuccessor(env, defDbTableNo, (StateTableReader)parent,
                privateIRecord, privateIRecord.GetParent(changeRange, apiSession), null, guid);

            // The new record copies the predecessor's sort-order value, so right after creation
            // both share the same UtransSortOrder. The field is looked up on each record's own
            // DefDb because the two tables can differ.
            changeRange.SetValueImplicit(record, apiSession, new FieldValue(record.Key.DefDb().FieldsFId(FKenns.UtransSortOrder), predecessor.Value<object>(changeRange,
                    predecessor.Key.DefDb().FieldsFId(FKenns.UtransSortOrder), apiSession)));

            return record;
        }

        /// <summary>
        /// Liefert den nächsten freien Sortierwert (ID) in UTrans ab
        /// </summary>
        /// <param name="env">Umgebung</param>
        /// <param name="defDbTableNo">UTrans</param>
        /// <param name="otrans">Vorfahren Bewegung</param>
        /// <returns>Nächster Sortierwert (ID)</returns>
        public decimal GetNextFreeUTransSortValue(IAppContext env, int defDbTableNo, IRecord otrans)
        {
            // Both failure paths return -1, which callers must tell apart from real results; those
            // are at least 1 because they are a count plus one.
            if (otrans == null)
            {
                // es wurde null reingereicht.
                DebugLog.Log(env, LogCategories.Brick, "GetNextFreeUTransSortValue",
                    LangHelper.T("3621#Der reingereichte Datensatz ist null")); //LngDefaultText
                LogWrapper.Write("GetNextFreeUTransSortValue: " + LangHelper.T("3621#Der reingereichte Datensatz ist null"), // ReSharper disable once LocalizableElement
                    LogCategories.Error);
                return -1;
            }

            // A record that is a StateTableReader but not a StateTableTransReader passes this
            // check and then throws at the cast below.
            if (!(otrans is StateTableReader iRecord))
            {
                // es ist die falsche Instanz. Vermutlich wurde die Erweiterungsklasse Falsch definiert.
                DebugLog.Log(env, LogCategories.Brick, "GetNextFreeUTransSortValue",
                    LangHelper.T("3623#Der Typ des reingereichten Datensatzes ist nicht korrekt")); //LngDefaultText

                // ReSharper disable once LocalizableElement
                LogWrapper.Write("GetNextFreeUTransSortValue: " +
                                 LangHelper.T("3623#Der Typ des reingereichten Datensatzes ist nicht korrekt"), LogCategories.Error);
                return -1;
            }

            var changeRange = env.Find<IChangeRange>(RuleArgNames.ChangeRange) as ChangeRangeAdapter;
            var session = env.Find<IApiSession>(RuleArgNames.Session);

            // The value comes from how many UTrans of the given table the parent currently shows,
            // not from the stored sort values: three visible siblings give 4, none gives 1.
            return ((StateTableTransReader)iRecord).UTrans(changeRange, defDbTableNo, session, RestrictionSet.GetRestrictionOptions(SecurityToken.FromThread()))
                       .Count() + 1;
        }

        /// <summary>
        /// Erstellt eine UTrans und verpointert sie.
        /// Es wird ermittelt ob das eingereichte Begewungsetikett unter der UEbersatz-Bewegung liegt.
        /// </summary>
        /// <param name="env"></param>
        /// <param name="defDbTableNo"></param>
        /// <param name="parent">Übersatz-Bewegung</param>
        /// <param name="utransRecord">Zu verpointernde UTrans</param>
        /// <param name="position">Die Position der zu verlinkenden UTrans. Falls null wird sie hinten angehängt</param>
        /// <returns></returns>
        public IRecord AddUTransToOTrans(IAppContext env, int defDbTableNo, IRecord parent, IRecord utransRecord,
            int? position)
        {
            // Check input records
            if (parent == null)
            {
                DebugLog.Log(env, LogCategories.Brick, "AddUTransToOTrans",
                    LangHelper.T("3621#Der reingereichte Datensatz ist null") + ": " + RuleArgNames.ParentRecord);
                return null;
            }

            if (utransRecord == null)
            {
                DebugLog.Log(env, LogCategories.Brick, "AddUTransToOTrans",
                    LangHelper.T("3621#Der reingereichte Datensatz ist null") + ": " + RuleArgNames.TransRecord);
                return null;
            }

            // The parent must be a Trans-type StateTableReader; the utrans record only has to be
            // some StateTableReader and is narrowed further below.
            if ((parent.Type != StateTableType.Trans) || !(parent is StateTableReader))
            {
                DebugLog.Log(env, LogCategories.Brick, "AddUTransToOTrans",
                    LangHelper.T("3622#Der reingereichte Datensatz ist null oder der Typ ist nicht korrekt") + ": " + RuleArgNames.ParentRecord);
                return null;
            }

            if (!(utransRecord is StateTableReader))
            {
                DebugLog.Log(env, LogCategories.Brick, "AddUTransToOTrans",
                    LangHelper.T("3622#Der reingereichte Datensatz ist null oder der Typ ist nicht korrekt") + ": " + RuleArgNames.TransRecord);
                return null;
            }

            // The table number is validated before the change range is touched, so an unsuitable
            // definition leaves every record unchanged.
            if (!(DefUtils.DefDb(defDbTableNo) is DefDbUTrans))
            {
                // The defDbTableNo is not pointing to an unterbewegung defdb object
                DebugLog.Log(env, LogCategories.Brick, "AddUTransToOTrans",
                    LangHelper.T("3684#Die reingereichte DefNo ist keine Unterbewegung")); //LngDefaultText
                return null;
            }

            // Get references to environment objects
            var changeRange = env.Find<IChangeRange>(RuleArgNames.ChangeRange) as ChangeRangeAdapter;
            var session = env.Find<IApiSession>(RuleArgNames.Session);

            // Get t the vertical rest searching filter
            var restrictionOptions = RestrictionSet.GetRestrictionOptions(SecurityToken.FromThread());

            // get entry info from def-db of parent object
            // ReSharper disable once PossibleNullReferenceException
            var utransDefDb = ((DefDbTrans)parent.Key.DefDb()).UTranses.Find(utrDefDb =>
                utrDefDb.UTrans.TableNo == defDbTableNo);
            // The parent's DefDbTrans must list this UTrans table among its UTranses; the second
            // comparison repeats the Find predicate, so only a missing entry fails here.
            if ((utransDefDb == null) || (utransDefDb.UTrans.TableNo != defDbTableNo))
            {
                //LngDefaultText
                DebugLog.Log(env, LogCategories.Brick, "AddUTransToOTrans",
                    LangHelper.T("3579#Unterbewegungen können nur zu Bewegungen angelegt werden, wenn diese in der DefDb-Datei definiert sind und deren Objekt/Katalog diese Bewegung über die Opp freigeschaltet hat."));
                return null;
            }

            // trans = stateTableTrans
            var trans = utransRecord as StateTableTransReader;
            // A StateTableTransReader is used as it stands and a StateTableUTransReader is
            // converted via AsTrans; any other reader leaves trans null, and that null is passed
            // to LinkUTrans.
            if (trans == null)
            {
                var privIRecord = utransRecord as StateTableUTransReader;
                if (privIRecord != null)
                {
                    trans = privIRecord.AsTrans(changeRange, session,
                        RestrictionSet.GetRestrictionOptions(SecurityToken.FromThread()));
                }
            }

            var stateTransParent = (StateTableTransReader)parent;

            // Existing siblings of the same table are read once into an array; both the count and
            // the shifting loop work on this snapshot, which is taken before the new link exists.
            var utransArray = stateTransParent.UTrans(changeRange, defDbTableNo, session, restrictionOptions).ToArray();
            var utransCount = utransArray.Length;
            // This is the sort-order field of the target table definition, used when writing the
            // shifted sibling values.
            var isLinkBefore = DefUtils.DefDb(defDbTableNo)
                .FieldsFId(FKenns.UtransSortOrder);

            // Null, zero, negative or too large positions all append: with 3 siblings, position 7
            // or null becomes 4, while positions 1 to 3 insert between existing siblings.
            if ((position == null) || position <= 0 || position > utransCount)
            {
                position = utransCount + 1;
            }
            else
            {
                // Sort values are read through the field from the parent's UTranses entry, while
                // the writes use the field taken from the target table definition.
                var propertyDb = utransDefDb.UTrans.FieldsFId(FKenns.UtransSortOrder);

                // shift clip one card further back at a 
                for (var i = 0; i < utransCount; i++)
                {
                    // ValueType<int> yields a nullable value; siblings without a stored sort value
                    // are skipped and keep their empty value.
                    var oldPosition = utransArray[i].ValueType<int>(changeRange, propertyDb, session);
                    if (oldPosition != null && oldPosition >= position)
                    {
                        // With sort values 1, 2 and 3 and position 2, the siblings holding 2 and 3
                        // become 3 and 4, which frees 2 for the new link.
                        changeRange.SetValueImplicit(utransArray[i], session,
                            new FieldValue(isLinkBefore, oldPosition.Value + 1));
                    }
                }
            }

            // position is non-null here because both branches above leave it between 1 and count +
            // 1.
            var record = StateTableAccess.LinkUTrans(env, defDbTableNo, stateTransParent, trans, position.Value,
                restrictionOptions);
            if (record != null)
            {
                // The parent's time stamp and changed flag are only touched when linking produced
                // a record; the time comes from the admin API and is written through
                // StateTableAccess.SetValue.
                var dTStandImFreienVorgang = CallableFactory.Call<IAdminApi>().GetCurrentDateTime();
                StateTableAccess.SetValue(env, stateTransParent,
                    new FieldValue(stateTransParent.Key.DefDb().FieldsFId(FKenns.TimeStamp),
                        dTStandImFreienVorgang)); // updates admin data automatically


                // STAT_CHANGED = TRUE, wenn Datensatz speicherbar war
                if (changeRange != null)
                {
                    // this function is called by etiketten register too. Save statistics is always true there and would be wrong here.
                    changeRange.SetIsCardChanged(stateTransParent, true);
                }
            }

            // A null result means LinkUTrans produced no record, but the sibling shifts written
            // above remain in the change range either way.
            return record;
        }

        /// <summary>
        /// Erstellt eine UTrans
        /// </summary>
        /// <param name="env"></param>
        /// <param name="defDbTableNo"></param>
        /// <param name="parent"></param>
        /// <param name="parentObjCat"></param>
        /// <param name="position"></param>
        /// <param name="guid"></param>
        /// <param name="childTransGuid"></param>
        /// <returns></returns>
        public IRecord CreateUTransRecord(IAppContext env, int defDbTableNo, IRecord parent, IRecord parentObjCat, int? position, Guid? guid, Guid? childTransGuid)
        {
            // A null parent is caught only by this pattern match, and a missing parentObjCat below
            // throws rather than returning null.
            if (!(parent is StateTableReader))
            {
                DebugLog.Log(env, LogCategories.Brick, "CreateUTransRecord",
                    LangHelper.T("3622#Der reingereichte Datensatz ist null oder der Typ ist nicht korrekt")); //LngDefaultText
                return null;
            }

            if (parent.Type != StateTableType.Trans)
            {
                DebugLog.Log(env, LogCategories.Brick, "CreateUTransRecord",
                    LangHelper.T("3623#Der Typ des reingereichten Datensatzes ist nicht korrekt")); //LngDefaultText
                return null;
            }

            if (parentObjCat == null)
            {
                DebugLog.Log(env, LogCategories.Brick, "CreateUTransRecord",
                    LangHelper.T(
                        "9644#Der Objekt-/Katalogdatensatz der hinterliegenden Bewegung ist nicht vorhanden oder konnte nicht geladen werden.")); //LngDefaultText
                // This check throws instead of returning null, so callers receive an Exception
                // carrying the same localized text that was logged.
                throw new Exception(LangHelper.T(
                    "9644#Der Objekt-/Katalogdatensatz der hinterliegenden Bewegung ist nicht vorhanden oder konnte nicht geladen werden.")); //LngDefaultText
            }

            if (!(DefUtils.DefDb(defDbTableNo) is DefDbUTrans))
            {
                DebugLog.Log(env, LogCategories.Brick, "CreateUTransRecord",
                    LangHelper.T("3684#Die reingereichte DefNo ist keine Unterbewegung")); //LngDefaultText
                return null;
            }

            var changeRange = env.Find<IChangeRange>(RuleArgNames.ChangeRange) as ChangeRangeAdapter;
            var session = env.Find<IApiSession>(RuleArgNames.Session);
            var restrictionOptions = RestrictionSet.GetRestrictionOptions(SecurityToken.FromThread());

            // The same definition lookup as in AddUTransToOTrans: the parent's DefDbTrans has to
            // list the requested UTrans table.
            var utransDefDb = ((DefDbTrans)parent.Key.DefDb()).UTranses.Find(utrDefDb =>
                utrDefDb.UTrans.TableNo == defDbTableNo);
            if ((utransDefDb == null) || (utransDefDb.UTrans.TableNo != defDbTableNo))
            { //LngDefaultText
                DebugLog.Log(env, LogCategories.Brick, "CreateUTransRecord",
                    LangHelper.T("3579#Unterbewegungen können nur zu Bewegungen angelegt werden, wenn diese in der DefDb-Datei definiert sind und deren Objekt/Katalog diese Bewegung über die Opp freigeschaltet hat."));
                return null;
            }

            // The record is created before the siblings are read, and its sort value is written
            // only at the end of the method.
            var record = StateTableAccess.CreateUtransRecord(env, defDbTableNo, parent as StateTableReader,
                parentObjCat as StateTableObjCatReader, null, guid, childTransGuid);

            var utransArray = ((StateTableTransReader)parent).UTrans(changeRange, defDbTableNo, session, restrictionOptions).ToArray();

            var utransCount = utransArray.Length;

            var lngIdIndex = DefUtils.DefDb(defDbTableNo)
                .FieldsFId(FKenns.UtransSortOrder);

            // A missing or out-of-range position becomes utransCount here, not utransCount + 1 as
            // in AddUTransToOTrans: with 3 records in the array, null or 9 yields 3.
            if ((position == null) || position <= 0 || position > utransCount)
            {
                position = utransCount;
            }
            else
            {
                var propertyDb = utransDefDb.UTrans.FieldsFId(FKenns.UtransSortOrder);

                // shift clip one card further back at a 
                for (var i = 0; i < utransCount; i++)
                {
                    // As in AddUTransToOTrans, siblings with an empty sort value are left alone,
                    // and each one at or past the position moves up by one.
                    var oldPosition = utransArray[i].ValueType<int>(changeRange, propertyDb, session);
                    if (oldPosition != null && oldPosition >= position)
                    {
                        changeRange.SetValueImplicit(utransArray[i], session,
                            new FieldValue(lngIdIndex, oldPosition.Value + 1));
                    }
                }
            }

            // Because the position is written last, any value the loop gave the new record is
            // overwritten, so the record ends with exactly this position.
            changeRange.SetValueImplicit(record, session,
                new FieldValue(lngIdIndex, position.Value));
            return record;
        }
    }
}
