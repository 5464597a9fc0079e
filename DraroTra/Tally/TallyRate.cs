/*
 * Pairs a per-unit price, held as a TallyAmount, with the unit text that follows it.
 */
namespace DraroTra.Tally
{
    public class TallyRate
    {
        public string UOM { get; set; }
        public TallyAmount Rate { get; set; }
    }
}
