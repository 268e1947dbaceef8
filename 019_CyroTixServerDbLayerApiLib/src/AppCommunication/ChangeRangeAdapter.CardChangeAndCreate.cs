/*
 * Tracks per-record change state and creates new records inside a change range. Every lookup uses
 * a GlobalKey built from the record key, and checks it against the shared
 * ModifiedRecordsCollection and _deletionContainers. Each write method first rejects changes while
 * committing outside a save context, then calls CheckAccess or validates its parameters.
 * AddUTransParent (record overload) and Create call the record API through CallableFactory. That
 * call returns its own adapter together with the resulting reader, and Insert merges that
 * adapter's changes into this one before the reader is returned.
 */
using CyroTix.DefLib.Access;
using CyroTix.DefLib.Access.Db;
using CyroTix.DefLib.Access.Db.Impl;
using CyroTix.Framework;
using CyroTix.MultiLang;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Api;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Enum;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Interfaces;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly;
using CyroTix.Server.DbLayer.Api.Lib.Util;
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Toolkit.DebugViewModels;
using CyroTix.Toolkit.Exceptions;
using CyroTix.Toolkit.Logging;
using CyroTix.Toolkit.Session;
using System;
using System.Collections.Generic;
using System.Linq;
using CyroTix.DefLib.Common.Enum;
using CyroTix.DefLib.Common.Interfaces;
using CyroTix.DefLib.Core.Enum;
using CyroTix.Db.Connectionlib.SQL;
using CyroTix.Server.CoreApi.Lib;
using CyroTix.Toolkit.Serialization;
using System.Collections;
using System.Runtime.Serialization;
using CyroTix.DefLib.Common;
using CyroTix.DefLib.Common.Definitions;
using CyroTix.DefLib.Common.Enum.EasyHelp;
using CyroTix.Server.Configuration.Lib;
using CyroTix.Server.Network.Lib.ClPod;
using CyroTix.Server.Network.Lib.Instancing;
using CyroTix.Server.Network.Lib.Serializables.Messaging.Enum;

namespace CyroTix.Server.DbLayer.Api.Lib.AppCommunication;

public abstract partial class ChangeRangeAdapter : IDisposable, ISerializable, IDebugValue, ISyncWithWebClient, IChangeRange, IDeserializationCallback
{

    /// <summary>
    /// Gets the check message for a single field id out of all messages computed for the record.
    /// Returns null when the record has no messages or none for that field.
    /// </summary>
    public FieldCheckMessage FieldMessages(StateTableKey recordKey, int fId, IApiSession session = null, RestrictionSet restrictionOptions = null)
    {
        // RecordMessages yields every message of the record, keyed by field id, and the lookup
        // below picks one entry from it.
        Dictionary<int, FieldCheckMessage> svrRes = RecordMessages(recordKey, session, restrictionOptions);

        if (!svrRes.Any())
        {
            return null;
        }

        if (!svrRes.TryGetValue(fId, out FieldCheckMessage oreturnValue))
        {
            return null;
        }

        return oreturnValue;
    }

    /// <summary>
    /// Sets the card-changed flag of one record. The first call for a record creates its change
    /// container, even when flag is false, so IsChanged(IRecord) returns true for that record
    /// afterwards.
    /// </summary>
    public virtual void SetIsCardChanged(IRecord record, bool flag)
    {

        // The same GlobalKey shape serves as the lookup key for both the modification and the
        // deletion containers.
        GlobalKey key = new GlobalKey(record.Key);

        // A record already queued for deletion gets no change container, so the flag is silently
        // ignored for it.
        if (_deletionContainers.ContainsKey(key))
        {
            // Do not set if deleted
            return;
        }

        // On first touch the new container is registered in ModifiedRecordsCollection and the
        // record is added to UTransCache for this adapter.
        if (!ModifiedRecordsCollection.ModificationContainers.TryGetValue(key, out ChangeContainer changeContainer))
        {
            changeContainer = new ChangeContainer(record);

            ModifiedRecordsCollection.Add(key, changeContainer, record);

            UTransCache.Add(this, record);
        }

        changeContainer.IsCardChanged = flag;
    }

