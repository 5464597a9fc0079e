/*
 * Data shapes for a customer payment: a payment header held as strings, its list of bill
 * references, and a confirmation record with a success flag and a message. Amounts and dates are
 * strings here, as in the order classes.
 */
namespace DraroTra.API
{
    using System.Collections.Generic;

    public class customerPayment
    {
        public string paymentId { get; set; }

        public string companyId { get; set; }

        public string customerId { get; set; }

        public string customerName { get; set; }

        public string paymentDate { get; set; }

        public string cashName { get; set;  }

        public string amount { get; set; }

        public string paymentType { get; set; }

        public string paymentReference { get; set; }

        public string referenceDate { get; set; }

        public string narration { get; set; }

        /// <summary>
        /// This is a public field that the constructor sets to an empty list, so it is not null
        /// right after construction.
        /// </summary>
        public List<billReferences> billReferencesList;

        public customerPayment()
        {
            billReferencesList = new List<billReferences>();
        }
    }

    public class billReferences
    {
        public string billReferenceNo { get; set; }
        public string billRerenceAmount { get; set; }

    }

    public class customerPaymentPostingConfirmation
    {
        public string elmerenPaymentId { get; set; }
        public string companyId { get; set; }
        public bool isSuccess { get; set; }
        public string message { get; set; }
    }
}
