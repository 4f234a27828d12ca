/*
 * Bindable state for one row of usage data: plain text fields for the record's details, plus a
 * column count and two tap flags. Only NoOfColumns, IsTapable and IsTapped raise change
 * notifications; the string properties are auto-properties, so changing one after binding does not
 * refresh the view.
 */
using Pelrevel.Controls;
using Xamarin.Forms;

namespace Pelrevel.ViewModels
{
    class UsageDataViewModel : BaseViewModel
    {
        public string DateAndTime { get; set; }
        public string Volume { get; set; }
        public string Charges { get; set; }
        public string BalanceType { get; set; }
        public string Origin { get; set; }
        public string Destination { get; set; }
        public string Description { get; set; }
        public string Location { get; set; }
        private int noOfColumns;
        public int NoOfColumns
        {

            get => this.noOfColumns;

            set
            {
                this.noOfColumns = value;
                this.OnPropertyChanged(nameof(NoOfColumns));
            }
        }

        /// <summary>
        /// Starts true, while IsTapped starts false.
        /// </summary>
        private bool isTapable = true;

        public bool IsTapable
        {
            get { return isTapable; }
            set { 
               isTapable = value;
                OnPropertyChanged(nameof(IsTapable));
            }
        }
        private bool isTapped;
        public bool IsTapped 
        {
            get { return isTapped; }
            set
            {
                isTapped = value;
                OnPropertyChanged(nameof(IsTapped));
            }
        }
    }
}
