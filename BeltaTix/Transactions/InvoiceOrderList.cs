/*
 * Holds an order reference on an invoice: an order date, an order type and a purchase order
 * number, with no UDF list.
 */
using System;

namespace BeltaTix.Transactions
{
    public class InvoiceOrderList
    {
        /// <summary>
        /// Defaults to DateTime.MinValue when not set.
        /// </summary>
        public DateTime BASICORDERDATE
        {
            get;
            set;
        }
        public string ORDERTYPE
        {
            get;
            set;
        }
        public string BASICPURCHASEORDERNO
        {
            get;
            set;
        }
    }
}
