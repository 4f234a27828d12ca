/*
 * Holds one title and value pair, both kept as strings.
 */
namespace Pelrevel.Models
{
    public class ExpensesDetails
    {
        public string ExpensesinMonthTitle { get; set; }
        public string ExpensesinMonthValue { get; set; }
    }
}
