/*
 * Drives a usage page that shows one tab of usage records for each entry in UsageTypes and lets
 * the user filter and sort them. Tabs are loaded into the parallel TempTabbedFrame through
 * SetUpTabItemList, which in this class only records whether filters apply. OnFirstTab then copies
 * a loaded tab's items and filter options onto the matching TabbedFrame entry, and
 * SetUpTabsAndFilters turns a UsageRecordsWrapper into rows and filter options for one tab.
 * GenerateFiltersData merges every tab's locations and services once into shared lists and
 * rebuilds the per-tab check lists according to FilterState. User choices land in the Filter*
 * properties and SortingOptions, which SetUpFilterAPI and SetUpSortingAPI turn into query text,
 * and any change calls RefineSearchAsync to reload every tab with the current one first.
 * TabbedFrame, TempTabbedFrame and the UsageTypes enumeration are addressed by the same index and
 * must line up.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Input;
using Pelrevel;
using pelrevel.mobile.BusinessLayer;
using Pelrevel.BusinessLayer.Model;
using Pelrevel.CellSelectors;
using Pelrevel.ResX;
using Xamarin.Forms;

namespace Pelrevel.ViewModels
{
    public class UsagePageViewModel : BaseViewModel, ITabFrameViewModel
    {
        /// <summary>
        /// Values for FilterState that GenerateFiltersData switches on: 0 rebuilds every filter
        /// list from scratch, 1 only refreshes which categories are applied, and 3 rebuilds the
        /// lists while keeping the user's current country and service choices. No case handles any
        /// other value, so 2 or any other number leaves the lists untouched.
        /// </summary>
        public const int _clearFilters = 0, _refineFilters = 1, _monthChangedFilters = 3;
        /// <summary>
        /// Instance getters expose the constants to bindings, which read properties rather than
        /// const fields.
        /// </summary>
        public int CLEARFILTERS { get => _clearFilters; }
        public int REFINEFILTERS { get => _refineFilters; }
        public int MONTHCHANGEDFILTERS { get => _monthChangedFilters; }
        private bool _firstTimeFilters = true;
        /// <summary>
        /// While true, the next GenerateFiltersData call merges every tab's locations and services
        /// into CommonRoamingLocations and CommonOrigins and then sets this to false, so the merge
        /// runs once until something sets it back.
        /// </summary>
        public bool FIRSTTIMEFILTERS
        {
            get => _firstTimeFilters;
            set
            {
                _firstTimeFilters = value;
                OnPropertyChanged(nameof(FIRSTTIMEFILTERS));
            }
        }

        //For updating fields based on changes, and in which order it needs to be done
        private int _filtersState;
        /// <summary>
        /// Set to one of the constants above before calling GenerateFiltersData; RefineSearchAsync
        /// sets it to REFINEFILTERS after a filter-driven reload finishes.
        /// </summary>
        public int FilterState
        {
            get => _filtersState;
            set
            {
                _filtersState = value;
                OnPropertyChanged(nameof(FilterState));
            }
        }

        private int _noOfFiltersApplied;
        /// <summary>
        /// Count of filter categories in use, recomputed by CalculateFilters; it ranges from zero
        /// to four.
        /// </summary>
        public int NoOfFiltersApplied
        {
            get => _noOfFiltersApplied;
            set
            {
                _noOfFiltersApplied = value;
                OnPropertyChanged(nameof(NoOfFiltersApplied));
            }
        }

        private bool _isFiltersNumberVisible;
        /// <summary>
        /// Kept true exactly while NoOfFiltersApplied is above zero by CalculateFilters.
        /// </summary>
        public bool IsFiltersNumberVisible
        {
            get => _isFiltersNumberVisible;
            set
            {
                _isFiltersNumberVisible = value;
                OnPropertyChanged(nameof(IsFiltersNumberVisible));
            }
        }

        private bool _slideSortWindow;
        /// <summary>
        /// SortItemClickCommand closes the sort panel by clearing this, but only when
        /// IsSlideSortWindowEnabled is also true.
        /// </summary>
        public bool SlideSortWindow
        {
            get => _slideSortWindow;
            set
            {
                _slideSortWindow = value;
                OnPropertyChanged(nameof(SlideSortWindow));
            }
        }

        private bool _isSlideSortWindowEnabled;
        public bool IsSlideSortWindowEnabled
        {
            get => _isSlideSortWindowEnabled;
            set
            {
                _isSlideSortWindowEnabled = value;
                OnPropertyChanged(nameof(IsSlideSortWindowEnabled));
            }
        }

        private bool _slideFiltertWindow;
        public bool SlideFilterWindow
        {
            get => _slideFiltertWindow;
            set
            {
                _slideFiltertWindow = value;
                OnPropertyChanged(nameof(SlideFilterWindow));
            }
        }

        private bool _isSlideFilterWindowEnabled;
        public bool IsSlideFilterWindowEnabled
        {
            get => _isSlideFilterWindowEnabled;
            set
            {
                _isSlideFilterWindowEnabled = value;
                OnPropertyChanged(nameof(IsSlideFilterWindowEnabled));
            }
        }

        private int _currentTab;
        /// <summary>
        /// Index into TabbedFrame, TempTabbedFrame and the UsageTypes enumeration;
        /// GenerateFiltersData, UpdateFilterDates and SearchCommandExecute read the tab at this
        /// index without a bounds check.
        /// </summary>
        public int CurrentTab
        {
            get => _currentTab;
            set
            {
                _currentTab = value;
                OnPropertyChanged(nameof(CurrentTab));
            }
        }

        private string _headerText;
        public string HeaderText
        {
            get => _headerText;
            set
            {
                _headerText = value;
                OnPropertyChanged(nameof(HeaderText));
            }
        }

        private string _dates;
        public string Dates
        {
            get => _dates;
            set
            {
                _dates = value;
                OnPropertyChanged(nameof(Dates));
            }
        }

        private string _searchedText;
        public string SearchedText
        {
            get => _searchedText;
            set
            {
                _searchedText = value;
                OnPropertyChanged(nameof(SearchedText));
            }
        }

        private ObservableCollection<TabbedFrameItem> _tabbedFrame = new ObservableCollection<TabbedFrameItem>();
        public ObservableCollection<TabbedFrameItem> TabbedFrame
        {
            get => _tabbedFrame;
            set
            {
                _tabbedFrame = value;
                OnPropertyChanged(nameof(TabbedFrame));
            }
        }

        private bool _isFilterAndSortingEnabled;
        public bool IsFilterAndSortingEnabled
        {
            get => _isFilterAndSortingEnabled;
            set
            {
                _isFilterAndSortingEnabled = value;
                OnPropertyChanged(nameof(IsFilterAndSortingEnabled));
            }
        }

        private ObservableCollection<SortingCategory> _currentSortingCategories = new ObservableCollection<SortingCategory>();
        /// <summary>
        /// Every sort choice the page offers, filled in the constructor. AscOrDesc is "-" for
        /// descending, null for the default direction, and "%2B" once a header click sets it;
        /// SetUpSortingAPI writes it directly in front of the type.
        /// </summary>
        public ObservableCollection<SortingCategory> CurrentSorting
        {
            get => _currentSortingCategories;
            set
            {
                _currentSortingCategories = value;
                OnPropertyChanged(nameof(CurrentSorting));
            }
        }

        private int _preselectedSortIndex;
        /// <summary>
        /// Index into CurrentSorting; ExecuteHeaderClickCommand uses it so that, before any sort is
        /// chosen, a click on this entry's column looks first for an entry marked "%2B".
        /// </summary>
        public int PreselectedSortIndex
        {
            get => _preselectedSortIndex;
            set
            {
                _preselectedSortIndex = value;
                OnPropertyChanged(nameof(PreselectedSortIndex));
            }
        }

        private ObservableCollection<Filter> _currentTabDefaultFilters = new ObservableCollection<Filter>();
        /// <summary>
        /// One Filter per category returned by FetchFilterCategories; GenerateFiltersData
        /// recognises the categories by comparing Name with the localized titles, not by Type.
        /// </summary>
        public ObservableCollection<Filter> CurrentTabDefaultFilters
        {
            get => _currentTabDefaultFilters;
            set
            {
                _currentTabDefaultFilters = value;
                OnPropertyChanged(nameof(CurrentTabDefaultFilters));
            }
        }

        private ObservableCollection<CountryViewModel> _currentRoamingLocations = new ObservableCollection<CountryViewModel>();
        /// <summary>
        /// Location check list shown for the current tab, rebuilt by GenerateFiltersData. When
        /// present, its first entry is the "All" option, which PerformChangeCountry treats as the
        /// master tick for the other entries.
        /// </summary>
        public ObservableCollection<CountryViewModel> CurrentRoamingLocations
        {
            get => _currentRoamingLocations;
            set
            {
                _currentRoamingLocations = value;
                OnPropertyChanged(nameof(CurrentRoamingLocations));
            }
        }
        
        private ObservableCollection<CountryViewModel> _commonRoamingLocations = new ObservableCollection<CountryViewModel>();
        /// <summary>
        /// Union of all tabs' roaming locations behind a leading "All" entry, built once by
        /// GenerateFiltersData and used as the source for CurrentRoamingLocations.
        /// </summary>
        public ObservableCollection<CountryViewModel> CommonRoamingLocations
        {
            get => _commonRoamingLocations;
            set
            {
                _commonRoamingLocations = value;
                OnPropertyChanged(nameof(CommonRoamingLocations));
            }
        }

        private CountryViewModel _currentHome;
        /// <summary>
        /// Set from the current tab's Home when filters are cleared; SetUpTabsAndFilters fills that
        /// Home with a fixed United Kingdom entry.
        /// </summary>
        public CountryViewModel CurrentHome
        {
            get => _currentHome;
            set
            {
                _currentHome = value;
                OnPropertyChanged(nameof(CurrentHome));
            }
        }

        private ObservableCollection<RadioCheckOptionViewModel> _currentOrigins = new ObservableCollection<RadioCheckOptionViewModel>();
        public ObservableCollection<RadioCheckOptionViewModel> CurrentOrigins
        {
            get => _currentOrigins;
            set
            {
                _currentOrigins = value;
                OnPropertyChanged(nameof(CurrentOrigins));
            }
        }

        private ObservableCollection<RadioCheckOptionViewModel> _commontOrigins = new ObservableCollection<RadioCheckOptionViewModel>();
        /// <summary>
        /// Union of all tabs' services behind a leading, ticked "All" entry, built once by
        /// GenerateFiltersData and used as the source for CurrentOrigins.
        /// </summary>
        public ObservableCollection<RadioCheckOptionViewModel> CommonOrigins
        {
            get => _commontOrigins;
            set
            {
                _commontOrigins = value;
                OnPropertyChanged(nameof(CommonOrigins));
            }
        }

        private bool _currentDestinationFilterActive;
        public bool CurrentDestinationFilterActive
        {
            get => _currentDestinationFilterActive;
            set
            {
                _currentDestinationFilterActive = value;
                OnPropertyChanged(nameof(CurrentDestinationFilterActive));
            }
        }

        private string _currentDestinationText;
        public string CurrentDestinationText
        {
            get => _currentDestinationText;
            set
            {
                _currentDestinationText = value;
                OnPropertyChanged(nameof(CurrentDestinationText));
            }
        }

        //Populated from API for Preset bounds
        private DateTime? _currentStartDatePreset = DateTime.Now.Date;
        public DateTime? CurrentStartDatePreset
        {
            get => _currentStartDatePreset;
            set
            {
                _currentStartDatePreset = value;
                OnPropertyChanged(nameof(CurrentStartDatePreset));
            }
        }

        private DateTime? _currentEndDatePreset = DateTime.Now.Date;
        public DateTime? CurrentEndDatePreset
        {
            get => _currentEndDatePreset;
            set
            {
                _currentEndDatePreset = value;
                OnPropertyChanged(nameof(CurrentEndDatePreset));
            }
        }
        
        private DateTime? _currentStartDateSelected = DateTime.Now.Date;
        /// <summary>
        /// Dates the pickers show as chosen; UpdateFilterDates resets them to the current tab's
        /// preset range.
        /// </summary>
        public DateTime? CurrentStartDateSelected
        {
            get => _currentStartDateSelected;
            set
            {
                _currentStartDateSelected = value;
                OnPropertyChanged(nameof(CurrentStartDateSelected));
            }
        }

        private DateTime? _currentEndDateSelected = DateTime.Now.Date;
        public DateTime? CurrentEndDateSelected
        {
            get => _currentEndDateSelected;
            set
            {
                _currentEndDateSelected = value;
                OnPropertyChanged(nameof(CurrentEndDateSelected));
            }
        }

        private DateTime? _filterStartDate;
        /// <summary>
        /// User-chosen bounds sent by SetUpFilterAPI; a null bound is left out of the query and out
        /// of the CalculateFilters count.
        /// </summary>
        public DateTime? FilterStartDate
        {
            get => _filterStartDate;
            set
            {
                _filterStartDate = value;
                OnPropertyChanged(nameof(FilterStartDate));
            }
        }

        private DateTime? _filterEndDate;
        public DateTime? FilterEndDate
        {
            get => _filterEndDate;
            set
            {
                _filterEndDate = value;
                OnPropertyChanged(nameof(FilterEndDate));
            }
        }

        private ObservableCollection<RadioCheckOptionViewModel> _locationTypes = new ObservableCollection<RadioCheckOptionViewModel>();
        /// <summary>
        /// Radio options All, Home and International roaming, built in the constructor;
        /// PerformChangeLocationType unticks every option other than the one chosen.
        /// </summary>
        public ObservableCollection<RadioCheckOptionViewModel> LocationTypes
        {
            get => _locationTypes;
            set
            {
                _locationTypes = value;
                OnPropertyChanged(nameof(LocationTypes));
            }
        }

        private ObservableCollection<CountryViewModel> _filterCountries = new ObservableCollection<CountryViewModel>();
        /// <summary>
        /// Countries chosen for the roaming filter. It holds only the "All" entry when every
        /// country is ticked, and it is empty when no roaming filter or no ticked country applies;
        /// SetUpFilterAPI skips the country list when the first entry is "All".
        /// </summary>
        public ObservableCollection<CountryViewModel> FilterCountries
        {
            get => _filterCountries;
            set
            {
                _filterCountries = value;
                OnPropertyChanged(nameof(FilterCountries));
            }
        }

        private bool _filterRoaming;
        /// <summary>
        /// SetUpFilterAPI sends roamingOnly when this is true and looks at FilterHome only when it
        /// is false.
        /// </summary>
        public bool FilterRoaming
        {
            get => _filterRoaming;
            set
            {
                _filterRoaming = value;
                OnPropertyChanged(nameof(FilterRoaming));
            }
        }

        private bool _filterhome;
        public bool FilterHome
        {
            get => _filterhome;
            set
            {
                _filterhome = value;
                OnPropertyChanged(nameof(FilterHome));
            }
        }

        private RadioCheckOptionViewModel _filterOrigin;
        /// <summary>
        /// The chosen service option. Null or an entry reading "All" means no service filter in
        /// both CalculateFilters and SetUpFilterAPI.
        /// </summary>
        public RadioCheckOptionViewModel FilterOrigin
        {
            get => _filterOrigin;
            set
            {
                _filterOrigin = value;
                OnPropertyChanged(nameof(FilterOrigin));
            }
        }

        private string _filterDestination = "";
        /// <summary>
        /// Starts as "", which both CalculateFilters and SetUpFilterAPI treat as no destination
        /// filter.
        /// </summary>
        public string FilterDestination
        {
            get => _filterDestination;
            set
            {
                _filterDestination = value;
                OnPropertyChanged(nameof(FilterDestination));
            }
        }

        private bool _isFiltered;
        /// <summary>
        /// Set by SetUpTabItemList to its applyFilter argument. While true, SetUpTabsAndFilters
        /// keeps empty hidable tabs visible, and LazyLoadAsync passes it on so later pages load
        /// under the same filters.
        /// </summary>
        public bool IsFiltered
        {
            get => _isFiltered;
            set
            {
                _isFiltered = value;
                OnPropertyChanged(nameof(IsFiltered));
            }
        }

        private bool _firstTimeFiltersCalled = true;
        public bool FirstTimeFiltersCalled
        {
            get => _firstTimeFiltersCalled;
            set
            {
                _firstTimeFiltersCalled = value;
                OnPropertyChanged(nameof(FirstTimeFiltersCalled));
            }
        }

        private ObservableCollection<SortingCategory> _sortingOptions = new ObservableCollection<SortingCategory>();
        /// <summary>
        /// Sort entries in priority order, one per Type, with the most recently chosen first;
        /// SortItemClickCommand maintains it and SetUpSortingAPI serialises it.
        /// </summary>
        public ObservableCollection<SortingCategory> SortingOptions
        {
            get => _sortingOptions;
            set
            {
                _sortingOptions = value;
                OnPropertyChanged(nameof(SortingOptions));
            }
        }

        private ObservableCollection<TabbedFrameItem> tempTabbedFrame = new ObservableCollection<TabbedFrameItem>();

        /// <summary>
        /// Tabs loaded in the background, aligned by index with TabbedFrame; OnFirstTab copies a
        /// loaded tab across by matching Title.
        /// </summary>
        public ObservableCollection<TabbedFrameItem> TempTabbedFrame
        {
            get => tempTabbedFrame;
            set
            {
                tempTabbedFrame = value;
                OnPropertyChanged(nameof(TempTabbedFrame));
            }
        }

        private bool _isBalance;

        public bool IsBalance
        {
            get => _isBalance;
            set
            {
                _isBalance = value;
                OnPropertyChanged(nameof(IsBalance));
            }
        }

        private bool _isTabbedLayoutVisible;

        public bool IsTabbedLayoutVisible
        {
            get => _isTabbedLayoutVisible;
            set
            {
                _isTabbedLayoutVisible = value;
                OnPropertyChanged(nameof(IsTabbedLayoutVisible));
            }
        }

        private bool _isCountriesVisible;

        public bool IsCountriesVisible
        {
            get => _isCountriesVisible;
            set
            {
                _isCountriesVisible = value;
                OnPropertyChanged(nameof(IsCountriesVisible));
            }
        }

        private bool _isHomeCountryVisible;

        public bool IsHomeCountryVisible
        {
            get => _isHomeCountryVisible;
            set
            {
                _isHomeCountryVisible = value;
                OnPropertyChanged(nameof(IsHomeCountryVisible));
            }
        }

        private Dictionary<string, string> _usageTypes = new Dictionary<string, string>();
        /// <summary>
        /// Maps a usage type key to its tab title. Its enumeration order serves as the tab order,
        /// because ElementAt and a running index pair its entries with TabbedFrame and
        /// TempTabbedFrame. The keys "DATA", "OTHER", "SMS" and "CALLS" get their own headers, rows
        /// or empty messages.
        /// </summary>
        public Dictionary<string, string> UsageTypes
        {
            get => _usageTypes;
            set
            {
                _usageTypes = value;
                OnPropertyChanged(nameof(UsageTypes));
            }
        }

        private object _usageItem;
        /// <summary>
        /// Expected to be a BillItem or a BalanceItem; the type picks the filter list in
        /// FetchFilterCategories and how date presets are computed in SetUpTabsAndFilters.
        /// </summary>
        public object UsageItem
        {
            get => _usageItem;
            set
            {
                _usageItem = value;
                OnPropertyChanged(nameof(UsageItem));
            }
        }

        private int _selectedBillDateIndex;
        public int SelectedBillDateIndex
        {
            get => _selectedBillDateIndex;
            set
            {
                _selectedBillDateIndex = value;
                OnPropertyChanged(nameof(SelectedBillDateIndex));
            }
        }

        private bool _isMonthEarlier = true;
        public bool IsMonthEarlier
        {
            get => _isMonthEarlier;
            set
            {
                _isMonthEarlier = value;
                OnPropertyChanged(nameof(IsMonthEarlier));
            }
        }

        private bool _isRoamingLocationsEmpty;

        public bool IsRoamingLocationsEmpty
        {
            get => _isRoamingLocationsEmpty;
            set
            {
                _isRoamingLocationsEmpty = value;
                OnPropertyChanged(nameof(IsRoamingLocationsEmpty));
            }
        }

        /// <summary>
        /// Whether every country was ticked at the end of the last PerformChangeCountry call; it
        /// lets that method tell an untick of "All" apart from an untick of a single country.
        /// </summary>
        private bool _isAllRoaming = true;
        private Filter _selectedItem;
        /// <summary>
        /// Setting this runs FilterItemClickCommand and raises no property change, so the chosen
        /// filter's panel opens and all others close.
        /// </summary>
        public Filter SelectedFilter
        {
            get => _selectedItem;
            set
            {
                _selectedItem = value;
                FilterItemClickCommand.Execute(_selectedItem);
            }
        }
        private SortingCategory _selectedSort;
        /// <summary>
        /// The setter records whether a sort was already chosen before it stores the new one.
        /// SortItemClickCommand then updates the selection and SortingOptions, and only a change
        /// from an earlier non-null sort reloads the data, so the first assignment only marks the
        /// sort.
        /// </summary>
        public SortingCategory SelectedSort
        {
            get => _selectedSort;
            set
            {
                var flag = _selectedSort == null;
                _selectedSort = value;
                SortItemClickCommand.Execute(_selectedSort);
                if (!flag)
                {
                    RefineSearchAsync("Sort");
                }
            }
        }

        public ICommand HeaderClickCommand { get; set; }

        /// <summary>
        /// Picks the next sort for a clicked column header. The first rule that matches assigns
        /// SelectedSort and returns, which also reloads the data unless no sort had been chosen.
        /// Example: with the "-" amount entry selected, clicking the amount header finds the amount
        /// entry whose AscOrDesc is not "-" and selects it.
        /// </summary>
        public void ExecuteHeaderClickCommand(string sortType)
        {
            // Before any sort is chosen, a click on the preselected column looks for its "%2B"
            // entry; if none exists, the rules below still run.
            // CurrentSorting[PreselectedSortIndex] is read only when SelectedSort is null.
            if (SelectedSort == null && sortType == CurrentSorting[PreselectedSortIndex].Type)
            {
                foreach (var item in CurrentSorting.Where(x => x.Type == sortType && x.AscOrDesc == "%2B"))
                {
                    SelectedSort = item;
                    return;
                }
            }
            // In the list built by the constructor, origin and destination have one entry each, so
            // a click flips that entry's direction in place. A null direction becomes "%2B", which
            // then alternates with "-".
            if (sortType== "origin" || sortType == "destination")
            {
                foreach (var item in CurrentSorting.Where(x => x.Type == sortType))
                {
                    item.AscOrDesc = item.AscOrDesc == "%2B" ? "-" : "%2B";
                    SelectedSort = item;
                    return;
                }
            }
            // Clicking the column already sorted by switches to the entry of the same type with
            // the other direction, if one exists.
            if (SelectedSort?.Type == sortType)
            {
                foreach (var item in CurrentSorting.Where(x => x.Type == sortType && x.AscOrDesc != SelectedSort.AscOrDesc))
                {
                    SelectedSort = item;
                    return;
                }
            }
            else
            {


                // A click on another column selects the first entry of that type as listed in
                // CurrentSorting, which for amount, datetime and charge is the descending one.
                foreach (var item in CurrentSorting.Where(x => x.Type == sortType))
                {
                    SelectedSort = item;
                    return;
                }
            }
        }

        private bool _isBillPickerVisible;
        public bool IsBillPickerVisible
        {
            get => _isBillPickerVisible;
            set
            {
                _isBillPickerVisible = value;
                OnPropertyChanged(nameof(IsBillPickerVisible));
            }
        }

        /// <summary>
        /// SelectedSort is not assigned here, so nothing reloads during construction.
        /// </summary>
        public UsagePageViewModel()
        {
            OnInternationalRoamingTapped = new Command(OnIRTapped);
            OnHomeCountryTapped = new Command(OnHomeTapped);
            OnRefineSearch = new Command<string>(sender =>
            {
                RefineSearchAsync(sender);
            });

            SearchCommand = new Command(SearchCommandExecute);

            HeaderClickCommand = new Command<string>(type =>
            {
                ExecuteHeaderClickCommand(type);
            });

            CurrentTab = 0;

            // Entries are added as a descending and ascending pair per type, and this order
            // decides which entry ExecuteHeaderClickCommand picks first for a new column.
            CurrentSorting.Add(new SortingCategory { Name = AppResources.SortService, Type = "origin" });
            CurrentSorting.Add(new SortingCategory { Name = AppResources.SortDurationDesc, Type = "amount", AscOrDesc = "-" });
            CurrentSorting.Add(new SortingCategory { Name = AppResources.SortDurationAsc, Type = "amount" });
            CurrentSorting.Add(new SortingCategory { Name = AppResources.SortCalledNumber, Type = "destination" });
            CurrentSorting.Add(new SortingCategory { Name = AppResources.SortDateRangeDesc, Type = "datetime", AscOrDesc = "-" });
            CurrentSorting.Add(new SortingCategory { Name = AppResources.SortDateRangeAsc, Type = "datetime" });
            CurrentSorting.Add(new SortingCategory { Name = AppResources.SortChargesDesc, Type = "charge", AscOrDesc = "-" });
            CurrentSorting.Add(new SortingCategory { Name = AppResources.SortChargesAsc, Type = "charge" });

            // The three location options share PerformChangeLocationType as their callback, and
            // All starts ticked.
            LocationTypes.Add(new RadioCheckOptionViewModel(PerformChangeLocationType) { Text = AppResources.All, IsOptionSelected = true });
            LocationTypes.Add(new RadioCheckOptionViewModel(PerformChangeLocationType) { Text = AppResources.Home });
            LocationTypes.Add(new RadioCheckOptionViewModel(PerformChangeLocationType) { Text = AppResources.InternationalRoaming });
        }

        /// <summary>
        /// Applies the location option the user picked, matching it by Text against the localized
        /// resources. All and Home clear any country selection and hide the country list, and Home
        /// also turns on FilterHome. International roaming shows the list, ticks every country, and
        /// sets FilterCountries to just the "All" entry, which SetUpFilterAPI reads as roaming with
        /// no country restriction.
        /// </summary>
        public void PerformChangeLocationType(RadioCheckOptionViewModel selectedItem)
        {
            foreach (var type in LocationTypes)
            {
                if (type != selectedItem)
                {
                    type.IsOptionSelected = false;
                }
            }
            if (selectedItem.Text == AppResources.All)
            {
                FilterRoaming = false;
                FilterHome = false;
                foreach (var roamCountry in CurrentRoamingLocations)
                {
                    roamCountry.IsOptionSelected = false;
                }
                FilterCountries.Clear();
                IsCountriesVisible = false;
            }
            if (selectedItem.Text == AppResources.Home)
            {
                FilterRoaming = false;
                FilterHome = true;
                foreach (var roamCountry in CurrentRoamingLocations)
                {
                    roamCountry.IsOptionSelected = false;
                }
                FilterCountries.Clear();
                IsCountriesVisible = false;
            }
            if (selectedItem.Text == AppResources.InternationalRoaming)
            {
                FilterRoaming = true;
                FilterHome = false;
                IsCountriesVisible = true;
                FilterCountries.Clear();
                foreach(var roamCountry in CurrentRoamingLocations)
                {
                    if(roamCountry.Text == AppResources.All)
                    {
                        FilterCountries.Add(roamCountry);
                    }
                    roamCountry.IsOptionSelected = true;
                }
            }
        }

        /// <summary>
        /// Keeps the country check list consistent after one entry is toggled and rebuilds
        /// FilterCountries from it. Example: all are ticked and the user unticks "All"; the first
        /// branch finds every country still ticked and unticks them all, leaving FilterCountries
        /// empty. Example: all are ticked and the user unticks one country; the else branch unticks
        /// "All", collects the remaining ticked countries and sets _isAllRoaming to false.
        /// </summary>
        public void PerformChangeCountry(CountryViewModel selectedItem)
        {
            FilterRoaming = true;
            FilterCountries.Clear();
            //IF just selected, and was allroaming.
            if (_isAllRoaming && !CurrentRoamingLocations.First().IsOptionSelected)//was not all selected, and just deselected All.
            {
                // If any other country is already unticked, the list was not fully ticked after
                // all, so nothing is cleared.
                foreach (var country in CurrentRoamingLocations)
                {
                    if (country != CurrentRoamingLocations.First() && !country.IsOptionSelected)
                    {
                        _isAllRoaming = false;
                        break;
                    }
                }
                // Every country was still ticked, so the untick of All spreads to all of them and
                // FilterCountries stays empty.
                if (_isAllRoaming)
                {
                    _isAllRoaming = false;
                    foreach (var country in CurrentRoamingLocations)
                    {
                        if (country != CurrentRoamingLocations.First())
                        {
                            country.IsOptionSelected = false;
                        }
                    }
                }
            }
            else
            {
                // One pass ticks every country when All is chosen, unticks All when a country is
                // chosen, and collects the ticked countries. When All is chosen, only the All
                // entry itself reaches the collecting branch, so FilterCountries becomes just that
                // entry.
                foreach (var country in CurrentRoamingLocations)
                {
                    if (selectedItem.Text == AppResources.All && country.Text != selectedItem.Text) //Select All
                    {
                        country.IsOptionSelected = true;
                    }
                    else if (selectedItem.Text != AppResources.All && country.Text == AppResources.All) //Deselect All
                    {
                        country.IsOptionSelected = false;
                    } 
                    else if (country.IsOptionSelected)
                    {
                        FilterCountries.Add(country);
                    }
                }
                // Recomputes whether every country is ticked and mirrors the result onto the All
                // entry, which is taken to be first in the list.
                _isAllRoaming = true;
                foreach (var country in CurrentRoamingLocations)
                {
                    if (country != CurrentRoamingLocations.First() && !country.IsOptionSelected)
                    {
                        _isAllRoaming = false;
                        break;
                    }
                }
                CurrentRoamingLocations.First().IsOptionSelected = _isAllRoaming;
            }
        }

        /// <summary>
        /// Radio behaviour for services: the chosen entry becomes FilterOrigin and every other
        /// entry is unticked, while the chosen entry's own tick is left as it is.
        /// </summary>
        public void PerformChangeOrigin(RadioCheckOptionViewModel selectedItem)
        {
            FilterOrigin = selectedItem;
            foreach (var origin in CurrentOrigins)
            {
                if (origin != selectedItem)
                {
                    origin.IsOptionSelected = false;
                }
            }
        }

        /// <summary>
        /// The property builds a new Command on every read. Each filter's panel is visible only if
        /// the filter is applied and is the one selected, so choosing an unapplied filter hides
        /// every panel.
        /// </summary>
        public ICommand FilterItemClickCommand => new Command((selectedItem) =>
        {
            foreach (Filter item in CurrentTabDefaultFilters)
            {
                item.LayoutVisibility = item.IsApplied && item == selectedItem;
            }
        });

        /// <summary>
        /// Marks the chosen sort and moves it to the front of SortingOptions, dropping any earlier
        /// entry with the same Type. Example: SortingOptions [-amount] followed by choosing
        /// datetime gives [datetime, -amount]. The argument must be a SortingCategory.
        /// </summary>
        public ICommand SortItemClickCommand => new Command((selectedItem) =>
        {
            if (SlideSortWindow && IsSlideSortWindowEnabled)
            {
                SlideSortWindow = false;
            }
            //Update Sortcategories as selected
            foreach (SortingCategory sortingCategory in CurrentSorting)
            {
                sortingCategory.IsSelected = sortingCategory == selectedItem;
            }
            var index = -1;
            for (int i = 0; i < SortingOptions.Count; i++)
            {
                if (SortingOptions[i].Type == (selectedItem as SortingCategory).Type)
                {
                    index = i;
                    break;
                }
            }
            if (index != -1)
            {
                SortingOptions.RemoveAt(index);
            }
            SortingOptions.Insert(0,(selectedItem as SortingCategory));
        });

        public ICommand OnHomeCountryTapped { get; set; }

        public ICommand OnInternationalRoamingTapped { get; set; }

        public ICommand OnRefineSearch { get; set; }

        public ICommand SearchCommand { get; set; }

        /// <summary>
        /// Brings the filter lists for the current tab up to date. The first call after
        /// FIRSTTIMEFILTERS is set merges all tabs' options into the shared lists, and the
        /// FilterState switch then decides how much of the per-tab state is rebuilt from them.
        /// </summary>
        public void GenerateFiltersData()
        {
            if(FIRSTTIMEFILTERS)
            {
                foreach (var type in CurrentTabDefaultFilters)
                {
                    if (type.Name == AppResources.LocationTitle)
                    {
                        // Starts with an All entry and the current tab's locations, then unions in
                        // each other tab's locations. Union keeps first occurrences in order and
                        // drops items that RadioCheckOptionComparer treats as equal, so All stays
                        // first. TabbedFrame needs an entry for each UsageTypes index.
                        CommonRoamingLocations.Clear();
                        CommonRoamingLocations.Add(new CountryViewModel(PerformChangeCountry) { Text = AppResources.All, IsOptionSelected = true });
                        foreach (var rCountry in TabbedFrame[CurrentTab].UsageFilters.RoamingLocations)
                        {
                            CommonRoamingLocations.Add(rCountry);
                        }
                        int i = 0;
                        foreach (var typo in UsageTypes)
                        {
                            if (i != CurrentTab)
                            {
                                // The union is copied into result before CommonRoamingLocations is
                                // cleared, because the query reads that collection lazily.
                                ObservableCollection<CountryViewModel> result = new ObservableCollection<CountryViewModel>();
                                foreach (CountryViewModel loc in CommonRoamingLocations.Union<RadioCheckOptionViewModel>(TabbedFrame[i].UsageFilters.RoamingLocations, new RadioCheckOptionViewModel.RadioCheckOptionComparer()))
                                {
                                    result.Add(loc);
                                }
                                CommonRoamingLocations.Clear();
                                foreach (var location in result)
                                {
                                    CommonRoamingLocations.Add(location);
                                }
                                result.Clear();
                            }
                            i += 1;
                        }
                        continue;
                    }
                    if (type.Name == AppResources.Service)
                    {
                        // The same merge for services, with a ticked All entry at the front.
                        CommonOrigins.Clear();
                        CommonOrigins.Add(new RadioCheckOptionViewModel(PerformChangeOrigin) { Text = AppResources.All, IsOptionSelected = true });
                        foreach (var origin in TabbedFrame[CurrentTab].UsageFilters.Origins)
                        {
                            CommonOrigins.Add(origin);
                        }
                        int i = 0;
                        foreach (var typo in UsageTypes)
                        {
                            if (i != CurrentTab)
                            {
                                ObservableCollection<RadioCheckOptionViewModel> result = new ObservableCollection<RadioCheckOptionViewModel>();
                                foreach (var org in CommonOrigins.Union(TabbedFrame[i].UsageFilters.Origins, new RadioCheckOptionViewModel.RadioCheckOptionComparer()))
                                {
                                    result.Add(org);
                                }
                                CommonOrigins.Clear();
                                foreach (var origin in result)
                                {
                                    CommonOrigins.Add(origin);
                                }
                                result.Clear();
                            }
                            i += 1;
                        }
                    }
                }
                FIRSTTIMEFILTERS = false;
            }

            switch (FilterState)
            {
                // Resets everything to defaults; IsApplied is true for each category that is not
                // in the current tab's InactiveFilters.
                case _clearFilters:
                    foreach (Filter type in CurrentTabDefaultFilters)
                    {
                        type.IsApplied = !TabbedFrame[CurrentTab].UsageFilters.InactiveFilters.Contains(type.Type);
                        if (type.Name == AppResources.DateRangeTitle)
                        {
                            UpdateFilterDates();
                        }
                        else if (type.Name == AppResources.LocationTitle)
                        {
                            // Location returns to All, the country list is hidden, and the list is
                            // refilled with new CountryViewModel instances built from the shared
                            // locations, each unticked.
                            CurrentRoamingLocations.Clear();
                            foreach (var option in LocationTypes)
                            {
                                if (option.Text != AppResources.All)
                                {
                                    option.IsOptionSelected = false;
                                }
                                else
                                {
                                    option.IsOptionSelected = true;
                                }
                            }
                            FilterRoaming = false;
                            FilterHome = false;
                            FilterCountries.Clear();
                            IsCountriesVisible = false;
                            foreach (CountryViewModel roamCountry in CommonRoamingLocations.ToList())
                            {
                                CountryViewModel roamCountryClone = new CountryViewModel(roamCountry, PerformChangeCountry);
                                CurrentRoamingLocations.Add(roamCountryClone);
                                roamCountryClone.IsOptionSelected = false;
                            }
                            IsRoamingLocationsEmpty = CurrentRoamingLocations.Count == 1;
                            CurrentHome = TabbedFrame[CurrentTab].UsageFilters.Home;
                        }
                        else if (type.Name == AppResources.Service)
                        {
                            // FilterOrigin becomes the last new entry whose IsOptionSelected is
                            // true, or stays null if there is none.
                            CurrentOrigins.Clear();
                            FilterOrigin = null;
                            foreach (RadioCheckOptionViewModel origin in CommonOrigins.ToList())
                            {
                                RadioCheckOptionViewModel originClone = new RadioCheckOptionViewModel(origin, PerformChangeOrigin);
                                CurrentOrigins.Add(originClone);
                                if (originClone.IsOptionSelected)
                                {
                                    FilterOrigin = originClone;
                                }
                            }
                        }
                        else if (type.Name == AppResources.CalledNumberTitle)
                        {
                            CurrentDestinationText = TabbedFrame[CurrentTab].UsageFilters.DestinationText;
                            CurrentDestinationText = "";
                        }
                    }
                    break;
                // Only refreshes which categories are applied; the check lists keep the user's
                // current state.
                case _refineFilters:         
                    foreach (Filter type in CurrentTabDefaultFilters)
                    {
                        type.IsApplied = !TabbedFrame[CurrentTab].UsageFilters.InactiveFilters.Contains(type.Type);
                    }
                    break;
                // Rebuilds the lists for a new period while keeping the user's current choices.
                case _monthChangedFilters:
                    foreach (Filter type in CurrentTabDefaultFilters)
                    {
                        type.IsApplied = !TabbedFrame[CurrentTab].UsageFilters.InactiveFilters.Contains(type.Type);
                        if (type.Name == AppResources.DateRangeTitle)
                        {
                            UpdateFilterDates();
                        }
                        else if (type.Name == AppResources.LocationTitle)
                        {
                            // The list is rebuilt from the FilterCountries objects themselves,
                            // followed by the shared locations whose Text is not yet present. The
                            // All entry goes to the front, ticked only when no country was chosen.
                            // These are the shared instances, so tick changes made here also show
                            // in CommonRoamingLocations.
                            CurrentRoamingLocations.Clear();
                            foreach (CountryViewModel roamCountry in FilterCountries)
                            {
                                CountryViewModel roamCountryClone = new CountryViewModel(roamCountry, PerformChangeCountry);
                                CurrentRoamingLocations.Add(roamCountry);
                            }
                            foreach (CountryViewModel roamCountry in CommonRoamingLocations)
                            {
                                CountryViewModel newLoc = roamCountry;
                                if (CurrentRoamingLocations.ToList().Find(x => x.Text == newLoc.Text)==null)
                                {
                                    if (newLoc.Text == AppResources.All)
                                    {
                                        newLoc.IsOptionSelected = FilterCountries.Count == 0 || FilterCountries == null;
                                        CurrentRoamingLocations.Insert(0, newLoc);//CurrentRoamingLocations Was empty and selecting all
                                    }
                                    else
                                    {
                                        CurrentRoamingLocations.Add(newLoc);
                                    }
                                }
                            }
                            // If the first entry is ticked, every entry gets ticked. Otherwise
                            // every shared location other than that first entry must already be
                            // ticked for the whole list to be ticked. Example: an empty
                            // FilterCountries puts a ticked All first, so all entries get ticked.
                            bool cont = true;
                            if (!CurrentRoamingLocations[0].IsOptionSelected) //Not all is selected => Set All to selected and Switch rest to selected
                            {
                                foreach (var item in CommonRoamingLocations)
                                {
                                    if (item != CurrentRoamingLocations[0] && !item.IsOptionSelected)
                                    {
                                        cont = false;
                                        break;
                                    }
                                }
                            }
                            if (cont)
                            {
                                foreach (CountryViewModel roamCountry in CurrentRoamingLocations)
                                {
                                    roamCountry.IsOptionSelected = true;
                                }
                            }
                            IsRoamingLocationsEmpty = CurrentRoamingLocations.Count == 1;
                        }
                        else if (type.Name == AppResources.Service)
                        {
                            // The chosen service goes first, then the shared services not matched
                            // by Text. A shared All entry is inserted at the front, ticked only
                            // when no service was chosen; if the chosen service is itself All, the
                            // shared one is skipped as a duplicate.
                            CurrentOrigins.Clear();
                            if (FilterOrigin != null)
                            {
                                CurrentOrigins.Add(FilterOrigin);
                            }
                            foreach (RadioCheckOptionViewModel neworigin in CommonOrigins)
                            {
                                if (CurrentOrigins.ToList().Find(x => x.Text == neworigin.Text) == null)
                                {
                                    if (neworigin.Text == AppResources.All)
                                    {
                                        neworigin.IsOptionSelected = FilterOrigin == null;
                                        CurrentOrigins.Insert(0, neworigin);//CurrentOrigin Was empty and selecting all
                                    }
                                    else
                                    {
                                        CurrentOrigins.Add(neworigin);
                                    }
                                }
                            }
                        }
                    }
                    break;
            }
        }

        public void UpdateFilterDates()
        {
            // A null preset makes the selected date null, and a lifted <= with null is false, so
            // the else order below is used.
            CurrentStartDateSelected = TabbedFrame[CurrentTab].UsageFilters.StartDatePreset?.Date;
            CurrentEndDateSelected = TabbedFrame[CurrentTab].UsageFilters.EndDatePreset?.Date;
            // Both branches assign the same values. The bound set first is the one that keeps the
            // date pickers' minimum at or below their maximum.
            if (CurrentStartDateSelected <= CurrentEndDatePreset)
            {
                CurrentStartDatePreset = CurrentStartDateSelected;
                CurrentEndDatePreset = CurrentEndDateSelected;
            }
            else
            {
                CurrentEndDatePreset = CurrentEndDateSelected;
                CurrentStartDatePreset = CurrentStartDateSelected;
            }
        }

        /// <summary>
        /// Toggles the country list's visibility regardless of which location option is ticked.
        /// </summary>
        public void OnIRTapped()
        {
            IsCountriesVisible = !IsCountriesVisible;
        }

        public void OnHomeTapped()
        {
            IsHomeCountryVisible = !IsHomeCountryVisible;
        }

        /// <summary>
        /// Reloads every tab after a filter or sort change, the current tab first. With sender
        /// "Filter", the filter count is updated before the reload and FilterState becomes
        /// REFINEFILTERS after it; any other sender, such as "Sort", skips both. The method is
        /// async void, so callers cannot await its completion.
        /// </summary>
        public async void RefineSearchAsync(string sender)
        {
            if (sender == "Filter")
            {
                NoOfFiltersApplied = CalculateFilters();
            }

            // Both sets of tabs are flagged for reload before the reload starts.
            foreach (TabbedFrameItem item in TabbedFrame)
            {
                item.ReloadData = true;
            }
            foreach (TabbedFrameItem item in TempTabbedFrame)
            {
                item.ReloadData = true;
            }
            // Awaited so that FilterState changes only after the new data is in.
            await this.ReloadAllWithPriority(CurrentTab, true);
            if (sender == "Filter")
            {
                FilterState = _refineFilters;
            }

        }

        /// <summary>
        /// Counts the filter categories in use, one each for a date bound, a location choice, a
        /// service other than All and a non-empty destination, and shows or hides the count badge.
        /// Example: a start date plus International roaming gives 2. A null FilterDestination also
        /// counts, since only "" is excluded.
        /// </summary>
        public int CalculateFilters()
        {
            NoOfFiltersApplied = 0;

            if (FilterStartDate.HasValue || FilterEndDate.HasValue)
            {
                NoOfFiltersApplied += 1;
            }

            if (FilterRoaming || FilterHome)
            {
                NoOfFiltersApplied += 1;
            }

            if (FilterOrigin != null && FilterOrigin.Text != "All" && FilterOrigin.Text != AppResources.All)
            {
                NoOfFiltersApplied += 1;
            }

            if (FilterDestination != "")
            {
                NoOfFiltersApplied += 1;
            }

            if (NoOfFiltersApplied == 0)
            {
                IsFiltersNumberVisible = false;
            }
            else
            {
                IsFiltersNumberVisible = true;
            }
            return NoOfFiltersApplied;
        }

        
        //ALWAYS WILL HAVE AT LEAST 1 TAB, since this viewmodel gets the calls/messages/data from API
        public async Task FetchAllWithPriority(int priorityIndex, bool clearItems)
        {
            // Loads the priority tab first and shows it through OnFirstTab, then loads every other
            // tab into TempTabbedFrame and copies across only its visibility and filter options.
            // TabbedFrame and TempTabbedFrame need an entry for each UsageTypes index, and each
            // call assigns fresh UsageCellSelector instances.
            TabbedFrame[priorityIndex].CellSelector = new UsageCellSelector();
            await SetUpTabItemList(_usageTypes.ElementAt(priorityIndex), TempTabbedFrame[priorityIndex], clearItems: clearItems);
            OnFirstTab(TabbedFrame[priorityIndex]);
            var i = 0;
            foreach (var type in _usageTypes)
            {
                if (i != priorityIndex)
                {
                    TabbedFrame[i].CellSelector = new UsageCellSelector();
                    // Tabs other than the priority one get new selectors on both frames, and their
                    // items stay in TempTabbedFrame.
                    TempTabbedFrame[i].CellSelector = new UsageCellSelector();
                    await SetUpTabItemList(type, TempTabbedFrame[i], clearItems: clearItems);
                    TabbedFrame[i].IsVisible = TempTabbedFrame[i].IsVisible;
                    TabbedFrame[i].UsageFilters = TempTabbedFrame[i].UsageFilters;
                }
                i += 1;
            }
        }

        //ALWAYS WILL HAVE AT LEAST 1 TAB, since this viewmodel gets the calls/messages/data from API
        public async Task ReloadAllWithPriority(int priorityIndex, bool applyFilters = false)
        {
            // Empties every tab in both frames, reloads the priority tab into TempTabbedFrame and
            // copies it across with OnFirstTab, then reloads the rest into TempTabbedFrame only.
            // applyFilters goes to every SetUpTabItemList call, which stores it in IsFiltered.
            foreach (TabbedFrameItem item in TabbedFrame)
            {
                item.Items.Clear();
            }

            foreach (TabbedFrameItem item in TempTabbedFrame)
            {
                item.Items.Clear();
            }

            await SetUpTabItemList(_usageTypes.ElementAt(priorityIndex), TempTabbedFrame[priorityIndex], applyFilters,clearItems: true);
            OnFirstTab(TabbedFrame[priorityIndex]);
            var i = 0;
            foreach (var type in _usageTypes)
            {
                if (i != priorityIndex)
                {
                    await SetUpTabItemList(type, TempTabbedFrame[i], applyFilters, clearItems: true);
                }
                i += 1;
            }
        }

        /// <summary>
        /// Filter categories are fetched before the data, and tab 0 is loaded first with its items
        /// cleared.
        /// </summary>
        public async Task FetchAllData()
        {
            await FetchFilterCategories();
            await FetchAllWithPriority(0, true);
        }

        /// <summary>
        /// Asks BusinessManager for the filter keys on a worker thread, passing true for a bill and
        /// false for a balance; any other UsageItem adds no filters. Each key becomes a Filter
        /// whose Name is the localized title, or the key itself when the key is unknown.
        /// </summary>
        public async Task FetchFilterCategories()
        {
            List<string> availableFilters = null;
            if (UsageItem is BillItem)
            {
                await Task.Run(() => availableFilters = BusinessManager.GetFilters(true));
            }
            else if (UsageItem is BalanceItem)
            {
                await Task.Run(() => availableFilters = BusinessManager.GetFilters(false));
            }
            
            if (availableFilters != null)
            {
                foreach (var item in availableFilters)
                {
                    Filter filter = new Filter();
                    filter.Type = item;
                    // Strings are compared by value, so a later duplicate of the first key would
                    // also get its panel visible.
                    if (item == availableFilters.First())
                    {
                        filter.LayoutVisibility = true;
                    }
                    switch (item)
                    {
                        case "DateRange":
                            filter.Name = AppResources.DateRangeTitle;
                            break;
                        case "Service":
                            filter.Name = AppResources.Service;
                            break;
                        case "Location":
                            filter.Name = AppResources.LocationTitle;
                            break;
                        case "Recipient":
                            filter.Name = AppResources.CalledNumberTitle;
                            break;
                        default:
                            filter.Name = item;
                            break;
                    }
                    CurrentTabDefaultFilters.Add(filter);
                }
            }
        }


        /**
         * Builds the filter part of the usage query string from the currently selected filters.
        **/
        public string SetUpFilterAPI()
        {
            // Example: FilterRoaming with FilterCountries FR and ES and no other filter gives
            // "&roamingOnly=True&country=FR,ES". Dates use dd/MM/yyyy with the invariant culture,
            // so the separators do not follow the device locale.
            StringBuilder filters = new StringBuilder();
            filters.Append(FilterStartDate == null ? "" : "&startDate=" + FilterStartDate?.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture));
            filters.Append(FilterEndDate == null ? "" : "&endDate=" + FilterEndDate?.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture));

            // Roaming takes precedence over home; home is sent only when roaming is off.
            if (FilterRoaming)
            {
                filters.Append("&roamingOnly=" + FilterRoaming);
                var countryCodes = new StringBuilder();
                foreach (var country in FilterCountries)
                {
                    if (country == FilterCountries.First())
                    {
                        countryCodes.Append(country.CountryCode);
                    }
                    else
                    {
                        countryCodes.Append("," + country.CountryCode);
                    }
                }
                // The country list is sent only when it holds countries and does not start with
                // All, so roaming over every country sends only roamingOnly.
                filters.Append((FilterCountries.Count > 0 && FilterCountries[0].Text != AppResources.All) ? "&country=" + countryCodes.ToString() : "");
            }
            else if (FilterHome)
            {
                filters.Append("&homeOnly=" + FilterHome);
            }

            // Origin is compared with both the literal "All" and AppResources.All. Destination is
            // sent only when it is exactly the empty string's opposite; a null FilterDestination
            // would still be appended.
            filters.Append((FilterOrigin == null || FilterOrigin.Text == "All" || FilterOrigin.Text == AppResources.All) ? "" : "&origin=" + Uri.EscapeDataString(FilterOrigin.Text));
            filters.Append(FilterDestination == "" ? "" : "&destination=" + Uri.EscapeDataString(FilterDestination ?? ""));

            return filters.ToString();
        }

        //&sort=origin,-amount,destination,datetime,charge
        public string SetUpSortingAPI()
        {
            // Joins SortingOptions in order as direction followed by type. A null AscOrDesc adds
            // nothing, so [datetime with null, amount with "-"] gives "datetime,-amount"; the
            // result is empty when no sort was chosen.
            var result = new StringBuilder();
            if (SortingOptions.Count != 0)
            {
                foreach (SortingCategory sort in SortingOptions)
                {
                    if (sort == SortingOptions.First())
                    {
                        result.Append(sort.AscOrDesc + sort.Type);
                    }
                    else
                    {
                        result.Append("," + sort.AscOrDesc + sort.Type);
                    }
                }
            }
            return result.ToString();
        }
        
        /// <summary>
        /// Turns one usage response into rows for tabitem. With firstSet it also refreshes the
        /// tab's filter options and adds a header row, and a row follows for each record. When
        /// clearItems is set and there are no records, a hidable tab is hidden unless filters are
        /// applied, and an empty-message cell is added.
        /// </summary>
        public void SetUpTabsAndFilters(KeyValuePair<string, string> type, TabbedFrameItem tabitem, UsageRecordsWrapper allUsageData, bool firstSet, bool clearItems)
        {
            ObservableCollection<UsageRecord> usageData = allUsageData.UsageRecords;

            if (usageData != null)
            {
                if (firstSet)
                {
                    if (allUsageData.FilterOptions != null)
                    {
                        tabitem.UsageFilters.Origins.Clear();
                        if (allUsageData.FilterOptions.Origins != null)
                        {
                            foreach (string orig in allUsageData.FilterOptions.Origins)
                            {
                                tabitem.UsageFilters.Origins.Add(new RadioCheckOptionViewModel(PerformChangeOrigin) { Text = orig });
                            }
                        }
                        tabitem.UsageFilters.RoamingLocations.Clear();
                        if (allUsageData.FilterOptions.RoamingLocations != null)
                        {
                            foreach (string roam in allUsageData.FilterOptions.RoamingLocations)
                            {
                                // Each location code becomes a RegionInfo display name; RegionInfo
                                // throws ArgumentException for a name it does not recognise.
                                tabitem.UsageFilters.RoamingLocations.Add(new CountryViewModel(PerformChangeCountry) { Text = new RegionInfo(roam).DisplayName, CountryCode = roam });
                            }
                        }
                        if (UsageItem is BillItem)
                        {
                            // For a bill, the preset range is widened to cover the bill period: it
                            // starts at the earlier of the response start and the bill start, and
                            // ends at the later of the response end and the bill date.
                            tabitem.UsageFilters.StartDatePreset = allUsageData.FilterOptions.StartDatePreset != null && allUsageData.FilterOptions.StartDatePreset < (UsageItem as BillItem).StartingDateTime ? allUsageData.FilterOptions.StartDatePreset : (UsageItem as BillItem).StartingDateTime;
                            tabitem.UsageFilters.EndDatePreset = allUsageData.FilterOptions.EndDatePreset != null && allUsageData.FilterOptions.EndDatePreset > (UsageItem as BillItem).BillDateTime ? allUsageData.FilterOptions.EndDatePreset : (UsageItem as BillItem).BillDateTime;
                        }
                        else //Balance
                        {
                            // For a balance, a missing preset falls back to today, and Dates is
                            // set only when the response gave a start.
                            var startdate = allUsageData.FilterOptions.StartDatePreset ?? DateTime.Today;
                            var enddate = allUsageData.FilterOptions.EndDatePreset ?? DateTime.Today;
                            tabitem.UsageFilters.StartDatePreset = startdate;
                            tabitem.UsageFilters.EndDatePreset = enddate;
                            if (allUsageData.FilterOptions.StartDatePreset != null)
                            {
                                Dates = startdate.ToShortDateString() + " - " + enddate.ToShortDateString();
                            }
                        }
                        
                        foreach (string inactiveType in allUsageData.FilterOptions.InactiveFilters)
                        {
                            tabitem.UsageFilters.InactiveFilters.Add(inactiveType);
                        }
                        //At time of generation value is null but home object is needed for memory, pick "United Kingdom"
                        tabitem.UsageFilters.Home = new CountryViewModel(PerformChangeCountry) { Text = "United Kingdom", CountryCode = "GB" };
                    }
                    // The header row is added only on the first set of a non-empty response; its
                    // volume column reads Volume for DATA, Description for OTHER and Duration
                    // otherwise.
                    if (usageData.Count != 0)
                    {
                        string volumeTitle;
                        if (type.Key == "DATA")
                        {
                            volumeTitle = AppResources.Volume;
                        }
                        else if (type.Key == "OTHER")
                        {
                            volumeTitle = AppResources.Description;
                        }
                        else
                        {
                            volumeTitle = AppResources.Duration;
                        }
                        tabitem.Items.Add(new UsageHeaderViewModel(this) { VolumeTitle = volumeTitle, NoOfColumns = 3, BalanceType = type.Key });
                    }
                }
                if (usageData.Count != 0)
                {
                    foreach (UsageRecord usageRecord in usageData)
                    {
                        // OTHER rows show the description in place of an amount and are not
                        // tappable.
                        tabitem.Items.Add(new UsageDataViewModel()
                        {
                            DateAndTime = usageRecord.UsageDateTime.ToShortDateString() + " " + usageRecord.UsageDateTime.ToShortTimeString(),
                            Volume = type.Key == "OTHER" ? usageRecord.Description : usageRecord.FormattedAmount,
                            Charges = usageRecord.FormattedCharge,
                            IsTapable = type.Key != "OTHER",
                            NoOfColumns = 3,
                            BalanceType = usageRecord.BalanceType,
                            Origin = usageRecord.Origin,
                            Destination = usageRecord.Destination,
                            Location = usageRecord.FullCountry
                        });
                    }
                    // Hidable tabs are shown again when a fresh load brings rows; appended pages
                    // leave visibility alone.
                    if (clearItems)
                    {
                        if (tabitem.IsHidable && tabitem.Items.Count > 0)
                        {
                            tabitem.IsVisible = true;
                        }
                    }
                }
            }
            // Also reached when firstSet is true but the response has no records.
            if ((usageData == null || usageData.Count == 0) && clearItems)
            {
                if (tabitem.IsHidable && !IsFiltered)
                {
                    tabitem.IsVisible = false;
                }
                InsertEmptyMessageCell(tabitem, type);
            }
        }

        /// <summary>
        /// Adds a message row naming the empty usage type; an unknown key gets empty text.
        /// </summary>
        public void InsertEmptyMessageCell(TabbedFrameItem tabitem, KeyValuePair<string, string> type)
        {
            EmptyCellViewModel error = new EmptyCellViewModel();
            switch (type.Key)
            {
                case "SMS":
                    error.Text = AppResources.NoUsageSMS;
                    break;
                case "CALLS":
                    error.Text = AppResources.NoUsageCalls;
                    break;
                case "DATA":
                    error.Text = AppResources.NoUsageData;
                    break;
                case "OTHER":
                    error.Text = AppResources.NoUsageOther;
                    break;
                default:
                    error.Text = "";
                    break;
            }
            tabitem.Items.Add(error);
        }

        /// <summary>
        /// Loads nothing in this class: it stores applyFilter in IsFiltered and completes at once.
        /// It is virtual, so a derived class can replace it; by default a page starts at offset 0
        /// and holds 12 records.
        /// </summary>
        public virtual Task SetUpTabItemList(KeyValuePair<string, string> type, TabbedFrameItem tabitem, bool applyFilter = false, int offset = 0, int limit = 12, bool clearItems = true, bool applySorting = true)
        {
            IsFiltered = applyFilter;
            return Task.CompletedTask;
        }

        /// <summary>
        /// Loads the next page when the given row is the last item of the tab whose Type equals the
        /// row's BalanceType. The offset is Items.Count - 1, so a tab holding a header and 12 rows
        /// gives 13 items and offset 12. clearItems false keeps the rows already shown, and
        /// IsFiltered reapplies the current filters.
        /// </summary>
        public async Task LazyLoadAsync(object item)
        {            
            //if usagedata
            if (item is UsageDataViewModel)
            {
                foreach (var tab in TabbedFrame.ToList())
                {
                    if ((item as UsageDataViewModel).BalanceType.Equals(tab.Type) && item as UsageDataViewModel == tab.Items[tab.Items.Count - 1])
                    {
                        await SetUpTabItemList(new KeyValuePair<string, string>(tab.Type, tab.Title), tab, IsFiltered, tab.Items.Count - 1, clearItems: false);
                    }
                }
                
            }
        }

        /**
         * Copies the loaded items and filters of the matching temporary tab onto the displayed tab.
        **/
        public void OnFirstTab(TabbedFrameItem item)
        {
            // Copies Items and UsageFilters from each temporary tab whose Title equals item's
            // Title onto the displayed tab at the same index; only item's Title is used. IsBusy
            // stays raised for the duration.
            IsBusy = true;
            //TempTabbedFrame preserves the original copy of the tab items required for data refine cleanup.

            var i = 0;
            foreach (var t in TempTabbedFrame.ToList())
            {
                if (item.Title == t.Title)
                {
                    TabbedFrame[i].Items = t.Items;
                    TabbedFrame[i].UsageFilters = t.UsageFilters;
                }
                i += 1;
            }
            IsBusy = false;
        }

        public void SetCurrentTab(int newItem)
        {
            CurrentTab = newItem;
        }
        #region Search Methods
        /// <summary>
        /// Rebuilds the service list for the current tab from that tab's Origins, keeping the
        /// entries whose text contains SearchedText without regard to case, behind a new All entry.
        /// SearchedText must not be null.
        /// </summary>
        public void SearchCommandExecute()
        {
            CurrentOrigins.Clear();
            foreach (var roamCountry in TabbedFrame[CurrentTab].UsageFilters.Origins)
            {
                CurrentOrigins.Add(roamCountry);
            }
            var allorigin = new ObservableCollection<RadioCheckOptionViewModel>();
            foreach (var origin in CurrentOrigins)
            {
                allorigin.Add(origin);
            }
            var matchingOrigins = allorigin.Where(origin => origin.Text.ToUpper().Contains(SearchedText.ToUpper()));
            // The "All" tick follows whether no specific service is chosen.
            // The query is deferred, so it reads allorigin only after CurrentOrigins has been
            // cleared, which is why it uses a copy.
            var val = FilterOrigin == null || FilterOrigin.Text == AppResources.All;
            CurrentOrigins.Clear();
            CurrentOrigins.Add(new RadioCheckOptionViewModel(PerformChangeOrigin) { Text = AppResources.All, IsOptionSelected = val });
            foreach (var origin in matchingOrigins)
            {
                CurrentOrigins.Add(origin);
            }
        }
        #endregion
    }
}
