/*
 * Builds SQL text and parameterised Statement objects for reading, inserting, updating, deleting
 * and deactivating records. Table and column references are written as #Table(n)#, #Column(n, f)#
 * or #COLUMNNAME(...)# placeholders rather than real names. The Build* methods only assemble
 * statements from a StateTableReader, its ChangeRangeAdapter and a RestrictionSet; they do not
 * execute them. BuildSqlUpdate and BuildSqlInsert also register the record with
 * session.AddModification and write implicit values back into the change range first. Records
 * whose definition is a DefDbUTrans go to T_UTRANS_LINK; DefDbTrans records also clear their
 * T_TRANS_LINK rows. BuildSelectSql appends its ORDER BY through BuildSqlOrderBy.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

using CyroTix.Db.Connectionlib;
using CyroTix.Db.Connectionlib.RecordSet.DataSet;
using CyroTix.Db.Connectionlib.SQL;
using CyroTix.DefLib.Access;
using CyroTix.DefLib.Access.Db;
using CyroTix.DefLib.Access.Db.Impl;
using CyroTix.DefLib.Common.Enum;
using CyroTix.Framework;
using CyroTix.Framework.Session;
using CyroTix.Server.DbLayer.Api.Lib;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Enum;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly;
using CyroTix.Server.DbLayer.Api.Lib.Util;
using CyroTix.Toolkit.Session;
using CyroTix.Toolkit.Util;
using CyroTix.Toolkit.Util.Performance;
using CyroTix.Vfm.Common.StateTables;

namespace CyroTix.Server.DbLayer.Lib.Db.Helper
{
	/// <summary>
	/// Hilfsklasse für SQL-Funktionen
	/// </summary>
	internal static class SqlHelper
	{
		#region public methods

		/// <summary>
		/// Liefert die größte in den Datensätzen einer Tabelle vorkommende Sequenz-Nr ohne Prefix und Suffix
		/// </summary>
		internal static long GetHighestSequenceNo(IApiSession session, Int32 defDbTableNo, Int32 fId, Int32 startLfdNr, Int32 lenLfdNr, string parsedNoDef, Int32 mandantId, bool forceGlobal = false)
		{
			// parsedNoDef is needed for both the prefix literal and the required total length, so
			// a null value is rejected before any SQL is built.
			if (parsedNoDef == null)
			{
				throw new ArgumentNullException("parsedNoDef");
			}

			// A UTrans definition is replaced by its child's table number, so the sequence is
			// searched in the child's table.
			DefDbUTrans defDbUtrans = DefUtils.DefDb(defDbTableNo) as DefDbUTrans;
			if (defDbUtrans != null)
			{
				defDbTableNo = defDbUtrans.Child.TableNo;
			}

			// Restricts the search to one mandant; forceGlobal drops the clause so numbers from
			// every mandant are compared.
			string mandantWhere = "AND M=" + mandantId;
			if (forceGlobal)
			{
				mandantWhere = "";
			}
			// Takes the single highest value of the column. Every candidate has the same prefix
			// and the same length, so a descending string order also orders the counter window
			// numerically. Example: parsedNoDef "AB0000X", startLfdNr 2, lenLfdNr 4; of "AB0012X"
			// and "AB0105X" the row "AB0105X" comes first.
			string sql = string.Format(
				"SELECT TOP 1 #Column({0}, {1})# FROM #Table({2})#",
				defDbTableNo,
				fId,
				defDbTableNo);
			// SQL SUBSTRING is 1-based, so characters 1..startLfdNr must equal the first
			// startLfdNr characters of parsedNoDef. Single quotes are doubled to keep the literal
			// intact.
			sql += string.Format(
				" WHERE SUBSTRING(#Column({0}, {1})#, 1, {2}) = '{3}' {4} ",
				defDbTableNo,
				fId,
				startLfdNr,
				parsedNoDef.Substring(0, startLfdNr).Replace("'", "''"),
				mandantWhere);

			// The counter window starts at startLfdNr + 1 here because SQL counts from 1, while
			// the C# Substring below counts from 0 at startLfdNr.
			sql += string.Format(
				" AND ISNUMERIC(SUBSTRING(#Column({0}, {1})#, {2}, {3}))=1",
				defDbTableNo,
				fId,
				startLfdNr + 1,
				lenLfdNr);

			// ISNUMERIC also accepts decimal text, so windows containing a point are excluded.
			sql += string.Format(" AND SUBSTRING(#Column({0}, {1})#, {2}, {3}) NOT LIKE '%.%'",
				defDbTableNo,
				fId,
				startLfdNr + 1,
				lenLfdNr);

			// Only the first character of the window is tested against a minus sign (length 1).
			sql += string.Format(" AND NOT SUBSTRING(#Column({0}, {1})#, {2}, {3}) ='-'",
				defDbTableNo,
				fId,
				startLfdNr + 1,
				1);

			// Only values exactly as long as the number definition are considered, so prefix,
			// counter and suffix line up at the same positions.
			sql += string.Format(" AND LEN(#Column({0}, {1})#) = {2}",
				defDbTableNo,
				fId,
				parsedNoDef.Length);

			sql += string.Format(" ORDER BY #Column({0}, {1})# DESC",
				defDbTableNo,
				fId);

			// Stays 0 when no row matches, so the caller starts from zero.
			long number = 0;
			using (DataSetRecordSet rs = DbHelper.ExecSqlToDataSet(session, 0, 0, -1, sql, new List<FieldValue>(), null))
			{
				if (rs.Tables[0].Rows.Count > 0)
				{
					// Cuts the counter out of the top value with 0-based startLfdNr; in the
					// example, "AB0105X".Substring(2, 4) gives "0105", parsed as 105.
					number = long.Parse(rs.Tables[0].Rows[0][0].ToString().Substring(startLfdNr, lenLfdNr));
				}
			}

			return number;
		}

		/// <summary>
		/// Liefert die größte in den Datensätzen einer Tabelle vorkommende Sequenz-Nr ohne Prefix und Suffix
		/// </summary>
		public static long GetHighestSequenceNo(IApiSession session, Int32 defDbTableNo, Int32 fId, Int32 recordMandantId, bool forceGlobal = false)
		{
			// Same UTrans-to-child redirection as the overload above.
			DefDbUTrans defDbUtrans = DefUtils.DefDb(defDbTableNo) as DefDbUTrans;
			if (defDbUtrans != null)
			{
				defDbTableNo = defDbUtrans.Child.TableNo;
			}

			// Same mandant restriction; forceGlobal searches all mandants.
			string mandantWhere = "AND M=" + recordMandantId;
			if (forceGlobal)
			{
				mandantWhere = "";
			}
			// Aggregates over the whole column with no prefix or length filter. Only values
			// ISNUMERIC accepts are converted, through MONEY, to BIGINT for MAX.
			string sql = string.Format(
					"SELECT MAX(CONVERT(BIGINT, CONVERT(MONEY, #Column({0}, {1})#))) " +
					"FROM #Table({2})# " +
					"WHERE ISNUMERIC(#Column({3}, {4})#) = 1 {5}",
					defDbTableNo,
					fId,
					defDbTableNo,
					defDbTableNo,
					fId,
					mandantWhere);

			long number = 0;
			using (DataSetRecordSet rs = DbHelper.ExecSqlToDataSet(session, 0, 0, -1, sql, new List<FieldValue>(), null))
			{
				if (rs.Tables[0].Rows.Count > 0)
				{
					// MAX returns one row even when nothing matches. If the value does not parse,
					// TryParse leaves number at 0.
					long.TryParse(rs.Tables[0].Rows[0][0].ToString(), out number);
				}
			}

			return number;
		}

		/// <summary>
		/// Baut die nötigen SQL-Statements zum Deaktivieren eines Datensatzes
		/// </summary>
		internal static List<Statement> BuildSqlNonActive(ChangeRangeAdapter changeRange, IApiSession session, StateTableReader record, RestrictionSet restrictionOptions)
		{
			// PRECONDITION
			if (session == null)
			{
				// No statement is built without a session.
				throw new ArgumentNullException("session");
			}

			if (record == null)
			{
				throw new ArgumentNullException("record");
			}

			// Deactivation is a single UPDATE that sets field 18620 to the literal 1 on the row
			// whose field 999 equals the record's UniqueId.
			List<Statement> result = new List<Statement>();

			result.Add(new Statement(
				string.Format("UPDATE #Table({0})# SET #Column({0},{2})# = {1} WHERE #Column({0}, {3})# = @field", 
					record.Key.DefDbTableNo, 1, 18620, 999), restrictionOptions,
				new SqlArg("field", DefUtils.Field(record.Key.DefDbTableNo, 999).FormatLhToDb(record.Key.UniqueId))));

			return result;
		}

		/// <summary>
		/// Baut die nötigen SQL-Statements zum Löschen eines Datensatzes
		/// </summary>
		internal static List<Statement> BuildSqlDelete(ChangeRangeAdapter changeRange, IApiSession session, StateTableReader record, RestrictionSet restrictionOptions)
		{
			// PRECONDITION
			if (session == null)
			{
				// No statement is built without a session.
				throw new ArgumentNullException("session");
			}

			if (record == null)
			{
				throw new ArgumentNullException("record");
			}

			List<Statement> result = new List<Statement>();

			// The definition kind decides which of three delete shapes is produced; each branch
			// returns its own list.
			DefDb defDb = record.Key.DefDb();
            
			// For a UTrans only its link row in T_UTRANS_LINK is removed, matched on G.
			if (defDb as DefDbUTrans != null)
			{
				result.Add(new Statement("DELETE FROM T_UTRANS_LINK WHERE G = @G", restrictionOptions,
					new SqlArg("G", record.Key.UniqueId)));

				return result;
			}

			if (defDb is DefDbTrans)
			{
				Guid uniqueId = record.Key.UniqueId; // WICHTIG: Vor dem SQL noch die ID speichern, sonst wird im SQL die m徂glicherweise falsche Seite enthalten sein

				////////////////////////////////////////////////////////////////
				// 1. Alle U-Transe l叩schen, insofern dieser die Quelle ist...//
				result.Add(new Statement("DELETE FROM T_UTRANS_LINK WHERE CHILDTRANSGUID=@utrg", restrictionOptions,
					new SqlArg("utrg", defDb.FieldsFId(999).FormatLhToDb(uniqueId))));

				////////////////////////////////////////////////////////////////
				// 2. Alle T-Transe auf alle Tabellen l叩schen..................//
				Field tgField = DefUtils.Field(record.Key.DefDbTableNo, 999);
				// Removes trans links where this record is the right-hand side, matched on GUID,
				// table number and the value of field 550 (0 when it is null).
				string tableDeleteSql = "DELETE FROM T_TRANS_LINK WHERE RTRG = @RTRG AND RTRTBL = @RTRTBL AND RTRM = @RTRM";
				result.Add(new Statement(tableDeleteSql, restrictionOptions,
					new SqlArg("RTRG", tgField.FormatLhToDb(record.Key.UniqueId)),
					new SqlArg("RTRTBL", record.Key.DefDbTableNo),
					new SqlArg("RTRM", record.ValueType<Int32>(null, 550, null) ?? 0)));

				// Same for links where this record is the left-hand side. Both directions are
				// needed to leave no dangling links.
				tableDeleteSql = "DELETE FROM T_TRANS_LINK WHERE LTRG = @LTRG AND LTRTBL = @LTRTBL AND LTRM = @LTRM";
				result.Add(new Statement(tableDeleteSql, restrictionOptions,
					new SqlArg("LTRG", tgField.FormatLhToDb(record.Key.UniqueId)),
					new SqlArg("LTRTBL", record.Key.DefDbTableNo),
					new SqlArg("LTRM", record.ValueType<Int32>(null, 550, null) ?? 0)));

				////////////////////////////////////////////////////////////////
				// 3. Auch den T-Trans selbst noch l叩schen.....................//
				result.Add(new Statement(string.Format("DELETE FROM #Table({0})# WHERE #Column({0}, {1})# = @field", record.Key.DefDbTableNo, 999), restrictionOptions,
					new SqlArg("field", tgField.FormatLhToDb(record.Key.UniqueId))));

				// A trans yields four statements in dependency order: UTrans links, both
				// trans-link directions, then the row itself.
				return result;
			}

			// Object catalogues and every other kind delete their own row by the value formatted
			// through field 999.
			Field objCatKeyField = DefUtils.Field(record.Key.DefDbTableNo, 999);
			result.Add(new Statement(string.Format("DELETE FROM #Table({0})# WHERE #Column({0}, {1})# = @field", record.Key.DefDbTableNo, 999), restrictionOptions,
				new SqlArg("field", objCatKeyField.FormatLhToDb(record.Key.UniqueId))));

			if (defDb is DefDbObjCat)
			{
				// The existence check lets the same batch run on databases without T_CadLinks. The
				// table number is concatenated as an integer, while refG reuses the @field
				// parameter name.
				string deleteSqlCadlink = "IF (EXISTS (SELECT * FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME = 'T_CadLinks')) BEGIN ";
				deleteSqlCadlink += "DELETE FROM T_CadLinks WHERE defno=" + record.Key.DefDbTableNo + " AND refG=@field";
				deleteSqlCadlink += "; END";

				result.Add(new Statement(deleteSqlCadlink, restrictionOptions,
					new SqlArg("field", objCatKeyField.FormatLhToDb(record.Key.UniqueId))));
			}

			return result;
		}

		/// <summary>
		/// Baut die nötigen SQL-Statements zum Aktualisieren eines Datensatzes
		/// </summary>
		internal static List<Statement> BuildSqlUpdate(ChangeRangeAdapter changeRange, IApiSession session, StateTableReader record, RestrictionSet restrictionOptions)
		{
			if (changeRange == null)
			{
				// Modifications are read from the change range, so a null one is rejected before
				// any work.
				throw new ArgumentException("Speichern eines Datensatzes ohne ChangeRange ist unsinnig", "record");
			}

			if (session == null)
			{
				throw new ArgumentNullException("session");
			}

			if (record == null)
			{
				throw new ArgumentNullException("record");
			}
            
			// Bugfix: Für Mirroring-Trans müssen wir das Main-Side nehmen
			StateTableTransReader transRecord = record as StateTableTransReader;
			// For a mirroring trans the main side's key and values are written, so both sides map
			// to one row.
			if (transRecord != null && transRecord.KeyDefDb.IsMirroringTrans)
			{
				record = transRecord.MainSide;
			}

			List<FieldValue> setValues = new List<FieldValue>();
			// Set only when a non-internal field was modified. It decides whether changed-by,
			// changed-on and the update session id are stamped.
			bool anyChanged = false;

			DefDb defDb = record.Key.DefDb();

			ChangeContainer modificationContainer;
			// Without a modification container setValues stays empty; a non-UTrans record then
			// yields no UPDATE at all.
			if (changeRange.ModifiedRecordsCollection.ModificationContainers.TryGetValue(new GlobalKey(record.Key), out modificationContainer))
			{
				foreach (KeyValuePair<int, FieldValueWithBeforeValue> pair in modificationContainer.Modifications)
				{
					Field field = defDb.FieldsFId(pair.Key);

					if (!field.IsInternal)
					{
						// Es gibt immer ein SetValue, also ist es ein richtiges Speichern

						anyChanged = true;
					}

					// Sonderfelder dürfen wir hier nie speichern, da wir sonst auch im Client
					// einen ChangrangeAdapter brauchen, um diese Felder nachzusetzen

					if (field.FId >= 100002 &&
						field.FId <= 200000)
					{
						// FIds 100002..200000 are dropped from the UPDATE, though anyChanged may
						// already have been set by them.
						continue;
					}

					setValues.Add(new FieldValue(field, pair.Value.Value));
				}
			}

			List<Statement> result = new List<Statement>();
			// The record is registered with the session before the statements exist, whatever
			// follows.
			session.AddModification(changeRange, record);

			List<FieldValue> implicitSetValues = new List<FieldValue>();

			if (defDb is DefDbTrans)
			{
				// Field 100001 is never written for trans tables.
				setValues.RemoveAll(fv => fv.FId == 100001);
			}

			if (anyChanged)
			{
				// Either field may be missing from a table definition, hence the null checks
				// below.
				Field changedByField = defDb.FieldsFId(7004);
				Field changedOnField = defDb.FieldsFId(7007);

				if (changedByField != null)
				{
					implicitSetValues.Add(new FieldValue(changedByField, SecurityToken.FromThread().UserId));
				}

				if (changedOnField != null)
				{
					implicitSetValues.Add(new FieldValue(changedOnField, DateTime.Now));
				}

				// The update session id is stamped only if a data context provides one and the
				// record's field 7861 is still empty.
				if (session.DataContext != null && session.DataContext.UpdateSessionId != null
					&& string.IsNullOrEmpty(record.Value<string>(changeRange, 7861, session))) // Only set value if not set explicit somehow
				{
					FieldValue updateSessionId = new FieldValue(defDb.FieldsFId(7861), session.DataContext.UpdateSessionId);
					
					implicitSetValues.Add(updateSessionId);
				}
			}

			// Explicit values win: an implicit value whose FId the caller already set is dropped.
			// If the client set 7007 itself, DateTime.Now is not added.
			implicitSetValues.RemoveAll(isv => setValues.Any(sv => sv.FId == isv.FId));

			// WICHTIG: Nicht SetValue(r), damit das BeforeValue nicht falsch steht!!!
			changeRange.SetValueImplicit(record, session, implicitSetValues.ToArray());

			// Captured before the implicit values are appended, so it holds only an explicitly set
			// 7007, or null.
			FieldValue timestamp = setValues.FirstOrDefault(f => f.FId == 7007);
			setValues.AddRange(implicitSetValues);

			if (record.Key.DefDb() is DefDbUTrans)
			{
				AppStatistics.Increment(AppCounter.UTransUpdated);

				// 1a. UTrans nachführen
				string sql;
				// TIMESTEMP is updated only when field 7007 is among the values to set, explicit
				// or implicit.
				if (setValues.Any(f => f.FId == 7007))
				{
					sql = "UPDATE T_UTRANS_LINK SET " +
						" OUTDOR = @OUTDOR, CHILDTRANSGUID = @utrg, CHILDTRANSM = @utrm, " +
						" CHILDTRANSPARENTGUID = @utrparg, CHILDTRANSPARENTTBLNO = @utrpartbl, " +
						" UTRSORT = @utrsort, CHILDTRANSTBLNO = @utrtbl, " +
						" OTRANSGUID = @otrg, OTRM = @otrm, " +
						" OTRANSPARENTGUID = @otrparg, OTRANSPARENTTBLNO = @otrpartbl, " +
						" OTRANSTBLNO = @otrtbl, " +
						"TIMESTEMP = @timestemp " +
						"WHERE G = @G";
				}
				else
				{
					sql = "UPDATE T_UTRANS_LINK SET " +
							" OUTDOR = @OUTDOR, CHILDTRANSGUID = @utrg, CHILDTRANSM = @utrm, " +
							" CHILDTRANSPARENTGUID = @utrparg, CHILDTRANSPARENTTBLNO = @utrpartbl, " +
							" UTRSORT = @utrsort, CHILDTRANSTBLNO = @utrtbl, " +
							" OTRANSGUID = @otrg, OTRM = @otrm, " +
							" OTRANSPARENTGUID = @otrparg, OTRANSPARENTTBLNO = @otrpartbl, " +
							" OTRANSTBLNO = @otrtbl " +
							"WHERE G = @G";
				}

				// Every link column is re-read from the record through the change range, so the
				// whole link row is rewritten, not only the changed fields. TIMESTEMP falls back
				// to the record's 7007 value, which already includes any implicit stamp.
				Statement st1 = new Statement(sql, restrictionOptions,
					new Dictionary<string, object>()
					{
						{ "OUTDOR", record.Value<string>(changeRange, 2, session) },
						{ "UTRG", record.ValueType<Guid>(changeRange, 20003, session) },
						{ "UTRM", record.ValueType<Int32>(changeRange, 20007, session) },
						{ "UTRPARG", record.ValueType<Guid>(changeRange, 20005, session) },
						{ "UTRPARTBL", record.ValueType<Int32>(changeRange, 20006, session) },
						{ "UTRSORT", record.ValueType<Int32>(changeRange, 2853, session) },
						{ "UTRTBL", record.ValueType<Int32>(changeRange, 20004, session) },

						{ "OTRG", record.ValueType<Guid>(changeRange, 20000, session) },
						{ "OTRM", record.ValueType<Int32>(changeRange, 5502, session) },
						{ "OTRPARG", record.ValueType<Guid>(changeRange, 2156, session) },
						{ "OTRPARTBL", record.ValueType<Int32>(changeRange, 2155, session) },
						{ "OTRTBL", record.ValueType<Int32>(changeRange, 20001, session) },

						{ "G", record.Key.UniqueId },
						{ "TIMESTEMP", timestamp != null ? timestamp.Value : record.ValueType<DateTime>(changeRange, 7007, session) }
					});

				// A UTrans update produces exactly this one statement, even when nothing was
				// modified.
				result.Add(st1);

				return result;
			}

			// StateTable-UPDATE
			string mainSql = string.Format("UPDATE #Table({0})# SET ", record.Key.DefDbTableNo);
			List<SqlArg> args = new List<SqlArg>();

			// Collects parameters that need an explicit SQL type; they are applied to the
			// statement after it is built.
			Dictionary<string, SqlDbType> explicitParameterTypes = new Dictionary<string, SqlDbType>();
			bool someChanged = false;

			if (DefUtils.IsTrans(record.Key.DefDbTableNo, false))
			{
				AppStatistics.Increment(AppCounter.TransUpdated);
			}
			else
			{
				AppStatistics.Increment(AppCounter.ObjCatUpdated);
			}

			foreach (FieldValue fv in setValues)
			{
				// someChanged is true exactly when at least one value is to be written.
				someChanged = true;

				// The parameter index is args.Count before the argument is added, so columns pair
				// with @field0, @field1, ... in order.
				mainSql += string.Format("#Column({0},{1})# = @field{2}, ", record.Key.DefDbTableNo, fv.FId, args.Count);

				FieldType fieldType = DefUtils.Field(fv.DefDbTableNo, fv.FId).FieldType;
				switch (fieldType)
				{
					case FieldType.Binary:
						// Binary fields are registered as VarBinary under the same parameter name
						// used for the argument below.
						explicitParameterTypes.Add(string.Format("@field{0}", args.Count), SqlDbType.VarBinary);
						break;
				}

				args.Add(new SqlArg(string.Format("@field{0}", args.Count),
					DefUtils.Field(fv.DefDbTableNo, fv.FId).FormatLhToDb(fv.Value)));
			}

			if (args.Count > 0)
			{
				// Removes the trailing ", " left by the loop.
				mainSql = mainSql.Substring(0, mainSql.Length - 2);
			}

			if (someChanged)
			{
				// The key parameter is added only when an UPDATE will be emitted.
				args.Add(new SqlArg("g", DefUtils.Field(record.Key.DefDbTableNo, 999).FormatLhToDb(record.Key.UniqueId)));
			}

			// The WHERE is appended unconditionally, but the statement is used only if
			// someChanged.
			mainSql += " WHERE G = @g";

			if (someChanged)
			{
				Statement st2 = new Statement(mainSql, restrictionOptions, args.ToArray());
				foreach (KeyValuePair<string, SqlDbType> parameterType in explicitParameterTypes)
				{
					// Explicit types are stored as int codes of SqlDbType, keyed by parameter
					// name.
					st2.ParameterTyps[parameterType.Key] = (int)parameterType.Value;
				}
				result.Add(st2);
			}

			return result;
		}

		/// <summary>
		/// Baut die nötigen SQL-Statements zum Einfügen eines Datensatzes
		/// </summary>
		/// <param name="changeRange">DefDb-ChangeRange</param>
		/// <param name="session">Lokale Session</param>
		/// <param name="record">Datensatz</param>
		/// <param name="restrictionOptions">Restriction Options, welche mit der SQL-Query ausgeführt werden soll</param>
		/// <returns>Gebaute SQL-Statements zum einfügen</returns>
		internal static List<Statement> BuildSqlInsert(ChangeRangeAdapter changeRange, IApiSession session, StateTableReader record, RestrictionSet restrictionOptions)
		{
			// Both arguments must be non-null before anything is built.
			Guard.NotNull("session may never be empty", session);
			Guard.NotNull("record may never be empty", record);

			List<Statement> result = new List<Statement>();

			string sql = "";
			StateTableUTransReader utrRecord = record as StateTableUTransReader;
			// UTrans records are inserted as a single T_UTRANS_LINK row and the method returns
			// early, so they are not registered through AddModification.
			if (utrRecord != null)
			{
				AppStatistics.Increment(AppCounter.UTransCreated);

				DefDb defDb = DefUtils.DefDb(utrRecord.Key.DefDbTableNo);

				sql = "INSERT INTO T_UTRANS_LINK (G, OUTDOR, OTRANSGUID, OTRANSTBLNO, OTRANSPARENTGUID, " +
					"OTRANSPARENTTBLNO, OTRM, CHILDTRANSGUID, CHILDTRANSTBLNO, CHILDTRANSPARENTGUID, " +
					"CHILDTRANSPARENTTBLNO, CHILDTRANSM, UTRSORT, TIMESTEMP, CRTIMESTAMP) VALUES ";
				sql += "(@G, @OUTDOR, @OTRG, @OTRTBL, @OTRPARG, @OTRPARTBL, @OTRM, @UTRG, @UTRTBL, @UTRPARG, @UTRPARTBL, @UTRM, @UTRSORT, @TIMESTEMP, @CRTIMESTAMP)";

				Field otrg = defDb.FieldsFId(20000);
				Field otrtbl = defDb.FieldsFId(20001);
				Field utrtbl = defDb.FieldsFId(20004);
				Field utrm = defDb.FieldsFId(20007);
				Field utrparg = defDb.FieldsFId(20005);
				Field utrsort = defDb.FieldsFId(2853);
				Field g = defDb.FieldsFId(999);
				Field utrpartbl = defDb.FieldsFId(20006);
				Field outdor = defDb.FieldsFId(2);

				// Es wird nur ein Link angelegt und nicht Fkenn1/2.
				int? otrpartbl = utrRecord.ValueType<Int32>(changeRange, 2155, session);
				// The OTrans parent must be an object catalogue table; a null table number is
				// checked as -1 and so fails the guard.
				DefGuard.IsObjCat("utrans trans parent is not a objcat table", otrpartbl ?? -1);
				int? otrtblno = utrRecord.ValueType<Int32>(changeRange, 20001, session);
				// The OTrans table itself must be a trans table, again with -1 for null.
				DefGuard.IsTrans("otrans is not a objcat table", otrtblno ?? -1);

				// Each value is formatted through the field that owns it in the UTrans definition.
				// UTRG is formatted through the key field 999.
				SqlArg[] args = new SqlArg[]
				{
					new SqlArg("G", g.FormatLhToDb(utrRecord.Key.UniqueId)),
					new SqlArg("UTRPARG", utrparg.FormatLhToDb(utrRecord.ValueType<Guid>(changeRange, 20005, session))),
					new SqlArg("UTRSORT", utrsort.FormatLhToDb(utrRecord.ValueType<Int32>(changeRange, 2853, session))),
					new SqlArg("UTRG", g.FormatLhToDb(utrRecord.ValueType<Guid>(changeRange, 20003, session))),
					new SqlArg("UTRPARTBL", utrpartbl.FormatLhToDb(utrRecord.Value<object>(changeRange, 20006, session))), // Kann und darf null sein, da objcat-typen enthalten sein kann
					new SqlArg("OTRPARG", defDb.FieldsFId(2156).FormatLhToDb(utrRecord.ValueType<Guid>(changeRange, 2156, session))),
					new SqlArg("OTRPARTBL", defDb.FieldsFId(2155).FormatLhToDb(otrpartbl)),
					new SqlArg("OTRM", defDb.FieldsFId(5502).FormatLhToDb(utrRecord.ValueType<Int32>(changeRange, 5502, session))),

					new SqlArg("OTRG", otrg.FormatLhToDb(utrRecord.ValueType<Guid>(changeRange, 20000, session))),
					new SqlArg("OTRTBL", otrtbl.FormatLhToDb(otrtblno)),
					new SqlArg("UTRTBL", utrtbl.FormatLhToDb(utrRecord.ValueType<Int32>(changeRange, 20004, session))),
					new SqlArg("UTRM", utrm.FormatLhToDb(utrRecord.GetMandantId(changeRange, session)))
					,
					new SqlArg("OUTDOR", outdor.FormatLhToDb(utrRecord.Value<string>(changeRange, 2, session))),
					new SqlArg("TIMESTEMP", defDb.FieldsFId(7007).FormatLhToDb(utrRecord.ValueType<DateTime>(changeRange, 7007, session))),
					new SqlArg("CRTIMESTAMP", defDb.FieldsFId(20899).FormatLhToDb(utrRecord.ValueType<DateTime>(changeRange, 20899, session)))
				};

				result.Add(new Statement(sql, restrictionOptions, args));

				return result;
			}

			StateTableTransReader transRecord = record as StateTableTransReader;
			// As in BuildSqlUpdate, a mirroring trans inserts its main side.
			if (transRecord != null && transRecord.KeyDefDb.IsMirroringTrans)
			{
				// Bugfix: Für Mirroring-Trans müssen wir das Main-Side nehmen
				record = transRecord.MainSide;
			}

			// Insert kann sein wie reell ist, durch copy-methoden kann der Key gleich sein
			session.AddModification(changeRange, record);
			// Read after the possible swap to the main side, so the column set matches the row
			// that is actually written.
			DefDb recordDefDb = record.Key.DefDb();

			// 1. SQL-Statement für RecordInsert Datensatz bauen....
			if (recordDefDb is DefDbTrans)
			{
				AppStatistics.Increment(AppCounter.TransCreated);
			}
			else
			{
				AppStatistics.Increment(AppCounter.ObjCatCreated);
			}

			// 1. die Datensatzfelder
			sql = string.Format("INSERT INTO #Table({0})# ( ", record.Key.DefDbTableNo);
			string sqlVals = string.Empty;

			List<SqlArg> sqlValues = new List<SqlArg>();

			// Wir setzen zunächst alle Spezialfelder auf 0
			foreach (Field field in recordDefDb.Fields.Where(field => field.FId >= 100000 && field.FId <= 200000))
			{
				record.SetValueImplicit(changeRange, session, new FieldValue(field, 0));
			}

			List<FieldValue> fieldList = new List<FieldValue>();

			foreach (Field field in recordDefDb.Fields)
			{
				// Null entries are skipped, and so are AutoIncrement columns, which are left to
				// the database.
				if (field == null || field.FieldType == FieldType.AutoIncrement)
				{
					continue;
				}

				// Only fields IsFilled accepts become columns; the others are left to database
				// defaults.
				if (field.IsFilled(record.Value<object>(changeRange, field, session, null)))
				{
					// Stat Tables sollen nie "AutoIncrementer" auf Server verwenden werden.
					fieldList.Add(new FieldValue(field, record.Value<object>(changeRange, field, session, null)));
				}
			}

			// With a data context carrying an InsertSessionId, field 7861 is replaced by that id,
			// if the table has the field at all.
			if (session.DataContext != null)
			{
				if (session.DataContext.InsertSessionId != null)
				{
					if (recordDefDb.Fields.Any(f => f.FId == 7861))
					{
						fieldList.RemoveAll(fv => fv.FId == 7861);
						FieldValue singleIdFv = new FieldValue(recordDefDb.FieldsFId(7861), session.DataContext.InsertSessionId);
						fieldList.Add(singleIdFv);

						// Damit OnBeforeInsert etc. es auch sehen
						changeRange.SetValueImplicit(record, session, singleIdFv);
					}
				}
			}

			// Parameter names follow sqlValues.Count, so column i pairs with @field{i}.
			foreach (FieldValue fieldValue in fieldList)
			{
				sql += string.Format("#Column({0},{1})#, ", record.Key.DefDbTableNo, fieldValue.FId);
				sqlVals += string.Format("@field{0}, ", sqlValues.Count);

				sqlValues.Add(new SqlArg(string.Format("@field{0}", sqlValues.Count), recordDefDb.FieldsFId(fieldValue.FId).FormatLhToDb(fieldValue.Value)));
			}

			/* Tabellen-ProcessGuid beachten */
			if (record is StateTableLinkReader)
			{
				sql += "PROCG, ";
				sqlVals += string.Format("@field{0}, ", sqlValues.Count);
				sqlValues.Add(new SqlArg(string.Format("@field{0}", sqlValues.Count), recordDefDb.FieldsFId(999).FormatLhToDb(Guid.Empty)));
			}

			// Trims the trailing ", " from both lists; with no values the statement keeps "( )
			// VALUES ()".
			if (sqlValues.Count > 0)
			{
				sql = sql.Substring(0, sql.Length - 2);
				sqlVals = sqlVals.Substring(0, sqlVals.Length - 2);
			}

			// Each call yields exactly one INSERT.
			sql += string.Format(") VALUES ({0})", sqlVals);
			result.Add(new Statement(sql, restrictionOptions, sqlValues.ToArray()));

			return result;
		}

		/// <summary>
		/// Baut den OrderBy-Teil einer SQL-Anweisung
		/// </summary>
		internal static string BuildSqlOrderBy(Int32 defDbTableNo, IEnumerable<KeyValuePair<DbOrder, Int32>> orderBy)
		{
			// A null orderBy is treated as empty, and entries for field 1000 are dropped.
			List<KeyValuePair<DbOrder, Int32>> foundOrderBy = orderBy == null ? new List<KeyValuePair<DbOrder, int>>() : orderBy
				.Where(o => o.Value != 1000).ToList();

			if (foundOrderBy.Count > 0)
			{
				// Field 999 is appended ascending as a final tie-breaker unless already present.
				// Example: [(Desc, 5)] becomes "5 DESC, 999 Asc".
				if (foundOrderBy.All(oo => oo.Value != 999))
				{
					foundOrderBy.Add(new KeyValuePair<DbOrder, Int32>(DbOrder.Asc, 999));
				}

				DefDb defDb = DefUtils.DefDb(defDbTableNo);

				// Concatenates one "#COLUMNNAME(...)# direction, " item per entry, in the given
				// order.
				string orderBySql = foundOrderBy.Aggregate<KeyValuePair<DbOrder, Int32>, string>("", delegate(string current, KeyValuePair<DbOrder, Int32> o)
					{
						string result;
						if (o.Value == 999)
						{
							// Field 999 is emitted without a default value; other fields pass
							// their DefaultValue() as an extra placeholder argument.
							result = string.Format("{0} #COLUMNNAME({1}, {2})# {3}, ", current, defDbTableNo, o.Value, o.Key);
						}
						else
						{
							result = string.Format("{0} #COLUMNNAME({1}, {2}, {4})# {3}, ", current, defDbTableNo, o.Value, o.Key, defDb.FieldsFId(o.Value).DefaultValue());
						}

						return result;
					});

				// Removes the trailing ", " of the last item.
				orderBySql = orderBySql.Substring(0, orderBySql.Length - 2);

				return " ORDER BY " + orderBySql;
			}

			// No usable entries, including an input holding only field 1000, yield no ORDER BY at
			// all.
			return string.Empty;
		}

		/// <summary>
		/// Baut das SQL-Kommando zur Selekt‚ierung aus session.
		/// </summary>
		/// <param name="defDbTableNo">Tabelle</param>
		/// <param name="selectTop">TOP-Syntax Select</param>
		/// <param name="fieldFunction">Spaltenwahl</param>
		/// <param name="whereClause">Where-Anweisung</param>
		/// <param name="orderBy">Sortierung</param>
		/// <param name="restrictions">Restriction Options, werden bei Query verwendet wenn nicht Null</param>
		/// <returns>Sql-Kommando</returns>
		internal static string BuildSelectSql(Int32 defDbTableNo, string selectTop, string fieldFunction, string whereClause, IEnumerable<KeyValuePair<DbOrder, Int32>> orderBy, RestrictionSet restrictions)
		{
			// A where clause made only of CR, LF and spaces counts as none; tabs are not trimmed.
			if (whereClause == null || whereClause.Trim(new char[] { '\r', '\n', ' ' }).Length == 0)
			{
				whereClause = "";
			}

			if (whereClause != "")
			{
				whereClause = " WHERE " + whereClause;
			}

			// An empty column selection selects all columns.
			if (string.IsNullOrEmpty(fieldFunction))
			{
				fieldFunction = " * ";
			}

			// selectTop is inserted verbatim. Example: (12, "TOP 5", null, "A=1", null, r) gives
			// "SELECT TOP 5  *  FROM #table(12)# WHERE A=1".
			return "SELECT " + selectTop + " " + fieldFunction + " FROM #table(" + defDbTableNo + ")#" + whereClause + BuildSqlOrderBy(defDbTableNo, orderBy);
		}
		#endregion
	}
}
