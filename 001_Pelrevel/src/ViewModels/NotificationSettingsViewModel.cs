/*
 * Builds a flat display list of notification groups, each followed by its categories, and writes
 * group or category preference changes back through a NotificationsManager. FetchAllData runs
 * GetSettings on a background task. GetSettings reads the permission state and the groups,
 * converts them into item view models, then assigns IsNotificationPermissionGranted and Items on
 * the main thread. Each header and category view model is handed one of the two click commands, so
 * a tap flips its toggle and saves the preference through the manager.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using pelrevel.mobile.BusinessLayer.Model;
using Pelrevel.BusinessLayer;
using Pelrevel.Helpers;
using Xamarin.Forms;

namespace Pelrevel.ViewModels
{
    public class NotificationSettingsViewModel : ObservableObject
    {

        #region Members
        /// <summary>
        /// Holds header and category view models together in display order, which is why the
        /// element type is object.
        /// </summary>
        List<object> _items = new List<object>();
        NotificationsManager notificationsManager;
        public bool isNotificationPermissionGranted = false;
        #endregion

        #region PublicProperties
        public List<object> Items
        {
            get
            {
                return _items;
            }
            set
            {
                // Change notification fires only when the list is replaced, not when its contents
                // change, so GetSettings always assigns a new list.
                _items = value;
                OnPropertyChanged();
            }
        }

        public bool IsNotificationPermissionGranted
        {
            get
            {
                return isNotificationPermissionGranted;
            }
            set
            {
                isNotificationPermissionGranted = value;
                OnPropertyChanged();
            }
        }

        #endregion

        #region Constructor

        public NotificationSettingsViewModel(NotificationsManager notificationsManager)
        {
            this.notificationsManager = notificationsManager;

            HeaderClickCommand = new Command<NotificationItemViewModel>(ExecuteHeaderClickCommand);

            CategoryClickCommand = new Command<NotificationCategoryViewModel>(ExecuteCategoryClickCommand);
        }

        #endregion



        #region Commands
        public async Task FetchAllData()
        {
           // Runs the manager calls off the UI thread; the UI-bound properties are then set
           // through the main-thread dispatch in GetSettings.
           await Task.Run(() =>
            {
                GetSettings();
            });
        }


        public ICommand HeaderClickCommand { get; }
        public ICommand CategoryClickCommand { get; }

        public void ExecuteHeaderClickCommand(NotificationItemViewModel notifSettingsItem)
        {
            // Flipping a header pushes its new state onto every category it owns and hides those
            // categories while the group is on. For example, turning a group from off to on sets
            // each category to toggled and not visible, then saves one group preference with all
            // their tag names.
            notifSettingsItem.IsToggled = !notifSettingsItem.IsToggled;


            List<string> categoryNames = new List<string>();
            //when the  group is toggled, preference saved
            foreach (var category in notifSettingsItem.Categories)
            {
                category.IsToggled = notifSettingsItem.IsToggled;
                category.IsSettingsCategoryVisible = !notifSettingsItem.IsToggled;
                categoryNames.Add(category.TagName);
            }
            this.notificationsManager.SetGroupPreference(notifSettingsItem.BillHeaderName,
                categoryNames, notifSettingsItem.IsToggled);
        }

        private void ExecuteCategoryClickCommand(NotificationCategoryViewModel notifSettingsCategory)
        {
            // Changes only this category's preference; the owning header's toggle is left as it
            // is.
            notifSettingsCategory.IsToggled = !notifSettingsCategory.IsToggled;
            this.notificationsManager.SetCategoryPreference(notifSettingsCategory.TagName, notifSettingsCategory.IsToggled);

        }
        public void GetSettings()
        {
            //permissions granted?
            bool permissionGranted = NotificationsManager.isNotificationPermissionGranted();

            List<NotificationGroup> notificationGroups = this.notificationsManager.UpdateAndGetNotificationSettings();


            //convert settings to viewmodel
            List<object> _settingforDisplay = GetSettingsForDisplay(notificationGroups, permissionGranted);

            // The properties below raise PropertyChanged for bound views, and GetSettings may run
            // on a background task, so both are set on the main thread.
            Device.BeginInvokeOnMainThread(() =>
            {
                //check permission status
                this.IsNotificationPermissionGranted = permissionGranted;
                this.Items = _settingforDisplay;
            });
        }


        //maps this to list of objects NotificationItemViewModel and NotificationCategoryViewModel
        private List<object> GetSettingsForDisplay(List<NotificationGroup> settings, bool permissionGranted)
        {
            List<object> notificationSettingsItemViewPreferences = new List<object>();
            // A null result from the manager gives an empty list, which clears Items.
            if (settings != null)
            {
                foreach (var item in settings)
                {
                    //header

                    var notificationHeader = new NotificationItemViewModel(item, permissionGranted, HeaderClickCommand);
                    notificationSettingsItemViewPreferences.Add(notificationHeader);

                    //category
                    foreach (var itemCat in item.NotificationCategories)
                    {
                        // Categories start hidden when their group is enabled, matching the
                        // visibility rule in ExecuteHeaderClickCommand.
                        var notificationCategory = new NotificationCategoryViewModel(itemCat, permissionGranted, CategoryClickCommand);
                        //based on the Settings category  enabled in the previous screen
                        notificationCategory.IsSettingsCategoryVisible = !item.GroupEnabled;


                        // A category with a blank name is left out of the visible list but still
                        // added to its header's Categories. A header toggle therefore still
                        // updates its state and includes its tag name in the saved group
                        // preference.
                        if (!string.IsNullOrWhiteSpace(notificationCategory.SettingCategoryName))
                        {

                            notificationSettingsItemViewPreferences.Add(notificationCategory);
                        }
                        notificationHeader.Categories.Add(notificationCategory);

                    }
                }
            }
            return notificationSettingsItemViewPreferences;
        }

        #endregion

    }
}
