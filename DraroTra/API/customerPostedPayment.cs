/*
 * Reports whether one payment was posted for a company, with a message.
 */
namespace DraroTra.API
{
    public class customerPostedPayment
    {
        public string elmerenPaymentId { get; set; }
        public string companyId { get; set; }
        public bool isPosted { get; set; }
        public string message { get; set; }

    }
}
