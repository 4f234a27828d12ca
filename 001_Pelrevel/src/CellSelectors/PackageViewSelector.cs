/*
 * Chooses the content-view template for each row of the package and change-options lists by
 * testing the item's view-model type. Nine templates are built once in the constructor and reused
 * for every row. They cover package headers, products and product headers, component groups,
 * service activities, buttons, margins and empty spacer rows, with two type checks both leading to
 * the button template.
 */
using Pelrevel.ViewModels;
using Pelrevel.Views.ContentViews;
using Xamarin.Forms;

namespace Pelrevel.CellSelectors
{
    public class PackageViewSelector : DataTemplateSelector
    {
        private readonly DataTemplate _packageHeaderView;
        private readonly DataTemplate _productView;
        private readonly DataTemplate _buttonView;
        private readonly DataTemplate _marginView;
        private readonly DataTemplate _emptyView;
        private readonly DataTemplate _productDetailsForChangeOptionsView;
        private readonly DataTemplate _componentGroupDetailsForChangeOptionsView;
        private readonly DataTemplate _ProductHeaderView;
        private readonly DataTemplate _serviceActivityView;
        public PackageViewSelector()
        {
            _packageHeaderView = new DataTemplate(typeof(PackageHeaderView));
            _marginView = new DataTemplate(typeof(MarginView));
            _buttonView = new DataTemplate(typeof(ButtonView));
            _productView = new DataTemplate(typeof(DetailsForProductsInPackageView));
            _emptyView = new DataTemplate(typeof(EmptyView));
            // Change-options variants of the product and component-group details get their own
            // views, separate from the in-package product view.
            _productDetailsForChangeOptionsView = new DataTemplate(typeof(DetailsForProductsForChangeOptionsView));
            _componentGroupDetailsForChangeOptionsView = new DataTemplate(typeof(DetailsForComponentGroupForChangeOptionsView));
            _ProductHeaderView = new DataTemplate(typeof(ProductHeaderView));
            _serviceActivityView = new DataTemplate(typeof(ServiceActivityView));
        }
        /// <summary>
        /// Tests run in order and the first match wins, so a type deriving from two listed types
        /// gets the earlier template; unmatched items get null. GetType is called first, so the
        /// item must not be null.
        /// </summary>
        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            var type = item.GetType();
            if (item is ButtonViewModel)
            {
                return _buttonView;
            }
            if (item is PackageHeaderForPackageDetailsViewModel)
            {
                return _packageHeaderView;
            }
            if (item is DetailsForProductsInPackageViewModel)
                return _productView;
            if (item is EmptyCellViewModel)
                return _emptyView;
            if (item is MarginCellViewModel)
                return _marginView;
            if(item is ButtonView)
                return _buttonView;
            if(item is DetailsForProductsForChangeOptionsViewModel)
                return _productDetailsForChangeOptionsView;
            // DetailsForComponentGroupInPackageViewModel items get the change-options
            // component-group view.
            if(item is DetailsForComponentGroupInPackageViewModel)
                return _componentGroupDetailsForChangeOptionsView;
            if(item is ProductHeaderViewModel)
                return _ProductHeaderView;
            if(item is ServiceActivityViewModel)
                return _serviceActivityView;
            return null;

        }
    }
}
