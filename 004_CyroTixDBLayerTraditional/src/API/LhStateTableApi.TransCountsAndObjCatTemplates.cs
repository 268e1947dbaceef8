/*
 * Reads, counts, formats and persists state-table records on behalf of rule scripts. Record reads
 * and counts run under a RestrictionSet taken from the thread's SecurityToken. When a client id is
 * supplied, the mandator restriction on that set is swapped for the given client. Retrieval and
 * counting go to IFilterApi and IRecordApi through CallableFactory, and value formatting goes
 * through the field definitions in a DefDbWorld. Templates from CreateObjCatTemplate stay in
 * memory until PersistTemplate writes them through StateTableAccess inside the context's change
 * range. PersistTemplate calls ClearTemplateErrors first and calls itself again for a utrans
 * template whose parent is a trans template.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using ZalroNor.Context;
using CyroTix.DBLayer.Traditional.Utils;
using CyroTix.DefLib.Access.Db;
using CyroTix.DefLib.Access.Db.Impl;
using CyroTix.DefLib.Core;
using CyroTix.DefLib.Core.GeneratedCode.Formtypes;
using CyroTix.Framework.Logging;
using CyroTix.Framework.Session;
using CyroTix.MultiLang;
using CyroTix.Process.Lib.PreDefinedApi;
using CyroTix.Process.Lib.Util;
using CyroTix.Restricts.Extension;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Api;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly;
using CyroTix.Server.DbLayer.Api.Lib.Util;
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Server.Network.Lib.Dispatcher;
using CyroTix.Toolkit.Consts;
using CyroTix.Toolkit.Session;
using CyroTix.Vfm.Common.StateTables;

namespace CyroTix.DBLayer.Traditional.API
{
	public partial class LhStateTableApi : ILhStateTableApiScripting
	{
		/// <summary>
		/// Returns utrans rows, optionally limited to children of objCatRecord. It yields an empty
		/// list when the table is not a utrans table, when retrieval throws (the exception is
		/// logged and not rethrown), or when retrieval returns null.
		/// </summary>
		public IList<IRecord> GetUTransRecordSet(IAppContext env, int utransTableNo, IRecord objCatRecord, SqlString whereClause, string orderClause, int topCount, int? clientId, bool useParentRecord = true)
		{
			// A number that resolves to anything other than a DefDbUTrans is rejected before any
			// query, and the warning names the rule taken from the context.
			if (CyroTix.Server.DbLayer.Api.Lib.Util.DefUtils.DefDb(utransTableNo) as DefDbUTrans == null)
			{
				DebugLog.Log(env, LogCategories.Error, "GetUTransRecordSet", "defNo is not a utrans table");
				LogWrapper.Write("Rule " + env.Find<string>(RuleArgNames.RuleName) + " uses " + utransTableNo + ", which does not exist (not licensed, not valid, not existing)", LogCategories.Warning);
				return new List<IRecord>();
			}
			// Starts empty so that an exception thrown inside the try still ends in an empty list.
			StateTableReader[] array = new StateTableReader[0];
			try
			{
				RestrictionSet restrictionSet = RestrictionSet.GetRestrictionOptions(SecurityToken.FromThread());
				// num is used only when clientId has a value, so the token's own mandator
				// restriction is kept when no client is given.
				int num = clientId ?? SecurityToken.FromThread().MandantId;
				IApiSession session = env.Find<IApiSession>(RuleArgNames.Session);
				if (clientId.HasValue)
				{
					restrictionSet = restrictionSet.CloneAndChangeMandatorRestriction(num);
				}
				// Splits the caller's clause into statement text and bound arguments; a null
				// clause gives a null statement and an empty argument set.
				Tuple<string, CyroTix.Db.Connectionlib.SQL.SqlArgSet> tuple = (whereClause != null) ? whereClause.GetStatementArgSet() : new Tuple<string, CyroTix.Db.Connectionlib.SQL.SqlArgSet>(null, new CyroTix.Db.Connectionlib.SQL.SqlArgSet());
				if (objCatRecord != null && useParentRecord)
				{
					// Builds a #column(...)# placeholder that matches the parent's unique id; for
					// table 7 and id abc this gives #column(7, 20005)# = 'abc'.
					string text = string.Format("#column({0}, {1})# = '{2}'", utransTableNo, 20005, objCatRecord.Key.UniqueId);
					// The caller's clause is parenthesised before the AND and keeps its arguments,
					// so a=1 OR b=2 becomes (a=1 OR b=2) AND (...) and the OR cannot bypass the
					// parent filter.
					whereClause = ((whereClause == null) ? new SqlString(text) : new SqlString("(" + tuple.Item1 + ") AND (" + text + ")", whereClause.Arguments));
					// The tuple is rebuilt from the combined clause so the statement and arguments
					// passed on match.
					tuple = whereClause.GetStatementArgSet();
					array = CallableFactory.Call<IFilterApi>().InternalCustomRetrieveAll(topCount, utransTableNo, -1, tuple.Item1, tuple.Item2, orderClause, session, restrictionSet);
				}
				else
				{
					// With no caller clause and no parent filter, the always-true " 1=1 " is
					// substituted so the retrieval still gets a non-empty predicate.
					if (string.IsNullOrEmpty(tuple.Item1))
					{
						tuple = new Tuple<string, CyroTix.Db.Connectionlib.SQL.SqlArgSet>(" 1=1 ", tuple.Item2);
					}
					array = CallableFactory.Call<IFilterApi>().InternalCustomRetrieveAll(topCount, utransTableNo, -1, tuple.Item1, tuple.Item2, orderClause, session, restrictionSet);
				}
			}
			catch (Exception ex)
			{
				DebugLog.Log(env, ex, "GetUTransRecordSet", "unable to get recordset");
				LogWrapper.LogException(ex, "Rule " + env.Find<string>(RuleArgNames.RuleName) + " crashed in Brick LhStateTableApi_GetUTransRecordSet", LogCategories.Error, true);
			}
			return new List<IRecord>(array ?? new StateTableReader[0]);
		}

		/// <summary>
		/// Converts a stored value into user format using the field definition for tblNo and fId;
		/// if the world, table or field cannot be found, o is returned unchanged.
		/// </summary>
		public object ObjectToUserFormat(IAppContext env, int tblNo, int fId, object o)
		{
			DefDbWorld world = DefDbWorld.CreateDefDbWorld();
			if (world == null)
			{
				return o;
			}
			if (!world.Tables.ContainsKey(tblNo))
			{
				return o;
			}
			Field field = world.Tables[tblNo]?.FieldsFId(fId);
			if (field != null)
			{
				return field.FormatDbValueToLhFormat(o);
			}
			return o;
		}

		/// <summary>
		/// Converts a user-entered string into its database form through the field definition; if
		/// any lookup fails, the input string itself is returned, so callers may receive a string
		/// instead of the converted type.
		/// </summary>
		public object ObjectToDbFormat(IAppContext env, int tblNo, int fId, string dbFormat)
		{
			DefDbWorld world = DefDbWorld.CreateDefDbWorld();
			if (world == null)
			{
				return dbFormat;
			}
			if (!world.Tables.ContainsKey(tblNo))
			{
				return dbFormat;
			}
			Field field = world.Tables[tblNo]?.FieldsFId(fId);
			if (field != null)
			{
				return field.FormatUserToDb(dbFormat);
			}
			return dbFormat;
		}

		/// <summary>
		/// useRestrictions and useStoreRestrictions are not passed on; the call forwards through
		/// GetTransRecordCountNew to GetTransRecordCount2 with no locale.
		/// </summary>
		public int GetTransRecordCount(IAppContext env, int defNo, int objCatTableNo, int fId, object search, int? clientId, bool? useRestrictions, bool? useStoreRestrictions)
		{
			return GetTransRecordCountNew(env, defNo, objCatTableNo, fId, search, clientId);
		}

		public int GetTransRecordCountNew(IAppContext env, int defNo, int objCatTableNo, int fId, object search, int? clientId)
		{
			return GetTransRecordCount2(env, defNo, objCatTableNo, fId, search, clientId, null);
		}

		/// <summary>
		/// Counts trans records of defNo matching search in field fId under objCatTableNo. It
		/// returns 0, after logging, when the object/catalog table is invalid, defNo is not its
		/// physical trans child, or the field does not exist.
		/// </summary>
		public int GetTransRecordCount2(IAppContext env, int defNo, int objCatTableNo, int fId, object search, int? clientId, string locale)
		{
			int mandantId = SecurityToken.FromThread().MandantId;
			RestrictionSet restrictionOptions = RestrictionSet.GetRestrictionOptions(SecurityToken.FromThread());
			DefDbObjCat defDbObjCat = DefUtils.DefDb(objCatTableNo) as DefDbObjCat;
			if (null == defDbObjCat)
			{
				LogWrapper.Write(string.Format("LhStateTableApi_GetTransRecordCountNew: Table {0} is not valid or no Object or Catalog", defNo), LogCategories.Error);
				DebugLog.Log(env, LogCategories.Info, "LhStateTableApi_GetTransRecordCountNew", "Table {0} is not valid or no Object or Catalog", defNo);
				return 0;
			}
			if (!defDbObjCat.IsTransPhysicalChild(defNo))
			{
				LogWrapper.Write(string.Format("LhStateTableApi_GetTransRecordCountNew: Table {0} is not valid or not as valid Trans for Object/Catalog {1}", defNo, objCatTableNo), LogCategories.Error);
				DebugLog.Log(env, LogCategories.Info, "LhStateTableApi_GetTransRecordCountNew", "Table {0} is not valid or not as valid Trans for Object/Catalog {1}", defNo, objCatTableNo);
				return 0;
			}
			// -1 is mapped to the current mandator, so both -1 and an explicit id replace the
			// mandator restriction, while null keeps the token's restriction as it is.
			if (clientId == -1)
			{
				clientId = mandantId;
			}
			if (restrictionOptions != null && clientId.HasValue)
			{
				restrictionOptions = restrictionOptions.CloneAndChangeMandatorRestriction(clientId.Value);
			}
			DefDb defDb = DefUtils.DefDb(defNo);
			// With a locale, fId is switched to the language-specific field id of that field; if
			// the base field is not found, fId stays as given.
			if (!string.IsNullOrEmpty(locale))
			{
				string langNo = LHLang.GetLangNo(locale);
				Field field = defDb.FieldsFId(fId);
				if (field != null)
				{
					fId = field.GetLangFId(langNo);
				}
			}
			// The field check runs after the locale mapping so that the id actually used for
			// counting is the one validated.
			CyroTix.DefLib.Access.Db.IField field2 = DefUtils.IField(defNo, fId);
			if (field2 == null)
			{
				LogWrapper.Write(string.Format("LhStateTableApi_GetTransRecordCountNew: Table {0} does not contain field with ID {1}", defNo, fId), LogCategories.Error);
				DebugLog.Log(env, LogCategories.Info, "LhStateTableApi_GetTransRecordCountNew", "Table {0} does not contain field with ID {1}", defNo, fId);
				return 0;
			}
			return CallableFactory.Call<IRecordApi>().CountTransRecords(objCatTableNo, defNo, fId, search, restrictionOptions, env.Find<IApiSession>(RuleArgNames.Session), CallSource.Server);
		}

		/// <summary>
		/// Builds an unsaved in-memory template for an object or catalog table; nothing is written
		/// until PersistTemplate is called with it.
		/// </summary>
		public IRecord CreateObjCatTemplate(IAppContext env, int defNo, int? clientId, Guid? guid)
		{
			if (clientId == -1)
			{
				clientId = SecurityToken.FromThread().MandantId;
			}
			clientId = clientId ?? SecurityToken.FromThread().MandantId;
			DefDb defDb = DefUtils.DefDb(defNo);
			// Any definition that is not a DefDbObjCat, including an unknown number, gives null
			// after a debug log entry.
			if (!(defDb is DefDbObjCat))
			{
				DebugLog.Log(env, LogCategories.Info, "CreateObjCatTemplate", LangHelper.T("3683#Die reingereichte DefNo ist weder ein Objekt noch ein Katalog"));
				return null;
			}
			return new StateTableObjCatTemplate((DefDbObjCat)defDb, guid);
		}

		/// <summary>
		/// Writes a template and returns the reader for the record it represents, or null for an
		/// unsupported template. Failed record creations throw.
		/// </summary>
		public IRecord PersistTemplate(IAppContext env, IRecord template)
		{
			if (!(template is StateTableTemplate))
			{
				DebugLog.Log(env, LogCategories.Info, "PersistTemplate", LangHelper.T("4421#Der reingereichte Datensatz ist kein Objekt- oder Katalogvorlagendatensatz"));
				return null;
			}
			IApiSession session = env.Find<IApiSession>(RuleArgNames.Session);
			ChangeRangeAdapter changeRange = env.Find<IChangeRange>(RuleArgNames.ChangeRange) as ChangeRangeAdapter;
			// Changes need a ChangeRangeAdapter from the context, and one that is committing is
			// accepted only while inside a save context; otherwise ChangeRangeException is thrown.
			if (changeRange == null || (changeRange.IsInCommitting && !changeRange.IsInSaveContext))
			{
				throw new ChangeRangeException(LangHelper.T("5866#Ohne ChangeRange bzw. SaveContext können keine Änderungen an einem Datensatz gesetzt werden!"));
			}
			RestrictionSet restrictionOptions = RestrictionSet.GetRestrictionOptions(SecurityToken.FromThread());
			// The return value is not checked; for templates other than object/catalog ones this
			// only logs and returns false.
			ClearTemplateErrors(env, template);
			StateTableReader stateTableReader;
			// Object/catalog branch: the record is created with the template's table and unique
			// id, its modified fields are applied, then each trans template is created under it; a
			// null result for any trans throws.
			if (template is StateTableObjCatTemplate)
			{
				StateTableObjCatTemplate stateTableObjCatTemplate = (StateTableObjCatTemplate)template;
				stateTableReader = StateTableAccess.CreateObjCat(changeRange, session, restrictionOptions, stateTableObjCatTemplate.Key.DefDbTableNo, stateTableObjCatTemplate.Key.UniqueId, null);
				StateTableAccess.SetValue(env, stateTableReader, stateTableObjCatTemplate.ModifiedFields.ToArray());
				foreach (StateTableTransTemplate transTemplate in stateTableObjCatTemplate.Transes)
				{
					if (StateTableAccess.CreateTransRecordFromTemplate(env, transTemplate, changeRange, session, restrictionOptions, stateTableReader, null) == null)
					{
						throw new Exception(LangHelper.T("6271#Datensatz konnte nicht angelegt werden."));
					}
				}
				return stateTableReader;
			}
			StateTableTransTemplate stateTableTransTemplate = template as StateTableTransTemplate;
			if (stateTableTransTemplate != null)
			{
				// Double-sided trans templates are written only through PersistMirrorTrans,
				// whether or not they have a parent object.
				if (stateTableTransTemplate.IsDoubleSideTrans)
				{
					StateTableReader stateTableReader2 = StateTableAccess.PersistMirrorTrans(env, stateTableTransTemplate, changeRange, session, restrictionOptions);
					if (stateTableReader2 == null)
					{
						throw new Exception(LangHelper.T("6271#Datensatz konnte nicht angelegt werden."));
					}
					return stateTableReader2;
				}
				// A trans with a parent causes the whole parent and all its trans to be written.
				// The reader for this template is picked by reference equality, and if the
				// template is not among the parent's Transes, an exception is thrown after the
				// others are created.
				if (stateTableTransTemplate.ParentObject != null)
				{
					StateTableTransReader stateTableTransReader = null;
					StateTableObjCatTemplate parentObject = stateTableTransTemplate.ParentObject;
					stateTableReader = StateTableAccess.CreateObjCat(changeRange, session, restrictionOptions, parentObject.Key.DefDbTableNo, parentObject.Key.UniqueId, null);
					StateTableAccess.SetValue(env, stateTableReader, parentObject.ModifiedFields.ToArray());
					foreach (StateTableTransTemplate transTemplate2 in parentObject.Transes)
					{
						StateTableTransReader stateTableTransReader2 = StateTableAccess.CreateTransRecordFromTemplate(env, transTemplate2, changeRange, session, restrictionOptions, stateTableReader, null);
						if (stateTableTransReader2 == null)
						{
							throw new Exception(LangHelper.T("6271#Datensatz konnte nicht angelegt werden."));
						}
						if (stateTableTransTemplate == transTemplate2)
						{
							stateTableTransReader = stateTableTransReader2;
						}
					}
					if (stateTableTransReader == null)
					{
						throw new Exception(LangHelper.T("6271#Datensatz konnte nicht angelegt werden."));
					}
					return stateTableTransReader;
				}
				// A standalone trans that cannot be created is not rejected here; control falls
				// through to the utrans check below.
				if (stateTableTransTemplate.ParentObject == null)
				{
					stateTableReader = StateTableAccess.CreateTransRecordFromTemplate(env, stateTableTransTemplate, changeRange, session, restrictionOptions, null, null);
					if (stateTableReader != null)
					{
						return stateTableReader;
					}
				}
			}
			StateTableUTransTemplate stateTableUTransTemplate = template as StateTableUTransTemplate;
			if (stateTableUTransTemplate == null)
			{
				return null;
			}
			// When the utrans hangs off an unsaved trans template, that template is persisted
			// first through this method, which may also write its parent object. The resulting
			// reader becomes the utrans's trans record.
			StateTableTransTemplate stateTableTransTemplate2 = stateTableUTransTemplate.OTransRecord as StateTableTransTemplate;
			if (stateTableTransTemplate2 != null)
			{
				StateTableTransReader transRecord = PersistTemplate(env, stateTableTransTemplate2) as StateTableTransReader;
				stateTableReader = StateTableAccess.CreateUtransRecordFromTemplate(env, stateTableUTransTemplate, changeRange, session, restrictionOptions, transRecord);
				return stateTableReader;
			}
			// Without a trans template the utrans is created with no trans record passed in.
			stateTableReader = StateTableAccess.CreateUtransRecordFromTemplate(env, stateTableUTransTemplate, changeRange, session, restrictionOptions, null);
			return stateTableReader;
		}

		/// <summary>
		/// Empties FieldErrors on an object/catalog template, each of its trans templates and each
		/// utrans under those trans. Any other record is only logged, and false is returned.
		/// </summary>
		public bool ClearTemplateErrors(IAppContext env, IRecord objCatTemplate)
		{
			if (!(objCatTemplate is StateTableObjCatTemplate))
			{
				DebugLog.Log(env, LogCategories.Info, "ClearTemplateErrors", LangHelper.T("4421#Der reingereichte Datensatz ist kein Objekt- oder Katalogvorlagendatensatz"));
				return false;
			}
			StateTableObjCatTemplate stateTableObjCatTemplate = (StateTableObjCatTemplate)objCatTemplate;
			stateTableObjCatTemplate.FieldErrors.Clear();
			foreach (StateTableTransTemplate current in stateTableObjCatTemplate.Transes)
			{
				current.FieldErrors.Clear();
				foreach (StateTableUTransTemplate uTranse in current.UTranses)
				{
					uTranse.FieldErrors.Clear();
				}
			}
			return true;
		}
	}
}
