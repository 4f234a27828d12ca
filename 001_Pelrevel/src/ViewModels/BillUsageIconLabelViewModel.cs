/*
 * Supplies the tappable "view usage" icon label for one bill. Its command opens a usage page built
 * from that bill and the whole bill list. The constructor sets the icon, its colour and the label
 * text.
 */
using System.Collections.ObjectModel;
using Pelrevel.BusinessLayer.Model;
using Pelrevel.Models;
using Pelrevel.ResX;
using Pelrevel.Views;
using pelrevel.mobile.BusinessLayer;
using Pelrevel.Services;
using SelfServicePCL;
using Pelrevel.Helpers;
using System.Net.Http;
using Xamarin.Essentials;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;

namespace Pelrevel.ViewModels
{
    class BillUsageIconLabelViewModel : IconLabelViewModel
    {
        private readonly Xamarin.Forms.INavigation _navigation;
        public BillUsageIconLabelViewModel(Xamarin.Forms.INavigation _navigation, pelrevel.mobile.BusinessLayer.BillItem bill, ObservableCollection<pelrevel.mobile.BusinessLayer.BillItem> bills)
        {
            this._navigation = _navigation;
            TapCommand = new Xamarin.Forms.Command(() =>
            {
                // IsViewEnabled is a guard against re-entry; it is cleared while the tap is
                // handled and set again at the end.
                if (!IsViewEnabled)
                    return;
                IsViewEnabled = false;

                
                // The page is pushed only when the top of the navigation stack is not already a
                // UsagePage, so repeated taps do not stack duplicate usage pages.
                if (!(_navigation.NavigationStack[_navigation.NavigationStack.Count - 1] is Pelrevel.Views.UsagePage))
                    _navigation.PushAsync(new Pelrevel.Views.UsagePage(new BillUsageViewModel(bill, bills)));
                
                IsViewEnabled = true;
            });
            IconSource = "usage.png";
            IconColor = ColourHelper.UsageIconColour;
            LabelResource = AppResources.ViewUsage;
        }
    }
}
