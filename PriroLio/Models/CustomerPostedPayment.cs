using OrchidDALBase;
using System;

namespace PriroLio.Models
{
    /// <summary>
    /// Marks a field-sales payment as posted. RetryCount is a decimal here, as in the other models.
    /// </summary>
    [ModelAttributes(Key = "Id", TableName = "CustomerPostedPayment")]
    public class CustomerPostedPayment
    {
        #region Properties

        public Guid Id { get; set; }
        public string ElmerenPaymentId { get; set; }
        public string CompanyId { get; set; }
        public string Message { get; set; }
        public bool IsPosted { get; set; }
        public decimal RetryCount { get; set; }
        public string PostingMessage { get; set; }
        public DateTime PostedOn { get; set; }
        public DateTime ImportedOn { get; set; }

        #endregion
    }
}
