/*
 * Shows a list of other apps and opens the one the user taps. The constructor builds the view
 * model, loads the list, and returns to the home page with a toast if nothing was loaded. A tap
 * first asks the platform's IAppHandler to launch the installed app. If that fails, it opens a
 * store link instead. Exceptions are swallowed in both paths.
 */
using System;
using Pelrevel.BusinessLayer.Model;
using pelrevel.mobile.BusinessLayer;
using Pelrevel.Helpers;
using Pelrevel.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelrevel.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ThirdPartyAppPage : ContentPage
    {
        ThirdPartyAppViewModel thirdPartyAppViewModel;
        public ThirdPartyAppPage()
        {
            try
            {
                InitializeComponent();
                BindingContext = thirdPartyAppViewModel = new ThirdPartyAppViewModel();
                // The list must be loaded here, before the Count check below reads it.
                thirdPartyAppViewModel.FetchMoreApps();

                if (thirdPartyAppViewModel.MoreAppItems.Count == 0)
                {
                    Helper.ShowToastMassage(Pelrevel.ResX.AppResources.MoreAppConfigMsg);
                    App.GoToHomePage();
                }
            }
            catch (Exception)
            {
            }
        }

        private void MoreApp_Tapped(object sender, EventArgs e)
        {
            try
            {
                string url = string.Empty;

                // The tapped view's BindingContext is the ThirdPartyApp item it displays.
                var data = (sender as View).BindingContext as ThirdPartyApp;

                Device.BeginInvokeOnMainThread(async () =>
                {
                  try
                  {
                    // Android launches by package name and iOS by URL scheme.
                    string schema = Device.RuntimePlatform == Device.Android ? data.android.packageName : data.iOS.appUrl;
                    bool appLaunched = DependencyService.Get<IAppHandler>().LaunchApp(schema);

                    if (!appLaunched)
                    {
                        if (Device.RuntimePlatform == Device.iOS)
                        {
                            // The scheme before the first colon becomes the store scheme, and the
                            // second part is kept. For example, "a:b:c" gives AppStoreSchema +
                            // "b".
                            string[] url_array = data.iOS.appUrl.Split(':');
                            if (url_array != null && url_array.Length > 1)
                                url = url_array[0].Replace(url_array[0], Constants.AppStoreSchema) + url_array[1];
                        }
                        else
                        {
                            // The Android store URL is the configured appUrl followed by the
                            // package name.
                            url = data.android.appUrl + schema;
                        }
                        await Launcher.OpenAsync(new Uri(url));
                    }
                  }
                  catch (Exception) { }
                });

                
            }
            catch (Exception){}
        }
    }
}
