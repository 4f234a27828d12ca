/*
 * Loads the signed-in account's personal, contact and bill-delivery details into bindable
 * properties, and decides from feature switches which sections are shown, editable or read-only.
 * FetchAllData wraps GetAccountDetails in IsBusy. GetAccountDetails reads personal details, auth
 * and login details from BusinessManager, fills the fields, and then sets the visibility flags.
 * Setting PickerSelectedItem maps the chosen label back to its delivery code and toggles the
 * address and email fields. SaveDetails checks the phone numbers and collects what differs from
 * the loaded Details; if anything differs it opens a popup, where ConfirmCommand saves and reloads
 * and RejectCommand reloads to drop the edits.
 */
using pelrevel.mobile.BusinessLayer;
using pelrevel.mobile.BusinessLayer.Model;
using Pelrevel.ResX;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using pelrevel.mobile;

namespace Pelrevel.ViewModels
{
    public class AccountDetailsViewModel : BaseViewModel, IRefreshableViewModel
    {
        string name;
        string userName;
        string _accountName;
        string billDeliveryMethod;
        string billingAddress;
        string emailAddress;
        string contactNumber;
        string alternateNumber;
        bool marketingConsent;
        PersonalDetails details;
        bool isBillDeliveryEnabled;
        bool isBillDeliveryVisible;
        bool isBillingAddressVisible;
        bool isEmailAddressVisible;
        bool isContactNumbersEnabled;
        bool isContactNumbersVisible;
        bool isMarketingConsentEnabled;
        bool isMarketingConsentVisible;
        bool isSaveDetailsButtonVisible;
        bool isSaveDetailsButtonEnabled = true;
        bool isPrimaryContact;
        bool isShowContactDisclaimer;
        string pickerSelectedItem;
        /// <summary>
        /// Code/label pair for the current picker label. It stays the default pair, with a null
        /// key, until some label matches.
        /// </summary>
        KeyValuePair<string, string> pickerSelectedPair;
        bool isPopupVisible;
        bool isAccountDetailsSectionVisible;
        /// <summary>
        /// Per-instance list of labels bound to the picker. GetAccountDetails fills it from the
        /// values of the static map.
        /// </summary>
        ObservableCollection<string> _billDeliveryOptions = new ObservableCollection<string>();

        /// <summary>
        /// Static map from delivery code to display label, shared by every instance and parsed once
        /// from a resource string of "code=label" entries separated by ';' (outer ';' are trimmed).
        /// For example "E=Email;P=Post;" gives {E: Email, P: Post}, and in "a=b=c" only "b" is
        /// kept. An entry without '=' or a repeated code makes this initializer throw when the
        /// class is first used. GetAccountDetails can add entries to it at run time.
        /// </summary>
        static Dictionary<string, string> billDeliveryOptions { get; } = 
            AppResources.DeliveryOptions.Trim(';').Split(';').ToList().Select(item => item.Split('=')).ToDictionary(s => s[0], s => s[1]);

        public string Name
        {
            get { return name; }
            set
            {
                name = value;
                OnPropertyChanged("Name");
            }
        }

        public string UserName
        {
            get { return userName; }
            set
            {
                userName = value;
                OnPropertyChanged("UserName");
            }
        }

        public string AccountName
        {
            get { return _accountName; }
            set
            {
                _accountName = value;
                OnPropertyChanged("AccountName");
            }
        }

        public string BillDeliveryMethod
        {
            get { return billDeliveryMethod; }
            set
            {
                billDeliveryMethod = value;
                OnPropertyChanged("BillDeliveryMethod");
            }
        }

        public string BillingAddress
        {
            get { return billingAddress; }
            set
            {
                billingAddress = value;
                OnPropertyChanged("BillingAddress");
            }
        }
        public string EmailAddress
        {
            get { return emailAddress; }
            set
            {
                emailAddress = value;
                OnPropertyChanged("EmailAddress");
            }
        }

