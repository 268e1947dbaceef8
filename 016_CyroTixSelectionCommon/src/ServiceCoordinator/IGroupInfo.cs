using System.Collections.ObjectModel;

namespace CyroTix.Selection.Common.ServiceCoordinator
{
	/// <summary>A tree node that holds favourites and subgroups.</summary>
	public interface IGroupInfo
	{
		ObservableCollection<IInfo> Children { get; set; }
	}
}
