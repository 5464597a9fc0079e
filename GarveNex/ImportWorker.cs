/*
 * Drives the periodic background sync. Worker_DoWork calls RunOnce in a loop and waits the
 * interval it returns, checking for cancellation every second. Each pass loads settings, the Login
 * row and the active companies from SQLite into Session. Once a token exists, it refreshes the
 * token, adds missing status rows, syncs and posts data, then posts the day's status rows, in that
 * order. Separately, CheckForApplicationUpdate starts an external updater, IsInternetPresent
 * probes the base URL, and PostLogs uploads new log records, keeping the newest timestamp it has
 * sent in the Login row.
 */
using DraroTra.API;
using DraroTra.Common;
using DraroTra.Helpers;
using DraroTra.Utils;
using GarveNex.Utils;
using NLog;
using OrchidDALBase;
using PriroLio.Models;
using PriroLio.UnitOfWork;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Windows.Forms;
using System.Xml;

namespace GarveNex
{
    /// <summary>
    /// The background worker: on the FREQUENCY/RANGE interval it refreshes the token, syncs the active companies from
    /// Tally and the cloud, posts the database rows to the cloud and posts the day's status rows.
    /// </summary>
    public static class ImportWorker
    {
        /// <summary>
        /// _updateLogger is written only by the update check.
        /// </summary>
        private static Logger _logger = LogManager.GetLogger("AppLog");
        private static Logger _updateLogger = LogManager.GetLogger("UpdateLog");
        /// <summary>
        /// ReadLogRecords uses both this pattern and its length, 23 characters, to recognise the
        /// first line of a record.
        /// </summary>
        private const string LogRecordDateFormat = "yyyy-MM-dd HH:mm:ss.fff";

        public static BackgroundWorker Worker { get; set; }

        /// <summary>The update feed; App.config's UpdateFeedUrl points it elsewhere.</summary>
        public static string UpdateFeedUrl { get; set; } = TextMessageHelper.ElmerenXMLUrl;

        /// <summary>The status types that get one DayStatus row per company and day.</summary>
        private static readonly string[] DayStatusTypes =
        {
            TextMessageHelper.TallyOpen, TextMessageHelper.CompanyOpen, TextMessageHelper.EducationMode,
            TextMessageHelper.CustomerSync, TextMessageHelper.CustomerPost, TextMessageHelper.ItemSync, TextMessageHelper.ItemPost,
            TextMessageHelper.SalesInvoiceSync, TextMessageHelper.SalesInvoicePost, TextMessageHelper.OutStandingSync,
            TextMessageHelper.OutStandingPost, TextMessageHelper.StockSync, TextMessageHelper.StockPost,
            TextMessageHelper.CustomerOrderSync, TextMessageHelper.CustomerOrderPost, TextMessageHelper.CustomerPaymentSync,
            TextMessageHelper.CustomerPaymentPost, TextMessageHelper.UserTokenStatus, TextMessageHelper.NoOfCompanies,
            TextMessageHelper.BackgroundSyncFrequency, TextMessageHelper.ConnectorStatus,
        };

        /// <summary>
        /// The first pass runs at once; the wait after each pass is split into one-second sleeps,
        /// so a cancel request ends the loop within about a second instead of after the full
        /// interval.
        /// </summary>
        public static void Worker_DoWork(object sender, DoWorkEventArgs e)
        {
            var worker = (BackgroundWorker)sender;
            while (!worker.CancellationPending)
            {
                var interval = RunOnce();
                // The deadline is taken from the clock, so sleeps that run long do not stretch the
                // wait beyond the interval by more than one sleep.
                var until = DateTime.Now + interval;
                while (DateTime.Now < until && !worker.CancellationPending)
                    Thread.Sleep(1000);
            }
            // The loop only exits on a cancel request, so the work is always reported as
            // cancelled.
            e.Cancel = true;
        }

