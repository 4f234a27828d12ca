/*
 * Shows or hides each filter section by binding its visibility to the matching filter, and selects
 * the first applied filter in both the list view and the page view model.
 */
using System.Collections.ObjectModel;

using Pelrevel.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Pelrevel.ResX;
using Pelrevel.Controls;

namespace Pelrevel.Views.ContentViews {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FilterView : ContentView {
        public FilterView() {
            InitializeComponent();
        }

        /// <summary>
        /// Sections are matched by comparing Name with localized strings. A name that matches none
        /// is skipped, and a later filter with the same name rebinds the section, so the last one
        /// wins.
        /// </summary>
        public void SetBindings(ObservableCollection<Filter> Filters) {
            foreach (Filter f in Filters) {
                Binding b = new Binding() {
                    Source = f,
                    Path = "LayoutVisibility"
                };
                if (f.Name == AppResources.DateRangeTitle) {
                    DateRange.SetBinding(IsVisibleProperty, b);
                } else if (f.Name == AppResources.LocationTitle) {
                    Location.SetBinding(IsVisibleProperty, b);
                } else if (f.Name == AppResources.Service) {
                    Origin.SetBinding(IsVisibleProperty, b);
                } else if (f.Name == AppResources.CalledNumberTitle) {
                    Destination.SetBinding(IsVisibleProperty, b);
                }
            }
        }

        public void SetFirstFilter(UsagePageViewModel vm) {
            // Stays true only when no filter in the list is applied.
            bool first = true;
            foreach (Filter f in vm.CurrentTabDefaultFilters) {
                if (f.IsApplied) {
                    FilterListView.SelectedItem = f;
                    vm.SelectedFilter = f;
                    first = false;
                    break;
                }
            }
            if (first) {
                // Only the view model is cleared; the list view keeps whatever selection it had.
                vm.SelectedFilter = null;
            }

            // Guards the index access, and the unanimated scroll brings the first filter into view
            // at once.
            if (vm.CurrentTabDefaultFilters.Count > 0) {
                FilterListView.ScrollTo(vm.CurrentTabDefaultFilters[0], ScrollToPosition.MakeVisible, false);
            }
        }
    }
}
