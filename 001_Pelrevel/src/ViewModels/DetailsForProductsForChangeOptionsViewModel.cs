/*
 * Represents one product row on a change-options screen. It copies product data, sums the
 * product's charges into rental, upfront and one-off totals with formatted strings and visibility
 * flags, and exposes a selection command. Selection is coordinated through the static
 * ChangeOptionsViewModel.SelectedProducts and the "ProductsGrouped" collection in the application
 * resources, which must exist before the command runs. On a tap, rows sharing this row's
 * pkgRuleUid are gathered into SelectedProducts. Rows from other rules are deselected, matching
 * rows copy this row's selection, and the callback runs for each matching row and then for this
 * row.
 */
using Pelrevel.BusinessLayer.Model;
using System;
using System.Collections.Generic;
using Pelrevel.ResX;
using System.Windows.Input;
using pelrevel.mobile.BusinessLayer;
using Xamarin.Forms;
using System.Collections.ObjectModel;

namespace Pelrevel.ViewModels
{
    public class DetailsForProductsForChangeOptionsViewModel : ChangeOptionsViewModel
    {
        private long equipUid;
        private string componentGroupCode;
        private string productCode;
        private string productDescription;
        private string accessNo;
        private List<Charge> charges;
        private string rentalCharge;
        private string upfrontCharge;
        private bool isUpfrontChargeVisible;
        private string oneOffCharge;
        private bool isOneOffChargeVisible;
        private bool isRentalChargeVisible;
        private bool isPrimaryServiceOrComponentGroup;
        private bool isAccessNoVisible;
        private int levelInHierarchy;
        private bool isPrimaryService;
        private bool isProductSelected;
        private bool isAddRemoveAllowed;
        private bool isProductSelectionControlEnabled;
        private bool oneAndOnlyOneProductAllowed;
        private bool isUpfrontPaymentNeededAndCardNotAvailable;

        /// <summary>
        /// Running totals filled only by the constructor's charge loop. tariffPeriod keeps the
        /// period of the last rental charge seen.
        /// </summary>
        private double rentalCharges;
        private double upfrontCharges;
        private double oneOffCharges;
        private int tariffPeriod;
        private ICommand checkChangedCommand;

        /// <summary>
        /// EquipUid, ComponentGroupCode, ProductCode and Charges raise no change notification, so
        /// bound views won't see changes made after construction.
        /// </summary>
        public long EquipUid
        {
            get { return equipUid; }
            set { equipUid = value; }
        }

        /// <summary>
        /// Rows with equal values are selected together by the check command, except that -1 never
        /// matches.
        /// </summary>
        public int pkgRuleUid { get; set; }

        public string ComponentGroupCode
        {
            get { return componentGroupCode; }
            set { componentGroupCode = value; }
        }

        public string ProductCode
        {
            get { return productCode; }
            set { productCode = value; }
        }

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

        public List<Charge> Charges
        {
            get { return charges; }
            set { charges = value; }
        }

        public string RentalCharge
        {
            get { return rentalCharge; }
            set { rentalCharge = value; OnPropertyChanged("RentalCharge"); }
        }

        public string UpfrontCharge
        {
            get { return upfrontCharge; }
            set { upfrontCharge = value; OnPropertyChanged("UpfrontCharge"); }
        }

        public bool IsUpfrontChargeVisible
        {
            get { return isUpfrontChargeVisible; }
            set { isUpfrontChargeVisible = value; OnPropertyChanged("IsUpfrontChargeVisible"); }
        }

        public string OneOffCharge
        {
            get { return oneOffCharge; }
            set { oneOffCharge = value; OnPropertyChanged("OneOffCharge"); }
        }

        public bool IsOneOffChargeVisible
        {
            get { return isOneOffChargeVisible; }
            set { isOneOffChargeVisible = value; OnPropertyChanged("IsOneOffChargeVisible"); }
        }

