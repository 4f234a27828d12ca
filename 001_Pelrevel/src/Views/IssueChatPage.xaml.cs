/*
 * Code-behind for an issue chat screen: it builds an IssueChatViewModel from the issue, service
 * and reply length limit, binds it, and then reacts to MessagingCenter messages to keep the reply
 * list and reply panel in place. Focus and Unfocus messages slide the reply panel and the list up
 * or down by the keyboard height, Submit marks a pending post, and the editor's SizeChanged
 * handler shifts the list as the editor grows or shrinks. ViewCell_SizeChanged records each cell's
 * height, and their sum drives the list's HeightRequest, which GetRepliesListHeight then reads.
 * CalculateLayoutBounds splits the absolute layout between the replies stack and the reply panel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Pelrevel;
using Pelrevel.Models;
using Pelrevel.BusinessLayer;
using Pelrevel.ResX;
using Pelrevel.Controls;
using Pelrevel.Converters;
using Pelrevel.ViewModels;
using Pelrevel.Views.ViewCells;
using Pelrevel.Views.ContentViews;

using Xamarin.Forms.Xaml;
using Xamarin.Forms;
using pelrevel.mobile.BusinessLayer;
using Pelrevel.Triggers;

namespace Pelrevel.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class IssueChatPage : ContentPage, IRefreshablePage
    {
        IssueChatViewModel _viewModel;
        /// <summary>
        /// Last known height of each reply cell, keyed by view Id; the sum becomes the list's
        /// HeightRequest. Cleared on Submit so heights are rebuilt as cells resize.
        /// </summary>
        Dictionary<Guid, double> itemsHeight = new Dictionary<Guid, double>();
        /// <summary>
        /// Editor height from the previous SizeChanged; stays at its default 0 until the first
        /// event, which only records it.
        /// </summary>
        double oldEditorHeight;
        /// <summary>
        /// Net count of editor resizes that moved the list: up on growth, down on shrink, and used
        /// to cap how far a shrink moves the list back.
        /// </summary>
        int noOfLines = 0;
        /// <summary>
        /// Set by the Submit message so the next editor resize re-lays out and scrolls to the last
        /// reply instead of shifting the list.
        /// </summary>
        bool submitting = false;

        public IssueChatPage(Models.Issue issue, ServiceItem service, int maxReplyLength)
        {
            InitializeComponent();

            NavigationPage.SetHasNavigationBar(this, true);
            _viewModel = new IssueChatViewModel(Navigation, issue, service, maxReplyLength);
            SetUpIssueChatPage();
        }

        public async Task RefreshPage(string contentId = null)
        {
            // Delegates to the view model's FetchAllData; contentId is not used.
            await (_viewModel as IRefreshableViewModel).FetchAllData();
        }

        public void AllowRefresh(string contentId = null)
        {
            // Only sets the flag; the reload itself is left to the view model.
            _viewModel.FirstAppearanceFlag = true;
        }

        public void RefreshTitleData() { }

        /// <summary>
        /// Uses proportional bounds: segmentHeight is ReplyView's Y minus any keyboard offset, as a
        /// fraction of the scaled screen height. E.g. Y 600 on an 800 screen with no offset gives
        /// 0.75, so RepliesStack takes the top 75% and ReplyView the bottom 25%; with an offset of
        /// 280 the fraction is 0.4 and only ReplyView is resized, to 60%.
        /// </summary>
        public void CalculateLayoutBounds(double translationDifference = 0.0)
        {
            var screenHeight = Helper.GetDeviceScaledHeight();
            var segmentHeight = (Helper.FindY(ReplyView) - translationDifference) / screenHeight;

            if (translationDifference == 0.0)
                AbsoluteLayout.SetLayoutBounds(RepliesStack, new Rectangle(0.0, 0.0, 1.0, segmentHeight));

            AbsoluteLayout.SetLayoutBounds(ReplyView, new Rectangle(0.0, 1.0, 1.0, 1.0 - segmentHeight));
        }

        public void SetUpIssueChatPage()
        {
            Title = AppResources.ViewIssue;
            BindingContext = _viewModel;
            issueHeader.BindingContext = (BindingContext as IssueChatViewModel).IssueHeader;

            // Animates to the panel's own current translation, so its position does not change
            // before it is hidden.
            ReplyView.TranslateTo(ReplyView.TranslationX, ReplyView.TranslationY, 500, Easing.Linear);
            ReplyView.IsVisible = false;

            MessagingCenter.Subscribe<IssueChatViewModel, string>(this, "Modifying ssue has failed", (sender, arg) =>
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    // The alert title depends on whether the reopen button is showing; the message
                    // text comes from the message argument.
                    await DisplayAlert(_viewModel.ReopenIssueButtonVisible 
                                       ? AppResources.ReopenIssueUnsuccessful
                                       : AppResources.IssueReplyUnsuccessful, arg, AppResources.Okay);
                });
            });

            // Guarded on a non-empty list because ScrollTo needs the last reply as its target.
            MessagingCenter.Subscribe<IssueChatViewModel, string>(this, "Scroll to the end of the list", (sender, arg) =>
            {
                if (_viewModel.Replies != null && _viewModel.Replies.Count > 0)
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        RepliesList.ScrollTo(_viewModel.Replies[_viewModel.Replies.Count - 1], ScrollToPosition.End, true);
                    });
                }
            });

            EditorView.SizeChanged += (object sender, EventArgs args) =>
            {
                // The first event has no earlier height to compare against, so it only records the
                // height.
                if (oldEditorHeight != default)
                {
                    if(submitting == true)
                    {
                        submitting = false;
                        CalculateLayoutBounds();

                        Device.BeginInvokeOnMainThread(() =>
                        {
                            // After a submit the bounds are recalculated and the view jumps to the
                            // newest reply.
                            RepliesList.ScrollTo(_viewModel.Replies[_viewModel.Replies.Count - 1], ScrollToPosition.End, true);
                        });
                    }
                    else
                    {
                        // finalDistance is the gap between the list's visible bottom and the top
                        // of the reply panel, signed to be positive when the list must move. E.g.
                        // growth of 20 with list bottom 500 and panel top 490 gives 500 - 490 + 20
                        // = 30, so the list moves up by 20.
                        double originalHeight = GetRepliesListHeight();
                        var difference = EditorView.Height - oldEditorHeight;
                        var distanceToReset = Helper.FindY(RepliesList) + originalHeight + RepliesList.TranslationY;
                        var distanceToEditor = Helper.FindY(ReplyView) + ReplyView.TranslationY;
                        var finalDistance = difference > 0
                                            ? distanceToReset - distanceToEditor + difference
                                            : -distanceToReset + distanceToEditor + difference;

                        if (finalDistance > 0.0)
                        {
                            // Growth always moves the list up by the difference; on shrink it
                            // moves back down only while its TranslationY is at most noOfLines
                            // times the shrink amount.
                            if (!(difference < 0.0 && RepliesList.TranslationY > (-noOfLines * difference)))
                                RepliesList.TranslateTo(RepliesList.TranslationX, RepliesList.TranslationY - difference, 400, Easing.Linear);

                            // noOfLines changes whenever finalDistance is positive, even when the
                            // translation above was skipped.
                            noOfLines = difference > 0.0 ? noOfLines + 1 : noOfLines - 1;
                        }
                    }
                }

                oldEditorHeight = EditorView.Height;
            };

            MessagingCenter.Subscribe<EditorFocusedAction>(this, "Focus", (sender) =>
            {
                // iOS uses the measured keyboard height; other platforms use a fixed 280.
                var keyboardSize = Device.RuntimePlatform == "iOS" ? KeyboardView.KeyboardHeight : 280;

                CalculateLayoutBounds(keyboardSize);
                ReplyView.TranslateTo(ReplyView.TranslationX, ReplyView.TranslationY - keyboardSize, 400, Easing.Linear);

                var repliesListHeight = GetRepliesListHeight();
                // Space left below the list inside RepliesStack after the header and closed label;
                // negative means the list already reaches the bottom.
                var distanceFromBottomToList = RepliesStack.Height - repliesListHeight - ClosedLabel.Height - issueHeader.Height;

                if (_viewModel.Replies != null)
                {
                    // A list that fills the stack moves up by the whole keyboard height; a shorter
                    // one only by the part the keyboard would cover, e.g. keyboard 280 with 100
                    // free gives a 180 shift; with 280 or more free it stays put.
                    if (distanceFromBottomToList < 0.0)
                    {
                        RepliesList.TranslateTo(RepliesList.TranslationX, RepliesList.TranslationY - keyboardSize, 400, Easing.Linear);
                    }
                    else if(distanceFromBottomToList < keyboardSize)
                    { 
                        RepliesList.TranslateTo(RepliesList.TranslationX, RepliesList.TranslationY - keyboardSize + distanceFromBottomToList, 400, Easing.Linear);
                    }
                }
            });

            MessagingCenter.Subscribe<EditorFocusedAction>(this, "Unfocus", (sender) =>
            {
                var keyboardSize = Device.RuntimePlatform == "iOS" ? KeyboardView.KeyboardHeight : 280;

                Device.BeginInvokeOnMainThread(() =>
                {
                    ReplyView.TranslateTo(ReplyView.TranslationX, ReplyView.TranslationY + keyboardSize, 400, Easing.Linear);

                    if (_viewModel.Replies != null)
                    {
                        // The list's target is computed from ReplyView's TranslationY plus the
                        // keyboard size, not from the list's own translation.
                        RepliesList.TranslateTo(RepliesList.TranslationX, ReplyView.TranslationY + keyboardSize, 400, Easing.Linear);
                    }
                });

                // Runs outside the queued block, so it can run before the animations above start.
                CalculateLayoutBounds();

                if (_viewModel.Replies != null && _viewModel.Replies.Count > 0)
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        RepliesList.ScrollTo(_viewModel.Replies[_viewModel.Replies.Count - 1], ScrollToPosition.End, true);
                    });
                }
            });

            MessagingCenter.Subscribe<IssueChatViewModel>(this, "Submit", (sender) =>
            {
                // Consumed by the next editor SizeChanged event.
                submitting = true;
                itemsHeight.Clear();
            });
        }

        /// <summary>
        /// Each reply cell reports its height here; the list's HeightRequest becomes the sum of all
        /// recorded heights, so the list asks for no more than its content.
        /// </summary>
        void ViewCell_SizeChanged(object sender, EventArgs e)
        {
            var view = (sender as ReplyView);

            if (itemsHeight.ContainsKey(view.Id) == false)
                itemsHeight.Add(view.Id, view.Height);
            else
            {
                itemsHeight[view.Id] = view.Height;
            }

            var sumOfHeights = itemsHeight.Sum(x => x.Value);
            RepliesList.HeightRequest = sumOfHeights;
        }

        /// <summary>
        /// Returns the smaller of the measured height and HeightRequest, so the content-based
        /// request caps the value.
        /// </summary>
        double GetRepliesListHeight()
        {
            if(RepliesList.Height > RepliesList.HeightRequest)
                return RepliesList.HeightRequest;
            else
            {
                return RepliesList.Height;
            }
        }

        /// <summary>
        /// When actions are allowed the reply window is enabled and slid open through the view
        /// model; otherwise the replies stack fills the whole page.
        /// </summary>
        public void OnChatClicked(object sender, EventArgs e)
        {
            if (_viewModel.Issue.AllowActions)
            {
                NavigationPage.SetHasNavigationBar(this, true);
                _viewModel.IsSlideReplyWindowEnabled = true;
                _viewModel.SlideReplyWindow = true;
            }
            else
                AbsoluteLayout.SetLayoutBounds(RepliesStack, new Rectangle(0.0, 0.0, 1.0, 1.0));
        }
        
        protected override void OnAppearing()
        {
            base.OnAppearing();
            
            // Queued on the main thread: it lays out, opens the chat through OnChatClicked with a
            // new sender and empty args, then scrolls to the newest reply.
            Device.BeginInvokeOnMainThread(async () =>
            {
                CalculateLayoutBounds();
                OnChatClicked(new object(), new EventArgs());
                
                if (_viewModel.Replies != null && _viewModel.Replies.Count > 0)
                {
                    RepliesList.ScrollTo(_viewModel.Replies[_viewModel.Replies.Count - 1], ScrollToPosition.End, true);
                }
            });
        }
    }
}