        public string ContactNumber
        {
            get { return contactNumber; }
            set
            {
                contactNumber = value;
                OnPropertyChanged("ContactNumber");
            }
        }

        public string AlternateNumber
        {
            get { return alternateNumber; }
            set
            {
                alternateNumber = value;
                OnPropertyChanged("AlternateNumber");
            }
        }

        public bool MarketingConsent
        {
            get { return marketingConsent; }
            set
            {
                marketingConsent = value;
                OnPropertyChanged("MarketingConsent");
            }
        }

        public PersonalDetails Details
        {
            get { return details; }
            set
            {
                details = value;
                OnPropertyChanged("Details");
            }
        }

        public bool IsBillDeliveryEnabled
        {
            get { return isBillDeliveryEnabled; }
            set
            {
                isBillDeliveryEnabled = value;
                OnPropertyChanged("IsBillDeliveryEnabled");
            }
        }
        public bool IsBillDeliveryVisible
        {
            get { return isBillDeliveryVisible; }
            set
            {
                isBillDeliveryVisible = value;
                OnPropertyChanged("IsBillDeliveryVisible");
            }
        }

        public bool IsBillingAddressVisible
        {
            get { return isBillingAddressVisible; }
            set
            {
                isBillingAddressVisible = value;
                OnPropertyChanged("IsBillingAddressVisible");
            }
        }

        public bool IsEmailAddressVisible
        {
            get { return isEmailAddressVisible; }
            set
            {
                isEmailAddressVisible = value;
                OnPropertyChanged("IsEmailAddressVisible");
            }
        }

        public bool IsContactNumbersEnabled
        {
            get { return isContactNumbersEnabled; }
            set
            {
                isContactNumbersEnabled = value;
                OnPropertyChanged("IsContactNumbersEnabled");
            }
        }

        public bool IsContactNumbersVisible
        {
            get { return isContactNumbersVisible; }
            set
            {
                isContactNumbersVisible = value;
                OnPropertyChanged("IsContactNumbersVisible");
            }
        }

        public bool IsMarketingConsentEnabled
        {
            get { return isMarketingConsentEnabled; }
            set
            {
                isMarketingConsentEnabled = value;
                OnPropertyChanged("IsMarketingConsentEnabled");
            }
        }

        public bool IsMarketingConsentVisible
        {
            get { return isMarketingConsentVisible; }
            set
            {
                isMarketingConsentVisible = value;
                OnPropertyChanged("IsMarketingConsentVisible");
            }
        }

        public bool IsSaveDetailsButtonVisible
        {
            get { return isSaveDetailsButtonVisible; }
            set
            {
                isSaveDetailsButtonVisible = value;
                OnPropertyChanged("IsSaveDetailsButtonVisible");
            }
        }

        public bool IsPrimaryContact
        {
            get { return isPrimaryContact; }
            set
            {
                isPrimaryContact = value;
                OnPropertyChanged("IsPrimaryContact");
            }
        }

        public bool IsShowContactDisclaimer
        {
            get { return isShowContactDisclaimer; }
            set
            {
                isShowContactDisclaimer = value;
                OnPropertyChanged("IsShowContactDisclaimer");
            }
        }

        public bool IsSaveDetailsButtonEnabled
        {
            get { return isSaveDetailsButtonEnabled; }
            set
            {
                isSaveDetailsButtonEnabled = value;
                OnPropertyChanged("IsSaveDetailsButtonEnabled");
            }
        }

        /// <summary>
        /// The setter maps a label back to its code by scanning the map's values, and the first
        /// match wins. If no label matches, PickerSelectedPair keeps its previous value.
        /// PickerSelectedItemChanged then updates the address and email fields from that pair.
        /// </summary>
        public string PickerSelectedItem
        {
            get { return pickerSelectedItem; }
            set
            {
                pickerSelectedItem = value;
                OnPropertyChanged("PickerSelectedItem");
                foreach (var item in billDeliveryOptions)
                {
                    if (item.Value == pickerSelectedItem)
                    {
                        PickerSelectedPair = item;
                        break;
                    }
                }
                PickerSelectedItemChanged();
            }
        }

