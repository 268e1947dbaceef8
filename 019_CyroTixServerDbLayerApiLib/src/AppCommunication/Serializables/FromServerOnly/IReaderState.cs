using System.Collections.Generic;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Enum;
using CyroTix.Toolkit.Exceptions;

namespace CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly
{
	/// <summary>
	/// Result of a server API call: outcome, payload, the records it touched and its errors.
	/// </summary>
	public partial interface IReaderState<out TPayload>
	{
		ApiCallResult Result { get; }
		TPayload Payload { get; }
		List<IRecord> Records { get; }
		List<SysError> Errors { get; }
	}
}
