/*
 * Keeps one row per StateInformation.RefreshType, with the last successful refresh time, the last
 * attempt and provisioning call counters.
 */
using System;
using pelrevel.mobile.BusinessLayer.Contracts;
using Xamarin.Essentials;
using Newtonsoft.Json;
using Pelrevel.Helpers;
using Xamarin.Forms;
using SQLite;
using Xamarin.Forms.Internals;

namespace pelrevel.mobile.BusinessLayer
{
    [Xamarin.Forms.Internals.Preserve(AllMembers = true)]
    public class LastRefresh
    {
        /// <summary>
        /// The refresh type is both the primary key and unique, so each type has at most one row.
        /// </summary>
        [PrimaryKey, Unique]
        public StateInformation.RefreshType Type { get; set; }

        public DateTime LastSuccessfulRefresh { get; set; }

        public DateTime LastRefreshAttempt { get; set; }

        public int applyProvisioningPermittedCount { get; set; }

        public DateTime FirstProvisioningCallAttempt { get; set; }
    }
}
