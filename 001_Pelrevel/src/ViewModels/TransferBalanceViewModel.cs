/*
 * Drives the balance-transfer screen: the constructor seeds the maximum and the entered amount
 * from a balance item, the access number is checked for eligibility, a confirmation popup is
 * shown, and the confirmed transfer is submitted before the page stack returns to its root. The
 * TransferValue setter is the hub of the arithmetic, rounding each entry by unit type and
 * recomputing Amount and RemainBalance on every change. Most commands hand their work to Task.Run,
 * so network calls block a thread-pool thread, and alerts and toasts are sent back with
 * Device.BeginInvokeOnMainThread. IsBusy brackets the network calls.
 */
using Pelrevel.BusinessLayer.Model;
using pelrevel.mobile.BusinessLayer;
using pelrevel.mobile.Message;
using Pelrevel.ResX;
using Pelrevel.Views;
using Xamarin.Forms;
using Xamarin.Essentials;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using static System.Net.Mime.MediaTypeNames;


namespace Pelrevel.ViewModels
{
    public class TransferBalanceViewModel : BaseViewModel
    {
        private string gifteeAccessNo;
        private bool isTransferValidate;
        private bool isValidateAccessNoVisible;
        private string giftTransferDesc;
        private string transferableText;
        private object maxTransferableValue;
        private bool isPopupVisible;
        private string amount;
        private object remainBalance;
        private string serviceId;
        private int balanceDefinitionId;
        private int balanceLogicalId;
        private string balanceTypeValue;
        /// <summary>
        /// Navigation stack from the page, used after a successful transfer to pop back to the root
        /// page.
        /// </summary>
        protected INavigation navigationRef;

        public string GifteeAccessNo
        {
            get
            {
                return gifteeAccessNo;
            }
            set
            {
                gifteeAccessNo = value;
                // ServiceId follows each change of the access number, including one made by the
                // contact picker.
                this.ServiceId = this.GifteeAccessNo;
                OnPropertyChanged(nameof(GifteeAccessNo));
            }
        }

        public bool IsTransferValidate
        {
            get
            {
                return isTransferValidate;
            }
            set
            {
                isTransferValidate = value;
                OnPropertyChanged(nameof(IsTransferValidate));
            }
        }

        public bool IsValidateAccessNoVisible
        {
            get
            {
                return isValidateAccessNoVisible;
            }
            set
            {
                isValidateAccessNoVisible = value;
                OnPropertyChanged(nameof(IsValidateAccessNoVisible));
            }
        }

        public string GiftTransferDesc
        {
            get
            {
                return giftTransferDesc;
            }
            set
            {
                giftTransferDesc = value;
                OnPropertyChanged(nameof(GiftTransferDesc));
            }
        }

        public string TransferableText
        {
            get
            {
                return transferableText;
            }
            set
            {
                transferableText = value;
                OnPropertyChanged(nameof(TransferableText));
            }
        }

        public object MaxTransferableValue
        {
            get
            {
                return maxTransferableValue;
            }
            set
            {
                maxTransferableValue = value;
                OnPropertyChanged(nameof(MaxTransferableValue));
            }
        }
        /// <summary>
        /// Starts as a boxed int 0; after an assignment through the setter it holds an int or a
        /// double, depending on BalanceTypeValue.
        /// </summary>
        private object transferValue = 0;

        public object TransferValue
        {
            get
            {
                return transferValue;
            }
            set
            {

                // BalanceTypeValue must be set before the first non-empty assignment, because both
                // unit checks call Equals on it.
                if (!string.IsNullOrEmpty(value.ToString()))
                {
                    // TIME and QUANTITY are stored as whole numbers through Convert.ToInt32.
                    if (this.BalanceTypeValue.Equals("TIME") || this.BalanceTypeValue.Equals("QUANTITY"))
                    {
                        transferValue = Convert.ToInt32(value);  
                    }
                    else if (this.BalanceTypeValue.Equals("MONEY") || this.BalanceTypeValue.Equals("DATAVOLUME"))
                    {
                        // MONEY and DATAVOLUME keep two decimals, for example 12.346 becomes 12.35
                        // and 12.344 becomes 12.34.
                        transferValue = Math.Round(Convert.ToDouble(value),2);
                    }
                 }
                else
                {
                    transferValue = 0d;
                }
                // Runs for every assignment, including a unit type that matched neither branch and
                // so kept its previous stored value; Amount becomes the text form of whatever is
                // stored.
                this.Amount = transferValue.ToString();
                // Remaining balance is the maximum minus the stored value: with a maximum of 50
                // and a MONEY entry of 12.5 it becomes 37.5.
                this.RemainBalance = Convert.ToDouble(MaxTransferableValue) - Convert.ToDouble(transferValue);
                OnPropertyChanged(nameof(TransferValue));
            }
        }

