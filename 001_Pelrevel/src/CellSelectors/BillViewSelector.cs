/*
 * Picks the bill screen's row template by the item's view-model type: a header view, a category
 * view, or one shared icon-label view for both PDF and usage items. The three templates are built
 * once in the constructor and reused for every item.
 */
using Pelrevel.ViewModels;
using Pelrevel.Views.ContentViews;
using Xamarin.Forms;

namespace Pelrevel.CellSelectors
{
    public class BillViewSelector : DataTemplateSelector
    {
        private readonly DataTemplate _billHeader;
        private readonly DataTemplate _billCategory;
        private readonly DataTemplate _billTapView;
        public BillViewSelector()
        {
            _billHeader = new DataTemplate(typeof(BillHeaderView));
            _billCategory = new DataTemplate(typeof(BillCategoryView));
            _billTapView = new DataTemplate(typeof(Controls.CustomIconLabelView));
        }
        /// <summary>
        /// Tests run in order and the first match wins, and an item of none of these types gets
        /// null; the item must be non-null, since GetType is called on it first.
        /// </summary>
        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            var type = item.GetType();
            if (item is BillItemViewModel)
            {
                return _billHeader;
            }
            if(item is BillCategoryViewModel)
            {
                return _billCategory;
            }
            if(item is BillPDFViewModel)
            {
                return _billTapView;
            }
            if(item is BillUsageIconLabelViewModel)
            {
                return _billTapView;
            }
            return null;
        }
    }
}
