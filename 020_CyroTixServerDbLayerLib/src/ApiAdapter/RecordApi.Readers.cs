using System;
using System.Collections.Generic;
using System.Linq;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Api;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Interfaces;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly;
using CyroTix.Server.DbLayer.Api.Lib.Util;
using CyroTix.Server.DbLayer.Lib.Db;
using CyroTix.Server.DbLayer.Lib.Util;
using CyroTix.Server.Network.Lib.Callable;
using Logging = CyroTix.Server.DbLayer.Lib.Util.Logging;
using CyroTix.Server.Network.Lib.Dispatcher;
using CyroTix.Toolkit.Session;
using System.Text;
using Newtonsoft.Json;
using CyroTix.Db.Connectionlib.SQL;
using CyroTix.DefLib.Access.Db;
using CyroTix.DefLib.Access.Db.Impl;
using CyroTix.Framework.Lib;
using CyroTix.Framework.Session;
using CyroTix.MultiLang;
using CyroTix.Server.DbLayer.Api.Lib;
using CyroTix.Server.Network.Lib;
using CyroTix.Db.Connectionlib;
using CyroTix.DefLib.Common.Enum;
using CyroTix.DefLib.Core.Db;
using CyroTix.DefLib.Core.Db.Enum;
using CyroTix.DefLib.Core.Db.Ro;
using CyroTix.DefLib.Core.Db.Status;

namespace CyroTix.Server.DbLayer.Lib.ApiAdapter
{
    /// <summary>
    /// Adapter für Datensatzabfragen des Servers. Leitet Aufrufe an die FilterApi weiter
    /// und erstellt SqlStatements
    /// </summary>
    public partial class RecordApi : IRecordApi
    {
        /// <summary>
        /// Führt ein Sql-Statement aus und committet es. Fehler werden geloggt.
        /// </summary>
        /// <param name="sqlStatement">SQL Statement</param>
        /// <param name="restrictionOptions">option-array</param>
        /// <param name="ifTransDefDbObjCat">Führt im Falle einer Trans-Tabelle ein order By LOW_CAT des referenzierten Stammsatzes aus. Ist sonst irrelevant</param>
        /// <param name="ifTransTableNo">
        /// TabelNo, die in diesem Kontext den Vorrang hat bzgl Filter, Restrictions usw
        /// </param>
        public void InternalExecuteNonQuery(string sqlStatement, RestrictionSet restrictionOptions, int ifTransDefDbObjCat, int ifTransTableNo, Dictionary<string, object> args = null)
        {
            // Maintenance mode for the install id blocks the statement before any session is
            // opened.
            if (!CheckInstallId())
            {
                throw new InvalidOperationException(
                    LangHelper.T("5810#Ihre InstallId befindet sich zur Zeit im Wartungsmodus."));
            }
            using (var session = new ApiSession(null))
            {
                // Any failure, whether in execution or in commit, is logged and then rethrown to
                // the caller.
                try
                {
                    session.SqlExecutionHandle.ExecuteNonQuery(
                        new Statement(sqlStatement, args), ifTransTableNo, ifTransDefDbObjCat);
                    // Commit runs only after the statement succeeded; if the statement throws,
                    // nothing is committed.
                    session.SqlExecutionHandle.Commit();
                }
                catch (Exception  e)
                {
                    // The log entry carries the install id of the current thread's security token
                    // and the raw statement text.
                    Logging.Exception(e, "RecordAPI.ExecuteSql",
                        SecurityToken.FromThread().InstallId, sqlStatement);
                    throw;
                }
            }
        }

        #region Public Reader functions for the server API

        /// <summary>
        /// Tablescache löschen
        /// </summary>
        public bool ClearGlobalStateTableCache()
        {
            // Every exception from clearing the cache is swallowed and reported only as false.
            try
            {
                StateTableManager.Instance().ClearGlobalStateTableCache();
                return true;
            }
            catch
            {
                return false;
            }
        }


