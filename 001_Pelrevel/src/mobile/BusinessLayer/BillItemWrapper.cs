/*
 * Wraps the bill list so it is stored as serialized text in BillsBlobbed. ObservableCollection
 * lets bound lists react to adds and removals.
 */
using System.Net.Http;
using pelrevel.mobile.BusinessLayer.Contracts;
using Xamarin.Essentials;
using Newtonsoft.Json;
using Pelrevel.Helpers;
using Xamarin.Forms;
using System.Collections.ObjectModel;
using SQLiteNetExtensions.Attributes;
using Xamarin.Forms.Internals;

namespace pelrevel.mobile.BusinessLayer
{
    [Preserve(AllMembers = true)]
    public class BillItemWrapper : BusinessEntityBase
    {
        [TextBlob("BillsBlobbed")]
        public ObservableCollection<BillItem> Bills { get; set; }
        public string BillsBlobbed { get; set; }

    }
}
