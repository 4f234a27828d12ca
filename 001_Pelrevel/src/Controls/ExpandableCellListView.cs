/*
 * Adds nothing to TemplateListView; the empty constructor only runs the base one.
 */
namespace Pelrevel.Controls
{
    public class ExpandableCellListView : TemplateListView
    {
        public ExpandableCellListView()
        {
        }
    }
}
