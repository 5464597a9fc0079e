using OrchidDALBase;
using System;

namespace PriroLio.Models
{
    /// <summary>
    /// Ledger master row. It has no posting or retry fields, unlike Customers.
    /// </summary>
    [ModelAttributes(Key = "Id", TableName = "Ledgers")]
    public class Ledgers
    {
        #region Properties

        public Guid Id { get; set; }
        public int MasterId { get; set; }
        public int AlterId { get; set; }
        public string LedgerId { get; set; }
        public string CompanyId { get; set; }
        public string LedgerName { get; set; }
        public string LedgerGroup { get; set; }
        public string KeyContactPerson { get; set; }
        public string Email { get; set; }
        public string Mobile { get; set; }
        public string Pan { get; set; }
        public string Address1 { get; set; }
        public string Address2 { get; set; }
        public string Address3 { get; set; }
        public string State { get; set; }
        public string PinCode { get; set; }
        public string GstNo { get; set; }
        /// <summary>
        /// Decimal keeps the credit limit exact.
        /// </summary>
        public decimal CreditLimit { get; set; }
        public string Guid { get; set; }

        #endregion
    }
}
