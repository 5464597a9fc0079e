using DraroTra.Common;
using DraroTra.Helpers;
using GarveNex.Utils;
using NLog;
using PriroLio.Models;
using System;
using System.Threading;
using System.Windows.Forms;

namespace GarveNex.Forms
{
    /// <summary>
    /// Runs the manual sync and then the manual post for one company on a background thread and
    /// lists every StatusUpdated event as a grid row. ctrlCompanyList shows it with ShowDialog on
    /// its own STA thread and disposes it when it ends with DialogResult.Abort.
    /// </summary>
    public partial class frmDataImportLog : Form
    {
        private static Logger _logger = LogManager.GetLogger("AppLog");
        private static Logger _alertLog = LogManager.GetLogger("AlertLog");

        private readonly Company _company;
        private readonly DateTime _syncStartDate;
        private readonly DateTime _syncEndDate;
        private readonly bool _isResyncMaster;
        private readonly bool _isRepostSalesOrders;

        public frmDataImportLog(Company company, DateTime syncStartDate, DateTime syncEndDate, bool isResyncMaster, bool isRepostSalesOrders)
        {
            InitializeComponent();
            _company = company;
            _syncStartDate = syncStartDate;
            _syncEndDate = syncEndDate;
            _isResyncMaster = isResyncMaster;
            _isRepostSalesOrders = isRepostSalesOrders;
            Text = "Data import log - " + company?.CompanyName;
        }

        private void frmDataImportLog_Shown(object sender, EventArgs e)
        {
            var thread = new Thread(RunSync) { IsBackground = true };
            thread.Start();
        }

        private void RunSync()
        {
            try
            {
                TallyAddress.ReadIntoSession();

                var syncTallyData = new SyncTallyData();
                syncTallyData.StatusUpdated += Sync_StatusUpdated;
                syncTallyData.ManualSyncData(_company, _syncStartDate, _syncEndDate, _isResyncMaster, _isRepostSalesOrders);

                var postTallyData = new PostTallyData();
                postTallyData.StatusUpdated += Sync_StatusUpdated;
                postTallyData.ManualPostData(_company);

                OnUi(() => lblStatus.Text = "Sync completed");
            }
            catch (Exception ex)
            {
                _logger.Fatal("ImportWorker|" + Session.UserName + "|" + ex + "^");
                _logger.Fatal("ImportWorker|" + Session.UserName + "|^");
                _alertLog.Fatal("ImportWorker|" + Session.UserName + "|" + ex + "^");
                _alertLog.Fatal("ImportWorker|" + Session.UserName + "|^");

                OnUi(() => lblStatus.Text = "Sync failed: " + ex.Message);
            }
        }

        private void Sync_StatusUpdated(object sender, ManualSyncStatusEventArg e)
        {
            OnUi(() =>
            {
                dgvLog.Rows.Add(e.TimeStamp.ToString("dd-MMM-yyyy HH:mm:ss"), e.CompanyName, e.ProcessName, e.SuccessStatus, e.Message);
                dgvLog.FirstDisplayedScrollingRowIndex = dgvLog.Rows.Count - 1;
            });
        }

        /// <summary>
        /// Marshals to the form's thread; once the form is closed the update is dropped (the sync
        /// thread goes on to its end).
        /// </summary>
        private void OnUi(Action action)
        {
            try
            {
                if (!IsDisposed && IsHandleCreated)
                {
                    BeginInvoke(action);
                }
            }
            catch (Exception ex) when (ex is InvalidOperationException || ex is ObjectDisposedException)
            {
            }
        }

        private void btnExport_Click(object sender, EventArgs e)
        {
            ExportHelper.ExportGrid(dgvLog, "DataImportLog");
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Abort;
        }

        /// <summary>
        /// Closing from the title bar ends with Abort too, so the caller disposes the form.
        /// </summary>
        private void frmDataImportLog_FormClosing(object sender, FormClosingEventArgs e)
        {
            DialogResult = DialogResult.Abort;
        }
    }
}
