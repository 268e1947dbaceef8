/*
 * Reads and writes state-table records through SQL statements. On the read side, Load builds a
 * select on a record's unique id and passes it through ExecSqlToRows, ExecSqlToDataSet and
 * CreateStatement, and DataRowToRow turns each returned DataRow into the reader subtype that
 * matches the table definition. On the write side, Save and Delete follow the same sequence: they
 * take their statements from SqlHelper, report the change to QueryCache, adjust
 * SpeedupColumnManager counters on the parent object-category or otrans records, run the
 * statements with ExecSql on the session's execution handle, and then update OppObjectCounter.
 * Statement parameters follow one convention throughout: @field0, @field1 and so on in value
 * order, plus @M for the mandant.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using CyroTix.Db.Connectionlib.RecordSet.DataSet;
using CyroTix.Db.Connectionlib.SQL;
using CyroTix.DefLib.Access.Db;
using CyroTix.DefLib.Access.Db.Impl;
using CyroTix.DefLib.Common.Enum;
using CyroTix.Framework.Logging;
using CyroTix.Framework.Session;
using CyroTix.MultiLang;
using CyroTix.Server.DbLayer.Api.Lib;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Enum;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly;
using CyroTix.Server.DbLayer.Api.Lib.Cache;
using CyroTix.Server.DbLayer.Api.Lib.Util;
using CyroTix.Server.DbLayer.Lib.Util;
using CyroTix.Toolkit.Session;
using CyroTix.Vfm.Common.StateTables;

namespace CyroTix.Server.DbLayer.Lib.Db.Helper
{
    /// <summary>
    /// Stateless apart from the read-only InvalidCrDate, so every method works only on the session,
    /// change range and record passed to it.
    /// </summary>
    internal static class DbHelper
    {
        /// <summary>
        /// Returns the single record whose field 999 equals key.UniqueId, or null when no row
        /// matches. The mandant filter is not taken from here; ExecSqlToRows reads it from the
        /// thread's security token.
        /// </summary>
        public static StateTableReader Load(IApiSession session, StateTableKey key, int mandantId, bool useRestrictions = true, RestrictionSet restrictionOptions = null)
        {
            if (session == null)
            {
                throw new ArgumentNullException(nameof(session));
            }
            // When useRestrictions is false, no restriction set reaches the query, even if
            // restrictionOptions was supplied.
            var restrictionSettings = useRestrictions ? restrictionOptions : null;

            // Table and column are given as #Table(...)# and #Column(...)# markers rather than
            // literal names. @field0 matches the name CreateStatement gives the first and only
            // value in the list below.
            var sql = $"SELECT * FROM #Table({key.DefDbTableNo})# WHERE #Column({key.DefDbTableNo}, {999})# = @field0";
            var field = DefUtils.Field(key.DefDbTableNo, 999);
            // The key's table number serves both as the definition table and as the trans table,
            // and the key's IfTransDefDbObjCat serves as the object-category table number.
            var result = ExecSqlToRows(session, key.DefDbTableNo, key.IfTransDefDbObjCat, key.DefDbTableNo, sql,
                new List<FieldValue> { new FieldValue(field, key.UniqueId) }, restrictionSettings);
            // Only the first converted row is used; any further matches are ignored.
            return result?.FirstOrDefault();
        }

        /// <summary>
        /// Converts every row of the first result table into a reader, in result order. The mandant
        /// comes from SecurityToken.FromThread(), not from a parameter. An empty result gives an
        /// empty list, not null.
        /// </summary>
        public static IEnumerable<StateTableReader> ExecSqlToRows(IApiSession session, int defDbTableNo, int ifTransDefDbObjCatTableNo, int ifTransTableNo, string sql,
            IEnumerable<FieldValue> sqlParameter, RestrictionSet options)
        {
            // A null parameter list is treated as empty, so the SQL must then contain no @field
            // placeholders.
            if (sqlParameter == null)
            {
                sqlParameter = new FieldValue[0];
            }

            var rows = new List<StateTableReader>();
            // Conversion has to happen inside the using block, because DataRowToRow reads DataRow
            // objects that belong to the data set disposed at its end.
            using (var dataSet = ExecSqlToDataSet(session, ifTransDefDbObjCatTableNo, ifTransTableNo, SecurityToken.FromThread().MandantId, sql, sqlParameter, options))
            {
                foreach (var r in dataSet.Tables[0].Rows)
                {
                    // DataRowToRow takes the object-category table number before the definition
                    // table number, which is the reverse of this method's own parameter order.
                    rows.Add(DataRowToRow(session, ifTransDefDbObjCatTableNo, defDbTableNo, (DataRow)r, options));
                }
            }
            return rows;
        }

        /// <summary>
        /// Builds the statement and runs it as a query. The session's execution handle is used when
        /// there is one; a new SqlExecutionHandle is used when the session or its handle is null.
        /// The caller owns the returned record set and must dispose it.
        /// </summary>
        internal static DataSetRecordSet ExecSqlToDataSet(IApiSession session, int ifTransDefDbObjCatTableNo, int ifTransTableNo, int? mandantId, string sql,
            IEnumerable<FieldValue> sqlParameter, RestrictionSet options)
        {
            if (sqlParameter == null)
            {
                sqlParameter = new FieldValue[0];
            }

            var handle = session?.SqlExecutionHandle ?? new SqlExecutionHandle();

            var s = CreateStatement(sql, sqlParameter, options, mandantId);
            return handle.ExecuteQuery(s, ifTransDefDbObjCatTableNo, ifTransTableNo);
        }

        public static Statement CreateStatement(string sql, IEnumerable<FieldValue> values, RestrictionSet restrictionOptions, int? mandantId)
        {
            var statement = new Statement(sql, restrictionOptions);
            var parameterIndex = 0;
            if (values != null)
            {
                foreach (var v in values)
                {
                    var fi = DefUtils.Field(v.DefDbTableNo, v.FId);
                    var fieldType = fi.FieldType;
                    // The index is the only source of parameter names, so the SQL placeholders
                    // must follow the order of the values list.
                    statement.Parameter.Add("@field" + parameterIndex, fi.FormatLhToDb(v.Value));
                    parameterIndex++;
                }
            }
            if (mandantId.HasValue)
            {
                // @M is added only when a mandant is given. The SQL may then refer to it, but it
                // is never required to.
                statement.Parameter.Add("@M", mandantId.Value);
            }
            return statement;
        }

        /// <summary>
        /// Runs the statements one by one on the given handle. The result is true only if every
        /// statement reports success, and an empty sequence gives true. A thrown exception stops
        /// the loop, is returned in error, and makes the method return false instead of
        /// propagating.
        /// </summary>
        public static bool ExecSql(ISqlExecutionHandle transactionHandle, int ifTransDefDbObjCatTableNo, int ifTransTableNo, int? mandantId, IEnumerable<Statement> sql, RestrictionSet restrictionOptions, out Exception error)
        {
            try
            {
                error = null;
                var ok = true;

                foreach (var s in sql)
                {
                    // The non-short-circuit &= means later statements still run after one returns
                    // false. Results true, false, true give false overall, and all three
                    // statements have executed.
                    ok &= (transactionHandle.ExecuteNonQuery(s, ifTransTableNo, ifTransDefDbObjCatTableNo));
                }
                return ok;
            }
            catch (Exception ex)
            {
                error = ex;
                return false;
            }
        }

        /// <summary>
        /// Converts one DataRow into a reader chosen by the table definition. UTrans tables are
        /// read from C-, P- and L-prefixed columns. All other tables give a dictionary of converted
        /// values keyed by FId, in which null values are left out, and this becomes an
        /// object-category, link (table 1) or trans reader. For a mirroring trans, the other side's
        /// reader is returned instead.
        /// </summary>
        public static StateTableReader DataRowToRow(IApiSession session, int ifTransObjCatDefDbTableNo, int defDbTableNo, DataRow reader, RestrictionSet restrictionOptions)
        {
            var defDb = DefUtils.DefDb(defDbTableNo);

            // The row's value array, indexed below by column ordinal.
            var readerCount = reader.ItemArray;

            // 969 : vArbeitsbrett Exception Anfang
            if (defDb is DefDbUTrans utrans)
            {
                // Child fields are read from columns named "C" plus the column name, and parent
                // fields from "P" plus the column name. A missing prefixed column makes
                // Columns[...] return null, and the Ordinal access then throws.
                var childFields = new Dictionary<int, object>();
                foreach (var field in ((DefDb)utrans.Child).Fields)
                {
                    var idx = reader.Table.Columns["C" + field.ColumnName].Ordinal;
                    var dbValue = readerCount[idx];
                    // Field 7007 keeps its raw database value, with DBNull turned into null. Every
                    // other field goes through FormatDbToLh.
                    object temp = field.FId == 7007 ? (DBNull.Value == dbValue ? null : dbValue) : field.FormatDbToLh(readerCount[idx]);
                    if (temp != null) childFields[field.FId] = temp;
                }

                var parentFields = new Dictionary<int, object>();
                foreach (var field in ((DefDb)utrans.Parent).Fields)
                {
                    var idx = reader.Table.Columns["P" + field.ColumnName].Ordinal;
                    var dbValue = readerCount[idx];
                    object temp = field.FId == 7007 ? (DBNull.Value == dbValue ? null : dbValue) : field.FormatDbToLh(readerCount[idx]);
                    if (temp != null) parentFields[field.FId] = temp;
                }

                // Null values were not stored, so a null child field 999 makes this lookup throw.
                // The value must be a Guid for the cast on the next line.
                var uniqueIdObj = childFields[999];
                var utransKey = new StateTableKey((DefDb)utrans.Child, utrans.Parent, ((Guid)uniqueIdObj));

                // The L-columns are cast directly, so a DBNull in any of them throws. The only
                // exceptions are LCRTIMESTAMP, which falls back to InvalidCrDate through
                // CastDbDateTime, and LOUTDOR, which becomes null when it is not a string.
                return new StateTableUTransReader(utrans.TableNo, (Guid)reader["LG"],
                    (int)reader["LCHILDTRANSTBLNO"], utransKey.UniqueId, (int)reader["LCHILDTRANSPARENTTBLNO"],
                    (Guid)reader["LCHILDTRANSPARENTGUID"], (int)reader["LCHILDTRANSM"],
                    (int)reader["LUTRSORT"], (int)reader["LOTRANSTBLNO"],
                    (Guid)reader["LOTRANSGUID"], (int)reader["LOTRANSPARENTTBLNO"], (Guid)reader["LOTRANSPARENTGUID"], (int)reader["LOTRM"],
                     (DateTime)reader["LTIMESTEMP"], CastDbDateTime(reader["LCRTIMESTAMP"], InvalidCrDate), reader["LOUTDOR"] as string, restrictionOptions);
            }
            // 969 : vArbeitsbrett Exception Ende

            // 30997 vzMirrorTrans Anfang
            var isMirrorTrans = defDb is DefDbTrans && ((DefDbTrans)defDb).IsMirroringTrans;
            // 30997 vzMirrorTrans Ende
            var fields = new Dictionary<int, object>();
            // Every field of the definition must exist as a column in the result, because a
            // missing column stops the whole conversion.
            foreach (var field in defDb.Fields)
            {
                // 969: vArbeitsbrett Exception Anfang
                var actualField = field;
                // The missing column is logged before the exception is thrown, and both name the
                // column, field and table.
                if (reader.Table.Columns[field.ColumnName] == null)
                {
                    LogWrapper.Write("Field " + field.ColumnName + " (" + field.FId + ", " + field.Name + ") not in recordset for Table " + defDb.DbTable + "(" + defDb.TableNo + ", " + defDb.Name + ")");
                    throw new Exception("Field " + field.ColumnName + " (" + field.FId + ", " + field.Name + ") not in recordset for Table " + defDb.DbTable + "(" + defDb.TableNo + ", " + defDb.Name + ")");
                }
                // 969: vArbeitsbrett Exception Ende
                var idx = reader.Table.Columns[field.ColumnName].Ordinal;
                var dbValue = readerCount[idx];
                object valueTemp;
                // As in the UTrans branch, field 7007 skips FormatDbToLh and only has DBNull
                // mapped to null.
                if (field.FId == 7007)
                {
                    valueTemp = DBNull.Value != dbValue ? dbValue : null; // Achtung: Hier handelt es sich um Users.mirrortime
                }
                else
                {
                    valueTemp = field.FormatDbToLh(dbValue);
                }

                // ReSharper disable once ConditionIsAlwaysTrueOrFalseAccordingToNullableAPIContract
                if (isMirrorTrans)
                {
                    // Hier handelt es sich um einen Mirror-Auswertungstrans
                    // Die Felder die Keys haben, stellen wir auf die bekannten Felder der Trans um.
                    actualField = ((DefDbTrans)defDb).MainFieldsFId((FKenns)actualField.FId) as Field;
                }
                // A null value is not stored, and neither is a mirror-trans field whose
                // MainFieldsFId result is not a Field. Absent keys therefore mean "no value", and
                // later lookups by FId must allow for them.
                if (valueTemp != null && actualField != null)
                    fields[actualField.FId] = valueTemp;
                // 30997 vzMirrorTrans Ende
            }

            // 30997 vzMirrorTrans Anfang
            if (isMirrorTrans)
            {
                // For a mirroring trans, the object-category table number comes from this row's
                // field 7010 after mapping, replacing the caller's value. The field must be
                // present and an int.
                ifTransObjCatDefDbTableNo = (int)fields[7010];
            }
            // Gives null when the table number does not name an object-category definition, and
            // the key is then built without one.
            var ifDefObjCat = DefUtils.DefDb(ifTransObjCatDefDbTableNo) as DefDbObjCat;
            // Field 999 must have been read as a Guid; a null value was not stored and makes this
            // lookup throw.
            var uniqueId = (Guid)fields[999];

            // A mirroring trans is keyed by its unmirrored trans definition, so the reader
            // describes the real trans and not the mirror.
            var key = new StateTableKey(isMirrorTrans ? ((DefDbTrans)defDb).UnmirroredTrans : defDb, ifDefObjCat, uniqueId);
            StateTableReader r;
            // The order of checks matters: an object-category definition wins first, then table
            // number 1 becomes a link reader that also gets the restrictions and session, and
            // everything else becomes a trans reader.
            if (defDb is DefDbObjCat)
            {
                r = new StateTableObjCatReader(key, fields);
            }
            else if (defDb.TableNo == 1)
            {
                r = new StateTableLinkReader(key, fields, restrictionOptions, session);
            }
            else
            {
                r = new StateTableTransReader(key, fields);
            }
            // 30997 vzMirrorTrans Ende


            // 57310  Anfang (siehe auch 57372)
            RuleHelper.FixSpeedUpColumns(session, r, restrictionOptions);
            // 57310  Ende

            // 30997 vzMirrorTrans Anfang
            if (isMirrorTrans)
            {
                // Wenn wir hier in einer Mirror-Trans sind, soll an "unsere" Seite der Just-In-Time-Trans zurückgeholt werden,
                // denn wir verwenden die Mirror-Trans stellvertretend für "unsere" Seite.
                var otherSide = ((StateTableTransReader)r).GetOtherSide(session);

                // Folgende Eigenschaften überschreiben wir absichtlich nicht, weil wir als
                // Ersatz für die Mirror-Trans die Tabelle Users (durch Anleihe der entsprechenden Felder)
                // lesen, die andere Tabelle aber auch lesen wollen, um auf Veränderungen reagieren zu können.

                return otherSide;
            }
            // 30997 vzMirrorTrans Ende

            return r;
        }

        /// <summary>
        /// Deletes a stored record. A record created in the current change range is rejected before
        /// any work is done. Table 65 gets non-active statements instead of a delete. Unless the
        /// record is a template, the speedup counters of its parent or otrans records are lowered
        /// by one before the SQL runs. After the SQL succeeds, OppObjectCounter is told about the
        /// deletion.
        /// </summary>
        internal static void Delete(ChangeRangeAdapter changeRange, IApiSession session, StateTableReader record, RestrictionSet restrictionOptions)
        {
            if (changeRange.IsRecordCreated(record))
            {
                // 9452 #Neue Datensätze können in der Datenbank nicht gelöscht werden
                throw new Exception(LangHelper.T("9452#Neue Datensätze können in der Datenbank nicht gelöscht werden"));
            }

            Exception error;
            List<Statement> sql;
            // Table 65 takes the BuildSqlNonActive path and skips QueryCache.DeleteChange, which
            // the delete path below calls.
            if (record.Key.DefDbTableNo == 65)
            {
                sql = SqlHelper.BuildSqlNonActive(changeRange, session, record, restrictionOptions);
            }
            else
            {
                QueryCache.DeleteChange(record, changeRange, session);
                sql = SqlHelper.BuildSqlDelete(changeRange, session, record, restrictionOptions);
            }

            // 5210: Anfang
            if (!IsTemplate(changeRange, session, record))
            {
                if (record.Type == StateTableType.Trans)
                {
                    var transRecord = record as StateTableTransReader;
                    // The out parameter replaces transRecord with the same record cast again. The
                    // counter is lowered on the parent key built from the record's current parent
                    // fields.
                    var objCatReaderKey = GetObjCatReaderKey(changeRange, session, record, false, out transRecord);
                    SpeedupColumnManager.AddInfo(session, objCatReaderKey, transRecord.Key.DefDbTableNo, -1);
                    if (transRecord.IsDoubleSided)
                    {
                        // For a double-sided trans, the other side's parent is decremented as
                        // well. The out parameter now points at the other side, so its table
                        // number is the one passed on.
                        objCatReaderKey = GetObjCatReaderKey(changeRange, session, transRecord.TransRecordOtherSide, false, out transRecord);
                        SpeedupColumnManager.AddInfo(session, objCatReaderKey, transRecord.Key.DefDbTableNo, -1);
                    }
                }
                else if (record.Type == StateTableType.UTrans)
                {
                    StateTableUTransReader utrans;
                    var oTransReaderKey = GetOtransReaderKey(changeRange, session, record, out utrans);
                    SpeedupColumnManager.AddInfo(session, oTransReaderKey, utrans.Key.DefDbTableNo, -1);
                    // AsTrans can return null, and in that case only the otrans counter is
                    // lowered. The key of the returned trans is passed with table number 0.
                    var oTrans = utrans.AsTrans(changeRange, session, restrictionOptions);
                    if (null != oTrans)
                    {
                        SpeedupColumnManager.AddInfo(session, oTrans.Key, 0, -1);
                    }
                }
            }
            // 5210: Ende
            if (!ExecSql(session.SqlExecutionHandle, ((record as StateTableTransReader)?.GetParentTableNo(session) ?? 0), record.Key.DefDbTableNo, SecurityToken.FromThread().MandantId, sql, restrictionOptions, out error))
            {
                // 13148 vzTX Anfang
                throw new Exception(LangHelper.T("9451#Datensatz kann nicht gelöscht werden") + (error == null ? "" : ": " + error.Message));
                // 13148 vzTX Ende
            }
            // Reached only when every statement succeeded.
            OppObjectCounter.Delete(SecurityToken.FromThread().InstallId, session, record.Key.DefDbTableNo);
        }

        /// <summary>
        /// Inserts or updates a record. Insert SQL is built only for a record created in this
        /// change range that the session has not inserted yet; every other record, including one
        /// already inserted by the session, gets update SQL. Each path adjusts speedup counters
        /// according to template state and parent changes. After the SQL succeeds,
        /// OppObjectCounter.Create runs for any record created in the change range.
        /// </summary>
        internal static void Save(ChangeRangeAdapter changeRange, IApiSession session, StateTableReader record, RestrictionSet restrictionOptions)
        {
            List<Statement> sql;
            Exception error;
            // 36722: Anfang
            if (changeRange.IsRecordCreated(record) && !session.IsInserted(record))
            {
                QueryCache.InsertChange(record, changeRange, session);
                sql = SqlHelper.BuildSqlInsert(changeRange, session, record, restrictionOptions);
                if (record.Type == StateTableType.Trans)
                {
                    var transRecord = record as StateTableTransReader;
                    if (transRecord == null) throw new Exception("StateTableType.Trans sollte StateTableTransReader ergeben");
                    // Die folgenden beiden Variablen gibt es mit einem Wert gen.
                    // unabhängig von IsLinkTag oder HasLinks
                    var wasTemplateBefore = transRecord.IsTemplateInDb(changeRange, session);
                    var isTemplateNow = transRecord.IsTemplate(changeRange, session);
                    // For an insert, a change in template state adds one only when the record was
                    // a template before, and does so on the stored parent. A record that stays a
                    // non-template adds one on its current parent, and on the other side's parent
                    // for a double-sided trans. A record that stays a template changes nothing.
                    if (wasTemplateBefore != isTemplateNow)
                    {
                        if (wasTemplateBefore)
                        {
                            StateTableTransReader otransBefore;
                            var otransBeforeKey = GetOldObjCatReaderKey(changeRange, session, record, out otransBefore);
                            SpeedupColumnManager.AddInfo(session, otransBeforeKey, transRecord.Key.DefDbTableNo, 1);
                        }
                    }
                    else if (!isTemplateNow)
                    {
                        var objCatReaderKey = GetObjCatReaderKey(changeRange, session, record, false, out transRecord);
                        SpeedupColumnManager.AddInfo(session, objCatReaderKey, transRecord.Key.DefDbTableNo, 1);
                        if (transRecord.IsDoubleSided)
                        {
                            objCatReaderKey = GetObjCatReaderKey(changeRange, session, transRecord.TransRecordOtherSide, false, out transRecord);
                            SpeedupColumnManager.AddInfo(session, objCatReaderKey, transRecord.Key.DefDbTableNo, 1);
                        }
                    }
                }
                else if (record.Type == StateTableType.UTrans)
                {
                    StateTableUTransReader utrans;
                    var oTransReaderKey = GetOtransReaderKey(changeRange, session, record, out utrans);
                    // AsTrans can return null, and the otrans-derived key is then skipped below.
                    var oTrans = utrans.AsTrans(changeRange, session, restrictionOptions);
                    // Die folgenden beiden Variablen gibt es mit einem Wert gen.
                    // unabhängig von IsLinkTag oder HasLinks
                    var wasTemplateBefore = utrans.IsTemplateInDb(changeRange, session);
                    var isTemplateNow = utrans.IsTemplate(changeRange, session);
                    // The same rules as for trans inserts, applied to the otrans key and, when
                    // present, to the trans returned by AsTrans with table number 0.
                    if (wasTemplateBefore != isTemplateNow)
                    {
                        if (wasTemplateBefore)
                        {
                            SpeedupColumnManager.AddInfo(session, oTransReaderKey, utrans.Key.DefDbTableNo, 1);
                            if (oTrans != null)
                            {
                                SpeedupColumnManager.AddInfo(session, oTrans.Key, 0, 1);
                            }
                        }
                    }
                    else if (!isTemplateNow)
                    {
                        SpeedupColumnManager.AddInfo(session, oTransReaderKey, utrans.Key.DefDbTableNo, 1);
                        // 64125 Neues IsTemplate für otrans Anfang
                        // 65817 für otrans (2 von 2) Anfang
                        if (oTrans != null)
                        {
                            SpeedupColumnManager.AddInfo(session, oTrans.Key, 0, 1);
                        }
                        // 65817 für otrans (2 von 2) Ende
                        // 64125 Neues IsTemplate für otrans Ende
                    }
                }
            }
            // 36722: Ende
            else
            {
                QueryCache.UpdateChange(record, changeRange, session);
                sql = SqlHelper.BuildSqlUpdate(changeRange, session, record, restrictionOptions);
                // 64461 Anfang
                if (record.Type == StateTableType.Trans)
                {
                    var transRecord = record as StateTableTransReader;
                    if (transRecord == null) throw new Exception("StateTableType.Trans sollte StateTableTransReader ergeben");

                    // The cast assumes that a Trans record's definition is a DefDbTrans, because
                    // IsDoubleSidedTrans is read from it.
                    var transTableDef = transRecord.Key.DefDb() as DefDbTrans;
                    var isTemplateNow = transRecord.IsTemplate(changeRange, session);
                    var isTemplateBefore = transRecord.IsTemplateInDb(changeRange, session);

                    bool isDoubleSidedTransAndParentChange = false;
                    // If was double sided, but is from parent an no longer is, then the types could change
                    if (transTableDef.IsDoubleSidedTrans)
                    {
                        // Looks up the pending modifications of this record. A change to field
                        // 7008 or 7010 on a double-sided trans switches the parent comparison
                        // below to those fields and to the other side.
                        var containerDoubleCheck = changeRange.ModifiedRecordsCollection.ModificationContainers.TryGetValue(new GlobalKey(record.Key), out var container);
                        if (containerDoubleCheck && container.Modifications.Any(f => f.Key == 7008 || f.Key == 7010))
                        {
                            isDoubleSidedTransAndParentChange = true;
                        }
                    }

                    // 73271 vzObjTMgm Anfang
                    int? valueTypeMain = !isDoubleSidedTransAndParentChange ? transRecord.ValueType<int>(changeRange, transTableDef.FieldsFId(FKenns.ParentTableNo), session) : transRecord.ValueType<int>(changeRange, transTableDef.FieldsFId((FKenns)7010), session);
                    Guid? uniqueIdMain = !isDoubleSidedTransAndParentChange ? transRecord.ValueType<Guid>(changeRange, transTableDef.FieldsFId(FKenns.ParentUniqueId), session) : transRecord.ValueType<Guid>(changeRange, transTableDef.FieldsFId((FKenns)7008), session);
                    int? valueTypeMainDb = !isDoubleSidedTransAndParentChange ? transRecord.DbValueType<int>(changeRange, transTableDef.FieldsFId(FKenns.ParentTableNo), session) : transRecord.DbValueType<int>(changeRange, transTableDef.FieldsFId((FKenns)7010), session);
                    Guid? uniqueIdMainDb = !isDoubleSidedTransAndParentChange ? transRecord.DbValueType<Guid>(changeRange, transTableDef.FieldsFId(FKenns.ParentUniqueId), session) : transRecord.DbValueType<Guid>(changeRange, transTableDef.FieldsFId((FKenns)7008), session);

                    // With the double-sided flag set, the counters are charged to the other side's
                    // table number.
                    int defDbTableNo =
                        isDoubleSidedTransAndParentChange ? transRecord.TransRecordOtherSide.Key.DefDbTableNo : transRecord.Key.DefDbTableNo;
                    // 64461: Anfang
                    if (valueTypeMain != null && uniqueIdMain != null && valueTypeMainDb != null && uniqueIdMainDb != null
                        && (valueTypeMain != valueTypeMainDb || uniqueIdMain != uniqueIdMainDb))
                    {
                        StateTableTransReader objCatTrans;
                        if (!isTemplateNow)
                        {
                            var objCatReaderKey = GetObjCatReaderKey(changeRange, session, isDoubleSidedTransAndParentChange ? transRecord.TransRecordOtherSide : transRecord, false, out objCatTrans);
                            SpeedupColumnManager.AddInfo(session, objCatReaderKey, defDbTableNo, 1);
                        }

                        if (!isTemplateBefore)
                        {
                            var objCatReaderKeyBefore = GetOldObjCatReaderKey(changeRange, session, isDoubleSidedTransAndParentChange ? transRecord.TransRecordOtherSide : transRecord, out objCatTrans);
                            SpeedupColumnManager.AddInfo(session, objCatReaderKeyBefore, defDbTableNo, -1);
                        }
                    }
                    else if (isTemplateBefore != isTemplateNow)
                    {
                        // Both branches use the stored parent key. Leaving template state adds one
                        // there, and becoming a template subtracts one.
                        if (isTemplateBefore)
                        {
                            StateTableTransReader otransBefore;
                            var objCatReaderKey = GetOldObjCatReaderKey(changeRange, session, record, out otransBefore);
                            SpeedupColumnManager.AddInfo(session, objCatReaderKey, transRecord.Key.DefDbTableNo, 1);
                        }
                        else
                        {
                            StateTableTransReader otransBefore;
                            var objCatReaderKey = GetOldObjCatReaderKey(changeRange, session, record, out otransBefore);
                            SpeedupColumnManager.AddInfo(session, objCatReaderKey, transRecord.Key.DefDbTableNo, -1);
                        }
                    }
                    // 64461: Ende
                }
                else if (record.Type == StateTableType.UTrans)
                {
                    StateTableUTransReader utrans;
                    var oTransReaderKey = GetOtransReaderKey(changeRange, session, record, out utrans);
                    var isTemplateBefore = utrans.IsTemplateInDb(changeRange, session);
                    var isTemplateNow = utrans.IsTemplate(changeRange, session);
                    // For a UTrans update, only a flip in template state changes counters: plus
                    // one on the otrans and its trans when it stops being a template, and minus
                    // one when it becomes one.
                    if (isTemplateBefore != isTemplateNow)
                    {
                        var oTrans = utrans.AsTrans(changeRange, session, restrictionOptions);
                        if (isTemplateBefore)
                        {
                            SpeedupColumnManager.AddInfo(session, oTransReaderKey, utrans.Key.DefDbTableNo, 1);
                            if (oTrans != null)
                            {
                                SpeedupColumnManager.AddInfo(session, oTrans.Key, 0, 1);
                            }
                        }
                        else
                        {
                            SpeedupColumnManager.AddInfo(session, oTransReaderKey, utrans.Key.DefDbTableNo, -1);
                            if (oTrans != null)
                            {
                                SpeedupColumnManager.AddInfo(session, oTrans.Key, 0, -1);
                            }
                        }
                    }
                }
                // 64461 Ende
            }

            // Uses the same execution and error handling as Delete, with the failure wording for
            // saving.
            if (!ExecSql(session.SqlExecutionHandle, ((record as StateTableTransReader)?.GetParentTableNo(session) ?? 0), record.Key.DefDbTableNo, SecurityToken.FromThread().MandantId, sql, restrictionOptions, out error))
            {
                // 13151 vzTX
                throw new Exception(LangHelper.T("9450#Datensatz kann nicht gespeichert werden") + (error == null ? "" : ": " + error.Message));
            }

            // 31876 vzUpdate Anfang
            // Hole dir die Id die für die Tabelle vergeben werden sollte (nur bei Inserts)
            if (changeRange.IsRecordCreated(record))
            {
                OppObjectCounter.Create(SecurityToken.FromThread().InstallId, session, record.Key.DefDbTableNo);
            }
            // 31876 vzUpdate Ende
        }
        /// <summary>
        /// The fallback creation timestamp that CastDbDateTime returns for DBNull, null or a value
        /// that is not a DateTime.
        /// </summary>
        private static readonly DateTime InvalidCrDate = new DateTime(1753, 1, 1);

        /// <summary>
        /// Returns o only when it is a DateTime. For example, DBNull gives valueForInvalid, which
        /// DataRowToRow passes as 1753-01-01.
        /// </summary>
        private static DateTime CastDbDateTime(object o, DateTime valueForInvalid)
        {
            if (o == null) return valueForInvalid;
            if (o is DBNull) return valueForInvalid;
            if (o is DateTime) return (DateTime)o;
            return valueForInvalid;
        }

        /// <summary>
        /// Builds the key of the otrans that a UTrans points to, from the otrans table, otrans Guid
        /// and otrans parent table read from the change range. It throws when the record is not a
        /// UTrans reader or when any of the three values is missing.
        /// </summary>
        private static StateTableKey GetOtransReaderKey(ChangeRangeAdapter changeRange, IApiSession session, StateTableReader record, out StateTableUTransReader utrans)
        {
            utrans = record as StateTableUTransReader;
            if (null == utrans)
            {
                throw new Exception("StateTableType.UTrans sollte StateTableUTransReader ergeben");
            }
            var defDb = utrans.Key.DefDb();
            var ifTableB = utrans
                .ValueType<int>(changeRange, defDb.FieldsFId(FKenns.OtransTableNo), session);
            var ifKeyB = utrans
                .ValueType<Guid>(changeRange, defDb.FieldsFId(FKenns.OtransGuid), session);
            var ifObjCatTableNo = utrans.ValueType<int>(changeRange, defDb.FieldsFId(FKenns.OtransParentTableNo), session);
            if (!ifKeyB.HasValue || !ifTableB.HasValue || !ifObjCatTableNo.HasValue)
            {
                throw new Exception("StateTableType.UTrans sollte eine OTrans haben");
            }
            var ifDeftable = DefUtils.DefDb(ifTableB.Value);
            var ifDefObjCat = DefUtils.DefDb(ifObjCatTableNo.Value) as DefDbObjCat;
            return new StateTableKey(ifDeftable, ifDefObjCat, ifKeyB.Value);
        }

        /// <summary>
        /// Builds the key of the parent record from the trans's current parent table number and
        /// parent Guid, with no object-category definition. It throws when the record is not a
        /// trans reader or has no parent.
        /// </summary>
        private static StateTableKey GetObjCatReaderKey(ChangeRangeAdapter changeRange, IApiSession session, StateTableReader record, bool fromMirrorTrans, out StateTableTransReader trans)
        {
            trans = record as StateTableTransReader;
            if (null == trans)
            {
                throw new Exception("StateTableType.Trans sollte StateTableTransReader ergeben");
            }
            var defDb = trans.Key.DefDb();
            var ifTableB = trans.ValueType<int>(changeRange, defDb.FieldsFId(FKenns.ParentTableNo), session);
            var ifKeyB = trans.ValueType<Guid>(changeRange, defDb.FieldsFId(FKenns.ParentUniqueId), session);

            if (!ifTableB.HasValue || !ifKeyB.HasValue)
            {
                throw new Exception("StateTableType.Trans sollte einen Parent haben");
            }
            var ifDeftable = DefUtils.DefDb(ifTableB.Value);

            return new StateTableKey(ifDeftable, null, ifKeyB.Value);
        }

        /// <summary>
        /// Works like GetObjCatReaderKey but reads the stored database values, so it gives the
        /// parent the record had before the pending change.
        /// </summary>
        private static StateTableKey GetOldObjCatReaderKey(ChangeRangeAdapter changeRange, IApiSession session, StateTableReader record, out StateTableTransReader trans)
        {
            trans = record as StateTableTransReader;
            if (null == trans)
            {
                throw new Exception("StateTableType.Trans sollte StateTableTransReader ergeben");
            }
            var defDb = trans.Key.DefDb();
            var ifTableB = trans
                .DbValueType<int>(changeRange, defDb.FieldsFId(FKenns.ParentTableNo), session);
            var ifKeyB = trans
                .DbValueType<Guid>(changeRange, defDb.FieldsFId(FKenns.ParentUniqueId), session);

            if (!ifTableB.HasValue || !ifKeyB.HasValue)
            {
                throw new Exception("StateTableType.Trans sollte einen Parent haben");
            }
            var ifDeftable = DefUtils.DefDb(ifTableB.Value);

            return new StateTableKey(ifDeftable, null, ifKeyB.Value);
        }

        /// <summary>
        /// Passes the question to the record itself, evaluated against the change range.
        /// </summary>
        private static bool IsTemplate(ChangeRangeAdapter changeRange, IApiSession session, StateTableReader record)
        {
            return record.IsTemplate(changeRange, session);
        }
    }
}
