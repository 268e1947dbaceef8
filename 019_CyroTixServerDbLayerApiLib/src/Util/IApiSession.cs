using System;
using System.Collections.Generic;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Interfaces;
using CyroTix.Toolkit.Exceptions;

namespace CyroTix.Server.DbLayer.Api.Lib.Util
{
	/// <summary>
	/// Context transaction of the server API: carries the state (changed records, SQL handle, errors)
	/// across the calls of one client request.
	/// </summary>
	public partial interface IApiSession
	{
		/// <summary>Key of the session in the ApiSessionCache.</summary>
		Guid Id { get; }
		bool AllowSave { get; }
		ISqlExecutionHandle SqlExecutionHandle { get; set; }
		List<SysError> Exceptions { get; }
		IDataContext DataContext { get; }

		void Abort(string message);
	}
}
