/*
 * Backs a page for raising a support issue against either the whole account or one service's
 * access number. A constructor picks the level and builds the commands. FetchAllData then fills
 * the issue-type and identifier pickers and loads personal details, and RaiseIssue checks the
 * description before showing a confirmation popup. ConfirmCommand starts CreateIssueAsync on a
 * background task, which maps the chosen picker strings back to a code and an identifier and posts
 * the issue. It then either shows a toast, resets the issues refresh record and pops the page, or
 * sends a failure message through MessagingCenter. FetchAllData has to finish before a confirm,
 * because CreateIssueAsync reads Details and Types.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Pelrevel.BusinessLayer;
using Pelrevel.BusinessLayer.Model;
using Pelrevel.ResX;
using pelrevel.mobile;
using pelrevel.mobile.BusinessLayer;
using pelrevel.mobile.BusinessLayer.Model;
using Xamarin.Forms;

namespace Pelrevel.ViewModels
{
    class RaiseIssueViewModel : BaseViewModel
    {
        /// <summary>
        /// Holds only IssueType descriptions for the picker; CreateIssueAsync later matches the
        /// chosen description against Types to recover its code.
        /// </summary>
        private ObservableCollection<string> _issueTypes = new ObservableCollection<string>();
        public ObservableCollection<string> IssueTypes
        {
            get { return _issueTypes; }
            set
            {
                _issueTypes = value;
                OnPropertyChanged("IssueTypes");
            }
        }

        /// <summary>
        /// At account level the AccountIssue resource string comes first, followed by the AccessNo
        /// of each service in AllServices.
        /// </summary>
        private ObservableCollection<string> _issueIdentifiers = new ObservableCollection<string>();
        public ObservableCollection<string> IssueIdentifiers
        {
            get { return _issueIdentifiers; }
            set
            {
                _issueIdentifiers = value;
                OnPropertyChanged("IssueIdentifiers");
            }
        }

        /// <summary>
        /// Used only to pop this page after an issue has been raised.
        /// </summary>
        private Xamarin.Forms.INavigation navigation;
        /// <summary>
        /// Null when the account-level constructor is used; at service level its AccessNo becomes
        /// the initial identifier selection.
        /// </summary>
        private ServiceItem service;
        private string contactNumber;
        public string ContactNumber
        {
            get { return contactNumber; }
            set
            {
                contactNumber = value;
                OnPropertyChanged("ContactNumber");
            }
        }
        /// <summary>
        /// RaiseIssue requires this text to be non-empty and at most 200 characters before the
        /// confirmation popup appears.
        /// </summary>
        private string _issueDescription;
        public string IssueDescription
        {
            get { return _issueDescription; }
            set
            {
                _issueDescription = value;
                OnPropertyChanged("IssueDescription");
            }
        }
        /// <summary>
        /// Set by FetchAllData; CreateIssueAsync takes the responder name from it, so it must be
        /// loaded before an issue is created.
        /// </summary>
        private PersonalDetails details;
        public PersonalDetails Details
        {
            get { return details; }
            set
            {
                details = value;
                OnPropertyChanged("Details");
            }
        }
        protected bool isPopupVisible = false;
        public bool IsPopupVisible
        {
            get => isPopupVisible;
            set
            {
                isPopupVisible = value;
                OnPropertyChanged("IsPopupVisible");
            }
        }

        protected string _CustomPopUpTitle = null;
        public string CustomPopUpTitle
        {
            get => _CustomPopUpTitle;
            set
            {
                _CustomPopUpTitle = value;
                OnPropertyChanged("CustomPopUpTitle");
            }
        }

        protected string _confirmationMessage = null;
        public string ConfirmationMessage
        {
            get => _confirmationMessage;
            set
            {
                _confirmationMessage = value;
                OnPropertyChanged("ConfirmationMessage");
            }
        }

        protected string _issuePickerTitle = null;
        public string IssuePickerTitle
        {
            get => _issuePickerTitle;
            set
            {
                _issuePickerTitle = value;
                OnPropertyChanged("IssuePickerTitle");
            }
        }

        private bool _raiseIssueButtonEnabled = false;
        public bool RaiseIssueButtonEnabled
        {
            get => _raiseIssueButtonEnabled;
            set
            {
                _raiseIssueButtonEnabled = value;

                OnPropertyChanged("RaiseIssueButtonEnabled");
            }
        }

        private bool _raiseIssueButtonVisible = false;
        public bool RaiseIssueButtonVisible
        {
            get => _raiseIssueButtonVisible;
            set
            {
                _raiseIssueButtonVisible = value;

                OnPropertyChanged("RaiseIssueButtonVisible");
            }
        }

        /// <summary>
        /// Both selections are display strings, not codes or ids; CreateIssueAsync translates them
        /// back by string comparison.
        /// </summary>
        private string _selectedIssueType = null;
        private string _selectedIssueIdentifier = null;

        public string SelectedIssueType
        {
            get => _selectedIssueType;
            set
            {
                _selectedIssueType = value;
                OnPropertyChanged("SelectedIssueType");
            }
        }
        public string SelectedIssueIdentifier
        {
            get => _selectedIssueIdentifier;
            set
            {
                _selectedIssueIdentifier = value;
                OnPropertyChanged("SelectedIssueIdentifier");
            }
        }

        // Commands
        public ICommand RaiseIssueCommand { get; set; }
        public ICommand RejectCommand { get; set; }
        public ICommand ConfirmCommand { get; set; }
        /// <summary>
        /// Types keeps the full IssueType records behind the description strings; AllServices
        /// supplies the access numbers and their EquipUid values.
        /// </summary>
        private List<IssueType> Types = new List<IssueType>();
        private List<ServiceItem> AllServices = new List<ServiceItem>();

        /// <summary>
        /// The AccountIssue entry is added before FetchAllData runs, so it sits at index 0 and
        /// becomes the default selection.
        /// </summary>
        public RaiseIssueViewModel(INavigation navigation, List<ServiceItem> allServices) //Account level
        {
            this.navigation = navigation;
            IssuePickerTitle = AppResources.Issue;
            IssueIdentifiers.Add(AppResources.AccountIssue);
            AllServices = allServices;
            SetUpRaiseIssuePage(allServices);
        }
        /// <summary>
        /// No account entry is added at service level, so only access numbers are offered, with
        /// this service's number preselected.
        /// </summary>
        public RaiseIssueViewModel(INavigation navigation, List<ServiceItem> allServices, ServiceItem service) // Service level
        {
            this.navigation = navigation;
            this.service = service;
            IssuePickerTitle = AppResources.Service;
            SetUpRaiseIssuePage(allServices);
        }

        /// <summary>
        /// Both constructors call this, so at account level AllServices is assigned the same list a
        /// second time.
        /// </summary>
        public void SetUpRaiseIssuePage(List<ServiceItem> allServices)
        {
            RejectCommand = new Command(() => { RejectChanges(); });
            // The lambda is marked async but calls Confirm synchronously; Confirm itself hands the
            // network work to a background task.
            ConfirmCommand = new Command(async () => { Confirm(); });
            RaiseIssueCommand = new Command(() => { RaiseIssue(); });
            AllServices = allServices;
        }

        /// <summary>
        /// Adds to the existing collections instead of replacing them, so an account entry added by
        /// the constructor keeps its place ahead of the fetched ones.
        /// </summary>
        public async Task FetchAllData()
        {
            Types = BusinessManager.GetIssueTypes();
            if (Types.Count != 0)
            {
                foreach (IssueType type in Types)
                {
                    IssueTypes.Add(type.Description);
                }
                // Defaults the type picker to the first description; when no types come back,
                // SelectedIssueType stays null.
                SelectedIssueType = IssueTypes[0];
            }
            // Access numbers are appended after any account option. The account entry is chosen at
            // account level, the service the page was opened from at service level.
            if (AllServices.Count != 0)
            {
                foreach (ServiceItem item in AllServices)
                {
                    IssueIdentifiers.Add(item.AccessNo);
                }
                SelectedIssueIdentifier = service?.AccessNo ?? IssueIdentifiers[0];
            }
            // Personal details are fetched on a background thread, and ContactNumber is copied
            // from PhoneNumber1 only after the await returns.
            await Task.Run(() => { return Details = BusinessManager.GetPersonalDetails(); });
            ContactNumber = Details.PhoneNumber1;
        }

        /// <summary>
        /// Whitespace-only text passes, because only null and empty are checked. Example: a
        /// 201-character description gets the DescriptionIsToLong toast, while a 200-character one
        /// opens the confirmation popup.
        /// </summary>
        public void RaiseIssue()
        {
            if (IssueDescription == "" || IssueDescription == null)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    DependencyService.Get<IDisplayMessage>().ShowToastMessage(AppResources.NoDescriptionEntered, pelrevel.mobile.Message.MessageType.Error);
                });
            }
            else if (IssueDescription.Length > 200)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    DependencyService.Get<IDisplayMessage>().ShowToastMessage(AppResources.DescriptionIsToLong, pelrevel.mobile.Message.MessageType.Error);
                });
            }
            else
            {
                IsBusy = true;
                ConfirmationMessage = AppResources.RaiseIssueConfirmationMsg;
                CustomPopUpTitle = AppResources.RaiseIssue;
                IsPopupVisible = true;
                IsBusy = false;
            }
        }
        /// <summary>
        /// Starts CreateIssueAsync without awaiting it, so IsBusy is already false while the
        /// request is still running; the result arrives later as a toast or a MessagingCenter
        /// message.
        /// </summary>
        public void Confirm()
        {
            IsPopupVisible = false;
            IsBusy = true;
            Task.Run(() =>
            {
                CreateIssueAsync();
            });
            IsBusy = false;
        }

        public void RejectChanges()
        {

            IsPopupVisible = false;
        }

        /// <summary>
        /// Declared async void, so callers cannot await it or catch its exceptions; failures of the
        /// create call are caught here and reported as messages instead.
        /// </summary>
        public async void CreateIssueAsync()
        {
            string value = "";
            bool hasService = false;

            // Compares against the same resource string used to build the picker entry; value then
            // carries AccountNo and hasService stays false.
            if (SelectedIssueIdentifier == AppResources.AccountIssue)
            {
                value = AccountNo;
            }
            else
            {
                // There is no break, so if two services share an AccessNo the last match's
                // EquipUid wins; if none matches, value stays empty and hasService false.
                foreach (ServiceItem item in AllServices)
                {
                    if (SelectedIssueIdentifier == item.AccessNo)
                    {
                        value = item.EquipUid.ToString();
                        hasService = true;
                    }
                }
            }

            string typecode = "";
            // Empty when no description matches; when descriptions repeat, the code of the last
            // match is used.
            foreach (IssueType issue in Types)
            {
                if (issue.Description == SelectedIssueType)
                {
                    typecode = issue.Code;
                }
            }
            // The issue starts with a single reply that holds the description, stamped with the
            // current time in Unix milliseconds.
            ReplyItem newReply = new ReplyItem(new ResponderItem(Details.GetName(), true),
                DateTimeOffset.Now.ToUnixTimeMilliseconds(),
                IssueDescription);
            List<ReplyItem> replies = new List<ReplyItem>();
            replies.Add(newReply);
            // hasService is true exactly when value holds a service's EquipUid rather than the
            // account number or an empty string.
            IssueItem newIssue = new IssueItem(-1,
            SelectedIssueType,
            typecode,
            DateTimeOffset.Now.ToUnixTimeMilliseconds(),
            DateTimeOffset.Now.ToUnixTimeMilliseconds(),
            replies,
            true,
            true,
            false,
            hasService,
            value);
            //Call POST method
            int response;
            try
            {
                response = await Task.Run(() =>
                {
                    return BusinessManager.CreateIssue(newIssue);
                });
            }
            catch (Exception ex)
            {
                string exceptionInfo = "";
                // Only an ApiCallFailedException with an HttpMessage adds a status suffix. For
                // example, a 503 response yields ApiFailure followed by " (503)"; any other
                // exception sends ApiFailure alone.
                if (ex is ApiCallFailedException)
                {
                    var val = ((ApiCallFailedException)ex).HttpMessage;
                    if (val != null)
                    {
                        var code = val.StatusCode;
                        exceptionInfo = " (" + (int)val.StatusCode + ")";
                    }
                }
                Device.BeginInvokeOnMainThread(() =>
                {
                    // Subscribers must register for this exact message string with this view model
                    // type as sender, because MessagingCenter matches on both.
                    MessagingCenter.Send(this, "Raising a new Issue has failed", AppResources.ApiFailure + exceptionInfo);
                });
                return;
            }

            //Successful call to API 
            if (response == 0)
            {
                // A response of 0 counts as success; the success steps run on the main thread
                // because they end by popping the navigation stack.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await SuccessfulIssueRaised();
                });
            }
            else
            {
                // A non-zero response is reported through the same message key as an exception,
                // but with the RaiseIssueUnsuccessful text.
                Device.BeginInvokeOnMainThread(() =>
                {
                    MessagingCenter.Send(this, "Raising a new Issue has failed", AppResources.RaiseIssueUnsuccessful);
                });
            }
        }

        /// <summary>
        /// Shows the success toast, then sets the Issues refresh record's LastRefreshAttempt to
        /// Helper.GetResetDateTime(), saves the record and leaves the page.
        /// </summary>
        private async Task SuccessfulIssueRaised()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                DependencyService.Get<IDisplayMessage>().ShowToastMessage(AppResources.IssueRaised, pelrevel.mobile.Message.MessageType.Success);
            });
            LastRefresh refreshDateTimes = RefreshManager.GetLastRefreshDateTime(StateInformation.RefreshType.Issues);
            refreshDateTimes.LastRefreshAttempt = Helper.GetResetDateTime();
            RefreshManager.SetLastRefreshDateTime(refreshDateTimes);
            await navigation.PopAsync();
        }
    }
}
