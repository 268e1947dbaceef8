/*
 * Reads and writes UTrans state-table records, which link a child trans (with its objcat parent)
 * to an otrans (with its own parent). Most read methods dispatch on the field kind. A UTransField
 * is served, according to its Origin, from the child trans's parent, from the child trans or from
 * this record. A DrawnField is served from the change-range entry of the child trans or from the
 * child trans's database value. All other fields go to the base reader. AsTrans resolves the child
 * trans and caches it, GetParent caches that trans's parent, and TimeStamp reads return the later
 * of the child trans's and this record's timestamps.
 */
using System;
using System.Diagnostics;
using System.Runtime.Serialization;
using JetBrains.Annotations;
using CyroTix.DefLib.Access;
using CyroTix.DefLib.Access.Db;
using CyroTix.DefLib.Access.Db.Impl;
using CyroTix.DefLib.Common.Enum;
using CyroTix.Framework;
using CyroTix.Framework.Logging;
using CyroTix.Framework.Session;
using CyroTix.MultiLang;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Enum;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly.Data;
using CyroTix.Server.DbLayer.Api.Lib.Util;
using CyroTix.Toolkit.Session;
using CyroTix.Toolkit.Util.Performance;

namespace CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly
{
	/// @AppAPI
	[Serializable]
	[DebuggerDisplay("[StateTableUTransReader(Key={Key})]")]
	public sealed class StateTableUTransReader : StateTableReader
	{
		#region ### Stuff ###
		/// @AppAPI
		internal StateTableUTransReader(SerializationInfo info, StreamingContext context)
			: base(info, context, key => new StateTableUTransData(info.GetValue(nameof(Key), typeof(StateTableKey)) as StateTableKey)) { }

		/// <summary>
		/// CreateForImport
		/// </summary>
		public StateTableUTransReader(StateTableUTransData utransData) : base(utransData)
		{
			// The data starts out empty so that the import constructor below can fill in every
			// link field itself.
			Data.InitEmpty();
		}

		/// <summary>
		/// CreateForImport
		/// </summary>
		public StateTableUTransReader(int utransTblNo, Guid g, int childTransTblNo, Guid childTransGuid,
			int childParentTblNo, Guid childParentGuid, int childTransMandantId, int sortOrder, int otransTblNo,
			Guid otransGuid, int otransParentTblNo, Guid otransParentGuid, int otransMandantId, DateTime timeStamp, DateTime crTimeStamp,
			string outdoor, RestrictionSet restricts)
			: this(StateTableManager.Instance().Get(CreateKey(g, childTransGuid, utransTblNo, restricts), key => new StateTableUTransData(key)) as StateTableUTransData) 
		{
			// The key is built from g and utransTblNo; these guards require the link's own GUID
			// and table number to differ from those of its child trans.
			Guard.NotEqual(nameof(g) + " and " + nameof(childTransGuid) + " may never be equal", g, childTransGuid);
			Guard.NotEqual(nameof(utransTblNo) + " may never be equal to the " + nameof(childTransTblNo), utransTblNo, childTransTblNo);
			// The child and otrans tables must be trans tables, both parent tables must be objcat
			// tables, and the child parent table must be the parent of the child trans table.
			DefGuard.IsTrans("ChildTransTblNo should be a trans table", childTransTblNo);
			DefGuard.IsTrans(nameof(otransTblNo) + " should be a trans table", otransTblNo);
			DefGuard.IsObjCat(nameof(otransParentTblNo) + " should be a objcat table", otransParentTblNo);
			DefGuard.IsObjCat(nameof(childParentTblNo) + " should be a objcat table", childParentTblNo);
			DefGuard.IsTransParent(nameof(childParentTblNo) + " should be the parent of " + nameof(childTransTblNo), childParentTblNo, childTransTblNo);
			DefGuard.IsTransParent(nameof(childParentTblNo) + " should be the parent of " + nameof(childTransTblNo), childParentTblNo, childTransTblNo);
			
			// These link fields are the ones that AsTrans, GetOTrans, GetParent and
			// GetParentDefDbTableNo later read back.
			Data.SetFieldValue((int)FKenns.UniqueId, g);
			Data.SetFieldValue((int)FKenns.ChildTransGuid, childTransGuid);
			Data.SetFieldValue((int)FKenns.ChildTransMandatorId, childTransMandantId);
			Data.SetFieldValue((int)FKenns.ChildTransParentGuid, childParentGuid);
			Data.SetFieldValue((int)FKenns.ChildTransParentTableNo, childParentTblNo);
			Data.SetFieldValue((int)FKenns.UtransSortOrder, sortOrder);
			Data.SetFieldValue((int)FKenns.ChildTransTableNo, childTransTblNo);
			Data.SetFieldValue((int)FKenns.OtransGuid, otransGuid);
			Data.SetFieldValue((int)FKenns.OtransMandatorId, otransMandantId);
			Data.SetFieldValue((int)FKenns.OtransParentGuid, otransParentGuid);
			Data.SetFieldValue((int)FKenns.OtransParentTableNo, otransParentTblNo);
			Data.SetFieldValue((int)FKenns.OtransTableNo, otransTblNo);
			Data.SetFieldValue((int)FKenns.TimeStamp, timeStamp);
			Data.SetFieldValue((int)FKenns.CrTimeStamp, crTimeStamp);
			Data.SetFieldValue((int)FKenns.OutdoorSign, outdoor);
		}
		#endregion

