using OrchidDALBase;
using System;

namespace PriroLio.Models
{
    /// <summary>
    /// A received payment waiting to be posted. Both the posting and confirmation states carry
    /// their own date and message.
    /// </summary>
    [ModelAttributes(Key = "Id", TableName = "CustomerPayment")]
    public class CustomerPayment
    {

        #region Properties

        public Guid Id { get; set; }
        public string PaymentId { get; set; }
        public string CompanyId { get; set; }
        public string CustomerId { get; set; }
        public string CustomerName { get; set; }
        public DateTime PaymentDate { get; set; }
        public string CashOrBankName { get; set; }
        /// <summary>
        /// Decimal keeps amounts exact, with no floating-point rounding.
        /// </summary>
        public decimal Amount { get; set; }
        public string PaymentType { get; set; }
        public string PaymentReference { get; set; }
        public DateTime ReferenceDate { get; set; }
        public string Narration { get; set; }
        public string Guid { get; set; }
        public decimal RetryCount { get; set; }
        public DateTime ImportedOn { get; set; }
        public bool IsPosted { get; set; }
        public DateTime PostedOn { get; set; }
        public string PostingMessage { get; set; }
        public bool IsConfirmed { get; set; }
        public string ConfirmedMessage { get; set; }
        public DateTime ConfirmedOn { get; set; }
        public string TallyCompanyId { get; set; }

        #endregion
    }
}
