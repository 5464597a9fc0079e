using OrchidDALBase;
using System;

namespace PriroLio.Models
{
    /// <summary>
    /// Item master row. The conversion numerator and denominator are kept as strings, not numbers.
    /// </summary>
    [ModelAttributes(Key = "Id", TableName = "Items")]
    public class Items
    {
        #region Properties

        public Guid Id { get; set; }
        public int MasterId { get; set; }
        public int AlterId { get; set; }
        public string ItemId { get; set; }
        public string CompanyId { get; set; }
        public string ItemName { get; set; }
        public string ItemGroup { get; set; }
        public string ItemCategory { get; set; }
        public string PartCode { get; set; }
        public string UnitOfMeasure { get; set; }
        public string AltUnitOfMeasure { get; set; }
        public string ConversionNumerator { get; set; }
        public string ConversionDenominator { get; set; }
        public string Guid { get; set; }
        /// <summary>
        /// Deletion is a flag, as in Customers.
        /// </summary>
        public bool IsDeleted { get; set; }
        public bool IsPosted { get; set; }
        public decimal RetryCount { get; set; }
        public string PostingMessage { get; set; }
        public DateTime PostedOn { get; set; }
        public DateTime ImportedOn { get; set; }
        public string ItemAliasName { get; set; }


        #endregion
    }
}
