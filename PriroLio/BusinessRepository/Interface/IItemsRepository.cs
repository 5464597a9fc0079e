/*
 * Declares the Items repository contract as IRepository of Items plus IDisposable, adding no
 * members.
 */
using PriroLio.Models;
using OrchidDALBase;
using System;

namespace PriroLio.BusinessRepository.Interface
{
    public interface IItemsRepository : IRepository<Items>, IDisposable
    {
    }
}
