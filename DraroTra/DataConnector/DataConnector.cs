/*
 * Exposes the session's Tally server database type as the connection type.
 */
using DraroTra.Common;
using OrchidDALBase;

namespace DraroTra.DataConnector
{
    public static class DataConnector
    {
        public static ConnectionType ConnectionType => Session.TallyServerDatabaseType;
    }
}
