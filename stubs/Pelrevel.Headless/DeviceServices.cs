// Linux stand-ins of the device services that the Android head (002_Pelrevel/src) gives the shared
// code on a phone, registered with DependencyService as the phone's are.
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using Pelrevel;
using Pelrevel.Controls;
using Pelrevel.Helpers;
using Pelrevel.Models;
using Pelrevel.Services.BiometricAuthentication;
using Pelrevel.WebServiceLayer;
using pelrevel.mobile;
using pelrevel.mobile.Message;
using pelrevel.mobile.Web;
using SqliteAsync;
using Xamarin.Forms;

namespace Pelrevel.Headless
{
    public static class DeviceServices
    {
        /// <summary>The app's private storage: PELREVEL_DATA, else ./pelrevel-data.</summary>
        public static string DataFolder
        {
            get
            {
                var folder = Environment.GetEnvironmentVariable("PELREVEL_DATA") ?? Path.Combine(Environment.CurrentDirectory, "pelrevel-data");
                Directory.CreateDirectory(folder);
                return folder;
            }
        }

        /// <summary>The app's version name as the store installed it (the server checks the release number, not this).</summary>
        public static string VersionName { get; set; } = "22.2.0.13";

        /// <summary>Whether notifications are allowed for the app in the device's settings.</summary>
        public static bool NotificationsEnabled { get; set; } = true;

        /// <summary>
        /// The user's answer to a fingerprint prompt: "matched", "failed", "cancel" (the prompt's cancel button) or
        /// anything else, null too, for a dismissed prompt. Asked on a worker thread; it may wait for the user.
        /// </summary>
        public static Func<string, string> FingerAnswer { get; set; }

        /// <summary>What closing the app does.</summary>
        public static Action Quit { get; set; } = () => Environment.Exit(0);

        public static void Register()
        {
            DependencyService.Register<ISqLite, HeadlessSqLite>();
            DependencyService.Register<ILogService, FileLogService>();
            DependencyService.Register<IRegionCultureInfo, RegionCultureInfo>();
            DependencyService.Register<IHttpClientFactory, HttpClientFactory>();
            DependencyService.Register<VersionManager, HeadlessVersionManager>();
            DependencyService.Register<INotificationsInterface, NotificationsInterface>();
            DependencyService.Register<IDisplayMessage, ConsoleMessages>();
            DependencyService.Register<ISaveFile, SaveFile>();
            DependencyService.Register<IAppHandler, AppHandler>();
            DependencyService.Register<ITerminateApp, TerminateApp>();
            DependencyService.Register<IBiometricAuthentication, BiometricAuthentication>();
        }

        /// <summary>
        /// What MainActivity records after loading the app and on every resume: this device has a fingerprint
        /// sensor with a finger enrolled.
        /// </summary>
        public static void CheckBiometrics()
        {
            SecureStorageHelper.Set(Constants.BiometricAvailable, "true");
            SecureStorageHelper.Set(Constants.BiometricNonEnrolled, "false");
        }
    }

    /// <summary>Clients on the plain .NET handler, under the app's timeout handler.</summary>
    public class HttpClientFactory : IHttpClientFactory
    {
        public HttpClient CreateHttpClient(TimeoutHandler handler)
        {
            handler.InnerHandler = new HttpClientHandler();
            return new HttpClient(handler) { MaxResponseContentBufferSize = 5000000 };
        }
    }

    public class HeadlessVersionManager : VersionManager
    {
        public string GetVersion() => DeviceServices.VersionName + " (13)";

        public string GetVersionName() => DeviceServices.VersionName;
    }

    public class NotificationsInterface : INotificationsInterface
    {
        public bool registeredForNotifications() => DeviceServices.NotificationsEnabled;
    }

    /// <summary>Toasts and alerts, written on the screen.</summary>
    public class ConsoleMessages : IDisplayMessage
    {
        public void ShowToastMessage(string message, MessageType mt) => HeadlessWindow.Note("toast: " + message);

        public void ShowAlertMessage(string title, string message) => HeadlessWindow.Note("toast: " + title + ": " + message);
    }

