/*
 * Builds the template for a new double-sided trans record that hangs off two parent records. The
 * second constructor derives the key GUID and writes it into the UniqueId field. Each parent that
 * is itself a StateTableObjCatTemplate is kept by reference. For any other parent, its mandant id,
 * table number, unique id and objcat id are copied into ParentDefinition, reading through the
 * session and change range found in the app context. UTrans child templates are gathered in a
 * lock-guarded list, and UTranses returns them as a snapshot array.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using ZalroNor.Context;
using CyroTix.DefLib.Access.Db;
using CyroTix.DefLib.Access.Db.Impl;
using CyroTix.DefLib.Common.Enum;
using CyroTix.Framework;
using CyroTix.Framework.Session;
using CyroTix.Server.DbLayer.Api.Lib.Util;
using CyroTix.Toolkit.Consts;
using CyroTix.Toolkit.Session;

namespace CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly
{
	/// @AppAPI
	[Serializable]
	public sealed class StateTableTransTemplate : StateTableTemplate
	{
		/// @AppAPI
		public StateTableTransTemplate(DefDb defDb, DefDbObjCat defDbParent, Guid? guid = null)
			: base(defDb, defDbParent, guid) { }

		/// @AppAPI
		public StateTableTransTemplate(DefDb defDb, [CanBeNull] IRecord parent, [CanBeNull] IRecord secondParent, IAppContext env, Guid? guid = null)
		{
			// A null or empty guid is replaced by a fresh one. For example, guid = Guid.Empty
			// yields Guid.NewGuid(), so neither the key nor the UniqueId field ends up holding the
			// empty GUID.
			var ukey = guid.HasValue && guid.Value != Guid.Empty ? guid.Value : Guid.NewGuid();
			Key = new StateTableKey(defDb, parent.Key.DefDb() as DefDbObjCat, ukey);
			// The same ukey goes into the UniqueId field so that the key and the stored field
			// value agree.
			SetValueImplicit(null, null,
				new FieldValue(defDb.FieldsFId(FKenns.UniqueId), ukey));

			// A parent that is still a template is referenced directly, which makes the copy block
			// below skip that side.
			if (parent is StateTableObjCatTemplate template)
				ParentObject = template;

			if (secondParent is StateTableObjCatTemplate stateTable)
				SecondParentObject = stateTable;

			// Session and change range are looked up in the context under the rule argument names,
			// and are used only to read the parents' mandant and objcat ids.
			var session = env.Find<IApiSession>(RuleArgNames.Session);
			var cr = env.Find<ChangeRangeAdapter>(RuleArgNames.ChangeRange);
			var parentObjcatIdField = parent.Key.DefDb().FieldsFId(FKenns.ObjCatId);
			var secondDefDbObjcatIdField = secondParent.Key.DefDb().FieldsFId(FKenns.ObjCatId);

			ParentDefinition = new DoubledSidedTransParentDefinition();

			// The unprefixed fields describe the first parent and the X-prefixed fields the
			// second; each side is filled only when its parent is not a template.
			if (ParentObject == null)
			{
				ParentDefinition.MandantId = parent.GetMandantId(null, session);
				ParentDefinition.DefDbTableNo = parent.Key.DefDbTableNo;
				ParentDefinition.UniqueId = parent.Key.UniqueId;
				ParentDefinition.ObjCatId = parent.Value<string>(cr, parentObjcatIdField, session);
			}

			if (SecondParentObject == null)
			{
				ParentDefinition.XMandantId = secondParent.GetMandantId(null, session);
				ParentDefinition.XDefDbTableNo = secondParent.Key.DefDbTableNo;
				ParentDefinition.XUniqueId = secondParent.Key.UniqueId;
				ParentDefinition.XObjectId = secondParent.Value<string>(cr, secondDefDbObjcatIdField, session);
			}

			IsDoubleSideTrans = true;
		}

		/// @AppAPI
		public StateTableObjCatTemplate ParentObject { get; set; }

		/// @AppAPI
		public StateTableObjCatTemplate SecondParentObject { get; set; }
		/// @AppAPI
		public DoubledSidedTransParentDefinition ParentDefinition { get; set; }

		/// <summary>
		/// Every access to the list locks the list itself, and UTranses hands out a copy, so
		/// callers can iterate while others add or remove.
		/// </summary>
		private readonly List<StateTableUTransTemplate> _utranses = new List<StateTableUTransTemplate>();
		/// @AppAPI
		public StateTableUTransTemplate[] UTranses
		{
			get { lock (_utranses) { return _utranses.ToArray(); } }
		}

		/// @AppAPI
		public bool IsDoubleSideTrans { get; private set; }

		/// @AppAPI
		public void AddUTrans(StateTableUTransTemplate transTemplate)
		{ lock (_utranses) { _utranses.Add(transTemplate); } }

		/// @AppAPI
		public void RemoveUTrans(StateTableUTransTemplate transTemplate)
		{ lock (_utranses) { _utranses.Remove(transTemplate); } }
	}
}
