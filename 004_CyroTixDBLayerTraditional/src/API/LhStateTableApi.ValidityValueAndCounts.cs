/*
 * Reads a field from the transaction record that is valid on a given date for an object-category
 * record. It also counts records that match a search and checks a record's message numbers,
 * predecessor and successors. It can run a delegate with user restrictions lifted, and it groups
 * linked transaction tables into topologically sorted lists. Most methods read the restriction set
 * of the current thread's security token and pass it to the filter or record API. UseRestrictions
 * replaces that set for the length of one delegate call and puts the old set back afterwards. The
 * counting entry points chain GetRecordCount to GetRecordCountNew to GetRecordCount3, which does
 * the work.
 */
#region

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using ZalroNor.Context;
using ZalroNor.Util;
using CyroTix.Db.Connectionlib.SQL;
using CyroTix.DBLayer.Traditional.Utils.TopologicalSorting;
using CyroTix.DefLib.Access.Db;
using CyroTix.DefLib.Access.Db.Impl;
using CyroTix.DefLib.Common.Enum;
using CyroTix.Framework;
using CyroTix.Framework.Logging;
using CyroTix.Framework.Session;
using CyroTix.MultiLang;
using CyroTix.Process.Lib.Handler.ProcessObject;
using CyroTix.Process.Lib.Util;
using CyroTix.Restricts.Extension;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Api;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly;
using CyroTix.Server.DbLayer.Api.Lib.Util;
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Toolkit;
using CyroTix.Toolkit.Consts;
using CyroTix.Toolkit.Extension;
using CyroTix.Toolkit.Session;
using NodaTime;
using NodaTime.TimeZones;


#endregion

// ReSharper disable once CheckNamespace

namespace CyroTix.DBLayer.Traditional.API
{
	public partial class LhStateTableApi : ILhStateTableApiScripting
	{
		#region Public Methods