        /// <summary>
        /// One pass of the worker; returns the time to wait before the next one.
        /// </summary>
        public static TimeSpan RunOnce()
        {
            // Five minutes is returned when an exception is thrown before the settings have set
            // the interval.
            var interval = TimeSpan.FromMinutes(5);
            try
            {
                List<Company> activeCompanies;
                TallyAddress.ReadIntoSession();
                using (var uow = new UnitOfWork(Session.ConnectionString, ConnectionType.SQLite))
                {
                    var settings = uow.Settings.GetList().ToList();
                    // Keys are upper-cased before comparing, so a stored "Frequency" matches
                    // "FREQUENCY". The first match wins, and a missing key or a null value falls
                    // back to the default.
                    string Setting(string key, string defaultValue) => settings.FirstOrDefault(x => x.Key.ToUpper() == key)?.Value ?? defaultValue;
                    // A value that is not a number, or is zero or negative, becomes 5: "0" gives 5
                    // and "12" gives 12.
                    Session.SyncFrequency = int.TryParse(Setting("FREQUENCY", "5"), out var frequency) && frequency > 0 ? frequency : 5;
                    // Only the exact text "Hours" switches the unit: FREQUENCY 2 with RANGE
                    // "Hours" waits 2 hours, while "hours" or any other text waits 2 minutes.
                    interval = Setting("RANGE", "Minutes") == "Hours" ? TimeSpan.FromHours(Session.SyncFrequency) : TimeSpan.FromMinutes(Session.SyncFrequency);

                    // Session is reloaded from the store on every pass, so a sign-in from the
                    // dialog takes effect on the next pass; with no Login row both values become
                    // null.
                    var login = uow.Login.GetList().FirstOrDefault();
                    Session.Token = login?.Token;
                    Session.UserName = login?.UserName;
                    activeCompanies = uow.Company.GetList().Where(x => x.IsActive).ToList();
                }

                // Nothing is synced until a user has signed in.
                if (string.IsNullOrEmpty(Session.Token))
                    return interval;

                _logger.Info("ImportWorker|" + Session.UserName + "|Background sync started^");
                // The token is refreshed before any call that uses it. Status rows must exist
                // before the sync and post steps update them, and PostDayStatus runs last so it
                // sends the updated rows.
                ApiHelper.ReFreshToken();
                AddDayStatusRows(activeCompanies);
                SyncTallyData.AutoSyncData(activeCompanies);
                PostTallyData.AutoPostData(activeCompanies);
                PostDayStatus();
                _logger.Info("ImportWorker|" + Session.UserName + "|Background sync completed^");
            }
            catch (Exception ex)
            {
                // Any failure ends the pass early and is logged, and the loop carries on with
                // whatever interval has been computed so far.
                _logger.Fatal("ImportWorker|" + Session.UserName + "|" + ex + "^");
                _logger.Fatal("ImportWorker|" + Session.UserName + "|^");
            }
            return interval;
        }

        /// <summary>
        /// Adds today's DayStatus rows that are missing: the sync code only updates them.
        /// </summary>
        public static void AddDayStatusRows(IEnumerable<Company> companies)
        {
            using (var uow = new UnitOfWork(Session.ConnectionString, ConnectionType.SQLite))
            {
                // Today is matched by local calendar date, so a row stamped just before midnight
                // does not count and a fresh set is added after midnight.
                var today = uow.DayStatus.GetList().Where(x => x.TimeStamp.Date == DateTime.Now.Date).ToList();
                foreach (var company in companies)
                {
                    // Rows are added only for types with no row for that company today: with 21
                    // types, a company with none gets 21 rows and a company missing one gets that
                    // one.
                    foreach (var statusType in DayStatusTypes.Where(type => !today.Any(x => x.CompanyId == company.Guid && x.StatusType == type)))
                    {
                        uow.DayStatus.Add(new DayStatus
                        {
                            Id = Guid.NewGuid(),
                            TimeStamp = DateTime.Now,
                            CompanyId = company.Guid,
                            CompanyName = company.CompanyName,
                            StatusType = statusType,
                            Message = string.Empty,
                        });
                    }
                }
            }
        }

