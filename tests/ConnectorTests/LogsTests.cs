/*
 * Drives the log and sync-status user controls without the main form. Each test rebuilds a
 * signed-in database through MainFormTests.SignedInFirstStart, writes rows through a UnitOfWork,
 * hosts the control in a bare Form, and pumps Application.DoEvents so the control's load and timer
 * code run. Private grids, labels and handlers are reached by name through ProgramFixture.Field
 * and ProgramFixture.Click, so renaming a designer field or handler breaks these tests. Message
 * boxes raised by a handler are answered, and their texts collected, by
 * ProgramFixture.AnsweringMessageBoxes.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DraroTra.Common;
using DraroTra.Helpers;
using GarveNex.Controls;
using OrchidDALBase;
using PriroLio.Models;
using PriroLio.Models.ViewModels;
using PriroLio.UnitOfWork;
using StandIns;
using Xunit;
using static ConnectorTests.ProgramFixture;

namespace ConnectorTests
{
    /// <summary>The Logs and Sync status screens, and sending the logs to the log intake.</summary>
    [Collection("Program")]
    public class LogsTests
    {
        [Fact]
        public void LogsScreenListsTheNewestHundredErrorsAndShowAllListsEvery()
        {
            MainFormTests.SignedInFirstStart();
            // Inserts 101 errors, since i runs from 0 to 100, which is one more than the list
            // shows at first. Each is a minute later than the one before, so "error 100" carries
            // the latest time stamp.
            using (var uow = new UnitOfWork(Session.ConnectionString, ConnectionType.SQLite))
                for (var i = 0; i <= 100; i++)
                    uow.ErrorLog.Add(new ErrorLog { Id = Guid.NewGuid(), API = "customers", Message = "error " + i, TimeStamp = DateTime.Today.AddMinutes(i) });
            using (var form = new Form())
            {
                var screen = new ctrlLogs();
                form.Controls.Add(screen);
                // Showing the form creates the control's handle and raises its Load, and DoEvents
                // then drains the queued messages so the grid is bound before it is read.
                form.Show();
                Application.DoEvents();
                var grid = Field<DataGridView>(screen, "dataGridViewErrorLog");
                var rows = (BindingSource)grid.DataSource;
                // The grid's DataSource is a BindingSource holding 100 of the 101 rows, newest
                // first, so row 0 is the error added last.
                Assert.Equal(100, rows.Count);
                Assert.Equal("error 100", ((ErrorLogViewModel)rows[0]).Message);

                // Click passes a null sender and null event args, so the handler must not depend
                // on either.
                Click(screen, "lnkLblShowAll_LinkClicked");
                // DataSource is read anew after the click, and all 101 rows are expected.
                Assert.Equal(101, ((BindingSource)grid.DataSource).Count);
            }
        }

        [Fact]
        public void SyncStatusShowsARowPerModuleRefreshedEverySecondAndOpensItsLog()
        {
            MainFormTests.SignedInFirstStart();
            using (var form = new Form())
            {
                var screen = new ctrlSyncStatus();
                form.Controls.Add(screen);
                form.Show();
                Application.DoEvents();
                // A fresh first start is expected to show the Idle text on all five module labels.
                foreach (var label in new[] { "lblOutstandingsStatus", "lblSKUsStatus", "lblStocksStatus", "lblSalesInvoicesStatus", "lblSalesOrdersStatus" })
                    Assert.Equal(TextMessageHelper.Idle, Field<Label>(screen, label).Text);

                using (var uow = new UnitOfWork(Session.ConnectionString, ConnectionType.SQLite))
                {
                    // Marks the Outstandings row of SyncStatus as finished with errors directly in
                    // the database, so the screen can only learn of it by refreshing.
                    var row = uow.SyncStatus.GetList().Single(x => x.LedgerKey == TextMessageHelper.Outstandings);
                    row.LedgerValue = TextMessageHelper.TallyDataSyncWithError;
                    row.LedgerErrorStatus = "2" + TextMessageHelper.PluralErrorText;
                    uow.SyncStatus.Update(row);
                }
                // Pumps messages for 1.5 seconds, long enough for a one-second refresh to fire at
                // least once; sleeping instead would block the message loop that this thread's UI
                // timers need.
                var until = DateTime.Now.AddSeconds(1.5);
                while (DateTime.Now < until)
                    Application.DoEvents();
                Assert.Equal(TextMessageHelper.TallyDataSyncWithError, Field<Label>(screen, "lblOutstandingsStatus").Text);
                var link = Field<LinkLabel>(screen, "linkViewLogForOutstandings");
                // The refresh is expected to reveal the view-log link next to the failed module.
                Assert.True(link.Visible);

                // No OutstandingLog.txt where this test host looks: the screen names the file it would open.
                var texts = ProgramFixture.AnsweringMessageBoxes(() => Click(screen, "commonLinkLabel_LinkClicked", link));
                // Exactly one message box is expected, and its text names the log file that could
                // not be found.
                Assert.Contains("OutstandingLog.txt", Assert.Single(texts));
            }
        }

        [Fact]
        public void SendLogsPostsOnlyTheRecordsNewerThanTheLastSent()
        {
            MainFormTests.SignedInFirstStart();
            // Sets the last-sent mark to 10:00, so the two log records written below fall one on
            // each side of it.
            var lastSent = new DateTime(2024, 5, 1, 10, 0, 0);
            using (var uow = new UnitOfWork(Session.ConnectionString, ConnectionType.SQLite))
            {
                var login = uow.Login.GetList().Single();
                login.LastDateTimeForLogs = lastSent;
                uow.Login.Update(login);
            }
            // Where the program looks for its logs (NLog's folder when GarveNex.exe runs).
            var folder = Path.Combine(Path.GetFullPath(Path.Combine(Application.CommonAppDataPath, @"..\..\")), "Logs");
            var appLog = Path.Combine(folder, "AppLog.txt");
            Directory.CreateDirectory(folder);
            // Each record starts with a time stamp and ends with ^, and the indented line after
            // the second record is expected to travel with that record.
            File.WriteAllText(appLog, "2024-05-01 09:59:00.000|INFO|ImportWorker|demo@example.com|sent before^\n" +
                                      "2024-05-01 10:01:00.000|ERROR|ApiHelper|demo@example.com|not sent yet^\n   at a second line\n");
            int before;
            // Received is shared with the intake's server thread and keeps what earlier tests
            // posted. The count is therefore taken under its lock before the send, and only
            // entries after it are checked.
            lock (LogIntakeStandIn.Received) before = LogIntakeStandIn.Received.Count;
            // The finally deletes the written log, so the next run starts without it.
            try
            {
                // The control is never shown, so the send handler is expected to work without a
                // handle or a parent form.
                var texts = ProgramFixture.AnsweringMessageBoxes(() => Click(new ctrlLogs(), "btnSendLogs_Click"));

                Assert.Equal(new[] { "Logs posted successfully to Elmeren" }, texts);
                string sent;
                // Exactly one post is expected for this send: the 10:01 record with its
                // continuation line, and not the 09:59 one.
                lock (LogIntakeStandIn.Received) sent = Assert.Single(LogIntakeStandIn.Received.Skip(before));
                Assert.Contains("not sent yet", sent);
                Assert.Contains("at a second line", sent);
                Assert.DoesNotContain("sent before", sent);
                // The mark moves from 10:00 to 10:01, which is the time stamp of the newest record
                // sent, not the moment of sending.
                using (var uow = new UnitOfWork(Session.ConnectionString, ConnectionType.SQLite))
                    Assert.Equal(lastSent.AddMinutes(1), uow.Login.GetList().Single().LastDateTimeForLogs);
            }
            finally { File.Delete(appLog); }
        }
    }
}
