/*
 * Checks that DatabaseSetup.CreateOrUpdate, run through ProgramFixture.FirstStart on a deleted
 * database file, builds the schema, seeds the settings and the login, and fills Session. It then
 * checks that running the setup again on the existing file changes none of these.
 */
using System.Data.SQLite;
using System.Linq;
using Dapper;
using DraroTra.Common;
using DraroTra.Helpers;
using GarveNex.DAL;
using OrchidDALBase;
using PriroLio.UnitOfWork;
using Xunit;

namespace ConnectorTests
{
    [Collection("Program")]
    public class ProgramStartTests
    {
        [Fact]
        public void FirstStartCreatesEveryTableAndTheRowsTheSyncNeedsAndALaterStartKeepsThem()
        {
            ProgramFixture.FirstStart();

            Assert.NotEmpty(Session.ConnectionString);
            Assert.Equal(UnitOfWork.GetConnectionString(), Session.ConnectionString);
            Assert.Equal(TextMessageHelper.ApplicationVersionNumber, Session.VersionNo);
            using (var connection = new SQLiteConnection(Session.ConnectionString))
            {
                // Counts every table in sqlite_master, so a migration that adds or drops a table
                // must update the 27. DbVersion is expected to hold 1 as its highest version.
                Assert.Equal(27, connection.ExecuteScalar<int>("SELECT count(*) FROM sqlite_master WHERE type = 'table'"));
                Assert.Equal(1, connection.ExecuteScalar<int>("SELECT Max(VersionNo) FROM DbVersion"));
            }
            using (var uow = new UnitOfWork(Session.ConnectionString, ConnectionType.SQLite))
            {
                var keys = uow.Settings.GetList().Select(x => x.Key).ToList();
                Assert.Contains(TextMessageHelper.Process_Customer_Time, keys);
                Assert.Contains(TextMessageHelper.Process_Item_Time, keys);
                Assert.Contains("PRODUCT_FILTER", keys);
                var login = Assert.Single(uow.Login.GetList());
                // The login is edited before the second setup run, so a run that re-seeded rows
                // would show up as a lost user name or a second Login row.
                login.UserName = "someone";
                uow.Login.Update(login);

                DatabaseSetup.CreateOrUpdate();

                Assert.Equal(keys.Count, uow.Settings.GetList().Count());
                Assert.Equal("someone", Assert.Single(uow.Login.GetList()).UserName);
            }
        }
    }
}
