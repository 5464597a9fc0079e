/*
 * Item master record for one company: names, group, category, part code and units of measure.
 */
namespace DraroTra.API
{
    public class items
    {
        public string itemId { get; set;  }

        public string companyId { get; set; }

        public string itemName { get; set; }

        public string itemAliasName { get; set; }

        public string itemGroup { get; set; }

        public string itemCategory { get; set; }

        public string partCode { get; set; }

        public string unitOfMeasure { get; set; }

        public string altUnitOfMeasure { get; set; }

        /// <summary>
        /// The numerator and denominator between the two units are kept as strings, not numbers.
        /// </summary>
        public string conversionNumerator { get; set; }

        public string conversionDenominator { get; set; }
    }
}
