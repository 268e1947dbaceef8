/*
 * Creates link records between transaction records, removes such links and queues records for
 * deletion, all inside the current change range. CreateTransLinkRecord checks the table kind and
 * the parent, has the record API build the record and copy the predecessor's link fields onto it,
 * inserts the returned change range and then timestamps the parent. DeleteLink finds the
 * predecessor's link record that points at the given successor, removes it through Delete and
 * clears the successor's back-reference field. Delete cascades recursively into dependent records
 * before queuing each one through MoveToDeletings. All three refuse to run while committing
 * outside a save context.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using CyroTix.Db.Connectionlib.SQL;
using CyroTix.DefLib.Access.Db;
using CyroTix.DefLib.Access.Db.Impl;
using CyroTix.DefLib.Access.Logic;
using CyroTix.DefLib.Access.Util;
using CyroTix.DefLib.Common.Enum;
using CyroTix.Framework.Lib;
using CyroTix.Framework.Session;
using CyroTix.MultiLang;
using CyroTix.Server.CoreApi.Lib;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Api;
using CyroTix.Server.DbLayer.Api.Lib.Util;
using CyroTix.Server.Network.Lib;
using Callable = CyroTix.Server.Network.Lib.Callable;
using CyroTix.Toolkit.DebugViewModels;
using CyroTix.Toolkit.Lists;
using CyroTix.Toolkit.Session;
using RAppCommunication = CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Interfaces;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly;
using static CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly.StateTableReader;

namespace CyroTix.Server.DbLayer.Api.Lib.AppCommunication
{
    public abstract partial class ChangeRangeAdapter : IChangeRange
    {
        /// <summary>
        /// Writes the predecessor chain's link IDs onto record. The field numbered TransLinkOffset
        /// plus the predecessor's table number gets the predecessor's UniqueId. Then each inherited
        /// link field of the predecessor is copied when record has a field with the same FId.
        /// Finally the method recurses with the predecessor's own predecessor, so IDs from every
        /// earlier link are filled in until GetPredecessor returns null. Example: a predecessor in
        /// table 5 sets field TransLinkOffset+5.
        /// </summary>
        private void SetPredecessorIds(IApiSession session, StateTableReader predecessor, StateTableReader record, ChangeRangeAdapter changeRange)
        {
            if (predecessor == null) return;
            var predecessorFid = (int)FKenns.TransLinkOffset + predecessor.Key.DefDbTableNo;
            var predecessorField = record.Key.DefDb().FieldsFId(predecessorFid);
            if (predecessorField != null)
                changeRange.SetValueImplicit(record, session, new FieldValue(predecessorField, predecessor.Key.UniqueId));
            // The direct link field is excluded here because it was just set from UniqueId rather
            // than copied.
            foreach (var preFidField in predecessor.Key.DefDb().Fields.Where(f=>f.FId > (int)FKenns.TransLinkOffset && f.FId < 22000000 && f.FId != predecessorFid))
            {
                // Subtracting the offset recovers a table number; the field is copied only when
                // that number is a known transaction table in the world definition.
                var num = preFidField.FId - (int)FKenns.TransLinkOffset;
                if (num <= 0 || !predecessor.Key.DefDb().World.Transes.ContainsKey(num))
                    continue;
                var recordField = record.Key.DefDb().FieldsFId(preFidField.FId);
                if (recordField != null)
                    changeRange.SetValueImplicit(record, session, new FieldValue(recordField, predecessor.ValueType<Guid>(this, preFidField.FId, session)));
            }
            // This is the only exit besides the null check at the top: recursion ends when no
            // further predecessor is returned.
            var predecessorSecondary = Callable.CallableFactory.Call<IRecordApi>().GetPredecessor(predecessor.Key.UniqueId, predecessor.Key.DefDbTableNo, this, null, false, session, null);
            SetPredecessorIds(session, predecessorSecondary, record, changeRange);
        }

        public virtual StateTableReader CreateTransLinkRecord(DefDb defDb, IApiSession session, IRecord successor, StateTableReader parent = null,
            string pcName = null, string pcUserName = null, StateTableReader predecessor = null, RestrictionSet restrictionOptions = null, int? clientId = null)
        {
            // Changes are rejected while committing unless a save context is active.
            if (IsInCommitting && !IsInSaveContext)
                throw new Exception(LangHelper.T("5866#Ohne ChangeRange bzw. SaveContext können keine Änderungen an einem Datensatz gesetzt werden!"));

            // Object catalog records stand at the top, so they take neither a parent nor a
            // predecessor.
            if(defDb is DefDbObjCat)
            {
                if (predecessor != null)
                    throw new ArgumentException(LangHelper.T("5195#predecessor darf nur bei Bewegungen und Unterbewegungen übergeben werden."), "predecessor");
                if (parent != null)
                    throw new ArgumentException(LangHelper.T("5196#parent darf nur bei Bewegungen und Unterbewegungen übergeben werden."), "parent");
            }
            else if (defDb is DefDbTrans || defDb is DefDbUTrans)
            {
                // Transactions and sub-transactions must hang under a parent.
                if (parent == null)
                    throw new ArgumentException(LangHelper.T("5197#parent muss bei Bewegungen und Unterbewegungen übergeben werden."), "parent");

                //Position in Typkatalog
                if (defDb is DefDbTrans defDbTrans)
                {
                    if (parent.Key.DefDb() is DefDbObject objDb)
                    {
                        TransChild transChild = objDb.Transes.FirstOrDefault(tc => tc.Trans.TableNo == defDbTrans.TableNo);
                        // When the parent object's transaction child is configured as TypeCatalog,
                        // the parent is swapped for the type catalog record. That record is the
                        // one whose ObjCatId equals the parent's AllType value, and the method
                        // throws if none exists.
                        if (transChild != null && transChild.TransFromTypeCatalog == TransFromTypeCatalogMode.TypeCatalog)
                        {
                            IFilterApi filterApi = Callable.CallableFactory.Call<IFilterApi>();
                                parent =
                                    filterApi.InternalRetrieveFirst(objDb.TypeCat.TableNo, -1, session: session,
                                        where: null, values: new SqlArgSet
                                        {
                                            new FIdArg(
                                                FKenns.ObjCatId,
                                                parent.Value<object>(this, objDb.FieldsFId(FKenns.AllType),
                                                    session))
                                        })
                                    ?? throw new ArgumentException(
                                        LangHelper.T("5199#Der Typkatalogdatensatz kann nicht gefunden werden."),
                                        "parent");
                        }
                    }
                }
            }

            // A sub-transaction's parent must come from its owning transaction table. Parent is
            // non-null here because the earlier branch already demanded it.
            if (defDb is DefDbUTrans defDbUTrans && parent.Key.DefDbTableNo != defDbUTrans.OTrans.TableNo)
                throw new ArgumentException(LangHelper.T("5201#Tabellennummer passt nicht"), "parent");

            // A deleted parent is reported through SaveErrors with code 9010 and a null return
            // instead of an exception.
            if (parent != null && IsRecordDeleted(parent))
            {
                SaveErrors = new List<Toolkit.Exceptions.SysError>() { new Toolkit.Exceptions.SysError(null, 9010, LangHelper.T("5202#Übergeordneter Datensatz wurde bereits gelöscht.")) };
                return null;
            }

            // Creation is delegated to the record API, which receives this change range and its
            // data context.
            var saveDataResult = Callable.CallableFactory.Call<IRecordApi>().InternalCreateTransLinkRecord(defDb.TableNo, successor, predecessor, restrictionOptions, _dataContext, this, session, clientId);

            var payload = saveDataResult.Payload;
            // SaveErrors is replaced by the call's errors even when the call succeeds, so earlier
            // errors are discarded.
            SaveErrors = saveDataResult.Errors;

            if (saveDataResult.Result == ApiCallResult.Error)
                return null;


            if (payload != null)
            {
                // Item1 is the change range built for the new record and Item2 is the record's
                // reader.
                var record = payload.Item2;
                var changeRange = payload.Item1;


                // Sets the direct predecessor link and copies the predecessor's inherited link
                // fields, but unlike SetPredecessorIds it does not walk further back than one
                // step.
                if (predecessor != null)
                {
                    var predecessorFid = (int)FKenns.TransLinkOffset + predecessor.Key.DefDbTableNo;
                    var predecessorField = record.Key.DefDb().FieldsFId(predecessorFid);
                    if (predecessorField != null)
                        changeRange.SetValueImplicit(record, session, new FieldValue(predecessorField, predecessor.Key.UniqueId));
                    foreach (var preFidField in predecessor.Key.DefDb().Fields.Where(f => f.FId > (int)FKenns.TransLinkOffset && f.FId < 22000000 && f.FId != predecessorFid))
                    {
                        var num = preFidField.FId - (int)FKenns.TransLinkOffset;
                        if (num <= 0 || !predecessor.Key.DefDb().World.Transes.ContainsKey(num))
                            continue;
                        var recordField = record.Key.DefDb().FieldsFId(preFidField.FId);
                        if (recordField != null)
                            changeRange.SetValueImplicit(record, session, new FieldValue(recordField, predecessor.ValueType<Guid>(this, preFidField.FId, session)));
                    }
                }

                // The new record's change range is inserted into this one before the parent is
                // touched, so the parent update below joins the same change range.
                Insert(changeRange, session, restrictionOptions);




                // A transaction parent gets the server's current time in its TimeStamp field and
                // is flagged as card-changed, so the parent also counts as modified.
                if (parent is StateTableTransReader trans)
                {
                    var timeField = parent.Key.DefDb().FieldsFId(FKenns.TimeStamp);
                    var currentDateTimeChange = Callable.CallableFactory.Call<IAdminApi>()
                                            .GetCurrentDateTime();
                    SetValueImplicit(parent, session, new FieldValue(timeField, currentDateTimeChange));
                    SetIsCardChanged(parent, true);

                }
                return record;
            }
            else if (parent is StateTableTransReader _trans)
            {
                // The parent is stamped the same way when creation succeeded but returned no
                // payload; the method still returns null.
                var timeField = parent.Key.DefDb().FieldsFId(FKenns.TimeStamp);
                var currentDateTimeChange = Callable.CallableFactory.Call<IAdminApi>()
                                        .GetCurrentDateTime();
                SetValueImplicit(parent, session, new FieldValue(timeField, currentDateTimeChange));
                SetIsCardChanged(parent, true);
            }

            return null;
        }

        /// <summary>
        /// Returns false when the predecessor is not found or none of its links points at the
        /// successor. Returns true once the link is deleted, even if the successor itself cannot be
        /// loaded.
        /// </summary>
        public virtual bool DeleteLink(IApiSession session, RestrictionSet restrictions,
                    Guid predecessorGuid, int predecessorDefno,
                        Guid successorGuid, int successorDefno)
        {
            if (IsInCommitting && !IsInSaveContext)
                throw new Exception(LangHelper.T("5866#Ohne ChangeRange bzw. SaveContext können keine Änderungen an einem Datensatz gesetzt werden!"));

            var predecessor = Callable.CallableFactory.Call<IFilterApi>()
                .InternalRetrieveFirst(predecessorDefno, -1, where: null, values: new SqlArgSet { new FIdArg(FKenns.UniqueId, predecessorGuid), }, session: session,
                                    restrictionOptions: restrictions) as StateTableTransReader;
            if (predecessor == null)
                return false;
            // A link matches only when both its child table number and its child GUID are present
            // and equal to the successor's values.
            var linkRecord = predecessor.GetLinkReaderForPredecessor(this, session)
                .FirstOrDefault(l =>
                {
                    var tableNoSucc = l.ValueType<int>(this, FKenns.ChildTransTableNo, session);
                    var uniqueIdSucc = l.ValueType<Guid>(this, FKenns.ChildTransGuid, session);
                    if (tableNoSucc == null || uniqueIdSucc == null)
                        return false;
                    return (tableNoSucc == successorDefno) && (uniqueIdSucc == successorGuid);
                });
            if (linkRecord == null)
                return false;
            // The link record goes through the normal Delete path with isTransBasisTrans false.
            Delete(session, restrictions, false, linkRecord);


            var successor = Callable.CallableFactory.Call<IFilterApi>()
                .InternalRetrieveFirst(successorDefno, -1, where: null, values: new SqlArgSet { new FIdArg(FKenns.UniqueId, successorGuid), }, session: session,
                                    restrictionOptions: restrictions) as StateTableTransReader;
            if (successor == null)
                return true;
            // Clears the successor's back-reference, the field numbered TransLinkOffset plus the
            // predecessor's table number, when that table defines such a field.
            var preField = (int)FKenns.TransLinkOffset + predecessor.Key.DefDbTableNo;
            var field = successor.Key.DefDb().FieldsFId(preField);
            if (field != null)
                SetValueImplicit(successor, session, new FieldValue(field, null));
            return true;
        }
        public virtual void Delete(IApiSession session, RestrictionSet restrictionOptions, bool isTransBasisTrans, params StateTableReader[] records)
        {
            if (IsInCommitting && !IsInSaveContext)
                throw new Exception(LangHelper.T("5866#Ohne ChangeRange bzw. SaveContext können keine Änderungen an einem Datensatz gesetzt werden!"));
            // Access is checked once for the whole batch, before any record is locked.
            CheckAccess();
            foreach (var record in records)
            {
                // A staff record whose ObjCatId equals the signed-in user's id cannot be deleted.
                // The exception stops the loop, and records handled before it stay queued.
                if(record.Key.DefDbTableNo == NamedTables.ObjStaff)
                {
                    if (record.Value<string>(this, FKenns.ObjCatId, session) ==
                        SecurityToken.FromThread().UserId)
                    {
                        throw new Exception(LangHelper.T(
                            "6505#Dieser Datensatz kann nicht gelöscht werden, da Sie mit dieser PersonalId angemeldet sind"));
                    }
                }
                // Records already queued or already deleted in the session are skipped, which also
                // stops the recursive cascades from revisiting a record.
                if (_deletionContainers.ContainsKey(new GlobalKey(record.Key)))
                    continue;
                if (session != null && session.IsDeleted(record.Key))
                    continue;

                // Locks the record first, then drops any pending edits so that only the deletion
                // remains.
                Locking(this, record, session);

                RemoveModification(record);

                if (record is StateTableObjCatReader objCatRecord)
                {
                    // For an object catalog record, the first series template found among its
                    // transactions is deleted once. Transactions whose parent table is this
                    // record's table are deleted recursively, and the record itself is queued
                    // afterwards.
                    var transes = objCatRecord.Trans(this, session);
                    StateTableTransReader serienTemplate = null;
                    foreach (var trans in transes)
                    {
                        if (serienTemplate == null)
                        {
                            serienTemplate = trans.GetSerienTemplate(this, session, restrictionOptions);
                            if (serienTemplate != null)
                                Delete(session, restrictionOptions, isTransBasisTrans, serienTemplate);
                        }
                        if (trans.GetParentTableNo(session) == objCatRecord.Key.DefDbTableNo)
                        {
                                Delete(session, restrictionOptions, isTransBasisTrans, trans);
                        }
                    }

                    MoveToDeletings(session, record, restrictionOptions);
                }
                else
                {
                    if (record is StateTableTransReader transRecord)
                    {
                        // Sub-transactions and assigned sub-transactions of the main side are
                        // deleted first, then the main side and the record itself are queued.
                        var mainSide = transRecord.MainSide;

                        foreach (var uTrans in mainSide.UTrans(this, session))
                        {
                            Delete(session, restrictionOptions, isTransBasisTrans, uTrans);
                        }

                       
                        foreach (var uAssignedTrans in mainSide.AssignedUTrans(this, session, restrictionOptions))
                        {
                            Delete(session, restrictionOptions, isTransBasisTrans, uAssignedTrans);
                        }


                        MoveToDeletings(session, mainSide, restrictionOptions);

                        MoveToDeletings(session, transRecord, restrictionOptions);
                    }
                    else if (record is StateTableUTransReader uTransRecord)
                    {
                        //Wenn eine UTrans Basis einer Trans ist dann kann diese UTrans nicht Gelöscht werden ohne das dass Unterhmal was mit der Trans passiert, diese wird auch Gelösche

                        MoveToDeletings(session, record, restrictionOptions);

                        if (uTransRecord != null)
                        {

                                //Löschung der Trans
                            var transRecordBasedByUTrans = uTransRecord.AsTrans(this, session, restrictionOptions);
                            if (transRecordBasedByUTrans != null && IsRecordCreated(transRecordBasedByUTrans))
                            {
                                    Delete(session, restrictionOptions, true, transRecordBasedByUTrans);
                            }
                        }
                    }
                    else
                    {
                        // Records of any other kind are queued directly, with no cascade.
                        MoveToDeletings(session, record, restrictionOptions);
                    }

                }
            }
        }

        public bool Check(IApiSession session, IRecord record, bool checkUniqueFields, RestrictionSet restrictionOptions, bool commitChangesIfError = true, bool forceCheckRecord = false, params FieldValue[] values)
        {
            // The record is cast with as, so an IRecord that is not a StateTableReader arrives as
            // null; an empty string fills the extra parameter of the inner overload.
            return Check(session, record as StateTableReader, checkUniqueFields, restrictionOptions, commitChangesIfError, forceCheckRecord, "", values);
        }

        /// <summary>
        /// Muss aufgerufen werden bevor die Änderungsdaten weitergegeben werden
        /// </summary>
        /// <param name="record"></param>
        public void RemoveLockUnchanged(StateTableReader record)
        {
            // ClearLocks runs when the record has no change container or its container holds no
            // modifications.
            var globalKey = new GlobalKey(record);
            if (!ModifiedRecordsCollection.ModificationContainers.TryGetValue(globalKey, out ChangeContainer container) || container.Modifications.Count == 0)
                ClearLocks();
        }
    }
}