        /// <summary>
        /// Sucht den ersten Stammsatz in einer Stammtabelle mit einem für tableNo spezifischen ObjectId
        /// </summary>
        /// <param name="tableNo">Tabellennummer des gefragten Stammsatzes</param>
        /// <param name="fId">FieldId=</param>
        /// <param name="value">Value für die FieldId</param>
        /// <param name="restriction">RestrictionsSet mit den restrictions davon gesetzt um bei allen Aufrufen mitgegeben zu werden</param>
        /// <param name="callSource">Kommt der Aufruf aus einem remoten Aufruf</param>
        public StateTableObjCatReader GetFirstObjCatByFIdValue(int tableNo, int fId, object value,
            RestrictionSet restriction = null, IApiSession session = null, CallSource callSource = CallSource.Server)
        {
            // Rights are checked only for remote calls. Here the check also covers the field,
            // unlike the other lookups that check the table alone.
            if (callSource == CallSource.Client)
                CheckTableRightsCatalogOrView(tableNo, fId);

            // The table of the looked-up record is passed with -1 as parent table, meaning no
            // parent. A result of another reader type becomes null through the "as" cast.
            return CallableFactory.Call<IFilterApi>().InternalRetrieveFirst(tableNo, -1, null,
                new SqlArgSet { new FIdArg(fId, value) }, null, session, restriction) as StateTableObjCatReader;

        }

        public StateTableObjCatReader GetObjCatByUniqueId(int tableNo, Guid uniqueId,
            RestrictionSet restriction = null, IApiSession session = null, CallSource callSource = CallSource.Server)
        {
            // Rights are checked only for remote calls. The global cache is tried first.
            if (callSource == CallSource.Client)
                CheckTableRights(tableNo);
            var result = StateTableManager
                        .Instance()
                        .GetReader(new GlobalKey(tableNo, uniqueId));
            // A cached reader of another type becomes null here instead of falling back to the
            // database.
            if (result != null)
                return result as StateTableObjCatReader;

            // Cache miss: the record is looked up in the database by its unique id field.
            return CallableFactory.Call<IFilterApi>().InternalRetrieveFirst(tableNo, -1, null,
                new SqlArgSet { new FIdArg(FKenns.UniqueId, uniqueId) }, null, session, restriction) as StateTableObjCatReader;
        }


        /// <summary>
        /// Sucht den Stammsatz in einer Stammtabelle mit der objCatId
        /// </summary>
        /// <param name="tableNo">Tabellennummer des gefragten Stammsatzes</param>
        /// <param name="objcatId">Die objcatId des gefragten Stammsatzes</param>
        /// <param name="restriction">RestrictionsSet mit den restrictions davon gesetzt um bei allen Aufrufen mitgegeben zu werden</param>
        /// <param name="callSource">Kommt der Aufruf aus einem remoten Aufruf</param>
        public StateTableObjCatReader GetObjCatByObjCatId(int tableNo, object objcatId,
            RestrictionSet restriction = null, IApiSession session = null, CallSource callSource = CallSource.Server)
        {
            if (callSource == CallSource.Client)
                CheckTableRights(tableNo);

            return CallableFactory.Call<IFilterApi>().InternalRetrieveFirst(tableNo, -1, null,
                new SqlArgSet { new FIdArg(FKenns.ObjCatId, objcatId) }, null, session, restriction) as StateTableObjCatReader;

        }

