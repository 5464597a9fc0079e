/*
 * Carries the rows that GetCustomerPaymentPostingData returns. It has no ModelAttributes, so it
 * maps query results only by column names, not to a table.
 */
using OrchidDALBase;
using System;

namespace PriroLio.Models.ViewModels
{
    public class CustomerPaymentPostingViewModel
    {
        public Guid Id { get; set; }
        public string CompanyName { get; set; }
        public bool IsOptional { get; set; }
        public bool IsSuccess { get; set; }
        public bool IsPosted { get; set; }
        /// <summary>
        /// Non-nullable, so a NULL or absent column leaves it at DateTime.MinValue.
        /// </summary>
        public DateTime PostedOn { get; set; }
        public string PostingMessage { get; set; }
        public decimal RetryCount { get; set; }
    }
}
