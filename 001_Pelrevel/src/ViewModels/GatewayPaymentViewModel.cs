/*
 * Represents a payment-gateway option in a payment choice list. It has a flag for showing the CRM
 * card message and a command that opens the self-service URL. Tapping the option hands this
 * instance to the callback passed to the constructor.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace Pelrevel.ViewModels
{
    public class GatewayPaymentViewModel : RadioCheckOptionViewModel
    {
        private bool _isCrmCardMsgVisible;
        public bool IsCrmCardMsgVisible
        {
            get { return _isCrmCardMsgVisible; }
            set
            {
                _isCrmCardMsgVisible = value;
                OnPropertyChanged("IsCrmCardMsgVisible");
            }
        }

        public ICommand GoToSelfServiceCommand { get; }

        public GatewayPaymentViewModel(Action<GatewayPaymentViewModel> methodName, bool IsCrmCardMsgVisible)
        {
            this.IsCrmCardMsgVisible = IsCrmCardMsgVisible;
            this.CheckChangedCommand = new Xamarin.Forms.Command(() => { this.ExecuteCheckChangedCommand(methodName); });

            // The launch is queued onto the main thread from a background task. An invalid
            // SelfServiceUrl makes new Uri throw UriFormatException, which is caught and ignored,
            // so the tap then does nothing.
            GoToSelfServiceCommand = new Command(() =>
            {
                Task.Run(() =>
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        try
                        {
                            _ = Xamarin.Essentials.Launcher.OpenAsync(new Uri(CoreSettings.Current.SelfServiceUrl));
                        }
                        catch (UriFormatException)
                        {
                        }
                    });
                });
            });
        }

        private void ExecuteCheckChangedCommand(Action<GatewayPaymentViewModel> method)
        {
            method.Invoke(this);
        }
    }
}
