/*
 * Holds a delivery-note reference on an invoice: a shipping date and a note string, in
 * Voucher.INVOICEDELNOTESLIST.
 */
using System;

namespace BeltaTix.Transactions
{
    public class InvoiceDelNotes
    {
        /// <summary>
        /// Defaults to DateTime.MinValue when not set.
        /// </summary>
        public System.DateTime BASICSHIPPINGDATE
        {
            get;
            set;
        }
        public string BASICSHIPDELIVERYNOTE
        {
            get;
            set;
        }
    }
}
