/*
 * Provides rule-callable checks and fix-ups on a record taken from the rule context: keeping
 * hierarchy-linked fields consistent, mandatory and catalog checks, saveability and error text,
 * and change tests. Most methods read their inputs from env by RuleArgNames keys: the current
 * record, DefDb number, session, reversible change and change range. Failures are logged through
 * DebugLog and reported as false, null or an empty string rather than thrown. The
 * ChangeRangeAdapter from the context is the state shared by IsSaveable, ErrorDescription and the
 * change tests, so those calls depend on it being set in env.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CyroTix.Db.Connectionlib.SQL;
using System.Collections.Concurrent;
using CyroTix.DefLib.Access.Db;
using CyroTix.DefLib.Access.Db.Collections;
using CyroTix.DefLib.Access.Db.Hierarchy;
using CyroTix.DefLib.Access.Db.Impl;
using CyroTix.DefLib.Access.Operable;
using CyroTix.DefLib.Common.Enum;
using CyroTix.Framework.Logging;
using CyroTix.Framework.Session;
using ZalroNor.Context;
using CyroTix.Process.Lib.Util;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Api;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly;
using CyroTix.Server.DbLayer.Api.Lib.Util;
using CyroTix.Toolkit;
using CyroTix.Toolkit.Consts;
using CyroTix.Toolkit.Exceptions;
using CyroTix.Toolkit.Session;
using NodaTime;
using DataSet = System.Data.DataSet;
using DefFieldInfo = CyroTix.DefLib.Access.Db.IField;
using DefDbTable = CyroTix.DefLib.Access.Db.DefDb;
using DefDbInfo = CyroTix.DefLib.Access.Db.DefDb;
using Util = CyroTix.Server.DbLayer.Api.Lib.Util;
using CyroTix.Framework.Constants;
using CyroTix.MultiLang;
using CyroTix.Server.Configuration.Lib;
using CyroTix.Server.Configuration.Lib.StartupConfiguration;
using CyroTix.Server.Network.Lib.Api.Session;
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Vfm.Common.StateTables;
using CyroTix.Server.Network.Lib.Api.Session.Invocation;

namespace CyroTix.DBLayer.Traditional.API
{
	public partial class LhStateTableApi : ILhStateTableApiScripting
	{
		/// <summary>
		/// Resolves the DefDb from env, the field fId on it and that field's catalog hierarchy. It
		/// looks up the catalog entry matching the field's current value. It then clears
		/// child-linked fields that no longer agree with that value, and copies parent-level values
		/// from the catalog entry into the current record. Returns false on missing inputs and true
		/// when there is nothing to do.
		/// </summary>
		public bool FillHiraFields(IAppContext env, int fId)
		{
			// One restriction set from the thread's security token is reused for both filter
			// lookups below.
			var restrictionSet = RestrictionSet.GetRestrictionOptions (SecurityToken.FromThread ());
			var objDefDbTableNo = env.Find (RuleArgNames.DefDbNo);
			// No DefDb number in the context, so the message is formatted with 0 as the table
			// number.
			if (objDefDbTableNo == null)
			{
				DebugLog.Log(env, LogCategories.Error, "FillHiraFields",
					LangHelper.T("3681#Die DefDb {0} ist nicht in der DefDbWorld vorhanden", 0));
				return false;
			}

			var defDbTableNo = Convert.ToInt32(objDefDbTableNo);

			var defDb = Util.DefUtils.DefDb(defDbTableNo);
			if (defDb == null)
			{
				DebugLog.Log(env, LogCategories.Error, "FillHiraFields",
					LangHelper.T("3681#Die DefDb {0} ist nicht in der DefDbWorld vorhanden", defDbTableNo));
				return false;
			}
			var field = defDb.FieldsFId(fId);
			if (null == field)
			{
				DebugLog.Log(env, LogCategories.Error, "FillHiraFields",
					LangHelper.T("3682#Das Feld mit der FId {0} existiert nicht auf der DefDb {1}", fId.ToString(),
						defDb.TableNo.ToString()));
				return false;
			}
			// A catalog without a hierarchy tree counts as success: nothing is linked, so nothing
			// needs filling.
			var t = defDb.World.HiraStructure.GetHierarchyTree(field.Catalog.TableNo);
			if (t == null)
				return true;

			//*******************************************************************************************
			// Das ist das Versandtyp Feld welches den Anschriften beinhaltet also den mit dem Folgesatz!
			//*******************************************************************************************
			var record = env.Find<IRecord>(RuleArgNames.CurrentRecord);
			if (record == null)
			{
				DebugLog.Log(env, LogCategories.Error, "FillHiraFields", LangHelper.T("3630#Der aktuelle Datensatz ist null"));
				return false;
			}
			//Feszustellen wert der aktuellen Adresse : Der im Folgesatz
			var fValue = Util.StateTableAccess.GetFieldValue<object>(env, fId);
			// && binds tighter than ||, so the empty-string test only applies to string fields. A
			// null value or an empty string leaves nothing to propagate.
			if (fValue == null || field.FieldType == FieldType.String && ((string)fValue).Length == 0)
				return true;
			var catDefDb = field.Catalog;
			if (catDefDb == null)
				return false;

			//die passende EntryInfo holen: Nächstenthalter - Bundesland
			var apiFilter = CallableFactory.Call<IFilterApi>();
      // Fetches the first catalog row whose ObjCatId equals the field's value. This row is the
      // source of all parent values copied at the end.
      var rngListTemplate = apiFilter.InternalRetrieveFirst(catDefDb.TableNo, -1, null, new SqlArgSet {
				new FIdArg(FKenns.ObjCatId, fValue) }, null, env.Find<IApiSession>(RuleArgNames.Session), restrictionSet, false, false);
			if (rngListTemplate == null)
				return false;

			// Same table number as before, but read from the catalog's world. Unlike a missing
			// tree at the start, a missing tree here yields false.
			var t2 = catDefDb.World.HiraStructure.GetHierarchyTree(field.Catalog.TableNo);
			if (t2 == null)
				return false;

			// Shared across all children. Once a mismatch is found, every later referencing field
			// is cleared without a further lookup.
			var fieldsMadeEmpty = false;
			foreach (var child in t2.Children)
			{
				var tCurrentChildren = child.Children;

				// The referencing fields of a child that has sub-children are handled in a single
				// pass; a break leaves the inner foreach.
				if (tCurrentChildren.Count > 0)
				{
					// Each referencing pair maps to an FId on the record's DefDb that points at
					// this child level.
					foreach (var entriesPair in child.ReferencingFIds)
					{
						var entryField = defDb.FieldsFId(entriesPair.Value);
						// A referencing FId unknown on the record's DefDb ends processing of this
						// child's remaining pairs.
						if (entryField == null)
							break;

						if (!fieldsMadeEmpty)
						{
							//Der aktuelle Wert des Feldes
							var fieldValue = Util.StateTableAccess.GetFieldValue<object>(env, entriesPair.Value, record);

							//die passende EntryInfo holen: Nächstenthalter,....
							var callable = CallableFactory.Call<IFilterApi>();
							// Looks up the child-level catalog row for the value currently stored
							// in the referencing field.
							var rngListNaechstenthalter = callable.InternalRetrieveFirst(child.DefDb.TableNo, -1, null, new SqlArgSet {
								new FIdArg(FKenns.ObjCatId, fieldValue) }, null, env.Find<IApiSession>(RuleArgNames.Session), restrictionSet, false, false);

							// If that child row carries fId and its fId value equals fValue, the
							// child value still belongs to the new selection, so nothing is
							// cleared for this child. For example, a child row whose fId value
							// differs from fValue falls through, turns the flag on and gets this
							// field cleared.
							if (rngListNaechstenthalter != null
								&& rngListNaechstenthalter.Key.DefDb().FieldsFId(fId) != null
								&& entryField.ValueEquals(fValue, Util.StateTableAccess.GetFieldValue<object>(env, fId, rngListNaechstenthalter)))
							{
								break;
							}
							// From here on, each referencing field reached is emptied
							// unconditionally.
							fieldsMadeEmpty = true;
						}

						//Und alle Felder die mit dem jetzt angezeigten Wert verkettet sind leeren !!!
						Util.StateTableAccess.SetValue(env, record, new FieldValue(entryField, null));
					}
				}
			}

			//***********************************************************************
			//Die Parents behandeln
			//***********************************************************************
			foreach (var parent in t2.Parents)
			{
				// For each parent level, the referencing field takes the value from the catalog
				// row found for fValue.
				foreach (var referencingFieldIdPair in parent.ReferencingFIds)
				{
					var referencingField = defDb.FieldsFId(referencingFieldIdPair.Value);
					//Der Wert des parent Feldes welches auf die aktuelle Hierarchie referenziert
					var parentFieldValue = Util.StateTableAccess.GetFieldValue<object>(env, referencingFieldIdPair.Value, rngListTemplate);
					// The copy happens only when the FId exists on both the record's DefDb and the
					// catalog row's DefDb and the values differ, so unchanged fields are not
					// written again.
					if (record.Key.DefDb().FieldsFId(referencingFieldIdPair.Value) != null
						&& rngListTemplate.Key.DefDb().FieldsFId(referencingFieldIdPair.Value) != null
						&& !referencingField.ValueEquals(Util.StateTableAccess.GetFieldValue<object>(env, referencingFieldIdPair.Value, record), parentFieldValue)
						)
					{
						Util.StateTableAccess.SetValue(env, record, new FieldValue(referencingField, parentFieldValue));
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Returns null for both a null and a non-null record; only the null case is logged.
		/// </summary>
		public System.Collections.Generic.IList<CyroTix.Toolkit.Exceptions.SysError> CheckHiraStructures(IAppContext env, IRecord record)
		{
			if (record == null)
			{
				DebugLog.Log(env, LogCategories.Error, "CheckHiraStructures", LangHelper.T("3621#Der reingereichte Datensatz ist null"));
				return null;
			}
			return null;
		}

		/// <summary>
		/// Checks every mandatory field of the record's DefDb except FId 1000. It adds error 10005
		/// for each unfilled one and keeps going, so all missing fields get a message, not just the
		/// first. Templates are rejected like null.
		/// </summary>
		public bool AllMandatoriesFilled(IAppContext env, IRecord record)
		{
			if (record == null || record is CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly.StateTableTemplate)
			{
				DebugLog.Log(env, LogCategories.Error ,"AllMandatoriesFilled",LangHelper.T("3622#Der reingereichte Datensatz ist null oder der Typ ist nicht korrekt"));
				return false;
			}
			// The DefDb comes from the record's key, not from the context's DefDb number.
			int defDbTableNo = record.Key.DefDbTableNo;
			var defDb = Util.DefUtils.DefDb(defDbTableNo);
			bool allFIdsAreFilled = true;
			foreach (var DefDbField in defDb.Fields)
			{
				if (DefDbField != null && DefDbField.IsMandatory && DefDbField.FId != 1000)
				{
					object fieldValue = Util.StateTableAccess.GetFieldValue<object>(env, DefDbField.FId, record);
					if (!DefDbField.IsFilled(fieldValue))
					{
						// The cast requires the record to be a StateTableReader; other IRecord
						// types fail here.
						Util.StateTableAccess.AddErrorMessage(env, DefDbField.FId, 10005, "3152#Pflichtfeld nicht gefüllt", DebugLog.Log, (StateTableReader)(record));
						allFIdsAreFilled = false;
					}
				}
			}
			return allFIdsAreFilled;
		}

		/// <summary>
		/// Saveable means the context's change range reports no error for this record under the
		/// current restrictions. Without a change range the answer is false.
		/// </summary>
		public bool IsSaveable(IAppContext env, IRecord record)
		{
			if (record == null || record is StateTableTemplate)
			{
				DebugLog.Log(env, LogCategories.Error, "IsRecordSaveable",
					LangHelper.T("3622#Der reingereichte Datensatz ist null oder der Typ ist nicht korrekt"));
				return false;
			}


			var apiSession = env.Find<IApiSession>(RuleArgNames.Session);
			var changeRng = env.Find<IChangeRange>(RuleArgNames.ChangeRange) as ChangeRangeAdapter;
			if (changeRng == null) return false;
			return !changeRng.GetHasError(record, apiSession,
				RestrictionSet.GetRestrictionOptions(SecurityToken.FromThread()));
		}

		/// <summary>
		/// Builds a text of error messages from the change range followed by its save errors.
		/// Returns an empty string for a null or template record or a missing change range.
		/// </summary>
		public string ErrorDescription(IAppContext env, IRecord record, string locale)
		{
			if (record == null || record is StateTableTemplate)
			{
				DebugLog.Log(env, LogCategories.Error, "ErrorDescription", LangHelper.T("3622#Der reingereichte Datensatz ist null oder der Typ ist nicht korrekt"));
				return string.Empty;
			}
			var changeRng = env.Find<IChangeRange>(RuleArgNames.ChangeRange) as ChangeRangeAdapter;
			if (changeRng == null) return string.Empty;
			// An empty or null locale falls back to the thread token's two-letter ISO language.
			var lLocale = LangHelper.FromString(string.IsNullOrEmpty(locale) ? SecurityToken.FromThread().TwoLetterIsoName : locale);
			string res = "";
			var messages = changeRng.Messages().Values;
			foreach (var defDbMessages in messages)
			{
				foreach (var message in defDbMessages.Values)
				{
					var defDb = Util.DefUtils.DefDb(message.DefDbTableNo);

					// Messages are filtered by DefDb table number, not by record, and only errors
					// count; each one becomes "DefDbName FieldName translated-text" plus CRLF.
					if (message.IsError && message.DefDbTableNo == record.Key.DefDbTableNo)
						res += defDb.Name + " "
							+ defDb.FieldsFId(message.FId).Name + " " +
							LangHelper.T(lLocale, message.FieldToolTip, message.Values) + "\r\n";
				}
			}

			var result = res;

			// Save errors follow after an extra blank line. Distinct uses the error objects'
			// default equality, so equal objects are listed once.
			if (changeRng.SaveErrors != null && changeRng.SaveErrors.Any())
			{
				result += "\r\n";

				result = changeRng.SaveErrors.Distinct().Aggregate(result, (current, se) => current + (se.ErrorString + "\r\n"));
			}

			return result;
		}

		/// <summary>
		/// Checks each modified string value of the current record against its fixed member list or
		/// lookup catalog. Missing entries add message 10006 to the field.
		/// </summary>
		public bool AllCatalogEntriesInCatalog(IAppContext env)
		{
			bool allEntriesInDBFields = true;

			var record = env.Find<IRecord>(RuleArgNames.CurrentRecord);
			if (record == null)
			{
				DebugLog.Log(env, LogCategories.Error, "AllCatEntriesInCat", LangHelper.T("3621#Der reingereichte Datensatz ist null"));
				return false;
			}
			// Only values modified in the context's reversible change are checked; untouched
			// fields are never validated here.
			foreach (var fieldValuePair in
				Util.StateTableAccess.ModifiedValues(env.Find<ReversibleChange>(RuleArgNames.Change), record as StateTableReader))
			{
				var field = Util.DefUtils.Field(fieldValuePair.DefDbTableNo, fieldValuePair.FId);
				// Only string fields are checked against catalogs; every other type and a cleared
				// value is skipped.
				if (field.LhFieldType() != typeof(string) || fieldValuePair.Value == null)
					continue;
				var csv = fieldValuePair.Value.ToString();
				// A fixed member list takes precedence over a lookup catalog. Matching is exact
				// string equality on each member's Value.
				if (field.DefCat != null)
				{
					// AllEntriesInCat
					var found = false;
					foreach (var defCatMemberInfo in field.DefCat.DefCatMembers)
					{
						found = defCatMemberInfo.Value.Equals(csv);
						if (found) break;
					}
					if (!found)
					{
						allEntriesInDBFields = false;
						Util.StateTableAccess.AddErrorMessage(env, field.FId, 10006, "3153#{0} nicht im Katalog vorhanden", DebugLog.Log, record as StateTableReader);
					}
				}
				else if (field.Catalog != null)
				{
					//MyCatEntry
					var callable = CallableFactory.Call<IFilterApi>();
					// The lookup runs with no session and no restriction set, unlike the hierarchy
					// lookups above.
					if (null == callable.InternalRetrieveFirst(field.Catalog.TableNo, -1, null, new SqlArgSet {
						new FIdArg(FKenns.ObjCatId, csv) }, null, null, null, false, false))
					{
						// A missing entry is an error and makes the result false only for
						// mandatory catalogs. Otherwise it adds an info message and the result is
						// unaffected.
						if (field.BaseField.IsMandatoryCatalog)
						{
							allEntriesInDBFields = false;
							Util.StateTableAccess.AddErrorMessage(env, field.FId, 10006,
								"3153#{0} nicht im Katalog vorhanden", DebugLog.Log, record as StateTableReader);
						}
						else
						{
							Util.StateTableAccess.AddInfoMessage(env, field.FId, 10006,
								"3153#{0} nicht im Katalog vorhanden", DebugLog.Log, record as StateTableReader);
						}
					}
				}
			}
			return allEntriesInDBFields;
		}

		/// <summary>
		/// Returns whether the field's value is not filled. With a null record, the DefDb number
		/// comes from the context, and the (int) cast needs a boxed int there. An unknown field is
		/// logged and reported as empty.
		/// </summary>
		public bool IsFieldEmpty(IAppContext env, int fId, IRecord record, string locale)
		{
			var defDbTableNo = record != null ? record.Key.DefDbTableNo : (int)env.Find((RuleArgNames.DefDbNo));

			var theField = Util.DefUtils.Field(defDbTableNo, fId);
			if (!String.IsNullOrEmpty(locale) && theField != null)
			{
				var langNo = LHLang.GetLangNo(locale);
				// A locale switches the value read to the language-specific FId, while IsFilled is
				// still judged by the base field's definition.
				fId = theField.GetLangFId(langNo);
			}
			if (theField != null)
			{
				var val = Util.StateTableAccess.GetFieldValue<object>(env, fId, record);
				return !theField.IsFilled(val);
			}

			DebugLog.Log(env, LogCategories.Error, "IsFieldEmpty",
				LangHelper.T("3682#Das Feld mit der FId {0} existiert nicht auf der DefDb {1}", fId.ToString(),
					defDbTableNo.ToString()));
			return true;
		}

		/// <summary>
		/// Mirrors IsFieldEmpty with a required record: a null record or an unknown field yields
		/// false, so the two methods agree on unknown fields.
		/// </summary>
		public bool IsFieldFilled(IAppContext env, int fId, IRecord record, string locale)
		{
			if (record == null)
			{
				DebugLog.Log(env, LogCategories.Error, "IsFieldFilled", LangHelper.T("3621#Der reingereichte Datensatz ist null"));
				return false;
			}
			var theField = Util.DefUtils.Field(record.Key.DefDbTableNo, fId);
			if (!string.IsNullOrEmpty(locale) && theField != null)
			{
				var langNo = LHLang.GetLangNo(locale);
				fId = theField.GetLangFId(langNo);
			}
			if (theField == null)
			{
				DebugLog.Log(env, LogCategories.Error, "IsFieldFilled",
				LangHelper.T("3682#Das Feld mit der FId {0} existiert nicht auf der DefDb {1}", fId.ToString(),
					record.Key.DefDbTableNo.ToString()));
			}
			return theField != null
					&& theField.IsFilled(Util.StateTableAccess.GetFieldValue<object>(env, fId, record));
		}
		/// <summary>
		/// Delegates to StateTableAccess.IsChanged with the context's session, change range and
		/// reversible change, any of which may be null here.
		/// </summary>
		public bool IsFieldChanged(IAppContext env, int fId, IRecord record)
		{
			if (record == null || record is StateTableTemplate)
			{
				DebugLog.Log(env, LogCategories.Error, "IsFieldChanged", LangHelper.T("3622#Der reingereichte Datensatz ist null oder der Typ ist nicht korrekt"));
				return false;

			}

			var apiSession = env.Find<IApiSession>(RuleArgNames.Session);
			var rc = env.Find<ReversibleChange>(RuleArgNames.Change);
			var changeRng = env.Find<IChangeRange>(RuleArgNames.ChangeRange) as ChangeRangeAdapter;
		    return Util.StateTableAccess.IsChanged(env, fId, (StateTableReader) (record), changeRng, apiSession, rc);
		}

		/// <summary>
		/// Counts a record as changed only if the change range sees a change on a visible field. A
		/// missing change range means unchanged.
		/// </summary>
		public bool IsRecordChanged(IAppContext env, IRecord record)
		{
			if (record == null || record is StateTableTemplate)
			{
				DebugLog.Log(env, LogCategories.Error, "IsRecordChanged",
					LangHelper.T("3622#Der reingereichte Datensatz ist null oder der Typ ist nicht korrekt"));
				return false;

			}
			var changeRng = env.Find(RuleArgNames.ChangeRange) as ChangeRangeAdapter;
			return changeRng != default(ChangeRangeAdapter)
				   && changeRng.IsVisibleFieldChanged(record);
		}

		/// <summary>
		/// Unlike IsRecordChanged, any record that is not a StateTableReader is rejected. Changed
		/// here means the record appears among the change range's modifications or deletions.
		/// </summary>
		public bool IsRecordChanged2(IAppContext env, IRecord record)
		{
			var reader = record as StateTableReader;
			if (reader == null)
			{
				DebugLog.Log(env, LogCategories.Error, "IsRecordChanged",
					LangHelper.T("3622#Der reingereichte Datensatz ist null oder der Typ ist nicht korrekt"));
				return false;
			}
			var changeRng = env.Find(RuleArgNames.ChangeRange) as ChangeRangeAdapter;

			return changeRng != null && changeRng.IsInModificationsOrDeletions(reader);
		}

		/// <summary>
		/// Returns true for every input, including null, without consulting the change range.
		/// </summary>
		public bool IsRecordOrDescendantsChanged(IAppContext env, CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly.IRecord record)
		{
			return true;
		}

    }
}
