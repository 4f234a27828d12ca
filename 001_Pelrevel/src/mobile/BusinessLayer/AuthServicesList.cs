using System.Collections.Generic;
using pelrevel.mobile.BusinessLayer.Contracts;
using SQLiteNetExtensions.Attributes;
using Xamarin.Forms.Internals;

namespace pelrevel.mobile.BusinessLayer
{
    /// <summary>
    /// The services the signed-in user may choose from (answer of /auth/services/v1), stored in
    /// SQLite with the list as one text blob in AuthServicesBlobbed.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class AuthServicesList : BusinessEntityBase
    {
        [TextBlob("AuthServicesBlobbed")]
        public List<AuthService> AuthServices { get; set; }
        public string AuthServicesBlobbed { get; set; }

        /// <summary>
        /// Seconds the user stays locked out after too many failed sign-ins; 0 when not locked.
        /// </summary>
        public int LockOutSeconds { get; set; }
    }

    /// <summary>
    /// One service of the user, as listed on the service selection page.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class AuthService
    {
        public string Identifier { get; set; }
        public string TariffName { get; set; }
        public string AccountNo { get; set; }
        public string AccountNoDisplay { get; set; }
        public string AccessNo { get; set; }
        public string AccessNoDisplayText { get; set; }
        public bool IsAccessNoDisplayType { get; set; }
        /// <summary>
        /// Service code: GM, TP, BB or TV.
        /// </summary>
        public string ServiceType { get; set; }
        /// <summary>
        /// Java time in milliseconds; older services sort first.
        /// </summary>
        public long CostingStartDate { get; set; }
    }
}
