/*
 * A BusinessEntityBase holding username, password, access number and offline token strings, with
 * no logic.
 */
using System.Net.Http;
using pelrevel.mobile.BusinessLayer.Contracts;
using Xamarin.Essentials;
using Newtonsoft.Json;
using Pelrevel.Helpers;
using Xamarin.Forms;
using SQLiteNetExtensions.Attributes;
using Xamarin.Forms.Internals;


namespace pelrevel.mobile.BusinessLayer
{
    [Preserve(AllMembers = true)]
    public class LoginDetails : BusinessEntityBase
    {
        public string Username { get; set; }
        public string Password { get; set; }
        public string AccessNumber { get; set; }
        public string KeycloakOfflineToken { get; set; }
    }
}
