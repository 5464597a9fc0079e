using OrchidDALBase;
using System;

namespace PriroLio.Models
{
    /// <summary>
    /// One line of an order, matched to its header by the string OrderId.
    /// </summary>
    [ModelAttributes(Key = "Id", TableName = "CustomerOrderItemLines")]
    public class CustomerOrderItemLines
    {
        #region Properties

        public Guid Id { get; set; }
        public string OrderId { get; set; }
        public string ItemId { get; set; }
        public string ItemName { get; set; }
        public string CompanyId { get; set; }
        public decimal Qty { get; set; }
        public decimal Rate { get; set; }
        /// <summary>
        /// Stored as given. Nothing in this class computes it from Qty times Rate.
        /// </summary>
        public decimal Amount { get; set; }
        public DateTime DueDate { get; set; }
        public string Guid { get; set; }

        #endregion
    }
}
