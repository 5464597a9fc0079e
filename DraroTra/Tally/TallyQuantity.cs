/*
 * Holds a parsed quantity with its unit, an optional alternate quantity and unit, and the source
 * text.
 */
namespace DraroTra.Tally
{
    public class TallyQuantity
    {
        public decimal Quantity { get; set; }
        public string UOM { get; set; }
        public decimal AlternateQuantity { get; set; }
        public string AlternateUOM { get; set; }

        public string QuantityString { get; set; }
    }
}
