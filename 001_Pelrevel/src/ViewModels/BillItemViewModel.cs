using System.Windows.Input;
using pelrevel.mobile.BusinessLayer;

namespace Pelrevel.ViewModels
{
    /// <summary>
    /// Header row of one bill in the bills list (BillHeaderView): its month and amount. The bills
    /// page sets HeaderClickCommand, which gets this row as parameter.
    /// </summary>
    public class BillItemViewModel : BaseViewModel
    {
        public BillItem Bill { get; }
        public string MonthName { get; }
        public string BillAmount { get; }
        public ICommand HeaderClickCommand { get; set; }

        public BillItemViewModel(BillItem bill)
        {
            Bill = bill;
            MonthName = bill.MonthName;
            BillAmount = bill.FormattedBillBalance;
        }
    }
}
