/*
 * Pairs a month number with its title. SampleData uses ids 1 to 4.
 */
namespace Pelrevel.Models
{
    public class SelectMonth
    {
        public int MonthId { get; set; }
        public string MonthTitle { get; set; }

    }
}
