using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ZalroNor.Context;
using CyroTix.DefLib.Access.Db;
using CyroTix.DefLib.Access.Db.Impl;
using CyroTix.DefLib.Common.Enum;
using CyroTix.DefLib.Core.Api;
using CyroTix.Framework.Logging;
using CyroTix.Framework.Session;
using CyroTix.MultiLang;
using CyroTix.Process.Lib.Util;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Enum;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly;
using CyroTix.Server.DbLayer.Api.Lib.Util;
using CyroTix.Toolkit;
using CyroTix.Toolkit.Consts;
using CyroTix.Toolkit.Exceptions;
using CyroTix.Toolkit.Session;

namespace CyroTix.DBLayer.Traditional.API
{
	/// <summary>
	/// API class for all exposed methods of stateTable in scripting
	/// </summary>
	public partial class LhStateTableApi : ILhStateTableApiScripting
	{
		/// <summary>
		/// Change the order of the given records in display
		/// </summary>
		/// <param name="env"></param>
		/// <param name="records"></param>
		/// <param name="fieldId"></param>
		/// <param name="oldPosition"></param>
		/// <param name="newPosition"></param>
		/// <returns></returns>
		public IList<IRecord> ChangeRecordSetOrder(IAppContext env, IList<IRecord> records, int fieldId, int? oldPosition, int? newPosition)
		{
			if(records == null)
			{
				DebugLog.Log(env, LogCategories.Error, "ChangeRecordSetOrder", LangHelper.T("3621#Der reingereichte Datensatz ist null"));
				return null;
			}
			if(records.Count == 0)
			{
				DebugLog.Log(env, LogCategories.Error, "ChangeRecordSetOrder", LangHelper.T("3631#Die reingereichte Liste ist leer"));
				return records;
			}
			// First() throws on an empty list, so the empty case above returns early.
			var record = records.First();
			var defDb = record.Key.DefDb();
			var sortField = defDb.FieldsFId(fieldId);
			if(sortField == null)
			{
				return records;
			}

			// Records with no value in the sort field are left out of renumbering and keep their
			// null.
			var actualRecords = records.Where(r => StateTableAccess.GetFieldValue<object>(env, sortField.FId, r) != null).Select(r => r);
			// With neither position given, all valued records are renumbered 1, 2, 3… in sort
			// order, closing gaps.
			if(oldPosition == null && newPosition == null)
			{
				ChangeRecordsPositions(env, actualRecords, sortField);
				return records;
			}
			if(oldPosition != null)
			{
				var editRecord = records.FirstOrDefault(r =>
				{
					var posVal = StateTableAccess.GetFieldValue<object>(env, sortField.FId, r);
					return posVal != null && int.TryParse(posVal.ToString(), out var pos) && pos == oldPosition;
				});
				// If no record holds oldPosition, the list is renumbered instead of moving
				// anything.
				if(editRecord == null)
				{
					ChangeRecordsPositions(env, actualRecords, sortField);
					return records;
				}
				return SetNewRecordPosition(env, records, fieldId, editRecord, newPosition);
			}

			// Only newPosition without oldPosition lands here and yields null.
			return null;
		}

		/// <summary>
		/// Change the position of the given record and all of the following
		/// </summary>
		/// <param name="env"></param>
		/// <param name="records"></param>
		/// <param name="fieldId"></param>
		/// <param name="record"></param>
		/// <param name="newPosition"></param>
		/// <returns></returns>
		public IList<IRecord> ChangeRecordPosition(IAppContext env, IList<IRecord> records, int fieldId, IRecord record, int? newPosition)
		{
			if(records == null)
			{
				DebugLog.Log(env, LogCategories.Error, "ChangeRecordPosition", LangHelper.T("3621#Der reingereichte Datensatz ist null"));
				return null;
			}
			if(records.Count == 0)
			{
				DebugLog.Log(env, LogCategories.Error, "ChangeRecordPosition", LangHelper.T("3631#Die reingereichte Liste ist leer"));
			}

			return SetNewRecordPosition(env, records, fieldId, record, newPosition);
		}

