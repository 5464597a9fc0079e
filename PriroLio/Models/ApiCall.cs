using OrchidDALBase;
using System;

namespace PriroLio.Models
{
    /// <summary>
    /// Key and TableName tell the data layer which column is the primary key and which table the
    /// class maps to.
    /// </summary>
    [ModelAttributes(Key = "Id", TableName = "ApiCall")]
    public class ApiCall
    {
        #region Properties

        public Guid Id { get; set; }
        public DateTime TimeStamp { get; set; }
        public string Api { get; set; }
        public string Url { get; set; }
        public string Request { get; set; }
        public string ResponseCode { get; set; }
        public string Response { get; set; }

        #endregion
    }
}
