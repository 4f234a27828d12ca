/*
 * Names a bill category with its transaction amount. FormattedTransAmount is recomputed on every
 * read, using the currency symbol and its placement from the current personal details.
 */
using System.Net.Http;
using pelrevel.mobile.BusinessLayer.Contracts;
using Xamarin.Essentials;
using Newtonsoft.Json;
using Pelrevel.Helpers;
using Xamarin.Forms;
using SQLiteNetExtensions.Attributes;
using Xamarin.Forms.Internals;
using System.Resources;

namespace pelrevel.mobile.BusinessLayer
{
    [Preserve(AllMembers = true)]
    public class BillCategory
    {
        public string Name { get;set;}
        public decimal TransAmount { get; set; }
        public string FormattedTransAmount
        {
            get
            {
                return Helper.FormatAmount(TransAmount, BusinessManager.GetPersonalDetails().CurrencySymbol, BusinessManager.GetPersonalDetails().CurrencySymbolBefore);
            }
        }
    }
}