        /// <summary>
        /// Posts today's status rows to the cloud.
        /// </summary>
        public static bool PostDayStatus()
        {
            List<postTallyStatus> statusList;
            using (var uow = new UnitOfWork(Session.ConnectionString, ConnectionType.SQLite))
            {
                // Each local stamp is treated as local time, converted to UTC and sent as seconds
                // since the Unix epoch, fractions included: a row 90.5 seconds after the epoch is
                // sent as 90.5.
                var epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                statusList = uow.DayStatus.GetList().Where(x => x.TimeStamp.Date == DateTime.Now.Date).Select(x => new postTallyStatus
                {
                    User = Session.UserName,
                    CompanyName = x.CompanyName,
                    StatusType = x.StatusType,
                    Message = x.Message,
                    TimeStamp = (x.TimeStamp.ToUniversalTime() - epoch).TotalSeconds,
                }).ToList();
            }
            // With no rows for today nothing is sent and the result is true; otherwise the result
            // is whatever the API call reports. RunOnce ignores it.
            return statusList.Count == 0 || ApiHelper.PostTallyStatus(statusList);
        }

        /// <summary>
        /// Whether the cloud service answers at all.
        /// </summary>
        public static bool IsInternetPresent()
        {
            try
            {
                var request = (HttpWebRequest)WebRequest.Create(Session.BaseUrl);
                // The request waits at most 10 seconds for an answer.
                request.Timeout = 10000;
                using (request.GetResponse())
                    return true;
            }
            catch (WebException ex)
            {
                // An HTTP error status still means the service answered, so a WebException that
                // carries a response counts as present; a timeout or a name that cannot be
                // resolved has no response and gives false.
                ex.Response?.Close();
                return ex.Response != null;
            }
            catch (Exception ex)
            {
                // Other failures, such as a BaseUrl that is not a valid URI, are logged and give
                // false.
                _logger.Error("ImportWorker|" + Session.UserName + "|" + ex.Message + "^");
                return false;
            }
        }

        /// <summary>
        /// Reads the update feed. With isCheckOnly it only reports whether the feed names a newer version; otherwise
        /// it starts the updater for that version. False when there is no newer version.
        /// </summary>
        public static bool CheckForApplicationUpdate(bool isCheckOnly)
        {
            try
            {
                var feed = new XmlDocument();
                using (var client = new WebClient())
                    feed.LoadXml(client.DownloadString(UpdateFeedUrl));
                // Each XPath takes the first matching element anywhere in the feed; a missing
                // element gives null, and the method then returns false.
                var feedVersion = feed.SelectSingleNode("//version")?.InnerText.Trim();
                var packageUrl = feed.SelectSingleNode("//url")?.InnerText.Trim();
                // Versions compare part by part as numbers, so "1.10" is newer than "1.9" and an
                // equal version gives false; a version string that cannot be parsed throws, and
                // the catch returns false.
                if (string.IsNullOrEmpty(feedVersion) || string.IsNullOrEmpty(packageUrl) ||
                    new Version(feedVersion) <= new Version(TextMessageHelper.ApplicationVersionNumber))
                    return false;
                if (isCheckOnly)
                    return true;

                var user = string.IsNullOrEmpty(Session.UserName) ? "Not logged in" : Session.UserName;
                // The user is quoted so that a name with spaces stays one argument; the package
                // URL and the version are passed unquoted.
                var arguments = packageUrl + " \"" + user + "\" " + TextMessageHelper.UPDATE + " " + feedVersion;
                _updateLogger.Info("ImportWorker|" + Session.UserName + "|Starting the update to version " + feedVersion + "^");
                // The updater is looked for in the application's startup folder; Process.Start
                // does not wait for it to finish.
                Process.Start(Path.Combine(Application.StartupPath, "ElmeRenTallyConnectorUpdate.exe"), arguments);
                return true;
            }
            catch (Exception ex)
            {
                _updateLogger.Error("ImportWorker|" + Session.UserName + "|Update check failed: " + ex.Message + "^");
                return false;
            }
        }

