using OrchidDALBase;
using System;

namespace PriroLio.Models
{
    /// <summary>
    /// Status of one order as seen in the accounting package. Unlike the other models, RetryCount
    /// here is an int.
    /// </summary>
    [ModelAttributes(Key = "Id", TableName = "OrderStatus")]
    public class OrderStatus
    {
        #region Properties

        public Guid Id { get; set; }
        public string CompanyId { get; set; }
        public string VoucherGuid { get; set; }
        public int AlterId { get; set; }
        public string OrderId { get; set; }
        public string ElmerenOrderId { get; set; }
        public bool IsPosted { get; set; }
        public bool IsDeleted { get; set; }
        /// <summary>
        /// Modified, deleted and cancelled are independent flags, so more than one can be true at
        /// once.
        /// </summary>
        public bool IsModified { get; set; }
        public bool IsCancelled { get; set; }
        public DateTime PostedOn { get; set; }
        public int RetryCount { get; set; }
        public string PostingMessage { get; set; }
        #endregion
    }
}
