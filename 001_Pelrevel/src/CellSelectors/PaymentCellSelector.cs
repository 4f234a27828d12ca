/*
 * Picks the list cell for each bound item: a PaymentItem gets a PaymentViewCell, and anything
 * else, null included, gets an empty cell.
 */
using Pelrevel.Views.ViewCells;
using Xamarin.Forms;

namespace Pelrevel.CellSelectors
{
    public class PaymentCellSelector : DataTemplateSelector
    {
        readonly DataTemplate _paymentViewCell;
        readonly DataTemplate _noPaymentCell;

        public PaymentCellSelector()
        {
            _paymentViewCell = new DataTemplate(typeof(PaymentViewCell));
            _noPaymentCell = new DataTemplate(typeof(EmptyCell));
        }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            // Both templates are built once in the constructor and reused for every item.
            if (!(item is pelrevel.mobile.BusinessLayer.PaymentItem))
                return _noPaymentCell;
            return _paymentViewCell;
        }
    }
}
