/*
 * Ties CustomerOrderItemLines to the generic Repository base and adds no members; the constructor
 * only forwards the connection string and connection type.
 */
using PriroLio.BusinessRepository.Interface;
using PriroLio.Models;
using Dapper;
using OrchidDALBase;

namespace PriroLio.BusinessRepository.Class
{
    public class CustomerOrderItemLinesRepository : Repository<CustomerOrderItemLines>, ICustomerOrderItemLinesRepository
    {
        public CustomerOrderItemLinesRepository(string connectionString, ConnectionType connectionType) : base(connectionString, connectionType)
        {
        }
    }
}
