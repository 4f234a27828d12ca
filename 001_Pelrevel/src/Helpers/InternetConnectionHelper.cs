using System.Collections.Generic;
using pelrevel.mobile.BusinessLayer;
using System.Linq;
using Xamarin.Essentials;

namespace Pelrevel.Helpers
{
    public static class InternetConnectionHelper
    {
        static NetworkAccess currentNetworkAccess;
        static IEnumerable<ConnectionProfile> connectionProfiles;

        /// <summary>
        /// Subscribes when the class is first touched. Nothing here ever removes the handler.
        /// </summary>
        static InternetConnectionHelper()
        {
            Connectivity.ConnectivityChanged += Connectivity_ConnectivityChanged;
        }

        public static bool CheckConnection()
        {
            //https://docs.microsoft.com/en-us/xamarin/essentials/connectivity?context=xamarin%2Fxamarin-forms&tabs=android

            currentNetworkAccess = Connectivity.NetworkAccess;

            if (currentNetworkAccess == NetworkAccess.Internet)
            {
                return true;
            }
            else if (currentNetworkAccess == NetworkAccess.Local) // If no Internet but local network is available
            {
                // Validate if the base server Url is on http/s. If it is http, return true
                return CoreSettings.Current.BaseServerUrl.StartsWith("http://");
            }
            else if (currentNetworkAccess == NetworkAccess.ConstrainedInternet) // If HTTP requests to the required cloud service cannot be successfully validated.
            {
                return false;
            }
            else if (currentNetworkAccess == NetworkAccess.None) // If no form of internet is available
            {
                return false;
            }
            // Unknown access and any other state count as offline.
            return false;
        }

        static void Connectivity_ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            // The returned profile is discarded. The call only refreshes the cached
            // connectionProfiles.
            if (CheckConnection())
                GetConnectionProfile();
        }

        public static ConnectionProfile GetConnectionProfile()
        {
            connectionProfiles = Connectivity.ConnectionProfiles;

            // Wi-Fi is preferred when both Wi-Fi and cellular are present. Anything else returns
            // Unknown.
            if (connectionProfiles.Contains(ConnectionProfile.WiFi))
            {
                return ConnectionProfile.WiFi;
            }

            if (connectionProfiles.Contains(ConnectionProfile.Cellular))
            {
                return ConnectionProfile.Cellular;
            }

            return ConnectionProfile.Unknown;
        }

    }
}
