/*
 * Backs the summary view of one issue. It keeps the issue, its service, the navigation stack and
 * the maximum reply length, and decides whether a closed-issue notice shows. IssueChatCommand
 * opens the chat page for the issue when reading is allowed. IssueDescription, ShowReply,
 * LastReply and AllowReplies are plain auto-properties that raise no change notification.
 */
using System.Windows.Input;
using Pelrevel.Models;
using Pelrevel.ResX;
using pelrevel.mobile.BusinessLayer;
using Pelrevel.Views;
using Xamarin.Forms;

namespace Pelrevel.ViewModels
{
    class IssueBodyViewModel : BaseViewModel
    {
        public ServiceItem Service;
        protected INavigation navigationRef;
        private int noOfReplies;
        private int maxReplyLength;
        private Issue issue;
        private bool closedIssueVisible;

        public string IssueDescription { get; set; }


        public bool ShowReply { get; set; }

        public Pelrevel.Models.Reply LastReply { get; set; }

        public bool AllowReplies { get; set; }


        public int NoOfReplies
        {
            get { return noOfReplies; }
            set { noOfReplies = value; OnPropertyChanged("NoOfReplies"); }
        }


        #region Properties

        public int MaxReplyLength
        {
            get { return maxReplyLength; }
            set { maxReplyLength = value; OnPropertyChanged("MaxReplyLength"); }
        }

        /// <summary>
        /// A new Command is built on every read of this property. When Issue.AllowReading is false
        /// a tap does nothing, and the page push is not awaited. It passes the current issue field,
        /// so assigning Issue later changes which issue opens.
        /// </summary>
        public ICommand IssueChatCommand
        {
            get
            {
                return new Command(() =>
                {
				    if (Issue.AllowReading)
				    {
					    navigationRef.PushAsync(new IssueChatPage(issue, Service, MaxReplyLength));
				    }
				});
            }
        }

        public Issue Issue
        {
            get { return issue; }
            set { issue = value; OnPropertyChanged("Issue"); }
        }

        private string closedIssueText = string.Empty;
        public string ClosedIssueText
        {
            get { return closedIssueText; }
            set { closedIssueText = value; OnPropertyChanged("ClosedIssueText"); }
        }

        public bool ClosedIssueVisible
        {
            get { return closedIssueVisible; }
            set { closedIssueVisible = value; OnPropertyChanged("ClosedIssueVisible"); }
        }

        #endregion
        public IssueBodyViewModel(INavigation navigation, Issue issue, ServiceItem service, int maxReplyLength)
        {
            Issue = issue;
            navigationRef = navigation;
            AllowReplies = issue.AllowActions;

            MaxReplyLength = maxReplyLength;
            Service = service;

            // The notice shows only for a closed issue that can still be read. Its text is
            // IssueClosed when actions are allowed and IssueExpiredClosed otherwise; for example,
            // closed and readable with no actions gives the expired text. For open issues
            // ClosedIssueText stays empty.
            ClosedIssueVisible = !issue.Open && issue.AllowReading;
            if (ClosedIssueVisible)
            {
                ClosedIssueText = issue.AllowActions ? AppResources.IssueClosed : AppResources.IssueExpiredClosed;
            }
        }
    }
}
