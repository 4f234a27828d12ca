/*
 * Drives biometric enrolment and biometric sign-in. Both flows ask the platform
 * IBiometricAuthentication service to show a prompt, then receive the result as a MessagingCenter
 * message on Constants.BiometricAuthPassdata and store outcome flags through SecureStorageHelper.
 * Enrolment writes IsBiometricAuthenticate and BiometricEnable and goes to the home page on
 * success. Sign-in marks the user as logged in, then either goes home or, if the session expired,
 * sends UnauthorisedUpdatetoken. Cancelling sign-in leads to the login page or a Keycloak logout.
 * The three bool properties ignore the value assigned to them and reload their flag from secure
 * storage.
 */
using Pelrevel.Views;
using Pelrevel.Models;
using System;
using System.Linq;
using System.Windows.Input;
using Pelrevel.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Pelrevel.Services;
using Pelrevel.Services.BiometricAuthentication;
using Pelrevel.ResX;
using SelfServicePCL;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using pelrevel.mobile.BusinessLayer;
using static pelrevel.mobile.BusinessLayer.Helper;

namespace Pelrevel.ViewModels
{
    public class BiometricViewModel : BaseViewModel
    {
        private bool isFirstTimeLogin;
        private bool isBiometricEnable;
        /// <summary>
        /// This starts true and keeps that value until the property setter is invoked and reads the
        /// stored flag.
        /// </summary>
        private bool isUserLoggedOut = true;

        public BiometricViewModel()
        {
            ActivateBiometricCommand = new Command(() => { ActivateBiometricExecute(); });

            SkipBiometricCommand = new Command(() => { SkipBiometricCommandExecute(); });
        }

        public ICommand ActivateBiometricCommand { get; }
        public ICommand SkipBiometricCommand { get; }

       
        /// <summary>
        /// The assigned value is discarded: any assignment re-reads IsUserLoggedOut from secure
        /// storage and raises the change notification. IsFirstTimeLogin and IsBiometricEnable below
        /// work the same way.
        /// </summary>
        public bool IsUserLoggedOut
        {
            get { return isUserLoggedOut; }
            set
            {
                isUserLoggedOut = SecureStorageHelper.GetAsBool(Constants.IsUserLoggedOut);
                OnPropertyChanged("IsUserLoggedOut");
            }
        }
        public bool IsFirstTimeLogin
        {
            get { return isFirstTimeLogin; }
            set
            {
                isFirstTimeLogin = SecureStorageHelper.GetAsBool(Constants.FirstTimeLogin);
                OnPropertyChanged("IsFirstTimeLogin");
            }
        }

        public bool IsBiometricEnable
        {
            get { return isBiometricEnable; }
            set
            {
                isBiometricEnable = SecureStorageHelper.GetAsBool(Constants.BiometricEnable);
                OnPropertyChanged("IsBiometricEnable");
            }
        }

        //-------------------Activate Biometric operation---------------------------//
        public void ActivateBiometricExecute()
        {
            DependencyService.Get<IBiometricAuthentication>().Authenticate(AppResources.BiometricPromptEnableTitle, AppResources.BiometricPromptEnableDesc, AppResources.BiometricCancel);
            // The prompt result arrives by message; the handler stays subscribed after failure or
            // cancel, so it is replaced here and another try does not add a second one.
            MessagingCenter.Unsubscribe<object, BiometricAuthType>(this, Constants.BiometricAuthPassdata);
            MessagingCenter.Subscribe<object, BiometricAuthType>(this, Constants.BiometricAuthPassdata, async (sender1, args) =>
            {

                // The result handling, including navigation, is marshalled to the main thread.
                Device.BeginInvokeOnMainThread(() =>
                {
                    switch (args)
                    {
                        case BiometricAuthType.Success:
                            SecureStorageHelper.Set(Constants.IsBiometricAuthenticate, "true");
                            break;

                        case BiometricAuthType.Failed:
                            SecureStorageHelper.Set(Constants.IsBiometricAuthenticate, "false");
                            break;
                        
                        case BiometricAuthType.CancelledByUser:
                        case BiometricAuthType.Cancelled:
                            SecureStorageHelper.Set(Constants.IsBiometricAuthenticate, "false");
                            break;
                    }
                    
                    // Decision is read back from secure storage, where Set has already written it.
                    if (SecureStorageHelper.GetAsBool(Constants.IsBiometricAuthenticate))
                    {
                        IsFirstTimeLogin = false;
                        // After success the handler is removed, so no later prompt result is
                        // handled by this enrolment.
                        MessagingCenter.Unsubscribe<object, BiometricAuthType>(this, Constants.BiometricAuthPassdata);
                        SecureStorageHelper.Set(Constants.BiometricEnable, "true");
                        App.GoToHomePage();
                    }
                    else
                    {
                        // On failure or cancel, biometrics stay disabled in storage. The handler
                        // remains subscribed, so a retry's result is still processed.
                        SecureStorageHelper.Set(Constants.BiometricEnable, "false");
                    }

                });


            });
        }

