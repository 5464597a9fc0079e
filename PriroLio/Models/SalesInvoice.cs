/*
 * Holds one SalesInvoice table row as a property bag with no behaviour. It carries the invoice
 * header: identifiers, buyer and ship-to party details, terms and narration, and a status group of
 * posted, deleted and cancelled flags with retry, message and timestamps.
 */
using OrchidDALBase;
using System;
namespace PriroLio.Models
{
    /// <summary>
    /// The attribute gives Id as the key property and SalesInvoice as the table name for the
    /// OrchidDALBase layer.
    /// </summary>
    [ModelAttributes(Key = "Id", TableName = "SalesInvoice")]
    public class SalesInvoice
    {
        public Guid Id { get; set; }
        public int MasterId { get; set; }
        public int AlterId { get; set; }
        public string SalesInvoiceId { get; set; }
        public string ElmerenOrderId { get; set; }
        public string TransactionType { get; set; }

        public string OriginalInvoiceNo { get; set; }
        public string CompanyId { get; set; }
        /// <summary>
        /// All dates here are non-nullable DateTime, so an unset one reads as DateTime.MinValue
        /// rather than null.
        /// </summary>
        public DateTime OriginalInvoiceDate { get; set; }
        public string VoucherType { get; set; }

        public string SalesInvoiceNo { get; set; }
        public DateTime SalesInvoiceDate { get; set; }
        public string CustomerId { get; set; }
        public string BuyerCustomerName { get; set; }
        public string BuyerAddress1 { get; set; }
        public string BuyerAddress2 { get; set; }
        public string BuyerAddress3 { get; set; }
        public string BuyerState { get; set; }
        public string BuyerGstin { get; set; }

        public string ShipToCustomerName { get; set; }
        public string ShipToAddress1 { get; set; }
        public string ShipToAddress2 { get; set; }
        public string ShipToAddress3 { get; set; }
        public string ShipToState { get; set; }
        public string ShipToGstin { get; set; }

        public string PaymentTerms { get; set; }
        public string Narration { get; set; }

        /// <summary>
        /// IsPosted, RetryCount, PostingMessage and PostedOn form the same status group that Stock
        /// and CustomerPaymentPostingViewModel carry.
        /// </summary>
        public bool IsPosted { get; set; }
        public bool IsDeleted { get; set; }
        public bool IsCancelled { get; set; }
        /// <summary>
        /// RetryCount is a decimal, not an integer type, so any code that counts with it works in
        /// decimal arithmetic.
        /// </summary>
        public decimal RetryCount { get; set; }
        public string PostingMessage { get; set; }
        public DateTime PostedOn { get; set; }

        public DateTime ImportedOn { get; set; }
    }
}
