/*
 * Holds one SyncStatus row, a string key and value plus an error-status string, identified by a
 * Guid Id.
 */
using OrchidDALBase;
using System;

namespace PriroLio.Models
{
    [ModelAttributes(Key = "Id", TableName = "SyncStatus")]
    public class SyncStatus
    {
        public Guid Id { get; set; }
        public string LedgerKey { get; set; }
        public string LedgerValue { get; set; }
        public string LedgerErrorStatus { get; set; }
    }
}
