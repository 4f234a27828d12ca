using pelrevel.mobile.BusinessLayer;
using Pelrevel.ViewModels;
using Pelrevel.Views.ViewCells;
using Xamarin.Forms;

namespace Pelrevel.CellSelectors
{
    /// <summary>
    /// Services tab rows: package, service header, activity line, balance, empty, button and
    /// margin cells.
    /// </summary>
    public class ServiceCellSelector : DataTemplateSelector
    {
        private readonly DataTemplate _packageCell = new DataTemplate(typeof(PackageCell));
        private readonly DataTemplate _serviceHeaderCell = new DataTemplate(typeof(ServiceHeaderCell));
        private readonly DataTemplate _serviceActivityCell = new DataTemplate(typeof(ServiceActivityCell));
        private readonly DataTemplate _balanceCell = new DataTemplate(typeof(ServiceViewCell));
        private readonly DataTemplate _emptyCell = new DataTemplate(typeof(EmptyCell));
        private readonly DataTemplate _buttonCell = new DataTemplate(typeof(ButtonCell));
        private readonly DataTemplate _marginCell = new DataTemplate(typeof(MarginCell));

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            if (item is PackageViewModel)
            {
                return _packageCell;
            }
            if (item is ServiceHeaderViewModel)
            {
                return _serviceHeaderCell;
            }
            if (item is ServiceActivityViewModel)
            {
                return _serviceActivityCell;
            }
            if (item is BalanceItem)
            {
                return _balanceCell;
            }
            if (item is ButtonViewModel)
            {
                return _buttonCell;
            }
            if (item is MarginCellViewModel)
            {
                return _marginCell;
            }
            return _emptyCell;
        }
    }
}
