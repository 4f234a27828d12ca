/*
 * View models for a network-settings screen and for notification preference lists.
 * NetworkSettingViewModel loads a user's network services into RawResponseData through
 * BusinessManager. It also turns a NetworkAction's parameter definitions into named parameters,
 * sends them back, and reports the outcome with toast messages. NotificationItemViewModel wraps a
 * notification group and NotificationCategoryViewModel wraps one category for binding, and every
 * public setter raises a change notification. Their toggles start on only when the source is
 * enabled and permission is granted, and they are disabled without permission.
 */
using Pelrevel.Helpers;
using Pelrevel.Models;
using Pelrevel.ResX;

using System;
using System.Collections.Generic;
using System.Linq;
using pelrevel.mobile;
using pelrevel.mobile.BusinessLayer;
using pelrevel.mobile.BusinessLayer.Model;
using pelrevel.mobile.Message;
using Xamarin.Forms;

namespace Pelrevel.ViewModels
{
    public class NetworkSettingViewModel : BaseViewModel
    {

        private RawResponse _rawResponseData;
        public RawResponse RawResponseData
        {
            get { return _rawResponseData; }
            set { _rawResponseData = value; OnPropertyChanged("RawResponseData"); }
        }

        List<NamedParam> _netParam;
        public List<NamedParam> NetParam
        {
            get { return _netParam; }
            set { _netParam = value; OnPropertyChanged("NetParam"); }
        }

        /// <summary>
        /// Builds a NetworkSettingsOP from the request's operation code and BusinessManager's
        /// access number, converting each ParamDef into a NamedParam. NetParam is replaced with a
        /// new list on each call, so it holds only the last submitted parameters. Returns the API
        /// result code, or -1 when the call throws.
        /// </summary>
        public int UpdateNeworkSetting(NetworkAction request)
        {
            NetworkSettingsOP netOP = new NetworkSettingsOP();
            NetParam = new List<NamedParam>();
            netOP.operationCode = request.operationCode;
            netOP.accessNo = BusinessManager.NetworkServiceAccessNo;
            foreach (var item in request.ParamDefs)
            {
                NamedParam param = new NamedParam();
                param.name = item.Name;
                if(item.referenceDataTypeCode != null)
                {
                    // For reference-typed parameters, CurrentValue holds a display Value, and this
                    // maps it back to its Key. If several entries match, the first wins. If none
                    // match, the sent value is null.
                    param.value = item.ReferenceDataTypeList.Where(x => x.Value == item.CurrentValue).FirstOrDefault()?.Key;
                }
                else
                {
                    param.value = item.CurrentValue;
                }
                
                NetParam.Add(param);
            }
            netOP.namedParams = NetParam;

            // -1 serves both as the terminated-service code and as the result left when the call
            // throws, and callFailed tells these two cases apart.
            int resultCode = -1;
            bool callFailed = false;
            try
            {
                //Call the API and check for the Result
                resultCode = BusinessManager.UpdateNetworkServicesForUser(netOP);

                //If the result is 0 - success code otherwise failure code
                if (resultCode == 0)
                {
                    // Only 0 is success. Any other code except -1 falls to the error toast below.
                    DependencyService.Get<IDisplayMessage>().ShowToastMessage(AppResources.ApplyProvisioningSuccessMsg, MessageType.Info);

                }
                else if (resultCode != 0 && resultCode != -1)
                {
                    DependencyService.Get<IDisplayMessage>().ShowToastMessage(AppResources.ApplyProvisioningError, MessageType.Info);

                }
            }
            catch (ApiCallFailedException)
            {
                callFailed = true;
                // The exception is swallowed here, so the caller gets -1, the same value returned
                // for a terminated service.
                DependencyService.Get<IDisplayMessage>().ShowToastMessage(AppResources.ApplyProvisioningError, MessageType.Info);
            }

            //If the result is -1 -> terminated service
            if (resultCode == -1 && !callFailed)
            {

                // Runs outside the try but is skipped when the API call throws, so a thrown
                // ApiCallFailedException shows only the error toast.
                DependencyService.Get<IDisplayMessage>().ShowToastMessage(AppResources.ApplyProvisioningSuspensionMsg, MessageType.Info);
            }
            return resultCode;
        }

