/*
 * Declares the SalesInvoice repository contract as IRepository of SalesInvoice plus IDisposable,
 * adding no members.
 */
using PriroLio.Models;
using OrchidDALBase;
using System;

namespace PriroLio.BusinessRepository.Interface
{
    public interface ISalesInvoiceRepository : IRepository<SalesInvoice>, IDisposable
    {
    }
}
