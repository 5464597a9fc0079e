/*
 * Carries the rows returned by both ErrorLog repository reads; it has no ModelAttributes, so it is
 * filled by column-name matching only.
 */
using OrchidDALBase;
using System;
namespace PriroLio.Models.ViewModels
{
    public class ErrorLogViewModel
    {
        public Guid Id { get; set; }
        public string Api { get; set; }
        public string Message { get; set; }
        public DateTime TimeStamp { get; set; }
    }
}