        /// <summary>
        /// Raises no change notification. It is read by PickerSelectedItemChanged, by SaveDetails
        /// and by ConfirmChanges, which sends its Key as the bill media code.
        /// </summary>
        public KeyValuePair<string, string> PickerSelectedPair
        {
            get { return pickerSelectedPair; }
            set
            {
                pickerSelectedPair = value;
            }
        }

        public bool IsPopupVisible
        {
            get { return isPopupVisible; }
            set
            {
                isPopupVisible = value;
                OnPropertyChanged("IsPopupVisible");
            }
        }

        public bool IsAccountDetailsSectionVisible
        {
            get { return isAccountDetailsSectionVisible; }
            set
            {
                isAccountDetailsSectionVisible = value;
                OnPropertyChanged("IsAccountDetailsSectionVisible");
            }
        }

        public ObservableCollection<string> BillDeliveryOptions
        {
            get
            {
                return _billDeliveryOptions;
            }

            set
            {
                _billDeliveryOptions = value;
                OnPropertyChanged("BillDeliveryOptions");
            }
        }

        public ICommand SaveDetailsCommand { get; }
        public ICommand ConfirmCommand { get; }
        public ICommand RejectCommand { get; }

        /// <summary>
        /// Replaced by each SaveDetails call that passes validation. It holds the new values
        /// themselves rather than field names, and only its Count decides whether the popup opens.
        /// </summary>
        public ObservableCollection<string> ModifiedFields { get; set; }

        /// <summary>
        /// The three commands are created only when App.IsAuthServiceEmpty is false. Otherwise they
        /// stay null and the bound buttons do nothing.
        /// </summary>
        public AccountDetailsViewModel()
        {
            if (!App.IsAuthServiceEmpty)
            {
                SaveDetailsCommand = new Command(async () => await SaveDetails());
                ConfirmCommand = new Command(async () => await ConfirmChanges());
                RejectCommand = new Command(async () => await RejectChanges());
            }
        }


        /// <summary>
        /// There is no try/finally here, so an exception from GetAccountDetails propagates with
        /// IsBusy still true.
        /// </summary>
        public async Task FetchAllData()
        {
            IsBusy = true;
            await GetAccountDetails();
            IsBusy = false;
        }

