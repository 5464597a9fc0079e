/*
 * A dashboard user control that shows whether Tally and the internet can be reached, which company
 * is active, and whether an application update is available. On load it checks for an update, then
 * LoadData finds the active company and refreshes both connectivity indicators. A designer timer
 * with a 60000 ms interval repeats the two connectivity checks every minute, and the Refresh link
 * repeats only the Tally check. RefreshTallyStatus writes the Tally IP and port into Session, and
 * CheckActiveCompany reads them, so the order of these calls decides which values are used. The
 * settings and add-company links hide this control and add a new screen to its parent.
 */
using DraroTra.Common;
using DraroTra.Import;
using DraroTra.Tally;
using PriroLio.Models;
using PriroLio.UnitOfWork;
using System;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using GarveNex.Utils;
using NLog;
using OrchidDALBase;
using Settings = PriroLio.Models.Settings;

namespace GarveNex.Controls
{
    public partial class ctrlDashboard : UserControl
    {
        /// <summary>
        /// Each failure is written to both the AppLog and AlertLog loggers, as one entry with the
        /// exception and one with only the user name, each ending in "^".
        /// </summary>
        private static Logger _logger = LogManager.GetLogger("AppLog");
        private static Logger _alertLog = LogManager.GetLogger("AlertLog");
        /// <summary>
        /// The designer already hides the three links but leaves pnlAppUpdateUi visible, so the
        /// panel is hidden here until Load finds an update.
        /// </summary>
        public ctrlDashboard()
        {
            InitializeComponent();
            linkLabelAddCompany.Visible = false;
            linkLabelGoToSettings.Visible = false;
            linkLabelHelpDocument.Visible = false;
            pnlAppUpdateUi.Visible = false;
        }
        private void ctrlDashboard_Load(object sender, EventArgs e)
        {

            // A true return reveals the update panel, and a false one leaves it hidden;
            // btnUpdateNow_Click calls the same method with false.
            if (ImportWorker.CheckForApplicationUpdate(true))
            {
                pnlAppUpdateUi.Visible = true;
            }
            LoadData();
        }

        /// <summary>
        /// SuspendLayout batches the label and visibility changes into one layout pass. Exceptions
        /// are logged and not rethrown, and the finally block restores layout and the cursor even
        /// when a step throws.
        /// </summary>
        public void LoadData()
        {
            try
            {
                SuspendLayout();
                Cursor = Cursors.WaitCursor;

                // The company check runs before the Tally status refresh. On the first call, it
                // sees whatever Session held before RefreshTallyStatus sets the IP and port.
                CheckActiveCompany();

                RefreshAvailableStatus();
            }
            catch (Exception ex)
            {
                _logger.Fatal("ImportWorker|" + Session.UserName + "|" + ex + "^");
                _logger.Fatal("ImportWorker|" + Session.UserName + "|" + "^");
                _alertLog.Fatal("ImportWorker|" + Session.UserName + "|" + ex + "^");
                _alertLog.Fatal("ImportWorker|" + Session.UserName + "|" + "^");
            }
            finally
            {
                ResumeLayout();
                Cursor = Cursors.Default;
            }
        }

        private void CheckActiveCompany()
        {
            try
            {
                // This unit of work opens Session.ConnectionString, while RefreshTallyStatus opens
                // UnitOfWork.GetConnectionString().
                using (var uow = new UnitOfWork(Session.ConnectionString, ConnectionType.SQLite))
                {
                    // Company names are refreshed from Tally only when both Session values are
                    // non-empty. Until RefreshTallyStatus has stored them, this step is skipped.
                    if (!string.IsNullOrEmpty(Session.TallyIp) && !string.IsNullOrEmpty(Session.TallyPort))
                    {
                        var importController = new ImportController();
                        importController.UpdateCompanyName();
                    }

                    // If several companies are active, the first in list order is shown. If none
                    // is active, the add-company link appears.
                    var item = uow.Company.GetList().Where(x => x.IsActive).FirstOrDefault();
                    if (item == null)
                    {
                        linkLabelAddCompany.Visible = true;
                        lblCompanyName.Text = "No active company";
                    }
                    else
                    {
                        linkLabelAddCompany.Visible = false;
                        lblCompanyName.Text = item.CompanyName;
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Fatal("ImportWorker|" + Session.UserName + "|" + ex + "^");
                _logger.Fatal("ImportWorker|" + Session.UserName + "|" + "^");
                _alertLog.Fatal("ImportWorker|" + Session.UserName + "|" + ex + "^");
                _alertLog.Fatal("ImportWorker|" + Session.UserName + "|" + "^");
            }
        }

        private void RefreshAvailableStatus()
        {
            // Both image paths point into the Resources folder next to the executable. The timer
            // and the Refresh link build them the same way.
            var connectedImage = Path.Combine(Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath), "Resources", "ConnectedImage3.png");
            var errorImage = Path.Combine(Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath), "Resources", "ErrorImage1.png");
            try
            {
                Cursor = Cursors.WaitCursor;
                RefreshTallyStatus(connectedImage, errorImage);
                RefreshInternetStatus(connectedImage, errorImage);

            }
            finally { Cursor = Cursors.Default; }
        }

