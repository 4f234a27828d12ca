using pelrevel.mobile.BusinessLayer.Contracts;

namespace Pelrevel.BusinessLayer.Model
{
    public class Charge : BusinessEntityBase
    {
        public string TariffSx { get; set; }
        public string ChargeDescription { get; set; }

        /// <summary>
        /// Charge amount and its period are separate; Upfront marks which charges are due in
        /// advance.
        /// </summary>
        public int TariffPeriod { get; set; }
        public double TariffCharge { get; set; }

        /// <summary>
        /// Identifies if the charge/period is upfront or not
        /// </summary>
        public bool Upfront { get; set; }
    }
}