    /// <summary>
    /// A null sequence is treated as empty, so nothing is flagged.
    /// </summary>
    public virtual void SetIsCardChanged(IEnumerable<IRecord> records, bool flag)
    {
        foreach (IRecord record in records ?? Enumerable.Empty<IRecord>())
        {
            SetIsCardChanged(record, flag);
        }

    }

    /// <summary>
    /// Returns the flag stored by SetIsCardChanged. It is false for a null record and for a record
    /// with no change container.
    /// </summary>
    public bool IsCardChanged(IRecord record)
    {
        if (record == null)
        {
            return false;
        }

        GlobalKey key = new GlobalKey(record.Key);

        if (ModifiedRecordsCollection.ModificationContainers.TryGetValue(key, out ChangeContainer changeContainer))
        {
            return changeContainer.IsCardChanged;
        }

        return false;
    }
    /// <summary>
    /// Tells whether a record has pending field modifications or is marked for deletion. A null
    /// reader throws instead of returning false.
    /// </summary>
    public bool IsInModificationsOrDeletions(StateTableReader reader)
    {
        if (reader == null)
        {
            throw new NullReferenceException("record has to be a StateTableReader");
        }

        // A trans reader with a main side is judged by that main side, so both halves of a
        // mirrored transaction give the same answer.
        if (reader is StateTableTransReader trans)
        {
            if (trans.TransRecordMainSide != null)
            {
                return IsInModificationsOrDeletions(trans.TransRecordMainSide);
            }
        }

        GlobalKey key = new GlobalKey(reader.Key);

        // A container with zero modifications, for example one created only by SetIsCardChanged,
        // counts as unchanged here, and the deletion check is then not reached.
        if (ModifiedRecordsCollection.ModificationContainers.TryGetValue(key, out ChangeContainer containerModified))
        {
            // A record is changed when it has new field recs in [feldwert]
            return containerModified.Modifications.Count > 0;
        }

        // Only records without a change container fall through to the deletion lookup.
        return _deletionContainers.ContainsKey(key);

    }

    /// <summary>
    /// A field counts as changed when TryGetValue finds a recorded value with its before value for
    /// it. The session argument is not passed on.
    /// </summary>
    public bool IsChanged(StateTableReader reader, Field field, IApiSession session)
    {
        return TryGetValue(reader, field, out FieldValueWithBeforeValue _);
    }

    /// <summary>
    /// Same test as the overload above, with the field addressed by its FKenns id.
    /// </summary>
    public bool IsChanged(StateTableReader reader, FKenns fId)
    {
        return TryGetValue(reader, fId, out FieldValueWithBeforeValue _);
    }

