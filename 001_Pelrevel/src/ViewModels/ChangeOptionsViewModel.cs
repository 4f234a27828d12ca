/*
 * Backs a screen where a user changes the optional products in a package and pays any upfront
 * charges the change brings. FetchAllData loads the package on a background thread, and
 * DisplayProducts with the recursive AddProductsToTree flattens its product tree into
 * ProductsGrouped, a list of header, component-group and product rows, while summing the charges
 * of products already held. Each selection change calls PerformChangeOptionOperations, which
 * enforces group limits and recomputes added and removed products and their charges. SaveChanges
 * validates per-group counts and opens a confirmation page. ConfirmChanges then submits the change
 * directly or through a hosted payment page.
 */
using System;
using System.Text;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Pelrevel.BusinessLayer.Model;
using pelrevel.mobile;
using pelrevel.mobile.BusinessLayer;
using pelrevel.mobile.BusinessLayer.Model;
using Pelrevel.Helpers;
using Pelrevel.Models;
using Xamarin.Essentials;
using Xamarin.Forms;
using Pelrevel.Views;
namespace Pelrevel.ViewModels
{
    /// <summary>
    /// Implements IHybridWebViewViewModel so a hosted payment web view can report navigation and
    /// cancel events here. Inherited members such as SetUpPaymentOptions, paymentCardViewModel,
    /// PaymentOptions and MakePayment supply the payment handling this class drives.
    /// </summary>
    public class ChangeOptionsViewModel : BaseMakePaymentViewModel, IHybridWebViewViewModel
    {
        #region VM_Props_For_Interface
        string packageDescription;
        public string PackageDescription
        {
            get
            {
                return packageDescription;
            }
            set
            {
                packageDescription = value;
                OnPropertyChanged(nameof(PackageDescription));
            }
        }
        string packageRentalCharge;
        public string PackageRentalCharge
        {
            get
            {
                return packageRentalCharge;
            }
            set
            {
                packageRentalCharge = value;
                OnPropertyChanged(nameof(PackageRentalCharge));
            }
        }
        bool isPackageRecurringChargeVisible;
        public bool IsPackageRecurringChargeVisible
        {
            get
            {
                return isPackageRecurringChargeVisible;
            }
            set
            {
                isPackageRecurringChargeVisible = value;
                OnPropertyChanged(nameof(IsPackageRecurringChargeVisible));
            }
        }
        bool isTotalOneOffChargesVisible;
        public bool IsTotalOneOffChargesVisible
        {
            get
            {
                return isTotalOneOffChargesVisible;
            }
            set
            {
                isTotalOneOffChargesVisible = value;
                OnPropertyChanged(nameof(IsTotalOneOffChargesVisible));
            }
        }
        bool isTotalUpfrontChargesVisible;
        public bool IsTotalUpfrontChargesVisible
        {
            get
            {
                return isTotalUpfrontChargesVisible;
            }
            set
            {
                isTotalUpfrontChargesVisible = value;
                OnPropertyChanged(nameof(IsTotalUpfrontChargesVisible));
            }
        }
        /// <summary>
        /// Totals of non-recurring charges for newly added products only.
        /// UpdateModifiedProductsAndCharges resets and recomputes them on every selection change,
        /// and ConfirmChanges reads the upfront total as the amount to pay.
        /// </summary>
        double payableOneOffCharges;
        double payableUpfrontCharges;
        public ICommand HeaderClickCommand { get; }
        public ICommand SaveChangesCommand { get; }
        /// <summary>
        /// Starts with the recurring totals of products already held. After any selection change it
        /// is cleared and refilled on the main thread from RecurringChargesAfterModification.
        /// </summary>
        ObservableCollection<RecurringChargesFont> recurringCharges = new ObservableCollection<RecurringChargesFont>();
        public ObservableCollection<RecurringChargesFont> RecurringCharges
        {
            get
            {
                return recurringCharges;
            }
            set
            {
                recurringCharges = value;
                OnPropertyChanged(nameof(RecurringCharges));
            }
        }
        string oneOffCharges;
        public string OneOffCharges
        {
            get
            {
                return oneOffCharges;
            }
            set
            {
                oneOffCharges = value;
                OnPropertyChanged(nameof(OneOffCharges));
            }
        }
        string upfrontCharges;
        public string UpfrontCharges
        {
            get
            {
                return upfrontCharges;
            }
            set
            {
                upfrontCharges = value;
                // Copies the formatted amount into the inherited FormattedCharge as well, so the
                // payment part of the screen shows the same upfront total.
                this.FormattedCharge = value;
                OnPropertyChanged(nameof(UpfrontCharges));
            }
        }
        /// <summary>
        /// Rebuilt as a new collection on each selection change: one row per tariff period, after
        /// the added products' charges are included and the removed products' charges are deducted.
        /// </summary>
        ObservableCollection<RecurringChargesFont> recurringChargesAfterModification;
        public ObservableCollection<RecurringChargesFont> RecurringChargesAfterModification
        {
            get
            {
                return recurringChargesAfterModification;
            }
            set
            {
                recurringChargesAfterModification = value;
                OnPropertyChanged(nameof(RecurringChargesAfterModification));
            }
        }
        /// <summary>
        /// Products that are held now (EquipUid above zero) but are no longer selected. The list is
        /// rebuilt by UpdateModifiedProductsAndCharges.
        /// </summary>
        ObservableCollection<DetailsForProductsForChangeOptionsViewModel> removedItems = new ObservableCollection<DetailsForProductsForChangeOptionsViewModel>();
        public ObservableCollection<DetailsForProductsForChangeOptionsViewModel> RemovedItems
        {
            get
            {
                return removedItems;
            }
            set
            {
                removedItems = value;
                OnPropertyChanged(nameof(RemovedItems));
            }
        }
        /// <summary>
        /// Products that are selected but not held yet (EquipUid of zero). The list is rebuilt
        /// together with RemovedItems.
        /// </summary>
        ObservableCollection<DetailsForProductsForChangeOptionsViewModel> addedItems = new ObservableCollection<DetailsForProductsForChangeOptionsViewModel>();
        public ObservableCollection<DetailsForProductsForChangeOptionsViewModel> AddedItems
        {
            get
            {
                return addedItems;
            }
            set
            {
                addedItems = value;
                OnPropertyChanged(nameof(AddedItems));
            }
        }
        bool isAddedItemsVisible;
        public bool IsAddedItemsVisible
        {
            get
            {
                return isAddedItemsVisible;
            }
            set
            {
                isAddedItemsVisible = value;
                OnPropertyChanged(nameof(IsAddedItemsVisible));
            }
        }
        bool isRemovedItemsVisible;
        public bool IsRemovedItemsVisible
        {
            get
            {
                return isRemovedItemsVisible;
            }
            set
            {
                isRemovedItemsVisible = value;
                OnPropertyChanged(nameof(IsRemovedItemsVisible));
            }
        }
        /// <summary>
        /// Set back to true when SaveChanges succeeds and when a confirmation fails, so the user
        /// can retry.
        /// </summary>
        bool isSaveDetailsEnabled = true;
        public bool IsSaveDetailsEnabled
        {
            get
            {
                return isSaveDetailsEnabled;
            }
            set
            {
                isSaveDetailsEnabled = value;
                OnPropertyChanged(nameof(IsSaveDetailsEnabled));
            }
        }
        /// <summary>
        /// Static, so one collection is shared by every instance of this view model. ConfirmChanges
        /// clears it after a successful change.
        /// </summary>
        public static ObservableCollection<DetailsForProductsForChangeOptionsViewModel> SelectedProducts = new ObservableCollection<DetailsForProductsForChangeOptionsViewModel>();
        /// <summary>
        /// Scratch buffer that AddProductsToTree fills with rows for one top-level component group.
        /// DisplayProducts moves its contents into ProductsGrouped or StandaloneItems and then
        /// clears it before the next group.
        /// </summary>
        public ObservableCollection<object> Items { get; set; } = new ObservableCollection<object>();
        /// <summary>
        /// The complete flat row list, built synchronously during loading. The selection rules and
        /// the change calculations read this list rather than the display copy, which is only
        /// filled later on the main thread.
        /// </summary>
        public ObservableCollection<object> ProductsGrouped = new ObservableCollection<object>();
        /// <summary>
        /// Copy of ProductsGrouped that the UI binds to. It is filled inside
        /// BeginInvokeOnMainThread because loading runs on a background thread.
        /// </summary>
        ObservableCollection<object> productsGroupedForDisplay = new ObservableCollection<object>();
        public ObservableCollection<object> ProductsGroupedForDisplay
        {
            get
            {
                return productsGroupedForDisplay;
            }
            set
            {
                productsGroupedForDisplay = value;
                OnPropertyChanged(nameof(ProductsGroupedForDisplay));
            }
        }
        /// <summary>
        /// Tariff period mapped to the summed recurring charge of the package and every product
        /// already held. For example, charges of 10 and 5 for period 1 give {1: 15}. This
        /// dictionary serves as the baseline that every modification is computed from.
        /// </summary>
        Dictionary<int, double> totalRecurringCharges = new Dictionary<int, double>();
        /// <summary>
        /// Component groups keyed by code, holding only groups whose MaxProductsWhenSold is above
        /// zero. The first group registered under a code wins. SaveChanges validates selection
        /// counts against exactly these groups.
        /// </summary>
        Dictionary<string, ComponentGroup> componentGroupsInPackage = new Dictionary<string, ComponentGroup>();
        /// <summary>
        /// Group rows created during loading. DisplayProducts runs ApplyComponentGroupRules once
        /// for each of them to set the initial enabled states.
        /// </summary>
        List<DetailsForComponentGroupInPackageViewModel> componentGroupList = new List<DetailsForComponentGroupInPackageViewModel>();
        /// <summary>
        /// Rows from top-level component groups that contain no primary service product. They are
        /// shown last, under one shared header.
        /// </summary>
        public ObservableCollection<object> StandaloneItems = new ObservableCollection<object>();
        /// <summary>
        /// Header text, access number and charges of the primary service found in the current
        /// top-level group. DisplayProducts resets them before each group, and AddProductsToTree
        /// sets them when it meets a primary service.
        /// </summary>
        string headerName;
        List<Charge> primaryServiceCharges;
        string primaryServiceAccessNo;
        /// <summary>
        /// The navigation is kept for pushing the confirmation page and for popping pages later.
        /// The package id selects which package GetServiceAndPackageDetails loads.
        /// </summary>
        public ChangeOptionsViewModel(INavigation navigation = null, long packageUid = 0) : base()
        {
            this.navigationRef = navigation;
            HeaderClickCommand = new Command<object>(ExecuteHeaderClickCommand);
            SaveChangesCommand = new Command(async () => await SaveChanges());
            ConfirmCommand = new Command(async () => await ConfirmChanges());
            RejectCommand = new Command(() => RejectChanges());
            this.packageUid = packageUid;
            SetUpPaymentOptions(true, true, false, true);
        }
        /// <summary>
        /// Loading and tree building run on a thread-pool thread. The payment card state is
        /// refreshed only after that work finishes, because the Make Payment button visibility
        /// depends on both.
        /// </summary>
        public async Task FetchAllData()
        {
            await Task.Run(() =>
            {
                // The busy indicator is raised here only on first appearance. GetPackageDetails
                // still sets IsBusy itself.
                if (FirstAppearanceFlag) { IsBusy = true; }
                GetPackageDetails(packageUid);
                IsBusy = false;
            });
            paymentCardViewModel.FetchPaymentCard();
            paymentCardViewModel.PaymentCardDisplay(ResX.AppResources.OfflinePaymentPage);
            // The button is hidden when the card view reports no connection, or when card payment
            // is selected and no payment method is on file. In every other case it is visible.
            MakePaymentButtonVisible = !paymentCardViewModel.ShowNoConnectionText && !(paymentCardViewModel.ShowNoPaymentMethodText && SelectedPaymentOption == "cardPayment") ? true : false;
            SetUpPaymentOptions(true, true, false, false);
        }
        /// <summary>
        /// Walks the rows in order and uses each header row to choose the operation for the rows
        /// that follow it, up to the next header. For example, with [H1, a, b, H2, c] and H2
        /// clicked, a and b are collapsed and c is toggled. The result is that at most one section
        /// stays open.
        /// </summary>
        void ExecuteHeaderClickCommand(object item)
        {
            var expanded = BoolUpdate.FALSE;
            for (int i = 0; i < ProductsGroupedForDisplay.Count; i++)
            {
                object o = ProductsGroupedForDisplay[i];
                if (o is ProductHeaderViewModel)
                {
                    // Reference equality against the clicked header. A header that is not the
                    // clicked one collapses its section.
                    if (o == item)
                        expanded = BoolUpdate.INVERT;
                    else
                        expanded = BoolUpdate.FALSE;
                    continue;
                }
                // Header rows themselves are skipped by the continue above, so only product and
                // component-group rows change visibility.
                UpdateExpandableItem(o, expanded);
            }
        }
        static bool ApplyBoolUpdate(bool currentValue, BoolUpdate op)
        {
            switch (op)
            {
                case BoolUpdate.FALSE:
                    return false;
                case BoolUpdate.TRUE:
                    return true;
                case BoolUpdate.INVERT:
                    return !currentValue;
                default:
                    return currentValue;
            }
        }
        /// <summary>
        /// Only the two row types that have IsProductVisible are changed. Header and margin rows
        /// pass through untouched.
        /// </summary>
        static void UpdateExpandableItem(object item, BoolUpdate op)
        {
            if (item is DetailsForProductsForChangeOptionsViewModel)
            {
                (item as DetailsForProductsForChangeOptionsViewModel).IsProductVisible =
                    ApplyBoolUpdate((item as DetailsForProductsForChangeOptionsViewModel).IsProductVisible, op);
            }
            else if (item is DetailsForComponentGroupInPackageViewModel)
            {
                (item as DetailsForComponentGroupInPackageViewModel).IsProductVisible =
                    ApplyBoolUpdate((item as DetailsForComponentGroupInPackageViewModel).IsProductVisible, op);
            }
        }
        /// <summary>
        /// The operation applied to a row's visibility: force it on, force it off, or flip it.
        /// </summary>
        enum BoolUpdate
        {
            TRUE,
            FALSE,
            INVERT,
        }
        #endregion VM_Props_For_Interface
        #region FetchData
        /// <summary>
        /// Runs on a background thread from FetchAllData. It fetches the package and, when the
        /// package needs upfront payment, the saved card as well. That card is later checked by
        /// IsPaymentMethodAvailable and used by ConfirmChanges.
        /// </summary>
        private void GetPackageDetails(long packageUid)
        {
            IsBusy = true;
            Response = BusinessManager.GetServiceAndPackageDetails(packageUid);
            if (Response.UpfrontPaymentRequired)
            {
                paymentCard = BusinessManager.GetPaymentCard();
                // A card counts as present only when its UID is non-empty and is not the marker
                // the API layer returns on failure. Otherwise the card label is blanked.
                if (!String.IsNullOrEmpty(paymentCard?.cardUID) && paymentCard?.cardUID != Constants.UID_ON_API_FAILURE_STR)
                {
                    // A masked number keeps only its last eight characters. For example, "****
                    // **** **** 1234" becomes "*** 1234".
                    if (paymentCard.cardNo.Contains("**"))
                    {
                        PaymentCardNo = ResX.AppResources.UpfrontChargesFromCard + ": " + paymentCard.cardNo.Substring(paymentCard.cardNo.Length - 8);
                    }
                    else
                    {
                        PaymentCardNo = ResX.AppResources.UpfrontChargesFromCard + ": " + paymentCard.cardNo;
                    }
                }
                else
                {
                    PaymentCardNo = "";
                }
            }
            // Only the first top-level item is displayed. A missing or empty item list leaves the
            // screen unpopulated.
            if (Response != null && Response.TopLevelItems != null && Response.TopLevelItems.Count > 0)
            {
                DisplayProducts(Response.TopLevelItems[0]);
            }
            IsBusy = false;
        }
        /// <summary>
        /// Builds the package summary, the grouped product rows and the baseline recurring totals.
        /// This is done in a fixed order: the charges are summed, then each top-level component
        /// group is flattened, then the rows are published to the UI, and finally the selection
        /// rules are applied.
        /// </summary>
        protected void DisplayProducts(PackageDetailItem item)
        {
            PackageDescription = item.TopLevelProductDescription;
            double packageRecurringCharge = 0;
            int per = 0;
            // Only charges with a positive tariff period count as the package rental. The period
            // shown is taken from the last such charge. For example, 10 per 1 and 5 per 1 give 15
            // per 1.
            for (int i = 0; i < item.Charges.Count; i++)
            {
                if (item.Charges[i].TariffPeriod > 0)
                {
                    packageRecurringCharge += item.Charges[i].TariffCharge;
                    per = item.Charges[i].TariffPeriod;
                }
            }
            // If there is no recurring charge, the rental row stays hidden and PackageRentalCharge
            // stays unset.
            if (packageRecurringCharge > 0)
            {
                IsPackageRecurringChargeVisible = true;
                PackageRentalCharge = Helper.GetFormattedRentalCharge(packageRecurringCharge, per, false);
            }
            double oneOffChargesTemp = 0;
            double upFrontChargesTemp = 0;
            // The package's own charges seed totalRecurringCharges. The one-off and upfront sums
            // computed here go into local variables and are discarded, because only charges of
            // added products are payable.
            AddToTotalCharges(ref totalRecurringCharges, ref oneOffChargesTemp, ref upFrontChargesTemp, item.Charges);
            // The first group that has a primary service header is expanded, and every group after
            // it starts collapsed.
            var prodStatus = BoolUpdate.TRUE;
            for (int i = 0; i < item.CompGroupsForProducts.Count; i++)
            {
                // Top-level groups with a positive maximum are registered for save-time
                // validation. A duplicate code keeps the first entry.
                if (item.CompGroupsForProducts[i].MaxProductsWhenSold > 0 && !componentGroupsInPackage.ContainsKey(item.CompGroupsForProducts[i].CompGroupCode))
                {
                    componentGroupsInPackage.Add(item.CompGroupsForProducts[i].CompGroupCode, item.CompGroupsForProducts[i]);
                }
                // These are cleared so that a header found in an earlier group cannot label this
                // one.
                headerName = string.Empty;
                primaryServiceAccessNo = string.Empty;
                primaryServiceCharges = null;
                if (item.CompGroupsForProducts[i] != null)
                    AddProductsToTree(item.CompGroupsForProducts[i], 1, item);
                // A primary service was found: this group becomes its own section with a margin
                // row, a header row and the buffered rows.
                if (!string.IsNullOrEmpty(headerName))
                {
                    Items.Add(new MarginCellViewModel());
                    ProductsGrouped.Add(new ProductHeaderViewModel(headerName, primaryServiceAccessNo, primaryServiceCharges, HeaderClickCommand));
                    foreach (object o in Items)
                    {
                        UpdateExpandableItem(o, prodStatus);
                        ProductsGrouped.Add(o);
                    }
                    // This also affects the standalone section, which will start collapsed if any
                    // headed section exists.
                    prodStatus = BoolUpdate.FALSE;
                }
                else
                {
                    // With no primary service, the rows are held back and shown together under the
                    // standalone header after all groups.
                    foreach (object o in Items)
                    {
                        StandaloneItems.Add(o);
                    }
                }
                Items.Clear();
            }
            // Standalone rows are expanded only when no headed section came before them.
            if (StandaloneItems.Count > 0)
            {
                ProductsGrouped.Add(new ProductHeaderViewModel("Standalone Products", string.Empty, null, HeaderClickCommand));
                foreach (object o in StandaloneItems)
                {
                    UpdateExpandableItem(o, prodStatus);
                    ProductsGrouped.Add(o);
                }
            }
            // The UI-bound collection must be changed on the main thread. ProductsGrouped is
            // already complete at this point, so the rule checks below do not wait for this copy.
            Device.BeginInvokeOnMainThread(() =>
            {
                foreach (object o in ProductsGrouped)
                {
                    ProductsGroupedForDisplay.Add(o);
                }
            });
            // The resource entry is replaced rather than overwritten, so any lookup of
            // "ProductsGrouped" resolves to this instance's display collection.
            if (!Application.Current.Resources.ContainsKey("ProductsGrouped"))
                Application.Current.Resources.Add("ProductsGrouped", ProductsGroupedForDisplay);
            else
            {
                Application.Current.Resources.Remove("ProductsGrouped");
                Application.Current.Resources.Add("ProductsGrouped", ProductsGroupedForDisplay);
            }
            // Publishes the baseline recurring totals, one row per tariff period, on the main
            // thread.
            Device.BeginInvokeOnMainThread(() =>
            {
                foreach (var recurringCharge in totalRecurringCharges)
                {
                    RecurringChargesFont recurringChargesAfterInclEq = new RecurringChargesFont();
                    recurringChargesAfterInclEq.Per = Helper.GetFormattedPer(recurringCharge.Key);
                    recurringChargesAfterInclEq.Charges = Helper.GetFormattedCharge((double)recurringCharge.Value);
                    RecurringCharges.Add(recurringChargesAfterInclEq);
                }
            });
            // Loop through all component groups with definition
            foreach (DetailsForComponentGroupInPackageViewModel compGroup in componentGroupList)
            {
                // With no product passed, the radio-button branch changes nothing. This call
                // therefore only sets the initial enabled state of checkbox groups from the
                // pre-selected counts.
                ApplyComponentGroupRules(null, compGroup, item);
            }
        }
        // Recursive method to descend the product tree
        protected void AddProductsToTree(ComponentGroup componentGroup, int levelInHierarchy, PackageDetailItem item)
        {
            // Each product is handled in turn. Held products update the counts and totals, a
            // primary service supplies the section header, and other products become selectable
            // rows. Linked groups are flattened recursively at the same level value.
            for (int i = 0; i < componentGroup.Products.Count; i++)
            {
                ProductDetailItem product = componentGroup.Products[i];
                // A positive equipUid marks a product the customer already holds. It raises its
                // group's default selected count and adds its recurring charges to the baseline;
                // its one-off and upfront charges are discarded.
                if (product.equipUid > 0)
                {
                    // When no entry matches, FirstOrDefault gives a default pair. The key
                    // comparison below ensures that only a real registered group is incremented.
                    var componentGroupKey = componentGroupsInPackage.Where(x => x.Key == componentGroup.CompGroupCode).FirstOrDefault();
                    if (componentGroupKey.Key == componentGroup.CompGroupCode)
                    {
                        componentGroupKey.Value.DefaultProductsSelectedCount++;
                    }
                    double tempOneOffCharges = 0;
                    double tempUpFrontCharges = 0;
                    AddToTotalCharges(ref totalRecurringCharges, ref tempOneOffCharges, ref tempUpFrontCharges, product.charges);
                }
                // Use name of primary service
                if (product.primaryService)
                {
                    // A primary service gets no row of its own. Its description, charges and
                    // access number label the section header that DisplayProducts creates.
                    headerName = product.productDescription;
                    primaryServiceCharges = product.charges;
                    primaryServiceAccessNo = product.accessNo;
                    // Loop through and render the member products of all contained component groups
                    for (int j = 0; j < product.compGroupsForLinkedProducts.Count; j++)
                    {
                        // Linked groups of a primary service are registered for validation on the
                        // same terms as top-level groups.
                        if (product.compGroupsForLinkedProducts[j].MaxProductsWhenSold > 0 && !componentGroupsInPackage.ContainsKey(product.compGroupsForLinkedProducts[j].CompGroupCode))
                        {
                            componentGroupsInPackage.Add(product.compGroupsForLinkedProducts[j].CompGroupCode, product.compGroupsForLinkedProducts[j]);
                        }
                        // The level is passed unchanged, so linked rows share the level of their
                        // parent group.
                        AddProductsToTree(product.compGroupsForLinkedProducts[j], levelInHierarchy, item);
                    }
                }
                else
                {
                    // The first product of a group is preceded by one group row. That row also
                    // goes to componentGroupList for the initial rule pass.
                    if (i == 0)
                    {
                        var dp = new DetailsForComponentGroupInPackageViewModel(componentGroup, levelInHierarchy, true, true);
                        Items.Add(dp);
                        componentGroupList.Add(dp);
                    }
                    // A group with min and max both equal to one is shown as radio buttons. The
                    // next flag is set when upfront payment is required but no payment method is
                    // available, and PerformChangeOptionOperations is passed as the callback for
                    // selection changes.
                    var detailsForProducts = new DetailsForProductsForChangeOptionsViewModel(product, levelInHierarchy, PerformChangeOptionOperations,
                        componentGroup.MinProductsWhenSold == 1 && componentGroup.MaxProductsWhenSold == 1, Response.UpfrontPaymentRequired && !IsPaymentMethodAvailable(), item, Items);
                    Items.Add(detailsForProducts);
                    Dictionary<ProductDetailItem, DetailsForProductsForChangeOptionsViewModel> temp = new Dictionary<ProductDetailItem, DetailsForProductsForChangeOptionsViewModel>();
                    temp.Add(product, detailsForProducts);
                    // Groups linked to this product are flattened right after it, so their rows
                    // follow it in Items.
                    for (int j = 0; j < product.compGroupsForLinkedProducts.Count; j++)
                    {
                        AddProductsToTree(product.compGroupsForLinkedProducts[j], levelInHierarchy, item);
                    }
                }
            }
        }
        #endregion FetchData
        #region ChangeOption
        /// <summary>
        /// Called by a product row when its selection changes. The group rules are applied first so
        /// that radio deselections are already made when the added and removed lists are rebuilt.
        /// </summary>
        public void PerformChangeOptionOperations(DetailsForProductsForChangeOptionsViewModel product)
        {
            ApplyComponentGroupRules(product);
            UpdateModifiedProductsAndCharges();
        }
        /// <summary>
        /// Finds the group's limits and member products by scanning ProductsGrouped. It then
        /// deselects other radio options, or enables or disables checkboxes against the group
        /// maximum. A group whose maximum is zero or not found gets no change.
        /// </summary>
        public void ApplyComponentGroupRules(DetailsForProductsForChangeOptionsViewModel product = null, DetailsForComponentGroupInPackageViewModel componentGroup = null, PackageDetailItem item = null)
        {
            string componentGroupCode;
            // During the initial pass only the group row is known. During a user change the
            // product supplies the code.
            if (product == null)
            {
                componentGroupCode = componentGroup.ComponentGroupCode;
            }
            else
            {
                componentGroupCode = product.ComponentGroupCode;
            }
            List<DetailsForProductsForChangeOptionsViewModel> productGroup = new List<DetailsForProductsForChangeOptionsViewModel>();
            int compGroupMinProductsWhenSold = 0;
            int compGroupMaxProductsWhenSold = 0;
            int productsSelected = 0;
            // Every row in the flat list is examined, so products of one group are gathered even
            // when rows from linked groups sit between them.
            for (int i = 0; i < ProductsGrouped.Count; i++)
            {
                // The limits come from the first group row with this code that has a non-zero
                // maximum. Later rows with the same code are ignored once a maximum has been
                // found.
                if (ProductsGrouped[i] is DetailsForComponentGroupInPackageViewModel && compGroupMaxProductsWhenSold == 0)
                {
                    var detailsForCompGroup = ProductsGrouped[i] as DetailsForComponentGroupInPackageViewModel;
                    if (detailsForCompGroup.ComponentGroupCode == componentGroupCode)
                    {
                        compGroupMinProductsWhenSold = detailsForCompGroup.MinProductsWhenSold;
                        compGroupMaxProductsWhenSold = detailsForCompGroup.MaxProductsWhenSold;
                    }
                }
                if (ProductsGrouped[i] is DetailsForProductsForChangeOptionsViewModel)
                {
                    var productDetails = ProductsGrouped[i] as DetailsForProductsForChangeOptionsViewModel;
                    if (productDetails.ComponentGroupCode == componentGroupCode)
                    {
                        productGroup.Add(productDetails);
                        if (productDetails.IsProductSelected)
                            productsSelected++;
                    }
                }
            }
            // Single-choice group: every option whose product code differs from the changed
            // product is deselected. On the initial pass, with no product, nothing changes.
            if (compGroupMinProductsWhenSold == 1 && compGroupMaxProductsWhenSold == 1)
            {
                // Radio buttons
                for (int j = 0; j < productGroup.Count; j++)
                {
                    if (product != null && productGroup[j].ProductCode != product.ProductCode)
                        productGroup[j].IsProductSelected = false;
                }
                return;
            }
            else if (compGroupMaxProductsWhenSold > 0)
            {
                // Checkboxes
                if (productsSelected >= compGroupMaxProductsWhenSold)
                {
                    // Limit reached: unselected options are locked so no more can be picked. For
                    // example, with max 2 and 2 selected, the third option is disabled while the
                    // selected ones stay enabled so they can be cleared.
                    for (int i = 0; i < productGroup.Count; i++)
                    {
                        if (!productGroup[i].IsProductSelected)
                        {
                            productGroup[i].IsProductSelectionControlEnabled = false;
                        }
                    }
                }
                else
                {
                    // Below the limit: options that allow adding or removing are re-enabled.
                    for (int i = 0; i < productGroup.Count; i++)
                    {
                        if (productGroup[i].IsAddRemoveAllowed)
                        {
                            // Options carrying an upfront charge stay locked while no payment
                            // method is available.
                            if (productGroup[i].IsUpfrontChargeVisible && !IsPaymentMethodAvailable())
                                continue;
                            productGroup[i].IsProductSelectionControlEnabled = true;
                        }
                    }
                }
            }
            return;
        }
        /// <summary>
        /// Recomputes everything that follows from the current selection: the added and removed
        /// lists, the recurring totals after the change, and the payable one-off and upfront sums.
        /// </summary>
        public void UpdateModifiedProductsAndCharges()
        {
            AddedItems.Clear();
            RemovedItems.Clear();
            payableUpfrontCharges = 0;
            payableOneOffCharges = 0;
            // Payment options are rebuilt if SaveChanges cleared them earlier and the user came
            // back to change the selection.
            if (PaymentOptions.Count == 0)
            {
                SetUpPaymentOptions(true, true, false, true);
            }
            // Held-and-unselected rows count as removals and new-and-selected rows count as
            // additions. Rows whose state matches what is held are ignored.
            for (int i = 0; i < ProductsGrouped.Count; i++)
            {
                if (ProductsGrouped[i] is DetailsForProductsForChangeOptionsViewModel)
                {
                    var productDetails = ProductsGrouped[i] as DetailsForProductsForChangeOptionsViewModel;
                    if (!productDetails.IsProductSelected && productDetails.EquipUid > 0)
                        RemovedItems.Add(productDetails);
                    else if (productDetails.IsProductSelected && productDetails.EquipUid == 0)
                        AddedItems.Add(productDetails);
                }
            }
            RecurringChargesAfterModification = new ObservableCollection<RecurringChargesFont>();
            // The work is done on a copy of the baseline so that repeated changes always start
            // from the held totals and never accumulate.
            var RecurringChargesListAfterModification = new Dictionary<int, double>();
            foreach (var recurringCharge in totalRecurringCharges)
            {
                RecurringChargesListAfterModification.Add(recurringCharge.Key, (double)recurringCharge.Value);
            }
            // Recurring charges of added products go into the copy, and their non-recurring
            // charges build the payable totals.
            foreach (var item in AddedItems)
            {
                AddToTotalCharges(ref RecurringChargesListAfterModification, ref payableOneOffCharges, ref payableUpfrontCharges, item.Charges, item.ProductDescription);
            }
            // Only the recurring charges of removed products are subtracted. Nothing is refunded
            // from the one-off or upfront totals.
            foreach (var item in RemovedItems)
            {
                DeductFromTotalCharges(ref RecurringChargesListAfterModification, item.Charges);
            }
            foreach (var recurringCharge in RecurringChargesListAfterModification)
            {
                RecurringChargesFont recurringChargesAfterInclEq = new RecurringChargesFont();
                recurringChargesAfterInclEq.Per = Helper.GetFormattedPer(recurringCharge.Key);
                recurringChargesAfterInclEq.Charges = Helper.GetFormattedCharge((double)recurringCharge.Value);
                RecurringChargesAfterModification.Add(recurringChargesAfterInclEq);
            }

            // The amount text is set either way. Only visibility depends on the total being
            // positive, and the upfront visibility decides the payment steps in SaveChanges and
            // ConfirmChanges.
            if (payableOneOffCharges > 0)
            {
                OneOffCharges = Helper.FormatAmount((decimal)payableOneOffCharges);
                IsTotalOneOffChargesVisible = true;
            }
            else
            {
                OneOffCharges = Helper.FormatAmount((decimal)payableOneOffCharges);
                IsTotalOneOffChargesVisible = false;
            }
            if (payableUpfrontCharges > 0)
            {
                UpfrontCharges = Helper.FormatAmount((decimal)payableUpfrontCharges);
                IsTotalUpfrontChargesVisible = true;
            }
            else
            {
                UpfrontCharges = Helper.FormatAmount((decimal)payableUpfrontCharges);
                IsTotalUpfrontChargesVisible = false;
            }
            // RecurringCharges is bound to the UI, so it is refilled on the main thread.
            Device.BeginInvokeOnMainThread(() =>
            {
                RecurringCharges.Clear();
                foreach (var recurringCharge in RecurringChargesAfterModification)
                {
                    RecurringCharges.Add(recurringCharge);
                }
            });
        }
        /// <summary>
        /// Splits charges by tariff period. Period zero is a single charge, going to the upfront or
        /// one-off total depending on its Upfront flag. Any other period is summed per period in
        /// the dictionary. For example, {1: 10} with charges (1, 4), (0, upfront 20) and (0, 5)
        /// gives {1: 14}, upfront 20 and one-off 5.
        /// </summary>
        private void AddToTotalCharges(ref Dictionary<int, double> recurringChargeslist, ref double oneOffCharges, ref double upfrontCharges, List<Charge> charges, string productDescriprion = "")
        {
            foreach (Charge charge in charges)
            {
                if (charge.TariffPeriod == 0)
                {
                    if (charge.Upfront)
                    {
                        // For the first upfront charge recorded, the product description and a
                        // space are appended. Later upfront charges append only a comma. The
                        // builder persists across calls and is shown as the payment description on
                        // the hosted page.
                        upfrontChargeableProducts.Append((upfrontChargeableProducts.Length > 0 ? "," : productDescriprion + " "));
                        upfrontCharges += charge.TariffCharge;
                    }
                    else
                    {
                        oneOffCharges += charge.TariffCharge;
                    }
                    continue;
                }
                // A new period gets its own entry. An existing one is increased.
                if (recurringChargeslist.ContainsKey(charge.TariffPeriod))
                {
                    recurringChargeslist[charge.TariffPeriod] += charge.TariffCharge;
                }
                else
                {
                    recurringChargeslist.Add(charge.TariffPeriod, charge.TariffCharge);
                }
            }
        }
        /// <summary>
        /// Subtracts each charge from its period's total. Periods not in the dictionary, including
        /// period zero, are skipped. A total that reaches exactly zero is removed so that no zero
        /// row is shown.
        /// </summary>
        private void DeductFromTotalCharges(ref Dictionary<int, double> recurringChargeslist, List<Charge> charges)
        {
            foreach (Charge charge in charges)
            {
                if (recurringChargeslist.ContainsKey(charge.TariffPeriod))
                {
                    recurringChargeslist[charge.TariffPeriod] -= charge.TariffCharge;
                    if (recurringChargeslist[charge.TariffPeriod] == 0)
                    {
                        recurringChargeslist.Remove(charge.TariffPeriod);
                    }
                }
            }
        }
        /// <summary>
        /// A payment method is missing only when card payment through the CRM is on without gateway
        /// payment and the saved card is absent or lacks its number, UID or expiry date. Every
        /// other configuration counts as available.
        /// </summary>
        private bool IsPaymentMethodAvailable()
        {
            if (config.CrmCardPayment && !config.GatewayPayment)
            {
                if (paymentCard == null)
                    return false;
                else if (String.IsNullOrEmpty(paymentCard.cardNo) || String.IsNullOrEmpty(paymentCard.cardUID) || String.IsNullOrEmpty(paymentCard.expDate))
                    return false;
            }
            return true;
        }
        /// <summary>
        /// Accumulates the names of products that carry upfront charges for the hosted payment
        /// description. Nothing in this class clears it.
        /// </summary>
        StringBuilder upfrontChargeableProducts = new StringBuilder();
        #endregion ChangeOption
        #region SaveChanges
        /// <summary>
        /// Validates the pending change and, if it is valid, opens the confirmation page bound to
        /// this instance. A failure shows a toast message and the user stays on this page.
        /// </summary>
        public async Task SaveChanges()
        {
            // When there is an upfront charge, the payment options are rebuilt with different
            // flags before the confirmation page reads them.
            if (this.IsTotalUpfrontChargesVisible == true)
            {
                PaymentOptions.Clear();
                SetUpPaymentOptions(false, true, false, false);
            }
            bool isValid = true;
            // Validation runs on a background thread. isValid is captured by the lambda and read
            // only after the await, so its final value is seen.
            await Task.Run(() =>
            {
                {
                    // Each registered group's count is reset to its held default and then adjusted
                    // by the removals and additions in that group. Starting from the default each
                    // time makes saving repeatable.
                    if (AddedItems.Count > 0 || RemovedItems.Count > 0)
                    {
                        foreach (KeyValuePair<string, ComponentGroup> entry in componentGroupsInPackage)
                        {
                            ComponentGroup compGroup = entry.Value;
                            compGroup.NoOfProductsSelectedForValidation = compGroup.DefaultProductsSelectedCount;
                        }
                        // Example: a group with default 2, min 1 and max 2 that has one removal
                        // and one addition ends at 2, which passes. Two removals would end at 0
                        // and fail the minimum.
                        foreach (KeyValuePair<string, ComponentGroup> entry in componentGroupsInPackage)
                        {
                            ComponentGroup compGroup = entry.Value;
                            foreach (var removedItem in RemovedItems)
                            {
                                if (entry.Key == removedItem.ComponentGroupCode)
                                {
                                    compGroup.NoOfProductsSelectedForValidation--;
                                }
                            }
                            foreach (var addedItem in AddedItems)
                            {
                                if (entry.Key == addedItem.ComponentGroupCode)
                                {
                                    compGroup.NoOfProductsSelectedForValidation++;
                                }
                            }
                            // The first group out of range shows its name in the message and ends
                            // validation, so later groups are not checked.
                            if (compGroup.NoOfProductsSelectedForValidation < compGroup.MinProductsWhenSold)
                            {
                                isValid = false;
                                Device.BeginInvokeOnMainThread(() =>
                                {
                                    DependencyService.Get<IDisplayMessage>().ShowToastMessage(String.Format(ResX.AppResources.ProductsInComponentGroupInSufficient, compGroup.CompGroupName), pelrevel.mobile.Message.MessageType.Error);
                                });
                                return;
                            }
                            if (compGroup.NoOfProductsSelectedForValidation > compGroup.MaxProductsWhenSold)
                            {
                                isValid = false;
                                Device.BeginInvokeOnMainThread(() =>
                                {
                                    DependencyService.Get<IDisplayMessage>().ShowToastMessage(String.Format(ResX.AppResources.ProductsInComponentGroupExceeded, compGroup.CompGroupName), pelrevel.mobile.Message.MessageType.Error);
                                });
                                return;
                            }
                        }
                    }
                    else
                    {
                        // Saving with neither additions nor removals is rejected with a message.
                        isValid = false;
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            DependencyService.Get<IDisplayMessage>().ShowToastMessage(ResX.AppResources.NoChangesMade, pelrevel.mobile.Message.MessageType.Error);
                        });
                        return;
                    }
                    IsAddedItemsVisible = AddedItems.Count > 0 ? true : false;
                    IsRemovedItemsVisible = RemovedItems.Count > 0 ? true : false;
                }
            });
            if (!isValid)
            {
                IsBusy = false;
            }
            else
            {
                // With an upfront charge, payment is enabled only if a method is available and
                // payment options exist. Otherwise confirming needs no payment.
                MakePaymentButtonEnabled = isTotalUpfrontChargesVisible ? IsPaymentMethodAvailable() && PaymentOptions.Count > 0 : true;
                IsPopupVisible = false;
                IsSaveDetailsEnabled = true;
                // Clears hosted page state from an earlier attempt so the confirmation starts
                // without a stale gateway page.
                this.hostedPaymentDetails = null;
                this.HostedPaymentUri = null;
                this.ShowHostedPage = false;
                Device.BeginInvokeOnMainThread(() =>
                {
                    // Navigation must happen on the main thread. The page receives this view model
                    // so that it shares the same added, removed and charge data.
                    navigationRef.PushAsync(new ConfirmationChangeOfOptionsPage(this));
                });
            }
        }
        #endregion SaveChanges
        #region ConfirmChanges
        /// <summary>
        /// Switched on, on the main thread, once a hosted gateway page has been prepared. The view
        /// shows the web view while it is true.
        /// </summary>
        bool showHostedPage;
        public bool ShowHostedPage
        {
            get
            {
                return showHostedPage;
            }
            set
            {
                showHostedPage = value;
                OnPropertyChanged(nameof(ShowHostedPage));
            }
        }
        string hostedPaymentUri;
        public string HostedPaymentUri
        {
            get
            {
                return hostedPaymentUri;
            }
            set
            {
                hostedPaymentUri = value;
                OnPropertyChanged(nameof(HostedPaymentUri));
            }
        }
        #region HostedUpfrontCharge
        /// <summary>
        /// Sends the change together with the gateway order id and the item lists built by
        /// ConfirmChanges. It must run after ConfirmChanges has filled includedItems, excludedItems
        /// and hostedPaymentDetails.
        /// </summary>
        private int PostHostedUpfrontCharge()
        {
            return BusinessManager.PostHostedUpfrontCharge(hostedPaymentDetails.OrderId, packageUid, includedItems, excludedItems);
        }
        #endregion
        /// <summary>
        /// Set by ConfirmChanges when a gateway payment is started. It supplies the success
        /// indicator and the order id used after payment.
        /// </summary>
        HostedPaymentWrapper hostedPaymentDetails;
        string paymentCardNo;
        public string PaymentCardNo
        {
            get
            {
                return paymentCardNo;
            }
            set
            {
                paymentCardNo = value;
                OnPropertyChanged(nameof(PaymentCardNo));
            }
        }
        /// <summary>
        /// Loaded in GetPackageDetails only when upfront payment is required.
        /// IsPaymentMethodAvailable and the upfront payment details read it.
        /// </summary>
        PaymentCard paymentCard;
        /// <summary>
        /// The package as returned by GetServiceAndPackageDetails. Its UpfrontPaymentRequired flag
        /// also decides whether product rows lock upfront-charged options.
        /// </summary>
        PackageDetailItemWrapper Response;
        long packageUid;
        /// <summary>
        /// Built by ConfirmChanges and kept in fields so that the hosted-payment path can send the
        /// same lists later.
        /// </summary>
        List<Pelrevel.BusinessLayer.Model.ProductDetailItem> includedItems;
        List<Pelrevel.BusinessLayer.Model.ProductDetailItem> excludedItems;
        /// <summary>
        /// Either hands an upfront card payment to the inherited MakePayment, or submits the change
        /// on a background thread. With gateway payment and an upfront charge, the change is not
        /// submitted here; a hosted payment page opens and the submission follows its success.
        /// </summary>
        public async Task ConfirmChanges()
        {
            // The inherited MakePayment handles an upfront card payment when the popup is not
            // already showing.
            if (IsTotalUpfrontChargesVisible && SelectedPaymentOption == "cardPayment" && !IsPopupVisible)
            {
                MakePayment();
            }
            else
            {
                await Task.Run(() =>
                {
                    IsBusy = true;
                    // The API receives only product and group codes, with empty linked-group and
                    // charge lists.
                    includedItems = new List<Pelrevel.BusinessLayer.Model.ProductDetailItem>();
                    foreach (var item in AddedItems)
                    {
                        var productDetails = new Pelrevel.BusinessLayer.Model.ProductDetailItem();
                        productDetails.productCode = item.ProductCode;
                        productDetails.compGroupCode = item.ComponentGroupCode;
                        productDetails.compGroupsForLinkedProducts = new List<Pelrevel.BusinessLayer.Model.ComponentGroup>();
                        productDetails.charges = new List<Pelrevel.BusinessLayer.Model.Charge>();
                        includedItems.Add(productDetails);
                    }
                    excludedItems = new List<Pelrevel.BusinessLayer.Model.ProductDetailItem>();
                    foreach (var item in RemovedItems)
                    {
                        var productDetails = new Pelrevel.BusinessLayer.Model.ProductDetailItem();
                        productDetails.productCode = item.ProductCode;
                        productDetails.compGroupCode = item.ComponentGroupCode;
                        productDetails.compGroupsForLinkedProducts = new List<Pelrevel.BusinessLayer.Model.ComponentGroup>();
                        productDetails.charges = new List<Pelrevel.BusinessLayer.Model.Charge>();
                        excludedItems.Add(productDetails);
                    }

                    // Card details and the amount are filled in only when an upfront amount is
                    // due, a method exists and card payment is chosen. Otherwise an empty payment
                    // object is sent.
                    var upfrontPayment = new Pelrevel.BusinessLayer.Model.UpfrontPaymentsDetailItem();
                    if (payableUpfrontCharges > 0 && IsPaymentMethodAvailable() && SelectedPaymentOption == "cardPayment")
                    {
                        upfrontPayment.billingAgreementId = paymentCard.billingAgreementId;
                        upfrontPayment.cardUid = paymentCard.cardUID;
                        upfrontPayment.expiryDt = paymentCard.expDate;
                        upfrontPayment.paymentAmount = payableUpfrontCharges;
                    }

                    bool success = false;
                    try
                    {
                        // Starts at -1 so that paths which do not submit, such as being offline or
                        // opening the hosted page, never count as success.
                        int changeOptionResponse = -1;
                        if (SelectedPaymentOption == "cardPayment")
                        {
                            changeOptionResponse = BusinessManager.ChangePackageOptions(packageUid, includedItems, excludedItems, upfrontPayment);
                        }
                        else if (SelectedPaymentOption == "gatewayPayment")
                        {
                            // The card view is refreshed to detect connectivity. When offline, the
                            // payment button is hidden and disabled and nothing is submitted.
                            paymentCardViewModel.FetchPaymentCard();
                            paymentCardViewModel.PaymentCardDisplay(ResX.AppResources.OfflineTopUpPaymentPage);
                            IsOffline = paymentCardViewModel.ShowNoConnectionText;
                            if (IsOffline)
                            {
                                MakePaymentButtonEnabled = false;
                                MakePaymentButtonVisible = false;
                            }
                            else if ((payableUpfrontCharges > 0))
                            {
                                // Requests a hosted payment page for the upfront amount, described
                                // by the collected product names. For the cybersource gateway type
                                // the URL is shown; otherwise the page HTML is used, and the
                                // signed data is kept for posting.
                                hostedPaymentDetails = BusinessManager.GetHostedPaymentDetails((decimal)payableUpfrontCharges, ResX.AppResources.UpfrontChargeableProducts + " : "+ upfrontChargeableProducts.ToString());
                                HostedPaymentUri = (BusinessManager.GetConfig(true).GatewayPaymentType == "cybersource") ? hostedPaymentDetails.CyberSourceUrl : hostedPaymentDetails.HostedPageHTML;
                                this.DataToPost = hostedPaymentDetails.SignedData;
                                Device.BeginInvokeOnMainThread(() =>
                                {
                                    this.ShowHostedPage = true;
                                });                                
                                // Back navigation stays hidden while the hosted payment is in
                                // progress. HybridWebViewNavigatingAsync shows it again after
                                // success.
                                this.IsBackVisible = false;
                            }
                            else
                            {
                                // A gateway choice with no upfront amount submits the change
                                // directly.
                                changeOptionResponse = BusinessManager.ChangePackageOptions(packageUid, includedItems, excludedItems, upfrontPayment);
                            }
                        }

                        // Zero from the API means the change was accepted.
                        if (changeOptionResponse == 0)
                        {
                            success = true;
                            SelectedProducts.Clear();
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                Back();
                            });
                        }
                    }
                    catch (pelrevel.mobile.ApiCallFailedException)
                    {
                    }
                    // On success, a saved message is shown and the page is popped. The failure
                    // message is shown for card payment, or for gateway payment when no hosted
                    // page was opened, and the popup and save button are reset. An API failure
                    // exception lands here with success still false.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        if (success)
                        {
                            DependencyService.Get<IDisplayMessage>().ShowToastMessage(ResX.AppResources.ChangeOptionsChangesSaved, pelrevel.mobile.Message.MessageType.Success);
                            navigationRef.PopAsync();
                        }
                        else if ((SelectedPaymentOption != "gatewayPayment") || (SelectedPaymentOption == "gatewayPayment") && (HostedPaymentUri == null))
                        {
                            DependencyService.Get<IDisplayMessage>().ShowToastMessage(ResX.AppResources.SaveChangesFailed, pelrevel.mobile.Message.MessageType.Error);
                            IsPopupVisible = false;
                            IsSaveDetailsEnabled = true;
                        }
                        IsBusy = false;
                    });
                });
            }
        }
        /// <summary>
        /// Called as the hosted payment web view navigates. Reaching a URL that contains the
        /// gateway's success indicator means payment succeeded, so the change is then submitted
        /// with the order id.
        /// </summary>
        public async void HybridWebViewNavigatingAsync(string url)
        {
            if (hostedPaymentDetails.SuccessIndicator != null && url.Contains(hostedPaymentDetails.SuccessIndicator))
            {
                if (BusinessManager.GetConfig(true).GatewayPaymentType.Equals("cybersource"))
                {
                    // For the cybersource gateway type, submission waits five seconds after the
                    // success URL is reached.
                    await Task.Delay(5000);
                }
                await PostHostedUpfrontChargeAndSaveChanges();
                // Back navigation, hidden when the hosted page opened, is made visible again.
                await Task.Run(() => IsBackVisible = true);
            }
        }
        /// <summary>
        /// Cancelling the hosted payment leaves this flow and goes to the home page.
        /// </summary>
        public void HybridWebViewCancelButtonClick()
        {
            App.GoToHomePage();
        }
        #endregion
        #region Confirmation

        /// <summary>
        /// Submits the change after hosted payment and reports the outcome in a toast message. A
        /// zero response counts as success and any other value as failure.
        /// </summary>
        public async Task PostHostedUpfrontChargeAndSaveChanges()
        {
            int changeOptionResponse = 0;
            try
            {
                // The API call runs off the UI thread. Its exceptions come back through the await
                // into the catch below.
                changeOptionResponse = await Task.Run(() => PostHostedUpfrontCharge());
                if (changeOptionResponse == 0)
                {
                    DependencyService.Get<IDisplayMessage>().ShowToastMessage(ResX.AppResources.ChangeOptionsChangesSaved, pelrevel.mobile.Message.MessageType.Success);
                }
                else
                {
                    DependencyService.Get<IDisplayMessage>().ShowToastMessage(ResX.AppResources.SaveChangesFailed, pelrevel.mobile.Message.MessageType.Error);
                }
            }
            catch (Exception ex)
            {
                string errorMessage = String.Empty;

                // For an API failure that carries an HTTP response, the status code is appended.
                // For example, a 500 response shows the API failure text followed by " (500)".
                if (ex is pelrevel.mobile.ApiCallFailedException)
                {
                    var httpResponse = (ex as pelrevel.mobile.ApiCallFailedException).HttpMessage;
                    if (httpResponse != null)
                    {
                        errorMessage = " (" + ((int)httpResponse.StatusCode).ToString() + ")";
                    }
                }
                DependencyService.Get<IDisplayMessage>().ShowToastMessage(ResX.AppResources.ApiFailure + errorMessage, pelrevel.mobile.Message.MessageType.Error);

            }
        }
        #endregion Confirmation

        /// <summary>
        /// Dismissing while the confirmation popup is open is handled by the base class. Otherwise
        /// the current page is popped.
        /// </summary>
        public override async void RejectChanges()
        {
            if (isPopupVisible)
                base.RejectChanges();
            else
                await navigationRef.PopAsync();
        }
    }
}
