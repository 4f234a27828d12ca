/*
 * Represents one row in a read-only package breakdown, built either from a product or from a
 * component group. The product constructor sums the product's rental charges into a formatted
 * string and sets visibility flags from the product and caller. The group constructor only fills
 * the name slot and marks the row as a group. Later changes go through properties that raise
 * change notifications.
 */
using pelrevel.mobile.BusinessLayer;
using Pelrevel.BusinessLayer.Model;

namespace Pelrevel.ViewModels
{
    public class DetailsForProductsInPackageViewModel : BaseViewModel
    {
        private string productDescription;
        private string accessNo;
        private string rentalCharge;
        private bool isPrimaryServiceOrComponentGroup;
        private bool isAccessNoVisible;
        private int levelInHierarchy;
        private bool isPrimaryService;
        private bool isPriceVisibile;

        public string ProductDescription
        {
            get { return productDescription; }
            set { productDescription = value; OnPropertyChanged("ProductDescription"); }
        }

        public string AccessNo
        {
            get { return accessNo; }
            set { accessNo = value; OnPropertyChanged("AccessNo"); }
        }

        public string RentalCharge
        {
            get { return rentalCharge; }
            set { rentalCharge = value; OnPropertyChanged("RentalCharge"); }
        }

        public bool IsPrimaryServiceOrComponentGroup
        {
            get { return isPrimaryServiceOrComponentGroup; }
            set { isPrimaryServiceOrComponentGroup = value; OnPropertyChanged("IsPrimaryServiceOrComponentGroup"); }
        }

        public bool IsAccessNoVisible
        {
            get { return isAccessNoVisible; }
            set { isAccessNoVisible = value; OnPropertyChanged("IsAccessNoVisible"); }
        }

        public int LevelInHierarchy
        {
            get { return levelInHierarchy; }
            set { levelInHierarchy = value; OnPropertyChanged("LevelInHierarchy"); }
        }

        public bool IsPrimaryService
        {
            get { return isPrimaryService; }
            set { isPrimaryService = value; OnPropertyChanged("IsPrimaryService"); }
        }

        public bool IsPriceVisibile
        {
            get { return isPriceVisibile; }
            set { isPriceVisibile = value; OnPropertyChanged("IsPriceVisibile"); }
        }

        public DetailsForProductsInPackageViewModel(ProductDetailItem product, int levelInHierarchy, bool isPriceVisible)
        {
            ProductDescription = product.productDescription;
            AccessNo = product.accessNo;

            double rentalCharges = 0;
            int tariffPeriod = 0;

            // Here, any charge with a positive TariffPeriod counts as rental regardless of
            // TariffSx, and charges with period 0 are ignored. Example: 5 and 7.5 with period 1
            // plus 20 with period 0 give 12.5 with period 1. When periods differ, the last
            // positive one seen is kept.
            for (int j = 0; j < product.charges.Count; j++)
            {
                if (product.charges[j].TariffPeriod > 0)
                {
                    rentalCharges += product.charges[j].TariffCharge;
                    tariffPeriod = product.charges[j].TariffPeriod;
                }
            }

            // The formatter is called with zeros when there is no rental, so the product
            // constructor always sets a RentalCharge string.
            if (rentalCharges > 0)
            {
                RentalCharge = Helper.GetFormattedRentalCharge(rentalCharges, tariffPeriod, false);
            }
            else
            {
                RentalCharge = Helper.GetFormattedRentalCharge(0, 0, false);
            }

            IsPriceVisibile = isPriceVisible;
            LevelInHierarchy = levelInHierarchy;
            IsPrimaryServiceOrComponentGroup = product.primaryService;
            IsAccessNoVisible = !string.IsNullOrEmpty(product.accessNo);
            IsPrimaryService = product.primaryService;
        }

        /// <summary>
        /// The group name goes into the description slot. Description and level are written to the
        /// backing fields directly, so only IsPrimaryServiceOrComponentGroup raises a notification
        /// here. RentalCharge and AccessNo stay null, and IsPriceVisibile stays false.
        /// </summary>
        public DetailsForProductsInPackageViewModel(ComponentGroup componentGroup, int levelInHierarchy)
        {
            productDescription = componentGroup.CompGroupName;
            IsPrimaryServiceOrComponentGroup = true;
            this.levelInHierarchy = levelInHierarchy;
        }
    }
}
