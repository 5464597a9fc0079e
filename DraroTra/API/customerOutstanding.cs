/*
 * Records a customer's outstanding amount for a company as a decimal, with its timestamp.
 */
namespace DraroTra.API
{
    using System;

    public class customerOutstanding
    {
        public DateTime timestamp { get; set; }

        public string companyId { get; set; }

        public string customerId { get; set; }

        public decimal outstandingAmount { get; set; }
    }
}
