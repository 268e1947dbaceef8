/*
 * Holds pending per-record field changes, check messages, deletions and data options for a change
 * range, and writes them into the records on commit. Changes live in ModifiedRecordsCollection
 * under a GlobalKey built from the record key, and AddMessage, TryGetValue and Commit all look
 * entries up that way. Mirroring trans readers are first redirected to their MainSide, with field
 * ids mapped to the main side's fields. The field checks report problems as FieldCheckMessage
 * entries through AddMessage rather than by throwing. Clear and ClearWithDbOldValues reset this
 * shared state to different depths.
 */
using CyroTix.Db.Connectionlib.SQL;
using CyroTix.DefLib.Access.Db;
using CyroTix.DefLib.Access.Db.Impl;
using CyroTix.DefLib.Access.Db.Reader;
using CyroTix.DefLib.Common.Enum;
using CyroTix.Framework.Currency;
using CyroTix.Framework.Extension;
using CyroTix.Framework.Session;
using CyroTix.MultiLang;
using CyroTix.Server.Configuration.Lib.Util;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Api;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Enum;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly;
using CyroTix.Server.DbLayer.Api.Lib.Util;
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Server.Network.Lib.Extensions;
using CyroTix.Toolkit.DebugViewModels;
using CyroTix.Toolkit.Extension;
using CyroTix.Toolkit.Serialization;
using CyroTix.Toolkit.Session;
using CyroTix.Toolkit.Util;
using CyroTix.Toolkit.Util.Performance;
using CyroTix.Vfm.Common.StateTables;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.Serialization;
using StateTableReader = CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly.StateTableReader;
using StateTableTransReader = CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly.StateTableTransReader;

