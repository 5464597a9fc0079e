/*
 * Holds a Settings row: a string Key and Value pair, identified by its own Guid Id.
 */
using OrchidDALBase;
using System;
namespace PriroLio.Models
{
    [ModelAttributes(Key = "Id", TableName = "Settings")]
    public class Settings
    {
        public Guid Id { get; set; }
        public string Key { get; set; }
        public string Value { get; set; }
    }
}
