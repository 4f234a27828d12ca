/*
 * Maps each issue-screen view model to a cell template: header, body, empty and margin cells, and
 * ButtonViewModel items to a ButtonCell template. All five templates are created once in the
 * constructor and handed out again for every row, so rows of one type share a single template.
 */
using Pelrevel.ViewModels;
using Pelrevel.Views.ViewCells;
using Xamarin.Forms;

namespace Pelrevel.CellSelectors
{
    public class IssueCellSelector : DataTemplateSelector
    {
        private readonly DataTemplate _headerDataCell;
        private readonly DataTemplate _bodyCell;
        private readonly DataTemplate _emptyCell;
        private readonly DataTemplate _reopenIssueButtonCell;
        private readonly DataTemplate _marginCell;
       

        public IssueCellSelector()
        {
            _headerDataCell = new DataTemplate(typeof(IssueHeaderViewCell));
            _bodyCell = new DataTemplate(typeof(IssueBodyViewCell));
            _emptyCell = new DataTemplate(typeof(EmptyCell));
            _reopenIssueButtonCell = new DataTemplate(typeof(ButtonCell));
            _marginCell = new DataTemplate(typeof(MarginCell));
        }

        /// <summary>
        /// Type tests run top to bottom and return on the first match, and any other type yields
        /// null. The item must be non-null because GetType runs before the tests.
        /// </summary>
        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            var type = item.GetType();
            if (item is IssueHeaderViewModel)
            {
                return _headerDataCell;
            }
            if (item is IssueBodyViewModel)
            {
                return _bodyCell;
            }

            if(item is EmptyCellViewModel)
            {
                return _emptyCell;
            }
            if(item is ButtonViewModel)
            {
                return _reopenIssueButtonCell;
            }
            if (item is MarginCellViewModel)
            {
                return _marginCell;
            }
            return null;
        }
    }
}
