/*
 * Holds one SalesInvoiceItemLines row: an item's name, ledger, quantity, pricing, tax rate and HSN
 * code. It is linked to an invoice and company only through plain string identifiers.
 */
using OrchidDALBase;
using System;

namespace PriroLio.Models
{
    [ModelAttributes(Key = "Id", TableName = "SalesInvoiceItemLines")]
    public class SalesInvoiceItemLines
    {
        public Guid Id { get; set; }
        public string ItemId { get; set; }
        public string InvoiceId { get; set; }
        public string CompanyId { get; set; }

        public string ItemName { get; set; }
        public string LedgerName { get; set; }
        public decimal Qty { get; set; }
        public decimal Rate { get; set; }
        public decimal Discount { get; set; }
        /// <summary>
        /// Amount is stored as supplied; nothing here derives it from Qty, Rate and Discount.
        /// </summary>
        public decimal Amount { get; set; }
        public decimal TaxRate { get; set; }
        public bool IsDeleted { get; set; }
        public string HsnCode { get; set; }
    }
}
