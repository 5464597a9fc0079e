/*
 * Quantity value with a primary quantity and unit and an alternate quantity and unit, each pair
 * set independently.
 */
namespace BeltaTix.Utils
{
    public class TallyQuantity
    {
        /// <summary>
        /// Decimals default to 0 and the unit strings to null, so an unset quantity reads as zero
        /// with no unit.
        /// </summary>
        public decimal Quantity { get; set; }
        public string UOM { get; set; }
        public decimal AlternateQuantity { get; set; }
        public string AlternateUOM { get; set; }
    }
}
