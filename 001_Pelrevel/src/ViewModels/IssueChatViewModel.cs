using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Xamarin.Forms;
using Pelrevel.Models;
using pelrevel.mobile.BusinessLayer.Model;
using pelrevel.mobile;
using pelrevel.mobile.BusinessLayer;
using Pelrevel.Views;
using pelrevel.mobile.Message;
using static pelrevel.mobile.BusinessLayer.Helper;
using System.Net.Http;
using System.Windows.Input;

namespace Pelrevel.ViewModels
{
    /// <summary>
    /// View model behind the chat page for one issue: lists its replies, holds the draft reply,
    /// toggles reply versus reopen controls by whether the issue is open, and shows the reopen
    /// confirmation popup.
    /// </summary>
    internal class IssueChatViewModel : BaseViewModel
    {
        protected INavigation navigationRef;
        private ObservableCollection<Reply> _replies = new ObservableCollection<Reply>();
        private Issue _issue;
        public Issue Issue
        {
            get => _issue;
            set
            {
                _issue = value;
                OnPropertyChanged("Issue");
            }
        }
        private IssueHeaderViewModel issueHeader;
        private string newReply;
        private bool _reopenIssueButtonVisible;
        private bool _reopenIssueButtonEnabled;
        private bool _replyButtonEnabled;
        private bool _replyButtonVisible;
        private string _refreshText = string.Empty;
        private string closedIssueText = string.Empty;
        private bool _slideReplyWindow;
        private bool _isSlideReplyWindowEnabled;
        protected Boolean isPopupVisible;
        protected String _CustomPopUpTitle;
        protected String _confirmationMessage;
        private bool _isRefreshing;
        private int maxReplyLength;

        /// <summary>
        /// May be null; the header's ServiceDescription falls back to an empty string in that case.
        /// </summary>
        ServiceItem IssueService { get; set; }

        /// <summary>
        /// Contains all the replies of the issue
        /// </summary>
        public ObservableCollection<Reply> Replies
        {
            get
            {
                return _replies;
            }
            set
            {
                _replies = value;
                OnPropertyChanged("Replies");
            }
        }

        /// <summary>
        /// Contains all the items necessary for the IssueHeader which is all the data displayable on an Issue
        /// </summary>
        public IssueHeaderViewModel IssueHeader
        {
            get
            {
                return issueHeader;
            }
            set
            {
                issueHeader = value;
                OnPropertyChanged("IssueHeader");
            }
        }
        /// <summary>
        /// Contains the text of the new reply
        /// </summary>
        public string NewReply
        {
            get
            {
                return newReply;
            }
            set
            {
                newReply = value;
                OnPropertyChanged("NewReply");
            }
        }

        /// <summary>
        /// Boolean that indicated whether the reopen issue button is visible
        /// </summary>
        public bool ReopenIssueButtonVisible
        {
            get
            {
                return _reopenIssueButtonVisible;
            }
            set
            {
                _reopenIssueButtonVisible = value;
                OnPropertyChanged("ReopenIssueButtonVisible");
            }
        }

        /// <summary>
        /// Boolean that indicated whether the reopen issue button is enabled
        /// </summary>
        public bool ReopenIssueButtonEnabled
        {
            get
            {
                return _reopenIssueButtonEnabled;
            }
            set
            {
                _reopenIssueButtonEnabled = value;
                OnPropertyChanged("ReopenIssueButtonEnabled");
            }
        }

        /// <summary>
        /// Boolean that indicated whether the reply button is enabled
        /// </summary>
        public bool ReplyButtonEnabled
        {
            get
            {
                return _replyButtonEnabled;
            }
            set
            {
                _replyButtonEnabled = value;
                OnPropertyChanged("ReplyButtonEnabled");
            }
        }

        /// <summary>
        /// Boolean that indicated whether the reply button is visibile
        /// </summary>
        public bool ReplyButtonVisible
        {
            get
            {
                return _replyButtonVisible;
            }
            set
            {
                _replyButtonVisible = value;
                OnPropertyChanged("ReplyButtonVisible");
            }
        }

