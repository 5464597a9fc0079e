/*
 * Ties ApiCall to the generic Repository base and adds nothing else; the constructor only forwards
 * the connection string and connection type.
 */
using PriroLio.BusinessRepository.Interface;
using PriroLio.Models;
using Dapper;
using OrchidDALBase;

namespace PriroLio.BusinessRepository.Class
{
    public class ApiCallRepository : Repository<ApiCall>, IApiCallRepository
    {
        public ApiCallRepository(string connectionString, ConnectionType connectionType) : base(connectionString, connectionType)
        {
        }
    }
}