        async Task GetAccountDetails()
        {
            // The labels are copied only while the list is empty, so repeated refreshes add no
            // duplicates. Codes added later, at the unknown-code branch below, go into both this
            // list and the map.
            if (BillDeliveryOptions.Count == 0)
            {
                foreach (KeyValuePair<string, string> item in billDeliveryOptions)
                {
                    BillDeliveryOptions.Add(item.Value);
                }
            }

            Auth auth = null;
            LoginDetails loginDetails = null;

            // Each BusinessManager call runs on a thread-pool thread. Details is assigned inside
            // the lambda, so its change notification is raised from that thread.
            await Task.Run(() => Details = BusinessManager.GetPersonalDetails());
            await Task.Run(() => auth = BusinessManager.GetAuth(true));
            if (auth != null)
            {
                Name = auth.Name;
            }
            // Details is dereferenced from here on without a null check, so a null from
            // GetPersonalDetails throws a NullReferenceException at this line.
            AccountName = Details.GetName();

            await Task.Run(() => loginDetails = BusinessManager.GetLoginDetails());
            if (loginDetails != null)
            {
                UserName = loginDetails.Username;
            }

            BillDeliveryMethod = Details.BillMediaCd;
            BillingAddress = Details.BillingAddress;
            // When no billing email is stored, the login username is shown instead. loginDetails
            // is dereferenced only in that fallback branch.
            EmailAddress = string.IsNullOrEmpty(Details.BillingEmailAddress) ? loginDetails.Username : Details.BillingEmailAddress;
            ContactNumber = Details.PhoneNumber1;
            AlternateNumber = Details.PhoneNumber2;
            MarketingConsent = Details.MarketingConsent;

            IsPrimaryContact = Details.PrimaryContactFlag;
            // The `||` is evaluated before `?:`, so this reads (IsPrimaryContact || setting !=
            // "Y") ? false : true. The disclaimer therefore shows only for a non-primary contact
            // when the setting is "Y". For example, primary false with "Y" gives false || false,
            // which is false, so the result is true.
            IsShowContactDisclaimer = IsPrimaryContact || !CoreSettings.Current.ShowContactNumberDisclaimerYN.Equals("Y") ? false : true;

            // A service-access-only token hides every editable section and the save button, and it
            // skips all the switch logic below. IsAccountDetailsSectionVisible and the Enabled
            // flags keep whatever values they already had.
            if (BusinessManager.GetAuth(true).Token.ServiceAccessOnly)
            {
                IsBillDeliveryVisible = IsContactNumbersVisible = IsMarketingConsentVisible = IsSaveDetailsButtonVisible = false;
            }
            else
            {
                // Each of the three switches works the same way: "On" makes a section visible and
                // editable, "ReadOnly" makes it visible but not editable, and any other value
                // hides it. The string comparison is case-sensitive.
                if (CoreSettings.Current.FuncSwitchBillDeliveryOnOffReadOnly.Equals("On"))
                {
                    IsBillDeliveryVisible = IsBillDeliveryEnabled = true;
                }
                else if (CoreSettings.Current.FuncSwitchBillDeliveryOnOffReadOnly.Equals("ReadOnly"))
                {
                    IsBillDeliveryEnabled = false;
                    IsBillDeliveryVisible = true;
                }
                else
                {
                    IsBillDeliveryVisible = IsBillDeliveryEnabled = false;
                }

                if (CoreSettings.Current.FuncSwitchContactNumbersOnOffReadOnly.Equals("On"))
                {
                    IsContactNumbersVisible = IsContactNumbersEnabled = true;
                }
                else if (CoreSettings.Current.FuncSwitchContactNumbersOnOffReadOnly.Equals("ReadOnly"))
                {
                    IsContactNumbersEnabled = false;
                    IsContactNumbersVisible = true;
                }
                else
                {
                    IsContactNumbersVisible = IsContactNumbersEnabled = false;
                }

                if (CoreSettings.Current.FuncSwitchMarketingConsentOnOffReadOnly.Equals("On"))
                {
                    IsMarketingConsentVisible = IsMarketingConsentEnabled = true;
                }
                else if (CoreSettings.Current.FuncSwitchMarketingConsentOnOffReadOnly.Equals("ReadOnly"))
                {
                    IsMarketingConsentEnabled = false;
                    IsMarketingConsentVisible = true;
                }
                else
                {
                    IsMarketingConsentVisible = IsMarketingConsentEnabled = false;
                }

                // The picker is preselected only when bill delivery is visible.
                // IsBillDeliveryVisible is already set at this point, so the
                // PickerSelectedItemChanged call triggered by the assignments below sees its
                // current value. With an empty stored code, no label is selected.
                if (IsBillDeliveryVisible)
                {
                    if (string.IsNullOrEmpty(Details.BillMediaCd))
                    {
                        IsBillDeliveryVisible = true;
                    }
                    else if (billDeliveryOptions.ContainsKey(Details.BillMediaCd))
                    {
                        PickerSelectedItem = billDeliveryOptions[Details.BillMediaCd];
                    }
                    else
                    {
                        // A stored code that has no label is added as its own label, both to this
                        // instance's list and to the shared map. Because the map is static, later
                        // instances already find the code and list it from the map.
                        BillDeliveryOptions.Add(Details.BillMediaCd);
                        var item = new KeyValuePair<string, string>(Details.BillMediaCd, Details.BillMediaCd);
                        billDeliveryOptions.Add(item.Key, item.Value);
                        PickerSelectedItem = billDeliveryOptions[Details.BillMediaCd];
                    }
                }

                // The section shows when any of the three switches is "On" or "ReadOnly", which is
                // the same as at least one of the three sections being visible.
                if ((CoreSettings.Current.FuncSwitchBillDeliveryOnOffReadOnly.Equals("On")) ||
                    (CoreSettings.Current.FuncSwitchBillDeliveryOnOffReadOnly.Equals("ReadOnly")) ||
                    (CoreSettings.Current.FuncSwitchContactNumbersOnOffReadOnly.Equals("On")) ||
                    (CoreSettings.Current.FuncSwitchContactNumbersOnOffReadOnly.Equals("ReadOnly")) ||
                    (CoreSettings.Current.FuncSwitchMarketingConsentOnOffReadOnly.Equals("On")) ||
                    (CoreSettings.Current.FuncSwitchMarketingConsentOnOffReadOnly.Equals("ReadOnly")))
                {
                    IsAccountDetailsSectionVisible = true;
                }
                else
                {
                    IsAccountDetailsSectionVisible = false;
                }

                // The save button needs at least one editable section. When every visible section
                // is read-only, the section shows without the button.
                if (IsBillDeliveryEnabled || IsContactNumbersEnabled || IsMarketingConsentEnabled)
                {
                    IsSaveDetailsButtonVisible = true;
                }
                else
                {
                    IsSaveDetailsButtonVisible = false;
                }
            }
        }

