/*
 * Picks the cell template for each usage list item by the item's view-model type: header, data or
 * empty. The three templates are built once in the constructor, and the same instances are
 * returned for every matching item.
 */
using Pelrevel.ViewModels;
using Pelrevel.Views.ViewCells;
using Xamarin.Forms;

namespace Pelrevel.CellSelectors
{
    public class UsageCellSelector : DataTemplateSelector
    {
        private readonly DataTemplate _headerDataCell;
        private readonly DataTemplate _dataCell;
        private readonly DataTemplate _emptyCell;

        public UsageCellSelector()
        {
            _headerDataCell = new DataTemplate(typeof(UsageHeaderViewCell));
            _dataCell = new DataTemplate(typeof(UsageDataViewCell));
            _emptyCell = new DataTemplate(typeof(EmptyCell));
        }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            var viewModelType = item.GetType();

            if (item is UsageHeaderViewModel) return _headerDataCell;
            if (item is UsageDataViewModel) return _dataCell;
            if (item is EmptyCellViewModel) return _emptyCell;

            // Items of any other type get no template.
            return null;
        }
    }
}
