/*
 * Builds the header row for a package's details from a PackageDetailItem. The constructor takes
 * the top-level product description as the header and walks the item's charges once. Charges with
 * a positive TariffPeriod go into a recurring total and the rest into a local one-off total. When
 * the recurring total is above zero, it is formatted through Helper.GetFormattedRentalCharge and
 * the recurring charge is flagged visible. Each property raises a change notification so bound
 * views refresh.
 */
using Pelrevel.BusinessLayer.Model;
using pelrevel.mobile;
using pelrevel.mobile.BusinessLayer;

namespace Pelrevel.ViewModels
{
    public class PackageHeaderForPackageDetailsViewModel : BaseViewModel
    {
        private string _headerName;
        private string rentalCharge;
        private string renewalCharge;
        private string oneOffCharge;

        private bool isRecurringChargeVisible;

        private bool isRenewalChargeVisible;
        private string _packageTariffDescription;

        public PackageHeaderForPackageDetailsViewModel(PackageDetailItem item) {

            HeaderName = item.TopLevelProductDescription;

            double oneOffCharge = 0;
            double recurringCharge = 0;
            int recurringTariffPeriod = 0;

            // Charges with TariffPeriod 0 or below count as one-off. The recurring period kept is
            // that of the last recurring charge in list order, so charges of 5.0 at period 1 and
            // 2.5 at period 12 give a total of 7.5 formatted with period 12.
            for (int i = 0; i < item.Charges.Count; i++)
            {
                if (item.Charges[i].TariffPeriod > 0)
                {
                    recurringCharge += item.Charges[i].TariffCharge;
                    recurringTariffPeriod = item.Charges[i].TariffPeriod;
                }
                else
                {
                    oneOffCharge += item.Charges[i].TariffCharge;
                }
            }
            // A zero recurring total, from no recurring charges or ones summing to 0, leaves
            // RentalCharge null and IsRecurringChargeVisible false.
            if (recurringCharge > 0)
            {
                RentalCharge = Helper.GetFormattedRentalCharge(recurringCharge, recurringTariffPeriod, false);
                IsRecurringChargeVisible = true;
            }
        }

        public string HeaderName
        {
            get { return _headerName; }
            set
            {
                _headerName = value;
                OnPropertyChanged("HeaderName");
            }
        }

        public string RentalCharge
        {
            get { return rentalCharge; }
            set
            {
                rentalCharge = value;
                OnPropertyChanged("RentalCharge");
            }
        }

        public string RenewalCharge
        {
            get { return renewalCharge; }
            set
            {
                renewalCharge = value;
                OnPropertyChanged("RenewalCharge");
            }
        }


        public string OneOffCharge
        {
            get { return oneOffCharge; }
            set
            {
                oneOffCharge = value;
                OnPropertyChanged("OneOffCharge");
            }
        }

        public bool IsRecurringChargeVisible
        {
            get { return isRecurringChargeVisible; }
            set
            {
                isRecurringChargeVisible = value;
                OnPropertyChanged("IsRecurringChargeVisible");
            }
        }

        public bool IsRenewalChargeVisible
        {
            get { return isRenewalChargeVisible; }
            set
            {
                isRenewalChargeVisible = value;
                OnPropertyChanged("IsRenewalChargeVisible");
            }
        }
        public string PackageTariffDescription {
            get { return _packageTariffDescription; }
            set
            {
                _packageTariffDescription = value;
                OnPropertyChanged(nameof(PackageTariffDescription));
            }
        }
    }
}
