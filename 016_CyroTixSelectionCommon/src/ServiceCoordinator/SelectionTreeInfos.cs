/*
 * FavoriteInfo and GroupInfo form a tree of bindable nodes: a group holds an observable list of
 * children that may be favorites or nested groups, and most property setters raise PropertyChanged
 * so a bound tree view updates. GroupInfo's search and update methods work depth-first, handling a
 * group's direct favorite children before descending into each child group. Favorites carry a "my
 * favorite" rank, where only values above 0 count as marked, and the group methods collect, swap
 * and assign these ranks across a whole subtree. A favorite's record count starts as "?" and
 * drives the wait cursor until a real value is set. The PropertyChanged events are excluded from
 * serialization.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using CyroTix.Selection.Common.Components;

namespace CyroTix.Selection.Common.ServiceCoordinator
{
	/// <summary>Is a node in a treeview which is a Selection. Id of the selection is saved as SelId.</summary>
	[Serializable]
	public class FavoriteInfo : INotifyPropertyChanged, IInfo
	{
		[field: NonSerialized] public event PropertyChangedEventHandler PropertyChanged;

		private IList<Guid> _availabilities;
		private SelectionComponentTypeInfo _selectionComponentTypeInfo;
		private string _name;
		private string _longname;
		private Guid _guid;
		private bool _isFreeSqlSelection;
		private string _iconFilename;
		private bool _isSelected;
		private bool _isExpanded;
		private bool _isStandardComponent;
		private bool _waitCursorIsVisible;
		private int _myFavoriteIndex;
		/// <summary>
		/// Leaves every field at its default except _recordcount, which starts as "?"; IconFilename
		/// stays null because the "Favorite" fallback only runs inside its setter.
		/// </summary>
		public FavoriteInfo() { }
		/// <summary>The node of a stored selection (its id, names, tables, kind and icon).</summary>
		public FavoriteInfo(Guid selId, string name, string longName, SelectionComponentTypeInfo selectionComponentTypeInfo, bool isFreeSqlSelection, bool isStandardComponent, string iconFilename)
		{
			SelId = selId;
			Name = name;
			LongName = longName;
			SelectionComponentTypeInfo = selectionComponentTypeInfo;
			IsFreeSqlSelection = isFreeSqlSelection;
			IsStandardComponent = isStandardComponent;
			// Assigning through the setter turns a null or empty icon name into "Favorite".
			IconFilename = iconFilename;
		}
		public SelectionComponentTypeInfo SelectionComponentTypeInfo
		{
			get { return _selectionComponentTypeInfo; }
			private set
			{
				_selectionComponentTypeInfo = value;
				OnPropertyChanged("SelectionComponentTypeInfo");
			}
		}
		public string Name
		{
			get { return _name; }
			set
			{
				_name = value;
				OnPropertyChanged("Name");
			}
		}
		public string LongName
		{
			get { return _longname; }
			private set
			{
				_longname = value;
				OnPropertyChanged("LongName");
			}
		}
		/// <summary>
		/// "?" marks a count that is not known yet.
		/// </summary>
		private string _recordcount = "?";
		public string Recordcount
		{
			get { return _recordcount; }
			set {
				_recordcount = value;
				OnPropertyChanged("Recordcount");
				// The wait cursor shows exactly while the count is "?": setting "1234" hides it,
				// and setting "?" again shows it.
				WaitCursorIsVisible = _recordcount == "?";
			}
		}
		public Guid SelId
		{
			get { return _guid; }
			private set
			{
				_guid = value;
				OnPropertyChanged("Guid");
			}
		}
		public bool IsFreeSqlSelection
		{
			get { return _isFreeSqlSelection; }
			private set
			{
				_isFreeSqlSelection = value;
				OnPropertyChanged("IsFreeSqlSelection");
			}
		}
		public string IconFilename
		{
			get { return _iconFilename; }
			set
			{
				_iconFilename = string.IsNullOrEmpty(value)
					? "Favorite"
					: value;
				OnPropertyChanged("IconFilename");
			}
		}
		public bool IsStandardComponent
		{
			get { return _isStandardComponent; }
			private set
			{
				_isStandardComponent = value;
				OnPropertyChanged("IsStandardComponent");
			}
		}
		public bool IsSelected
		{
			get { return _isSelected; }
			set
			{
				// Returning on an unchanged value keeps repeated assignments from raising events.
				if (value == _isSelected) return;
				_isSelected = value;
				OnPropertyChanged("IsSelected");
			}
		}
		public bool IsExpanded
		{
			get { return _isExpanded; }
			set
			{
				if (value == _isExpanded) return;
				_isExpanded = value;
				OnPropertyChanged("IsExpanded");
			}
		}
		public bool WaitCursorIsVisible
		{
			get { return _waitCursorIsVisible; }
			set
			{
				_waitCursorIsVisible = value;
				OnPropertyChanged("WaitCursorIsVisible");
			}
		}
		/// <summary>
		/// GroupInfo treats 0 as not marked and positive values as ranks in the "my favorites"
		/// order.
		/// </summary>
		public int MyFavoriteIndex
		{
			get { return _myFavoriteIndex; }
			set
			{
				_myFavoriteIndex = value;
				OnPropertyChanged("MyFavoriteIndex");
			}
		}
		/// <summary>
		/// Both table numbers are read from SelectionComponentTypeInfo on each access, so they need
		/// it set; the parameterless constructor leaves it null.
		/// </summary>
		public int MainTable { get { return SelectionComponentTypeInfo.GetMainTable(); } }
		public int TransTable { get { return SelectionComponentTypeInfo.GetTransTable(); } }
		public Guid FilterAvailability { get; set; }
		public bool DragSourceIsFavorite { get; set; }
		protected void OnPropertyChanged(string name)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
		}
	}

	/// <summary>Is a node in a treeview which is a category. Contains FavoriteInfo or GroupInfo, can be expanded / collapsed.</summary>
	[Serializable]
	public class GroupInfo : INotifyPropertyChanged, IInfo, IGroupInfo
	{
		private string _name;
		private string _iconFilename;
		private bool _isSelected;
		private bool _isExpanded;
		private ObservableCollection<IInfo> _children;
		private SelectionComponentTypeInfo _selectionComponentTypeInfo;
		public GroupInfo(string name, string iconFilename, SelectionComponentTypeInfo selectionComponentTypeInfo, bool isExpanded)
		{
			Name = name;
			IconFilename = iconFilename;
			// Stores the result of Clone() rather than the caller's instance; a null argument
			// throws here.
			SelectionComponentTypeInfo = (SelectionComponentTypeInfo)selectionComponentTypeInfo.Clone();
			// Writing the field directly means no IsExpanded event is raised during construction.
			_isExpanded = isExpanded;
			Children = new ObservableCollection<IInfo>();
		}
		public SelectionComponentTypeInfo SelectionComponentTypeInfo
		{
			get { return _selectionComponentTypeInfo; }
			set
			{
				_selectionComponentTypeInfo = value;
				OnPropertyChanged("SelectionComponentTypeInfo");
			}
		}
		public string Name
		{
			get { return _name; }
			set
			{
				_name = value;
				OnPropertyChanged("Name");
			}
		}
		public bool IsSelected
		{
			get { return _isSelected; }
			set
			{
				if (value == _isSelected) return;
				_isSelected = value;
				OnPropertyChanged("IsSelected");
			}
		}
		public bool IsExpanded
		{
			get { return _isExpanded; }
			set
			{
				if (value == _isExpanded) return;
				_isExpanded = value;
				OnPropertyChanged("IsExpanded");
			}
		}
		[field: NonSerialized] public event PropertyChangedEventHandler PropertyChanged;
		protected void OnPropertyChanged(string name)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
		}
		public ObservableCollection<IInfo> Children
		{
			get { return _children; }
			set
			{
				_children = value;
				OnPropertyChanged("Children");
			}
		}
		public string IconFilename
		{
			get { return _iconFilename; }
			set
			{
				var defaultValue = "Favorite";
				_iconFilename = string.IsNullOrEmpty(value)
					? defaultValue
					: value;
				OnPropertyChanged("IconFilename");
			}
		}
		public string SettingsKey { get { return SelectionComponentTypeInfo.ToString(); } }

		public void RemoveFavorite(Guid id)
		{
			// ToList collects the matches first because removing from the collection while
			// enumerating it would throw. Every matching favorite at any depth is removed,
			// duplicates included.
			foreach(var child in Children.OfType<FavoriteInfo>().Where(child => child.SelId == id).ToList())
			{
				Children.Remove(child);
			}
			foreach(var child in Children.OfType<GroupInfo>())
			{
				child.RemoveFavorite(id);
			}
		}
		public void RemoveAllFavorites()
		{
			// Only direct favorite children go; nested groups and their favorites stay.
			foreach(var child in Children.OfType<FavoriteInfo>().ToList())
			{
				Children.Remove(child);
			}
		}
		public void RemoveGroup(SelectionComponentTypeInfo selectionComponentTypeInfo)
		{
			// Matches are found with Equals. The recursion runs only over the groups that remain,
			// so the subtree of a removed group is not visited.
			foreach(var child in Children.OfType<GroupInfo>().Where(child => child.SelectionComponentTypeInfo.Equals(selectionComponentTypeInfo)).ToList())
			{
				Children.Remove(child);
			}
			foreach(var child in Children.OfType<GroupInfo>())
			{
				child.RemoveGroup(selectionComponentTypeInfo);
			}
		}
		public GroupInfo TryGetGroup(SelectionComponentTypeInfo selectionComponentTypeInfo)
		{
			// Looks only at direct children and returns null when no group matches.
			return Children
				.OfType<GroupInfo>()
				.FirstOrDefault(g => g.SelectionComponentTypeInfo.Equals(selectionComponentTypeInfo));
		}
		/// <summary>
		/// Updates only the first favorite found depth-first with that id and returns true; returns
		/// false when no favorite in the subtree matches.
		/// </summary>
		public bool SetFavoriteRecordcount(KeyValuePair<Guid, string> keyValuePair)
		{
			foreach(var c in Children.OfType<FavoriteInfo>())
			{
				var favoriteId = c.SelId;
				if(favoriteId.Equals(keyValuePair.Key))
				{
					c.Recordcount = keyValuePair.Value;
					return true;
				}
			}
			foreach(var c in Children.OfType<GroupInfo>())
			{
				var containsFavorite = c.SetFavoriteRecordcount(keyValuePair);
				if(containsFavorite) return true;
			}
			return false;
		}
		public int GetMaxMyFavoriteIndex()
		{
			// Starting at 0 means a subtree that is empty or has no marked favorites yields 0.
			int max = 0;
			foreach (var c in Children.OfType<FavoriteInfo>())
			{
				if (c.MyFavoriteIndex > max) max = c.MyFavoriteIndex;
			}
			foreach (var c in Children.OfType<GroupInfo>())
			{
				var maxIndex = c.GetMaxMyFavoriteIndex();
				if (maxIndex > max) max = maxIndex;
			}
			return max;
		}
		public Dictionary<Guid, int> GetMyFavorites()
		{
			var result = new Dictionary<Guid, int>();
			foreach (var c in Children.OfType<FavoriteInfo>())
			{
				// Keys are SelIds, so if one selection appears twice the entry found later, deeper
				// in the tree, wins.
				if (c.MyFavoriteIndex > 0) result[c.SelId] = c.MyFavoriteIndex;
			}
			foreach (var c in Children.OfType<GroupInfo>())
			{
				var myFavorites = c.GetMyFavorites();
				foreach(var favorite in myFavorites) result[favorite.Key] = favorite.Value;
			}
			return result;
		}
		public void SwapMyFavoriteIndex(int oldindex, int newindex)
		{
			// With newindex above 0 this swaps two ranks: (2, 5) moves rank 2 to 5 and rank 5 to
			// 2. With newindex 0 it unmarks rank oldindex and closes the gap: ranks 1, 2, 3, 4
			// with (2, 0) become 1, 0, 2, 3. Each group handles its direct favorites and then
			// recurses, so calling it on the root renumbers the whole tree.
			if (oldindex == newindex) return;
			foreach (var c in Children.OfType<FavoriteInfo>())
			{
				if (c.MyFavoriteIndex == oldindex)
				{
					c.MyFavoriteIndex = newindex;
				}
				else if (newindex > 0 && c.MyFavoriteIndex == newindex)
				{
					c.MyFavoriteIndex = oldindex;
				}
				else if (newindex == 0 && c.MyFavoriteIndex > oldindex)
				{
					c.MyFavoriteIndex = c.MyFavoriteIndex - 1;
				}
			}
			foreach (var c in Children.OfType<GroupInfo>())
			{
				c.SwapMyFavoriteIndex(oldindex, newindex);
			}
		}
		/// <summary>
		/// Assigns the rank to the first favorite found depth-first without touching any other, so
		/// nothing here keeps ranks unique; GetMaxMyFavoriteIndex() + 1 gives a rank above all
		/// current ones.
		/// </summary>
		public bool SetMyFavoriteIndex(Guid selId, int newindex)
		{
			foreach (var c in Children.OfType<FavoriteInfo>())
			{
				if (c.SelId == selId)
				{
					c.MyFavoriteIndex = newindex;
					return true;
				}
			}
			foreach (var c in Children.OfType<GroupInfo>())
			{
				var contains = c.SetMyFavoriteIndex(selId, newindex);
				if (contains) return true;
			}
			return false;
		}
	}
}
