/*
 * Picks a radio-option view for a payment method by the option's Text key rather than by its type:
 * the keys cardPayment, gatewayPayment, creditPayment and byInvoice each map to one template built
 * in the constructor.
 */
using Pelrevel.ViewModels;
using Pelrevel.Views.ContentViews;
using Pelrevel.Views.ViewCells;
using Xamarin.Forms;

namespace Pelrevel.CellSelectors
{
    public class PaymentOptionViewSelector : DataTemplateSelector
    {
        private readonly DataTemplate _cardPayment;
        private readonly DataTemplate _gatewayPayment;
        private readonly DataTemplate _creditPayment;
        private readonly DataTemplate _addToInvoice;

        public PaymentOptionViewSelector()
        {
            _cardPayment = new DataTemplate(typeof(RadioPaymentCardMethodView));
            _gatewayPayment = new DataTemplate(typeof(RadioGatewayPaymentView));
            _creditPayment = new DataTemplate(typeof(RadioCreditPaymentView));
            _addToInvoice = new DataTemplate(typeof(RadioAddToInvoiceView));

        }

        /// <summary>
        /// Card needs both a PaymentCardViewModel and its key; later tests read Text through a
        /// RadioCheckOptionViewModel cast, so any item reaching them must be of that type. Keys
        /// compare case-sensitively, and an unknown key such as "cash" falls through to null.
        /// </summary>
        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            var type = item.GetType();
            if (item is PaymentCardViewModel && (item as PaymentCardViewModel).Text == "cardPayment")
            {
                return _cardPayment;
            }
            if ((item as RadioCheckOptionViewModel).Text == "gatewayPayment")
            {
                return _gatewayPayment;
            }
            if ((item as RadioCheckOptionViewModel).Text == "creditPayment")
            {
                return _creditPayment;
            }
            if ((item as RadioCheckOptionViewModel).Text == "byInvoice")
            {
                return _addToInvoice;
            }
            return null;
        }
    }
}
