using System.Collections.Generic;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables;

namespace CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly
{
	// Member that names StateTableKey: it comes in with that class.
	public partial interface IReaderState<out TPayload>
	{
		IEnumerable<StateTableKey> ScAffectedKeys { get; set; }
	}
}
