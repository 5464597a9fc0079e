using OrchidDALBase;
using System;

namespace PriroLio.Models
{
    /// <summary>
    /// One bill reference tied to a payment through CustomerPaymentId, which is stored as a string.
    /// </summary>
    [ModelAttributes(Key = "Id", TableName = "BillReferences")]
    public class BillReferences
    {
        #region Properties

        public Guid Id { get; set; }
        public string CompanyId { get; set; }
        public string CustomerPaymentId { get; set; }
        public string BillReferenceNo { get; set; }
        public decimal BillReferenceAmount { get; set; }

        #endregion
    }
}