        private void linkLabelGoToSettings_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // The dashboard is hidden, not removed. Each click adds a new ctrlSettings to the
            // parent and sets the parent's top padding to 70.
            Hide();
            var ctrl = new ctrlSettings();
            Parent.Padding = new Padding(0, 70, 0, 0);
            Parent.Controls.Add(ctrl);
            ctrl.Dock = DockStyle.Fill;
        }

        private void linkLabelAddCompany_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // As with settings, each click adds a fresh ctrlCompanies to the parent while this
            // control stays hidden in it.
            Hide();
            var ctrl = new ctrlCompanies();
            Parent.Padding = new Padding(0, 70, 0, 0);
            Parent.Controls.Add(ctrl);
            ctrl.Dock = DockStyle.Fill;
        }

        private void RefreshTallyStatus(string connectedImagePath, string errorImagePath)
        {
            try
            {
                var importController = new ImportController();
                using (var uow = new UnitOfWork(UnitOfWork.GetConnectionString(), ConnectionType.SQLite))
                {
                    // Keys are matched case-insensitively through ToUpper. A missing IP row falls
                    // back to "localhost", and a missing PORT row falls back to "9000".
                    var ip = uow.Settings.GetList().Where(x => x.Key.ToUpper() == "IP").FirstOrDefault();
                    if (ip != null)
                        Session.TallyIp = ip.Value;
                    else
                        Session.TallyIp = "localhost";

                    var port = uow.Settings.GetList().Where(x => x.Key.ToUpper() == "PORT").FirstOrDefault();
                    if (port != null)
                        Session.TallyPort = port.Value;
                    else
                        Session.TallyPort = "9000";
                }
                // The connector uses the Session values just written, so a changed setting takes
                // effect on the next refresh.
                var tallyConnector = new TallyConnector(Session.TallyIp, Session.TallyPort);

                if (tallyConnector.IsTallyOpen())
                {
                    lblTallyConnectivity.Text = "Connected";
                    lblTallyConnectivity.ForeColor = Color.DarkOliveGreen;

                    linkLabelGoToSettings.Visible = false;
                    linkLabelHelpDocument.Visible = false;
                    // The old image is kept, replaced, and then disposed, so each refresh frees
                    // the bitmap it replaces. Image.FromFile keeps the file open while the image
                    // lives.
                    var oldImage = pictureBoxTally.Image;
                    pictureBoxTally.Image = Image.FromFile(connectedImagePath);
                    oldImage?.Dispose();
                }
                else
                {
                    lblTallyConnectivity.Text = "Error";
                    lblTallyConnectivity.ForeColor = Color.DarkRed;
                    // When Tally is unreachable, the settings and help links are shown so the user
                    // can fix the connection.
                    linkLabelGoToSettings.Visible = true;
                    linkLabelHelpDocument.Visible = true;
                    var oldImage = pictureBoxTally.Image;
                    pictureBoxTally.Image = Image.FromFile(errorImagePath);
                    oldImage?.Dispose();
                }
            }
            catch (Exception ex)
            {
                _logger.Fatal("ImportWorker|" + Session.UserName + "|" + ex + "^");
                _logger.Fatal("ImportWorker|" + Session.UserName + "|" + "^");
                _alertLog.Fatal("ImportWorker|" + Session.UserName + "|" + ex + "^");
                _alertLog.Fatal("ImportWorker|" + Session.UserName + "|" + "^");
            }
        }
        private void RefreshInternetStatus(string connectedImagePath, string errorImagePath)
        {
            try
            {
                // The ElmeRen indicator reflects only ImportWorker.IsInternetPresent; no links are
                // toggled here.
                if (ImportWorker.IsInternetPresent())
                {
                    lblElmeRenConnectivity.Text = "Connected";
                    lblElmeRenConnectivity.ForeColor = Color.DarkOliveGreen;
                    var oldImage = pictureBoxElmeren.Image;
                    pictureBoxElmeren.Image = Image.FromFile(connectedImagePath);
                    oldImage?.Dispose();
                }
                else
                {
                    lblElmeRenConnectivity.Text = "Error";
                    lblElmeRenConnectivity.ForeColor = Color.DarkRed;
                    var oldImage = pictureBoxElmeren.Image;
                    pictureBoxElmeren.Image = Image.FromFile(errorImagePath);
                    oldImage?.Dispose();
                }
            }
            catch (Exception ex)
            {
                _logger.Fatal("ImportWorker|" + Session.UserName + "|" + ex + "^");
                _logger.Fatal("ImportWorker|" + Session.UserName + "|" + "^");
                _alertLog.Fatal("ImportWorker|" + Session.UserName + "|" + ex + "^");
                _alertLog.Fatal("ImportWorker|" + Session.UserName + "|" + "^");
            }
        }

        /// <summary>
        /// This Windows Forms timer runs on the UI thread, so the control does not respond while
        /// the checks run. The active company is not rechecked here.
        /// </summary>
        private void refershTimer_Tick(object sender, EventArgs e)
        {
            var connectedImage = Path.Combine(Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath), "Resources", "ConnectedImage3.png");
            var errorImage = Path.Combine(Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath), "Resources", "ErrorImage1.png");
            RefreshTallyStatus(connectedImage, errorImage);
            RefreshInternetStatus(connectedImage, errorImage);
        }

        private void btnUpdateNow_Click(object sender, EventArgs e)
        {
            // Only a false result shows a message here; any other outcome is left to ImportWorker.
            if (!ImportWorker.CheckForApplicationUpdate(false))
            {
                MessagePopup.ShowMessage("No update available");
            }
        }

        private void linkLabelHelpDocument_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // The guide PDF is opened from the Resources folder with the "Open" verb.
            var pdfProcess = new Process();
            pdfProcess.StartInfo.FileName = Path.Combine(Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath), "Resources", "TallyConnectivityHelpGuide-ElmeRenTallyConnector.pdf");
            pdfProcess.StartInfo.Verb = "Open";
            pdfProcess.StartInfo.WindowStyle = ProcessWindowStyle.Normal;
            // If starting the viewer fails, the error is logged to both loggers and shown with its
            // message.
            try
            {
                pdfProcess.Start();
            }
            catch (Exception ex)
            {
                _logger.Fatal(ex);
                _logger.Fatal("");
                _alertLog.Fatal(ex);
                _alertLog.Fatal("");

                MessagePopup.ShowError("Please contact ElmeRen support team\r\n" + ex.Message);
            }
        }

        /// <summary>
        /// RefreshTallyStatus catches its own exceptions, so this catch sees only failures from
        /// building the paths. It logs to AppLog only and shows a popup.
        /// </summary>
        private void linkLabelRefresh_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                Cursor.Current = Cursors.WaitCursor;

                var connectedImage = Path.Combine(Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath), "Resources", "ConnectedImage3.png");
                var errorImage = Path.Combine(Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath), "Resources", "ErrorImage1.png");
                RefreshTallyStatus(connectedImage, errorImage);
            }
            catch (Exception ex)
            {
                _logger.Fatal("Exception at 'Refresh' link click on 'Dashboard'");
                _logger.Fatal("");
                _logger.Fatal(ex);
                _logger.Fatal("");
                MessagePopup.ShowError("Exception at 'Refresh' link click on 'Dashboard'\r\n" + ex.Message);

                return;
            }
            finally { Cursor.Current = Cursors.Default; }
        }
    }

}
