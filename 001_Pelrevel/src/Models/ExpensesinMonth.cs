/*
 * Holds a month's expense figures as strings, not numbers, tagged with a SelectMonth. Any field
 * left unset stays null.
 */
namespace Pelrevel.Models
{
    public class ExpensesinMonth
    {
        public string Rental { get; set; }
        public string OneOff { get; set; }
        public string Usage { get; set; }
        public string Discounts { get; set; }
        public string MiscCharges { get; set; }
        public string MiscCredit { get; set; }
        public SelectMonth MonthCategory { get; set; }
    }
}