    /// <summary>Saves a document into the data folder and opens it, as the phone opens it in a viewer.</summary>
    public class SaveFile : ISaveFile
    {
        public Task<string> SaveFiles(string filename, byte[] bytes)
        {
            var path = Path.Combine(DeviceServices.DataFolder, filename);
            File.WriteAllBytes(path, bytes);
            HeadlessWindow.Note("opens " + path);
            return Task.FromResult(path);
        }
    }

    /// <summary>No partner app is installed here, so the app opens its store address instead.</summary>
    public class AppHandler : IAppHandler
    {
        public bool LaunchApp(string uri) => false;
    }

    public class TerminateApp : ITerminateApp
    {
        public void CloseApp() => DeviceServices.Quit();
    }

    /// <summary>
    /// The fingerprint prompt: the user's answer comes back later on the UI thread through MessagingCenter, as
    /// MainActivity's prompt callback sends it (in 001's BiometricAuthType names). A finger that does not match
    /// leaves the prompt open, as Android's does: the user is asked again.
    /// </summary>
    public class BiometricAuthentication : IBiometricAuthentication
    {
        public void Authenticate(string Title, string Description, string CancelButtonText)
        {
            Task.Run(() =>
            {
                BiometricAuthType result;
                do
                {
                    var answer = DeviceServices.FingerAnswer?.Invoke(Title + ": " + Description)?.Trim().ToLowerInvariant();
                    result = answer == "matched" ? BiometricAuthType.Success
                        : answer == "failed" ? BiometricAuthType.Failed
                        : answer == "cancel" ? BiometricAuthType.CancelledByUser
                        : BiometricAuthType.Cancelled;
                    var sent = result;
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        if (sent == BiometricAuthType.Success || sent == BiometricAuthType.Failed)
                            SecureStorageHelper.Set(Constants.IsBiometricAuthenticate, sent == BiometricAuthType.Success ? "true" : "false");
                        MessagingCenter.Send<object, BiometricAuthType>(this, Constants.BiometricAuthPassdata, sent);
                    });
                }
                while (result == BiometricAuthType.Failed);
            });
        }

        public void CheckBiometricAvailability()
        {
        }
    }

    /// <summary>The database file and its key in the data folder (Android keeps the key in its shared preferences).</summary>
    public class HeadlessSqLite : SqLiteBase
    {
        private static string KeyPath => Path.Combine(DeviceServices.DataFolder, PRAGMA_KEY_NAME);

        protected override string getPragmaKey()
        {
            if (!File.Exists(KeyPath))
                File.WriteAllText(KeyPath, generatePragmaKey());
            return File.ReadAllText(KeyPath);
        }

        public override void DeleteDatabase()
        {
            File.Delete(GetDatabasePath());
            File.Delete(KeyPath);
        }

        protected override string GetDatabasePath() => Path.Combine(DeviceServices.DataFolder, "SelfServiceDb.db3");
    }

    /// <summary>The device's region: the process culture, as on Android.</summary>
    public class RegionCultureInfo : IRegionCultureInfo
    {
        public System.Globalization.CultureInfo GetCurrentCultureInfoBasedOnRegion() => System.Globalization.CultureInfo.CurrentCulture;
    }

    /// <summary>The app's log, kept in pelrevel.log in the data folder rather than on the screen.</summary>
    public class FileLogService : ILogService
    {
        private static readonly object Gate = new object();

        private static void Write(string level, string tag, string message)
        {
            lock (Gate)
                File.AppendAllText(Path.Combine(DeviceServices.DataFolder, "pelrevel.log"), $"{DateTime.Now:O} {level} {tag}: {message}{Environment.NewLine}");
        }

        public void Verbose(string tag, string message) => Write("V", tag, message);
        public void Info(string tag, string message) => Write("I", tag, message);
        public void Debug(string tag, string message) => Write("D", tag, message);
        public void Error(string tag, string message) => Write("E", tag, message);
        public void Warn(string tag, string message) => Write("W", tag, message);
    }
}
