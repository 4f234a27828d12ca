/*
 * Plain display values for a service header, all as strings apart from the Prepaid flag.
 */
using Xamarin.Forms.Internals;

namespace pelrevel.mobile.BusinessLayer
{
    [Preserve(AllMembers = true)]
    public class ServiceHeaderItem
    {
        public string ServiceType { get; set; }
        public string Identifier { get; set; }
        public string Amount { get; set; }
        public string PerMonth { get; set; }
        public bool Prepaid { get; set; }
    }
}
