/*
 * Shows network settings for one EquipUid: the constructor builds the view, creates a
 * NetworkSettingViewModel, has it fetch that equipment's settings, then binds the page to it.
 */
using Pelrevel.ViewModels;
using System;
using Pelrevel.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelrevel.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NetworkSettingPage : ContentPage
    {
        private NetworkSettingViewModel networkVM;
      
        public NetworkSettingPage(String EquipUid)
        {
          
            InitializeComponent();
            networkVM = new NetworkSettingViewModel();
            networkVM.FetchNetworkSetting(EquipUid);
            BindingContext = networkVM;
        }
    }
}
