using Xamarin.Forms;

namespace Pelrevel.Controls
{
    /// <summary>
    /// Empty subclass of ListView that the Android head's TemplateCustomTableViewRenderer is registered for
    /// (rows without dividers, no vertical scroll bar).
    /// </summary>
    public class TemplateCustomTableView : ListView
    {
    }
}
