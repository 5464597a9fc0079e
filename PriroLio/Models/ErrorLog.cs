using OrchidDALBase;
using System;

namespace PriroLio.Models
{
    /// <summary>
    /// The property is API while the queries select Api. Dapper matches column names to properties
    /// case-insensitively.
    /// </summary>
    [ModelAttributes(Key = "Id", TableName = "ErrorLog")]
    public class ErrorLog
    {
        #region Properties
        public Guid Id { get; set; }
        public string API { get; set; }
        public string Message { get; set; }
        public DateTime TimeStamp { get; set; }

        #endregion
    }
}
