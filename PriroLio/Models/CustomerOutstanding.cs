using OrchidDALBase;
using System;

namespace PriroLio.Models
{
    /// <summary>
    /// Outstanding balance for one customer and company at the given Timestamp.
    /// </summary>
    [ModelAttributes(Key = "Id", TableName = "CustomerOutstanding")]
    public class CustomerOutstanding
    {
        #region Properties

        public Guid Id { get; set; }
        public DateTime Timestamp { get; set; }
        public string CompanyId { get; set; }
        public string CustomerId { get; set; }
        public decimal OutstandingAmount { get; set; }
        public string Guid { get; set; }
        public bool IsPosted { get; set; }
        public decimal RetryCount { get; set; }
        public string PostingMessage { get; set; }
        public DateTime PostedOn { get; set; }
        public DateTime ImportedOn { get; set; }

        #endregion
    }
}
