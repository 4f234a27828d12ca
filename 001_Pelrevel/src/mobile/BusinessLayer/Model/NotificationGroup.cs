/*
 * A named group of notification categories that can be switched on or off. The category list is
 * stored through TextBlob in NotificationCategoriesBlobbed. Unlike BusinessEntityBase types, this
 * class has no PrimaryKey attribute on its Id.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using SQLiteNetExtensions.Attributes;

namespace pelrevel.mobile.BusinessLayer.Model
{
    public class NotificationGroup
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public bool GroupEnabled { get; set; }

        [TextBlob("NotificationCategoriesBlobbed")]
        public List<NotificationCategory> NotificationCategories { get; set; }
        public string NotificationCategoriesBlobbed { get; set; }
    }
}
