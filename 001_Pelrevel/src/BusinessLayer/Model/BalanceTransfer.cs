/*
 * Describes one balance transfer between a source and a target access number. It holds the source
 * balance identifiers, the amount, the balance type and an isCompleteTransfer flag, all set
 * through property initializers.
 */
namespace Pelrevel.BusinessLayer.Model
{
    public class BalanceTransfer
    {
        public int balDefIdFrom { get; set; }
        public double targetAmount { get; set; }
        public string balanceType { get; set; }
        public int balLogicIdFrom { get; set; }
        public string targetAccessNo { get; set; }
        public string sourceAccessNo { get; set; }
        public bool isCompleteTransfer { get; set; }
    }
}
