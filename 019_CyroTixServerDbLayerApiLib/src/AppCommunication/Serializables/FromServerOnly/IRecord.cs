using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Enum;

namespace CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly
{
	/// <summary>
	/// A record of a state table as the server API hands it out (reader, template, import or export row).
	/// </summary>
	public partial interface IRecord
	{
		StateTableType Type { get; }
		bool IsMirrorTrans { get; }
	}
}
