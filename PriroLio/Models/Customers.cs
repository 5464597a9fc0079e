using OrchidDALBase;
using System;

namespace PriroLio.Models
{
    /// <summary>
    /// Customer master row. MasterId and AlterId are ints carried alongside the string CustomerId.
    /// </summary>
    [ModelAttributes(Key = "Id", TableName = "Customers")]
    public class Customers
    {
        #region Properties

        public Guid Id { get; set; }
        public int MasterId { get; set; }
        public int AlterId { get; set; }
        public string CustomerId { get; set; }
        public string CompanyId { get; set; }
        public string CustomerName { get; set; }
        public string KeyContactPerson { get; set; }
        public string Email { get; set; }
        public string Mobile { get; set; }
        public string Address1 { get; set; }
        public string Address2 { get; set; }
        public string Address3 { get; set; }
        public string State { get; set; }
        public string PinCode { get; set; }
        public decimal CreditLimit { get; set; }
        public string Guid { get; set; }
        public bool IsPosted { get; set; }
        /// <summary>
        /// Deletion is a flag on the row, not a row removal.
        /// </summary>
        public bool IsDeleted { get; set; }
        /// <summary>
        /// Decimal count of posting attempts.
        /// </summary>
        public decimal RetryCount { get; set; }
        public string PostingMessage { get; set; }
        public DateTime PostedOn { get; set; }
        public DateTime ImportedOn { get; set; }
        public string Pan { get; set; }
        public string GstNo { get; set; }
        public string GstRegistrationType { get; set; }

        #endregion
    }
}
