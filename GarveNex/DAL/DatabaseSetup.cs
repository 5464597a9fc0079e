/*
 * Opens or creates the database file under the common application data folder. When the DbVersion
 * table exists, it reads the recorded schema version from it. It then runs each newer script in
 * version order and records each version right after its script. Only after that are the
 * connection string and version number stored in Session, which AddRequiredRows needs to open its
 * UnitOfWork.
 */
using Dapper;
using DraroTra.Common;
using DraroTra.Helpers;
using OrchidDALBase;
using PriroLio.Models;
using PriroLio.QueryHelperMethods;
using PriroLio.UnitOfWork;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;

namespace GarveNex.DAL
{
    /// <summary>
    /// Creates GarveNex.db where UnitOfWork.GetConnectionString looks for it, runs each schema script newer than
    /// the recorded DbVersion, and adds the rows the sync code reads before anything has written them.
    /// </summary>
    public static class DatabaseSetup
    {
        public static void CreateOrUpdate()
        {
            var folder = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\GarveNex\Database";
            // Does nothing when the folder already exists. SQLite creates a missing file on open
            // but not missing folders.
            Directory.CreateDirectory(folder);
            var file = Path.Combine(folder, "GarveNex.db");

            // A new script is added with the next VersionNo. For example, with version 1 recorded,
            // only a version 2 entry would run.
            var versions = new List<DbVersion>
            {
                new DbVersion { VersionNo = 1, Script = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Database", "GarveNex.sql")) },
            };

            using (var connection = new SQLiteConnection("datasource=" + file))
            {
                connection.Open();
                int current = 0;
                // On a new file the table is missing, so current stays 0 and version 1 runs. A
                // null recorded version also counts as 0.
                if (connection.ExecuteScalar<long>("SELECT count(*) FROM sqlite_master WHERE type = 'table' AND name = 'DbVersion'") > 0)
                    current = connection.ExecuteScalar<int?>(QueryHelper.GetDbVersion()) ?? 0;

                foreach (var version in versions.Where(x => x.VersionNo > current).OrderBy(x => x.VersionNo))
                {
                    connection.Execute(version.Script);
                    // Stamped after its script. If a script throws, its version is not recorded,
                    // so that script runs again on the next start.
                    connection.Execute(QueryHelper.SetDbVersion(version.VersionNo));
                }
            }

            Session.ConnectionString = UnitOfWork.GetConnectionString();
            Session.VersionNo = TextMessageHelper.ApplicationVersionNumber;
            AddRequiredRows();
        }

        private static void AddRequiredRows()
        {
            using (var uow = new UnitOfWork(Session.ConnectionString, ConnectionType.SQLite))
            {
                var settings = uow.Settings.GetList().ToList();
                var defaults = new Dictionary<string, string>
                {
                    { TextMessageHelper.Process_Customer_Time, DateTime.MinValue.ToString("yyyy-MM-dd HH:mm:ss") },
                    { TextMessageHelper.Process_Item_Time, DateTime.MinValue.ToString("yyyy-MM-dd HH:mm:ss") },
                    { TextMessageHelper.Process_Customer_Status, "False" },
                    { TextMessageHelper.Process_Item_Status, "False" },
                    { "IP", "localhost" },
                    { "PORT", "9000" },
                    { "FREQUENCY", "5" },
                    { "RANGE", "Minutes" },
                    { TextMessageHelper.ItemMasterNameString, string.Empty },
                };
                // Only missing keys are inserted, so existing values are kept. For example, a PORT
                // already set to 9001 is left as it is.
                foreach (var setting in defaults.Where(x => !settings.Any(s => s.Key == x.Key)))
                    uow.Settings.Add(new Settings { Id = Guid.NewGuid(), Key = setting.Key, Value = setting.Value });

                // A single placeholder Login row is added, and only when the table is empty.
                if (!uow.Login.GetList().Any())
                    uow.Login.Add(new Login { Id = Guid.NewGuid(), UserName = string.Empty, Device = "tally", Token = string.Empty, MachineName = string.Empty });
            }
        }
    }
}