        /// <summary>
        /// Does nothing while bill delivery is hidden. The selected code is checked against
        /// BillMediaPostal first, so a code found in both settings shows the billing address. A
        /// code found in neither hides both the address and the email fields.
        /// </summary>
        void PickerSelectedItemChanged()
        {
            if (IsBillDeliveryVisible)
            {
                if (CoreSettings.Current.BillMediaPostal.Contains(PickerSelectedPair.Key))
                {
                    IsBillingAddressVisible = true;
                    IsEmailAddressVisible = false;
                }
                else if (CoreSettings.Current.BillMediaEmail.Contains(PickerSelectedPair.Key))
                {
                    IsEmailAddressVisible = true;
                    IsBillingAddressVisible = false;
                }
                else
                {
                    IsEmailAddressVisible = false;
                    IsBillingAddressVisible = false;
                }
            }
        }

        /// <summary>
        /// The checks run in order: contact length, contact digits, alternate length, alternate
        /// digits. The first failure shows an error toast and returns, leaving ModifiedFields and
        /// the popup untouched. A null or empty number skips its checks.
        /// </summary>
        public async Task SaveDetails()
        {
            // Accepts one or more digits 0-9 only. For example, "+44 123" fails on the '+' and the
            // space.
            string pattern = @"^[0-9]+$";

            if (!string.IsNullOrEmpty(ContactNumber))
            {
                // The 30-character limit is checked before the pattern, so an over-long number
                // always reports the length error.
                if (ContactNumber.Length > 30)
                {
                    DependencyService.Get<IDisplayMessage>().ShowToastMessage(AppResources.ContactNumberLengthExceeded, pelrevel.mobile.Message.MessageType.Error);
                    return;
                }

                if (ContactNumber.Length > 0 && !Regex.IsMatch(ContactNumber, pattern))
                {
                    DependencyService.Get<IDisplayMessage>().ShowToastMessage(AppResources.ContactNumberInvalid, pelrevel.mobile.Message.MessageType.Error);
                    return;
                }
            }

            if (!string.IsNullOrEmpty(AlternateNumber))
            {
                if (!string.IsNullOrEmpty(AlternateNumber) && AlternateNumber.Length > 30)
                {
                    DependencyService.Get<IDisplayMessage>().ShowToastMessage(AppResources.AlternateNumberLengthExceeded, pelrevel.mobile.Message.MessageType.Error);
                    return;
                }

                if (AlternateNumber.Length > 0 && !Regex.IsMatch(AlternateNumber, pattern))
                {
                    DependencyService.Get<IDisplayMessage>().ShowToastMessage(AppResources.AlternateNumberInvalid, pelrevel.mobile.Message.MessageType.Error);
                    return;
                }
            }

            // Current values are compared with the Details loaded by the last GetAccountDetails,
            // and only the two numbers, the consent and the delivery code are compared. These are
            // plain string comparisons, so null and "" count as different.
            ModifiedFields = new ObservableCollection<string>();
            await Task.Run(() =>
            {
                if (ContactNumber != Details.PhoneNumber1)
                {
                    ModifiedFields.Add(ContactNumber);
                }

                if (AlternateNumber != Details.PhoneNumber2)
                {
                    ModifiedFields.Add(AlternateNumber);
                }

                if (MarketingConsent != Details.MarketingConsent)
                {
                    ModifiedFields.Add(MarketingConsent.ToString());
                }

                // The delivery code is compared only when a picker label has been matched, since
                // an empty key means no selection.
                if (!string.IsNullOrEmpty(PickerSelectedPair.Key))
                {
                    if (Details.BillMediaCd != PickerSelectedPair.Key)
                    {
                        ModifiedFields.Add(PickerSelectedPair.Key);
                    }
                }
            });


            // With no differences, a notify toast is shown. Otherwise the popup opens, and its
            // Confirm and Reject commands finish the flow.
            if (ModifiedFields.Count == 0)
            {
                DependencyService.Get<IDisplayMessage>().ShowToastMessage(AppResources.NoChangesMade, pelrevel.mobile.Message.MessageType.Notify);
            }
            else
            {
                IsPopupVisible = true;
            }
        }