    /// <summary>
    /// Record-level test that is true as soon as any change container exists, even an empty one,
    /// unlike IsInModificationsOrDeletions.
    /// </summary>
    public bool IsChanged(IRecord record)
    {
        // For mirroring transactions the main side holds the change container, so the lookup is
        // redirected there.
        if (record is StateTableTransReader trans)
        {
            if (trans.KeyDefDb.IsMirroringTrans)
            {
                record = trans.MainSide;
            }
        }

        GlobalKey key = new GlobalKey(record.Key);

        if (!ModifiedRecordsCollection.ModificationContainers.TryGetValue(key, out ChangeContainer containerModified))
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Links a sub-transaction to its owning transaction by writing four reference fields: the
    /// otrans guid and table number, and the guid and table number of the otrans parent.
    /// </summary>
    public virtual void AddUTransParent(StateTableTransReader otrans, StateTableUTransReader utransToAdd, IApiSession session, RestrictionSet restrictionOptions)
    {
        // Writes are refused while a commit is running unless it happens inside a save context.
        if (IsInCommitting && !IsInSaveContext)
        {
            throw new Exception(LangHelper.T("5866#Ohne ChangeRange bzw. SaveContext können keine Änderungen an einem Datensatz gesetzt werden!"));
        }

        // Checks that otrans belongs to the otrans table defined for utransToAdd.
        DefGuard.IsOTrans("otrans should be the otrans table of utransToAdd", otrans.Key.DefDbTableNo, utransToAdd.Key.DefDbTableNo);

        // The child transaction resolved from the sub-transaction must exist and must not share
        // the otrans table, otherwise the reference would point to itself.
        StateTableTransReader childTrans = utransToAdd.AsTrans(this, session, restrictionOptions);

        if (childTrans == null)
        {
            throw new Exception(LangHelper.T("5803#Die Child-Bewegung der Unterbewegung darf nicht null sein!"));
        }

        Guard.NotEqual("otrans tableno and childtrans tableno may never be equal", otrans.Key.DefDbTableNo, childTrans.Key.DefDbTableNo);

        CheckAccess();

        // SetValueImplicit writes all four references in one call, and Parent is resolved
        // separately for the guid and for the table number.
        StateTableAccess.SetValueImplicit(this, session, restrictionOptions, utransToAdd, new FieldValue[]
            {
                new FieldValue(utransToAdd.Key.DefDb().FieldsFId(FKenns.OtransGuid), otrans.Key.UniqueId),
                new FieldValue(utransToAdd.Key.DefDb().FieldsFId(FKenns.OtransTableNo), otrans.Key.DefDbTableNo),
                new FieldValue(utransToAdd.Key.DefDb().FieldsFId(FKenns.OtransParentGuid), otrans.Parent(this, session).Key.UniqueId),
                new FieldValue(utransToAdd.Key.DefDb().FieldsFId(FKenns.OtransParentTableNo), otrans.Parent(this, session).Key.DefDbTableNo)
            });
    }


    /// <summary>
    /// Attaches a transaction record to a parent transaction at the given position. The record API
    /// returns a separate adapter plus the resulting record, and that adapter is merged here
    /// through Insert.
    /// </summary>
    public virtual StateTableReader AddUTransParent(int defDbTableNo, StateTableTransReader parent, StateTableReader transRecord, int position, int mandantId, IApiSession session, RestrictionSet restrictionOptions = null)
    {
        if (IsInCommitting && !IsInSaveContext)
        {
            throw new Exception(LangHelper.T("5866#Ohne ChangeRange bzw. SaveContext können keine Änderungen an einem Datensatz gesetzt werden!"));
        }


        CheckAccess();

        // A Trans record is used as is; any other record is cast to a sub-transaction reader and
        // converted to its child transaction, so other reader types fail with an invalid cast.
        StateTableReader childTransRec = transRecord.Type == StateTableType.Trans ? transRecord : ((StateTableUTransReader)transRecord).AsTrans(null, null, null);


        Tuple<ChangeRangeAdapter, StateTableReader> svrRes = CallableFactory.Call<IRecordApi>().InternalAddOTransToTrans(
            childTransRec,
            parent,
            position,
            defDbTableNo,
            CallableFactory.IsClient,
            session,
            this,
            DataContext,
            restrictionOptions);


        // Without this merge the changes made by the API call would stay in the returned adapter
        // and never reach this change range.
        Insert(svrRes.Item1, session, restrictionOptions);

        return svrRes.Item2;
    }


    /// <summary>
    /// Creates a new record of the given definition. It validates the arguments per definition
    /// kind, resolves the parent into a ParentDefinition and lets InternalCreate build the record.
    /// It then merges the returned adapter, and for a transaction parent it also stamps the parent
    /// and sets the new record's sort order.
    /// </summary>
    public virtual StateTableReader Create(
        DefDb defDb,
        IApiSession session,
        StateTableReader parent = null,
        string pcName = null,
        string pcUserName = null,
        Guid? newRecordId = default,
        StateTableReader predecessor = null,
        StateTableObjCatReader ifUTransObjCatParent = null,
        StateTableReader ifDoubleSidedOtherParent = null,
        Guid? utransUniqueId = default,
        Guid? ifUtransChildTransGuid = default,
        RestrictionSet restrictionOptions = null, int? clientId = null)
    {
        // Same commit guard as the AddUTransParent overloads.
        if (IsInCommitting && !IsInSaveContext)
        {
            throw new Exception(LangHelper.T("5866#Ohne ChangeRange bzw. SaveContext können keine Änderungen an einem Datensatz gesetzt werden!"));
        }

        // Parameter-Tests
        if (defDb is DefDbObjCat)
        {
            // Object/catalog records are top level, so they take neither a predecessor nor a
            // parent.
            if (predecessor != null)
            {
                throw new ArgumentException(LangHelper.T("5195#predecessor darf nur bei Bewegungen und Unterbewegungen übergeben werden."), nameof(predecessor));
            }

            if (parent != null)
            {
                throw new ArgumentException(LangHelper.T("5196#parent darf nur bei Bewegungen und Unterbewegungen übergeben werden."), nameof(parent));
            }
        }
        else if (defDb is DefDbTrans || defDb is DefDbUTrans)
        {
            // Transactions and sub-transactions always need a parent, and double-sided
            // transactions also need the other side's parent.
            if (parent == null)
            {
                throw new ArgumentException(LangHelper.T("5197#parent muss bei Bewegungen und Unterbewegungen übergeben werden."), nameof(parent));
            }

            if (defDb as DefDbTrans is { IsDoubleSidedTrans: true })
            {
                if (ifDoubleSidedOtherParent == null)
                {
                    throw new ArgumentException(
                        LangHelper.T("5198#ifDoubleSidedOtherParent muss bei Doppelseitigen Bewegungen übergeben werden."),
                        nameof(ifDoubleSidedOtherParent));
                }
            }

            // When the parent object lists this transaction as coming from the type catalog, the
            // parent is swapped for that catalog record. The catalog record is found by an
            // ObjCatId equal to the parent's AllType value, so a parent whose AllType is X gets
            // the catalog record with ObjCatId X.
            if (defDb is DefDbTrans && parent.Key.DefDb() is DefDbObject db)
            {
                TransChild transChild = db.Transes.FirstOrDefault(tc => tc.Trans.TableNo == (defDb as DefDbTrans)?.TableNo);

                if (transChild != null && transChild.TransFromTypeCatalog == TransFromTypeCatalogMode.TypeCatalog)
                {
                    IFilterApi fv = CallableFactory.Call<IFilterApi>();

                    int ktableno = ((DefDbObjCat)db.TypeCat).TableNo;
                    int id = -1;

                    SqlArgSet @if = new SqlArgSet
                    {
                        new FIdArg(FKenns.ObjCatId, parent.Value<object>(this, db.FieldsFId(FKenns.AllType), session))
                    };

                    StateTableReader retrieved = fv.InternalRetrieveFirst(ktableno, id, null, @if, null, session);
                    if (retrieved == null)
                    {
                        // No matching catalog record aborts the creation with an argument error on
                        // parent.
                        throw new ArgumentException(LangHelper.T("5199#Der Typkatalogdatensatz kann nicht gefunden werden."), nameof(parent));
                    }

                    parent = retrieved;
                }
            }
        }

        // A sub-transaction needs the object/catalog record of its transaction, matching the
        // definition's Parent table, and a parent from the definition's OTrans table.
        if (defDb is DefDbUTrans utransDef)
        {
            if (ifUTransObjCatParent == null)
            {
                throw new ArgumentNullException(nameof(ifUTransObjCatParent), LangHelper.T("5200#zur Anlage einer UTrans muss der Objekt-/Katalogdatensatz der hinterliegenden Bewegung übergeben werden."));
            }

            if (ifUTransObjCatParent.Key.DefDbTableNo != utransDef.Parent.TableNo)
            {
                throw new ArgumentException(LangHelper.T("5201#Tabellennummer passt nicht. {0} ist erwartet und {1} ist eingegeben.", utransDef.Parent.TableNo, ifUTransObjCatParent.Key.DefDbTableNo), nameof(ifUTransObjCatParent));
            }

            if (parent.Key.DefDbTableNo != utransDef.OTrans.TableNo)
            {
                throw new ArgumentException(LangHelper.T("5201#Tabellennummer passt nicht. {0} ist erwartet und {1} ist eingegeben.", utransDef.OTrans.TableNo, parent.Key.DefDbTableNo), nameof(parent));
            }
        }

        // Vater-Objekt oder Vater-Bewegung feststellen
        ParentDefinition parentDefinition = null;
        // A deleted parent is not an exception. SaveErrors receives one SysError and null is
        // returned, so callers must check SaveErrors.
        if (parent != null)
        {
            if (IsRecordDeleted(parent))
            {
                SaveErrors = new List<SysError>
                    {
                        new SysError(null, 9010, LangHelper.T("5202#Übergeordneter Datensatz wurde bereits gelöscht."), "")
                    };

                return null;
            }

            DefDb db = parent.Key.DefDb();

            // Three parent shapes are built. An object/catalog parent of a double-sided
            // transaction carries both sides, with the X fields taken from the other parent. Any
            // other object/catalog parent carries only its own ids. A transaction parent, for a
            // sub-transaction, nests its own object/catalog parent. Any other parent leaves
            // parentDefinition null.
            if (db is DefDbObjCat && defDb is DefDbTrans && ((DefDbTrans)defDb).IsDoubleSidedTrans)
            {
                if (ifDoubleSidedOtherParent == null)
                {
                    throw new ArgumentException(LangHelper.T("5203#ifDoubleSidedOtherParent muss bei Doppelseitigen Bewegungen übergeben werden"), nameof(ifDoubleSidedOtherParent));
                }

                Field objCatIdField = db.FieldsFId(FKenns.ObjCatId);
                Field objCatIdFieldX = ifDoubleSidedOtherParent.Key.DefDb().FieldsFId(FKenns.ObjCatId);

                parentDefinition = new DoubledSidedTransParentDefinition
                {
                    MandantId = parent.GetMandantId(null, session),
                    DefDbTableNo = parent.Key.DefDbTableNo,
                    UniqueId = parent.Key.UniqueId,
                    ObjCatId = parent.Value<string>(this, objCatIdField, session),
                    XMandantId = ifDoubleSidedOtherParent.GetMandantId(null, session),
                    XDefDbTableNo = ifDoubleSidedOtherParent.Key.DefDbTableNo,
                    XUniqueId = ifDoubleSidedOtherParent.Key.UniqueId,
                    XObjectId = ifDoubleSidedOtherParent.Value<string>(this, objCatIdFieldX, session)
                };
            }
            else if (db is DefDbObjCat)
            {
                Field objCatIdField = db.FieldsFId(FKenns.ObjCatId);

                parentDefinition = new TransParentDefinition
                {
                    MandantId = parent.GetMandantId(null, session),
                    DefDbTableNo = parent.Key.DefDbTableNo,
                    UniqueId = parent.Key.UniqueId,
                    ObjCatId = parent.Value<string>(this, objCatIdField, session)
                };
            }
            else
            {
                if (parent is StateTableTransReader otrans)
                {
                    Field objCatIdFieldParent = otrans.Parent(this, session).Key.DefDb().FieldsFId(FKenns.ObjCatId);

                    // Here the mandant of the transaction goes into TransMandatorId, while
                    // MandantId stays 0.
                    parentDefinition = new UTransParentDefinition
                    {
                        MandantId = 0,
                        DefDbTableNo = otrans.Key.DefDbTableNo,
                        TransMandatorId = otrans.GetMandantId(null, session),
                        UniqueId = otrans.Key.UniqueId,
                        TransParent = new TransParentDefinition
                        {
                            DefDbTableNo = otrans.Parent(this, session).Key.DefDbTableNo,
                            ObjCatId = otrans.Parent(this, session).Value<string>(this, objCatIdFieldParent, session),
                            UniqueId = otrans.Parent(this, session).Key.UniqueId
                        },
                        ParentObjCatDefDbTableNo = otrans.Parent(this, session).Key.DefDbTableNo,
                        ParentObjCatUniqueId = otrans.Parent(this, session).Key.UniqueId
                    };
                }
            }
        }

        // In der internen Methode wird der neue Datensatz erzeugt
        IReaderState<Tuple<ChangeRangeAdapter, StateTableReader>> recordCr = CallableFactory.Call<IRecordApi>().InternalCreate(
            defDb.TableNo,
            parentDefinition,
            predecessor,
            newRecordId,
            restrictionOptions,
            _dataContext,
            this,
            ifUTransObjCatParent,
            session,
            utransUniqueId,
            ifUtransChildTransGuid,
            clientId);

        // SaveErrors is overwritten with this call's errors even on success, so it always reflects
        // the last Create.
        Tuple<ChangeRangeAdapter, StateTableReader> nrecordCr = recordCr.Payload;

        SaveErrors = recordCr.Errors;

        // Both an error result and a missing payload return null without throwing.
        if (recordCr.Result == ApiCallResult.Error || nrecordCr == null)
        {
            return null;
        }

        StateTableReader nrecordCreated = nrecordCr.Item2;
        ChangeRangeAdapter nrecordCrAdapter = nrecordCr.Item1;

        // Dem neu angelegtem Datensatz wird der Vorgänger mitgegeben.
        SetPredecessorIds(session, predecessor, nrecordCreated, nrecordCrAdapter);

        Insert(nrecordCrAdapter, session, restrictionOptions);

        //wenn wir eine UTrans hinzugefügt haben muss der parent aktualisiert werden
        if (parent is StateTableTransReader parentReader)
        {
            // Adding a sub-transaction counts as a change of the parent transaction, so its
            // timestamp is set and it is flagged as card-changed.
            Field stdField = parent.Key.DefDb().FieldsFId(FKenns.TimeStamp);

            parent.ValueType<DateTime>(this, stdField, session);

            IAdminApi adminApi = CallableFactory.Call<IAdminApi>();
            // The timestamp comes from the admin API's current time rather than the local clock.
            var servertime = adminApi.GetCurrentDateTime();

            SetValueImplicit(parent, session, new FieldValue(stdField, servertime));

            SetIsCardChanged(parent, true);

            //wir berechnen die layoutposition zu unteltrans innerhalb der otrans . otrans
            List<StateTableUTransReader> unless = parentReader.UTrans(nrecordCrAdapter, nrecordCreated.Key.DefDbTableNo, session)
                .Where(rec => rec != nrecordCreated)
                .ToList();

            // The new sub-transaction's sort order is the highest order among the parent's other
            // sub-transactions of the same table, plus one. A missing value counts as 0, so
            // existing orders 1, 2 and 4 give 5, and no siblings give 1.
            Field utransCount = DefUtils.DefDb(nrecordCreated.Key.DefDbTableNo).FieldsFId(FKenns.UtransSortOrder);

            int laycount = unless?.Count > 0 ? unless.Max(x => x.ValueType<int>(this, FKenns.UtransSortOrder, session) ?? 0) : 0;

            SetValueImplicit(nrecordCreated, session, new FieldValue(utransCount, laycount + 1));
        }

        // Returns the reader from the returned adapter, whose changes are now merged into this
        // range.
        return nrecordCreated;
    }

}
