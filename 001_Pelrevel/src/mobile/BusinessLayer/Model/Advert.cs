/*
 * Pairs an advert image with its url; Config keeps a list of these.
 */
using Xamarin.Forms.Internals;

namespace pelrevel.mobile.BusinessLayer.Model
{
    [Preserve(AllMembers = true)]
    public class Advert
    {
        public string Url { get; set; }
        public string Image { get; set; }
    }
}
