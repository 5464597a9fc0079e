using OrchidDALBase;
using System;

namespace PriroLio.Models
{
    /// <summary>
    /// Only Id is public. Token is private.
    /// </summary>
    [ModelAttributes(Key = "Id", TableName = "RefreshTokenApi")]
    public class RefreshTokenApi
    {
        #region Properties

        public Guid Id { get; set; }
        private string Token { get; set; }

        #endregion
    }
}
