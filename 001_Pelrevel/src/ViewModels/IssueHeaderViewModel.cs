/*
 * Holds one issue together with its service and the maximum reply length, so a header can bind to
 * them, and offers a command that opens that issue's chat page. The constructor fills every field
 * except ServiceDescription, which the creator sets afterwards. IssueChatViewModel does this with
 * an object initializer. The three full properties raise change notices on each set.
 */
using System.Windows.Input;
using Xamarin.Forms;
using pelrevel.mobile.BusinessLayer;
using Pelrevel.Views;
using Pelrevel.Models;

namespace Pelrevel.ViewModels
{
    internal class IssueHeaderViewModel : BaseViewModel
    {

        /// <summary>
        /// Gets the type of the current service, some may hover over this value to get the servicenumber
        /// </summary>
        public string ServiceDescription { get; set; }

        private ServiceItem _service;

        private int maxReplyLength;

        private Issue issue;

        protected INavigation navigationRef;

        public ServiceItem Service
        {
            get
            {
                return _service;
            }
            set
            {
                _service = value;
                OnPropertyChanged("Service");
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

        /// <summary>
        /// Pushes the set of Chat messages for this issue when reading it is allowed.
        /// </summary>
        public ICommand IssueChatCommand
        {
            get
            {
                // A fresh Command is built on each read. It checks AllowReading when it runs, so a
                // later change to Issue is honoured.
                return new Xamarin.Forms.Command(() =>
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
            get
            {
                return issue;
            }
            set
            {
                issue = value;
                OnPropertyChanged("Issue");
            }
        }

        /// <summary>
        /// ServiceDescription stays null here until the caller assigns it, and it raises no change
        /// notice.
        /// </summary>
        public IssueHeaderViewModel(INavigation navigation, Issue issue, ServiceItem service, int maxReplyLength)
        {
            Issue = issue;
            Service = service;
            navigationRef = navigation;
            MaxReplyLength = maxReplyLength;
        }
    }
}
