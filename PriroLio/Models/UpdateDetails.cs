/*
 * Holds an UpdateDetails row recording a single LastUpdateTime value under a Guid Id.
 */
using OrchidDALBase;
using System;
namespace PriroLio.Models
{
    [ModelAttributes(Key = "Id", TableName = "UpdateDetails")]
    public class UpdateDetails
    {
        public Guid Id { get; set; }
        public DateTime LastUpdateTime { get; set; }
    }
}