		private static IList<IRecord> SetNewRecordPosition(IAppContext env, IList<IRecord> records, int fieldId, IRecord record, int? newPosition)
		{
			var refRec = records.FirstOrDefault() ?? record;
			var defDb = refRec.Key.DefDb();
			var sortField = defDb.FieldsFId(fieldId);
			if(sortField == null)
			{
				return records;
			}

			var sorting = new[] { new FieldOrder(sortField.FId, false) };
			// The record is added to the caller's list when its UniqueId is missing, so the
			// returned list may be longer than the one passed in.
			if(records.All(r => r.Key.UniqueId != record.Key.UniqueId))
			{
				records.Add(record);
			}
			var actualRecords = records.Where(r => StateTableAccess.GetFieldValue<object>(env, sortField.FId, r) != null).Select(rec => rec).ToList();
			if(actualRecords.Count == 0)
			{
				return records;
			}
			// lastRecord is the last after ordering by the sort field with FieldOrder(…, false),
			// and only records with a value in that field are considered.
			var lastRecord = actualRecords.OrderBy(key => key, new FieldOrderComparer(env, sorting)).Last();
			var lastPosVal = StateTableAccess.GetFieldValue<object>(env, sortField.FId, lastRecord);
			var curPosVal = StateTableAccess.GetFieldValue<object>(env, sortField.FId, record);
			var curPos = -1;
			int lastPos;
			if(newPosition != null)
			{
				// newPosition is used as given; the descending FieldOrder only matters for picking
				// lastRecord when no target is passed.
				int.TryParse(newPosition.ToString(), out lastPos);
			}
			else
			{
				// Without a target, the record goes after the highest position: a last position of
				// 7 makes the target 8.
				int.TryParse(lastPosVal.ToString(), out lastPos);
				lastPos++;
			}

			if(curPosVal != null)
			{
				int.TryParse(curPosVal.ToString(), out curPos);
			}
			// A record already at the target position needs no change.
			if(curPos == lastPos)
			{
				return records;
			}

			// A negative target with a valid current position leaves positions as they are; the
			// record is already in the list at this point, so the lookup below finds it.
			if(lastPos < 0 && curPos > -1)
			{
				//Already in the list but new position is empty
				var rec = records.FirstOrDefault(r => r.Key.UniqueId == record.Key.UniqueId);
				if(rec == null)
				{
					StateTableAccess.SetValue(env, record, new FieldValue(sortField, lastPos));
				}

				return records;
			}

			// Only positive current and target positions are shifted; a record with no position
			// (curPos -1) or a target of 0 falls through and returns the list unchanged.
			if(lastPos > 0 && curPos > 0)
			{
				//Already in the list and a position is available
				//record position will be set to new position and following records position incremented 
				foreach(var tmpRecord in records)
				{
					var position = StateTableAccess.GetFieldValue<object>(env, sortField.FId, tmpRecord);
					if(position == null)
					{
						continue;
					}

					if(!int.TryParse(position.ToString(), out var posVal))
					{
						continue;
					}

					if(tmpRecord.Key.UniqueId == record.Key.UniqueId)
					{
						StateTableAccess.SetValue(env, tmpRecord, new FieldValue(sortField, lastPos));
						continue;
					}

					// A record moving toward the front (curPos > lastPos) shifts every record at
					// or after the target up by one; moving back shifts those at or after
					// the target except the old slot. Example: curPos 2, newPosition 5 bumps 5→6
					// and 6→7 while 2 becomes 5, leaving 2 unused.
					if((curPos > lastPos && posVal >= lastPos) || (curPos < lastPos && posVal >= lastPos && posVal != curPos))
					{
						posVal++;
						StateTableAccess.SetValue(env, tmpRecord, new FieldValue(sortField, posVal));
					}
				}

				return records;
			}

			return records;
		}

		private static void ChangeRecordsPositions(IAppContext env, IEnumerable<IRecord> records, Field sortField)
		{
			// Numbering always starts at 1 and follows the sort order, so duplicates or gaps in
			// the old values end up as distinct consecutive numbers.
			var sorting = new[] { new FieldOrder(sortField.FId, false) };
			var sortedRecords = records.OrderBy(key => key, new FieldOrderComparer(env, sorting));
			int count = 1;
			foreach(var rec in sortedRecords)
			{
				StateTableAccess.SetValue(env, rec, new FieldValue(sortField, count));
				count++;
			}
		}

