/*
 * A storable entity that carries QR identifier keys and QR identifier values as two plain strings.
 */
using System.Collections.Generic;
using pelrevel.mobile.BusinessLayer.Contracts;
using Newtonsoft.Json;
using SQLite;


namespace Pelrevel.BusinessLayer.Model
{
    [Preserve(AllMembers = true)]
    public class QRCode : BusinessEntityBase
    {
        // Dictionary to handle QR parameters going to back-end on topup
        [JsonProperty("qrIdentifierKeys")]
        public string QRIdentifierKeys
        {
            get;
            set;
        }

        /// <summary>
        /// JsonProperty makes Json.NET read and write both properties under their camelCase names,
        /// whatever the C# property names are.
        /// </summary>
        [JsonProperty("qrIdentifierValues")]
        public string QRIdentifierValues
        {
            get;
            set;
        }
    }
}
