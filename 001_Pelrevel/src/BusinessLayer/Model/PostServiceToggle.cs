using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Xamarin.Forms.Internals;

namespace Pelrevel.BusinessLayer.Model
{
    /// <summary>
    /// The request body that switches renewal (Renew) or the recurring plan (Recur) of a
    /// recurring prepaid service on or off.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class PostServiceToggle
    {
        public enum ToggleType
        {
            Renew,
            Recur
        }

        [JsonConverter(typeof(StringEnumConverter))]
        public ToggleType type { get; set; }
        public bool value { get; set; }
        public string accessNo { get; set; }

        public PostServiceToggle(ToggleType type, bool value, string accessNo)
        {
            this.type = type;
            this.value = value;
            this.accessNo = accessNo;
        }
    }
}
