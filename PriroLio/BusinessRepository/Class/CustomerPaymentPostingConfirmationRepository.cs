/*
 * Extends the generic repository for CustomerPaymentPostingConfirmation with one read method. That
 * method runs SQL built by QueryHelper and maps the result rows onto
 * CustomerPaymentPostingViewModel instead of the table model.
 */
using PriroLio.BusinessRepository.Interface;
using PriroLio.Models;
using PriroLio.Models.ViewModels;
using PriroLio.QueryHelperMethods;
using Dapper;
using OrchidDALBase;
using System.Collections.Generic;

namespace PriroLio.BusinessRepository.Class
{
    public class CustomerPaymentPostingConfirmationRepository : Repository<CustomerPaymentPostingConfirmation>, ICustomerPaymentPostingConfirmationRepository
    {
        public CustomerPaymentPostingConfirmationRepository(string connectionString, ConnectionType connectionType) : base(connectionString, connectionType)
        {
        }

        public IEnumerable<CustomerPaymentPostingViewModel> GetCustomerPaymentPostingData()
        {
            // The connection goes into the inherited _DbConnection field and is disposed when the
            // block exits. Dapper's Query buffers rows by default, so they are already read when
            // the sequence is returned.
            using (_DbConnection = CreateConnection())
            {
                var query = QueryHelper.GetCustomerPaymentPostingDataQuery();
                // Dapper matches result columns to view-model properties by name, so the query's
                // column aliases must match those property names.
                return _DbConnection.Query<CustomerPaymentPostingViewModel>(query);
            }
        }
    }
}
