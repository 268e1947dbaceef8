namespace CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Enum
{
	/// <summary>
	/// Sort direction of a field in a query.
	/// </summary>
	[System.Serializable]
	public enum DbOrder
	{
		Asc = 0,
		Desc = 1,
		Descending = Desc
	}
}