		#region ### public ###

		/// @AppAPI
		[NotNull]
		internal new StateTableUTransData Data => (StateTableUTransData)_data;

		/// @AppAPI
		public override bool IsGlobal(ChangeRangeAdapter changeRange, IApiSession session)
		{
			// Globality is taken from the child trans record.
			var trans = AsTrans(changeRange, session);
			return trans.IsGlobal(changeRange, session);
		}

		/// @AppAPI
		public StateTableObjCatReader ChildTransParent { get; private set; }

		/// @AppAPI
		public override StateTableReader FieldContainer(ChangeRangeAdapter cr, IField field, IApiSession session)
		{
			// For a UTransField the container follows Origin: Child gives the child trans reader,
			// Parent gives null, and Link or any other origin gives this reader.
			if (!(field is UTransField uTransField))
				return this;

			switch (uTransField.Origin)
			{
				case UTransFieldOrigin.None:
					throw new InvalidOperationException("UTransFieldOrigin == None");
				case UTransFieldOrigin.Parent:
					return null;
				case UTransFieldOrigin.Child:
					return AsTrans(cr, session);
				default:
					return this;
			}
		}

		/// @AppAPI
		public override T ValueBefore<T>(ChangeRangeAdapter cr, IField field, IApiSession session, RestrictionSet restrictionOptions = null)
		{
			// A Parent or Child origin reads OriginField on that record, Link reads this record,
			// and an unknown origin throws.
			if (field is UTransField uTransField)
			{
				switch (uTransField.Origin)
				{
					case UTransFieldOrigin.None:
						throw new InvalidOperationException("UTransFieldOrigin == None");
					case UTransFieldOrigin.Parent:
						return GetParent(cr, session).Value<T>(cr, uTransField.OriginField, session);
					case UTransFieldOrigin.Child:
						return AsTrans(cr, session).Value<T>(cr, uTransField.OriginField, session, restrictionOptions);
					case UTransFieldOrigin.Link:
						return base.ValueBefore<T>(cr, field, session, restrictionOptions);
					default:
						throw new ArgumentOutOfRangeException();
				}
			}

			// A drawn field has a previous value only in the change-range entry of the child
			// trans; without one, default(T) is returned.
			if (field is DrawnField)
			{
				if (cr != null && cr.TryGetValue(AsTrans(cr, session), field, out var valueBefore))
				{
					return (T)valueBefore.ValueBefore;
				}
				else
				{
					// drawnFields don't have values!
					return default(T); 
				}
			}

			return base.ValueBefore<T>(cr, field, session, restrictionOptions);
		}

