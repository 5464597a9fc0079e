using OrchidDALBase;
using System;

namespace PriroLio.Models
{
    /// <summary>
    /// Result of posting a payment, keyed by the field-sales payment id. The posting query reads
    /// only rows where IsPosted is false.
    /// </summary>
    [ModelAttributes(Key = "Id", TableName = "CustomerPaymentPostingConfirmation")]
    public class CustomerPaymentPostingConfirmation
    {
        #region Properties

        public Guid Id { get; set; }
        public string ElmerenPaymentId { get; set; }
        public string CompanyId { get; set; }
        public string CustomerName { get; set; }
        public string CustomerId { get; set; }
        public bool IsSuccess { get; set; }
        public string Message { get; set; }
        public bool IsPosted { get; set; }
        public bool IsOptional { get; set; }
        public string VoucherNo { get; set; }
        public DateTime VoucherDate { get; set; }
        public decimal RetryCount { get; set; }
        public string PostingMessage { get; set; }
        public DateTime PostedOn { get; set; }
        public DateTime ImportedOn { get; set; }

        #endregion
    }
}