        public bool IsRentalChargeVisible
        {
            get { return isRentalChargeVisible; }
            set { isRentalChargeVisible = value; OnPropertyChanged("IsRentalChargeVisible"); }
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

        public bool IsProductSelected
        {
            get { return isProductSelected; }
            set { isProductSelected = value; OnPropertyChanged("IsProductSelected"); }
        }

        public bool IsAddRemoveAllowed
        {
            get { return isAddRemoveAllowed; }
            set { isAddRemoveAllowed = value; OnPropertyChanged("IsAddRemoveAllowed"); }
        }

        public bool IsProductSelectionControlEnabled
        {
            get { return isProductSelectionControlEnabled; }
            set { isProductSelectionControlEnabled = value; OnPropertyChanged("IsProductSelectionControlEnabled"); }
        }

        public bool OneAndOnlyOneProductAllowed
        {
            get { return oneAndOnlyOneProductAllowed; }
            set { oneAndOnlyOneProductAllowed = value; OnPropertyChanged("OneAndOnlyOneProductAllowed"); }
        }

        public bool IsUpfrontPaymentNeededAndCardNotAvailable
        {
            get { return isUpfrontPaymentNeededAndCardNotAvailable; }
            set { isUpfrontPaymentNeededAndCardNotAvailable = value; OnPropertyChanged("IsUpfrontPaymentNeededAndCardNotAvailable"); }
        }

        private bool isProductVisible = true;
        public bool IsProductVisible
        {
            get { return isProductVisible; }
            set { isProductVisible = value; OnPropertyChanged("IsProductVisible"); }
        }

        public ICommand CheckChangedCommand
        {
            get { return checkChangedCommand; }
            set { checkChangedCommand = value; OnPropertyChanged("CheckChangedCommand"); }
        }

        /// <summary>
        /// Adds every product row in the shared grouped list that has this row's pkgRuleUid to the
        /// static SelectedProducts, skipping rows already present. It returns that same collection,
        /// not a copy.
        /// </summary>
        public ObservableCollection<DetailsForProductsForChangeOptionsViewModel> UpdateDisplayProducts()
        {
            // The resource must exist under this key and be an ObservableCollection<object>.
            // Otherwise the lookup or the as cast leaves nothing to loop over.
            ObservableCollection<object> ProductsGrouped = Xamarin.Forms.Application.Current.Resources["ProductsGrouped"] as ObservableCollection<object>;
            for (int j = 0; j < ProductsGrouped.Count; j++)
            {
                // Entries of any other type in the grouped list are skipped; only product rows can
                // join the selection.
                if (ProductsGrouped[j] is DetailsForProductsForChangeOptionsViewModel)
                {
                    DetailsForProductsForChangeOptionsViewModel model = ProductsGrouped[j] as DetailsForProductsForChangeOptionsViewModel;

                    // A pkgRuleUid of -1 is never gathered, even when this row's value is also -1.
                    if (model.pkgRuleUid != -1 && model.pkgRuleUid == this.pkgRuleUid)
                    {
                        // Products already in the list are not added again.
                        if (!ChangeOptionsViewModel.SelectedProducts.Contains(model))
                            ChangeOptionsViewModel.SelectedProducts.Add(model);
                    }
                }
            }

            return ChangeOptionsViewModel.SelectedProducts;
        }

        /// <summary>
        /// item is accepted here but not read. The callback may run for this row twice: once in the
        /// loop if it is in SelectedProducts, and again at the end.
        /// </summary>
        private void ExecuteCheckChangedCommand(Action<DetailsForProductsForChangeOptionsViewModel> method, PackageDetailItem item)
        {
            // Entries added by earlier taps on other rules stay in the collection, which is why
            // the loop below deselects those rows rather than only handling matches.
            ChangeOptionsViewModel.SelectedProducts = UpdateDisplayProducts();

            foreach (DetailsForProductsForChangeOptionsViewModel product in ChangeOptionsViewModel.SelectedProducts)
            {
                if (ChangeOptionsViewModel.SelectedProducts.Count > 0 && product.pkgRuleUid != this.pkgRuleUid)
                {
                    product.IsProductSelected = false;
                }
                else
                {
                    // A matching row copies this row's current IsProductSelected before the
                    // callback sees it. For example, unticking one row of a rule unticks every row
                    // of that rule.
                    product.IsProductSelected = this.IsProductSelected;
                    
                    method.Invoke(product);
                }
            }

            // The callback for this row always runs last, after every other gathered row has been
            // updated.
            method.Invoke(this);
        }

      

        public ICommand GoToSelfServiceCommand { get; }

        /// <summary>
        /// The constructor overwrites this default with the Items argument, so a call without Items
        /// leaves the property null.
        /// </summary>
        public ObservableCollection<object> ItemsObjectList { get; set; } = new ObservableCollection<object>();

        public DetailsForProductsForChangeOptionsViewModel(ProductDetailItem product, int levelInHierarchy, 
            Action<DetailsForProductsForChangeOptionsViewModel> methodName,bool oneAndOnlyOneProductAllowed,
            bool isUpfrontPaymentNeededAndCardNotAvailable, PackageDetailItem item = null,
            ObservableCollection<object> Items = null) : base(null)
        {

  
            this.CheckChangedCommand = new Xamarin.Forms.Command(() => { this.ExecuteCheckChangedCommand(methodName,item); });

            // Opens the self-service URL from CoreSettings without awaiting it; the discard drops
            // the returned task.
            GoToSelfServiceCommand = new Command(() =>
            {
                _ = Xamarin.Essentials.Launcher.OpenAsync(new Uri(CoreSettings.Current.SelfServiceUrl));
            });

            ItemsObjectList = Items;

            ProductDescription = product.productDescription;
            ProductCode = product.productCode;
            EquipUid = product.equipUid;
            AccessNo = product.accessNo;
            ComponentGroupCode = product.compGroupCode;
            OneAndOnlyOneProductAllowed = oneAndOnlyOneProductAllowed;
            pkgRuleUid = product.pkgRuleUid;

            LevelInHierarchy = levelInHierarchy;
            IsPrimaryServiceOrComponentGroup = product.primaryService;
            IsAccessNoVisible = !string.IsNullOrEmpty(product.accessNo);
            IsAddRemoveAllowed = product.addRemoveAllowed;
            IsProductSelectionControlEnabled = product.addRemoveAllowed;
            IsPrimaryService = product.primaryService;

            // A positive equipUid starts the row selected. The same test below hides one-off and
            // upfront prices for such rows.
            if (product.equipUid > 0)
            {
                IsProductSelected = true;
            }

            var charges = product.charges;
            Charges = charges;

            // Each charge adds to exactly one total. A TariffSx starting with "R" with a positive
            // period is rental. A zero period marked Upfront is upfront. Everything else is
            // one-off, including "R" charges with period 0. Example: an "R" charge of 10 with
            // period 1, an upfront 50 with period 0, and a non-upfront 20 with period 0 give
            // rental 10 with period 1, upfront 50 and one-off 20.
            foreach (Charge charge in charges)
            {
                if (charge.TariffSx.StartsWith("R") && charge.TariffPeriod > 0)
                {
                    rentalCharges += charge.TariffCharge;
                    tariffPeriod = charge.TariffPeriod;
                }
                else if (charge.TariffPeriod == 0 && charge.Upfront)
                {
                    upfrontCharges += charge.TariffCharge;
                }
                else
                {
                    oneOffCharges += charge.TariffCharge;
                }
            }


            // One-off and upfront prices are shown only for rows whose equipUid is 0 or less.
            if (oneOffCharges > 0 && product.equipUid <= 0)
            {
                OneOffCharge = pelrevel.mobile.BusinessLayer.Helper.GetFormattedOneOffCharge(oneOffCharges);
                IsOneOffChargeVisible = true;
            }

            if (upfrontCharges > 0 && product.equipUid <= 0)
            {
                UpfrontCharge = pelrevel.mobile.BusinessLayer.Helper.GetFormattedUpfrontCharge(upfrontCharges);

                IsUpfrontChargeVisible = true;

                // When an upfront payment is needed and no card is available, the flag is raised
                // and selection is disabled. This overrides the addRemoveAllowed value set above.
                if(isUpfrontPaymentNeededAndCardNotAvailable)
                {
                    IsUpfrontPaymentNeededAndCardNotAvailable = true;
                    IsProductSelectionControlEnabled = false;
                }
            }

            // With no rental, the formatter is still called with zeros, so RentalCharge is always
            // set to a formatted string.
            if (rentalCharges > 0)
            {
                RentalCharge = pelrevel.mobile.BusinessLayer.Helper.GetFormattedRentalCharge(rentalCharges, tariffPeriod, false);
            }
            else
            {
                RentalCharge = pelrevel.mobile.BusinessLayer.Helper.GetFormattedRentalCharge(0, 0, false);
            }

            // The rental line shows when there is rental, or when there is no upfront or one-off
            // total. A product with no charges therefore still shows the zero rental string. A row
            // with only a one-off 20 hides it. A row with equipUid above 0 and only upfront
            // charges shows neither line.
            if (rentalCharges > 0 || (upfrontCharges == 0 && oneOffCharges == 0))
            {
                IsRentalChargeVisible = true;
            }
        }
    }
}
