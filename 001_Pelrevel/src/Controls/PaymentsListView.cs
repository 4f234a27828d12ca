/*
 * Derives from TemplateListView, adding nothing beyond an empty constructor.
 */
namespace Pelrevel.Controls
{
    internal class PaymentsListView : TemplateListView
    {
        public PaymentsListView()
        {
        }
    }
}
