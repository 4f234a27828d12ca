/*
 * A plain data holder for display texts, a name and a Percentage. None of its setters raise change
 * notifications.
 */
namespace Pelrevel.Models
{
    public class DummyServiceModel
    {
        public string InclusiveText { get; set; }

        public string RemainingTotalText { get; set; }

        public string RemaingingText { get; set; }

        public double Percentage { get; set; }
        public string Name { get; set; }
    }
}
