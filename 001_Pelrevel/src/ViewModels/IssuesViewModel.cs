using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using Pelrevel.CellSelectors;
using Pelrevel.Helpers;
using Pelrevel.Models;
using Pelrevel.ResX;
using Pelrevel.Views;
using pelrevel.mobile;
using pelrevel.mobile.BusinessLayer;
using pelrevel.mobile.BusinessLayer.Model;
using Microsoft.AppCenter.Crashes;
using static StateInformation;
using Xamarin.Forms;

namespace Pelrevel.ViewModels
{
    /// <summary>
    /// Keeps two parallel tab lists built in the same order, one per status. TabbedFrame is what
    /// the switcher shows; TempTabbedFrame is filled first, and its items are then handed to
    /// TabbedFrame. Tab indexes in both lists line up with the enumeration order of StatusTypes.
    /// </summary>
    class IssuesViewModel : BaseViewModel, ITabFrameViewModel, IRefreshableViewModel
    {
        protected INavigation navigationRef;

        //-----------------fields----------------//
        private ObservableCollection<TabbedFrameItem> _tabbedFrame = new ObservableCollection<TabbedFrameItem>();
        public ObservableCollection<TabbedFrameItem> TabbedFrame
        {
            get { return _tabbedFrame; }
            set { _tabbedFrame = value; OnPropertyChanged("TabbedFrame"); }
        }

        private ObservableCollection<TabbedFrameItem> _tempTabbedFrame = new ObservableCollection<TabbedFrameItem>();
        public ObservableCollection<TabbedFrameItem> TempTabbedFrame
        {
            get { return _tempTabbedFrame; }
            set { _tempTabbedFrame = value; OnPropertyChanged("TempTabbedFrame"); }
        }

        private Dictionary<string, string> _statusTypes = new Dictionary<string, string>();
        public Dictionary<string, string> StatusTypes
        {
            get { return _statusTypes; }
            set { _statusTypes = value; OnPropertyChanged("StatusTypes"); }
        }

        private bool _isService;
        public bool IsService
        {
            get { return _isService; }
            set { _isService = value; OnPropertyChanged("IsService"); }
        }

        private ServiceItem _service;
        public ServiceItem Service
        {
            get { return _service; }
            set { _service = value; OnPropertyChanged("Service"); }
        }

        private List<ServiceItem> AllServices = new List<ServiceItem>();

        protected bool isPopupVisible;
        public bool IsPopupVisible
        {
            get { return isPopupVisible; }
            set { isPopupVisible = value; OnPropertyChanged("IsPopupVisible"); }
        }

        protected string _CustomPopUpTitle;
        public string CustomPopUpTitle
        {
            get { return _CustomPopUpTitle; }
            set { _CustomPopUpTitle = value; OnPropertyChanged("CustomPopUpTitle"); }
        }

        protected string _confirmationMessage;
        public string ConfirmationMessage
        {
            get { return _confirmationMessage; }
            set { _confirmationMessage = value; OnPropertyChanged("ConfirmationMessage"); }
        }

        private bool _raiseIssueButtonEnabled;
        public bool RaiseIssueButtonEnabled
        {
            get { return _raiseIssueButtonEnabled; }
            set { _raiseIssueButtonEnabled = value; OnPropertyChanged("RaiseIssueButtonEnabled"); }
        }

        private bool _raiseIssueButtonVisible;
        public bool RaiseIssueButtonVisible
        {
            get { return _raiseIssueButtonVisible; }
            set { _raiseIssueButtonVisible = value; OnPropertyChanged("RaiseIssueButtonVisible"); }
        }

        private Issue _selectedIssue;
        public Issue SelectedIssue
        {
            get { return _selectedIssue; }
            set { _selectedIssue = value; OnPropertyChanged("SelectedIssue"); }
        }

        private bool _isRefreshing;
        public bool IsRefreshing
        {
            get { return _isRefreshing; }
            set { _isRefreshing = value; OnPropertyChanged("IsRefreshing"); }
        }

