namespace CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly
{
	/// <summary>
	/// Outcome of a server API call.
	/// </summary>
	[System.Serializable]
	public enum ApiCallResult
	{
		Success = 0,
		Error = 1,
		Invalid = 2,
		DataException = 3
	}
}