        /// <summary>
        /// Sucht den Stammsatz in einer Stammtabelle mit mehreren objCatIds. Die einzelnen Stammsätze sind mit or verknüpft.
        /// </summary>
        /// <param name="tableNo">Tabellennummer des gefragten Stammsatzes</param>
        /// <param name="objcatIdList">Die objcatIds des gefragten Stammsatzes</param>
        /// <param name="restriction">RestrictionsSet mit den restrictions davon gesetzt um bei allen Aufrufen mitgegeben zu werden</param>
        /// <param name="callSource">Kommt der Aufruf aus einem remoten Aufruf</param>
        public StateTableObjCatReader[] GetObjCatByObjCatIdList(int tableNo, List<string> objcatIdList,
            RestrictionSet restriction = null, IApiSession session = null, CallSource callSource = CallSource.Server)
        {
            if (callSource == CallSource.Client)
                CheckTableRights(tableNo);

            // A null or empty list returns null rather than an empty array, so callers must check
            // for null.
            if (objcatIdList == null || objcatIdList.Count == 0)
                return null;

            StringBuilder sb = new StringBuilder();
            foreach (var objcatId in objcatIdList)
            {
                // Each id is compared as a quoted string literal with single quotes doubled, and
                // the clauses are joined by OR. For ids "A" and "B'C" the text becomes "
                // #ColumnName(t, f)# = 'A' OR #ColumnName(t, f)# = 'B''C'".
                sb.AppendFormat(" #ColumnName({0}, {1})# = '{2}' OR", tableNo, (int)FKenns.ObjCatId, objcatId?.Replace("'", "''"));
            }
            // Drops the trailing "OR" left after the last id; the list was checked non-empty
            // above, so at least one clause exists.
            sb.Remove(sb.Length - 2, 2);
            StateTableReader[] results = CallableFactory.Call<IFilterApi>().InternalRetrieveAll(tableNo, -1, sb.ToString(),
              null, null, session, restriction);
            // A null result from the filter API is passed on as null; otherwise every row is cast
            // to StateTableObjCatReader, which throws if a row is of another reader type.
            if (results == null)
                return null;
            return results.Cast<StateTableObjCatReader>().ToArray();
        }

        public StateTableObjCatReader GetCatByCatalogPkField(int tableNo, object value,
            RestrictionSet restriction = null, IApiSession session = null, CallSource callSource = CallSource.Server)
        {
            // Remote calls need only view rights on this table.
            if (callSource == CallSource.Client)
                CheckTableRights(tableNo, TableRights.View);
            var db = DefUtils.DefDb(tableNo);
            // Tables without a definition or without a catalog key field yield null.
            if (db != null && db.CatalogPkField != null)
            {
                var fId = db.CatalogPkField.FId;
                // For multi-language tables the key is matched against the language-specific field
                // that belongs to the catalog key field.
                if (db.IsMultiLang)
                    fId = DefUtils.LangField(tableNo, fId).FId;
                return CallableFactory.Call<IFilterApi>().InternalRetrieveFirst(tableNo, -1, null, new SqlArgSet
                {
                    new FIdArg(fId, value)
                }, null, session, restriction) as StateTableObjCatReader;
            }
            return null;
        }

        /// <summary>
        /// Sucht den CatalogSatz vom TypCat einer katalogsatz()
        /// </summary>
        /// <param name="tableNo">Tabellennummer vom Katalogsatz des TypCats kommen soll</param>
        /// <param name="value">Wert für das CatalogPkField des TypCats</param>
        /// <param name="restriction">RestrictionsSet mit den restrictions davon gesetzt um bei allen Aufrufen mitgegeben zu werden</param>
        /// <param name="callSource">Kommt der Aufruf aus einem remoten Aufruf</param>
        public StateTableObjCatReader GetTypeCatByCatalogPkField(int tableNo, object value,
            RestrictionSet restriction = null, IApiSession session = null, CallSource callSource = CallSource.Server)
        {
            // Rights are checked on the given table, although the lookup below reads the type
            // catalog table.
            if (callSource == CallSource.Client)
                CheckTableRights(tableNo);

            // da es auch Katalogsätze von eigenen Tabellen geben kann, gibt es nich 
            // immer einen TypCat DefDbObject...
            var catDb = DefUtils.DefDb(tableNo) as DefDbObject;
            // Any missing link yields null: the definition is not a DefDbObject, there is no type
            // catalog, or the type catalog has no catalog key field.
            if (catDb != null && catDb.TypeCat != null && catDb.TypeCat.CatalogPkField != null)
            {
                return CallableFactory.Call<IFilterApi>().InternalRetrieveFirst(catDb.TypeCat.TableNo, -1, null, new SqlArgSet
                {
                    new FIdArg(catDb.TypeCat.CatalogPkField.FId, value)
                }, null, session, restriction) as StateTableObjCatReader;
            }
            return null;
        }

