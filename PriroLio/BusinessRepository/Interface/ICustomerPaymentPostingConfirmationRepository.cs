/*
 * Contract for the payment-posting-confirmation repository: the generic repository members,
 * IDisposable, and one method returning posting view-model rows.
 */
using PriroLio.Models;
using PriroLio.Models.ViewModels;
using OrchidDALBase;
using System;
using System.Collections.Generic;

namespace PriroLio.BusinessRepository.Interface
{
    public interface ICustomerPaymentPostingConfirmationRepository : IRepository<CustomerPaymentPostingConfirmation>, IDisposable
    {
        IEnumerable<CustomerPaymentPostingViewModel> GetCustomerPaymentPostingData();
    }
}
