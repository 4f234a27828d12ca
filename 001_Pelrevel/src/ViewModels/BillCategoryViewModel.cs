/*
 * Display model for one bill category. The name and amounts are copied once from the
 * business-layer item in the constructor and never raise change events. Only the visibility flag,
 * which starts false, notifies the view when it changes.
 */
using Xamarin.Forms;
using Pelrevel.ViewModels;
using pelrevel.mobile.BusinessLayer;

namespace Pelrevel.ViewModels
{
    internal class BillCategoryViewModel  : BaseViewModel
    {
        public string Name { get; set; }
        public decimal TransAmount { get; set; }
        public  string FormattedTransAmount { get; set; }

        public BillCategoryViewModel(pelrevel.mobile.BusinessLayer.BillCategory item)
        {
            Name = item.Name;
            TransAmount = item.TransAmount;
            FormattedTransAmount = item.FormattedTransAmount;
        }

        bool isBillCategoryVisible = false;
        public bool IsBillCategoryVisible {
            get { return isBillCategoryVisible; }
            set
            {
                isBillCategoryVisible = value;
                OnPropertyChanged(nameof(IsBillCategoryVisible));
            }
        }
    }
}
