/*
 * A user control that shows error log rows from the local SQLite store in a read-only grid and
 * opens log text files from disk. On load it binds a shorter result set, and the show-all link
 * rebinds the same grid to the full set. Each database access opens its own UnitOfWork for the
 * duration of one call. Every handler catches its own exceptions and reports them to the AppLog
 * and AlertLog loggers instead of the user, so failures leave the grid or cursor as they were.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using GarveNex.Utils;
using DraroTra.Common;
using PriroLio.Models.ViewModels;
using PriroLio.UnitOfWork;
using NLog;
using OrchidDALBase;

namespace GarveNex.Controls
{
    public partial class ctrlLogs : UserControl
    {
        /// <summary>
        /// Both loggers are static, so all instances of this control write to the same two named
        /// NLog targets.
        /// </summary>
        private static Logger _logger = LogManager.GetLogger("AppLog");
        private static Logger _alertLog = LogManager.GetLogger("AlertLog");
        public ctrlLogs()
        {
            InitializeComponent();
            // The Api Log link and the send button are wired in the designer but hidden here, so
            // users see only the App Log link and the grid.
            lblApiLog.Visible = false;
            btnSendLogs.Visible = false;
        }

        private void lblAppLog_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                // Climbs two folders above the common application data folder, which the framework
                // builds per company, product and version, so the log path does not change between
                // versions.
                var appLogPath = Path.GetFullPath(Path.Combine(Application.CommonAppDataPath, @"..\..\"));
               var AppLog = Path.Combine(appLogPath,"Logs", "AppLog.txt");
                if (File.Exists(AppLog))
                {
                    // Opens the file through the shell, so it appears in whatever program is
                    // associated with .txt files.
                    Process.Start(AppLog);
                }
                else
                {
                    MessagePopup.ShowWarning("File doesn't exist on path - " + AppLog);
                }
            }
            catch (Exception exception)
            {
                // Each failure is written twice to each logger: once as a pipe-separated line
                // ending in ^ with the exception text, then once with the exception part empty.
                _logger.Fatal(@"ImportWorker|" + Session.UserName + @"|" + exception + @"^");
                _logger.Fatal(@"ImportWorker|" + Session.UserName + @"|^");
                _alertLog.Fatal(@"ImportWorker|" + Session.UserName + @"|" + exception + @"^");
                _alertLog.Fatal(@"ImportWorker|" + Session.UserName + @"|^");
            }
        }

        private void lblApiLog_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                var appLogPath = Path.GetFullPath(Path.Combine(Application.CommonAppDataPath, @"..\..\"));
               var ApiLogPath = Path.Combine(appLogPath,"Logs", "ApiLog.txt");
                if (File.Exists(ApiLogPath))
                {
                    Process.Start(ApiLogPath);
                }
                else
                {
                    MessagePopup.ShowWarning("File doesn't exist on path - " + ApiLogPath);
                }
            }
            catch (Exception exception)
            {
                _logger.Fatal(@"ImportWorker|" + Session.UserName + @"|" + exception + @"^");
                _logger.Fatal(@"ImportWorker|" + Session.UserName + @"|^");
                _alertLog.Fatal(@"ImportWorker|" + Session.UserName + @"|" + exception + @"^");
                _alertLog.Fatal(@"ImportWorker|" + Session.UserName + @"|^");
            }
        }

        private void btnSendLogs_Click(object sender, EventArgs e)
        {
            try
            {
                // The wait cursor is reset in the finally block, so it is restored even when
                // posting throws.
                Cursor = Cursors.WaitCursor;

                // The UnitOfWork is opened but not referenced; PostLogs runs while it is open and
                // it is disposed when the block ends.
                using (new UnitOfWork(Session.ConnectionString, ConnectionType.SQLite))
                {
                    if (ImportWorker.PostLogs())
                    {
                        if (ImportWorker.PostLogs())
                        {
                            MessagePopup.ShowMessage("Logs posted successfully to Elmeren");
                        }
                        else
                        {
                            MessagePopup.ShowError("Log posting failed.");
                        }
                    }
                    else
                    {
                        // Shown when the first PostLogs call returns false.
                        MessagePopup.ShowWarning("Log posting not possible. Log files or directory missing");
                    }
                }
            }
            catch (Exception exception)
            {
                _logger.Fatal(@"ImportWorker|" + Session.UserName + @"|" + exception + @"^");
                _logger.Fatal(@"ImportWorker|" + Session.UserName + @"|^");
                _alertLog.Fatal(@"ImportWorker|" + Session.UserName + @"|" + exception + @"^");
                _alertLog.Fatal(@"ImportWorker|" + Session.UserName + @"|^");
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        public void RefreshGrid()
        {
            try
            {
                using (var unitOfWork = new UnitOfWork(Session.ConnectionString, ConnectionType.SQLite))
                {
                    // GetErrorLogTopData supplies the default, shorter view; the full view comes
                    // from GetErrorLogFullData in the show-all handler.
                    var errorLogList = unitOfWork.ErrorLog.GetErrorLogTopData();

                    // Wrapping the list in a new BindingSource makes the grid regenerate its
                    // columns from the row type, which is why Id has to be hidden again after
                    // every bind.
                    dataGridViewErrorLog.DataSource = new BindingSource {DataSource = errorLogList};
                   
                    dataGridViewErrorLog.Columns["Id"].Visible = false;
                    this.dataGridViewErrorLog.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
                    this.dataGridViewErrorLog.AutoResizeColumns();
                }
                // Runs after the grid-level Fill mode is set, so each column's AllCells mode
                // overrides it and columns size to their contents.
                foreach (DataGridViewColumn column in dataGridViewErrorLog.Columns)
                    column.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            }
            catch (Exception exception)
            {
                _logger.Fatal(@"ImportWorker|" + Session.UserName + @"|" + exception + @"^");
                _logger.Fatal(@"ImportWorker|" + Session.UserName + @"|^");
                _alertLog.Fatal(@"ImportWorker|" + Session.UserName + @"|" + exception + @"^");
                _alertLog.Fatal(@"ImportWorker|" + Session.UserName + @"|^");
            }
        }

        private void ctrlLogs_Load(object sender, EventArgs e)
        {
            try
            {
                // RefreshGrid catches its own exceptions, so this catch only sees failures that
                // escape its handlers.
                RefreshGrid();
            }
            catch (Exception exception)
            {
                _logger.Fatal(@"ImportWorker|" + Session.UserName + @"|" + exception + @"^");
                _logger.Fatal(@"ImportWorker|" + Session.UserName + @"|^");
                _alertLog.Fatal(@"ImportWorker|" + Session.UserName + @"|" + exception + @"^");
                _alertLog.Fatal(@"ImportWorker|" + Session.UserName + @"|^");
            }
        }

        private void lnkLblShowAll_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                // Repeats the RefreshGrid steps exactly except for the query, so the two methods
                // must be kept in step when the column setup changes.
                using (var unitOfWork = new UnitOfWork(Session.ConnectionString, ConnectionType.SQLite))
                {
                    var errorLogList = unitOfWork.ErrorLog.GetErrorLogFullData();

                    dataGridViewErrorLog.DataSource = new BindingSource { DataSource = errorLogList };

                    dataGridViewErrorLog.Columns["Id"].Visible = false;
                    this.dataGridViewErrorLog.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
                    this.dataGridViewErrorLog.AutoResizeColumns();
                }
                foreach (DataGridViewColumn column in dataGridViewErrorLog.Columns)
                    column.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            }
            catch (Exception exception)
            {
                _logger.Fatal(@"ImportWorker|" + Session.UserName + @"|" + exception + @"^");
                _logger.Fatal(@"ImportWorker|" + Session.UserName + @"|^");
                _alertLog.Fatal(@"ImportWorker|" + Session.UserName + @"|" + exception + @"^");
                _alertLog.Fatal(@"ImportWorker|" + Session.UserName + @"|^");
            }
        }
    }
}
