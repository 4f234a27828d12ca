/*
 * Hosts the Android entry activity that starts the shared Forms app, shows a one-time
 * notifications dialog, and runs the biometric checks and prompts. OnCreate initialises the
 * current-activity plugin, Forms and Essentials before loading App. It then opens a package-scoped
 * preferences file, shows the notification dialog if needed, builds the biometric prompt and
 * applies the secure-window flag from settings. Biometric availability is written to secure
 * storage on creation and on every resume. A callback object forwards each prompt event to
 * delegates, which store the outcome and broadcast it through MessagingCenter. A package-replaced
 * receiver clears all user data when this app itself is replaced.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Xamarin.Forms.Platform.Android;
using System;
using Plugin.CurrentActivity;
using Xamarin.Forms;
using Java.Lang;
using Android.Util;
using Xamarin.Essentials;
using Pelrevel.Droid.Renderers;
using Plugin.Permissions;
using Pelrevel.Helpers;
using AndroidX.Biometric;
using Android.Content;
using Pelrevel.Models;
using AndroidX.Core.Content;
using Java.Util.Concurrent;
using static Android.Graphics.ColorSpace;
using System.Runtime.ConstrainedExecution;

using static Pelrevel.Droid.Effects.Globals;
using Pelrevel.ResX;
using Pelrevel.Droid;
using AndroidX.Core.App;
using AndroidX.Fragment.App;
using Android.Net;
using AndroidX.Core.Graphics;

[assembly: UsesPermission("android.permission.POST_NOTIFICATIONS")]

namespace Pelrevel.Droid
{
    /// <summary>
    /// Declaring screen size and orientation as handled changes means the activity is not recreated
    /// for them, and the portrait lock keeps the layout fixed.
    /// </summary>
    [Activity(Label = "My Galrilor", MainLauncher = true, Icon = "@drawable/icon", Theme = "@style/MyTheme", ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation, ScreenOrientation = ScreenOrientation.Portrait)]
    public class MainActivity : FormsAppCompatActivity
    {

        public static BiometricAuthenticationCallback callBack;
        /// <summary>
        /// Static, so it outlives a single activity instance; Biometricinit rebuilds it on each
        /// OnCreate, and authenticateWithBiometrics needs it to have been built first.
        /// </summary>
        static AndroidX.Biometric.BiometricPrompt biometricPrompt;
        /// <summary>
        /// Fetched only on API 21 to 23, inside authenticateWithBiometrics.
        /// </summary>
        Android.App.KeyguardManager keyguardManager;

        /// <summary>
        /// A stored true under this key means the notifications dialog was already shown, so it
        /// appears at most once for this preferences file.
        /// </summary>
        private const string NotificationsPromptPrefKey = "NotificationsPromptShown";
        /// <summary>
        /// Assigned in OnCreate before RequestNotificationPermission reads it, and null until then.
        /// </summary>
        private ISharedPreferences mainPrefs;

        protected override void OnResume()
        {
            base.OnResume();
            // Re-checked on every resume so the stored availability flags follow changes made in
            // system settings, such as enrolling a fingerprint after being sent there by
            // checkAPILevelAndProceed.
            CheckDeviceCanAuthenticateWithBiometrics();
        }

        protected override void OnCreate(Bundle bundle)
        {
            Log.Info("PelrevelApp", "MainActivity - creating");
            // These must be set before base.OnCreate so FormsAppCompatActivity inflates the tab
            // bar and toolbar from these layouts.
            TabLayoutResource = Resource.Layout.Tabbar;
            ToolbarResource = Resource.Layout.Toolbar;

            base.OnCreate(bundle);

            Log.Info("PelrevelApp", "MainActivity - initialising CrossCurrentActivity");
            // Registers this activity with the plugin so other code can reach it; this is done
            // before Forms is initialised and App is loaded.
            CrossCurrentActivity.Current.Init(this, bundle);
            // Stores the window in the static imported from Effects.Globals so code outside the
            // activity can use it.
            _Window = Window;

            Log.Info("PelrevelApp", "MainActivity - initialising Xamarin Forms");
            global::Xamarin.Forms.Forms.Init(this, bundle);
            Log.Info("PelrevelApp", "MainActivity - initialising Xamarin Essentials");
            Xamarin.Essentials.Platform.Init(this, bundle);

            Log.Info("PelrevelApp", "MainActivity - constructing application");
            var application = new App();

            Log.Info("PelrevelApp", "MainActivity - loading application");
            // Assigned before LoadApplication so it is already set when App's pages load.
            StatusBar.Activity = this;
            LoadApplication(application);

            // For example, a package named com.example.app gives the preferences file
            // com.example.app.main; mode 0 is private to the app.
            string mainPrefsName = ApplicationContext.PackageName + ".main";
            Log.Info("PelrevelApp", $"MainActivity - getting shared preferences for name [{mainPrefsName}]");
            mainPrefs = GetSharedPreferences(mainPrefsName, 0);

            Log.Info("PelrevelApp", "MainActivity - processing notifications permission request");
            // Must come after mainPrefs is assigned above, because the method reads the stored
            // flag.
            RequestNotificationPermission();

            Log.Info("PelrevelApp", "MainActivity - create complete");

            // AndroidX BiometricPrompt has to be constructed while the activity is being created,
            // which is why this runs in OnCreate rather than at prompt time.
            Biometricinit();
            Log.Info("PelrevelApp", "MainActivity - checking window manager flags");
            // Only the exact string "Y" sets FLAG_SECURE, which blocks screenshots and hides the
            // content in the recent-apps view; any other value, null included, leaves the window
            // unflagged.
            if (CoreSettings.Current.SecureWindowYN == "Y")
            {
                Window.SetFlags(Android.Views.WindowManagerFlags.Secure, Android.Views.WindowManagerFlags.Secure);
                Log.Info("PelrevelApp", "MainActivity - Set Secure window");
            }

            else
            {
                Log.Info("PelrevelApp", "MainActivity -Secure window is not set");
            }

        }

        /// <summary>
        /// Runs before OnCreate, so every resource lookup made by the activity sees the overridden
        /// configuration.
        /// </summary>
        protected override void AttachBaseContext(Android.Content.Context @base)
        {
            // Stop the font scaling set by the device from altering the pixel positioning of the UI elements
            Log.Info("PelrevelApp", "MainActivity - Creating context configuration with fixed font scale");
            global::Android.Content.Res.Configuration configurationOverride = @base.Resources.Configuration;
            // A scale of 1 cancels the system font-size setting; for example, a user setting of
            // 1.3 still renders text as if it were 1.0.
            configurationOverride.FontScale = 1;

            // Create the new context using the updated configuration
            Log.Info("PelrevelApp", "MainActivity - Creating context from configuration");
            // The activity's resources come from this new context, so all text in it uses the
            // fixed scale.
            Context context = @base.CreateConfigurationContext(configurationOverride);

            // Attach the updated context
            Log.Info("PelrevelApp", "MainActivity - Attaching context");
            base.AttachBaseContext(context);

            Log.Info("PelrevelApp", "MainActivity - AttachBaseContext complete");
        }

        /// <summary>
        /// Passes the same arrays to Essentials and to the permissions plugin so their pending
        /// requests complete, then to the base handler.
        /// </summary>
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            Log.Info("PelrevelApp", "MainActivity - Passing OnRequestPermissionsResult to Xamarin Essentials");
            global::Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);

            Log.Info("PelrevelApp", "MainActivity - Passing OnRequestPermissionsResult to PermissionsImplementation");
            PermissionsImplementation.Current.OnRequestPermissionsResult(requestCode, permissions, grantResults);

            Log.Info("PelrevelApp", "MainActivity - Passing OnRequestPermissionsResult to base");
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);

            Log.Info("PelrevelApp", "MainActivity - Passing OnRequestPermissionsResult complete");

        }

        /// <summary>
        /// The dialog appears only when the notifications switch is the exact string "On" and the
        /// preference flag is not yet set. It requests no runtime permission itself; its only
        /// action is to offer the app settings page.
        /// </summary>
        private void RequestNotificationPermission()
        {
            Log.Info("PelrevelApp", $"MainActivity - RequestNotificationPermission starting");
            if (CoreSettings.Current.FuncSwitchNotificationsOnOff != "On" || mainPrefs.GetBoolean(NotificationsPromptPrefKey, false) == true)
            {
                Log.Info("PelrevelApp", $"MainActivity - Notifications off or already requested. No permission request required.");
                return;
            }

            Log.Info("PelrevelApp", $"MainActivity - Creating notifications permission request.");
            AlertDialog.Builder builder = new AlertDialog.Builder(this);
            AlertDialog alert = builder.Create();

            // Get package name without using android.content.pm.PackageItemInfo.labelRes
            // which may require an initialised context
            string packageName = ApplicationInfo.LoadLabel(PackageManager);

            AlertDialog alert2 = builder.Create();
            // The message is the app's label, then the notification text, a blank line and the
            // settings hint.
            alert.SetMessage($"{packageName}\n{AppResources.NotificationAlertMessage}\n\n{AppResources.NotificationGotoSettingsText}");
            alert.SetIcon(Resource.Drawable.ic_cross_black_24dp);
            // The first button only logs; closing the dialog is its only effect.
            alert.SetButton(AppResources.NotificationAlertGrantButton, (c, ev) =>
            {
                // Received permission
                Log.Info("PelrevelApp", $"MainActivity - Notifications permission granted. Nothing to do.");
                // Nothing to do.
            });

            // The second button sends the user to this app's system settings page.
            alert.SetButton2(AppResources.NotificationAlertGotoSettingsButton, (c, ev) =>
            {
                // Did not receive permission
                Log.Info("PelrevelApp", $"MainActivity - Notifications permission denied. Opening app settings.");
                OpenAppSettings();
            });

            Log.Info("PelrevelApp", $"MainActivity - Showing notifications permission request");
            alert.Show();

            Log.Info("PelrevelApp", $"MainActivity - Setting preference to record notifications permission has been requested");
            // The flag is set right after Show rather than on a button press, so the dialog does
            // not come back however it is dismissed; Apply writes in the background.
            mainPrefs.Edit().PutBoolean(NotificationsPromptPrefKey, true).Apply();

            Log.Info("PelrevelApp", $"MainActivity - RequestNotificationPermission completed");
        }

        private void OpenAppSettings()
        {
            Log.Info("PelrevelApp", $"MainActivity - OpenAppSettings started");

            Intent settingsIntent = new Intent(
                global::Android.Provider.Settings.ActionApplicationDetailsSettings);

            // NewTask is required because the activity is started from the application context,
            // not from this activity.
            settingsIntent.AddFlags(ActivityFlags.NewTask);
            // Builds a package: URI naming this app so the details screen opens for it.
            var uri = global::Android.Net.Uri.FromParts("package", PackageName, null);
            settingsIntent.SetData(uri);

            Log.Info("PelrevelApp", $"MainActivity - Starting application settings intent");
            Android.App.Application.Context.StartActivity(settingsIntent);

            Log.Info("PelrevelApp", $"MainActivity - OpenAppSettings completed");
        }

        /// <summary>
        /// On API 21 to 23 this opens security settings with request code 18; from API 24 it opens
        /// biometric enrolment with request code 10, or security settings with request code 18
        /// when enrolment is unavailable.
        /// </summary>
        public void checkAPILevelAndProceed()
        {
            if ((int)Android.OS.Build.VERSION.SdkInt >= 21 && (int)Android.OS.Build.VERSION.SdkInt < 24)
            {
                StartActivityForResult(new Android.Content.Intent(global::Android.Provider.Settings.ActionSecuritySettings), 18);
            }

            else
            {
                Intent intent = biometricsEnrollIntent();
                global::Android.Content.PM.ResolveInfo resolveInfo = PackageManager.ResolveActivity(intent, PackageInfoFlags.Activities);
                // Enrolment is started only if some activity resolves the intent; otherwise
                // security settings are opened.
                if (resolveInfo != null)
                {
                    StartActivityForResult(intent, 10);
                }
                else
                {
                    StartActivityForResult(setUpDeviceLockInAPIBelow23Intent(), 18);
                }

            }

            ContextCompat.GetMainExecutor(this);
        }

        private Android.Content.Intent biometricsEnrollIntent()
        {
            // The allowed-authenticators extra is passed as an integer bit set for the enrolment
            // screen to read.
            return new Intent("android.settings.BIOMETRIC_ENROLL").PutExtra("android.provider.extra.BIOMETRIC_AUTHENTICATORS_ALLOWED", 255);
        }

        /// <summary>
        /// Also used on API 24 and above when no activity resolves the enrolment intent.
        /// </summary>
        private Android.Content.Intent setUpDeviceLockInAPIBelow23Intent()
        {
            return new Intent(global::Android.Provider.Settings.ActionSecuritySettings);
        }

        /// <summary>
        /// Initialise BiometricManager and BiometricPrompt
        /// </summary>
        public void Biometricinit()
        {
            // Callbacks run through this main-thread executor, so the MessagingCenter sends inside
            // them happen on the UI thread.
            IExecutor mainExecutor = ContextCompat.GetMainExecutor(this);
            var authCallback = GetAuthenticationCallback();

            // Each call replaces the static prompt with one bound to this activity and this
            // callback.
            biometricPrompt = new AndroidX.Biometric.BiometricPrompt(this, mainExecutor, authCallback);
            CheckDeviceCanAuthenticateWithBiometrics();
        }

        /// <summary>
        /// Authentication callback
        /// </summary>
        private AndroidX.Biometric.BiometricPrompt.AuthenticationCallback GetAuthenticationCallback()
        {
            // Success and Failed store "true" or "false" under IsBiometricAuthenticate before
            // broadcasting. The two cancel paths only broadcast, so the stored value from the last
            // attempt stays. Failed fires for each unrecognised attempt while the prompt is still
            // open.
            var callBack = new BiometricAuthenticationCallback
            {
                Success = (result) =>
                {
                    SecureStorageHelper.Set(Constants.IsBiometricAuthenticate, "true");
                    // The activity is the sender; subscribers listen on BiometricAuthPassdata and
                    // receive a BiometricAuthType value.
                    MessagingCenter.Send<object, BiometricAuthType>(this, Constants.BiometricAuthPassdata, BiometricAuthType.Success);

                },
                Failed = () =>
                {
                    SecureStorageHelper.Set(Constants.IsBiometricAuthenticate, "false");
                    MessagingCenter.Send<object, BiometricAuthType>(this, Constants.BiometricAuthPassdata, BiometricAuthType.Failed);
                },
                CanceledbyUser = () =>
                {
                    MessagingCenter.Send<object, BiometricAuthType>(this, Constants.BiometricAuthPassdata, BiometricAuthType.CancelledByUser);
                },
                Canceled = () =>
                {
                    MessagingCenter.Send<object, BiometricAuthType>(this, Constants.BiometricAuthPassdata, BiometricAuthType.Cancelled);
                }
            };

            return callBack;
        }

        /// <summary>
        /// Checking device eligible for authentication with biometrics
        /// </summary>

        public void CheckDeviceCanAuthenticateWithBiometrics()
        {
            var biometricManager = AndroidX.Biometric.BiometricManager.From(this);
            // Only Success and NoneEnrolled mark biometrics as available. NoneEnrolled also sets
            // BiometricEnable to false, so a stored opt-in is switched off until something is
            // enrolled. For example, a device with a sensor but no fingerprints writes available
            // true, non-enrolled true and enable false. Every other outcome writes only
            // BiometricAvailable, leaving the other two keys as last stored.
            switch (biometricManager.CanAuthenticate(AndroidX.Biometric.BiometricManager.Authenticators.BiometricWeak))
            {
                case AndroidX.Biometric.BiometricManager.BiometricErrorHwUnavailable:
                    SecureStorageHelper.Set(Constants.BiometricAvailable, "false");
                    break;
                case AndroidX.Biometric.BiometricManager.BiometricErrorNoHardware:
                    SecureStorageHelper.Set(Constants.BiometricAvailable, "false");
                    break;
                case AndroidX.Biometric.BiometricManager.BiometricSuccess:
                    SecureStorageHelper.Set(Constants.BiometricAvailable, "true");
                    SecureStorageHelper.Set(Constants.BiometricNonEnrolled, "false");
                    break;
                case AndroidX.Biometric.BiometricManager.BiometricErrorNoneEnrolled:
                    SecureStorageHelper.Set(Constants.BiometricAvailable, "true");
                    SecureStorageHelper.Set(Constants.BiometricNonEnrolled, "true");
                    SecureStorageHelper.Set(Constants.BiometricEnable, "false");
                    break;
                case AndroidX.Biometric.BiometricManager.BiometricErrorUnsupported:
                    SecureStorageHelper.Set(Constants.BiometricAvailable, "false");
                    break;
                case AndroidX.Biometric.BiometricManager.BiometricErrorSecurityUpdateRequired:
                    SecureStorageHelper.Set(Constants.BiometricAvailable, "false");
                    break;
                case AndroidX.Biometric.BiometricManager.BiometricStatusUnknown:
                    SecureStorageHelper.Set(Constants.BiometricAvailable, "false");
                    break;
            }
        }

        /// <summary>
        /// Authenticate with biometrics
        /// </summary>
        public void authenticateWithBiometrics(string Title, string Description, string CancelButtonText)
        {
            // Allows weak biometrics only, matching CanAuthenticate above. The builder needs the
            // negative-button text when device credentials are not allowed, and tapping that
            // button arrives as ErrorNegativeButton.
            var promptInfo = new AndroidX.Biometric.BiometricPrompt.PromptInfo.Builder()
                .SetDescription(Description)
                .SetTitle(Title)
                .SetAllowedAuthenticators(AndroidX.Biometric.BiometricManager.Authenticators.BiometricWeak)
                .SetNegativeButtonText(CancelButtonText)
                .Build();

            // On API 21 to 23 without a secure keyguard the user is sent to security settings and no
            // prompt is shown; the prompt is shown only when the keyguard is secure.
            if ((int)Android.OS.Build.VERSION.SdkInt >= 21 && (int)Android.OS.Build.VERSION.SdkInt < 24)
            {
                keyguardManager = (Android.App.KeyguardManager)GetSystemService(Context.KeyguardService);
                if (!keyguardManager.IsKeyguardSecure)
                {
                    StartActivityForResult(setUpDeviceLockInAPIBelow23Intent(), 18);
                }
                else
                {
                    biometricPrompt.Authenticate(promptInfo);
                }

            }

            else
            {
                biometricPrompt.Authenticate(promptInfo);
            }
        }

    }

    /// <summary>
    /// BiometricAuthenticationCallback methods
    /// </summary>

    public class BiometricAuthenticationCallback : AndroidX.Biometric.BiometricPrompt.AuthenticationCallback
    {

        /// <summary>
        /// The overrides invoke these delegates without null checks, so Success, Failed,
        /// CanceledbyUser and Canceled must all be set before the prompt runs; no override here
        /// calls Help.
        /// </summary>
        public Action<AndroidX.Biometric.BiometricPrompt.AuthenticationResult> Success;
        public Action Failed;
        public Action CanceledbyUser;
        public Action Canceled;
        public Action<Android.Hardware.Biometrics.BiometricAcquiredStatus, ICharSequence> Help;
        public override void OnAuthenticationSucceeded(AndroidX.Biometric.BiometricPrompt.AuthenticationResult result)
        {
            base.OnAuthenticationSucceeded(result);
            Success(result);
        }

        public override void OnAuthenticationFailed()
        {
            base.OnAuthenticationFailed();
            Failed();
        }

        /// <summary>
        /// Error codes other than the two matched below raise no delegate, so errors such as a
        /// lockout send no message.
        /// </summary>
        public override void OnAuthenticationError(int errorCode, ICharSequence errString)
        {
            base.OnAuthenticationError(errorCode, errString);
            // When user selects cancel option on the fingerprint authentication prompt( OS native window for authentication)
            if (errorCode == BiometricConstants.ErrorNegativeButton)
            {
                CanceledbyUser();
            }

            // When the fingerprint authentication window is dismissed
            if (errorCode == BiometricConstants.ErrorUserCanceled)
            {
                Canceled();
            }
        }
    }


    /// <summary>
    /// Declared disabled, so it receives nothing unless it is enabled at runtime; when it fires for
    /// this app's own replacement it wipes all user data.
    /// </summary>
    [BroadcastReceiver(Enabled = false, Exported = false)]
    [IntentFilter(new[] { Intent.ActionMyPackageReplaced })]
    public class PackageReplacedReceiver : BroadcastReceiver
    {
        public override void OnReceive(Context context, Intent intent)
        {

            Log.Info("PelrevelApp", $"Received Intent {intent} with action {intent?.Action}");
            Log.Info("PelrevelApp", $"Context: {context}");
            Log.Info("PelrevelApp", $"Context PackageName: {context.PackageName}");

            Log.Info("PelrevelApp", $"App Context: {Android.App.Application.Context}");
            Log.Info("PelrevelApp", $"App Context PackageName: {Android.App.Application.Context?.PackageName}");

            // Acts only on MY_PACKAGE_REPLACED, and then only when the intent names this package.
            if (intent.Action.Equals(Intent.ActionMyPackageReplaced))
            {
                if (intent.Package.Equals(context.PackageName))
                {
                    Log.Info("PelrevelApp", $"PackageReplaced intent triggered for [{intent.Package}] - clearing all app data");
                    Android.App.ActivityManager manager = (ActivityManager)Android.App.Application.Context.GetSystemService(Context.ActivityService);
                    // This wipes the app's databases, files and preferences and ends its process,
                    // so nothing after it, including the next log, is certain to run.
                    manager.ClearApplicationUserData();
                    Log.Info("PelrevelApp", $"App data cleared");
                }
                else
                {
                    Log.Info("PelrevelApp", $"PackageReplaced intent triggered for [{intent.Package}] not matching [{context.PackageName}]");
                }
            }
        }
    }
}
