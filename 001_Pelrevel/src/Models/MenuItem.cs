/*
 * A menu entry made of three strings. Its auto-properties never call the inherited change
 * notification.
 */
using Pelrevel.ViewModels;

namespace Pelrevel.Models
{
    public class MenuItem : BaseViewModel
    {
        public string Title { get; set; }
        public string IconSource { get; set; }
        public string Target { get; set; }
    }
}
