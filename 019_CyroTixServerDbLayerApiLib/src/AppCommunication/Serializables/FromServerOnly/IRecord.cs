using System;
using System.Collections.Generic;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Enum;
using CyroTix.Server.DbLayer.Api.Lib.Util;
using CyroTix.DefLib.Access.Db;
using CyroTix.Toolkit.Session;

namespace CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly
{
	/// <summary>
	/// A record of a state table as the server API hands it out (reader, template, import or export row).
	/// </summary>
	public interface IRecord
	{
		/// <summary>Key (mandant, table, unique id) of the record.</summary>
		StateTableKey Key { get; }
		StateTableType Type { get; }
		bool IsMirrorTrans { get; }
		DateTime GetTimeStamp(ChangeRangeAdapter changeRange, IApiSession session);
		void SetValueImplicit(ChangeRangeAdapter changeRange, IApiSession session, params FieldValue[] values);
		T Value<T>(ChangeRangeAdapter cr, IField field, IApiSession session, RestrictionSet restrictionOptions = null) where T : class;
		T ValueBefore<T>(ChangeRangeAdapter cr, IField field, IApiSession session, RestrictionSet restrictionOptions = null) where T : class;
	}
}
