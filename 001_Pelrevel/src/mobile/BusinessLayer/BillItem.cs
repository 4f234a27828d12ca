/*
 * Represents one bill built by Json.NET. The constructor converts the bill date and the previous
 * bill date, each summed with its offset. It derives month names from the current culture and
 * pre-formats the balance in full and short forms, using the currency from personal details.
 * Categories persist as serialized text in CategoriesBlobbed.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net.Http;
using pelrevel.mobile.BusinessLayer.Contracts;
using Xamarin.Essentials;
using Newtonsoft.Json;
using Pelrevel.Helpers;
using Xamarin.Forms;
using SQLiteNetExtensions.Attributes;
using Xamarin.Forms.Internals;
using System.Resources;
using pelrevel.mobile.BusinessLayer.Model;

namespace pelrevel.mobile.BusinessLayer
{
    [Preserve(AllMembers = true)]
    public class BillItem : BusinessEntityBase
    {
        /// <summary>
        /// Passed as the last argument of Helper.FormatAmount for ShortBillBalance.
        /// PersonalDetails.GetFormattedBoostUpCharge passes the same value.
        /// </summary>
        public static readonly decimal ShortFormatTruncationThreshold = 100M;
        public decimal BillBalance { get; set; }
        public DateTime BillDateTime { get; set; }
        public DateTime StartingDateTime { get; set; }

        /// <summary>
        /// SQLiteNetExtensions serializes the list into CategoriesBlobbed; that string property
        /// must stay for storage to work.
        /// </summary>
        [TextBlob("CategoriesBlobbed")]
        public List<BillCategory> Categories { get; set; }
        public string CategoriesBlobbed { get; set; }

        public string BillHeaderDetail { get; set; }

        public string MonthName { get; set; }

        public string AbbreviatedMonthName { get; set; }
        public string FormattedBillBalance { get; set; }
        public string ShortBillBalance { get; set; }
        public long BillId { get; set; }

        public bool IsPdfAvailable { get; set; }

        [JsonConstructor]
        public BillItem(decimal billBalance, long billDate, long billDateUtcOffset, List<BillCategory> categories, string billHeaderDetail, long id, 
            long prevBillDate, long prevBillDateUtcOffset, bool isPdfAvailable)
        {
            BillBalance = billBalance;
            BillDateTime = Helper.DateTimeFromJava(billDate + billDateUtcOffset);
            // The previous bill date marks where this bill's period starts.
            StartingDateTime = Helper.DateTimeFromJava(prevBillDate + prevBillDateUtcOffset);
            Categories = categories;
            BillId = id;
            BillHeaderDetail = billHeaderDetail;
            // Month names are fixed as strings at construction, in the culture current at that
            // moment.
            AbbreviatedMonthName = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.GetAbbreviatedMonthName(BillDateTime.Month);
            MonthName = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(BillDateTime.Month);
            // Personal details must be loadable whenever a bill is deserialized, since both
            // formatted balances need them.
            FormattedBillBalance = Helper.FormatAmount(BillBalance, BusinessManager.GetPersonalDetails().CurrencySymbol, BusinessManager.GetPersonalDetails().CurrencySymbolBefore);
            ShortBillBalance = Helper.FormatAmount(BillBalance, BusinessManager.GetPersonalDetails().CurrencySymbol,
                BusinessManager.GetPersonalDetails().CurrencySymbolBefore, ShortFormatTruncationThreshold);
            IsPdfAvailable = isPdfAvailable;
        }

    }
}
