/*
 * Builds the flat row list of the services page and the actions behind its buttons and options
 * popup. SetupServices fetches the full service list when Constants.count is 0 and slices a range
 * with the shared Constants.offset and limit. It then turns every loaded service into rows:
 * package headers, a service header, activity, balance or empty rows, and action buttons. Rows are
 * built off the main thread and swapped into Items on it. FetchAllData and RefreshCommand restart
 * from the first range, LoadServices raises count to append the next, and selectedService ties the
 * popup to its Issues and Settings commands.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using System.Linq;
using System.Windows.Input;
using pelrevel.mobile.BusinessLayer;
using pelrevel.mobile;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using Pelrevel.Helpers;
using Pelrevel.Views;
using Pelrevel.ResX;
using Microsoft.AppCenter.Crashes;

namespace Pelrevel.ViewModels
{
	public class ServiceViewModel : RecurringPrepaidViewModel, IRefreshableViewModel
	{

		Xamarin.Forms.INavigation navigationRef;
		/// <summary>
		/// Bound list of row view models of mixed types, replaced as a whole by SetupServices on
		/// the main thread.
		/// </summary>
		public ObservableCollection<Object> Items { get; set; } = new ObservableCollection<Object>();
		/// <summary>
		/// Services of the most recently sliced range only; LoadServices compares against its last
		/// entry.
		/// </summary>
		public List<ServiceItem> FirstLoadingServices { get; set; } = new List<ServiceItem>();
		/// <summary>
		/// Every service loaded so far, kept sorted by PackageEquipUid; rows are rebuilt from this
		/// whole list on each call.
		/// </summary>
		public List<ServiceItem> AllLoadingServices { get; set; } = new List<ServiceItem>();

		string _InclusiveText = string.Empty;

		public string InclusiveText
		{
			get { return _InclusiveText; }
			set
			{
				_InclusiveText = value;
				OnPropertyChanged("InclusiveText");
			}
		}
		string _RemainingTotalText = string.Empty;

		public string RemainingTotalText
		{
			get { return _RemainingTotalText; }
			set
			{
				_RemainingTotalText = value;
				OnPropertyChanged("RemainingTotalText");
			}
		}
		string _RemaingingText = string.Empty;

		public string RemaingingText
		{
			get { return _RemaingingText; }
			set
			{
				_RemaingingText = value;
				OnPropertyChanged("RemaingingText");
			}
		}

		string _Name = string.Empty;

		public string Name
		{
			get { return _Name; }
			set
			{
				_Name = value;
				OnPropertyChanged("Name");
			}
		}

		double _Percentage;
		public double Percentage
		{
			get { return _Percentage; }
			set
			{
				_Percentage = value;
				OnPropertyChanged("Percentage");
			}
		}

		bool isActivitySelectorVisible;

		public bool IsActivitySelectorVisible
		{
			get { return isActivitySelectorVisible; }
			set
			{
				isActivitySelectorVisible = value;
				OnPropertyChanged("IsActivitySelectorVisible");
			}
		}

		string _issuesLabelText = string.Empty;

		public string IssuesLabelText
		{
			get { return _issuesLabelText; }
			set
			{
				_issuesLabelText = value;
				OnPropertyChanged("IssuesLabelText");
			}
		}
		string _settingsLabelText = string.Empty;

		public string SettingsLabelText
		{
			get { return _settingsLabelText; }
			set
			{
				_settingsLabelText = value;
				OnPropertyChanged("SettingsLabelText");
			}
		}

		bool _isVisibleIssue;

		public bool IsVisibleIssue
		{
			get { return _isVisibleIssue; }
			set
			{
				_isVisibleIssue = value;
				OnPropertyChanged("IsVisibleIssue");
			}
		}

		bool _isVisibleSetting;

		public bool IsVisibleSetting
		{
			get { return _isVisibleSetting; }
			set
			{
				_isVisibleSetting = value;
				OnPropertyChanged("IsVisibleSetting");
			}
		}

		string _activityPopupTitleText = string.Empty;

		public string ActivityPopupTitleText
		{
			get { return _activityPopupTitleText; }
			set { _activityPopupTitleText = value; OnPropertyChanged("ActivityPopupTitleText"); }
		}

		public ICommand ServiceItemClickCommand => new Command((item) =>
		{
			item = null;
		});

		/// <summary>
		/// Full service list from the last successful fetch. It is fetched only when
		/// Constants.count is 0 and is left as it was when that fetch fails.
		/// </summary>
		public List<ServiceItem> allServices;

		public ServiceViewModel(Xamarin.Forms.INavigation navigation)
		{
			this.navigationRef = navigation;
		}

		/// <summary>
		/// Runs on a worker thread. The busy overlay is skipped during pull-to-refresh, which has
		/// its own indicator. A load starts again from the first range, so the services are fetched
		/// again (after a top-up, on resume).
		/// </summary>
		public async Task FetchAllData()
		{

			await Task.Run(() =>
			{
				// The overlay is still shown for a refresh that happens on the first appearance.
				if (FirstAppearanceFlag || !IsRefreshing)
				{
					IsBusy = true;
				}
				App.ResetServiceListOffset();
				SetupServices();
				// SetupServices clears IsBusy itself only when it fetches; this clears it on every
				// path.
				IsBusy = false;
			});

		}

		bool _isRefreshing;

		public bool IsRefreshing
		{
			get { return _isRefreshing; }
			set
			{
				_isRefreshing = value;
				OnPropertyChanged("IsRefreshing");
			}
		}

		/// <summary>
		/// Starts again from the first range, as FetchAllData does, so the services are fetched again.
		/// </summary>
		public ICommand RefreshCommand => new Command(() =>
		{
			IsRefreshing = true;
			Task.Run(() =>
			{
				App.ResetServiceListOffset();
				SetupServices();
				// Cleared once SetupServices returns, which can be before its rows have reached
				// Items on the main thread.
				IsRefreshing = false;
			});
		});

		/// <summary>
		/// Each override records the service in selectedService before delegating to the base
		/// implementation.
		/// </summary>
		public override void RestartPlan(ServiceItem service)
		{
			this.selectedService = service;
			base.RestartPlan(service);
		}

		public override void StopRenewal(ServiceItem service)
		{
			this.selectedService = service;
			base.StopRenewal(service);
		}

		public override void StartRenewal(ServiceItem service)
		{
			this.selectedService = service;
			base.StartRenewal(service);
		}


		public void ViewIssuesForService(ServiceItem service)
		{
			this.selectedService = service;
			navigationRef.PushAsync(new IssuesPage(service));
		}

		public void ViewSettingForService(ServiceItem service)
		{
			this.selectedService = service;
			// The access number is stored on BusinessManager before the settings page is pushed.
			BusinessManager.NetworkServiceAccessNo = selectedService.AccessNo;
			navigationRef.PushAsync(new NetworkSettingPage(selectedService.AccessNo));

		}


		/// <summary>
		/// Both popup commands act on the service that ShowServiceOptions last stored, then hide
		/// the popup.
		/// </summary>
		public Command ActivityIssuesCommand => new Command(() =>
		{
			this.ViewIssuesForService(this.selectedService);
			IsActivitySelectorVisible = false;
		});

		public Command ActivitySettingsCommand => new Command(() =>
		{
			this.ViewSettingForService(this.selectedService);
			IsActivitySelectorVisible = false;
		});


		string _refreshText = string.Empty;

		public string RefreshText
		{
			get { return _refreshText; }
			set
			{
				_refreshText = value;
				OnPropertyChanged("RefreshText");
			}
		}

		/// <summary>
		/// Fetches services when count is 0, slices the next range, and then rebuilds rows for
		/// every loaded service and posts them to Items. When no range is left because offset is at
		/// or beyond the list size, Items stay as they were but RefreshText is still updated.
		/// </summary>
		private void SetupServices()
		{
			if (Constants.count == 0)
			{
				try
				{
					allServices = BusinessManager.GetAllServices();
				}
				catch (ApiCallFailedException ex)
				{
					// On failure allServices keeps its previous value. If that value is null,
					// nothing below runs and Items stays unchanged.
					Crashes.TrackError(ex, new Dictionary<string, string> { { "Type", "ApiCallFailedException" }, { "Reason", "Could not fetch services data from API for services page." } });
				}
				finally
				{
					this.IsBusy = false;
				}
			}

			var newItems = new List<Object>();
			if (this.allServices != null)
			{

				// The offset moves only for a later range, and only while count is below the
				// number of services.
				if (Constants.count >= 1 && Constants.count < allServices.Count)
				{
					Constants.offset = Constants.offset + Constants.limit;
				}

				// With 10 services, offset 0 and limit 5, the else branch takes GetRange(0, 5).
				// Once LoadServices raises count to 1, offset becomes 5 and the range is
				// GetRange(5, 5).
				if (Constants.offset < allServices.Count)
				{
					if ((Constants.offset + Constants.limit) > allServices.Count)
					{
						// The shortened limit is written back to Constants.limit and stays for
						// later calls. With 12 services, offset 10 and limit 5, limit becomes 2
						// and GetRange(10, 2) takes the last two.
						Constants.limit = allServices.Count - Constants.offset;
						FirstLoadingServices = allServices.GetRange(Constants.offset, Constants.limit).ToList();
					}
					else
					{
						if (Constants.limit > allServices.Count)
						{
							Constants.limit = allServices.Count;
						}
						FirstLoadingServices = allServices.GetRange(Constants.offset, Constants.limit).ToList();
					}


					// A first range replaces the list and a further one is appended to it.
					if (Constants.count == 0)
						AllLoadingServices.Clear();
					AllLoadingServices.AddRange(FirstLoadingServices);
					//Sort by package UID in ascending order
					AllLoadingServices.Sort((x, y) => { return (x.PackageEquipUid.CompareTo(y.PackageEquipUid)); });

					// Headers depend on the sort: equal PackageEquipUid values sit together, so
					// lastPackageUid emits one header before the first service of each package.
					int lastPackageUid = -1;
					foreach (ServiceItem service in AllLoadingServices)
					{  //Package/Equipment

						if (service.PackageEquipUid != lastPackageUid)
						{
							lastPackageUid = service.PackageEquipUid;
							// Services with a PackageEquipUid of 0 or less get no package header.
							if (service.PackageEquipUid > 0) //Package
							{
								var packageViewModel = new PackageViewModel()
								{
									PackageCharge = service.FormattedPackageCharge,
									PackageTariffDescription = service.PackageTariffDescription,
									PackagePriceVisibility = (!CoreSettings.Current.ShowPricesInServicesTabYN.Equals("n", StringComparison.OrdinalIgnoreCase))
								};
								newItems.Add(packageViewModel);
							}
						}

						// With BandwidthQuotaEnabled, ServiceType "Fibre", Bandwidth 100,
						// BandwidthUnit "Mbps", Quota 50 and QuotaUnit "GB" give "Fibre 100Mbps
						// 50GB"; unlimited services end with the Unlimited text instead.
						string serviceTypeDesc;
						if (service.BandwidthQuotaEnabled)
						{
							serviceTypeDesc = ((service.IsUnlimited))
							? service.ServiceType + " " + service.Bandwidth.ToString() + service.BandwidthUnit + " " + AppResources.Unlimited
							: service.ServiceType + " " + service.Bandwidth.ToString() + service.BandwidthUnit + " " + service.Quota.ToString() + service.QuotaUnit;
						}
						else
						{
							serviceTypeDesc = service.ServiceType;
						}


						// Recurring prepaid services show the recurring charge, postpaid ones the
						// tariff charge, and plain prepaid ones stay empty.
						string formattedCharge = "";
						if (service.RecurringPrepaid)
						{
							formattedCharge = Helper.GetFormattedCharge((double)service.FormattedRecurCharge);

						}
						else if (!service.Prepaid)
						{
							formattedCharge = service.FormattedTariffCharge;
						}

						// PerMonth is empty only for plain prepaid. Recurring prepaid prices are
						// always visible; other prices follow ShowPricesInServicesTabYN and are
						// hidden only when it equals n, ignoring case.
						var serviceViewModel = new ServiceHeaderViewModel(this) { ServiceItem = service, Identifier = service.Identifier, Amount = formattedCharge, ServiceType = serviceTypeDesc, PerMonth = service.Prepaid && !service.RecurringPrepaid ? "" : "/" + service.TariffPeriodAsString, Prepaid = service.Prepaid, ServicePriceVisibility = service.RecurringPrepaid ? true : (!CoreSettings.Current.ShowPricesInServicesTabYN.Equals("n", StringComparison.OrdinalIgnoreCase)) };
						newItems.Add(serviceViewModel);


						// Activity rows appear only for recurring prepaid services, and other
						// activity values add no row.
						if (service.RecurringPrepaid)
						{
							switch (service.Activity)
							{
								case ServiceItem.ActivityType.Active:
									newItems.Add(new ServiceActivityViewModel { Type = AppResources.Active, ActivityDescription = String.Format(AppResources.ActiveHeading, service.FormattedRecurDate) });
									break;

								case ServiceItem.ActivityType.ActiveNonRenewing:
									newItems.Add(new ServiceActivityViewModel { Type = AppResources.Active, ActivityDescription = String.Format(AppResources.ActiveNonRenewingHeading, service.FormattedRecurDate) });
									break;

								case ServiceItem.ActivityType.InactiveNonRenewing:
									newItems.Add(new ServiceActivityViewModel { Type = AppResources.Inactive, ActivityDescription = String.Format(AppResources.InactiveHeading, service.FormattedRecurDate) });
									break;
								default:
									break;

							}
						}

						// A service without balances gets one NoBalance cell in their place.
						var balanceList = service.GetUniqueBalances();
						if (balanceList.Count > 0)
						{
							EnableSpendControlIconsAndAddBalances(balanceList, newItems, service);
						}
						else
						{
							newItems.Add(new EmptyCellViewModel { Text = AppResources.NoBalance });
						}

						// Transfer icon positions are set on the same BalanceItem objects already
						// added as rows. This must run after them because it reads the spend
						// control flag set there.
						if ((balanceList.Count > 0) && CoreSettings.Current.FuncSwitchBalancetransferOnOff.Equals("On"))
						{
							EnableBalanceControlIcons(balanceList, newItems, service);
						}



						// RestartPlan is offered for every recurring prepaid service, and
						// StartRenewal only when the plan is active but not renewing.
						if (service.RecurringPrepaid)
						{
							if (service.Activity == ServiceItem.ActivityType.ActiveNonRenewing)
							{
								// Each foreach iteration has its own service variable, so every
								// button acts on the service it was built for.
								newItems.Add(new ButtonViewModel { Text = AppResources.StartRenewal, Command = new Command((ServiceItem) => { this.StartRenewal(service); }) });
							}
							newItems.Add(new ButtonViewModel { Text = AppResources.RestartPlan, Command = new Command((ServiceItem) => { this.RestartPlan(service); }) });
						}


						// Shown only when boosts are switched on and the service has boost-ups;
						// prepaid services label it as a top-up, others as a booster.
						if ((CoreSettings.Current.FuncSwitchBoostsOnOff.Equals("On")) && service.AllBoostUps.Count > 0)
						{

							newItems.Add(new ButtonViewModel { Text = service.Prepaid ? AppResources.AddTopUp : AppResources.AddBooster, Command = new Command(() => { navigationRef.PushAsync(new AddBoosterToBalance(service)); }) });

						}


						if ((CoreSettings.Current.FuncSwitchViewPackagesOnOff.Equals("On")) && (!BusinessManager.GetAuth().Token.ServiceAccessOnly))
						{
							// Package details open by package UID when there is one, otherwise by
							// the equipment UID; the button is hidden for service-access-only
							// tokens.
							long uid = service.PackageEquipUid > 0 ? service.PackageEquipUid : service.EquipUid;
							newItems.Add(new ButtonViewModel { Text = AppResources.PackageDetails, Command = new Command(() => { navigationRef.PushAsync(new ViewPackagesPage(uid)); }) });

						}


						// StopRenewal is offered only while a recurring prepaid plan is active and
						// renewing.
						if (service.RecurringPrepaid && service.Activity == ServiceItem.ActivityType.Active)
						{
							newItems.Add(new ButtonViewModel { Text = AppResources.StopRenewal, Command = new Command((ServiceItem) => { this.StopRenewal(service); }) });
						}

					}
					// One margin row closes the whole list, not each service.
					newItems.Add(new MarginCellViewModel());
				}

				// Items is changed only inside this main-thread callback. An empty newItems leaves
				// the old rows in place.
				Device.BeginInvokeOnMainThread(() =>
				{
					if (newItems.Count > 0)
					{
						Items.Clear();
					}

					foreach (Object item in newItems)
					{
						Items.Add(item);
					}
					this.RefreshText = RefreshManager.GetLastRefreshStringFormatted(StateInformation.RefreshType.Service);

				});
			}
		}

		/// <summary>
		/// Adds every balance as a row. The spend control icon is turned on only for MONEY
		/// balances, and only when spend controls are switched on and the service has at least one
		/// spending limit; its position depends on whether the balance is also boostable.
		/// </summary>
		private void EnableSpendControlIconsAndAddBalances(List<BalanceItem> balanceList, List<object> newItems, ServiceItem service)
		{
			foreach (BalanceItem balance in balanceList)
			{
				if (balance.UnitSystemCd.Equals("MONEY") && (CoreSettings.Current.FuncSwitchSpendControlsOnOff.Equals("On")) && service.GetSpendingLimits() != null && service.GetSpendingLimits().Count > 0)
				{
					balance.ShowSpendControlIcon = true;
					balance.SpendControlIconPosition = balance.Boostable ? new Rectangle(0.95, 0.5, 0.25, 0.25) : new Rectangle(0.825, 0.125, 0.25, 0.25);
				}
				newItems.Add(balance);
			}
		}

		/// <summary>
		/// Sets the transfer icon position by which other icons the balance shows: one position for
		/// boostable with spend control, one for either of them, and one for neither. Adds no rows.
		/// </summary>
		private void EnableBalanceControlIcons(List<BalanceItem> balanceList, List<object> newItems, ServiceItem service)
		{
			foreach (BalanceItem balance in balanceList)
			{
				balance.BalanceTransferIconPosition = balance.Boostable && balance.ShowSpendControlIcon ? new Rectangle(0.82, 0.9, 0.225, 0.225) : (balance.Boostable || balance.ShowSpendControlIcon) ? new Rectangle(0.97, 0.48, 0.225, 0.225) : new Rectangle(0.825, 0.125, 0.225, 0.225);

			}
		}

		/// <summary>
		/// Loads the next range, if there is one, only when a balance row of the last service in the
		/// current range comes into view. count is raised first so SetupServices moves the offset.
		/// </summary>
		public void LoadServices(ItemVisibilityEventArgs e)
		{

			// Only a BalanceItem row makes x equal the item; any other non-null row makes x null
			// and the comparison false.
			BalanceItem x = e.Item as BalanceItem;
			var currentItem = e.Item;
			// FirstLoadingServices holds only the latest range, so only a balance of the last
			// service loaded can trigger the next range.
			if (x == currentItem && ((x as BalanceItem).ParentServiceItem == FirstLoadingServices[FirstLoadingServices.Count - 1])
				&& Constants.offset + Constants.limit < allServices.Count)
			{
				IsBusy = true;
				// SetupServices runs synchronously here; with count above 0 it does not fetch, and
				// only slices and rebuilds.
				Constants.count++;
				SetupServices();
				IsBusy = false;
			}
		}
		/// <summary>
		/// Prepares the options popup for one service. The Issues and Settings flags are only ever
		/// set true here, following their feature switches, and the service is stored for the two
		/// popup commands.
		/// </summary>
		public void ShowServiceOptions(ServiceItem serviceItem)
		{
			this.IssuesLabelText = AppResources.Issues;
			this.SettingsLabelText = AppResources.Settings;

			if (CoreSettings.Current.FuncSwitchIssuesOnOff.Equals("On"))
			{
				this.IsVisibleIssue = true;
			}
			if (CoreSettings.Current.FuncNetworkSettingOnOff.Equals("On"))
			{
				this.IsVisibleSetting = true;
			}
			this.selectedService = serviceItem;
			ActivityPopupTitleText = selectedService.ServiceType + " " + selectedService.AccessNo;
			IsActivitySelectorVisible = true;
		}
	}

	/// <summary>
	/// Bindable sort option made of a name, a type, a selected flag and a direction that starts as
	/// OrderBy.ASC.
	/// </summary>
	public class SortingCategory : BaseViewModel
	{

		string _name;

		public string Name
		{
			get { return _name; }
			set
			{
				_name = value;
				OnPropertyChanged("Name");
			}
		}
		string _type;
		public string Type
		{
			get { return _type; }
			set
			{
				_type = value;
				OnPropertyChanged("Type");
			}
		}

		bool _isSelected;
		public bool IsSelected
		{
			get { return _isSelected; }
			set
			{
				_isSelected = value;
				OnPropertyChanged("IsSelected");
			}
		}

		string _ascOrDesc = OrderBy.ASC;

		public string AscOrDesc
		{
			get { return _ascOrDesc; }
			set
			{
				_ascOrDesc = value;
				OnPropertyChanged("AscOrDesc");
			}
		}
		public struct OrderBy
		{
			public const string ASC = "%2B";
			public const string DESC = "-";
		}

		public SortingCategory()
		{

		}
	}

	/// <summary>
	/// Spend control card for one balance. Every value is computed once in the constructor from the
	/// BalanceItem, and the setters raise no change notifications.
	/// </summary>
	public class SpendControl : BaseViewModel
	{
		public string SpendControlDescription { get; set; }
		public string SpendControlUsageText { get; set; }
		public string SpendControlCarouselText { get; set; }
		public int Percentage { get; set; }
		public string BalanceImage { get; set; }

		public bool Boostable { get; set; }

		public bool IsSet { get; set; }

		public bool IsPopupVisible { get; set; }

		public ICommand SetLimitCommand { get; set; }

		public string ExistingLimit { get; set; }

		public string FormattedExistingLimit { get; set; }

		public string FormattedCurrentSpent { get; set; }

		public string ResetsOn { get; set; }

		public bool IsSetByOperator { get; set; }

		public BalanceItem BalanceItem { get; set; }

		public SpendControl(BalanceItem balanceItem)
		{
			this.BalanceItem = balanceItem;
			SpendControlDescription = balanceItem.CarouselTopText;
			// Remaining amount text, used only in the usage text when no limit is set.
			string remainingText = Helper.FormatBalance(balanceItem.RemainingValue, balanceItem.UnitSystemCd, balanceItem.CurrencySymbol, balanceItem.CurrencySymbolBefore, false, false, false);
			SpendControlCarouselText = balanceItem.CarouselBottomText;
			BalanceImage = balanceItem.BalanceImage;
			Boostable = balanceItem.Boostable;
			Percentage = balanceItem.Percentage;
			// A limit counts as set whenever ThresholdLimit has a value.
			IsSet = balanceItem.ThresholdLimit.HasValue;
			if (balanceItem.BalanceInstances.Count > 0)
			{
				// The reset date comes from the first balance instance, and splitting on a space
				// keeps only the first part of the culture-formatted string. Without instances
				// ResetsOn stays null; with instances but no limit it is empty.
				ResetsOn = IsSet ? AppResources.ResetsOn + " " + Helper.LocalDateTimeFromJava(balanceItem.BalanceInstances[0].ToDt + 1000).Date.ToString(DependencyService.Get<IRegionCultureInfo>().GetCurrentCultureInfoBasedOnRegion()).Split(' ')[0] : "";
			}
			IsSetByOperator = balanceItem.IsSetByOperator;
			ExistingLimit = balanceItem.ThresholdLimit.HasValue ? balanceItem.ThresholdLimit.ToString() : "-";
			decimal percent = 0;
			if (balanceItem.ThresholdLimit.HasValue)
			{
				FormattedExistingLimit = balanceItem.ThresholdLimit.HasValue ? Helper.FormatBalance((decimal)balanceItem.ThresholdLimit.Value, balanceItem.UnitSystemCd, balanceItem.CurrencySymbol, balanceItem.CurrencySymbolBefore, false, false, false) : "-";
				FormattedCurrentSpent = Helper.FormatBalance(balanceItem.RemainingValue, balanceItem.UnitSystemCd, balanceItem.CurrencySymbol, balanceItem.CurrencySymbolBefore, false, false, false);
				// Percent uses only the digits of both formatted strings. A limit of "$50.00"
				// gives 5000 and a current value of "$12.50" gives 1250, so percent is 25.
				decimal formattedExistingLimit = Convert.ToDecimal(new string(FormattedExistingLimit.Where(char.IsDigit).ToArray()));
				decimal currentSpent = Convert.ToDecimal(new string(FormattedCurrentSpent.Where(char.IsDigit).ToArray()));
				// A zero limit leaves percent at 0.
				if (formattedExistingLimit > 0)
				{
					percent = currentSpent / formattedExistingLimit * 100;
				}
			}
			// With a limit, the text shows the percent and the lowercased top text; without one,
			// it shows the remaining amount.
			SpendControlUsageText = balanceItem.ThresholdLimit.HasValue ? String.Format(AppResources.SpentControlUsage, percent, balanceItem.CarouselTopText.ToLower()) : String.Format(AppResources.SpentControlUsageNoLimit, remainingText);
		}
	}
}
