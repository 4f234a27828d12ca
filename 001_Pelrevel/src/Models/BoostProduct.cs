/*
 * Holds a single settable string, BoosterProduct.
 */
namespace Pelrevel.Models
{
    public class BoostProduct
    {
        public string BoosterProduct { get; set; }
    }
}