        public bool IsPopupVisible
        {
            get
            {
                return isPopupVisible;
            }
            set
            {
                isPopupVisible = value;
                OnPropertyChanged(nameof(IsPopupVisible));
            }
        }

        public string Amount
        {
            get
            {
                return amount;
            }
            set
            {
                amount = value;
                OnPropertyChanged(nameof(Amount));
            }
        }

        public object RemainBalance
        {
            get
            {
                return remainBalance;
            }
            set
            {
                remainBalance = value;
                OnPropertyChanged(nameof(RemainBalance));
            }
        }

        public string ServiceId
        {
            get
            {
                return serviceId;
            }
            set
            {
                serviceId = value;
                OnPropertyChanged(nameof(ServiceId));
            }
        }

        public int BalanceDefinitionId
        {
            get
            {
                return balanceDefinitionId;
            }
            set
            {
                balanceDefinitionId = value;
                OnPropertyChanged(nameof(BalanceDefinitionId));
            }
        }

        public int BalanceLogicalId
        {
            get
            {
                return balanceLogicalId;
            }
            set
            {
                balanceLogicalId = value;
                OnPropertyChanged(nameof(BalanceLogicalId));
            }
        }

        public string BalanceTypeValue
        {
            get
            {
                return balanceTypeValue;
            }
            set
            {
                balanceTypeValue = value;
                OnPropertyChanged(nameof(BalanceTypeValue));
            }
        }

        /// <summary>
        /// Each get builds a new Command; its action runs the eligibility check on the thread pool
        /// so the UI thread is not held during the call.
        /// </summary>
        public ICommand ValidateAccessNoCommand
        {
            get
            {
                return new Command(() =>
                {
                    Task.Run(() => { this.GetBalanceTransfer(this.GifteeAccessNo); });
                });
            }
        }

        /// <summary>
        /// The transfer itself is sent only by ConfirmCommand; this command just leads to the
        /// confirmation step.
        /// </summary>
        public ICommand SubmitCommand
        {
            get
            {
                return new Command(() =>
                {
                    Task.Run(() => { this.Submit(); });
                });
            }
        }

        /// <summary>
        /// ConfirmChanges runs on the thread pool and blocks there for the duration of the submit
        /// call.
        /// </summary>
        public ICommand ConfirmCommand
        {
            get
            {
                return new Command(() =>
                {
                    Task.Run(() => { this.ConfirmChanges(); });
                });
            }
        }


        public ICommand RejectCommand
        {
            get
            {
                return new Command(() =>
                {
                    Task.Run(() => { this.RejectChanges(); });
                });
            }
        }

        /// <summary>
        /// Calls FetchMobileContact directly rather than through Task.Run, so the contact picker is
        /// started from the thread that executes the command.
        /// </summary>
        public Command ShowContactCommand
        {
            get
            {
                return new Command(() =>
                {
                    this.FetchMobileContact();
                });
            }
        }


        public TransferBalanceViewModel(INavigation navigation, BalanceItem balanceItem)
        {
            try
            {
                AccessNoValidationText = AppResources.PhoneNumbertoTransfer;
                this.navigationRef = navigation;
                GiftTransferDesc = AppResources.TransferbalanceDesc;
                IsValidateAccessNoVisible = true;
                // Keeps only the digits and dots of the formatted value, so "1,234.50 MB" becomes
                // "1234.50", which the invariant-culture parse reads as 1234.5.
                string value = new string(balanceItem.FormattedInitialValue.Where(c => char.IsDigit(c) || c == '.').ToArray());
                // Set before TransferValue on the next line, because that setter picks its
                // rounding from BalanceTypeValue.
                this.BalanceTypeValue = balanceItem.UnitSystemCd;
                // The chained assignment passes the parsed number through the TransferValue setter
                // first and then stores the same number as MaxTransferableValue, so the form opens
                // with the whole balance entered as the amount.
                MaxTransferableValue = TransferValue = Double.Parse(value, System.Globalization.CultureInfo.InvariantCulture);
                TransferableText = balanceItem.FormattedInitialValue.Replace(',', '\0');

                this.BalanceDefinitionId = balanceItem.BalanceDefinitionId;
                // FirstOrDefault yields 0 when the item has no logical ids.
                this.BalanceLogicalId = balanceItem.BalanceLogicalIds.FirstOrDefault();
            }
            catch (Exception ex)
            {
                // Any failure is written to the console, and the properties set before it keep
                // their values.
                Console.Write(ex.InnerException);
            }
        }

