/*
 * Shows one usage record as a single-row grid whose column count comes from the bound view model,
 * and shows or hides a secondary detail area when the primary area is tapped.
 * OnBindingContextChanged builds the column definitions and then calls AddLabel once per value.
 * AddLabel puts each value at an even column index and a separator box in the odd column after it.
 * On iOS the tap also raises a static event for listeners to react to the cell's size change.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Pelrevel.ViewModels;
using SelfServicePCL;

namespace Pelrevel.Views.ViewCells
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UsageDataViewCell : ViewCell
    {
        /// <summary>
        /// Counts data columns only, excluding the 1-unit separator columns between them.
        /// </summary>
        int NoOfColumns;
        /// <summary>
        /// Static, so one subscriber list is shared by every cell instance.
        /// </summary>
        public static event Action ViewCellSizeChangedEvent;

        public UsageDataViewCell()
		{
			InitializeComponent();
            // The detail area starts collapsed; each tap flips it.
            SecondaryData.IsVisible = false;
            var tapped = new TapGestureRecognizer();
            tapped.Tapped += (s, e) =>
            {
                SecondaryData.IsVisible = !SecondaryData.IsVisible;

                if (Device.RuntimePlatform == Device.iOS)
                {
                    ViewCellSizeChangedEvent?.Invoke();
                }
            };
            PrimaryData.GestureRecognizers.Add(tapped);
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // Without a view model there is nothing to lay out.
            if (BindingContext == null)
                return;

            dynamicGrid.BackgroundColor = ColourHelper.Light;
            dynamicGrid.HorizontalOptions = LayoutOptions.FillAndExpand;

            var rdef = new RowDefinition { Height = new GridLength(1, GridUnitType.Star) };
            dynamicGrid.RowDefinitions.Add(rdef);

            NoOfColumns = ((UsageDataViewModel)BindingContext).NoOfColumns;
            // Integer division: 3 columns gives 33; a zero count throws DivideByZeroException.
            var width = 100 / NoOfColumns;

            var remainingWidth = 0;
            // Outside the two-column case, the first column is made half again as wide: with 3
            // columns it gets 33 + 16 = 49 stars against 33 for the others.
            if(NoOfColumns == 2)
            {
                remainingWidth = width;
            }
            else {
                remainingWidth = width + (width / 2);
            }

            var cdef = new ColumnDefinition { Width = new GridLength(remainingWidth, GridUnitType.Star) };
            dynamicGrid.ColumnDefinitions.Add(cdef);

            var separator = 1;
            // For 3 data columns this yields widths [49*, 1, 33*, 1, 33*], five definitions in
            // all.
            while (separator < NoOfColumns)
            {
                var cdefSep = new ColumnDefinition { Width = new GridLength(1) };
                dynamicGrid.ColumnDefinitions.Add(cdefSep);
                cdef = new ColumnDefinition { Width = new GridLength(width, GridUnitType.Star) };
                dynamicGrid.ColumnDefinitions.Add(cdef);
                separator++;
            }
            var column = 0;
            AddLabel(((UsageDataViewModel)BindingContext).DateAndTime, column);
            // Steps over the separator column to the next data column.
            column += 2;

            // With two columns only the date and the charges are shown.
            if (NoOfColumns != 2)
            {
                if(((UsageDataViewModel)BindingContext).BalanceType == "SMS")
                {
                    AddLabel(((UsageDataViewModel)BindingContext).Destination, column);
                    ExpandedDestination.IsVisible = false;
                }
                else { 
                    AddLabel(((UsageDataViewModel)BindingContext).Volume, column);
                }

                column += 2;
            }
            AddLabel(((UsageDataViewModel)BindingContext).Charges, column);
        }

        private void AddLabel(string field, int column)
        {
            // The last column gets a right margin and the others a left margin; only column 0 is
            // start-aligned.
            var lbl = new Label
            {
                Margin = column == dynamicGrid.ColumnDefinitions.Count - 1 ? new Thickness(0, 0, 10, 0) : new Thickness(10,0,0,0),
                HorizontalTextAlignment = column == 0 ? TextAlignment.Start : TextAlignment.End,
                TextColor = ColourHelper.Dark,
            };

            if (Device.RuntimePlatform == Device.iOS)
            {
                lbl.FontSize = 12;
            }
            else if (Device.RuntimePlatform == Device.Android)
            {
                lbl.FontSize = 14;
            }
            lbl.VerticalTextAlignment = TextAlignment.Center;
            Grid.SetColumn(lbl, column);
            Grid.SetRow(lbl, 0);
            lbl.Text = field;
            dynamicGrid.Children.Add(lbl);

            // The slot after a label is its separator column; the last data column has none after
            // it.
            column++;

            if (column < dynamicGrid.ColumnDefinitions.Count)
            {
                var box = new BoxView { BackgroundColor = ColourHelper.SeparatorColour, WidthRequest = 1 };
                Grid.SetColumn(box, column);
                Grid.SetRow(box, 0);

                dynamicGrid.Children.Add(box);
            }
        }
	}
}