		public object GetValidityTransFieldValue2(IAppContext env, int objCatDefNo, string objCatId, int transDefNo, string transType, DateTime? searchDate,
			int fId, string locale, int? maxageseconds)
		{
			// The definition number must resolve to an object-category table; an unknown number or
			// another kind of table is logged and gives null.
			DefDbObjCat objcat = DefUtils.DefDb(objCatDefNo) as DefDbObjCat;
			if(objcat == null)
			{
				DebugLog.Log(env, LogCategories.Info, "GetValidityTransFieldValue",
					LangHelper.T("3681#Die DefDb {0} ist nicht in der DefDbWorld vorhanden", objCatDefNo.ToString(CultureInfo.InvariantCulture)));
				return null;
			}

			// Only a transaction table attached as a child of this object category is accepted,
			// matched by table number.
			TransChild childTrans = objcat.Transes.FirstOrDefault(t => t.Trans.TableNo == transDefNo);
			if(childTrans == null)
			{
				DebugLog.Log(env, LogCategories.Info, "GetValidityTransFieldValue",
					LangHelper.T("3681#Die DefDb {0} ist nicht in der DefDbWorld vorhanden", transDefNo.ToString(CultureInfo.InvariantCulture)));
				return null;
			}

			DefDbTrans trans = childTrans.Trans;
			// The validity start and end fields are required because the query filters on both; if
			// either is missing the call ends with null.
			Field validFrom = trans.FieldsFId(FKenns.TransStartDate);
			if (validFrom == null)
			{
				DebugLog.Log(env, LogCategories.Info, "GetValidityTransFieldValue",
					LangHelper.T("3682#Das Feld mit der FId {0} existiert nicht auf der DefDb {1}", ((int) FKenns.TransStartDate).ToString(CultureInfo.InvariantCulture), transDefNo.ToString(CultureInfo.InvariantCulture)));
				return null;
			}

			Field validTo = trans.FieldsFId(FKenns.TransEndDate);
			if (validTo == null)
			{
				DebugLog.Log(env, LogCategories.Info, "GetValidityTransFieldValue",
					LangHelper.T("3682#Das Feld mit der FId {0} existiert nicht auf der DefDb {1}", ((int) FKenns.TransEndDate).ToString(CultureInfo.InvariantCulture), transDefNo.ToString(CultureInfo.InvariantCulture)));
				return null;
			}

			// The type field is needed only when a transType is given, so a table without it still
			// works for an untyped lookup.
			Field transTypeField = trans.FieldsFId(FKenns.TransDescr);
			if (!string.IsNullOrEmpty(transType) && transTypeField == null)
			{
				DebugLog.Log(env, LogCategories.Info, "GetValidityTransFieldValue",
					LangHelper.T("3682#Das Feld mit der FId {0} existiert nicht auf der DefDb {1}", ((int)FKenns.TransDescr).ToString(CultureInfo.InvariantCulture), transDefNo.ToString(CultureInfo.InvariantCulture)));
				return null;
			}

			// Null becomes "" so that the transType SQL argument always carries a string.
			if(transType == null) transType = "";

			// The as-cast yields null if the registered change range is not a ChangeRangeAdapter;
			// the value is only passed on to the unique-id read.
			ChangeRangeAdapter changeRangeAdapter = env.Find<IChangeRange>(RuleArgNames.ChangeRange) as ChangeRangeAdapter;

			// Without a date, today's date in the time zone of the current security token is used,
			// with the time part dropped. For example, 23:30 UTC becomes the next calendar day in
			// a zone at UTC+2.
			if(!searchDate.HasValue)
			{
				DateTimeZone tz = TzdbDateTimeZoneSource.Default.ForId(SecurityToken.FromThread().TimeZone);
				searchDate = SystemClock.Instance.GetCurrentInstant().InZone(tz).LocalDateTime.ToDateTimeUnspecified().Date;
			}

			CyroTix.Toolkit.Session.RestrictionSet restrictions = RestrictionSet.GetRestrictionOptions(SecurityToken.FromThread());

			// The id is lower-cased invariantly before it becomes the filter argument, so "ABC"
			// and "abc" produce the same lookup.
			objCatId = objCatId.ToLowerInvariant(); 

			// Takes the first object-category record whose id field equals objCatId, under the
			// user's restrictions; if there is none the result is null.
			StateTableReader objCatSheet = CallableFactory.Call<IFilterApi>().InternalRetrieveFirst(objCatDefNo, -1,
				null,
				new SqlArgSet(new FIdArg(FKenns.ObjCatId, objCatId, null)),
				null, env.Find<IApiSession>(RuleArgNames.Session), restrictions);
			if (objCatSheet == null)
				return null;

			// The unique id of the found record is the parent key that the transaction rows are
			// matched against.
			Field field = DefUtils.Field(objCatSheet.Key.DefDbTableNo, (int)FKenns.UniqueId);
			Guid? guidOfObjCatSheet = objCatSheet.ValueType<Guid>(changeRangeAdapter, field, env.Find<IApiSession>(RuleArgNames.Session));

			StateTableReader transDatum;
			string query;
			// The placeholders name columns by table number and field id, for example
			// #ColumnName(500, x)# for field x of table 500. A row matches when it belongs to this
			// parent table and guid and the date lies between the start and end values, both
			// bounds inclusive.
			if (string.IsNullOrEmpty(transType))
			{
				query = string.Format("#ColumnName({0}, {1})# = @parenttbl AND #ColumnName({0}, {2})# = @parentguid AND "
									  + " #ColumnName({0}, {3})# <= @dt AND "
									  + " #ColumnName({0}, {4})# >= @dt", trans.TableNo, (int)FKenns.ParentTableNo
					, (int)FKenns.ParentUniqueId, validFrom.FId, validTo.FId);
			}
			else
			{
				// Same filter plus equality on the type field. The transType argument is passed in
				// both branches but only this text refers to it.
				query = string.Format("#ColumnName({0}, {1})# = @parenttbl AND #ColumnName({0}, {2})# = @parentguid AND "
									  + " #ColumnName({0}, {3})# <= @dt AND "
									  + " #ColumnName({0}, {4})# >= @dt AND "
									  + " #ColumnName({0}, {5})# = @transType ", trans.TableNo, (int)FKenns.ParentTableNo
					, (int)FKenns.ParentUniqueId, validFrom.FId, validTo.FId, transTypeField.FId);
			}

			// Only the first matching row is used. searchDate always has a value by now, and .Date
			// strips any time part that a caller passed in.
			transDatum = CallableFactory.Call<IFilterApi>().InternalRetrieveFirst(transDefNo, objCatDefNo,
				query, new SqlArgSet(new SqlArg("parenttbl", objCatDefNo), new SqlArg("parentguid", guidOfObjCatSheet)
											  ,
											  new SqlArg("dt", searchDate.HasValue ? searchDate.Value.Date : searchDate)
											  ,
											  new SqlArg("transType", transType)
							), null, env.Find<IApiSession>(RuleArgNames.Session), RestrictionSet.GetRestrictionOptions(SecurityToken.FromThread()));

			if (transDatum == null)
				return null;

			// The requested field is looked up on the table of the record actually returned.
			DefDb transDefDb = transDatum.Key.DefDb();
			Field fieldOfTransDatum = transDefDb.FieldsFId(fId);


			// With a locale the field id of a field the table has is switched to the
			// language-specific field, and that field id is then used for the read.
			if (!string.IsNullOrEmpty(locale) && fieldOfTransDatum != null)
			{
				// The locale is mapped to a language number, and the field's language-specific id
				// for that number replaces fId.
				string langNo = LHLang.GetLangNo(locale);

				fId = fieldOfTransDatum.GetLangFId(langNo);

				fieldOfTransDatum = transDefDb.FieldsFId(fId);
			}

			// A field id the table lacks, before or after the language switch, gives null instead
			// of a read.
			if (fieldOfTransDatum == null)
				return null;

			// The read uses fId, which may have been replaced by the language-specific id above.
			return StateTableAccess.GetFieldValue<object>(env, fId, transDatum);

		}