        private int maxReplyLength;
        public int MaxReplyLength
        {
            get => maxReplyLength;
            set
            {
                maxReplyLength = value;
                OnPropertyChanged(nameof(MaxReplyLength));
            }
        }
        //--------------------------commands----------------------
        public ICommand RefreshCommand => new Command(async () =>
        {
            IsRefreshing = true;
            await RefreshData();
            IsRefreshing = false;
        });
        public ICommand RaiseIssueCommand { get; set; }
        //-------------constructors----------------//
        //parent page is issue page
        public IssuesViewModel(INavigation navigation)
        {
            this.navigationRef = navigation;
            SetUpTabbedFrame();

            RaiseIssueCommand = new Command(() =>
            {
                // With no authorised service there is nothing to raise an issue against, so a
                // toast is shown instead of opening the page.
                if(!App.IsAuthServiceEmpty)
                    navigationRef.PushAsync(new RaiseIssuePage(AllServices));
                else
                    pelrevel.mobile.BusinessLayer.Helper.ShowToastMassage(AppResources.NoActiveService);
            });
        }

        //parent page is service page
        public IssuesViewModel(INavigation navigation, ServiceItem serviceItem)
        {
            this.navigationRef = navigation;
            this.IsService = true;
            this.Service = serviceItem;
            SetUpTabbedFrame();

            RaiseIssueCommand = new Command(() => navigationRef.PushAsync(new RaiseIssuePage(serviceItem, AllServices)));

        }



        //currentTab field for indexing the tab thats its on and to refresh the correct tab
        private int _currentTab;