        /// <summary>
        /// Sends the application and API log records newer than the last ones sent. False when the log files are
        /// missing or the posting fails.
        /// </summary>
        public static bool PostLogs()
        {
            // GetFullPath resolves the two parent steps above CommonAppDataPath, which ends in the
            // product and version folders, so Logs sits under the company folder.
            var logFolder = Path.Combine(Path.GetFullPath(Path.Combine(Application.CommonAppDataPath, @"..\..\")), "Logs");
            var logFiles = new Dictionary<string, string> { { "APP", Path.Combine(logFolder, "AppLog.txt") }, { "API", Path.Combine(logFolder, "ApiLog.txt") } };
            // The method goes on if at least one of the two files exists, and each file is read
            // only if it exists.
            if (!logFiles.Values.Any(File.Exists))
                return false;

            using (var uow = new UnitOfWork(Session.ConnectionString, ConnectionType.SQLite))
            {
                var login = uow.Login.GetList().FirstOrDefault();
                if (login == null)
                    return false;

                var records = new List<NewRelicDataPostingHelper>();
                foreach (var logFile in logFiles.Where(x => File.Exists(x.Value)))
                    records.AddRange(ReadLogRecords(logFile.Value, logFile.Key).Where(x => x.TimeStamp > login.LastDateTimeForLogs));
                // When there is nothing new, the result is true and no post is made.
                if (records.Count == 0)
                    return true;
                if (!ApiHelper.PostTextLogsAndDayStatusToNewRelic(records))
                    return false;

                // The stored mark moves only after a successful post, to the newest record across
                // both files; after a failed post it stays put, so the same records are picked up
                // again next time.
                login.LastDateTimeForLogs = records.Max(x => x.TimeStamp);
                uow.Login.Update(login);
                return true;
            }
        }

        /// <summary>
        /// A record is a line "date|LEVEL|source|user|message^" (NLog.config's layout) and the lines after it that do
        /// not start with a date.
        /// </summary>
        private static IEnumerable<NewRelicDataPostingHelper> ReadLogRecords(string file, string typeOfLog)
        {
            // As an iterator, the method opens the file only when the caller enumerates the
            // result; PostLogs does this immediately through AddRange.
            NewRelicDataPostingHelper record = null;
            string text;
            // FileShare.ReadWrite lets the file be read while the logger still has it open for
            // writing.
            using (var stream = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (var reader = new StreamReader(stream))
                text = reader.ReadToEnd();
            // Splitting on '\n' and then trimming '\r' handles both line-ending styles.
            foreach (var line in text.Split('\n').Select(x => x.TrimEnd('\r')))
            {
                // The split stops at 5 parts, so any '|' inside the message stays in the message.
                var parts = line.Split(new[] { '|' }, 5);
                // A line "date|INFO|src|user|text^" fills Functionality "src", UserName "user" and
                // Message "text". A 3-part line "date|INFO|text^" takes the message from part 2
                // and the user from Session, and a 4-part line takes its message from part 2 as
                // well.
                if (parts.Length >= 3 && line.Length >= LogRecordDateFormat.Length &&
                    DateTime.TryParseExact(parts[0], LogRecordDateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out var timeStamp))
                {
                    // A record is returned only when the next one starts, because continuation
                    // lines may still follow it.
                    if (record != null)
                        yield return record;
                    record = new NewRelicDataPostingHelper
                    {
                        TimeStamp = timeStamp,
                        TypeOfLog = typeOfLog,
                        SourceOfLog = "Tally",
                        Functionality = parts.Length == 5 ? parts[2] : string.Empty,
                        UserName = parts.Length == 5 ? parts[3] : Session.UserName,
                        Message = (parts.Length == 5 ? parts[4] : parts[2]).TrimEnd('^'),
                    };
                }
                else if (record != null && line.Length > 0)
                {
                    // Lines that do not start with a date, such as stack-trace lines, are appended
                    // to the current record; empty lines and lines before the first record are
                    // dropped.
                    record.Message += Environment.NewLine + line.TrimEnd('^');
                }
            }
            // The last record has no successor to trigger its return, so it is returned here.
            if (record != null)
                yield return record;
        }
    }
}
