/*
 * A status card for one company: the host fills it through SetCompanyName, SetStatus and the two
 * SetLastSync methods, and the Sync Now link runs an on-demand sync for the company whose name is
 * shown. The click handler finds that company by the name label, passes it to
 * SyncTallyData.AutoSyncData and logs start and end lines; any exception goes to both the
 * application and alert logs and is not shown to the user.
 */
using GarveNex.Utils;
using DraroTra.Common;
using DraroTra.Helpers;
using DraroTra.Import;
using PriroLio.UnitOfWork;
using NLog;
using OrchidDALBase;
using System;
using System.Linq;
using System.Windows.Forms;

namespace GarveNex.Controls
{
    public partial class ctrlCompanySyncStatus : UserControl
    {
        private static Logger _logger = LogManager.GetLogger("AppLog");
        private static Logger _alertLog = LogManager.GetLogger("AlertLog");

        public ctrlCompanySyncStatus()
        {
            InitializeComponent();
        }

        /// <summary>
        /// An inactive company also gets its Sync Now link disabled, and a disabled label raises no
        /// Click, so the sync handler cannot run for it.
        /// </summary>
        public void SetStatus(bool isActive)
        {
            if (isActive)
            {
                lblStatus.Text = "Active: Yes";
                lblStatus.ForeColor = System.Drawing.Color.DarkOliveGreen;
                lblSyncNow.Enabled = true;

            }
            else
            {
                lblStatus.Text = "Active: No";
                lblStatus.ForeColor = System.Drawing.Color.DarkRed;
                lblSyncNow.Enabled = false;
            }
        }

        /// <summary>
        /// The time is formatted as passed, with no time-zone conversion, on a 24-hour clock with a
        /// month abbreviation from the current culture.
        /// </summary>
        public void SetLastSyncTally(DateTime time)
        {
            lblLastTallySync.Text = "Last Sync (Tally): " + time.ToString("dd-MMM-yyyy HH:mm:ss");
        }

        public void SetLastSyncWeb(DateTime time)
        {
            lblLastSyncWeb.Text = "Last Sync (Web): " + time.ToString("dd-MMM-yyyy HH:mm:ss");
        }

        private void lblSyncNow_Click(object sender, EventArgs e)
        {
            try
            {
                using (UnitOfWork uow = new UnitOfWork(Session.ConnectionString, ConnectionType.SQLite))
                {
                    ImportController ctrl = new ImportController();
                    ctrl.UpdateCompanyName();

                    // The company is matched on the visible name label, not the hidden Id label,
                    // so SetCompanyName must be called first; companies sharing that name would
                    // all be passed to the sync.
                    var company = uow.Company.GetList().Where(x => x.CompanyName == this.lblCompanyName.Text);

                    // Log lines follow "ImportWorker|user|message^", and a line with an empty
                    // message closes each block.
                    _logger.Info("ImportWorker|" + Session.UserName + "|Sync started from dashboard..^");
                    SyncTallyData.AutoSyncData(company);
                    _logger.Info("ImportWorker|" + Session.UserName + "|Sync completed^");
                    _logger.Info("ImportWorker|" + Session.UserName + "|^");
                }

                MessagePopup.ShowMessage("Sync started");

            }
            catch (Exception ex)
            {
                _logger.Fatal("ImportWorker|" + Session.UserName + "|" + ex + "^");
                _logger.Fatal("ImportWorker|" + Session.UserName + "|^");
                _alertLog.Fatal("ImportWorker|" + Session.UserName + "|" + ex + "^");
                _alertLog.Fatal("ImportWorker|" + Session.UserName + "|^");
            }
        }

        public void SetCompanyName(string companyName, Guid companyId)
        {
            this.lblCompanyName.Text = companyName;
            this.lblCompanyId.Text = companyId.ToString();
        }

    }
}