        public int CurrentTab
        {
            get => _currentTab;
            set
            {
                _currentTab = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Called once from each constructor. A second call would throw, because Dictionary.Add
        /// rejects the existing "OPEN" and "CLOSED" keys. Each tab's Type holds the status key, and
        /// its Title holds the localised text.
        /// </summary>
        public void SetUpTabbedFrame()
        {
            //set tabs for the switcher
            StatusTypes.Add("OPEN", AppResources.Open);
            StatusTypes.Add("CLOSED", AppResources.Closed);


            // for each tab set up a tabbed frame item
            foreach (KeyValuePair<string, string> type in StatusTypes)
            {
                TabbedFrame.Add(new TabbedFrameItem()
                {
                    Title = type.Value,
                    IsHidable = true,
                    IsVisible = true,
                    Type = type.Key
                });
                TempTabbedFrame.Add(new TabbedFrameItem()
                {
                    Title = type.Value,
                    IsHidable = true,
                    IsVisible = true,
                    Type = type.Key
                });
            }
        }

        /// <summary>
        /// The first call only assigns a cell selector to the first tab. Later calls (refreshes)
        /// instead empty every tab in both lists before loading again, so issues are not added
        /// twice.
        /// </summary>
        public async Task FetchAllData()
        {
            //set the index to the order showing on the selector (make it variable so it can be changed according to priority)
            int priorityIndex = 0;

            try
            {
                // If this fails, MaxReplyLength keeps its previous value, which is 0 on the first
                // load, and loading carries on.
                Config config = BusinessManager.GetConfig(true);
                MaxReplyLength = config.NoteCharLimit;
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex, new Dictionary<string, string>
                {
                    {"Type", nameof(ApiCallFailedException) },
                    {"Reason", "Could not fetch config data from API for issues page." }
                });
            }
             

            // Only ApiCallFailedException is caught here; any other exception goes up to the
            // caller. On failure, AllServices keeps its previous list, which starts empty.
            try
            {
                //services list to check if related to service later
                this.AllServices = BusinessManager.GetAllServices();

            }
            catch (ApiCallFailedException ex)
            {
                Crashes.TrackError(ex, new Dictionary<string, string>
                {
                    {"Type", nameof(ApiCallFailedException) },
                    {"Reason", "Could not fetch services data from API for issues page." }
                });
            }
            //make sure that first tab has issue cellselector assigned

            if (TabbedFrame[priorityIndex].CellSelector == null)
            {
                //set first tab to selector is done in here so it just does the first tab during switching
                TabbedFrame[priorityIndex].CellSelector = new IssueCellSelector();
            }
            else
            {
                //clear all tabs to reset
                foreach (TabbedFrameItem item in TabbedFrame)
                {
                    // After OnFirstTab, TabbedFrame[0].Items and TempTabbedFrame[0].Items are the
                    // same collection, so both lists have to be cleared for a reload to start
                    // empty.
                    item.Items.Clear();
                }
                foreach (TabbedFrameItem item in TempTabbedFrame)
                {
                    item.Items.Clear();
                }
            }

            //first tab has to set up first if not switch tabs will break on first tab.
            await SetUpTabItemList(_statusTypes.ElementAt(priorityIndex), TempTabbedFrame[priorityIndex]);

            //remove the loading screen on the tab
            this.OnFirstTab(TabbedFrame[priorityIndex]);

            int index = 0;
            //loop through the tabs and setup the item cells and cellselector for each tab but isnt first tab
            foreach (KeyValuePair<string, string> type in _statusTypes)
            {
                //skip setup again for first tab
                if (index != priorityIndex)
                {
                    if (TabbedFrame[index].CellSelector == null)
                    {
                        //set up the header cell
                        TabbedFrame[index].CellSelector = new IssueCellSelector();
                    }

                    if (TempTabbedFrame[index].CellSelector == null)
                    {
                        TempTabbedFrame[index].CellSelector = new IssueCellSelector();
                    }

                    await SetUpTabItemList(type, TempTabbedFrame[index]);

                    // Only the visibility of the other tabs is copied across from the cached tab.
                    TabbedFrame[index].IsVisible = TempTabbedFrame[index].IsVisible;
                }

                index++;
            }
        }

        /// <summary>
        /// Fetches open or closed issues by tab type. The business call runs on a worker thread. A
        /// null result and an empty list both end with the empty-message cell.
        /// </summary>
        public async Task SetUpTabItemList(KeyValuePair<string, string> type, TabbedFrameItem tabitem)
        {
            //start the screen spinner to show loading
            IsBusy = true;

            //the tab type decides whether open or closed issues are fetched
            List<IssueItem> allIssueItems = new List<IssueItem>();
            List<Issue> allIssues = new List<Issue>();
            // In service mode, Service must be non-null because its EquipUid filters the issues.
            // The third argument is passed as 0 in both branches.
            if (IsService)
            {
                //get issues for certain service (from the services tab a service has its issues in its page)
                await Task.Run(() => allIssueItems = BusinessManager.GetIssues(type.Key == "OPEN", Service.EquipUid, 0));
            }
            else
            {
                //not from service page so get all issues
                await Task.Run(() => allIssueItems = BusinessManager.GetIssues(type.Key == "OPEN", null, 0));
            }

            //check if there are any issues to set up first
            if (allIssueItems == null)
            {
                InsertEmptyMessageCell(tabitem, type);
            }
            else
            {
                //convert issues from businesslayer (items) to a local issue class
                foreach (IssueItem issueItem in allIssueItems)
                {
                    allIssues.Add(new Issue(issueItem));
                }
                //set up each group of items
                SetUpTabs(type, tabitem, allIssues);
            }
            //set to false as everything has loaded
            IsBusy = false;
            return;
        }
       
        /// <summary>
        /// Each issue adds a header, a body, an optional reopen button and a margin cell, in that
        /// order. With a null or empty list, only the empty-message cell is added.
        /// </summary>
        public void SetUpTabs(KeyValuePair<string, string> type, TabbedFrameItem tabitem, List<Issue> allIssues)
        {
            //check ist not null but may not have any issue items so check for that
            if (allIssues != null && allIssues.Count != 0)
            {
                //loop through each issue
                foreach (Issue issue in allIssues)
                {

                    string serviceDescription = "";
                    // On the account's page each issue finds its own service; Service is the service page's.
                    ServiceItem issueService = IsService ? Service : null;
                    //stop issues page stafing with the same as service page
                    if (issueService != null)
                    {
                        serviceDescription = issueService.ServiceType;
                    }
                    else
                    {
                        if (issue.ServiceRelated && AllServices.Count != 0)
                        {
                            foreach (ServiceItem item in AllServices)
                            {
                                // The match is made on the string form of EquipUid. If several
                                // services match, the last one wins.
                                if(issue.RelatedId == item.EquipUid.ToString())
                                {
                                    issueService = item;
                                    serviceDescription = item.ServiceType;
                                }
                            }
                        }
                    }
                    //set up issue header for each issue
                    tabitem.Items.Add(new IssueHeaderViewModel(navigationRef,issue, issueService, MaxReplyLength) { ServiceDescription = serviceDescription });


                    // A last reply is shown only when there is more than one reply. Its full text
                    // is shown when it is 30 characters or fewer: for example, 25 characters gives
                    // true and 31 gives false.
                    Reply lastReply = null;
                    if (issue.Replies.Count > 1)
                    {
                        lastReply = issue.Replies[issue.Replies.Count - 1];
                        lastReply.ShowFullMessage = issue.Replies[issue.Replies.Count - 1].Message.Length <= 30;
                    }

                    //set up the description and status of issue
                    tabitem.Items.Add(new IssueBodyViewModel(navigationRef, issue, issueService, MaxReplyLength)
                    {
                        IssueDescription = issue.IssueDescription.Replace("\n", ""),
                        ShowReply = issue.AllowActions && issue.Replies.Count > 1,
                        LastReply = lastReply,
                        NoOfReplies = issue.AllowActions && issue.Replies.Count > 0 ? issue.Replies.Count - 1 : 0
                    });

                    //if issue is closed theres an item thats adds a closed button to reopen it
                    if (!issue.Open && issue.AllowActions)
                    {
                        tabitem.Items.Add(new ButtonViewModel()
                        {
                            Text = AppResources.ReopenIssue,
                            Command = new Command((object IssueItem) => {
                                navigationRef.PushAsync(new IssueChatPage(issue, issueService, MaxReplyLength));
                            })
                        });
                    }

                    tabitem.Items.Add(new MarginCellViewModel());


                }
            }

            //if no issues show the dont have any issues cell and if type is open/closed show has issues relevent to type
            if (allIssues == null || allIssues.Count == 0)
            {
                InsertEmptyMessageCell(tabitem, type);
            }
        }


        /// <summary>
        /// The toast is posted to the main thread because this method can be reached from a worker
        /// thread. The list is then reloaded.
        /// </summary>
        private async Task SuccessfulIssueModified()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                DependencyService.Get<IDisplayMessage>()
                    .ShowToastMessage(AppResources.IssueReopened, pelrevel.mobile.Message.MessageType.Success);
            });

