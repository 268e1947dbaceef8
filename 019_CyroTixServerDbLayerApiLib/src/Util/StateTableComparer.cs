/*
 * Orders records by a list of fields compared one after another until one differs. Text fields use
 * an injected string comparer, and other fields use each field's own ValueComparer. Null records
 * sort after all non-null ones.
 */
using System.Collections.Generic;
using ZalroNor.Context;
using CyroTix.DefLib.Access.Db;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly;
using CyroTix.Vfm.Common.StateTables;

namespace CyroTix.Server.DbLayer.Api.Lib.Util
{
	public class StateTableComparer : IComparer<IRecord>
	{
		private readonly IAppContext _env;
		private readonly IList<Field> _fields;
		private readonly IComparer<string> _stringFieldComparer;

		public StateTableComparer(IAppContext env, IList<Field> fields, IComparer<string> stringFieldComparer)
		{
			_env = env;
			_fields = fields;
			_stringFieldComparer = stringFieldComparer;
		}


		public int Compare(IRecord record1, IRecord record2)
		{
			// Nulls go last: a null record1 against a non-null record2 gives 1, and the reverse
			// gives -1.
			if (record1 == null && record2 == null)
				return 0;
			if (record1 == null)
				return 1;
			if (record2 == null)
				return -1;
			// Fields act as sort keys in list order. For fields Name then Age, records (A, 30) and
			// (A, 25) tie on Name, so Age's ValueComparer decides. An empty list makes every pair
			// of non-null records equal.
			foreach (var field in _fields)
			{
				// The text branch always continues or returns, so the block below runs only for
				// fields that are not text.
				if (field.IsText)
				{
					var value1 = StateTableAccess.GetFieldValue<string>(_env, field.FId, record1);
					var value2 = StateTableAccess.GetFieldValue<string>(_env, field.FId, record2);
					var comparisonResult = _stringFieldComparer.Compare(value1, value2);
					if (comparisonResult == 0) // no difference -> continue
						continue;
					return comparisonResult;
				}
				{
					var value1 = StateTableAccess.GetFieldValue<object>(_env, field.FId, record1);
					var value2 = StateTableAccess.GetFieldValue<object>(_env, field.FId, record2);
					var comparisonResult = field.ValueComparer(value1, value2);
					if (comparisonResult != 0)
						return comparisonResult;
				}
			}

			return 0;
		}
	}
}
