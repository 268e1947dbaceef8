using System;
using System.Collections.Generic;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Enum;
using CyroTix.Server.DbLayer.Api.Lib.Util;

namespace CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly
{
	/// <summary>
	/// A record of a state table as the server API hands it out (reader, template, import or export row).
	/// </summary>
	public interface IRecord
	{
	}
}
