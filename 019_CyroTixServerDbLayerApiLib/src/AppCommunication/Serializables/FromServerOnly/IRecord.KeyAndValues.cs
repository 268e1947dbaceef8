using System;
using CyroTix.DefLib.Access.Db;
using CyroTix.Server.DbLayer.Api.Lib.Util;
using CyroTix.Toolkit.Session;

namespace CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly
{
	// Members that name the change range, the key and the session: they come in with those classes.
	public partial interface IRecord
	{
		/// <summary>Key (mandant, table, unique id) of the record.</summary>
		StateTableKey Key { get; }
		int GetMandantId(ChangeRangeAdapter changeRange, IApiSession session);
		DateTime GetTimeStamp(ChangeRangeAdapter changeRange, IApiSession session);
		void SetValueImplicit(ChangeRangeAdapter changeRange, IApiSession session, params FieldValue[] values);
		T Value<T>(ChangeRangeAdapter cr, IField field, IApiSession session = null, RestrictionSet restrictionOptions = null) where T : class;
		T ValueBefore<T>(ChangeRangeAdapter cr, IField field, IApiSession session, RestrictionSet restrictionOptions = null) where T : class;
		/// <summary>Current value of a value-type field, null when the field has no value (as the readers' ValueType).</summary>
		T? ValueType<T>(ChangeRangeAdapter cr, IField field, IApiSession session) where T : struct => (T?)Value<object>(cr, field, session);
	}
}