namespace CyroTix.Server.DbLayer.Api.Lib.AppCommunication
{
	public abstract partial class ChangeRangeAdapter :
		IDisposable, ISerializable, IDebugValue, ISyncWithWebClient, IChangeRange, IDeserializationCallback
	{
		#region IS VISIBLE FIELD CHANGE

		/// <summary>
		/// Returns true as soon as one pending modification belongs to a non-virtual field,
		/// scanning only the given record or every record when record is null. With no
		/// modifications it returns false. Each field is looked up by the modification's own table
		/// number and field id.
		/// </summary>
		public bool IsVisibleFieldChanged(IRecord record = null)
		{
			foreach (var modContainer in ModifiedRecordsCollection.ModificationContainers.Values)
			{
				if (record == null || modContainer.Record.Equals(record))
				{
					foreach (var mod in modContainer.Modifications)
					{
						Field field = DefUtils.Field(mod.Value.DefDbTableNo, mod.Value.FId);
						if (!field.IsVirtual)
							return true;
					}
				}
			}

			return false;
		}

		#endregion

		#region METH

		/// <summary>
		/// A record with no pending changes gets a new container, also registered in UTransCache,
		/// so a message alone makes the record count as modified. An existing error is never
		/// replaced, and an existing non-error is replaced only by an error. Example: warning then
		/// error keeps the error, error then warning keeps the error, warning then warning keeps
		/// the first warning.
		/// </summary>
		public virtual ChangeContainer AddMessage(IRecord record, int fId, FieldCheckMessage message)
		{
			CheckAccess();

			GlobalKey gk;
			ChangeContainer cc;

			// Same key form used by TryGetValue and Commit, so all three find the same container.
			gk = new GlobalKey(record.Key);

			if (!ModifiedRecordsCollection.ModificationContainers.TryGetValue(gk, out cc))
			{
				cc = new ChangeContainer(record);

				ModifiedRecordsCollection.Add(gk, cc, record);

				UTransCache.Add(this, record);
			}

			if (cc.Messages == null)
				cc.Messages = new Dictionary<int, FieldCheckMessage>();

			if (cc.Messages.ContainsKey(fId))
			{
				if (cc.Messages[fId].IsError)
					return cc; //keine ERRORA entfernen
				if (!message.IsError) //sonst von warnung zu gültig
					return cc;
			}

			cc.Messages[fId] = message;
			return cc;
		}

		/// <summary>
		/// Releases held locks, detaches each record without unlocking, then snapshots Records
		/// after that loop. Modifications, the UTrans cache, deletions and save errors are dropped.
		/// DbOldValues, DataOptions and FieldChangeHistory survive, unlike in ClearWithDbOldValues.
		/// </summary>
		public virtual StateTableReader[] Clear()
		{
			if (LockObtained)
				ClearLocks();

			foreach (var tableReceiver in Records)
				RemoveWithoutUnlock(tableReceiver);

			StateTableReader[] array = Records.ToArray();

			ModifiedRecordsCollection.Clear();
			UTransCache.Clear();
			_deletionContainers.Clear();
			SaveErrors.Clear();

			return array;
		}

		/// <summary>
		/// Same steps as Clear, and also empties DbOldValues, DataOptions and FieldChangeHistory,
		/// leaving no per-record state.
		/// </summary>
		public virtual StateTableReader[] ClearWithDbOldValues()
		{
			if (LockObtained)
				ClearLocks();

			foreach (var tableReceiver in Records)
				RemoveWithoutUnlock(tableReceiver);

			StateTableReader[] array = Records.ToArray();

			ModifiedRecordsCollection.Clear();
			UTransCache.Clear();
			_deletionContainers.Clear();
			SaveErrors.Clear();
			DbOldValues.Clear();
			DataOptions.Clear();
			FieldChangeHistory.Clear();

			return array;
		}

		#endregion

		#region EQUALS

		/// <summary>
		/// Identity rests on InstanceId alone, so two adapters with the same id are equal whatever
		/// changes they hold. Null and non-adapter objects give false.
		/// </summary>
		public override bool Equals(object obj)
		{
			var changeRangeAdapter = obj as ChangeRangeAdapter;
			if (changeRangeAdapter == null)
			{
				return false;
			}
			return InstanceId.Equals(changeRangeAdapter.InstanceId);
		}

		public static bool operator ==(ChangeRangeAdapter cr1, ChangeRangeAdapter cr2)
		{
			// The casts to object keep the null checks from calling this operator again.
			if ((object) cr1 == null)
				return ((object) cr2 == null);
			return cr1.Equals(cr2);
		}

		public static bool operator !=(ChangeRangeAdapter cr1, ChangeRangeAdapter cr2)
		{
			return !(cr1 == cr2);
		}

		public override int GetHashCode()
		{
			return _instanceId.GetHashCode();
		}

		/// <summary>
		/// With force false this is plain identity. With force true the contents are compared:
		/// equal container and deletion counts, every key present in other, equal modification
		/// counts, and equal values per field id. Deletions are compared by key only, and messages
		/// are not compared at all.
		/// </summary>
		public bool Equals(ChangeRangeAdapter other, bool force)
		{
			if (!force)
				return Equals(other);

			if (ModifiedRecordsCollection.ModificationContainers.Count !=
			    other.ModifiedRecordsCollection.ModificationContainers.Count)
				return false;

			if (_deletionContainers.Count != other._deletionContainers.Count)
				return false;

			foreach (KeyValuePair<GlobalKey, ChangeContainer> pair in ModifiedRecordsCollection.ModificationContainers)
			{
				ChangeContainer otherContainerToThisKey;
				if (!other.ModifiedRecordsCollection.ModificationContainers.TryGetValue(pair.Key,
					out otherContainerToThisKey))
					return false;

				ChangeContainer thisContainer = pair.Value;

				if (otherContainerToThisKey.Modifications.Count != thisContainer.Modifications.Count)
					return false;

				foreach (var mod in otherContainerToThisKey.Modifications)
				{
					// FirstOrDefault on a dictionary yields a default pair with a null Value when
					// no key matches, so null here means the field id is absent.
					var otherMod = thisContainer.Modifications.FirstOrDefault(m => m.Key == mod.Key);
					if (otherMod.Value == null)
						return false;

					if (!otherMod.Value.Equals(mod.Value))
						return false;
				}
			}

			foreach (var delPair in _deletionContainers)
			{
				if (!other._deletionContainers.ContainsKey(delPair.Key))
					return false;
			}

			return true;
		}

		#endregion

		/// <summary>
		/// For a mirroring trans, each passed FieldValue is rewritten in place to the unmirrored
		/// trans table and its main-side field id, and the main side becomes the target. Each value
		/// is then paired with the record's value before the change and handed to Sync together.
		/// </summary>
		public virtual void SetValueImplicit(StateTableReader record, IApiSession session,
			params FieldValue[] values)
		{
			var trans = record as StateTableTransReader;
			if (trans != null && trans.KeyDefDb.IsMirroringTrans)
			{
				foreach (FieldValue v in values)
				{
					v.DefDbTableNo = (record.Key.DefDb() as DefDbTrans).UnmirroredTrans.TableNo;
					v.FId = (record.Key.DefDb() as DefDbTrans).MainFieldsFId((FKenns) v.FId).FId;
				}

				record = trans.MainSide;
			}

			var fieldValueWithBeforeValues = new List<FieldValueWithBeforeValue>();

			for (int i = 0; i < values.Length; i++)
			{
				var valueBefore = record.ValueBefore<object>(null, record.Key.DefDb().FieldsFId(values[i].FId), session);

				fieldValueWithBeforeValues.Add(new FieldValueWithBeforeValue(0, values[i], valueBefore));
			}

			Sync(record, fieldValueWithBeforeValues, session);
		}

		#region TRY GET

		/// <summary>
		/// Looks in modified records first, then in deletions. It also returns false when a record
		/// is found but is not of type T.
		/// </summary>
		public bool TryGetRecord<T>(GlobalKey globalKey, out T record) where T : class
		{
			ChangeContainer cc;
			if (ModifiedRecordsCollection.ModificationContainers.TryGetValue(globalKey, out cc))
			{
				record = cc.Record as T;
				return record != null;
			}

			DeletionContainer dc;
			if (_deletionContainers.TryGetValue(globalKey, out dc))
			{
				record = dc.Record as T;
				return record != null;
			}

			record = default(T);
			return false;
		}

		/// <summary>
		/// Unlike TryGetRecord, deleted records are not searched.
		/// </summary>
		public bool TryGetModifiedRecord<T>(GlobalKey globalKey, out T record) where T : class
		{
			ChangeContainer cc;
			if (!ModifiedRecordsCollection.ModificationContainers.TryGetValue(globalKey, out cc))
			{
				record = default(T);
				return false;
			}

			record = cc.Record as T;
			return record != null;
		}

		/// <summary>
		/// On a mirroring trans the field id is mapped to the main side. A field with no main-side
		/// counterpart gives false and a null value before any lookup.
		/// </summary>
		public bool TryGetValue(StateTableReader record, FKenns fId, out FieldValueWithBeforeValue value)
		{
			var trans = record as StateTableTransReader;
			if (trans != null && trans.KeyDefDb.IsMirroringTrans)
			{
				record = trans.MainSide;
				var keyField = ((DefDbTrans) record.Key.DefDb()).MainFieldsFId(fId);
				if (keyField == null)
				{
					value = null;
					return false;
				}

				fId = (FKenns) keyField.FId;
			}

			value = null;
			GlobalKey globalKey;
			ChangeContainer container;

			globalKey = new GlobalKey(record.Key);

			if (!ModifiedRecordsCollection.ModificationContainers.TryGetValue(globalKey, out container))
				return false;

			if (!container.Modifications.TryGetValue((int) fId, out value))
				return false;

			return true;
		}

		/// <summary>
		/// Same as the FKenns overload, but the mapped IField replaces the one passed in.
		/// </summary>
		public bool TryGetValue(StateTableReader record, IField field, out FieldValueWithBeforeValue value)
		{
			var trans = record as StateTableTransReader;
			if (trans != null && trans.KeyDefDb.IsMirroringTrans)
			{
				record = trans.MainSide;
				field = ((DefDbTrans) record.Key.DefDb()).MainFieldsFId((FKenns) field.FId);
				if (field == null)
				{
					value = null;
					return false;
				}
			}

			value = null;
			GlobalKey globalKey;
			ChangeContainer container;

			globalKey = new GlobalKey(record.Key);

			if (!ModifiedRecordsCollection.ModificationContainers.TryGetValue(globalKey, out container))
				return false;

			if (!container.Modifications.TryGetValue(field.FId, out value))
				return false;

			return true;
		}

		#endregion

		#region COMMIT

		/// <summary>
		/// Searches the table for another row with the same value, or NULL when value is null, and
		/// the same mandator id. The unique-id inequality keeps checkRecord from matching itself.
		/// The value column is named by the field's own table, while mandator and unique id use
		/// tableNo. Any hit adds a MustBeUnique error on the field.
		/// </summary>
		private void SetDuplicateValueMessage(IApiSession session, object value, IField field, int tableNo,
			StateTableReader checkRecord, RestrictionSet mandantRestricts)
		{
			string innerSql = string.Format(
					value == null
						? "#ColumnName({0},{1})# IS NULL AND #ColumnName({2},{3})# = #ColumnValue({2},{3}, @mandatorid)# AND #ColumnName({4},{5})# != #ColumnValue({4},{5}, @uniqueid)#"
						: "#ColumnName({0},{1})# = #ColumnValue({0},{1}, @cvvalue)# AND #ColumnName({2},{3})# = #ColumnValue({2},{3}, @mandatorid)# AND #ColumnName({4},{5})# != #ColumnValue({4},{5}, @uniqueid)#",
					field.Table.TableNo, field.FId, tableNo, (int) FKenns.MandatorId, tableNo, (int) FKenns.UniqueId);

			var filter = CallableFactory.Call<IFilterApi>();
			var first = filter.InternalRetrieveFirst(tableNo, -1, innerSql, new SqlArgSet
				{
					new SqlArg("cvvalue", value),
					new SqlArg("mandatorid", checkRecord.GetMandantId(null, session)),
					new SqlArg("uniqueid", checkRecord.Key.UniqueId)
				},
				null, session, mandantRestricts, true);

			if (first != null)
			{
				AddMessage(checkRecord, field.FId, new FieldCheckMessage(
					true,
					FieldCheckMessage.MustBeUnique,
					field,
					LangHelper.T(
						"7534#Der Wert in diesem Feld wird bereits verwendet, muss aber eindeutig sein. Tabelle: {0} Feld-Id: {1}",
						tableNo, field.FId),
					null
				));
			}
		}

		/// <summary>
		/// A pending change takes precedence over the stored value, and the value used is returned
		/// to the caller. When Cards.NoCheckMandatoryFields is set, records that are not newly
		/// created skip the check. The primary key is exempt because the database fills it.
		/// </summary>
		private object CheckFilledMandatoryFields(IApiSession session, StateTableReader checkRecord, Field field, DefDb defDb)
		{
			object value;
			FieldValueWithBeforeValue changedValue;

			if (TryGetValue(checkRecord, field, out changedValue))
				value = changedValue.Value;
			else
				value = checkRecord.Value<object>(this, field, session);

			if (SvoAccessManager.Instance()[0].BoolEntry("Cards.NoCheckMandatoryFields"))
			{
				if (!IsRecordCreated(checkRecord))
				{
					return value;
				}
			}
			
			// The automatic counter (Z) is filled by the database when a new record is inserted.
			if (field.IsMandatory && field.FId != (int) FKenns.PrimaryKey)
			{
				if (!field.IsFilled(value))
				{
					AddMessage(checkRecord, field.FId, new FieldCheckMessage(
						true,
						10012,
						field,
						LangHelper.T("1820#Pflichtfeld nicht gefüllt: ") + field.Name + " (" + defDb.Name + ")",
						null));

					// A currency field in a currency other than the active one also flags the
					// active-currency counterpart. A message whose Head("#") is "9845" marks that
					// this was already done, so repeated checks add it once.
					if (field.FieldType == FieldType.Currency)
					{
						var ralvaRel = field.GetCurrencyFromFId();
						if (SecurityToken.FromThread().ActiveCurrency != ralvaRel)
						{
							var otherCurrencyFId = field.GetCurrencyFId(SecurityToken.FromThread().ActiveCurrency);

							var fId = checkRecord.Key.DefDb().FieldsFId(otherCurrencyFId);
							if (FieldMessages(checkRecord.Key, fId.FId)?.Values?.FirstOrDefault(msg =>
									    msg?.Head("#") == "9845") == null)
								AddMessage(checkRecord, fId.FId,
									new FieldCheckMessage(
										true,
										10012,
										fId,
										LangHelper.T("9845#Nicht alle Fremdwährungen sind gefüllt: ") +
										fId.Name + " (" + defDb.Name + ")",
										null));
						}
					}
				}
			}

			return value;
		}

		/// <summary>
		/// Only filled catalog-mandatory fields are considered. isChanged holds only when the
		/// pending change targets this record's table. With Cards.NoCheckCatalogMandatoryFields
		/// set, the check runs only for created records whose field changed.
		/// </summary>
		private void CheckFilledCatalogMandatoryFields(IApiSession session, Field field, object value,
			Dictionary<int, FieldValueWithBeforeValue> mods, DefDb defDb, IRecord checkRecord,
			ICollection<NonExistingCatalogFId> mandatoryFields)
		{
			if (!field.IsMandatoryCatalog || !field.IsFilled(value))
				return;

			var isChanged = false;
			FieldValueWithBeforeValue eChangedValue;
			if (mods != null && mods.TryGetValue(field.FId, out eChangedValue))
			{
				if (eChangedValue.DefDbTableNo == defDb.TableNo)
				{
					isChanged = true;
				}
			}

			if (SvoAccessManager.Instance()[0].BoolEntry("Cards.NoCheckCatalogMandatoryFields"))
			{
				if (!IsRecordCreated(checkRecord) || !isChanged)
				{
					return;
				}
			}

			if (field.Catalog == null)
				return;

			Field pkField = field.Catalog.CatalogPkField;

			// A language variant of a multilingual field is matched against the catalog primary
			// key field of the same language, not the core one.
			if (field.IsMultiLang && field.FId != field.CoreFId)
			{
				string lang = LHLang.GetLangNo(LangHelper.GetLangFromFId(field.FId, field.CoreFId));
				pkField = field.Catalog.FieldsFId(pkField.GetLangFId(lang));
			}

			if (pkField == null)
				return;

			var isValueExistingInCatalog = 0;
			var catalogTableNo = field.Catalog.TableNo;
			// Only catalog records pending in this change range are searched. One match is enough,
			// and values not found there are added to mandatoryFields rather than reported as
			// messages.
			foreach (var rec in ModifiedRecordsCollection.ModifiedRecords)
			{
				if (rec.Key.DefDbTableNo == catalogTableNo &&
				    pkField.ValueEquals(rec.Value<object>(this, pkField, session), value))
				{
					isValueExistingInCatalog++;

					//reicht, wenn dieser Wert existiert
					break;
				}
			}

			if (isValueExistingInCatalog > 0)
				return;


			if (isValueExistingInCatalog == 0)
			{
				mandatoryFields.Add(new NonExistingCatalogFId
				{
					FId = field.FId,
					PkFId = pkField.FId,
					TableNo = field.Catalog.TableNo,
					Value = value
				});
			}
		}

		/// <summary>
		/// Field ids unknown for the record's table are ignored. IsValueCompliant may convert value
		/// by ref. Either a false result or any exception from the check ends in the same
		/// WrongUserEntry error, with the exception text as detail.
		/// </summary>
		private void CheckUserEntry(StateTableReader record, int fId, object value)
		{
			Field field = DefUtils.Field(record.Key.DefDbTableNo, fId);
			if (field == null)
				return;

			try
			{
				if (!field.IsValueCompliant(ref value))
					throw new TypeComplianceException(field, value);
			}
			catch (Exception e)
			{
				string msg = LangHelper.T("6574#Feld von Typ {0} ist nicht kompatibel mit dem Wert {1}", field.FieldType,
					value);

				AddMessage(record, field.FId, new FieldCheckMessage(true,
					FieldCheckMessage.WrongUserEntry, field, msg, e.Message));
			}
		}

		/// <summary>
		/// Runs only on the server. Pending values are built per field id, skipping ids with no
		/// language field, then written into the record's db values, and the modification is
		/// removed. A container with no modifications returns at once, with no UTrans step. A
		/// UTrans record is then turned into its trans form, and the loop commits that too. Because
		/// rec is ref, the caller ends up holding the last reader. Example: a UTrans with changes
		/// is committed and converted to trans T, then T's changes are committed and the call
		/// returns with rec set to T.
		/// </summary>
		public virtual void Commit(ref StateTableReader rec, IApiSession session, bool updateOldDbValues,
			RestrictionSet restrictionOptions)
		{
			while (true)
			{
				if (rec is StateTableTransReader trans && trans.KeyDefDb.IsMirroringTrans)
					rec = trans.MainSide;

				if (CallableFactory.IsClient)
					throw new InvalidOperationException("Darf nur der Server");

				GlobalKey globalKey;
				ChangeContainer cc;

				globalKey = new GlobalKey(rec.Key);

				if (ModifiedRecordsCollection.ModificationContainers.TryGetValue(globalKey, out cc))
				{
					if (cc.Modifications.Count <= 0)
						return;

					var newValues = new Dictionary<int, FieldValue>();

					foreach (var mod in cc.Modifications)
					{
						Field field = DefUtils.LangField(rec.Key.DefDbTableNo, mod.Key);
						if (field == null)
							continue;

						var newValue = new FieldValue(field, mod.Value.Value);
						newValues.Add(mod.Key, newValue);
					}

					rec.UpdateDbValues(this, newValues, updateOldDbValues);

					RemoveModification(rec);
				}

				if (rec.Type != StateTableType.UTrans)
					return;

				var lastRec = rec;
				rec = ((StateTableUTransReader) rec).AsTrans(this, session, restrictionOptions);

				// The previous UTrans reader moves to deletions if it was deleted, after rec
				// already points to the trans form.
				if (IsRecordDeleted(lastRec))
					MoveToDeletions(lastRec);
			}
		}

		#endregion

		/// <summary>
		/// With no record, the options go under the adapter-wide key (0, Guid.Empty). Keys are
		/// namespaced by package, so package 3 and key "Sort" become "3#Sort". A later call with
		/// the same key overwrites the earlier value.
		/// </summary>
		public virtual void SetOption(int packageId, string key, object value, IRecord record)
		{
			using (new AppWatch(AppCounter.DataOptionsSetTime, AppCounter.DataOptionsSetCounter))
			{
				var globalKey = record != null ? new GlobalKey(record) : new GlobalKey(0, Guid.Empty);

				Dictionary<string, object> options;
				if (!DataOptions.TryGetValue(globalKey, out options))
				{
					options = new Dictionary<string, object>();
					DataOptions.Add(globalKey, options);
				}

				key = packageId + "#" + key;

				if (options.ContainsKey(key))
					options.Remove(key);

				options.Add(key, value);
			}
		}
	}
}