        /// <summary>
        /// Sucht den ersten Transsatz in einer Transtabelle mit einem für transTableNo und parent.DefDbTableNo spezifischen ObjectId
        /// </summary>
        /// <param name="transTableNo">Tabellennummer des gefragten Transsatzes</param>
        /// <param name="parent">StateTableKey - Baut die Verbindung zwischen Stammsatz und transSatz auf</param>
        /// <param name="fId">FieldId=</param>
        /// <param name="value">Value für die FieldId</param>
        /// <param name="restriction">RestrictionsSet mit den restrictions davon gesetzt um bei allen Aufrufen mitgegeben zu werden</param>
        /// <param name="callSource">Kommt der Aufruf aus einem remoten Aufruf</param>
        public StateTableTransReader GetFirstChildTransByFIdValue(int transTableNo, StateTableKey parent, int fId,
            object value,
            RestrictionSet restriction = null, IApiSession session = null, CallSource callSource = CallSource.Server)
        {
            // Remote callers need rights on both the parent table and the child table.
            if (callSource == CallSource.Client)
            {
                CheckTableRights(parent.DefDbTableNo);
                CheckTableRights(transTableNo);
            }

            // The parent table number is passed as the second argument, but the parent record
            // itself is not used to filter. Any child that matches the field value is returned.
            return CallableFactory.Call<IFilterApi>()
                       .InternalRetrieveFirst(transTableNo, parent.DefDbTableNo,
                                              null,
                                              new SqlArgSet
                                                  {
                                                      new FIdArg(fId, value)
                                                  }, null, session, restriction)
                as StateTableTransReader;

        }

        public StateTableReader GetRecordByFIdValue(int tblNo, int fId, object value,
            RestrictionSet restriction = null, IApiSession session = null, CallSource callSource = CallSource.Server)
        {
            if (callSource == CallSource.Client)
                CheckTableRights(tblNo);

            // For unique id lookups, the cache is tried first when the value parses as a Guid.
            // Unparsable values or cache misses fall through to the database query.
            if (fId == (int)FKenns.UniqueId && value != null)
            {
                Guid guid;
                if (Guid.TryParse(value.ToString(), out guid))
                {
                    var satz = StateTableManager.Instance()
                                                .GetReader(new GlobalKey(tblNo, guid), restriction, session, callSource);
                    if (satz != null)
                        return satz;
                }
            }

            return CallableFactory.Call<IFilterApi>()
                       .InternalRetrieveFirst(tblNo, -1, null, new SqlArgSet
                                                                       {
                                                                           new FIdArg(fId, value)
                                                                       }, null, session, restriction);
        }

        /// <summary>
        /// Gibt den gefundenen Satz mit seinem Vorgänger und Nachfolger zurück.
        /// </summary>
        /// <param name="tblNo">Die Tabellennummer der abgefragten Tabelle</param>
        /// <param name="fId">FId, auf die man filtern möchte</param>
        /// <param name="value">Der Wert des FId zum fetchen</param>
        /// <param name="restriction">RestrictionsSet mit den restrictions davon gesetzt um bei allen Aufrufen mitgegeben zu werden</param>
        /// <returns>Vorgänger, aktueller Satz und Nachfolger</returns>
        public PrevCurrNextSet<StateTableReader> GetSetByFIdValue(int tblNo, int fId, object value,
            RestrictionSet restriction = null, IApiSession session = null, CallSource callSource = CallSource.Server)
        {
            var current = GetRecordByFIdValue(tblNo, fId, value, restriction, session, callSource);
            // Null is returned when no record matches, so no neighbour lookup is made.
            return current != null ? (GetPrevAndNext(current, restriction, session)) : null;
        }

        public StateTableReader GetRecordByUniqueId(int tblNo, Guid uniqueId,
            RestrictionSet restriction = null, IApiSession session = null, CallSource callSource = CallSource.Server,
            bool forceRefresh = false)
        {
            // Goes straight to the cache manager, with no rights check in this method.
            // forceRefresh is passed on unchanged.
            return StateTableManager.Instance().GetReader(new GlobalKey(tblNo, uniqueId), restriction, session, callSource, forceRefresh);
        }


