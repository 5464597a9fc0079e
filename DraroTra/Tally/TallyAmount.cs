/*
 * Holds a parsed money value: base amount, plus an optional foreign amount, its currency text and
 * rate.
 */
namespace DraroTra.Tally
{
    public class TallyAmount
    {
        public string ForeignCurrency { get; set; }
        public decimal Rate { get; set; }

        public decimal BaseCurrencyAmount { get; set; } = 0;
        public decimal ForeignCurrencyAmount { get; set; } = 0;
    }
}