		/// @AppAPI
		public DateTime? ValueTimeStamp(ChangeRangeAdapter cr, IField field, IApiSession session, RestrictionSet restrictionOptions = null)
		{
			// The result is the later of the two timestamps, or whichever one exists. For example,
			// a child trans at 10:00 and this record at 10:05 yields 10:05, and if both are
			// missing the result is null.
			var ownTimeStamp = AsTrans(cr, session).ValueType<DateTime>(cr, FKenns.TimeStamp, session);
			var selfTimestamp = this.GetValue<object>(cr, field, session, restrictionOptions) as DateTime?;
			if (!ownTimeStamp.HasValue && !selfTimestamp.HasValue)
				return null;
			if (!selfTimestamp.HasValue)
				return new DateTime?(ownTimeStamp.Value);
			if (!ownTimeStamp.HasValue)
				return new DateTime?(selfTimestamp.Value);
			return new DateTime?(ownTimeStamp.Value > selfTimestamp.Value ? ownTimeStamp.Value : selfTimestamp.Value);
		}

		/// @AppAPI
		public override T Value<T>(ChangeRangeAdapter cr, IField field, IApiSession session, RestrictionSet restrictionOptions = null)
		{
			// TimeStamp reads are routed through the later-of-two rule; every other field goes
			// through GetValue.
			if (field.FId == (int)FKenns.TimeStamp)
				return this.ValueTimeStamp(cr, field, session, restrictionOptions) as T;
			return this.GetValue<T>(cr, field, session, restrictionOptions);
		}

		private T GetValue<T>(ChangeRangeAdapter cr, IField field, IApiSession session, RestrictionSet restrictionOptions) where T : class
		{
			// Only the Parent and Child origins are forwarded here; Link and any other origin fall
			// through to the checks below.
			if (field is UTransField uTransField)
			{
				switch (uTransField.Origin)
				{
					case UTransFieldOrigin.None:
						throw new InvalidOperationException("UTransFieldOrigin == None");
					case UTransFieldOrigin.Parent:
						return this.GetParent(cr, session).Value<T>(cr, uTransField.OriginField, session);
					case UTransFieldOrigin.Child:
						return this.AsTrans(cr, session).Value<T>(cr, uTransField.OriginField, session);
				}
			}

			if (!(field is DrawnField))
				return base.Value<T>(cr, field, session);

			// For a drawn field, the current value in the child trans's change-range entry wins
			// over the child trans's database value.
			CheckDrawnFields(cr, field.FId, session);

			if (cr != null && cr.TryGetValue(AsTrans(cr, session), field, out var valueBefore))
			{
				return (T)valueBefore.Value;
			}

			return AsTrans(cr, session).DbValue<T>(cr, field, session);
		}

		/// @AppAPI
		public override T DbValueBefore<T>(ChangeRangeAdapter cr, IField field, IApiSession session)
		{
			// The mapping is the same as in ValueBefore, but it reads database values.
			if (field is UTransField uTransField)
			{
				switch (uTransField.Origin)
				{
					case UTransFieldOrigin.None:
						throw new InvalidOperationException("UTransFieldOrigin == None");
					case UTransFieldOrigin.Parent:
						return GetParent(cr, session).DbValueBefore<T>(cr, uTransField.OriginField, session);
					case UTransFieldOrigin.Child:
						return AsTrans(cr, session).DbValueBefore<T>(cr, uTransField.OriginField, session);
					case UTransFieldOrigin.Link:
						return base.DbValueBefore<T>(cr, field, session);
					default:
						throw new ArgumentOutOfRangeException();
				}
			}

			return base.DbValueBefore<T>(cr, field, session);
		}

		/// @AppAPI
		public override T DbValue<T>(ChangeRangeAdapter cr, IField field, IApiSession session)
		{
			// Unlike the other readers, an unknown origin here does not throw; it reads the same
			// field from the child trans.
			if (field is UTransField uTransField)
				switch (uTransField.Origin)
				{
					case UTransFieldOrigin.None:
						throw new InvalidOperationException("UTransFieldOrigin == None");
					case UTransFieldOrigin.Parent:
						return GetParent(cr, session).DbValue<T>(cr, uTransField.OriginField, session);
					case UTransFieldOrigin.Child:
						return AsTrans(cr, session).DbValue<T>(cr, uTransField.OriginField, session);
					case UTransFieldOrigin.Link:
						return base.DbValue<T>(cr, field, session);
					default:
						return AsTrans(cr, session).DbValue<T>(cr, field, session);
				}

			return base.DbValue<T>(cr, field, session);
		}