        public IEnumerable<StateTableReader> GetAllObjCatByFIdValue(int tableNo, int fId, object value,
            RestrictionSet restriction = null, IApiSession session = null, CallSource callSource = CallSource.Server)
        {
            if (callSource == CallSource.Client)
                CheckTableRights(tableNo);
            return CallableFactory.Call<IFilterApi>()
                       .InternalRetrieveAll(tableNo, -1, null, new SqlArgSet
                                                                   {
                                                                       new FIdArg(fId, value)
                                                                   }, null, session, restriction);
        }

        public IEnumerable<StateTableReader> GetAllObjCat(int tableNo, FIdOrderSet order = null,
            RestrictionSet restriction = null, IApiSession session = null, CallSource callSource = CallSource.Server)
        {
            if (callSource == CallSource.Client)
                CheckTableRights(tableNo);
            return CallableFactory.Call<IFilterApi>()
                       .InternalRetrieveAll(tableNo, -1, null, null, order, session, restriction);
        }


        public IEnumerable<StateTableTransReader> GetTransChildren(int transTableNo, StateTableKey parent,
            FIdOrderSet order = null, RestrictionSet restrictions = null, IApiSession session = null,
            CallSource callSource = CallSource.Server)
        {
            if (callSource == CallSource.Client)
            {
                CheckTableRights(parent.DefDbTableNo);
                CheckTableRights(transTableNo);
            }

            // use global state table manager
            var p = StateTableManager.Instance().GetReader(parent);

            // The parent clause yields the where text and its arguments together. Template rows
            // are then excluded with AND.
            var wArgs = FilterApiHelper.BuildParentClause(transTableNo, p, null, null);
            var where = wArgs.Item1;
            where += " AND " +
                FilterApiHelper.BuildNonTransTemplateClause(transTableNo);
            var result = CallableFactory.Call<IFilterApi>().InternalRetrieveAll(transTableNo, -1, where,
              wArgs.Item2, order, session, restrictions);

            // Every row is cast to the trans reader type, and the results are copied into an
            // array. A null result from the filter API would throw here.
            return result.Cast<StateTableTransReader>().ToArray();
        }


        public StateTableReader GetPrevObjCat(StateTableKey current, RestrictionSet restrictions = null,
            IApiSession session = null, CallSource callSource = CallSource.Server)
        {
            // The previous record is taken from the current record's own table. The filter API
            // decides the ordering.
            if (callSource == CallSource.Client)
                CheckTableRights(current.DefDbTableNo);

            return
                CallableFactory.Call<IFilterApi>()
                               .InternalRetrievePrev(current.DefDbTableNo, -1, current, null, null, null, session,
                                                     restrictions);

        }

        public StateTableTransReader GetPrevTransChild(StateTableKey current, StateTableKey parent,
            RestrictionSet restrictions = null,
            IApiSession session = null, CallSource callSource = CallSource.Server)
        {
            // Unlike GetTransChildren, the rights check here covers the current record's table and
            // the parent's table.
            if (callSource == CallSource.Client)
            {
                CheckTableRights(current.DefDbTableNo);
                CheckTableRights(parent.DefDbTableNo);
            }

            // use global state table manager
            var p = StateTableManager.Instance().GetReader(parent);

            // The child rows are limited to the same parent and to non-template rows, so the
            // previous record is always looked up among the siblings.
            var wArgs = FilterApiHelper.BuildParentClause(current.DefDbTableNo, p, null, null);
            var where = wArgs.Item1;
            where += " AND " +
                FilterApiHelper.BuildNonTransTemplateClause(current.DefDbTableNo);
            var args = wArgs.Item2;

            return
                CallableFactory.Call<IFilterApi>()
                               .InternalRetrievePrev(current.DefDbTableNo, parent.DefDbTableNo, current, where, args, null,
                                                     session, restrictions) as StateTableTransReader;

        }
        #endregion
    }
}
