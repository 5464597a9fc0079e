using OrchidDALBase;
using System;

namespace PriroLio.Models
{
    /// <summary>
    /// The Guid string is a separate column from the Id key, and other tables join on it. The
    /// boolean flags switch each sync area on or off.
    /// </summary>
    [ModelAttributes(Key = "Id", TableName = "Company")]
    public class Company
    {
        #region Properties

        public Guid Id { get; set; }
        public string CompanyName { get; set; }
        public bool IsActive { get; set; }
        public string Guid { get; set; }
        public bool IsPosted { get; set; }
        /// <summary>
        /// Stored as a decimal even though it counts retries.
        /// </summary>
        public decimal RetryCount { get; set; }
        public string PostingMessage { get; set; }
        public DateTime PostedOn { get; set; }
        public DateTime ImportedOn { get; set; }
        public bool ProductMaster { get; set; }
        public bool CustomerMaster { get; set; }
        public bool CustomerInvoice { get; set; }
        public bool CustomerOrder { get; set; }
        public bool CustomerPayment { get; set; }
        public bool CustomerOutstanding { get; set; }
        public bool Stock { get; set; }
        public bool OrderStatus { get; set; }
        public bool SalesOrderDeletionChceking { get; set; }
        /// <summary>
        /// Non-nullable, so an unset value reads as DateTime.MinValue.
        /// </summary>
        public DateTime LastSyncCustomerOutStanding { get; set; }
        public DateTime LastSyncStock { get; set; }

        #endregion
    
    }
}
