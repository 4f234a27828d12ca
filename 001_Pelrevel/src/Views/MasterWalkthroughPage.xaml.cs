/*
 * Drives a step-by-step walkthrough that highlights controls across the app's tabs. The
 * constructor pushes the given MainPage. InitializeWalkthrough then opens a WalkthroughOverlayPage
 * modally, gathers the items, and shows the first one. NextItem, PreviousItem and SkipItem move a
 * shared index through that list: the overlay draws the current item, and NextItem and
 * PreviousItem also switch to the page that holds it. Moving past the end removes the overlay and
 * pops the modal. A back press closes the app from the tabbed page or pops the detail stack
 * otherwise.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Pelrevel.Models;
using Xamarin.Essentials;
using Newtonsoft.Json;
using Xamarin.Forms.Xaml;
using static Newtonsoft.Json.JsonConvert;
using Pelrevel.Views;
using Pelrevel.Helpers;
using pelrevel.mobile.BusinessLayer;
  
namespace Pelrevel.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class MasterWalkthroughPage : ContentPage
	{

        /// <summary>
        /// Page pushed by the constructor and searched by GetAllWalkthroughItems for tabbed pages.
        /// </summary>
        MainPage _mainPage;
        public MainPage MainPage {
            get { return _mainPage; }
        }

        WalkthroughOverlayPage _walkthroughOverlayPage;
        /// <summary>
        /// Visible items from tab pages first, then the overlay's own items; rebuilt on each
        /// InitializeWalkthrough.
        /// </summary>
        List<object> _fullWalkthoughItemList;
        /// <summary>
        /// Index into the item list; -1 means before the first item, so the next NextItem shows
        /// item 0.
        /// </summary>
        int _currentItem;

		public MasterWalkthroughPage(MainPage mainPage)
		{
            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(On<iOS>(), true);
            InitializeComponent ();
            NavigationPage.SetHasNavigationBar(this, false);
            // Remove all child pages
            InternalChildren.Clear();

            _mainPage = mainPage;
            // Not awaited, so the constructor returns before the push completes.
            Navigation.PushAsync(_mainPage);
        }
        
        public void RemoveAllChildrenFromPage()
        {
            // Remove all child pages
            InternalChildren.Clear();
        }

        NavigationPage navigationPage;

        public void InitializeWalkthrough(NavigationPage navigationReference, bool fromMenu = false)
        {
            navigationPage = navigationReference;
            // Starts only when the detail stack shows the tabbed page or the call comes from the
            // menu; the single | evaluates the page check even when fromMenu is true.
            if (((navigationReference.InternalChildren[1] as MainPage)?.Detail as NavigationPage).CurrentPage as PelrevelTabbedPage != null | fromMenu)
            {
                (navigationReference.InternalChildren[1] as MainPage)?.CloseSideMenu();
                // The overlay must exist before GetAllWalkthroughItems, which appends its items.
                _walkthroughOverlayPage = new WalkthroughOverlayPage(navigationReference);
                Navigation.PushModalAsync(_walkthroughOverlayPage);
                _currentItem = -1;
                GetAllWalkthroughItems();
                // Passing false means an empty list leaves the overlay open rather than closing
                // it.
                NextItem(false);
            }
        }

        public void GetAllWalkthroughItems() // Get all walkthrough items from pages that have the walkthrough page interface
        {
            _fullWalkthoughItemList = new List<object>();
            if (_mainPage != null)
            {

                foreach (Page page in _mainPage.InternalChildren)
                {
                    if (page as NavigationPage != null)
                    {

                        // Only navigation pages whose first child is a PelrevelTabbedPage
                        // contribute items.
                        if (page.InternalChildren[0] as PelrevelTabbedPage != null)
                        {
                            // Look at the child pages and add the walkthrough items from the ones with the IWalkthroughPage interface
                            PelrevelTabbedPage pelrevelTabbedPage = page.InternalChildren[0] as PelrevelTabbedPage;
                            var tabbedPage = pelrevelTabbedPage;
                            foreach (Page pageItem in tabbedPage.Children)
                            {
                                if ((pageItem) is IWalkthroughPage)
                                {
                                    foreach (object obj in (pageItem as IWalkthroughPage).GetWalkthroughItems())
                                    {
                                        // Each tab-page item must be a WalkthroughItem for this
                                        // cast; items whose view is hidden are left out.
                                        if ((((WalkthroughItem)obj).View as View).IsVisible)
                                        {
                                            _fullWalkthoughItemList.Add(obj);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                
               
                // Overlay items are added unfiltered and after all tab items, so they come last.
                foreach (object obj in _walkthroughOverlayPage.GetWalkthroughItems()) // Get walkthrough items on the walkthrougOverlayPage itself e.g. navigation screens not from another existing page
                {
                    _fullWalkthoughItemList.Add(obj);
                }
            }
        }

        public void NextItem(bool tapped)
        {
            _currentItem++;
            // Example: with 3 items and _currentItem at 2, the increment gives 3, which fails the
            // bound and falls to the end branch.
            if (_fullWalkthoughItemList.Count > 0 && _currentItem < _fullWalkthoughItemList.Count)
            {
                _walkthroughOverlayPage.Draw(_fullWalkthoughItemList[_currentItem], _currentItem, _fullWalkthoughItemList.Count); // Draw the circle around the item needing highlighted
                if (_fullWalkthoughItemList[_currentItem] is WalkthroughItem) // Navigate the user to the item that needs highlighted
                {
                    App.CurrentApp.PelrevelTabbedPageInstance?.NavigateToPage(Helper.GetParentPage((_fullWalkthoughItemList[_currentItem] as WalkthroughItem).View));
                }
                else // Navigate the user to the overview page because the overlay item is on the overview page
                {
                    App.CurrentApp.PelrevelTabbedPageInstance?.NavigateToOverviewPage();
                }
            }
            else
            {
                // Only a tap ends the walkthrough here; the untapped call from
                // InitializeWalkthrough just leaves the index past the end.
                if (tapped)
                {
                    PopWalkthroughPage();
                    Navigation.PopModalAsync();
                }
            }
        }

        public void PreviousItem()
        {
            _currentItem--;
            // Going back from item 0 gives -1, and an index still at or past Count fails too, e.g.
            // 5 with 3 items becomes 4; both cases skip redrawing.
            if (_currentItem >= 0 && _currentItem < _fullWalkthoughItemList.Count)
            {
                _walkthroughOverlayPage.Draw(_fullWalkthoughItemList[_currentItem], _currentItem, _fullWalkthoughItemList.Count);
                if (_fullWalkthoughItemList[_currentItem] is WalkthroughItem)
                {

                    App.CurrentApp.PelrevelTabbedPageInstance?.NavigateToPage(Helper.GetParentPage((_fullWalkthoughItemList[_currentItem] as WalkthroughItem).View));
                }
                else // Navigate the user to the overview page since there are overlay items on this screen
                {
                    App.CurrentApp.PelrevelTabbedPageInstance?.NavigateToOverviewPage();
                }
            }
            else // Because we are at the start and can no longer navigate to the previous item
            {
                // Resetting to -1 lets the next NextItem start again at item 0.
                _currentItem = -1;
            }
        }

        public void SkipItem()
        {
            _currentItem++;
            // Skipping from the last item ends the walkthrough.
            if (_currentItem >= _fullWalkthoughItemList.Count)
            {
                PopWalkthroughPage();
                Navigation.PopModalAsync();
                return;
            }
            // Unlike NextItem, skipping draws the next item without switching to its page.
            _walkthroughOverlayPage.Draw(_fullWalkthoughItemList[_currentItem], _currentItem, _fullWalkthoughItemList.Count);
        }

        public void PopWalkthroughPage()
        {
            int count = 0;
            // Does nothing before InitializeWalkthrough has created an overlay.
            if (_walkthroughOverlayPage != null)
            {
                // Removes the first overlay found by its position and returns at once, since
                // continuing the foreach after changing InternalChildren would throw.
                foreach(Element e in InternalChildren)
                {
                    if(e as WalkthroughOverlayPage != null)
                    {
                        InternalChildren.RemoveAt(count);
                        return;
                    }
                    count++;
                }
            }
        }

        protected override bool OnBackButtonPressed()
        {
            // Takes MainPage as the second child of this page's parent and uses its detail
            // navigation stack.
            NavigationPage navigationPage = (pelrevel.mobile.BusinessLayer.Helper.GetParentPage(this).InternalChildren[1] as MainPage).Detail as NavigationPage;
            Type type = navigationPage?.CurrentPage.GetType();
            // Exact type match, so a subclass of PelrevelTabbedPage takes the pop branch.
            if (type == typeof(PelrevelTabbedPage))
            {
                ITerminateApp terminateApp = null;
                terminateApp = Xamarin.Forms.DependencyService.Get<ITerminateApp>();
                terminateApp?.CloseApp();
                // Returning false after asking the platform service to close the app leaves the
                // back press to default handling.
                return false;
            }
            else
            {
                navigationPage.Navigation.PopAsync();
				
            }
            // Marks the back press as handled after popping one page from the detail stack.
            return true;
        }
    }
}
