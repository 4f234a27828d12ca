/*
 * Builds a product header from a name, an access number, a charge list and a click command. An
 * empty or null name makes the constructor return at once, so the header stays hidden and no other
 * property, including the command, is set. Otherwise the access number is flagged visible only
 * when non-empty, and the header shows a rental charge summed from recurring charges. Each public
 * property is backed by a private auto-property and raises a change notification.
 */
using Pelrevel.BusinessLayer.Model;
using Pelrevel.ResX;
using pelrevel.mobile.BusinessLayer;
using System.Collections.Generic;

namespace Pelrevel.ViewModels
{
    public class ProductHeaderViewModel : BaseViewModel
    {
		private bool isHeaderVisible { get; set; }

		public bool IsHeaderVisible
		{
			get => isHeaderVisible;
			set
			{
				isHeaderVisible = value;
				OnPropertyChanged(nameof(IsHeaderVisible));
			}
		}

		private string headerName { get; set; }

        public string HeaderName
        {
            get => headerName;
            set
            {
                headerName = value;
                OnPropertyChanged(nameof(HeaderName));
            }
        }
        private string accessNo { get; set; }

        public string AccessNo
        {
            get => accessNo;
            set
            {
                accessNo = value;
                OnPropertyChanged(nameof(AccessNo));
            }
        }

		private bool isAccessNoVisible { get; set; }

		public bool IsAccessNoVisible
        {
            get => isAccessNoVisible;
            set
            {
                isAccessNoVisible = value;
                OnPropertyChanged(nameof(IsAccessNoVisible));
            }
        }

		private bool isPrimaryServiceRentalChargeVisible { get; set; }

		public bool IsPrimaryServiceRentalChargeVisible
		{
			get => isPrimaryServiceRentalChargeVisible;
			set
			{
				isPrimaryServiceRentalChargeVisible = value;
				OnPropertyChanged(nameof(IsPrimaryServiceRentalChargeVisible));
			}
		}


        private string rentalCharge { get; set; }
        public string RentalCharge
        {
            get => rentalCharge;
            set
            {
                rentalCharge = value;
                OnPropertyChanged(nameof(RentalCharge));
            }
        }

        private System.Windows.Input.ICommand headerClickCommand { get; set; }

        public System.Windows.Input.ICommand HeaderClickCommand
        {
            get => headerClickCommand;
            set
            {
                headerClickCommand = value;
                OnPropertyChanged(nameof(HeaderClickCommand));
            }
        }

        public ProductHeaderViewModel(string headerName, string accessNo, List<Charge> charges, System.Windows.Input.ICommand headerClickCommand)
        {
            if (string.IsNullOrEmpty(headerName))
            {
                return;
            }
            if (!string.IsNullOrEmpty(accessNo))
            {
                IsAccessNoVisible = true;
            }
            IsHeaderVisible = true;
			double recurrentCharge = 0;
			if (charges != null)
			{
				// Only charges whose TariffSx starts with "R" and whose TariffPeriod is above zero
				// are summed, and the total is always formatted with period 1 whatever each
				// charge's period. Two such charges of 10.0 and 5.0 give 15.0 at period 1, while a
				// charge whose TariffSx starts with any other letter is skipped.
				foreach (Charge charge in charges)
				{
					if (charge.TariffSx.StartsWith("R") && charge.TariffPeriod > 0)
					{
						recurrentCharge += charge.TariffCharge;
					}
				}
				// A null charge list or a zero total leaves the rental charge hidden.
				if (recurrentCharge > 0)
				{
					RentalCharge = Helper.GetFormattedRentalCharge(recurrentCharge, 1, false);
					IsPrimaryServiceRentalChargeVisible = true;
				}
			}
			HeaderName = headerName;
            AccessNo = accessNo;
            HeaderClickCommand = headerClickCommand;
        }
    }
}
