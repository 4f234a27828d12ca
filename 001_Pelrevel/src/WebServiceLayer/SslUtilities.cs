/*
 * Checks server public keys against a pin list parsed once from CoreSettings.PinnedDomains when
 * the class initialises. SslPinningEnabled is false whenever parsing yields no valid entry.
 * ApplySslPinning lets a host through when pinning is off or no pinned domain matches it. For the
 * first matching domain, it requires the Base64 SHA-256 hash of the key to equal one of that
 * domain's digests.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;

namespace Pelrevel.WebServiceLayer
{
    public static class SslUtilities
    {

        private class PinnedDomain
        {
            public string Domain { get; set; }
            public List<string> Digests { get; set; }

            public override string ToString()
            {
                return "SSL Pin - " + this.Domain + ":" + String.Join(", ", this.Digests);
            }
        }

        /// <summary>
        /// Must stay above SslPinningEnabled, because static initialisers run in textual order and
        /// the flag reads this list.
        /// </summary>
        private static readonly List<PinnedDomain> pinnedDomains = ParsePinnedDomains(CoreSettings.Current.PinnedDomains);

        public static readonly bool SslPinningEnabled = pinnedDomains != null;

        /// <summary>
        /// Perform SSL Pinning for endpoints.
        /// </summary>
        /// <param name="hostname">Host name of the endpoint.</param>
        /// <param name="publicKey">Public key of the server certificate.</param>
        /// <example>
        /// <code>
        /// var publicKey = certificate.GetPublicKey();
        /// SslUtilities.ApplySslPinning(hostname, publicKey);
        /// </code>
        /// </example>
        public static bool ApplySslPinning(string hostname, byte[] publicKey)
        {
            if (!SslPinningEnabled)
            {
                return true;
            }

            // Matches by suffix, case-sensitively and in list order, e.g. host "api.shop.example"
            // matches a pinned "shop.example". Only the first matching entry decides the result.
            foreach (PinnedDomain pinnedDomain in pinnedDomains)
            {
                if (hostname.EndsWith(pinnedDomain.Domain, false, null))
                {
                    var publicKeyPin = Convert.ToBase64String(SHA256.Create().ComputeHash(publicKey));

                    foreach (string digest in pinnedDomain.Digests)
                    {

                        if (digest == publicKeyPin)
                        {
                            return true;
                        }
                    }

                    return false;
                }
            }

            // Hosts with no pinned domain are not checked.
            return true;

        }


        private static List<PinnedDomain> ParsePinnedDomains(string pinnedDomainsString)
        {
            // A blank value, or one wrapped in braces, means no pins.
            if(String.IsNullOrWhiteSpace(pinnedDomainsString) || (pinnedDomainsString.StartsWith("{") && pinnedDomainsString.EndsWith("}"))){
                return null;


            }

            List<PinnedDomain> result = null;
            // Entries are separated by "|" and invalid ones are skipped. If none survive, the
            // result stays null, which turns pinning off.
            var pinnedDomainParts = pinnedDomainsString.Split('|');

            foreach(string pinnedDomainPart in pinnedDomainParts)
            {

                var pinnedDomain = ParsePinnedDomain(pinnedDomainPart);
                if(pinnedDomain != null)
                {
                    if(result == null)
                    {
                        result = new List<PinnedDomain>();
                    }
                    result.Add(pinnedDomain);
                }
            }

            return result;
        }

        private static  PinnedDomain ParsePinnedDomain(string pinnedDomainString)
        {
            var parts = pinnedDomainString.Split(':');
            // Exactly one colon is required, so an entry with a port, such as "host:443:digest",
            // is rejected. Base64 digests contain no colons, so they pass this split intact.
            if(parts.Length != 2)
            {
                return null;
            }

            // Digests are kept exactly as written, including any spaces around the commas.
            string[] digests = parts[1].Split(',');


            
            return new PinnedDomain()
            {
                Domain = parts[0],
                Digests = new List<string>(digests),  
            };
        }

    }

}