		/// <summary>
		/// Renumbers the running number of all UTrans records of the given def number below the record
		/// </summary>
		/// <param name="env"></param>
		/// <param name="record"></param>
		/// <param name="defno"></param>
		/// <param name="numericSort"></param>
		/// <param name="fieldIds"></param>
		/// <returns></returns>
		public bool ReorderUTransRecords(IAppContext env, IRecord record, int defno, bool numericSort, params int[] fieldIds)
		{
			if(record == null)
			{
				DebugLog.Log(env, LogCategories.Error, "ReorderUTransRecords", "No record passed to " + RuleArgNames.CurrentRecord);
				return false;
			}
			if(record.Type != StateTableType.UTrans || !(record.Key.DefDb() is DefDbTrans))
			{
				DebugLog.Log(env, LogCategories.Error, "ReorderUTransRecords", RuleArgNames.CurrentRecord + " argument is not a " + RuleArgNames.CurrentRecord);
				return false;
			}
			var defDb = DefUtils.DefDb(defno);
			// defno must be one of the UTrans tables declared on the record's own transaction def.
			if(null == defDb || ((DefDbTrans) record.Key.DefDb()).UTranses == null || ((DefDbTrans) record.Key.DefDb()).UTranses.All(u => u.UTrans.TableNo != defno))
			{
				DebugLog.Log(env, LogCategories.Error, "ReorderUTransRecords", RuleArgNames.DefDbNo + " " + defno + " is not a valid UTrans of " + RuleArgNames.CurrentRecord + " " + RuleArgNames.DefDbNo + " " + record.Key.DefDb().TableNo);
				return false;
			}
			// Without explicit field ids, the running number field is the only one checked for
			// existence.
			if(fieldIds == null || fieldIds.Length == 0)
			{
				fieldIds = new[] { (int)FKenns.UtransSortOrder };
			}
			var allFields = new List<Field>();
			foreach(var fieldId in fieldIds)
			{
				// Every requested field must exist in the target def; the first missing one aborts
				// before any record is touched.
				if(defDb.FieldIds.All(f => f != fieldId))
				{
					DebugLog.Log(env, LogCategories.Error, "ReorderUTransRecords", "Field " + fieldId + " not contained in fields of " + defno);
					return false;
				}
				allFields.Add(defDb.FieldsFId(fieldId));
			}
			try
			{
				var recordStored = false; //if we got records which are not stored we need to save the parent we must signal that

				var uTransRecords = GetAllUTransRecords(env, defno, record).ToList();

				// Running numbers restart at 1 and follow the order GetAllUTransRecords returns;
				// only records whose value differs are written and marked changed.
				decimal count = 1;
				var tabNoField = defDb.FieldsFId(FKenns.UtransSortOrder);
				foreach(var utransRecord in uTransRecords)
				{
					var lfdNoVal = StateTableAccess.GetFieldValueType<int>(env, tabNoField.FId, utransRecord);
					if(lfdNoVal == null || lfdNoVal != count)
					{
						StateTableAccess.SetValue(env, utransRecord, new FieldValue(tabNoField, count));
						SetRecordChanged(env, utransRecord);
						recordStored = true;
					}

					count++;
				}
				// The parent is marked changed only when at least one child was renumbered, so an
				// already sequential set leaves it untouched.
				if(recordStored)
				{
					SetRecordChanged(env, record);
				}
			}
			catch(Exception ex)
			{
				DebugLog.Log(env, ex, "ReorderUTransRecords", "Unexpected crash");
				LogWrapper.LogException(ex, "Crash in brick LhStateTableApi_ReorderUTransRecords");
				return false;
			}

			return true;
		}

		/// <summary>
		/// This method determines if the current record has error entries
		/// </summary>
		/// <param name="env"></param>
		/// <returns>if it has</returns>
		public bool HasError(IAppContext env)
		{
			var record = env.Find<IRecord>(RuleArgNames.CurrentRecord);
			if(record == null)
			{
				DebugLog.Log(env, LogCategories.Error, "HasRecordError", LangHelper.T("3621#Der reingereichte Datensatz ist null"));
				return false;
			}

			var stateTableReader = record as StateTableReader;
			var changeRange = env.Find<IChangeRange>(RuleArgNames.ChangeRange) as ChangeRangeAdapter;
			if(stateTableReader == null || changeRange == null)
			{
				DebugLog.Log(env, LogCategories.Error, "HasRecordError", LangHelper.T("3623#Der Typ des reingereichten Datensatzes ist nicht korrekt"));
				return false;
			}
			//check save errors as we could not execute session.isRecordOk with them
			var saveErrors = changeRange.SaveErrors;
			if(saveErrors != null && saveErrors.Any())
			{
				return true;
			}
			// Messages are read under the restriction options of the current thread's security
			// token; any message flagged as an error counts.
			return changeRange.RecordMessages(stateTableReader.Key, null, RestrictionSet.GetRestrictionOptions(SecurityToken.FromThread())).Any(m => m.Value.IsError);
		}

		/// <summary>
		/// This method determines if the current record has warning entries
		/// </summary>
		/// <param name="env"></param>
		/// <returns>if it has</returns>
		public bool HasRecordWarning(IAppContext env)
		{
			var record = env.Find<IRecord>(RuleArgNames.CurrentRecord);
			if(record == null)
			{
				DebugLog.Log(env, LogCategories.Error, "HasRecordWarning", LangHelper.T("3621#Der reingereichte Datensatz ist null"));
				return false;
			}

			var stateTableReader = record as StateTableReader;
			var changeRange = env.Find<IChangeRange>(RuleArgNames.ChangeRange) as ChangeRangeAdapter;
			if(stateTableReader == null || changeRange == null)
			{
				DebugLog.Log(env, LogCategories.Error, "HasRecordWarning", LangHelper.T("3623#Der Typ des reingereichten Datensatzes ist nicht korrekt"));
				return false;
			}
			// Any message not flagged as an error counts as a warning; save errors are not
			// considered here.
			return changeRange.RecordMessages(stateTableReader.Key, null, RestrictionSet.GetRestrictionOptions(SecurityToken.FromThread())).Any(m => !m.Value.IsError);
		}

		[Obsolete(VersionHelper.XDoc1803Deprecated)]
		public IList<SysError> CreateSysErrorArray(IAppContext env)
		{
			return null;
		}

		/// <summary>
		/// This method determines if a field of a record is mandatory
		/// </summary>
		/// <param name="env"></param>
		/// <param name="fId"></param>
		/// <param name="defNo"></param>
		/// <returns>if this field is mandatory</returns>
		public bool IsMandatory(IAppContext env, int fId, int defNo)
		{
			var findField = DefUtils.Field(defNo, fId);
			// An unknown def number or field id yields false rather than an error.
			return findField != null && findField.IsMandatory;
		}
	}
}