		public IRecord GetNextRecord(IAppContext env, IRecord record)
		{
			if(record == null)
			{
				DebugLog.Log(env, LogCategories.Info, "GetNextRecord", LangHelper.T("3621#Der reingereichte Datensatz ist null"));
				return null;
			}

			return null;
		}

		public IRecord GetPrevRecord(IAppContext env, IRecord record)
		{
			if(record == null)
			{
				DebugLog.Log(env, LogCategories.Info, "GetNextRecord", LangHelper.T("3621#Der reingereichte Datensatz ist null"));
				return null;
			}

			return null;
		}


		/// <summary>
		/// useRestrictions and useStoreRestrictions are not passed on; the count goes through
		/// GetRecordCountNew with the token's own restrictions.
		/// </summary>
		public int GetRecordCount(IAppContext env, int defNo, int fId, object search, int? clientId, bool? useRestrictions, bool? useStoreRestrictions)
		{

			return GetRecordCountNew(env, defNo, fId, search, clientId);

		}

		/// <summary>
		/// Same count with no locale, so the field id is used as given.
		/// </summary>
		public int GetRecordCountNew(IAppContext env, int defNo, int fId, object search, int? clientId)
		{
			return GetRecordCount3(env, defNo, fId, search, clientId, null);
		}

		/// <summary> Gibt die Anzahl von Datensätzen, welche die <paramref name="search"/>-Bedingung erfüllen.
		/// </summary>
		/// <param name="env">Ausführungsumgebungsparameter</param>
		/// <param name="defNo">Datenbanknummer eines definierten Objektes.</param>
		/// <param name="fId">Fachliche Identität des zählenden Feldes.</param>
		/// <param name="search"> Formel zum Filtern von Datensätzen.
		/// <para>Falls die Formel konstant ist und und der Wert bereits bekannt ist, kann
		/// mit dem Operator <see langword="="/> das Feld mit entsprechendem Wert gefiltert werden,</para>
		/// <example><c>[LocationId] = '040001'</c> oder mit dem Operator <see langword=" LIKE"/>
		/// <code>[LocationId] LIKE '0400%'</code>
		/// </example>
		/// <para>Falls die Formel von einem Wert eines zum Datensatz abhängigen Feldes abhängig ist,
		/// sollte der Operator <see langword="="/> mit einem Feld von einem zum Datensatz abhängigen Feld verknüpft
		/// werden.</para>
		/// <example><c>[LocationId] = !LocationId</c>Im Beispiel wird nach gleichem Wert des Feldes "LocationId" der aktuellen
		/// Bewegung.</example>
		/// <para>Für Verzahnungen ist die Formel <c>[Id] = .10000019102300</c> möglich; die letzten 2 Ziffern ist der
		/// Record-Typ. In diesem Beispiel <c>10</c>. Die Ziffern 17 bis 8 ist fId vom <c>[Id]</c>-Feld (siehe im
		/// Beispiel fId = 1000001910). Die ersten 8 Ziffer ist der Datensatz-Id.</para></param>
		/// <returns>
		/// <list type="table">
		///		<item>
		///			<term>Anzahl</term>
		///			<description>Anzahl vom Datensätzen, welche die <paramref name="search"/>-Bedingung erfüllen.</description>
		///		</item>
		///		<item>
		///			<term>0</term>
		///			<description>es liegt kein Datensatz in der ausgewählten Bedingung.</description>
		///		</item>
		/// </list>
		/// </returns>
		public int GetRecordCount3(IAppContext env, int defNo, int fId, object search, int? clientId, string locale)
		{
			// A clientId of -1 stands for the mandator of the current token. Null keeps the
			// token's restriction set as it is.
			int mandatorId = SecurityToken.FromThread().MandantId;
			RestrictionSet rset = RestrictionSet.GetRestrictionOptions(SecurityToken.FromThread());
			if(clientId == -1)
				clientId = mandatorId;

			// Any other client id replaces the mandator restriction in the set used for this count
			// only. If the token has no restriction set, clientId has no effect.
			if(rset != null && clientId != null)
				rset = rset.CloneAndChangeMandatorRestriction(clientId.Value);

			DefDb defDb = DefUtils.DefDb(defNo);
			if (!string.IsNullOrEmpty(locale))
			{
				string langNo = LHLang.GetLangNo(locale);
				// With a locale, fId becomes the language field's id only when both table and
				// field exist; otherwise ?? keeps the original fId. An unknown defNo therefore
				// leaves fId unchanged and ends in the 0 below.
				fId = defDb?.FieldsFId(fId)?.GetLangFId(langNo) ?? fId;
			}
			// A field id the table does not have gives 0, the same as no match, and is logged,
			// with a locale as without one.
			IField filterField = DefUtils.IField(defNo, fId);
			if (filterField != null)
				return CallableFactory.Call<IRecordApi>().CountObjCatRecords(defNo, fId, search, rset, env.Find<IApiSession>(RuleArgNames.Session));

			// The missing field is written both to the general log and to the debug log of the
			// context.
			LogWrapper.Write("LhStateTableApi_GetRecordCountNew: Table " + defNo + " does not contain field with ID " + fId);
			DebugLog.Log(env, LogCategories.Info, "LhStateTableApi_GetRecordCountNew", "Table {0} does not contain field with ID {1}",
				defNo, fId);
			return 0;
		}

