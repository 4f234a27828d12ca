/*
 * Holds an access number, an operation code and a list of NamedParam pairs. The list is null until
 * it is assigned.
 */
using System.Collections.Generic;

namespace Pelrevel.Models
{
    public class NetworkSettingsOP
    {
        public string accessNo { get; set; }
        public string operationCode { get; set; }
        public List<NamedParam> namedParams { get; set; }
    }
}
