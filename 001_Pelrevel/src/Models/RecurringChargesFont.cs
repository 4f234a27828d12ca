/*
 * Holds two strings for binding. Each setter raises OnPropertyChanged with a literal name on every
 * assignment, even when the value is unchanged.
 */
using Pelrevel.ViewModels;

namespace Pelrevel.Models
{
    public class RecurringChargesFont : BaseViewModel
    {
        string per;
        string charges;
        public string Per
        {
            get { return per; }
            set { per = value; OnPropertyChanged("Per"); }
        }

        public string Charges
        {
            get { return charges; }
            set { charges = value; OnPropertyChanged("Charges"); }
        }
    }
}
