/*
 * Declares a subclass of TemplateListView whose constructor adds nothing.
 */
using Xamarin.Forms;

namespace Pelrevel.Controls
{
	class RepliesListView : TemplateListView
    {
        public RepliesListView()
        {
        }
    }
}
