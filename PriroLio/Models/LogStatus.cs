using OrchidDALBase;
using System;


namespace PriroLio.Models
{
    /// <summary>
    /// Key/value store. Nothing in this class enforces unique keys.
    /// </summary>
    [ModelAttributes(Key = "Id", TableName = "LogStatus")]
    public class LogStatus
    {
        #region Properties

        public Guid Id { get; set; }
        public string Key { get; set; }
        public string Value { get; set; }

        #endregion
    }
}
