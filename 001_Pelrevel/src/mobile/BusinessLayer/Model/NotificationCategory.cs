/*
 * A named notification category with its tag and an enabled flag.
 */
namespace pelrevel.mobile.BusinessLayer.Model
{
    public class NotificationCategory
    {
        public string Name { get; set; }
        public string TagName { get; set; }
        public bool CategoryEnabled { get; set; }
    }
}