		/// @AppAPI
		public override void SetValueImplicit(ChangeRangeAdapter changeRange, IApiSession session, params FieldValue[] values)
		{
			// Implicit writes are passed on together with the child trans reader rather than being
			// applied only to this record.
			var transReader = AsTrans(changeRange, session);
			SetValueImplicit(transReader, values);
		}

		/// @AppAPI
		public StateTableTransReader GetOTrans([NotNull] ChangeRangeAdapter changeRange, IApiSession session)
		{
			// The time spent and the number of calls are recorded in the UTrans GetOTrans
			// performance counters.
			using (new AppWatch(AppCounter.UTransGetOTransTime, AppCounter.UTransGetOTransCounter))
			{
				var g = Key.DefDb();
				var otransTblNo = ValueType<Int32>(changeRange, g.FieldsFId(FKenns.OtransTableNo), session);
				var otransGuid = ValueType<Guid>(changeRange, g.FieldsFId(FKenns.OtransGuid), session);
				// A missing otrans table number, otrans GUID or otrans parent table number yields
				// null instead of a lookup.
				if (!otransGuid.HasValue || !otransTblNo.HasValue)
					return null;
				var defdb = DefUtils.DefDb(otransTblNo.Value);
				var otransParentTblNo = ValueType<Int32>(changeRange, g.FieldsFId(FKenns.OtransParentTableNo), session);
				if (!otransParentTblNo.HasValue)
					return null;
				// If the parent table is not an objcat table, the cast yields null and the key is
				// built without a parent objcat.
				var parentObjCat = DefUtils.DefDb(otransParentTblNo.Value) as DefDbObjCat;
				var oTransRecordKey = new StateTableKey(defdb, parentObjCat, otransGuid.Value);
				return (StateTableTransReader)oTransRecordKey.Retrieve(session, null, changeRange);
			}
		}

		/// @AppAPI
		public StateTableObjCatReader GetParent([NotNull] ChangeRangeAdapter changeRange, IApiSession session)
		{
			// The child trans is required here, because the parent is always loaded through it.
			var oTrans = AsTrans(changeRange, session);
			if (oTrans == null)
				throw new Exception(MultiLang.LangHelper.T("5803#Die Child-Bewegung der Unterbewegung darf nicht null sein!"));

			// The cached parent is reused only while its UniqueId matches the ChildTransParentGuid
			// field; any mismatch reloads it from the child trans.
			if (ChildTransParent != null && ChildTransParent.Key != null)
			{
				var uniqueId = ValueType<Guid>(changeRange, (int)FKenns.ChildTransParentGuid, session);
				if (ChildTransParent.Key.UniqueId == uniqueId)
					return ChildTransParent;
			}
			
			ChildTransParent = oTrans.Parent(changeRange, session);
			if (ChildTransParent == null)
				LogWrapper.Write("unable to load ChildTransParent on: " + Key);
			return ChildTransParent;
		}

		/// @AppAPI
		public int GetParentDefDbTableNo(ChangeRangeAdapter changeRange, IApiSession session)
		{
			// A missing ChildTransParentTableNo is reported as 0.
			var g = Key.DefDb();
			var parent = ValueType<Int32>(changeRange, g.FieldsFId(FKenns.ChildTransParentTableNo), session);
			if (!parent.HasValue)
				return 0;
			return parent.Value; 
		}

		#endregion

		public StateTableReader GetObject(ChangeRangeAdapter changeRange, IApiSession session)
		{
			// Returns the otrans's parent, or null when there is no otrans.
			var oTrans = GetOTrans(changeRange, session);
			return oTrans?.Parent(changeRange, session);
		}

		/// @AppAPI
		public void SetSerienTemplate([NotNull] ChangeRangeAdapter changeRange, StateTableReader value, IApiSession session,
			RestrictionSet restrictionOptions)
		{
			// Serial templates are handled by StateTableTransReader's static helpers, with this
			// UTrans passed in as the owner.
			StateTableTransReader.SetSerienTemplate(changeRange, session, this, value, restrictionOptions);
		}

		/// @AppAPI
		public StateTableTransReader GetSerienTemplate(ChangeRangeAdapter changeRange, IApiSession session, RestrictionSet restrictionOptions = null)
		{
			return StateTableTransReader.GetSerienTemplate(changeRange, this, session, restrictionOptions);
		}