        public async Task ConfirmChanges()
        {
            int responseCode = 99; //Indicates partial response(mean at least one succeed).
            // When no label has matched, this is the default pair's null key, and it is passed on
            // as the bill media code.
            string billMedia = PickerSelectedPair.Key;
            IsPopupVisible = false;
            IsBusy = true;
            try
            {
                // Runs on the calling thread rather than through Task.Run. A return of 0 means
                // full success; any value other than 0 and 99 leads to the failure toast below.
                responseCode = BusinessManager.SaveAccountDetails(billMedia, EmailAddress, ContactNumber, AlternateNumber, MarketingConsent);

                LastRefresh lastRefresh = RefreshManager.GetLastRefreshDateTime(StateInformation.RefreshType.UserDetails);
                // The user-details refresh record gets its last-attempt time replaced with
                // Helper.GetResetDateTime() before the fields are reloaded. This happens only when
                // the save did not throw.
                lastRefresh.LastRefreshAttempt = Helper.GetResetDateTime();
                RefreshManager.SetLastRefreshDateTime(lastRefresh);

                await GetAccountDetails();

            }
            #region ErrorMessages
            catch (ApiCallFailedException)
            {
                // An API failure is mapped to -1, so it ends in the failure toast. Any other
                // exception type propagates, with IsBusy still true and no toast.
                responseCode = -1;
            }
            #endregion
            // IsBusy is cleared before the toast is shown, whatever the outcome of the save.
            IsBusy = false;
            if (responseCode == 0)
            {
                DependencyService.Get<IDisplayMessage>().ShowToastMessage(AppResources.ChangesSaved, pelrevel.mobile.Message.MessageType.Success);
            }
            else if (responseCode == 99)
            {
                DependencyService.Get<IDisplayMessage>().ShowToastMessage(AppResources.ChangesSavedPartially, pelrevel.mobile.Message.MessageType.Notify);
            }
            else
            {
                DependencyService.Get<IDisplayMessage>().ShowToastMessage(AppResources.SaveChangesFailed, pelrevel.mobile.Message.MessageType.Error);
            }
        }

        /// <summary>
        /// Drops the edits by reloading everything from BusinessManager. FetchAllData sets IsBusy
        /// itself and clears it at its end, and the last line then closes the popup.
        /// </summary>
        public async Task RejectChanges()
        {
            IsBusy = true;
            await FetchAllData();
            IsPopupVisible = IsBusy = false;
        }
    }
}