        /// <summary>
        /// Any exception is caught and shown as a network-issue toast. In that case RawResponseData
        /// keeps its previous value and raises no change.
        /// </summary>
        public void FetchNetworkSetting(string EquipUid)
        {
            try
            {
                RawResponseData = BusinessManager.GetNetworkServicesForUser(EquipUid);
            }
            catch (Exception)
            {
                DependencyService.Get<IDisplayMessage>().ShowToastMessage(AppResources.NetworkIssueFacingDescr, MessageType.Info);
            }
        }

    }
    /// <summary>
    /// Bindable state for one notification category row, with a click command supplied by the
    /// owner.
    /// </summary>
    public class NotificationCategoryViewModel : ObservableObject
    {
        /// <summary>
        /// Writing these public fields directly skips PropertyChanged. The constructor relies on
        /// this to set initial state silently.
        /// </summary>
        public bool isToggled;
        public bool isEnabled;
        public string SettingCategoryName { get; }
        public string TagName { get; }
        public bool IsToggled
        {
            set
            {
                isToggled = value;
                OnPropertyChanged(nameof(IsToggled));
            }
            get
            {
                return isToggled;
            }
        }
        public bool IsEnabled
        {
            set
            {
                isEnabled = value;
                OnPropertyChanged(nameof(IsEnabled));
            }
            get
            {
                return isEnabled;
            }
        }
        public NotificationCategoryViewModel(pelrevel.mobile.BusinessLayer.Model.NotificationCategory category, bool permissionGranted, System.Windows.Input.ICommand categoryCommand)
        {
            SettingCategoryName = category.Name;
            TagName = category.TagName;
            // For example, CategoryEnabled true with permission false gives a toggle that is off
            // and disabled.
            isToggled = category.CategoryEnabled && permissionGranted;
            isEnabled = permissionGranted;
            categoryClickCommand = categoryCommand;
        }

        /// <summary>
        /// Starts false until a caller sets IsSettingsCategoryVisible.
        /// </summary>
        bool isSettingsCategoryVisible;
        public bool IsSettingsCategoryVisible 
        { 
            get => isSettingsCategoryVisible; 
            set
            {
                isSettingsCategoryVisible = value;
                OnPropertyChanged(nameof(IsSettingsCategoryVisible));
            }
        }

        /// <summary>
        /// Private backing property, assigned directly by the constructor so that no notification
        /// is raised.
        /// </summary>
        private System.Windows.Input.ICommand categoryClickCommand { get; set; }
        public System.Windows.Input.ICommand CategoryClickCommand { get => categoryClickCommand; set 
            {
                categoryClickCommand = value;
                OnPropertyChanged(nameof(CategoryClickCommand));
                } 
        }
    }
    /// <summary>
    /// Bindable state for one notification group header, holding its category rows.
    /// </summary>
    public class NotificationItemViewModel : ObservableObject
    {
        public bool isToggled;
        public bool isEnabled;

        public string BillHeaderName { get; }
        public string BillHeaderDescription { get; }
        public bool IsToggled
        {
            set
            {
                isToggled = value;
                OnPropertyChanged(nameof(IsToggled));
            }
            get
            {
                return isToggled;
            }
        }
        public bool IsEnabled
        {
            set
            {
                isEnabled = value;
                OnPropertyChanged(nameof(IsEnabled));
            }
            get
            {
                return isEnabled;
            }
        }
        /// <summary>
        /// The list reference cannot be replaced, but its contents can change. Because
        /// List&lt;T&gt; raises no collection-change events, bound views do not see later
        /// additions.
        /// </summary>
        public List<NotificationCategoryViewModel> Categories { get; } = new List<NotificationCategoryViewModel>();


        public NotificationItemViewModel(NotificationGroup item, bool permissionGranted , System.Windows.Input.ICommand headerClickCommand)
        {   
            BillHeaderName = item.Name;
            BillHeaderDescription = item.Description;
            // Uses the same rule as categories: the toggle is on only when the group is enabled
            // and permission is granted.
            isToggled = item.GroupEnabled && permissionGranted;
            isEnabled = permissionGranted;
            // Assigns through the public setter, so PropertyChanged fires during construction,
            // before any handler can be attached.
            HeaderClickCommand = headerClickCommand;
        }

        private System.Windows.Input.ICommand headerClickCommand { get; set; }

        public System.Windows.Input.ICommand HeaderClickCommand { get => headerClickCommand; set {

            headerClickCommand = value;
            OnPropertyChanged(nameof(HeaderClickCommand));
        
        } }
    }
    
    
}