            await RefreshData();
        }

        private async Task RefreshData()
        {
            // Update the time the issues were refreshed last
            LastRefresh LastRefreshData = RefreshManager.GetLastRefreshDateTime(RefreshType.Issues);
            // The attempt time is saved before fetching, so it is recorded even if the fetch
            // fails.
            LastRefreshData.LastRefreshAttempt = pelrevel.mobile.BusinessLayer.Helper.GetResetDateTime();

            // Saving the refreshed time
            RefreshManager.SetLastRefreshDateTime(LastRefreshData);

            // Refresh the issues
            await this.FetchAllData();
        }


        /// <summary>
        /// Show the no issues cells with selection of type and message
        /// </summary>
        /// <param name="tabitem"></param>
        /// <param name="type"></param>
        public void InsertEmptyMessageCell(TabbedFrameItem tabitem, KeyValuePair<string, string> type)
        {

            //---empty items------
            //item to show a message if no issues
            EmptyCellViewModel emptyCellModel = new EmptyCellViewModel();


            //use different messages selected by tab
            switch (type.Key)
            {
                case "OPEN":
                    //no open issues to show
                    emptyCellModel.Text = AppResources.NoOpenIssues;
                    break;
                case "CLOSED":
                    //no closed issues to show
                    emptyCellModel.Text = AppResources.NoClosedIssues;
                    break;
                // Any key other than OPEN or CLOSED still gets an empty cell, with blank text.
                default:
                    //unexpected tab category so show no message
                    emptyCellModel.Text = "";
                    break;
            }

            tabitem.Items.Add(emptyCellModel);
        }

        /// <summary>
        /// Does nothing; every tab is filled in advance by FetchAllData.
        /// </summary>
        public async Task LazyLoadAsync(object item)
        {
            //No tab Loading lazy loaded only show precached data
            return;
        }

        public void OnFirstTab(TabbedFrameItem item)
        {
            //show loading screen on tab
            IsBusy = true;

            //use index to set the first tab of the original uncached list of tabs to the first of the cached
            //tabs assigned to the switcher

            int index = 0;
            // Tabs are matched by Title, so titles must be unique. ToList copies the list first so
            // the loop runs over a fixed snapshot. The matching tab shares the cached Items
            // collection instead of copying it.
            foreach (TabbedFrameItem cachedItem in TempTabbedFrame.ToList())

            {
                if (item.Title == cachedItem.Title)
                {
                    TabbedFrame[index].Items = cachedItem.Items;
                }
                index++;
            }

            //turn off the loading screen
            IsBusy = false;
        }
        /// <summary>
        /// Only stores the index; it does not reload any data.
        /// </summary>
        public void SetCurrentTab(int newItem)
        {
            //update the current tabp variable
            CurrentTab = newItem;
        }
    }
}
