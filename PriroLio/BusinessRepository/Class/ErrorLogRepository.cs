/*
 * Extends the generic ErrorLog repository with two read methods that differ only in which
 * QueryHelper SQL they run. Both map the rows onto ErrorLogViewModel.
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
    public class ErrorLogRepository : Repository<ErrorLog>, IErrorLogRepository
    {
        public ErrorLogRepository(string connectionString, ConnectionType connectionType) : base(connectionString, connectionType)
        {
        }

        public IEnumerable<ErrorLogViewModel> GetErrorLogTopData()
        {
            // The connection is held in the inherited _DbConnection field and disposed at the end
            // of the block. Dapper buffers by default, so the rows are materialised before that
            // happens.
            using (_DbConnection = CreateConnection())
            {
                // Any row limit or ordering lives in the query text from QueryHelper, not in this
                // method.
                var query = QueryHelper.GetErrorLogTop100DataQuery();
                return _DbConnection.Query<ErrorLogViewModel>(query);
            }
        }

        public IEnumerable<ErrorLogViewModel> GetErrorLogFullData()
        {
            // Same pattern as GetErrorLogTopData; only the query text differs.
            using (_DbConnection = CreateConnection())
            {
                var query = QueryHelper.GetErrorLogFullDataQuery();
                return _DbConnection.Query<ErrorLogViewModel>(query);
            }
        }
    }
}