		/// <summary>
		/// This is the cached child trans for AsTrans, valid while its UniqueId equals the
		/// ChildTransGuid field.
		/// </summary>
		private StateTableTransReader _childTrans;

		/// @AppAPI
		public StateTableTransReader AsTrans(ChangeRangeAdapter cr = null, IApiSession session = null, RestrictionSet restrictionOptions = null)
		{
			using (new AppWatch(AppCounter.UTransAsTransTime, AppCounter.UTransAsTransCounter))
			{
				var def = Key.DefDb();
				// Missing values become -1 or Guid.Empty, and each missing link field is logged
				// and makes AsTrans return null.
				int parentTableNo = ValueType<Int32>(cr, def.FieldsFId((int)FKenns.ChildTransParentTableNo), session) ?? -1;
				int childTransTbl = ValueType<Int32>(cr, def.FieldsFId((int)FKenns.ChildTransTableNo), session) ?? -1;
				var childTransGuid = ValueType<Guid>(cr, def.FieldsFId((int)FKenns.ChildTransGuid), session) ?? Guid.Empty;

				if (parentTableNo == -1) {
					LogWrapper.Write("utrans parent table no is null on: " + Key);
					return null;
				}

				if (childTransTbl == -1) {
					LogWrapper.Write("child trans table no is null on: " + Key);
					return null;
				}

				if (childTransGuid == Guid.Empty) {
					LogWrapper.Write("child trans guid is empty on: " + Key);
					return null;
				}

				// The lookup order is: the StateTableManager's trans lookup, then the cached
				// reader, then a StateTableAccess query whose result replaces the cache.
				var fromChangeRange = StateTableManager.Instance().FindTrans(childTransTbl, childTransGuid);
				if (fromChangeRange != null)
					return fromChangeRange;

				if (_childTrans != null && _childTrans.Key.UniqueId == childTransGuid)
					return _childTrans;

				_childTrans = StateTableAccess.FindTransRecord(cr, session, parentTableNo, childTransTbl, childTransGuid, restrictionOptions, childTransTbl, childTransGuid);

				return _childTrans;
			}
		}
		/// @AppAPI
		public override StateTableType Type => StateTableType.UTrans;
		/// @AppAPI
		public static StateTableKey CreateKey(Guid uTransLinkUniqueId, Guid uTransUniqueId, int uTransDefDbTableNo, RestrictionSet restrictionOptions)
		{
			SecurityToken.FromThread();
			// The key carries only the UTrans table definition and the link's unique id, with no
			// parent objcat.
			return new StateTableKey(DefUtils.DefDb(uTransDefDbTableNo), null, uTransLinkUniqueId);
		}

		/// @AppAPI
		public Guid ChildTransGuid
		{
			get
			{
				// This reads the raw data field directly, without consulting the change range; any
				// non-Guid value gives Guid.Empty.
				if (Data == null)
					return Guid.Empty;
				var val = Data.GetFieldValue((int)FKenns.ChildTransGuid);
				return val is Guid ? (Guid)val : Guid.Empty;
			}
		}

		/// @AppAPI
		public int ChildTransTbl
		{
			get
			{
				if (Data == null)
					return 0;
				var val = Data.GetFieldValue((int)FKenns.ChildTransTableNo);
				// Both int and decimal values are accepted, so a stored 12m gives 12; anything
				// else, including null, gives 0.
				return val is int || val is decimal ? Convert.ToInt32(val) : 0;
			}
		}

		/// @AppAPI
		public override void SetSyncWithWebClientFlag(bool flag, ChangeRangeAdapter changeRange, IApiSession session,
			RestrictionSet restrictionOptions = null)
		{
			// When the flag actually changes, it is set on both this record's data and the child
			// trans's data, keeping the two in step.
			if (Data.SyncWithWebClient == flag)
			{
				// nothing to do. nothing has been changed!!
				return;
			}

			Data.SyncWithWebClient = flag;
			var trans = AsTrans(changeRange, session, restrictionOptions);
			trans.Data.SyncWithWebClient = flag;
		}


	}
}