		public bool ContainsErrorNumber(IAppContext env, int messageNumber, IRecord record)
		{
			// Null and template records give false before the cast to StateTableReader below.
			if(record == null || record is StateTableTemplate)
			{
				DebugLog.Log(env, LogCategories.Info, "RecordContainsErrorNumber", LangHelper.T("3622#Der reingereichte Datensatz ist null oder der Typ ist nicht korrekt"));
				return false;
			}

			// The message-number check runs with the change range and session of the context and
			// the current restrictions.
			return StateTableAccess.ContainsMessageNumber(env.Find<ChangeRangeAdapter>(RuleArgNames.ChangeRange),
				env.Find<IApiSession>(RuleArgNames.Session), messageNumber, (StateTableReader)record, RestrictionSet.GetRestrictionOptions(SecurityToken.FromThread()));
		}

		public bool HasTransRecordSuccessors(IAppContext env, IRecord record, int? defno, object filterTree)
		{
			// Null and template records give false and are logged, because they have no stored key
			// to look up followers for.
			if(record == null || record is StateTableTemplate)
			{
				DebugLog.Log(env, LogCategories.Info, "HasTransRecordSuccessors", LangHelper.T("3622#Der reingereichte Datensatz ist null oder der Typ ist nicht korrekt"));
				return false;
			}

			// Followers are fetched by the record's unique id and table, optionally limited to
			// table defno.
			StateTableReader[] followers = CallableFactory.Call<IRecordApi>().GetFollowers(record.Key.UniqueId, record.Key.DefDbTableNo
				, StateTableAccess.ChangeRangeFromEnv(env), defno, CallableFactory.IsClient, env.Find<IApiSession>(RuleArgNames.Session), RestrictionSet.GetRestrictionOptions(SecurityToken.FromThread()));

			List<IRecord> datasets = new List<IRecord>(followers);

			// Without a filter delegate any follower counts.
			if (filterTree is Func<IRecord, object> filter)
			{
				foreach (StateTableReader stateTableReader in followers)
				{
					if(filter(stateTableReader).ReturnToBool())
						return true;
				}
			}
			else
			{
				return datasets.Count > 0;
			}

			return false;
		}

