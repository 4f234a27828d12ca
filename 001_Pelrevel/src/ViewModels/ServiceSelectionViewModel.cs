/*
 * Drives the page where the user picks which authorised service is the primary one. The
 * constructor turns each AuthService into a selectable row and pre-selects the row that matches
 * the overview's primary service. A tap marks that row, and RefreshPagesonServiceChangeAsync logs
 * in again with the stored credentials for the new access number. It also resets cached overview
 * state and rebuilds the tabs before the page is popped.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using pelrevel.mobile;
using pelrevel.mobile.BusinessLayer;
using Pelrevel.ResX;
using Pelrevel.BusinessLayer.Model;
using Pelrevel.Helpers;
using SqliteAsync.Services;

namespace Pelrevel.ViewModels
{
	public class ServiceSelectionViewModel:BaseViewModel
	{

		INavigation _navigation;
		bool isViewEnabled = true;
		List<object> _services;
		bool _isRefreshing;
		/// <summary>
		/// Shared with the overview page. Its primary service decides which row starts selected and
		/// whether a tap is a real change.
		/// </summary>
		OverviewViewModel overviewViewModel;

		public List<object> Services {
			get { return _services; }
			set {
				_services = value;
				OnPropertyChanged ("Services");
			}
		}

		/// <summary>
		/// A new Command is created on each get. IsViewEnabled blocks a second tap while a switch
		/// runs; after a successful switch it stays false, and after a failed one it is set back to
		/// true before popping.
		/// </summary>
		public ICommand ServiceItemClickCommand => new Command<ServiceSelectionCellViewModel>(async (tappedService) =>
		{
			if (IsViewEnabled)
			{
				IsBusy = true;
				IsViewEnabled = false;

				// Every element is cast to ServiceSelectionCellViewModel, which holds because the
				// constructor fills Services only with those.
				foreach (ServiceSelectionCellViewModel item in Services)
				{
					item.SelectedService = false;
				}
				tappedService.SelectedService = true;
				var valid = await RefreshPagesonServiceChangeAsync(tappedService);

				if (valid)
				{
					if (this._navigation.NavigationStack.Count > 0)
					{
						await _navigation.PopAsync();
					}
				}
				else
				{
					IsViewEnabled = true;
					await _navigation.PopAsync();
				}


				IsBusy = false;
			}
		});

		public bool IsViewEnabled
		{
			get { return isViewEnabled; }
			set { isViewEnabled = value; OnPropertyChanged("IsViewEnabled"); }
		}

		public bool IsRefreshing
		{
			get { return _isRefreshing; }
			set
			{
				_isRefreshing = value;
				OnPropertyChanged("IsRefreshing");
			}
		}


		public ICommand RefreshCommand => new Command(() =>
		{
			IsRefreshing = true;
			Task.Run(() =>
			{
				IsRefreshing = false;
			});
		});

		public ServiceSelectionViewModel(INavigation navigation,AuthServicesList services, OverviewViewModel vm)
		{
			this._navigation = navigation;
			overviewViewModel = vm;

			List<object> _listServices = new List<object>();
			// Each row is selected exactly when its AccessNo equals the primary service's
			// AccessNo.
			foreach (AuthService auth in services.AuthServices)
			{
				var service = new ServiceSelectionCellViewModel()
				{
					Identifier = auth.Identifier,
					TariffName = auth.TariffName,
					AccountNoDisplay = auth.AccountNoDisplay,
					AccessNo = auth.AccessNo,
					AccountNo = auth.AccountNo,
					SelectedService = auth.AccessNo == this.overviewViewModel.PrimaryServiceItem.AccessNo ? true : false,
					AccessNoDisplayText = auth?.AccessNoDisplayText,
					IsAccessNoDisplayType = auth.IsAccessNoDisplayType,

				};
				_listServices.Add(service);
			}

			this.Services = _listServices;
		}

	
		/// <summary>
		/// Returns true only when the tapped service differs from the primary one. The clearing
		/// and tab rebuild are posted to the main thread, not awaited, so they can still be
		/// pending when this returns. The login runs on the main thread and is awaited.
		/// </summary>
		public async Task<bool> RefreshPagesonServiceChangeAsync(ServiceSelectionCellViewModel selectedService)
		{
			try
			{ 
				//switch service
				if (overviewViewModel.PrimaryServiceItem.AccessNo != selectedService.AccessNo)
				{
					// Stored credentials are read on a worker thread; their Username and Password
					// are reused for the login under the new access number.
					var l = await Task.Run(() =>
					{
						return BusinessManager.GetLoginDetails();
					});
					LoginDetails login = l;
					// Same account: only per-service overview state and the ServiceSingle and
					// Package refresh records are dropped. Different account: all user data is
					// cleared instead.
					if (overviewViewModel.AccountNo.Equals(selectedService.AccountNo))
					{
						Device.BeginInvokeOnMainThread(() =>
						{
							overviewViewModel.FirstAppearanceFlag = true;
							overviewViewModel.BalanceGroups = null;
							overviewViewModel.BGroupVisibilty = false;
							DatabaseService.Instance.RemoveRefreshDetails(new LastRefresh { Type = StateInformation.RefreshType.ServiceSingle });
							DatabaseService.Instance.RemoveRefreshDetails(new LastRefresh { Type = StateInformation.RefreshType.Package });
						});

					}
					else
					{
						Device.BeginInvokeOnMainThread(() =>
						{
							LoginManager.ClearUserData();
							overviewViewModel.OutstandingAmountValueString = "";
						});
					}


					await Device.InvokeOnMainThreadAsync(() =>
					       LoginManager.Login(login.Username, login.Password, selectedService.AccessNo));


					Device.BeginInvokeOnMainThread(() =>
					{
						App.CurrentApp.PelrevelTabbedPageInstance?.RepopulateTabs();
					});

					return true;
				}
				return false;

			}
			catch (ApiCallFailedException)
			{
				// Only ApiCallFailedException becomes false; other exceptions propagate to the tap
				// command.
				return false;
			}
		}
	}
}
