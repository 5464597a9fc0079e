/*
 * Money value used across the model, holding a currency name, a rate and amounts in base and
 * foreign currency; no code here derives one field from another.
 */
using System.Runtime.Remoting;

namespace BeltaTix.Utils
{
    public class TallyAmount
    {
        /// <summary>
        /// Plain fields with no checks, so any consistency between rate and the two amounts rests
        /// with whoever fills them.
        /// </summary>
        public string ForeignCurrency { get; set; }
        public decimal Rate { get; set; }
        public decimal BaseCurrencyAmount { get; set; }
        public decimal ForeignCurrencyAmount { get; set; }
    }
}
