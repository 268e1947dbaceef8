namespace CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Enum
{
	/// <summary>
	/// Priority of a record lock; a higher priority may take over a lock of a lower one.
	/// </summary>
	[System.Serializable]
	public enum LockPriority
	{
		Normal = 0,
		Print = 1,
		Import = 2,
		Best = 3,
		Bestätigung = Best
	}
}
