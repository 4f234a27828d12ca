// Stand-in for the platform half of Xamarin.Essentials 1.8.1 on the phone stand-in: the types and members
// the app uses, with the package's names, signatures and enum values. Preferences and secure storage are kept
// in JSON files in the host's data folder, so a restart keeps them as a phone does.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public enum NetworkAccess { Unknown = 0, None = 1, Local = 2, ConstrainedInternet = 3, Internet = 4 }

    public enum ConnectionProfile { Unknown = 0, Bluetooth = 1, Cellular = 2, Ethernet = 3, WiFi = 4 }

    public class ConnectivityChangedEventArgs : EventArgs
    {
        public ConnectivityChangedEventArgs(NetworkAccess access, IEnumerable<ConnectionProfile> connectionProfiles)
        {
            NetworkAccess = access;
            ConnectionProfiles = connectionProfiles;
        }

        public NetworkAccess NetworkAccess { get; }

        public IEnumerable<ConnectionProfile> ConnectionProfiles { get; }
    }

    /// <summary>The host's network: wired, online unless the host says otherwise.</summary>
    public static class Connectivity
    {
        public static NetworkAccess NetworkAccess => Headless.HeadlessEssentials.NetworkAccess;

        public static IEnumerable<ConnectionProfile> ConnectionProfiles =>
            NetworkAccess == NetworkAccess.None ? new ConnectionProfile[0] : new[] { ConnectionProfile.Ethernet };

        public static event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged;

        internal static void OnChanged() => ConnectivityChanged?.Invoke(null, new ConnectivityChangedEventArgs(NetworkAccess, ConnectionProfiles));
    }

    public static class Preferences
    {
        private static readonly Headless.JsonStore Store = new Headless.JsonStore("preferences.json");

        public static bool ContainsKey(string key) => Store.Get(key) != null;

        public static string Get(string key, string defaultValue) => Store.Get(key) ?? defaultValue;

        public static void Set(string key, string value) => Store.Set(key, value);
    }

    public static class SecureStorage
    {
        private static readonly Headless.JsonStore Store = new Headless.JsonStore("securestorage.json");

        // Completed at once: the app blocks on .Result, on the UI thread too.
        public static Task<string> GetAsync(string key) => Task.FromResult(Store.Get(key));

        public static Task SetAsync(string key, string value)
        {
            Store.Set(key, value);
            return Task.CompletedTask;
        }

        public static bool Remove(string key) => Store.Set(key, null);
    }

    public class ContactPhone
    {
        public ContactPhone(string phoneNumber) => PhoneNumber = phoneNumber;

        public string PhoneNumber { get; }

        public override string ToString() => PhoneNumber;
    }

    public class Contact
    {
        public List<ContactPhone> Phones { get; } = new List<ContactPhone>();
    }

    public static class Contacts
    {
        /// <summary>The contact the user picks: the host's answer, a phone number; none means the picker was closed.</summary>
        public static async Task<Contact> PickContactAsync()
        {
            var number = await Task.Run(() => Headless.HeadlessEssentials.PickContact?.Invoke());
            if (string.IsNullOrEmpty(number))
                return null;
            var contact = new Contact();
            contact.Phones.Add(new ContactPhone(number));
            return contact;
        }
    }

    public static class Launcher
    {
        public static Task OpenAsync(Uri uri)
        {
            Headless.HeadlessEssentials.Opened(uri);
            return Task.CompletedTask;
        }
    }
}

namespace Xamarin.Essentials.Headless
{
    /// <summary>What the host sets: the network state and the contact picker's answer.</summary>
    public static class HeadlessEssentials
    {
        /// <summary>Where Launcher.OpenAsync shows the address it opens.</summary>
        public static Action<Uri> Opened { get; set; } = uri => Console.WriteLine("[opens " + uri + "]");

        private static NetworkAccess networkAccess = NetworkAccess.Internet;

        /// <summary>Setting it raises Connectivity.ConnectivityChanged on the caller's thread, as a network change does.</summary>
        public static NetworkAccess NetworkAccess
        {
            get => networkAccess;
            set
            {
                networkAccess = value;
                Connectivity.OnChanged();
            }
        }

        /// <summary>Asked on a worker thread when the app opens the contact picker; may wait for the user. Returns a phone number, or null.</summary>
        public static Func<string> PickContact { get; set; }
    }

    /// <summary>A string map in a JSON file in the data folder: PELREVEL_DATA, else ./pelrevel-data.</summary>
    internal sealed class JsonStore
    {
        private readonly string name;

        public JsonStore(string name) => this.name = name;

        private string FilePath
        {
            get
            {
                var folder = Environment.GetEnvironmentVariable("PELREVEL_DATA") ?? Path.Combine(Environment.CurrentDirectory, "pelrevel-data");
                Directory.CreateDirectory(folder);
                return Path.Combine(folder, name);
            }
        }

        private Dictionary<string, string> Load() =>
            File.Exists(FilePath) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)) : new Dictionary<string, string>();

        public string Get(string key)
        {
            lock (this)
                return Load().TryGetValue(key, out var value) ? value : null;
        }

        /// <summary>Stores the value, or removes the key when it is null; tells whether the key was there.</summary>
        public bool Set(string key, string value)
        {
            lock (this)
            {
                var values = Load();
                var had = values.Remove(key);
                if (value != null)
                    values[key] = value;
                File.WriteAllText(FilePath, JsonSerializer.Serialize(values));
                return had;
            }
        }
    }
}
