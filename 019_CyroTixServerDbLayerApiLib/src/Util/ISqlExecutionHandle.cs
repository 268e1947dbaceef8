using System.Collections.Generic;
using CyroTix.Db.Connectionlib.RecordSet.DataSet;
using CyroTix.Db.Connectionlib.SQL;

namespace CyroTix.Server.DbLayer.Api.Lib.Util
{
	/// <summary>
	/// Runs the SQL statements of an API session, inside a transaction or directly.
	/// </summary>
	public interface ISqlExecutionHandle
	{
		List<Statement> SqlStatements { get; }
		bool ExecuteNonQuery(Statement sql, int ifTransTableNo, int ifTransDefDbObjCatTableNo);
		DataSetRecordSet ExecuteQuery(Statement sql, int ifTransDefDbObjCatTableNo, int ifTransTableNo);
		void Commit();
		void Rollback();
	}
}
