/*
 * Drives a confirmation popup for three actions on a prepaid service: restarting its plan, and
 * starting or stopping automatic renewal. RestartPlan, StartRenewal and StopRenewal only record
 * the choice in type and Intent, fill in the popup text and show the popup. ConfirmCommand then
 * runs ServiceToggleApiTask, which reads that shared state and selectedService to build a single
 * PostServiceToggle request and shows a toast with the outcome. The chooser methods are virtual
 * and the commands call them without an argument, so the service comes either from an override or
 * from selectedService already being set.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Pelrevel.BusinessLayer.Model;
using Pelrevel.ResX;
using pelrevel.mobile;
using pelrevel.mobile.BusinessLayer;
using Xamarin.Forms;

namespace Pelrevel.ViewModels
{
    public class RecurringPrepaidViewModel : BaseViewModel
    {
        /// <summary>
        /// A chooser method sets this only while it is still null, so the first service supplied
        /// stays selected for later actions on the same instance.
        /// </summary>
        protected ServiceItem selectedService;
        
        /// <summary>
        /// RestartPlan maps to a Renew toggle; AutoRenew covers both starting and stopping, with
        /// Intent choosing between them.
        /// </summary>
        public enum ItemType
        {
            RestartPlan,
            AutoRenew
        };
        

        protected bool isPopupVisible = false;
        
        public bool IsPopupVisible
        {
            get => isPopupVisible;
            set
            {
                isPopupVisible = value;
                OnPropertyChanged("IsPopupVisible");
            }
        }

        protected string _CustomPopUpTitle = null;
        public string CustomPopUpTitle
        {
            get => _CustomPopUpTitle;
            set
            {
                _CustomPopUpTitle = value;
                OnPropertyChanged("CustomPopUpTitle");
            }
        }

        protected string _confirmationMessage = null;
        public string ConfirmationMessage
        {
            get => _confirmationMessage;
            set
            {
                _confirmationMessage = value;
                OnPropertyChanged("ConfirmationMessage");
            }
        }

        /// <summary>
        /// Only matters for AutoRenew: true after StartRenewal and false after StopRenewal. It is
        /// sent as the toggle value and picks which success or failure text is shown.
        /// </summary>
        protected bool _intent = false;
        public bool Intent
        {
            get => _intent;
            set
            {
                _intent = value;
                OnPropertyChanged("Intent");
            }
        }

        // Commands
        public ICommand RejectCommand { get; set; }
        public ICommand ConfirmCommand { get; set; }
        public ICommand RestartPlanCommand { get; set; }
        public ICommand StartRenewalCommand { get; set; }
        public ICommand StopRenewalCommand { get; set; }
        protected ItemType type = ItemType.AutoRenew;

        /// <summary>
        /// Each command ignores its parameter, so the chooser methods get the default null
        /// serviceItem; because they are virtual, the calls reach any override.
        /// </summary>
        public RecurringPrepaidViewModel()
        {
            RejectCommand = new Command<object>((object ServiceItem) => RejectChanges() );
            ConfirmCommand = new Command<object>(async (object ServiceItem) => await Confirm());
            RestartPlanCommand = new Command<object>((object ServiceItem) => RestartPlan());
            StartRenewalCommand = new Command<object>((object ServiceItem) => StartRenewal());
            StopRenewalCommand = new Command<object>((object ServiceItem) => StopRenewal());
        }

        /// <summary>
        /// IsBusy stays true across the awaited request; the returned code is not used here because
        /// ServiceToggleApiTask already reports the outcome.
        /// </summary>
        public async Task Confirm()
        {
            IsPopupVisible = false;
            IsBusy = true;
            await ServiceToggleApiTask();
            IsBusy = false;
        }

        public void RejectChanges()
        {
            IsPopupVisible = false;
        }

        public virtual void RestartPlan(ServiceItem serviceItem = null)
        {
            IsBusy = true;
            ConfirmationMessage = AppResources.RestartPlanConfirmationMsg;
            CustomPopUpTitle = AppResources.RestartPlan;
            type = ItemType.RestartPlan;
            IsPopupVisible = true;
            IsBusy = false;
            // Keeps an existing selection and uses serviceItem only when nothing has been selected
            // yet.
            selectedService = selectedService == null ? serviceItem : selectedService;
        }

        public virtual void StopRenewal(ServiceItem serviceItem = null)
        {
            IsBusy = true;
            ConfirmationMessage = AppResources.StopRenewalConfirmationMsg;
            CustomPopUpTitle = AppResources.StopRenewal;
            type = ItemType.AutoRenew;
            // type and Intent must be set together, because ServiceToggleApiTask reads both after
            // the popup is confirmed.
            Intent = false;
            IsPopupVisible = true;
            IsBusy = false;
            selectedService = selectedService == null ? serviceItem : selectedService;
        }

        public virtual void StartRenewal(ServiceItem serviceItem = null)
        {
            IsBusy = true;
            ConfirmationMessage = AppResources.StartRenewalConfirmationMsg;
            CustomPopUpTitle = AppResources.StartRenewal;
            type = ItemType.AutoRenew;
            Intent = true;
            IsPopupVisible = true;
            IsBusy = false;
            selectedService = selectedService == null ? serviceItem : selectedService;
        }
        
        /// <summary>
        /// Returns the API's response code, where 0 means success, or -1 if the call threw before
        /// returning. Example: after StopRenewal, type is AutoRenew and Intent is false, so a Recur
        /// toggle with false is posted and a 0 response shows StopRenewalSuccess.
        /// </summary>
        public async Task<int> ServiceToggleApiTask()
        {
            int responseCode = -1;

            try
            {
                switch (type)
                {
                    case ItemType.RestartPlan:
                        // Restart always posts a Renew toggle with true for the selected access
                        // number; the blocking business call runs on a background thread.
                        responseCode = await Task.Run(() => pelrevel.mobile.BusinessLayer.BusinessManager.PostSerivceToggle(new PostServiceToggle(PostServiceToggle.ToggleType.Renew, true, selectedService.AccessNo)));
                        if (responseCode == 0)
                        {
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                DependencyService.Get<IDisplayMessage>().ShowToastMessage(AppResources.RestartPlanSuccess, pelrevel.mobile.Message.MessageType.Success);
                            });
                        }
                        else
                        {
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                DependencyService.Get<IDisplayMessage>().ShowToastMessage(AppResources.RestartPlanFailure, pelrevel.mobile.Message.MessageType.Error);
                            });
                        }

                        break;
                    case ItemType.AutoRenew:
                        // Intent is sent as the toggle value, so the same Recur request either
                        // starts or stops renewal.
                        responseCode = await Task.Run(() => pelrevel.mobile.BusinessLayer.BusinessManager.PostSerivceToggle(new PostServiceToggle(PostServiceToggle.ToggleType.Recur, Intent, selectedService.AccessNo)));
                        if (responseCode == 0)
                        {
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                DependencyService.Get<IDisplayMessage>().ShowToastMessage(Intent ? AppResources.StartRenewalSuccess : AppResources.StopRenewalSuccess, pelrevel.mobile.Message.MessageType.Success);
                            });
                        }
                        else
                        {
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                DependencyService.Get<IDisplayMessage>().ShowToastMessage(Intent ? AppResources.StartRenewalFailure : AppResources.StopRenewalFailure, pelrevel.mobile.Message.MessageType.Error);
                            });
                        }
                        break;
                    default:
                        break;

                }
            }
            catch (Exception ex)
            {
                if (ex is ApiCallFailedException)
                {
                    var val = ((ApiCallFailedException) ex).HttpMessage;
                    if (val != null)
                    {
                        var code = val.StatusCode;
                        string exceptionInfo = " (" + (int)val.StatusCode + ")";
                    }
                }
                // Picks the same failure text the non-exception path would show, deciding by type
                // first and then by Intent.
                string failureMessage = type == ItemType.RestartPlan ? AppResources.RestartPlanFailure : (Intent ? AppResources.StartRenewalFailure : AppResources.StopRenewalFailure);
                Device.BeginInvokeOnMainThread(() =>
                {
                    DependencyService.Get<IDisplayMessage>().ShowToastMessage(failureMessage, pelrevel.mobile.Message.MessageType.Error);
                });
            }
            return responseCode;
        }
    }
}
