/*
 * Holds one tax-or-charge line: ledger, tax type, percentage rate and amount. It is tied to an
 * invoice and company by string identifiers.
 */
using OrchidDALBase;
using System;

namespace PriroLio.Models
{
    [ModelAttributes(Key = "Id", TableName = "TaxAndChargesLines")]
    public class TaxAndChargesLines
    {
        public Guid Id { get; set; }
        public string SalesInvoiceId { get; set; }
        public string CompanyId { get; set; }

        public string LedgerName { get; set; }
        public string TaxType { get; set; }
        public decimal PercentageRate { get; set; }
        /// <summary>
        /// Amount is stored independently; it is not computed here from PercentageRate.
        /// </summary>
        public decimal Amount { get; set; }
        public bool IsDeleted { get; set; }
    }
}
