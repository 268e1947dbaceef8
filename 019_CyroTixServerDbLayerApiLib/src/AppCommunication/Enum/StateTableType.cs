namespace CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Enum
{
	/// <summary>
	/// Kind of a state table (record reader): which DefDb table kind it reads.
	/// </summary>
	[System.Serializable]
	public enum StateTableType
	{
		Undefined = 0,
		Object = 1,
		Trans = 2,
		UTrans = 3,
		Link = 4,
		Catalog = 5,
		Generic = 6,
		History = 7,
		DeleteState = 8,
		StateTableIns = Object,
		StateTableDel = Catalog,
		StateTableTrans = Trans,
		StateTableUTrans = UTrans
	}
}
