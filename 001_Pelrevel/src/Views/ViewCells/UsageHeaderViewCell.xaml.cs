/*
 * Builds a one-row header grid for usage listings each time the cell receives a binding context.
 * OnBindingContextChanged reads the column count from the bound header view model. It lays out
 * star-sized content columns, separated by one-unit divider columns, then calls AddLabel for each
 * heading. AddLabel places a bold label, wires its tap to the parent view model's header command
 * with a type key, and draws a divider in the next grid column.
 */
using SelfServicePCL;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelrevel.Views.ViewCells
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UsageHeaderViewCell : ViewCell
    {
        /// <summary>
        /// Count of content columns copied from the view model; divider columns are not included.
        /// </summary>
        private int NoOfColumns;
        TapGestureRecognizer sortTapGesture;


        public UsageHeaderViewCell()
        {
            InitializeComponent();
        }
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            if (BindingContext != null)
            {
                NoOfColumns = ((ViewModels.UsageHeaderViewModel)BindingContext).NoOfColumns;

                dynamicGrid.HeightRequest = 40;
                dynamicGrid.BackgroundColor = ColourHelper.HeadingBoxColour;
                dynamicGrid.HorizontalOptions = LayoutOptions.FillAndExpand;
                RowDefinition rowDefinition = new RowDefinition();
                rowDefinition.Height = new GridLength(1, GridUnitType.Star);
                dynamicGrid.RowDefinitions.Add(rowDefinition);

                // Star weights out of roughly 100 use integer division, so 3 columns give 33 each;
                // a count of zero would throw.
                int columnWidth = 100 / NoOfColumns;


                int firstColumnWidth;
                if(NoOfColumns==2)
                {
                    firstColumnWidth = columnWidth;
                }
                else
                {
                    // With more than two columns the first (date/time) column gets one and a half
                    // shares: for 3 columns, 33 + 33 / 2 = 49.
                    firstColumnWidth = columnWidth + columnWidth / 2;
                }

                ColumnDefinition columnDefinition1 = new ColumnDefinition();
                columnDefinition1.Width = new GridLength(firstColumnWidth, GridUnitType.Star);
                dynamicGrid.ColumnDefinitions.Add(columnDefinition1);

                // Content columns land at even grid indexes, with a one-unit absolute divider
                // column before each one after the first, so 3 columns give content at 0, 2, 4 and
                // dividers at 1 and 3.
                for (int i = 1; i < NoOfColumns; i++)
                {
                    ColumnDefinition divider2 = new ColumnDefinition();
                    divider2.Width = new GridLength(1);
                    dynamicGrid.ColumnDefinitions.Add(divider2);

                    ColumnDefinition columnDefinition = new ColumnDefinition();
                    columnDefinition.Width = new GridLength(columnWidth, GridUnitType.Star);
                    dynamicGrid.ColumnDefinitions.Add(columnDefinition);
                }

                int currentColumnCount = 0;
                AddLabel(ResX.AppResources.DateTime, "datetime", currentColumnCount);
                // Steps by two to skip the divider column.
                currentColumnCount = currentColumnCount + 2;
                if (NoOfColumns != 2)
                {
                    // SMS usage shows the called-number title with key "destination"; other
                    // balance types show the volume title with key "amount".
                    AddLabel(((ViewModels.UsageHeaderViewModel)BindingContext).BalanceType == "SMS" ? ResX.AppResources.CalledNumberTitle : ((ViewModels.UsageHeaderViewModel)BindingContext).VolumeTitle , ((ViewModels.UsageHeaderViewModel)BindingContext).BalanceType == "SMS" ? "destination" : "amount", currentColumnCount);
                    currentColumnCount = currentColumnCount + 2;

                }
                AddLabel(ResX.AppResources.Charges, "charge", currentColumnCount);

            }

        }

        private void AddLabel(string field, string type,int column)
        {
            Label label = new Label();

            // Only the final grid column gets right padding; every other label is padded on the
            // left.
            label.Margin = column == dynamicGrid.ColumnDefinitions.Count-1 ? new Thickness(0, 0, 10, 0) : new Thickness(10, 0, 0, 0);
            // Date/time text aligns to the start, while the other headings align to the end.
            label.HorizontalTextAlignment = column == 0 ? TextAlignment.Start : TextAlignment.End;
            label.TextColor = ColourHelper.Dark;
            label.FontAttributes = FontAttributes.Bold;
            label.VerticalTextAlignment = TextAlignment.Center;

            Grid.SetColumn(label, column);
            Grid.SetRow(label, 0);
            label.Text = field;
            sortTapGesture = new TapGestureRecognizer();
            // The type string passed as parameter tells the parent's HeaderClickCommand which
            // heading was tapped.
            sortTapGesture.Command = ((ViewModels.UsageHeaderViewModel)BindingContext).ParentVm.HeaderClickCommand;
            sortTapGesture.CommandParameter = type;
            label.GestureRecognizers.Add(sortTapGesture);
            dynamicGrid.Children.Add(label);

            // The column after a label is its divider slot; past the last column no divider is
            // drawn.
            column++;
            if (column < dynamicGrid.ColumnDefinitions.Count)
            {
                BoxView divider = new BoxView();
                divider.BackgroundColor = ColourHelper.SeparatorColour;
                divider.WidthRequest = 1;
                Grid.SetColumn(divider, column );
                Grid.SetRow(divider, 0);

                dynamicGrid.Children.Add(divider);
            }
        }
    }
}
