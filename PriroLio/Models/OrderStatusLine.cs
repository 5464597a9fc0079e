using OrchidDALBase;
using System;


namespace PriroLio.Models
{
    /// <summary>
    /// Line of an order status, linked to its parent by the string OrderStatusId.
    /// </summary>
    [ModelAttributes(Key = "Id", TableName = "OrderStatusLine")]
    public class OrderStatusLine
    {
        #region Properties

        public Guid Id { get; set; }
        public string OrderStatusId { get; set; }
        public string ItemName { get; set; }
        public string ItemId { get; set; }
        public decimal Qty { get; set; }
        /// <summary>
        /// Short-closed quantity is kept apart from the ordered Qty.
        /// </summary>
        public decimal ShortCloseQty { get; set; }
        public DateTime ShortCloseDate { get; set; }
        public string ShortCloseReason { get; set; }
        public string UnitOfMeasure { get; set; }

        #endregion
    }
}