        /// <summary>
        /// To get the BalanceTransfer
        /// </summary>
        /// <param name="gifteeAccessNo">To get end user access number</param>
        private void GetBalanceTransfer(string gifteeAccessNo)
        {
            // A null or empty number shows an error alert and returns before IsBusy is touched.
            if (string.IsNullOrEmpty(gifteeAccessNo))
            {
                Device.BeginInvokeOnMainThread(() => { DependencyService.Get<pelrevel.mobile.IDisplayMessage>().ShowAlertMessage(AppResources.ValidMobileNoErrorMsg, MessageType.Error.ToString()); });
                return;
            }
            this.IsBusy = true;

            try
            {
                // A response code of 0 means the number is eligible; any other code clears the
                // flag and shows a toast on the main thread.
                int responseCode = pelrevel.mobile.BusinessLayer.BusinessManager.GetIsBalanceTranferrable(gifteeAccessNo).responseCode;
                this.IsBusy = false;
                if (responseCode == 0)
                {
                    this.IsTransferValidate = true;
                }
                else
                {
                    this.IsTransferValidate = false;
                    Device.BeginInvokeOnMainThread(() => { DependencyService.Get<pelrevel.mobile.IDisplayMessage>().ShowToastMessage(AppResources.AccessNumberNotEligibleDesc, pelrevel.mobile.Message.MessageType.Error); });
                }
            }
            catch (pelrevel.mobile.ApiCallFailedException ex)
            {
                // Only ApiCallFailedException is handled here; it clears the eligibility flag and
                // the busy state.
                this.IsTransferValidate = false;
                this.IsBusy = false;
                Console.Write(ex.InnerException);
            }
        }

        /// <summary>
        /// To open the popup to confirm submit
        /// </summary>
        private void Submit()
        {
            // IsBusy is raised and cleared around the popup flag, with no work between them.
            this.IsBusy = true;
            IsPopupVisible = true;
            this.IsBusy = false;
        }

        /// <summary>
        /// To confirm the transfer balance
        /// </summary>
        public void ConfirmChanges()
        {
            this.IsBusy = true;
            try
            {
                // The source is the primary access number; isCompleteTransfer is true only when
                // the amount equals the maximum, as with 50 of 50, and false for 12.5 of 50.
                int responseCode = pelrevel.mobile.BusinessLayer.BusinessManager.submitBalanceTransferrable(new BalanceTransfer()
                {
                    targetAmount = Convert.ToDouble(TransferValue),
                    balDefIdFrom = this.BalanceDefinitionId,
                    balLogicIdFrom = this.BalanceLogicalId,
                    sourceAccessNo = pelrevel.mobile.BusinessLayer.BusinessManager.GetPrimaryAccessNumber(),
                    targetAccessNo = GifteeAccessNo,
                    isCompleteTransfer = (Convert.ToDouble(TransferValue) == Convert.ToDouble(MaxTransferableValue))
                }).responseCode;
                // Reached only after the call returns, so the popup closes for both the success
                // code and any other code.
                this.IsPopupVisible = false;
                if (responseCode == 0)
                {
                    // The toast, the clearing of IsBusy and the pop to the root page all run on
                    // the main thread, since this method runs on a thread-pool thread.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        DependencyService.Get<pelrevel.mobile.IDisplayMessage>().ShowToastMessage(AppResources.TransferSuccess, pelrevel.mobile.Message.MessageType.Success);
                        this.IsBusy = false;
                        navigationRef.PopToRootAsync(true);
                    });
                }
                else
                {
                    this.IsBusy = false;
                    Device.BeginInvokeOnMainThread(() => { Device.BeginInvokeOnMainThread(() => { DependencyService.Get<pelrevel.mobile.IDisplayMessage>().ShowToastMessage(AppResources.Pleasetryagain, pelrevel.mobile.Message.MessageType.Error); }); });
                }
            }
            catch (pelrevel.mobile.ApiCallFailedException)
            {
                this.IsBusy = false;
                // Clears the eligibility flag, as a failed check in GetBalanceTransfer does.
                this.IsTransferValidate = false;
            }
        }

        /// <summary>
        /// Contains no await, so it completes synchronously: it closes the popup and leaves IsBusy
        /// false.
        /// </summary>
        public async Task RejectChanges()
        {
            this.IsBusy = true;
            this.IsPopupVisible = this.IsBusy = false;
        }

        /// <summary>
        /// To get the number from contact
        /// </summary>
        private async void FetchMobileContact()
        {
            try
            {
                var contact = await Xamarin.Essentials.Contacts.PickContactAsync();
                // A null contact returns without changing the access number.
                if (contact != null)
                {
                    // Takes the contact's first phone and keeps only its digits, so "+12 (34) 567"
                    // becomes "1234567". A contact with no phones throws here and ends in the
                    // catch below.
                    GifteeAccessNo = string.Join("", contact.Phones[0].ToString().Where(char.IsDigit));
                }
                else
                {
                    return;
                }
            }
            catch (Exception ex)
            {
                // Failures are only logged; as an async void method it reports nothing back to the
                // command that started it.
                pelrevel.mobile.BusinessLayer.Helper.Logger.Info("TransferBalance-FetchMobileContact", ex.Message);//Logging Exception
            }
        }
    }
}
