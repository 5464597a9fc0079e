/*
 * Ties CustomerPostedPayment to the generic Repository base and adds no members; the constructor
 * only forwards the connection string and connection type.
 */
using PriroLio.BusinessRepository.Interface;
using PriroLio.Models;
using Dapper;
using OrchidDALBase;

namespace PriroLio.BusinessRepository.Class
{
    public class CustomerPostedPaymentRepository : Repository<CustomerPostedPayment>, ICustomerPostedPaymentRepository
    {
        public CustomerPostedPaymentRepository(string connectionString, ConnectionType connectionType) : base(connectionString, connectionType)
        {
        }
    }
}
