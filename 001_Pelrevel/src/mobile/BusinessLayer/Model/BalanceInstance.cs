/*
 * Holds one balance's validity window, with a separate UTC offset for each bound, plus its initial
 * and current amounts, expiry flag and group code.
 */
namespace pelrevel.mobile.BusinessLayer.Model
{
    /// <summary>
    /// AllMembers stops the linker from stripping properties that no code references directly.
    /// </summary>
    [Xamarin.Forms.Internals.Preserve(AllMembers = true)]
    public class BalanceInstance
    {
        public long FromDt { get; set; }
        public long FromDtUtcOffset { get; set; }
        public long ToDt { get; set; }
        public long ToDtUtcOffset { get; set; }
        public decimal InitialValue { get; set; }
        public decimal Value { get; set; }
        public bool ExpireFlag { get; set; }
        public string BalGroupCd { get; set; }
    }
}
