/*
 * Network action entity: codes, an IsSet value and parameter definitions, with the two complex
 * values persisted as SQLite text blobs.
 */
using System.Collections.Generic;
using pelrevel.mobile.BusinessLayer.Contracts;
using SQLite;
using SQLiteNetExtensions.Attributes;
using Newtonsoft.Json;

namespace pelrevel.mobile.BusinessLayer.Model
{
    [Preserve(AllMembers = true)]
    public class NetworkAction : BusinessEntityBase
    {
        public string code { get; set; }
        public string imageCode { get; set; }

        [TextBlob("isSetBlobbed")]
        public IsSet isSet { get; set; }
        public string operationCode { get; set; }
        public string isSetBlobbed { get; set; }

        /// <summary>
        /// Read from the JSON key paramDefs and saved as text in paramDefsBlobbed.
        /// </summary>
        [TextBlob("paramDefsBlobbed")]
        [JsonProperty("paramDefs")]
        public List<ParamDef> ParamDefs { get; set; }
        public string paramDefsBlobbed { get; set; }
    }
}
