using OrchidDALBase;
using System;

namespace PriroLio.Models
{
    /// <summary>
    /// Stored session details for the signed-in user, including the token and the time of the last
    /// log upload.
    /// </summary>
    [ModelAttributes(Key = "Id", TableName = "Login")]
    public class Login
    {
        #region Properties

        public Guid Id { get; set; }
        public string UserName { get; set; }
        public string Device { get; set; }
        public string Token { get; set; }
        public DateTime LastDateTimeForLogs { get; set; }
        public string MachineName { get; set; }
        /// <summary>
        /// Non-nullable, so a never-set date reads as DateTime.MinValue.
        /// </summary>
        public DateTime GetTokenLastDate { get; set; }
        public bool IsDefaultSync { get; set; }

        #endregion
    }
}
