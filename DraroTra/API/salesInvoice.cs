/*
 * Holds the shape of one sales invoice: header fields for the voucher, the buyer, the ship-to
 * party and the cancel and delete flags, plus two lists, one of item lines and one of tax and
 * charge lines. The constructor creates both lists, so a new invoice starts with empty, non-null
 * collections that callers can add to directly.
 */
using System;
using System.Collections.Generic;

namespace DraroTra.API
{
    public class salesInvoice
    {
        public string salesInvoiceId { get; set; }
        public string elmerenOrderId { get; set; }
        public string transactionType { get; set; }
        public string originalInvoiceNo { get; set; }

        public string companyId { get; set; }

        /// <summary>
        /// DateTime is a value type, so an unset date holds DateTime.MinValue rather than null.
        /// </summary>
        public DateTime originalInvoiceDate { get; set; }
        public string voucherType { get; set; }
        public string salesInvoiceNo { get; set; }
        public DateTime salesInvoiceDate { get; set; }
        public string customerId { get; set; }
        public string buyerCustomerName { get; set; }
        public string buyerAddress1 { get; set; }
        public string buyerAddress2 { get; set; }
        public string buyerAddress3 { get; set; }
        public string buyerState { get; set; }
        public string buyerGstin { get; set; }
        public string shipToCustomerName { get; set; }
        public string shipToAddress1 { get; set; }
        public string shipToAddress2 { get; set; }
        public string shipToAddress3 { get; set; }
        public string shipToState { get; set; }
        public string shipToGstin { get; set; }
        public string paymentTerms { get; set; }
        public string narration { get; set; }
        public bool isCancelled { get; set; }
        public bool isDeleted { get; set; }

        /// <summary>
        /// These are public fields rather than properties, so they can be replaced or set to null
        /// after the constructor has filled them.
        /// </summary>
        public List<salesInvoiceitemLines> salesInvoiceLinesItemList;

        public List<taxesAndChargesLines> taxesAndChargesLinesList;

        public salesInvoice()
        {
            salesInvoiceLinesItemList = new List<salesInvoiceitemLines>();
            taxesAndChargesLinesList = new List<taxesAndChargesLines>();
        }
    }

    /// <summary>
    /// One item line of an invoice as sent to the cloud.
    /// </summary>
    public class salesInvoiceitemLines
    {
        public string itemId { get; set; }
        public string itemName { get; set; }
        public string ledgerName { get; set; }
        /// <summary>
        /// Quantity, rate, amount and discount are stored independently; nothing here checks that
        /// amount equals qty times rate, so qty 2 at rate 50 with amount 90 is kept as given.
        /// </summary>
        public decimal qty { get; set; }
        public decimal rate { get; set; }
        public decimal amount { get; set; }
        public decimal discount { get; set; }
        public decimal taxRate { get; set; }
        public string hsnCode { get; set; }
    }

    public class taxesAndChargesLines
    {
        public string ledgerName { get; set; }
        public string taxType { get; set; }
        /// <summary>
        /// The rate and the amount are both held as given, and neither is derived from the other
        /// here.
        /// </summary>
        public decimal percentageRate { get; set; }
        public decimal amount { get; set; }
    }
}