		/// <summary> Bestimmt ob der Datensatz auf der Transaktionstabelle einen Vorgänger hat
		/// (z. B. Rechnung zu einem Lieferschein).
		/// </summary>
		/// <param name="env">Ausführungsumgebungsparameter</param>
		/// <param name="record">Datensatz.</param>
		/// <param name="defno">Datenbanknummer (falls eine bestimmte Transaktionstabellen herauszufiltern
		/// sind; <c>null</c> keine Filterung nach Transaktionsnummer).</param>
		/// <returns><c>true</c> - Vorgänger ist vorhanden.</returns>
		public bool HasTransRecordPredecessor(IAppContext env, IRecord record, int? defno)
		{
			if(record == null || record is StateTableTemplate)
			{
				DebugLog.Log(env, LogCategories.Info, "HasTransRecordPredecessor", LangHelper.T("3622#Der reingereichte Datensatz ist null oder der Typ ist nicht korrekt"));
				return false;
			}

			// The predecessor is looked up by the record's key, optionally limited to table defno;
			// any found record means true.
			ChangeRangeAdapter changeRange = env.Find<IChangeRange>(RuleArgNames.ChangeRange) as ChangeRangeAdapter;
			StateTableReader predecessor = CallableFactory.Call<IRecordApi>().GetPredecessor(record.Key.UniqueId, record.Key.DefDbTableNo, changeRange,
				defno, CallableFactory.IsClient, env.Find<IApiSession>(RuleArgNames.Session), RestrictionSet.GetRestrictionOptions(SecurityToken.FromThread()));

			return predecessor != null;
		}


		public object UseRestrictions(IAppContext env, bool? useRestrictions, bool? useStoreRestrictions, object expression, params object[] args)
		{
			// Only a Func<object, object> is accepted, and the whole args array is passed to it as
			// one object.
			Func<object, object> expr = expression as Func<object, object>;
			if(expr == null)
			{
				DebugLog.Log(env, LogCategories.Info, "UseRestrictions", "expression unzureichend");
				return null;
			}

			// The current set is saved before any change so that the finally block can restore it.
			RestrictionSet oldset = RestrictionSet.GetRestrictionOptions(SecurityToken.FromThread());