        /// <summary>
        /// Boolean that indicated whether we attempt to automatically scroll down on the new reply window
        /// </summary>
        public bool SlideReplyWindow
        {
            get
            {
                return _slideReplyWindow;
            }
            set
            {
                _slideReplyWindow = value;
                OnPropertyChanged("SlideReplyWindow");
            }
        }

        /// <summary>
        /// Boolean that states whether we are ready to auto-scroll down.
        /// </summary>
        public bool IsSlideReplyWindowEnabled
        {
            get
            {
                return _isSlideReplyWindowEnabled;
            }
            set
            {
                _isSlideReplyWindowEnabled = value;
                OnPropertyChanged("IsSlideReplyWindowEnabled");
            }
        }

        /// <summary>
        /// Boolean to check if popup is visible on the top page.
        /// </summary>
        public Boolean IsPopupVisible
        {
            get
            {
                return isPopupVisible;
            }
            set
            {
                isPopupVisible = value;
                OnPropertyChanged("IsPopupVisible");
            }
        }

        /// <summary>
        /// Title of the current popup on the page.
        /// </summary>
        public String CustomPopUpTitle
        {
            get
            {
                return _CustomPopUpTitle;
            }
            set
            {
                _CustomPopUpTitle = value;
                OnPropertyChanged("CustomPopUpTitle");
            }
        }

        /// <summary>
        /// Message of the current popup on the page.
        /// </summary>
        public String ConfirmationMessage
        {
            get
            {
                return _confirmationMessage;
            }
            set
            {
                _confirmationMessage = value;
                OnPropertyChanged("ConfirmationMessage");
            }
        }
        /// <summary>
        /// Boolean value to check if page is loading and try again button visibility.
        /// </summary>
        public bool IsRefreshing
        {
            get
            {
                return _isRefreshing;
            }
            set
            {
                _isRefreshing = value;
                OnPropertyChanged("IsRefreshing");
            }
        }

        /// <summary>
        /// A new Command is built on every get, so a binding that reads the property twice holds
        /// two distinct command objects.
        /// </summary>
        public ICommand RefreshCommand
        {
            get
            {
                //executed whenever the user pulls down to refresh
                return new Command(async () =>
                {
                    IsRefreshing = true;
                    // The refresh runs on the UI thread, as it rebuilds the bound replies; the
                    // spinner stays up until RefreshIssue finishes.
                    await RefreshIssue();
                    IsRefreshing = false;
                });
            }
        }

        public string RefreshText
        {
            get
            {
                return _refreshText;
            }
            set
            {
                _refreshText = value;
                OnPropertyChanged("RefreshText");
            }
        }

        public string ClosedIssueText
        {
            get
            {
                return closedIssueText;
            }
            set
            {
                closedIssueText = value;
                OnPropertyChanged("ClosedIssueText");
            }
        }

        public int MaxReplyLength
        {
            get
            {
                return maxReplyLength;
            }
            set
            {
                maxReplyLength = value;
                OnPropertyChanged("MaxReplyLength");
            }
        }

        public ICommand ReplyCommand { get; set; }
        public ICommand ReopenIssueCommand { get; set; }
        public ICommand RaiseIssueCommand { get; set; }
        public ICommand RejectCommand { get; set; }
        public ICommand ConfirmCommand { get; set; }

