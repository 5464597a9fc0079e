using DraroTra.Common;
using OrchidDALBase;
using PriroLio.UnitOfWork;
using System.Linq;

namespace GarveNex.Utils
{
    /// <summary>
    /// Copies the Tally address from the IP and PORT settings into Session, with the dashboard's
    /// defaults (localhost, 9000), for screens that reach Tally before anything else has set it.
    /// </summary>
    public static class TallyAddress
    {
        public static void ReadIntoSession()
        {
            using (var uow = new UnitOfWork(Session.ConnectionString, ConnectionType.SQLite))
            {
                var settings = uow.Settings.GetList().ToList();
                Session.TallyIp = settings.Where(x => x.Key.ToUpper() == "IP").FirstOrDefault()?.Value ?? "localhost";
                Session.TallyPort = settings.Where(x => x.Key.ToUpper() == "PORT").FirstOrDefault()?.Value ?? "9000";
            }
        }
    }
}
