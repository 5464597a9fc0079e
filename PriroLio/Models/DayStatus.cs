using OrchidDALBase;
using System;

namespace PriroLio.Models
{
    /// <summary>
    /// One status row per company and status type, with separate flags for each reporting
    /// destination.
    /// </summary>
    [ModelAttributes(Key = "Id", TableName = "DayStatus")]
    public class DayStatus
    {
        #region Properties

        public Guid Id { get; set; }
        public DateTime TimeStamp { get; set; }
        public string CompanyId { get; set; }
        public string CompanyName { get; set; }
        public string StatusType { get; set; }
        public string Message { get; set; }
        public bool IsPostedToNewRelic { get; set; }
        public bool IsPostedToElmeRen { get; set; }
        public int SuccessCount { get; set; }

        #endregion
    }
}
