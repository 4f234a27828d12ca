/*
 * Shows usage data in tabbed lists, with sort and filter panels that slide up over the list. Both
 * constructors store a view model and call SetUpUsagePage, which binds the controls and hides both
 * panels. The bill constructor also sizes the filter panel and lets a tap on the arrow open the
 * date picker. OnFilterClicked and OnSortClicked call UIOpenSlideWindow, which disables the
 * background and hides the navigation bar; UICloseSlideWindow restores them. Panels are closed by
 * clearing the view model's SlideFilterWindow or SlideSortWindow flags.
 */
using System;
using Pelrevel.Triggers;
using Pelrevel.ViewModels;
using pelrevel.mobile.BusinessLayer;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelrevel.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UsagePage : ContentPage
    {
        /// <summary>
        /// Typed as the shared base, but BillDateIndexChanged casts BindingContext to
        /// BillUsageViewModel.
        /// </summary>
        private UsagePageViewModel _viewModel;
        /// <summary>
        /// Null until UIOpenSlideWindow first runs; the filter and sort handlers call that method
        /// before they attach handlers to this field.
        /// </summary>
        private TapGestureRecognizer doneTapGesture;
        private TapGestureRecognizer arrowGesture;

        public UsagePage (BillUsageViewModel billViewModel)
        {
			InitializeComponent ();
            _viewModel = billViewModel;
            SetUpUsagePage();
            // Space from the top of the list to the bottom of the scaled screen, e.g. a 800 high
            // device with ListViewY 200 gives 600.
            var height = Helper.GetDeviceScaledHeight() - UsageTabbedLists.ListViewY;
            AbsoluteLayout.SetLayoutBounds(filterView, new Rectangle(0, 1, 1, height));
            arrowGesture = new TapGestureRecognizer();
            arrowGesture.Tapped += (o2, e2) =>
            {
                BillDatesPicker.Focus();
            };
            PickerArrow.GestureRecognizers.Add(arrowGesture);
        }

        public UsagePage(BalanceUsageViewModel balanceViewModel)
        {
            InitializeComponent();
            _viewModel = balanceViewModel;
            SetUpUsagePage();
        }

        public void SetUpUsagePage()
        {
            NavigationPage.SetHasNavigationBar(this, true);
            Title = ResX.AppResources.ViewUsage;

            BindingContext = _viewModel;
            UsageTabbedLists.BindingContext = _viewModel;

            UsageTabbedLists.Create(_viewModel.TabbedFrame);
            SortListView.ItemTemplate = new DataTemplate(CreateSortOptionCell);
            filterView.BindingContext = _viewModel;
            FilterViewTranslate();
        }

        public void CalculateSlideViewsHeight()
        {
            var deviceH = Helper.GetDeviceScaledHeight();
            // Allows 35 per sort option plus 45, so 4 options need 185; the sort panel takes the
            // larger of this and the space below the list.
            int sortFilterHeight = _viewModel.CurrentSorting.Count * 35 + 45;
            var heightToNavBar = deviceH - UsageTabbedLists.ListViewY;
            if (heightToNavBar > sortFilterHeight)
            {
                AbsoluteLayout.SetLayoutBounds(sortView, new Rectangle(0, 1, 1, heightToNavBar));
            }
            else
            {
                AbsoluteLayout.SetLayoutBounds(sortView, new Rectangle(0, 1, 1, sortFilterHeight));
            }
            AbsoluteLayout.SetLayoutBounds(filterView, new Rectangle(0, 1, 1, heightToNavBar));
        }

        private void FilterViewTranslate()
        {
            // Starts both panels 500 units lower over 500 ms and hidden, so the open handlers can
            // slide them in.
            filterView.TranslateTo(filterView.TranslationX, filterView.TranslationY + 500, 500, Easing.Linear);
            filterView.IsVisible = false;
            sortView.TranslateTo(filterView.TranslationX, filterView.TranslationY + 500, 500, Easing.Linear);
            sortView.IsVisible = false;

            // Focus lifts the filter panel by 200 and Unfocus lowers it by 200, so the panel only
            // returns to its place when these messages come in pairs.
            MessagingCenter.Subscribe<EntryFocusedAction>(this, "Focus", (sender) =>
            {
                filterView.TranslateTo(filterView.TranslationX, filterView.TranslationY - 200, 500, Easing.Linear);
            });

            MessagingCenter.Subscribe<EntryFocusedAction>(this, "Unfocus", (sender) =>
            {
                filterView.TranslateTo(filterView.TranslationX, filterView.TranslationY + 200, 500, Easing.Linear);
            });
        }

        public void BillDateIndexChanged(System.Object sender, EventArgs e)
        {
            var bindingContext = (BillUsageViewModel)BindingContext;
            // The null-conditional call does nothing when there is no binding context.
            bindingContext?.BillDateIndexChangedAsync();
        }

        public void CloseFilterWindowAsync(System.Object sender, EventArgs e)
        {
            _viewModel.SlideFilterWindow = false;
        }

        public void CloseSortWindowAsync(System.Object sender, EventArgs e)
        {
            _viewModel.SlideSortWindow = false;
        }

        public void UICloseSlideWindow()
        {
            AboveFilters.Opacity = 1;
            AboveFilters.BackgroundColor = Color.Transparent;
            AboveFilters.GestureRecognizers.Remove(doneTapGesture);
            NavigationPage.SetHasNavigationBar(this, true);
            bottomButtons.IsVisible = true;
            BillDatesPicker.IsEnabled = true;
            UsageTabbedLists.IsEnabled = true;
        }

        public void OnClearAllClicked(object sender, EventArgs e)
        {
            // Resets the counter and state before GenerateFiltersData rebuilds the filter data in
            // the cleared state.
            _viewModel.NoOfFiltersApplied = 0;
            _viewModel.IsFiltersNumberVisible = false;
            _viewModel.FilterState = _viewModel.CLEARFILTERS;
            _viewModel.GenerateFiltersData();
        }

        public void OnFilterClicked(object sender, EventArgs e)
        {
            // Setup only runs while the panel is hidden, so a tap while it is open adds no second
            // recognizer or handler.
            if (!filterView.IsVisible)
            {
                _viewModel.GenerateFiltersData();
                filterContent.SetFirstFilter(_viewModel);
                bottomButtons.IsVisible = false;
                UIOpenSlideWindow("Filter");
                _viewModel.IsSlideFilterWindowEnabled = true;
                _viewModel.SlideFilterWindow = true;
                // UIOpenSlideWindow has just created a new recognizer, so each opening attaches
                // this handler once; the tap also runs OnRefineSearch with "Filter".
                doneTapGesture.Tapped += (o2, e2) =>
                {
                    _viewModel.SlideFilterWindow = false;
                };
                AboveFilters.GestureRecognizers.Add(doneTapGesture);
                
            }
            // Queued on the main thread; filter dates are updated only on the first call, after
            // which the flag is cleared.
            Device.BeginInvokeOnMainThread(() =>
            {
                if (_viewModel.FirstTimeFiltersCalled)
                {
                    _viewModel.UpdateFilterDates();
                    _viewModel.FirstTimeFiltersCalled = false;
                }
            });
        }

        void OnSortClicked(object sender, EventArgs e)
        {
            // Falls back to the option at PreselectedSortIndex when nothing is selected yet.
            if (_viewModel.SelectedSort == null)
            {
                _viewModel.SelectedSort = _viewModel.CurrentSorting[_viewModel.PreselectedSortIndex];
            }

            // Jumps to the first option without animation each time, even if the panel is already
            // open.
            SortListView.ScrollTo(_viewModel.CurrentSorting[0], ScrollToPosition.MakeVisible, false);

            if (!sortView.IsVisible)
            {
                bottomButtons.IsVisible = false;
                UIOpenSlideWindow("Sort");
                _viewModel.IsSlideSortWindowEnabled = true;
                _viewModel.SlideSortWindow = true;
                doneTapGesture.Tapped += (o2, e2) =>
                {
                    _viewModel.SlideSortWindow = false;
                };
                AboveFilters.GestureRecognizers.Add(doneTapGesture);
            }
        }

        public void UIOpenSlideWindow(string sender)
        {
            BillDatesPicker.IsEnabled = false;
            UsageTabbedLists.IsEnabled = false;
            NavigationPage.SetHasNavigationBar(this, false);
            AboveFilters.Opacity = 0.5;
            AboveFilters.BackgroundColor = SelfServicePCL.ColourHelper.DisabledBackgroundColour;
            // Detaches the old recognizer before replacing it, so only the current one stays on
            // the overlay; its command parameter says which panel opened.
            AboveFilters.GestureRecognizers.Remove(doneTapGesture);
            doneTapGesture = new TapGestureRecognizer();
            doneTapGesture.Command = _viewModel.OnRefineSearch;
            doneTapGesture.CommandParameter = sender;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // Passes FetchAllData to the first-appearance load and waits for it; the filter
            // defaults are bound and sorting and filtering enabled only after it completes.
            await _viewModel.DoOnFirstAppearanceAsync(_viewModel.FetchAllData);
            filterContent.SetBindings(_viewModel.CurrentTabDefaultFilters);

            _viewModel.IsFilterAndSortingEnabled = true;
        }
    }
}
