/*
 * Contract for the error-log repository: the generic repository members, IDisposable, and two
 * view-model reads for limited and full data.
 */
using PriroLio.Models;
using PriroLio.Models.ViewModels;
using OrchidDALBase;
using System;
using System.Collections.Generic;

namespace PriroLio.BusinessRepository.Interface
{
    public interface IErrorLogRepository : IRepository<ErrorLog>, IDisposable
    {
        IEnumerable<ErrorLogViewModel> GetErrorLogTopData();
        IEnumerable<ErrorLogViewModel> GetErrorLogFullData();
    }
}
