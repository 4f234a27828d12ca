/*
 * Application configuration kept as a SQLite row: refresh windows per data type, provisioning
 * throttle settings, payment switches, and list-valued settings stored as text blobs.
 */
using System.Collections.Generic;
using pelrevel.mobile.BusinessLayer.Contracts;
using SQLiteNetExtensions.Attributes;
using Xamarin.Forms.Internals;

namespace pelrevel.mobile.BusinessLayer.Model
{
    [Preserve(AllMembers = true)]
    public class Config : BusinessEntityBase
    {
        /// <summary>
        /// RefreshManager reads these refresh values as window lengths in seconds, one for each
        /// data type.
        /// </summary>
        public int RefreshBills { get; set; }
        public int RefreshPayments { get; set; }
        public int RefreshServices { get; set; }
        public int RefreshConfig { get; set; }
        public int RefreshUserDetails { get; set; }
        public int GetNetworkServiceThrottlingPeriod { get; set; }
        /// <summary>
        /// This default of 3 also applies to the bare Config that RefreshManager returns when
        /// fetching the config fails.
        /// </summary>
        public int ApplyProvisioningThrottlingCount { get; set; } = 3;
        public int ApplyProvisioningThrottlingPeriod { get; set; }
        public string GatewayPaymentType { get; set; }
        public int NoteCharLimit { get; set; }
        public bool GatewayPayment { get; set; }
        public bool CrmCardPayment { get; set; }
        public bool CreditPayment { get; set; }
        public bool postpaidtoprepaidViaInvoice { get; set; }
        public bool payGiftPostpaidViaUpfront { get; set; }

        [TextBlob("UrlsBlobbed")]
        public List<List<string>> Urls { get; set; }
        public string UrlsBlobbed { get; set; }


        [TextBlob("AdvertsBlobbed")]
        public List<Advert> Adverts { get; set; }
        public string AdvertsBlobbed { get; set; }

        [TextBlob("NotificationSettingsBlobbed")]
        public List<NotificationGroup> NotificationSettings { get; set; }
        public string NotificationSettingsBlobbed { get; set; }
        public string NetworkServicePasswordRegex { get; set; }
        public string SwitchUIControlEnablingKeys { get; set; }
    }
}
