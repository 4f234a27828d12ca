/*
 * Holds the bindable state of one tab in a tabbed frame: its title and type, visibility flags, the
 * items it lists with the template selector for their cells, and its usage filters and sorting
 * choices. Every setter stores the value and then raises a change notification under the
 * property's own name, so bound views refresh whenever a whole value is replaced.
 */
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace Pelrevel.ViewModels
{
	public class TabbedFrameItem : BaseViewModel
	{
		private string _title;

		public string Title
		{
			get { return _title; }
			set
			{
				_title = value;
				OnPropertyChanged("Title");
			}
		}

		private string _type;

		public string Type
		{
			get { return _type; }
			set
			{
				_type = value;
				OnPropertyChanged("Type");
			}
		}
		private bool _isVisible = true;
		public bool IsVisible
		{
			get { return _isVisible; }
			set
			{
				_isVisible = value;
				OnPropertyChanged("IsVisible");
			}
		}
		/// <summary>
		/// Starts true, while ListVisibility and IsHidable start false.
		/// </summary>
		private bool _reloadData = true;
		public bool ReloadData
		{
			get { return _reloadData; }
			set
			{
				_reloadData = value;
				OnPropertyChanged("ReloadData");
			}
		}

		private bool _listVisibility = false;

		public bool ListVisibility
		{
			get { return _listVisibility; }
			set
			{
				_listVisibility = value;
				OnPropertyChanged("ListVisibility");
			}
		}

		private bool _isHidable = false;

		public bool IsHidable
		{
			get { return _isHidable; }
			set
			{
				_isHidable = value;
				OnPropertyChanged("IsHidable");
			}
		}

		private DataTemplateSelector _cellSelector;
		public DataTemplateSelector CellSelector
		{
			get { return _cellSelector; }
			set
			{
				_cellSelector = value;
				OnPropertyChanged("CellSelector");
			}
		}

		/// <summary>
		/// Starts as an empty collection rather than null. Adds and removes are announced by the
		/// collection itself, while the Items notification fires only when the whole collection is
		/// replaced.
		/// </summary>
		private ObservableCollection<object> _items = new ObservableCollection<object>();
		public ObservableCollection<object> Items
		{
			get { return _items; }
			set
			{
				_items = value;
				OnPropertyChanged("Items");
			}
		}

		private Filters _usageFilters;
		public Filters UsageFilters
		{
			get { return _usageFilters; }
			set
			{
				_usageFilters = value;
				OnPropertyChanged("UsageFilters");
			}
		}

		private ObservableCollection<SortingCategory> _sortingList = new ObservableCollection<SortingCategory>();
		public ObservableCollection<SortingCategory> SortingList
		{
			get { return _sortingList; }
			set
			{
				_sortingList = value;
				OnPropertyChanged("SortingList");
			}
		}
	}
}