        /// <summary>
        /// Constructor calls and obtains the issue we need to build the necessary data.
        /// </summary>
        public IssueChatViewModel(INavigation navigation, Issue issue, ServiceItem service, int maxReplyLength)
        {
            Issue = issue;
            IssueService = service;
            navigationRef = navigation;
            MaxReplyLength = maxReplyLength;

            // Replies and commands are built here, so they are in place before the page binds.
            SetUpReplies(issue);
        }
        /// <summary>
        /// Sets up the Replies that will be added to the list.
        /// </summary>
        public void SetUpReplies(Issue issue)
        {
            IsBusy = true;
            // The list is emptied and refilled in place, so a refresh never leaves older replies
            // next to the new copy.
            Replies.Clear();

            //if there are any replies, add to the replies list
            if (issue.Replies.Count != 0)
            {
                foreach (Reply r in issue.Replies)
                {
                    // Every reply is shown in full in the chat, unlike a shortened summary.
                    r.ShowFullMessage = true;
                    Replies.Add(r);
                }
            }

            //Setting the issue header to the header view model.
            IssueHeader = new IssueHeaderViewModel(navigationRef, issue, IssueService, maxReplyLength)
            {
                ServiceDescription = IssueService == null ? "" : IssueService.ServiceType
            };

            //setup commands to the necessary control onclicked events.
            ReopenIssueCommand = new Xamarin.Forms.Command(() => ReopenIssue());
            RejectCommand = new Xamarin.Forms.Command(() => RejectChanges());
            ConfirmCommand = new Xamarin.Forms.Command(async () => await Confirm());
            ReplyCommand = new Xamarin.Forms.Command(() => ReplyIssue());

            //issue is just raised so it is open and we allow the user to reply to it.
            ReplyButtonVisible = issue.Open;
            // Reply and reopen are mutually exclusive: an open issue shows reply only, a closed
            // one shows reopen only.
            ReopenIssueButtonVisible = !ReplyButtonVisible;
            ReplyButtonEnabled = issue.Open;
            ReopenIssueButtonEnabled = !ReplyButtonEnabled;

            //new reply empty for now
            NewReply = "";

            if(!issue.Open)
            {
                // Only closed issues get a notice; AllowActions picks between the plain closed
                // text and the expired wording. On an open issue the previous text is left as it
                // was.
                ClosedIssueText = issue.AllowActions ? ResX.AppResources.IssueClosed : ResX.AppResources.IssueExpiredClosed;
            }

            IsBusy = false;
        }

        /// <summary>
        /// Calls all the functions necessary for performing a reply to an issue.
        /// </summary>
        public void ReplyIssue()
        {
            // Tells listeners a submit is underway before the draft is checked, so they are
            // notified even when the reply is empty.
            MessagingCenter.Send(this, "Submit");
            // An empty or null draft shows an error toast and sends nothing.
            if ( NewReply == "" || NewReply == null)
            {
                Device.BeginInvokeOnMainThread(() =>
               {
                   DependencyService.Get<IDisplayMessage>().ShowToastMessage(ResX.AppResources.NoChangesMade, MessageType.Error);
               });
                return ;
            }
            IsBusy = true;
            // ModifyIssue is async void and is not awaited, so IsBusy returns to false before the
            // request ends.
            ModifyIssue();
            IsBusy = false;
        }

        /// <summary>
        /// Reopening does not send anything here; it only opens the confirmation popup, and Confirm
        /// does the send.
        /// </summary>
        public void ReopenIssue()
        {
            IsBusy = true;
            ConfirmationMessage = ResX.AppResources.ReopenRequestMessage;
            CustomPopUpTitle = ResX.AppResources.ReopenIssue;
            IsPopupVisible = true;
            IsBusy = false;
        }

        /// <summary>
        /// Gives a popup confirmation before continuing on the selected actioned being done
        /// </summary>
        public async Task Confirm()
        {
            // The popup is closed first, so it goes away even when the empty-reply check stops the
            // send.
            IsPopupVisible = false;
            MessagingCenter.Send(this, "Submit");
            // Reopening also needs reply text, so an empty draft blocks the reopen request as
            // well.
            if (NewReply == "" || NewReply == null)
            {
                Device.BeginInvokeOnMainThread(async () =>
               {
                   DependencyService.Get<IDisplayMessage>().ShowToastMessage(ResX.AppResources.NoChangesMade, MessageType.Error);
               });
                return;
            }

            IsBusy = true;
            ModifyIssue();
            IsBusy = false;
        }

