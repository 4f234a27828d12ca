// Linux stand-ins of the device services that the Android head (002_Pelrevel/src) gives the shared
// code on a phone, registered with DependencyService as the phone's are.
using System;
using System.IO;
using Pelrevel;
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

        public static void Register()
        {
            DependencyService.Register<ISqLite, HeadlessSqLite>();
            DependencyService.Register<ILogService, FileLogService>();
            DependencyService.Register<IRegionCultureInfo, RegionCultureInfo>();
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
