/*
 * Holds one Stock row: a company's item quantity and amount in a godown at a timestamp. It also
 * carries the same posting status fields as SalesInvoice.
 */
using OrchidDALBase;
using System;

namespace PriroLio.Models
{
    /// <summary>
    /// The Key in this attribute names the Id property, not the Key string property below.
    /// </summary>
    [ModelAttributes(Key = "Id", TableName = "Stock")]
    public class Stock
    {
        public Guid Id { get; set; }
        public DateTime Timestamp { get; set; }

        public string CompanyId { get; set; }
        public string ItemId { get; set; }
        public string Godown { get; set; }
        public decimal Qty { get; set; }
        public decimal Amount { get; set; }
        /// <summary>
        /// IsDeleted marks the row as deleted while it remains stored.
        /// </summary>
        public bool IsDeleted { get; set; }

        public bool IsPosted { get; set; }
        public decimal RetryCount { get; set; }
        public string PostingMessage { get; set; }
        public DateTime PostedOn { get; set; }
        public DateTime ImportedOn { get; set; }
    }
}