        /// <summary>
        /// Sends the new reply for the issue, reopening it when it is closed.
        /// </summary>
        public async void ModifyIssue()
        {
            try
            {
                // Passing !Issue.Open makes the same call reopen a closed issue and reply to an
                // open one. A result of 0 counts as success; any other value counts as failure.
                var success = await Task.Run(() => BusinessManager.ModifyIssue(Issue.Id, Issue.RelatedId, Issue.ServiceRelated, !Issue.Open, NewReply));
                if (success == 0)
                {
                    await SuccessfulIssueModified();
                }
                else
                {
                    Device.BeginInvokeOnMainThread(() =>
                   {
                       // The failure wording follows ReopenIssueButtonVisible, which is true only
                       // for a closed issue, so reopen and reply failures get different messages.
                       MessagingCenter.Send(this, "Modifying ssue has failed", ReopenIssueButtonVisible ? ResX.AppResources.ReopenIssueUnsuccessful : ResX.AppResources.IssueReplyUnsuccessful);
                   });
                }
            }
            catch (Exception ex)
            {

                var errorString = "";
                if (ex is ApiCallFailedException)
                {
                    var httpMessage = (ex as ApiCallFailedException).HttpMessage;
                    if (httpMessage != null)
                    {
                        // When the HTTP response is available, the numeric status is added to the
                        // message; for example, a 500 gives " (500)".
                        errorString = " (" + (int)httpMessage.StatusCode + ")";
                    }
                }

                MessagingCenter.Send(this, "Modifying ssue has failed", ResX.AppResources.ApiFailure + errorString);
            }
        }

        /// <summary>
        /// Refreshes the issue to allow the user to see thier latest post onscreen
        /// </summary>
        /// <returns></returns>
        private async Task SuccessfulIssueModified()
        {
            // This is read before RefreshIssue rebuilds the buttons, so it still describes the
            // issue as it was when the request was sent.
            var message = ReopenIssueButtonVisible ? ResX.AppResources.IssueReopened : ResX.AppResources.IssueResponded;
            Device.BeginInvokeOnMainThread(() =>
           {
               DependencyService.Get<IDisplayMessage>().ShowToastMessage(message, MessageType.Success);
           });

            await RefreshIssue();
        }

        /// <summary>
        /// Obtains the latest version of this issue and sets up its replies again.
        /// </summary>
        /// <returns></returns>
        private async Task RefreshIssue()
        {
            // A reply or a reopen leaves the issue open, so it is looked up among the open ones
            // first; a closed issue that is refreshed is found among the closed ones.
            var issueResult = BusinessManager.GetIssues(true, null, Issue.Id) ?? BusinessManager.GetIssues(false, null, Issue.Id);
            // A null result is treated as being offline, and the issue on screen is left
            // unchanged.
            if (issueResult == null)
            {
                DependencyService.Get<IDisplayMessage>().ShowToastMessage(ResX.AppResources.GenericOffline, MessageType.Success);
            }
            else
            {
                // Only the first match is used.
                var issue = issueResult[0];
                NewReply = "";
                // The page's Issue is replaced by the one built from the result, so the closed
                // notice and the replies follow the issue as it is now.
                Issue = new Issue(issue);
                SetUpReplies(Issue);
                // After the list is rebuilt, the page is asked to scroll to the newest reply.
                MessagingCenter.Send<IssueChatViewModel, string>(this, "Scroll to the end of the list", "scroll down");
                //set the last refresh date time
                var refreshDateObject = RefreshManager.GetLastRefreshDateTime(StateInformation.RefreshType.Issues);
                // The issues refresh time is recorded only when the fetch returned a result.
                refreshDateObject.LastRefreshAttempt = Helper.GetResetDateTime();
                RefreshManager.SetLastRefreshDateTime(refreshDateObject);
            }
        }

        /// <summary>
        /// Allows the system to know that the popup should be invisible.
        /// </summary>
        public void RejectChanges()
        {
            IsPopupVisible = false;
        }
    }
}
