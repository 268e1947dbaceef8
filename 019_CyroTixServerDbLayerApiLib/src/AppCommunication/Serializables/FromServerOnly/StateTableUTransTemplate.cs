/*
 * Holds a template for a new UTrans record along with optional otrans and parent records.
 * ParentTableNo prefers the parent record's table number, then asks the otrans reader for its
 * parent table, and falls back to 0. GetOTransParent returns null unless OTransRecord is a
 * StateTableTransReader.
 */
using System;
using JetBrains.Annotations;
using ZalroNor.Context;
using CyroTix.DefLib.Access;
using CyroTix.DefLib.Access.Db;
using CyroTix.Server.DbLayer.Api.Lib.Util;

namespace CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly
{
	/// @AppAPI
	[Serializable]
	public sealed class StateTableUTransTemplate : StateTableTemplate
	{
		/// @AppAPI
		public StateTableUTransTemplate(DefDb defDb, Guid? guid = null, [CanBeNull] IRecord otrans = null, [CanBeNull] IRecord parentRecord = null)
			: base(defDb, guid)
		{
			OTransRecord = otrans;
			ParentRecord = parentRecord;
		}

		/// @AppAPI
		public IRecord OTransRecord { get; set; }

		/// @AppAPI
		public IRecord ParentRecord { get; set; }

		/// @AppAPI
		public int ParentTableNo => ParentRecord?.Key?.DefDbTableNo ?? (OTransRecord as StateTableTransReader)?.GetParentTableNo(null) ?? 0;

		/// @AppAPI
		public IRecord GetOTransParent(ChangeRangeAdapter cr, IApiSession session = null)
		{
			return (OTransRecord as StateTableTransReader)?.Parent(cr, session);
		}

	}
}
