/*
 * Builds the list of rows for one package or service page. FetchAllData clears the flags and the
 * list, runs GetPackageDetails on a worker thread and publishes the result through Items1.
 * GetPackageDetails turns each top-level item from BusinessManager into a header, a tree of
 * product rows and, for packages, a Change Options button. AddProductsToTree walks component
 * groups recursively, one indent level per group. While walking, it matches recurring prepaid
 * services against the page's uid and sets the activity flags the page binds to.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using pelrevel.mobile;
using pelrevel.mobile.BusinessLayer;
using Xamarin.Forms;
using Xamarin.Essentials;
using Pelrevel.Models;
using Pelrevel.Triggers;
using System.Net.Http;
using Newtonsoft.Json;
using Pelrevel.Views;
using Pelrevel.Services;
using Pelrevel.BusinessLayer.Model;
using Pelrevel.ResX;

namespace Pelrevel.ViewModels
{
    public class ViewPackagesViewModel : RecurringPrepaidViewModel, IRefreshableViewModel
    {
        ObservableCollection<object> items1 { get; set; } = new ObservableCollection<object>();
        /// <summary>
        /// The Change Options buttons use this to push ChangeOptionsPage.
        /// </summary>
        private INavigation navigationRef;

        /// <summary>
        /// The uid the page was opened with. It selects the details to fetch and is compared with
        /// each service's PackageEquipUid in AddProductsToTree.
        /// </summary>
        long _packageOrServiceUid;

        private bool _isRefreshing;

        public bool IsRefreshing
        {
            get => _isRefreshing;
            set
            {
                _isRefreshing = value;
                OnPropertyChanged("IsRefreshing");
            }
        }

        public ObservableCollection<object> Items1
        {
            get { return items1; }
            set
            {
                items1 = value;
                OnPropertyChanged("Items1");
            }
        }

        /// <summary>
        /// Starts true, and AddProductsToTree only ever sets it to true; the ChangesAllowed setter
        /// is the only shown code that can make it false. GetPackageDetails reads it when deciding
        /// on the Change Options button.
        /// </summary>
        bool changesAllowed { get; set; } = true;

        public bool ChangesAllowed
        {
            get
            {
                return changesAllowed;
            }
            set
            {
                changesAllowed = value;
                OnPropertyChanged("ChangesAllowed");
            }
        }

        private bool isActiveServiceButtonsVisible;
        public bool IsActiveServiceButtonsVisible
        {
            get
            {
                return isActiveServiceButtonsVisible;
            }
            set
            {
                isActiveServiceButtonsVisible = value;
                OnPropertyChanged("IsActiveServiceButtonsVisible");
            }
        }

        private bool isActiveNonRenewingServiceButtonsVisible;
        public bool IsActiveNonRenewingServiceButtonsVisible
        {
            get
            {
                return isActiveNonRenewingServiceButtonsVisible;
            }
            set
            {
                isActiveNonRenewingServiceButtonsVisible = value;
                OnPropertyChanged("IsActiveNonRenewingServiceButtonsVisible");
            }
        }

        private bool isServiceActive;
        public bool IsServiceActive
        {
            get
            {
                return isServiceActive;
            }
            set
            {
                isServiceActive = value;
                OnPropertyChanged("IsServiceActive");
            }
        }

        private bool isServiceReccurringPrepaid;
        public bool IsServiceReccurringPrepaid
        {
            get
            {
                return isServiceReccurringPrepaid;
            }
            set
            {
                isServiceReccurringPrepaid = value;
                OnPropertyChanged("IsServiceReccurringPrepaid");
            }
        }

        public ViewPackagesViewModel(INavigation navigation, long packageOrServiceUid)
        {
            navigationRef = navigation;
            _packageOrServiceUid = packageOrServiceUid;
        }

        public async Task FetchAllData()
        {
            IsBusy = true;
            // The service's flags and buttons are worked out again from this fetch.
            IsServiceReccurringPrepaid = IsServiceActive = IsActiveServiceButtonsVisible = IsActiveNonRenewingServiceButtonsVisible = false;
            // Setting Items1 to null raises PropertyChanged, so bound views drop the old rows
            // while the fetch runs.
            Items1 = null;

            ObservableCollection<object> items = null;
            // GetPackageDetails calls BusinessManager synchronously, so the call is moved off the
            // calling thread. An ApiCallFailedException inside it yields an empty list, while
            // other exceptions propagate from this await.
            items = await Task.Run(() =>
            {
                return items = GetPackageDetails();
            });
            Items1 = items;
            IsBusy = false;
        }

        //Get Package Details
        private ObservableCollection<object> GetPackageDetails()
        {
            // Returns an empty collection, not null, when the call fails with
            // ApiCallFailedException or no top-level items come back. Only the second case shows
            // the not-found toast, which is posted to the main thread because this runs on a
            // worker.
            var items = new ObservableCollection<object>();

            List<PackageDetailItem> packageDetailItem = null;

            try
            {
                var packageDetailItems = BusinessManager.GetServiceAndPackageDetails(_packageOrServiceUid);
                if (packageDetailItems != null)
                {
                    packageDetailItem = packageDetailItems.TopLevelItems;
                }
            }
            catch (ApiCallFailedException)
            {
                IsBusy = false;
                return items;
            }

            if (packageDetailItem == null || packageDetailItem.Count == 0)
            {
                Device.BeginInvokeOnMainThread(()=> {
                    DependencyService.Get<IDisplayMessage>().ShowToastMessage(AppResources.PackageDetailsNotFound, pelrevel.mobile.Message.MessageType.Error);
                });
                return items;
            }

            for (int i = 0; i < packageDetailItem.Count; i++)
            {
                var topLevelProductUid = packageDetailItem[i].TopLevelProductUid;

                // A margin row separates each non-package item from what precedes it. Example:
                // items [package, service, service] give header, rows, margin, header, rows,
                // margin, header, rows.
                if (!packageDetailItem[i].Package && i > 0) // Add empty space between each service tap
                    items.Add(new MarginCellViewModel());

                if (packageDetailItem[i].Package)
                {
                    items.Add(new PackageHeaderForPackageDetailsViewModel(packageDetailItem[i])); //The package UID line. 
                }
                else
                {
                    // This is the same object as packageDetailItem[i], so the fallback description
                    // below is written into the fetched item itself.
                    var topLevelProductDescriptionItem = packageDetailItem[i];
                    if (packageDetailItem[i]?.TopLevelProductDescription == null)
                    {
                        if (packageDetailItem[i]?.CompGroupsForProducts.Count > 0)
                        {
                            // The fallback order is the first component group's name, then that
                            // group's first product description. With no component groups the
                            // description stays null and no header row is added.
                            topLevelProductDescriptionItem.TopLevelProductDescription = packageDetailItem[i]?.CompGroupsForProducts[0]?.CompGroupName == null ? packageDetailItem[i].CompGroupsForProducts[0]?.Products[0].productDescription : packageDetailItem[i].CompGroupsForProducts[0]?.CompGroupName;
                        }
                    } else
                    {
                        topLevelProductDescriptionItem.TopLevelProductDescription = packageDetailItem[i]?.TopLevelProductDescription;
                    }

                    if (topLevelProductDescriptionItem.TopLevelProductDescription!=null) {
                        items.Add(new PackageHeaderForPackageDetailsViewModel(topLevelProductDescriptionItem));
                    }
                }

                // Each group is passed level 0, which AddProductsToTree raises to 1 before adding
                // its rows.
                for (int j = 0; j < packageDetailItem[i]?.CompGroupsForProducts.Count; j++)
                {
                    AddProductsToTree(packageDetailItem[i]?.CompGroupsForProducts[j], 0, items);
                }

                // The setting must equal "On" exactly, including case, and changesAllowed is read
                // after this item's tree is built. topLevelProductUid is captured per iteration,
                // so each button opens ChangeOptionsPage for its own item.
                if (packageDetailItem[i].Package && CoreSettings.Current.FuncSwitchChangeOptionsOnOff.Equals("On") && changesAllowed)
                {
                    items.Add(new ButtonViewModel()
                    {
                        Text = AppResources.ChangeOptions,
                        Command = new Command(() => navigationRef.PushAsync(new ChangeOptionsPage(topLevelProductUid)))
                    });
                }
            }

            return items;
        }

        //Cascade Down the Tree of Products
        private void AddProductsToTree(ComponentGroup componentGroup, int levelInHierarchy, Collection<object> items)
        {
            // Incremented first, so rows for this group sit one level below the caller's, and
            // recursive calls pass the incremented value. Example: a top-level group gives level
            // 1, and groups linked to its products give level 2.
            levelInHierarchy++;
            List<ProductDetailItem> productDetailItem = new List<ProductDetailItem>();
            
            foreach (var product in componentGroup.Products)
            {
                // Only products with equipUid above zero are shown and walked further.
                if (product.equipUid > 0) // This is an equipped product
                    productDetailItem.Add(product);

                // Any product in the group, shown or not, with addRemoveAllowed sets
                // changesAllowed; nothing here sets it back to false.
                if (product.addRemoveAllowed)
                    changesAllowed = true;
            }

            // The sum, the prepaid flag and tariffPeriod belong to this group; each sibling or
            // linked group starts again from zero.
            decimal? sum = 0;
            bool isReccurringPrepaidYn = false;
            int tariffPeriod = 0;
            bool groupSummaryAdded = false;
            // Primary services are emitted in order; the first non-primary product adds the one
            // group summary, and the non-primaries themselves are left to the second loop.
            for (int i = 0; i < productDetailItem.Count; i++)
            {
                if (productDetailItem[i].primaryService)
                {
                    // Once a primary product of this group has found the recurring prepaid
                    // services, a further primary product does not add them again.
                    var services = isReccurringPrepaidYn ? new List<ServiceItem>() : BusinessManager.GetAllServices();

                    foreach (var item in services)
                    {
                        // Services are matched on PackageEquipUid against the uid this page was
                        // opened with.
                        if (item.PackageEquipUid == _packageOrServiceUid)
                        {
                            var service = item;
                            if (service.RecurringPrepaid)
                            {
                                // Every matching recurring prepaid service adds to sum, while
                                // tariffPeriod and selectedService keep the last match. Example:
                                // charges 10 and 5 give a sum of 15, formatted with the last
                                // service's tariff period.
                                sum = sum + service.FormattedRecurCharge;
                                isReccurringPrepaidYn = true;
                                tariffPeriod = service.TariffPeriod;
                                IsServiceReccurringPrepaid = true;
                                selectedService = service;
                                // Each handled activity state adds one status row before the
                                // product row and sets the flags the page binds to; other states
                                // add no row.
                                switch (service.Activity)
                                {
                                    case pelrevel.mobile.BusinessLayer.ServiceItem.ActivityType.Active:
                                        IsActiveServiceButtonsVisible = true;
                                        IsServiceActive = true;
                                        items.Add(new ServiceActivityViewModel
                                        {
                                            Type = AppResources.Active,
                                            ActivityDescription = String.Format(AppResources.ActiveHeading, service.FormattedRecurDate)
                                        });
                                        break;
                                    case pelrevel.mobile.BusinessLayer.ServiceItem.ActivityType.ActiveNonRenewing:
                                        IsActiveNonRenewingServiceButtonsVisible = true;
                                        IsServiceActive = true;
                                        items.Add(new ServiceActivityViewModel
                                        {
                                            Type = AppResources.Active,
                                            ActivityDescription = String.Format(AppResources.ActiveNonRenewingHeading, service.FormattedRecurDate)
                                        });
                                        break;
                                    case pelrevel.mobile.BusinessLayer.ServiceItem.ActivityType.InactiveNonRenewing:
                                        IsServiceActive = false;
                                        items.Add(new ServiceActivityViewModel
                                        {
                                            Type = AppResources.Inactive,
                                            ActivityDescription = String.Format(AppResources.InactiveHeading, service.FormattedRecurDate)
                                        });
                                        break;
                                    default: break;
                                }                                
                            }
                        }
                    }

                    // Special cases for reccuring prepaid
                    // Show recurring charge as package brought forward
                    // show renewal charge instead of rental. 

                    if (isReccurringPrepaidYn)
                    {
                        // The header of the package being walked, the last one added, gets the
                        // renewal charge and has its rental charge hidden.
                        var header = items.OfType<PackageHeaderForPackageDetailsViewModel>().LastOrDefault();
                        if (header != null)
                        {
                            // sum.Value is converted to double for formatting. Because the prepaid
                            // flag stays set, this update repeats with the same sum for each later
                            // primary product of the group.
                            header.RenewalCharge = string.Format(AppResources.RenewalCharge, Helper.GetFormattedRentalCharge((double)sum.Value, tariffPeriod, false));
                            header.IsRenewalChargeVisible = true;
                            header.IsRecurringChargeVisible = false;
                        }
                    }

                    var primaryService = productDetailItem[i];
                    // The last argument is false only when a recurring prepaid service has been
                    // found anywhere on the page so far and the rental-price setting is not "y" in
                    // any case. The flag is page-wide and reset only by FetchAllData.
                    items.Add(new DetailsForProductsInPackageViewModel(primaryService, levelInHierarchy, (IsServiceReccurringPrepaid==true && !CoreSettings.Current.ShowRentalPriceForReccuringPrepaidYN.Equals("y", StringComparison.OrdinalIgnoreCase)?false:true)));
                    for (int j = 0; j < productDetailItem[i].compGroupsForLinkedProducts.Count; j++)
                    {
                        // Linked groups are walked straight after their product, so children
                        // appear directly beneath their parent row.
                        AddProductsToTree(productDetailItem[i].compGroupsForLinkedProducts[j], levelInHierarchy, items);
                    }
                }
                else if (!productDetailItem[i].primaryService && !groupSummaryAdded)
                {
                    // Example: products [P1, N1, P2, N2] give P1 and its children, the group
                    // summary, P2 and its children, and then N1 and N2 from the loop below.
                    items.Add(new DetailsForComponentGroupInPackageViewModel(componentGroup, levelInHierarchy, false, false));
                    groupSummaryAdded = true;
                }
            }
            // The second pass handles non-primary products in list order, each followed by its
            // linked groups.
            for (int i = 0; i < productDetailItem.Count; i++)
            {
                var equippedProduct = productDetailItem[i];
                if (!equippedProduct.primaryService)
                {
                    items.Add(new DetailsForProductsInPackageViewModel(equippedProduct, levelInHierarchy, (IsServiceReccurringPrepaid == true && !CoreSettings.Current.ShowRentalPriceForReccuringPrepaidYN.Equals("y", StringComparison.OrdinalIgnoreCase)) ? false : true));
                    for (int j = 0; j < equippedProduct.compGroupsForLinkedProducts.Count; j++)
                    {
                        AddProductsToTree(equippedProduct.compGroupsForLinkedProducts[j], levelInHierarchy, items);
                    }
                }
            }
        }
    }
}
