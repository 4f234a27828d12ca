using System;
using System.Collections.ObjectModel;
using Xamarin.Forms.Internals;

namespace Pelrevel.BusinessLayer.Model
{
    /// <summary>
    /// One page of usage records for a bill or a balance, with the filter choices that apply.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class UsageRecordsWrapper
    {
        public UsageFilterOptions FilterOptions { get; set; }
        public ObservableCollection<UsageRecord> UsageRecords { get; set; }
    }

    /// <summary>
    /// One usage event (call, text, data session or other charge), with its texts already
    /// formatted by the server.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class UsageRecord
    {
        public DateTime UsageDateTime { get; set; }
        public string Description { get; set; }
        public string FormattedAmount { get; set; }
        public string FormattedCharge { get; set; }
        public string BalanceType { get; set; }
        public string Origin { get; set; }
        public string Destination { get; set; }
        public string FullCountry { get; set; }
    }
}
