/*
 * Handles date picker changes for a start/end range, writing each picked date into the view
 * model's filter properties, or null when its selected value equals its preset; picking a start
 * date also sets the end picker's lower bound.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Pelrevel.ViewModels;

namespace Pelrevel.Views.ContentViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DateRangeView : ContentView
    {
        public DateRangeView()
        {
            InitializeComponent();
        }

        private void OnStartDateSelected(object sender, DateChangedEventArgs args)
        {
            var bindingContext = BindingContext as UsagePageViewModel;
            // When the selected start value equals the start preset, the filter is cleared rather
            // than set to the picked date.
            if (bindingContext.CurrentStartDateSelected != bindingContext.CurrentStartDatePreset)
            {
                bindingContext.FilterStartDate = startDatePicker.Date;
            }
            else
            {
                bindingContext.FilterStartDate = null;
            }
            // This keeps the end picker from offering dates earlier than the chosen start.
            endDatePicker.MinimumDate = startDatePicker.Date;
        }

        private void OnEndDateSelected(object sender, DateChangedEventArgs args)
        {
            var bindingContext = BindingContext as UsagePageViewModel;
            // The end date follows the same rule, null when it matches the end preset.
            if (bindingContext.CurrentEndDateSelected != bindingContext.CurrentEndDatePreset)
            {
                bindingContext.FilterEndDate = endDatePicker.Date;
            }
            else
            {
                bindingContext.FilterEndDate = null;
            }
        }
    }
}
