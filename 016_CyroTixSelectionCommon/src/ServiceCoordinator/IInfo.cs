namespace CyroTix.Selection.Common.ServiceCoordinator
{
	/// <summary>A node of the selection tree (favourite or group).</summary>
	public interface IInfo
	{
		string Name { get; set; }
		string IconFilename { get; set; }
		bool IsSelected { get; set; }
		bool IsExpanded { get; set; }
	}
}
