/*
 * Declares the Settings repository contract as IRepository of Settings plus IDisposable, adding no
 * members.
 */
using PriroLio.Models;
using OrchidDALBase;
using System;

namespace PriroLio.BusinessRepository.Interface
{
    public interface ISettingsRepository : IRepository<Settings>, IDisposable
    {
    }
}
