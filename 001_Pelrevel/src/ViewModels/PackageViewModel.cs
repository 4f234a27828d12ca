/*
 * Holds the charge text, tariff description and price-visibility flag for one entry in a package
 * listing; each setter stores the value and raises a change notification under the property's name
 * so a bound row updates.
 */
using pelrevel.mobile;

namespace Pelrevel.ViewModels
{
    /// <summary>
    /// view model to handle the display of packages listing
    /// </summary>
    public class PackageViewModel : BaseViewModel
	{
		private string _packageCharge;
		private string _packageTariffDescription;
		private bool _PackagePriceVisibility;
		public string PackageCharge
		{
			get => _packageCharge;
			set
			{
				_packageCharge = value;
				OnPropertyChanged(nameof(PackageCharge));
			}
		}

		public string PackageTariffDescription
		{
			get => _packageTariffDescription;
			set
			{
				_packageTariffDescription = value;
				OnPropertyChanged(nameof(PackageTariffDescription));
			}
		}

		public bool PackagePriceVisibility {

			get => _PackagePriceVisibility;
			set {
				_PackagePriceVisibility = value;
				OnPropertyChanged(nameof(PackagePriceVisibility));
			}
		}
	}
}
