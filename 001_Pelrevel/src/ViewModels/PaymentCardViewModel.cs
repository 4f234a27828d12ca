/*
 * Backs the payment-card option in a radio-style list. FetchPaymentCard loads the stored card from
 * BusinessManager into a private field and fills the number, expiry and logo labels.
 * PaymentCardDisplay then reads that same field to choose which of three states to show, so it
 * should run after a fetch. The callback passed to the constructor runs when the option's check
 * command fires, after which the self-service page is opened if the no-payment-method text is
 * showing. Each bound property raises a change notification from its setter.
 */
using pelrevel.mobile;
using System;
using pelrevel.mobile.BusinessLayer;
using pelrevel.mobile.BusinessLayer.Model;
using Pelrevel.Helpers;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Pelrevel.ViewModels
{
    /// <summary>
    /// view model for actual payment card
    /// </summary>
    public class PaymentCardViewModel : RadioCheckOptionViewModel
    {
        #region Fields

        /// <summary>
        /// Set only by FetchPaymentCard and null until then, which PaymentCardDisplay treats as
        /// having no card.
        /// </summary>
        private PaymentCard paymentCard;
        private ImageSource cardTypeLogo;
        private string cardNumber;
        private string cardExpiry;
        private bool showPaymentCard;
        private bool showNoPaymentMethodText;
        private bool showNoConnectionText;
        private bool paymentButtonVisibility;
        private bool paymentButtonEnabled;

        #endregion

        #region Properties

        /// <summary>
        /// Opens the configured self-service URL in the system browser through the
        /// Xamarin.Essentials Launcher.
        /// </summary>
        public System.Windows.Input.ICommand GoToSelfServiceCommand { get; }

        #endregion

        #region Constructors

        /// <summary>
        /// Leaves both commands unset.
        /// </summary>
        public PaymentCardViewModel()
        {
        }

        /// <summary>
        /// The callback is invoked with this instance each time CheckChangedCommand executes; this
        /// constructor sets the command itself rather than going through the base class's callback
        /// constructors.
        /// </summary>
        public PaymentCardViewModel(Action<PaymentCardViewModel> methodName)
        {

            GoToSelfServiceCommand = new Command(() =>
           {
               Launcher.OpenAsync(new Uri(CoreSettings.Current.SelfServiceUrl));
           });

            CheckChangedCommand = new Command(() =>
            {
                ExecuteCheckChangedCommand(methodName);
            });
        }

        /// <summary>
        /// Runs the callback first, so any state it changes is seen by the ShowNoPaymentMethodText
        /// check. The browser launch is queued onto the main thread from a background task. A
        /// malformed self-service URL makes the Uri constructor throw UriFormatException, which is
        /// caught so the command does nothing further.
        /// </summary>
        private void ExecuteCheckChangedCommand(Action<PaymentCardViewModel> method)
        {
            method.Invoke(this);
            if (ShowNoPaymentMethodText)
            {
                System.Threading.Tasks.Task.Run(() =>
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        try
                        {
                            Launcher.OpenAsync(new Uri(CoreSettings.Current.SelfServiceUrl));
                        }
                        catch (UriFormatException)
                        {
                        }
                    });
                });
            }
        }

        #endregion

        #region Properties

        public ImageSource CardTypeLogo
        {
            get => cardTypeLogo;
            set
            {
                cardTypeLogo = value;
                OnPropertyChanged(nameof(CardTypeLogo));
            }
        }

        public string CardNumber
        {
            get => cardNumber;
            set
            {
                cardNumber = value;
                OnPropertyChanged(nameof(CardNumber));
            }
        }

        public string CardExpiry
        {
            get => cardExpiry;
            set
            {
                cardExpiry = value;
                OnPropertyChanged(nameof(CardExpiry));
            }
        }

        public bool ShowPaymentCard
        {
            get => showPaymentCard;
            set
            {
                showPaymentCard = value;
                OnPropertyChanged(nameof(ShowPaymentCard));
            }
        }

        public bool ShowNoPaymentMethodText
        {
            get => showNoPaymentMethodText;
            set
            {
                showNoPaymentMethodText = value;
                OnPropertyChanged(nameof(ShowNoPaymentMethodText));
            }
        }

        public bool ShowNoConnectionText
        {
            get => showNoConnectionText;
            set
            {
                showNoConnectionText = value;
                OnPropertyChanged(nameof(ShowNoConnectionText));
            }
        }

        public bool PaymentButtonVisibility
        {
            get => paymentButtonVisibility;
            set
            {
                paymentButtonVisibility = value;
                OnPropertyChanged(nameof(PaymentButtonVisibility));
            }
        }

        public bool PaymentButtonEnabled
        {
            get => paymentButtonEnabled;
            set
            {
                paymentButtonEnabled = value;
                OnPropertyChanged(nameof(PaymentButtonEnabled));
            }
        }

        #endregion

        #region MethodName

        /// <summary>
        /// Chooses one of three mutually exclusive states from the fetched card. The API-failure
        /// marker UID shows the no-connection text, plus an error toast unless offlineMessage is
        /// the empty string. Any other non-empty UID shows the card. A null card or empty UID shows
        /// the no-payment-method text unless the gateway payment type is exactly "cybersource", in
        /// which case all three flags are false.
        /// </summary>
        public void PaymentCardDisplay(string offlineMessage)
        {
            if (paymentCard != null && paymentCard.cardUID == Constants.UID_ON_API_FAILURE_STR)
            {
                ShowPaymentCard = false;
                ShowNoPaymentMethodText = false;
                ShowNoConnectionText = true;
                if (offlineMessage != "")
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        DependencyService.Get<IDisplayMessage>().ShowToastMessage(offlineMessage, pelrevel.mobile.Message.MessageType.Error);
                    });
                }
            }
            else if (!string.IsNullOrEmpty(paymentCard?.cardUID))
            {
                ShowPaymentCard = true;
                ShowNoPaymentMethodText = false;
                ShowNoConnectionText = false;
            }
            else
            {
                ShowPaymentCard = false;
                ShowNoPaymentMethodText = BusinessManager.GetConfig(true).GatewayPaymentType.Equals("cybersource") ? false : true;
                ShowNoConnectionText = false;
            }
        }

        
        /// <summary>
        /// Blocks the calling thread until the background fetch completes, so the label updates
        /// below see the newly loaded card. When the UID is null, empty or the API-failure marker,
        /// the labels keep whatever values they had.
        /// </summary>
        public void FetchPaymentCard()
        {
            System.Threading.Tasks.Task.Run(() =>
            {
                paymentCard = BusinessManager.GetPaymentCard();
            }).Wait();

            if (!string.IsNullOrEmpty(paymentCard?.cardUID))
            {
                if (paymentCard.cardUID != Constants.UID_ON_API_FAILURE_STR)
                {
                    if (!string.IsNullOrEmpty(paymentCard.expDate))
                    {
                        // Only the part before the first space is parsed, and it must match
                        // yyyy-MM-dd exactly or ParseExact throws FormatException; the month is
                        // shown without a leading zero.
                        DateTime ExpDate = DateTime.ParseExact(paymentCard.expDate.Split(' ')[0], "yyyy-MM-dd", null);
                        CardExpiry = ResX.AppResources.Expiry + ": " + ExpDate.Month.ToString()+"/"+ExpDate.Year.ToString();
                    }
                    else
                    {
                        CardExpiry = ResX.AppResources.Expiry + ": " + ResX.AppResources.Unknown;
                    }

                    if (!string.IsNullOrEmpty(paymentCard.cardNo))
                    {
                        // A masked number is cut to its last eight characters, so
                        // "************1234" becomes "****1234"; this needs a string of at least
                        // eight characters. An unmasked number is shown as stored.
                        if (paymentCard.cardNo.Contains("**"))
                        {
                            CardNumber = ResX.AppResources.Card + ": " + paymentCard.cardNo.Substring(paymentCard.cardNo.Length - 8);
                        }
                        else
                        {
                            CardNumber = ResX.AppResources.Card + ": " + paymentCard.cardNo;
                        }
                    }
                    else
                    {
                        CardNumber = ResX.AppResources.Card + ": " + ResX.AppResources.Unknown;
                    }                    
                    CardTypeLogo = Helper.GetCardImage(paymentCard.cardType);
                }
            }
        }
        #endregion
    }
}
