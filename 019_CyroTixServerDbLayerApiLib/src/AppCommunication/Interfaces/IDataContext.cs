namespace CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Interfaces
{
	/// <summary>
	/// Context of a client call (which session inserts or updates, options of the calling form).
	/// </summary>
	public interface IDataContext
	{
		string UpdateSessionId { get; }
		string InsertSessionId { get; }
		object GetOptionValue(string optionId, int defNo);
	}
}
