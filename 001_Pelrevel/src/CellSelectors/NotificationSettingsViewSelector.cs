/*
 * Chooses between a header view and a category view for notification settings rows by the item's
 * view-model type, using two templates built once in the constructor.
 */
using Pelrevel.ViewModels;
using Pelrevel.Views.ContentViews;
using Xamarin.Forms;

namespace Pelrevel.CellSelectors
{
    internal class NotificationSettingsViewSelector : DataTemplateSelector
    {
        private readonly DataTemplate _settingsHeader;
        private readonly DataTemplate _settingsCategory;
        public NotificationSettingsViewSelector()
        {
            _settingsHeader = new DataTemplate(typeof(NotificationHeaderView));
            _settingsCategory = new DataTemplate(typeof(NotificationCategoryView));
        }
        /// <summary>
        /// NotificationItemViewModel maps to the header template; an item matching neither type
        /// gets null, and the item must be non-null for GetType.
        /// </summary>
        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            var type = item.GetType();
            if (item is NotificationItemViewModel)
            {
                return _settingsHeader;
            }
            if (item is NotificationCategoryViewModel)
            {
                return _settingsCategory;
            }
            return null;
        }
    }
}