			try
			{
				RestrictionSet newset = oldset;
				// Only an explicit false removes user restrictions; null or true keep the current
				// set, and useStoreRestrictions is not read.
				if(useRestrictions.HasValue && !useRestrictions.Value)
				{
					newset = newset.CloneAndRemoveUserRestrictions();
				}
				RestrictionSet.OverwriteRestrictions(SecurityToken.FromThread(), newset);

				return expr(args);
			}
			catch(Exception ex)
			{
				DebugLog.Log(env, ex, "UseRestrictions", "Baustein UseRestrictions fehlgeschlagen");
				LogWrapper.Write("Brick UseRestrictions failed " + ex.InnerExceptionMessage());
				// throw rethrows with the original stack after both logs have been written.
				throw;
			}
			finally
			{
				// The original set is put back whether the delegate returns or throws; without
				// this the lifted restrictions would stay on the thread's token for later calls.
				RestrictionSet.OverwriteRestrictions(SecurityToken.FromThread(), oldset);
			}
		}

		public IList<IList<int>> GetTransTableLinksDefNosTopologicallySorted(IAppContext env)
		{
			// With no links the result is an empty outer list.
			List<IList<int>> topSorted = new List<IList<int>>();

			try
			{
				var links = CallableFactory.Call<IRecordApi>().GetTransTableLinksDefNos();

				if(links.Count > 0)
				{
					var overallSorter = new TopologicalSorter<int>("8212#Sortierung nach Abhängigkeit der verknüpften Bewegungen ist nicht möglich," +
						" da zirkuläre Abhängigkeiten zwischen Bewegungen bestehen.");

					foreach(var link in links)
					{
						// A self-link is kept out of the sorter because a table that follows
						// itself is a cycle.
						if(link.LeftTabelNo != link.RightTableNo)
						{
							overallSorter.AddFollower(link.LeftTabelNo, link.RightTableNo,
								link.LeftTabelNo.ToString(), link.RightTableNo.ToString());
						}
					}

					var disjointSorter = new List<TopologicalSorter<int>>();
					// Each item of the overall sorter joins the first group whose ItemBelongsTo
					// accepts it, and otherwise starts a new group. The first item always starts
					// the first group.
					foreach(var item in overallSorter.Items)
					{
						if(disjointSorter.Count == 0)
						{
							var sorter = new TopologicalSorter<int>("8212#Sortierung nach Abhängigkeit der verknüpften Bewegungen ist nicht möglich," +
								" da zirkuläre Abhängigkeiten zwischen Bewegungen bestehen.");
							sorter.Items.Add(item);
							disjointSorter.Add(sorter);
						}
						else
						{
							bool done = false;

							foreach(var sorter in disjointSorter)
							{
								if(sorter.ItemBelongsTo(item))
								{
									sorter.Items.Add(item);
									done = true;
									break;
								}
							}

							if(!done)
							{
								var sorter = new TopologicalSorter<int>("8212#Sortierung nach Abhängigkeit der verknüpften Bewegungen ist nicht möglich," +
									" da zirkuläre Abhängigkeiten zwischen Bewegungen bestehen.");
								sorter.Items.Add(item);
								disjointSorter.Add(sorter);
							}
						}
					}

					// Each group's sorted list becomes one inner list, in the order the groups
					// were created.
					foreach(var sorter in disjointSorter)
					{
						topSorted.Add(sorter.GetSortedList());
					}

					// A table with only a self-link gets a list of its own. For example, a link
					// 6→6 with no other link to 6 adds [6], while 2→2 adds nothing if 2 is already
					// in a sorted list.
					foreach(var link in links)
					{
						if(link.LeftTabelNo == link.RightTableNo)
						{
							var found = false;
							foreach(var el in topSorted)
							{
								if(el.Contains(link.LeftTabelNo))
								{
									found = true;
									break;
								}
							}

							if(!found)
							{
								topSorted.Add(new List<int> { link.LeftTabelNo });
							}
						}
					}

				}
			}
			catch(Exception ex)
			{
				// A failure is logged twice and rethrown, so no partial result is returned.
				DebugLog.Log(env, ex, "GetTransTableLinksTopologicallySorted", "Baustein GetTransTableLinksTopologicallySorted fehlgeschlagen");
				LogWrapper.Write("Brick GetTransTableLinksTopologicallySorted failed " + ex.InnerExceptionMessage());

				throw;
			}
			return topSorted;
		}

		#endregion Public Methods
	}
}
