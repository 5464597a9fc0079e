using OrchidDALBase;
using System;

namespace PriroLio.Models
{
    /// <summary>
    /// A stored refresh token.
    /// </summary>
    [ModelAttributes(Key = "Id", TableName = "RefreshTokenApi")]
    public class RefreshTokenApi
    {
        #region Properties

        public Guid Id { get; set; }
        public string Token { get; set; }

        #endregion
    }
}
