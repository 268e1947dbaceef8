/*
 * Builds in-memory template records for the state table hierarchy (object or catalog, then
 * transaction, then sub-transaction) and reads or edits the parent-child links between them. Each
 * create method first checks the table number's definition from DefUtils.DefDb. On any rejected
 * input it writes an Info log entry and returns null (an empty list in GetAllUTransRecords). When
 * the parent is a template, a new child is added to that parent's in-memory collection. The list
 * and remove methods work on these collections. GetAllUTransRecords and GetOTransRecord also
 * handle reader records, loading them through the change range and API session taken from the
 * context.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using ZalroNor.Context;
using CyroTix.DefLib.Access.Db;
using CyroTix.DefLib.Access.Db.Impl;
using CyroTix.DefLib.Common.Enum;
using CyroTix.Framework.Session;
using CyroTix.Framework.Logging;
using CyroTix.MultiLang;
using CyroTix.Process.Lib.Util;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Enum;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly;
using CyroTix.Server.DbLayer.Api.Lib.Util;
using CyroTix.Toolkit.Consts;
using CyroTix.Toolkit.Session;
using CyroTix.Vfm.Common;

namespace CyroTix.DBLayer.Traditional.API
{
    ///<summary>
    ///provides api-methods relating to stateTableRecords
    ///</summary>
    public partial class LhStateTableApi : ILhStateTableApiScripting
    {
        /// <summary>
        /// Checks the parent transaction and the object or catalog record, and requires defNo to
        /// resolve to a DefDbUTrans. It then builds the sub-transaction template, pre-fills its
        /// links to the parent transaction, and attaches it when the parent is a transaction
        /// template.
        /// </summary>
        public IRecord CreateUTransTemplate(IAppContext env, int defNo, IRecord otransTemplate, IRecord objCatRecord,
            int? clientId, Guid? guid)
        {
            if (!clientId.HasValue || clientId == -1)
            {
                clientId = SecurityToken.FromThread().MandantId;
            }

            // A null parent transaction is logged and answered with null rather than an exception,
            // so callers must check the result for null.
            if (otransTemplate == null)
            {
                DebugLog.Log(env, LogCategories.Info, "CreateUTransTemplate",
                    LangHelper.T("4421#Der reingereichte Datensatz ist keine Bewegungsvorlage"));
                return null;
            }
            if (objCatRecord == null || ((!(objCatRecord is StateTableObjCatTemplate) && !(objCatRecord is StateTableReader)))
                && ( (objCatRecord.Type == StateTableType.Object) || (objCatRecord.Type == StateTableType.Catalog)))
            {
                DebugLog.Log(env, LogCategories.Info, "CreateUTransTemplate",
                    LangHelper.T("4421#Der reingereichte Datensatz ist kein Objekt- oder Katalogdatensatz"));
                return null;
            }
            //hole die defdbUTrans
            var defdbutrans = DefUtils.DefDb(defNo);
            // Passing the table number of a transaction or object definition instead of a
            // sub-transaction definition is rejected here.
            if (!(defdbutrans is DefDbUTrans))
            {
                DebugLog.Log(env, LogCategories.Info, "CreateUTransTemplate",
                    LangHelper.T("4422#Die reingereichte Tabellennr. ist keine Bewegungstabellennr."));
                return null;
            }
            var utrans = new StateTableUTransTemplate(defdbutrans, guid, otransTemplate, objCatRecord);

            // IfTransDefDbObjCat holds the object or catalog table above the parent transaction. A
            // value of 0 means the key does not carry it, so it is derived from the parent
            // instead. A template reads it from its ParentObject, and a reader asks through the
            // API session. For any other record type it stays 0 and is written as 0.
            int defdbtables_no = otransTemplate.Key.IfTransDefDbObjCat;
            if (defdbtables_no == 0)
            {
                if (otransTemplate is StateTableTransTemplate)
                    defdbtables_no =
                        ((StateTableTransTemplate)otransTemplate).ParentObject.Key.
                            DefDbTableNo;
                if (otransTemplate is StateTableTransReader)
                    defdbtables_no = ((StateTableTransReader)otransTemplate).GetParentTableNo(env.Find<IApiSession>(RuleArgNames.Session));
            }

            //vorbelegen des oTrans-records wird schon hier gemacht, um den recFilter der utrans gleichermaßen damit zu initialisieren
            FieldValue[] fvRecord = new FieldValue[]{
                            new FieldValue(((StateTableTemplate) utrans).Key.DefDb().FieldsFId(FKenns.ParentUniqueId),otransTemplate.Key.UniqueId),
                            new FieldValue(((StateTableTemplate) utrans).Key.DefDb().FieldsFId(FKenns.ParentTableNo),otransTemplate.Key.DefDbTableNo),
                            new FieldValue(((StateTableTemplate) utrans).Key.DefDb().FieldsFId(FKenns.OtransParentTableNo),defdbtables_no),
            };
            ((StateTableTemplate)utrans).SetValueImplicit(null, null, fvRecord);

            // Only a transaction template keeps a UTranses collection. When the parent is a
            // reader, the new sub-transaction is returned unattached and GetTransTemplateUTranses
            // will not list it.
            var transTemplate = otransTemplate as StateTableTransTemplate;
            if (transTemplate != null)
                transTemplate.AddUTrans(utrans);
            return utrans;
        }

        /// <summary>
        /// Requires the parent's definition to be a DefDbObjCat and defNo to be a DefDbTrans that
        /// is a physical child of that object or catalog. It then builds the transaction template
        /// and writes the parent link fields.
        /// </summary>
        public IRecord CreateTransTemplate(IAppContext env, int defNo, IRecord objCatTemplate, int? clientId, Guid? guid)
        {
            if (!clientId.HasValue || clientId == -1)
            {
                clientId = SecurityToken.FromThread().MandantId;
            }

            if (objCatTemplate == null || !(objCatTemplate.Key.DefDb() is DefDbObjCat))
            {
                DebugLog.Log(env, LogCategories.Info, "CreateTransTemplate",
                    LangHelper.T("4421#Der reingereichte Datensatz ist kein Objekt- oder Katalogvorlagendatensatz"));
                return null;
            }

            //hole die defdbTrans
            var defdbtrans = DefUtils.DefDb(defNo);
            if (!(defdbtrans is DefDbTrans))
            {
                DebugLog.Log(env, LogCategories.Info, "CreateTransTemplate",
                    LangHelper.T("4422#Die reingereichte Tabellennr. ist keine Bewegungstabellennr."));
                return null;
            }

            var parentDefDbObjCat = objCatTemplate.Key.DefDb() as DefDbObjCat;
            // Passing the number of a transaction that belongs to a different object or catalog
            // fails here, and both table numbers are logged.
            if (!parentDefDbObjCat.IsTransPhysicalChild(defNo))
            {
                DebugLog.Log(env, LogCategories.Info, "CreateTransTemplate",
                    LangHelper.T("5940#Die gewünschte Bewegung ({0}) ist keine Bewegung dieses Objekts oder Katalogs ({1})", defNo, parentDefDbObjCat.TableNo));
                return null;
            }

            // The constructor only receives the definitions and guid. The link to the concrete
            // parent record is written as field values just below.
            var trans = new StateTableTransTemplate((DefDbTrans) defdbtrans, parentDefDbObjCat, guid);

            var parentObjectTemplate = objCatTemplate as StateTableObjCatTemplate;

            var pDefdb = ((StateTableTemplate) trans).Key.DefDb();
            // ParentTableNo and ParentUniqueId are copied from the parent's key. This way a parent
            // that is not a template still gets linked through these fields.
            FieldValue[] fvRecord = new[]
            {
                new FieldValue(pDefdb.FieldsFId(FKenns.ParentTableNo), objCatTemplate.Key.DefDbTableNo),
                new FieldValue(pDefdb.FieldsFId(FKenns.ParentUniqueId), objCatTemplate.Key.UniqueId)
            };
            ((StateTableTemplate)trans).SetValueImplicit(null, null, fvRecord);

            // Only a template parent gets the two-way link. CreateUTransTemplate later relies on
            // this ParentObject when the transaction key carries no object or catalog table
            // number.
            if (parentObjectTemplate != null)
            {
                trans.ParentObject = parentObjectTemplate;
                parentObjectTemplate.AddTrans(trans);
            }
            return trans;
        }

        /// <summary>
        /// Accepts only transaction definitions that have a mirrored counterpart. The checks on
        /// both parents happen in the template constructor. Any exception it throws becomes an Info
        /// log entry with the message text and a null result.
        /// </summary>
        public IRecord CreateDoubleSidedTransTemplate(IAppContext env, int defDbTableNo, IRecord parent,
            IRecord secondParent, int? clientId, Guid? guid)
        {
            DefDbTrans defDbTrans = DefUtils.DefDb(defDbTableNo) as DefDbTrans;
            if (defDbTrans == null)
            {
                DebugLog.Log(env, LogCategories.Info, "CreateDoubleSidedTransRecordTemplate",
                    LangHelper.T("9039#Parameter defno ist keine Bewegung."));
                return null;
            }
            // A transaction without MirroredTrans cannot have two parents, so it is rejected
            // before any construction.
            if (defDbTrans.MirroredTrans == null)
            {
                DebugLog.Log(env, LogCategories.Info, "CreateDoubleSidedTransRecordTemplate",
                    LangHelper.T("9040#Diese Bewegung ist keine Spiegelbewegung."));
                return null;
            }

            try
            {
                return new StateTableTransTemplate(defDbTrans, parent, secondParent, env, guid);
            }
            catch (Exception ex)
            {
                DebugLog.Log(env, LogCategories.Info, "CreateDoubleSidedTransRecordTemplate",
                    LangHelper.T("9041#Es ist eine Fehler aufgetreten: " + Environment.NewLine + ex.Message));
                return null;
            }
        }

        /// <summary>
        /// A null defNo returns all transactions; otherwise only those whose table number equals
        /// defNo are returned. The result is a new list, so adding to or removing from it does not
        /// change the template's own collection. Records that are not object or catalog templates
        /// yield null, not an empty list.
        /// </summary>
        public IList<IRecord> GetObjCatTemplateTranses(IAppContext env, int? defNo, IRecord objCatRecord)
        {
            if (!(objCatRecord is StateTableObjCatTemplate))
                return null;
            return new List<IRecord>(
                ((StateTableObjCatTemplate)objCatRecord).Transes.Where(t => !defNo.HasValue || t.Key.DefDbTableNo == defNo.Value));
        }

        /// <summary>
        /// Only the two template pairings are handled: object/catalog with transaction, and
        /// transaction with sub-transaction. Any other combination, including null arguments,
        /// returns false without logging.
        /// </summary>
        public bool RemoveTemplateFromParent(IAppContext env, IRecord parent, IRecord child)
        {
            if (parent is StateTableObjCatTemplate && child is StateTableTransTemplate)
            {
                ((StateTableObjCatTemplate) parent).RemoveTrans((StateTableTransTemplate) child);
                return true;
            }
            if (parent is StateTableTransTemplate && child is StateTableUTransTemplate)
            {
                ((StateTableTransTemplate) parent).RemoveUTrans((StateTableUTransTemplate) child);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Works the same way as GetObjCatTemplateTranses, one level down, on a transaction
        /// template's sub-transactions.
        /// </summary>
        public IList<IRecord> GetTransTemplateUTranses(IAppContext env, int? defNo, IRecord transRecord)
        {
            if (!(transRecord is StateTableTransTemplate))
                return null;
            return new List<IRecord>(
                ((StateTableTransTemplate)transRecord).UTranses.Where(t => !defNo.HasValue || t.Key.DefDbTableNo == defNo.Value));
        }


        /// <summary>
        /// Forwards to CreateObjCatRecordNew with no guid.
        /// </summary>
        public IRecord CreateObjCatRecord(IAppContext env, int defNo, int? clientId, bool? useRestrictions,
            bool? useStoreRestrictions)
        {
            return CreateObjCatRecordNew(env, defNo, clientId, null);
        }

        /// <summary>
        /// Checks that defNo is an object or catalog definition and resolves the client. It then
        /// hands the context's change range, session and restriction set to
        /// StateTableAccess.CreateObjCat, which builds the record.
        /// </summary>
        public IRecord CreateObjCatRecordNew(IAppContext env, int defNo, int? clientId, Guid? guid)
        {
            if (!(DefUtils.DefDb(defNo) is DefDbObjCat))
            {
                DebugLog.Log(env, LogCategories.Info, "CreateObjCatRecord",
                    LangHelper.T("3683#Die reingereichte DefNo ist weder ein Objekt noch ein Katalog"));
                return null;
            }
            // A missing client id or -1 both mean the client (MandantId) from the current thread's
            // security token.
            if (!clientId.HasValue || clientId == -1)
            {
                clientId = SecurityToken.FromThread().MandantId;
            }
            // The context may be null here; the null-conditional calls then pass null for all
            // three values. The cast also gives null when the change range is not a
            // ChangeRangeAdapter.
            var changeRange = env?.Find<IChangeRange>(RuleArgNames.ChangeRange) as ChangeRangeAdapter;
            var apiSession = env?.Find<IApiSession>(RuleArgNames.Session);
            var restrictionSet = env?.Find<RestrictionSet>(RuleArgNames.RestrictionOptions);
            return StateTableAccess.CreateObjCat(changeRange, apiSession, restrictionSet, defNo, guid,
                clientId);
        }


        /// <summary>
        /// Accepts only transaction readers, not templates, and answers a rejection with an empty
        /// list instead of null. defNo must exist as a sub-transaction in the world definition and
        /// must appear among the parent transaction definition's sub-transactions.
        /// </summary>
        public IList<IRecord> GetAllUTransRecords(IAppContext env, int defNo, IRecord record)
        {
            if (!(record is StateTableTransReader))
            {
                DebugLog.Log(env, LogCategories.Info, "GetAllUTransRecords",
                    LangHelper.T("3622#Der reingereichte Datensatz ist null oder der Typ ist nicht korrekt"));
                return new List<IRecord>();
            }

            // The world definition is created on every call and is used only for these two
            // lookups.
            var worldDbDef = DefDbWorld.CreateDefDbWorld();
            if (!worldDbDef.UTranses.ContainsKey(defNo))
            {
                DebugLog.Log(env, LogCategories.Info, "GetAllUTransRecords",
                    LangHelper.T("2819#Unterbewegung {0} nicht gefunden", defNo));
                return new List<IRecord>();
            }

            var trans = worldDbDef.Transes.Where(t => t.Key == record.Key.DefDbTableNo).FirstOrDefault().Value;
            if (trans.UTranses == null || trans.UTranses.All(u => u.UTrans.TableNo != defNo))
            {
                DebugLog.Log(env, LogCategories.Info, "GetAllUTransRecords",
                    LangHelper.T("3699#Die Oberbewegung hat keine Range für die Unterbewegung", defNo));
                return new List<IRecord>();
            }

            var apiSession = env.Find<IApiSession>(RuleArgNames.Session);
            var changeRange = env.Find<IChangeRange>(RuleArgNames.ChangeRange) as ChangeRangeAdapter;
            // Restrictions come from the thread's security token here, whereas
            // CreateObjCatRecordNew takes them from the context.
            var restrictionSet = RestrictionSet.GetRestrictionOptions(SecurityToken.FromThread());

            // The reader's result is treated as a non-generic sequence, each item is cast to
            // IRecord and the items are collected into a new list. The three false flags are
            // passed unchanged.
            return ((System.Collections.IEnumerable) ((StateTableTransReader) record).UTrans(changeRange, defNo, apiSession, restrictionSet, false, false, false)).Cast<IRecord>().ToList();
        }

        /// <summary>
        /// A sub-transaction template returns its stored OTransRecord without a lookup. A reader of
        /// type UTrans loads its parent transaction through the change range and session. Every
        /// other record is logged and answered with null.
        /// </summary>
        public IRecord GetOTransRecord(IAppContext env, IRecord record)
        {
            if (record == null)
            {
                DebugLog.Log(env, LogCategories.Info, "GetOTransRecordFromUTransRecord",
                    LangHelper.T("3622#Der reingereichte Datensatz ist null oder der Typ ist nicht korrekt"));
                return null;
            }

            StateTableUTransTemplate utrans;

            if ((utrans = record as StateTableUTransTemplate) != null)
            {
                return utrans.OTransRecord;
            }

            // Any record of type UTrans that is not a template must be a StateTableUTransReader;
            // otherwise the cast throws InvalidCastException.
            if (record.Type == StateTableType.UTrans)
            {
                var changeRange = env.Find<IChangeRange>(RuleArgNames.ChangeRange) as ChangeRangeAdapter;
                return ((StateTableUTransReader)record).GetOTrans(changeRange, env.Find<IApiSession>(RuleArgNames.Session));
            }

            DebugLog.Log(env, LogCategories.Info, "GetOTransRecordFromUTransRecord",
                LangHelper.T("3623#Der Typ des reingereichten Datensatzes ist nicht korrekt"));
            return null;

        }
    }
}