        //-------------------Skip Biometric operation---------------------------//
        public void SkipBiometricCommandExecute()
        {
            // Skipping goes straight to the home page and leaves every stored biometric flag
            // unchanged.
            Device.BeginInvokeOnMainThread(() =>
            {
                App.GoToHomePage();
            });
        }

        //----------Login by biometrics when user logged out-----------------//
        public void LoginwithBiometric()
        {
            // IsBusy is cleared by Failed, by CancelledByUser and by the home-page path of
            // Success. The Cancelled case and the expired-session path of Success do not clear it
            // here.
            IsBusy = true;
            DependencyService.Get<IBiometricAuthentication>().Authenticate(AppResources.BiometricPromptLoginTitle, AppResources.BiometricPromptLoginDesc, AppResources.BiometricCancelButtonTextLogin);
            // Only a failed finger leaves the prompt, and this handler, in place; any other result ends
            // this page's sign-in, so a later page's prompt is not answered here too.
            MessagingCenter.Subscribe<object, BiometricAuthType>(this,  Constants.BiometricAuthPassdata, async (sender1, args) =>
           {
               if (args != BiometricAuthType.Failed)
                   MessagingCenter.Unsubscribe<object, BiometricAuthType>(this, Constants.BiometricAuthPassdata);
               switch (args)
               {
                   case BiometricAuthType.Success:
                       SecureStorageHelper.Set(Constants.IsBiometricAuthenticate, "true");
                       SecureStorageHelper.Set(Constants.IsUserLoggedOut, "false");
                       Logger.Info("PelrevelApp", "BiometricViewmodel-Auth Success from biometric prompt for login");
                       Logger.Info("PelrevelApp", "*When user is logged out and biometric is enable*");
                       // When the session has not expired, successful biometrics are enough to go
                       // home. When it has expired, a token update is requested by message instead
                       // of navigating.
                       if (!SecureStorageHelper.GetAsBool(Constants.SessionExpired))
                       {
                           Device.BeginInvokeOnMainThread(() =>
                           {
                               IsBusy = false;
                               App.GoToHomePage();
                           });
                       }
                       else
                       {
                           MessagingCenter.Send("", Constants.UnauthorisedUpdatetoken, "");
                       }
                       break;

                   // A failed match only records the flag and clears IsBusy. The prompt is still
                   // shown, so the user can try again and this handler receives the next result.
                   case BiometricAuthType.Failed:
                       SecureStorageHelper.Set(Constants.IsBiometricAuthenticate, "false");
                       IsBusy = false;
                       break;
                   // Cancelled goes to the login page with true, while CancelledByUser below
                   // passes false, or logs out through Keycloak. This case does not change
                   // IsBiometricAuthenticate.
                   case BiometricAuthType.Cancelled:
                       Device.BeginInvokeOnMainThread(() =>
                       {
                           App.GoToLoginPage(true);
                       });
                       break;
                   case BiometricAuthType.CancelledByUser:
                       SecureStorageHelper.Set(Constants.IsBiometricAuthenticate, "false");
                       IsBusy = false;
                       // LoginManager.keyCloackAuthEnabled decides whether a user-cancelled
                       // biometric sign-in ends with a Keycloak logout or with a plain move to the
                       // login page.
                       if (LoginManager.keyCloackAuthEnabled) {
                           Device.BeginInvokeOnMainThread(() => {
                               LoginManager.KeycloakLogout(true);
                           });
                       }
                       else {
                           Device.BeginInvokeOnMainThread(() => {
                               App.GoToLoginPage(false);
                           });
                       }
                       
                       break;
               }

           });
        }
    }
}
