using DraroTra.Common;
using GarveNex.Controls;
using GarveNex.Forms;
using GarveNex.Utils;
using NLog;
using OrchidDALBase;
using PriroLio.UnitOfWork;
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace GarveNex
{
    /// <summary>
    /// The program window: a 70 px header (title, signed-in user, menu) over a content area. The
    /// content area is the form itself: its top padding of 70 keeps Dock = Fill screens below the
    /// header, which is why the screens set Parent.Padding and add their neighbours to
    /// Parent.Controls. One screen is shown at a time.
    /// </summary>
    public partial class MainForm : Form
    {
        private static Logger _logger = LogManager.GetLogger("AppLog");
        private static Logger _alertLog = LogManager.GetLogger("AlertLog");

        public MainForm()
        {
            InitializeComponent();
        }

        private void MainForm_Load(object sender, EventArgs e)
        {
            RefreshUserLabel();
            ShowDashboard();
        }

        /// <summary>
        /// Sign-in is asked for once the window is on screen, while no Login row holds a token.
        /// Cancelling leaves the window open; the header's Sign in link asks again.
        /// </summary>
        private void MainForm_Shown(object sender, EventArgs e)
        {
            if (!HasToken())
            {
                SignIn();
            }
        }

        #region Screens

        /// <summary>
        /// Removes and disposes everything in the content area except the header (screens such as
        /// the dashboard only hide themselves and stay in Controls), then docks the new screen.
        /// </summary>
        private void ShowScreen(Func<Control> createScreen)
        {
            try
            {
                Cursor.Current = Cursors.WaitCursor;
                SuspendLayout();

                foreach (var old in Controls.Cast<Control>().Where(x => x != pnlHeader).ToList())
                {
                    Controls.Remove(old);
                    old.Dispose();
                }

                var screen = createScreen();
                Padding = new Padding(0, 70, 0, 0);
                screen.Dock = DockStyle.Fill;
                Controls.Add(screen);
                pnlHeader.BringToFront();
            }
            catch (Exception ex)
            {
                _logger.Fatal("ImportWorker|" + Session.UserName + "|" + ex + "^");
                _logger.Fatal("ImportWorker|" + Session.UserName + "|^");
                _alertLog.Fatal("ImportWorker|" + Session.UserName + "|" + ex + "^");
                _alertLog.Fatal("ImportWorker|" + Session.UserName + "|^");

                MessagePopup.ShowError(ex.Message);
            }
            finally
            {
                ResumeLayout();
                Cursor.Current = Cursors.Default;
            }
        }

        /// <summary>
        /// The dashboard with one ctrlCompanySyncStatus tile per company in a flow panel inside it,
        /// below its status panels, so the tiles hide together with the dashboard.
        /// </summary>
        private void ShowDashboard()
        {
            ShowScreen(() =>
            {
                var dashboard = new ctrlDashboard();
                var tiles = new FlowLayoutPanel
                {
                    Name = "flpCompanyTiles",
                    AutoScroll = true,
                    Location = new Point(10, 300),
                    Size = new Size(dashboard.Width - 20, dashboard.Height - 310),
                    Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right
                };
                AddCompanyTiles(tiles);
                dashboard.Controls.Add(tiles);
                // The update panel (bottom right) stays above the tiles when it shows.
                tiles.SendToBack();
                return dashboard;
            });
        }

        private void AddCompanyTiles(FlowLayoutPanel tiles)
        {
            try
            {
                using (var uow = new UnitOfWork(Session.ConnectionString, ConnectionType.SQLite))
                {
                    foreach (var company in uow.Company.GetList().OrderBy(x => x.CompanyName))
                    {
                        var tile = new ctrlCompanySyncStatus();
                        tile.SetCompanyName(company.CompanyName, company.Id);
                        tile.SetStatus(company.IsActive);
                        tile.SetLastSyncTally(company.ImportedOn);
                        tile.SetLastSyncWeb(company.PostedOn);
                        tiles.Controls.Add(tile);
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Fatal("ImportWorker|" + Session.UserName + "|" + ex + "^");
                _logger.Fatal("ImportWorker|" + Session.UserName + "|^");
                _alertLog.Fatal("ImportWorker|" + Session.UserName + "|" + ex + "^");
                _alertLog.Fatal("ImportWorker|" + Session.UserName + "|^");
            }
        }

        private void linkDashboard_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            ShowDashboard();
        }

        private void linkCompanies_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            ShowScreen(() => new ctrlCompanies());
        }

        private void linkSettings_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            ShowScreen(() => new ctrlSettings());
        }

        private void linkSyncStatus_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            ShowScreen(() => new ctrlSyncStatus());
        }

        private void linkPaymentConfirmation_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            ShowScreen(() => new ctrlCustomerPaymentConfirmation());
        }

        private void linkLogs_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            ShowScreen(() => new ctrlLogs());
        }

        #endregion Screens

        #region Sign-in

        private void linkSignIn_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            SignIn();
        }

        private void SignIn()
        {
            using (var frm = new frmLogin())
            {
                if (frm.ShowDialog(this) == DialogResult.OK)
                {
                    RefreshUserLabel();
                    ShowDashboard();
                }
            }
        }

        private static bool HasToken()
        {
            try
            {
                using (var uow = new UnitOfWork(Session.ConnectionString, ConnectionType.SQLite))
                {
                    return uow.Login.GetList().Any(x => !string.IsNullOrEmpty(x.Token));
                }
            }
            catch (Exception ex)
            {
                _logger.Fatal("ImportWorker|" + Session.UserName + "|" + ex + "^");
                _logger.Fatal("ImportWorker|" + Session.UserName + "|^");
                _alertLog.Fatal("ImportWorker|" + Session.UserName + "|" + ex + "^");
                _alertLog.Fatal("ImportWorker|" + Session.UserName + "|^");
                return false;
            }
        }

        private void RefreshUserLabel()
        {
            try
            {
                using (var uow = new UnitOfWork(Session.ConnectionString, ConnectionType.SQLite))
                {
                    var login = uow.Login.GetList().FirstOrDefault(x => !string.IsNullOrEmpty(x.Token));
                    lblUser.Text = login == null ? "Not signed in" : "Signed in as " + login.UserName;
                }
            }
            catch (Exception ex)
            {
                lblUser.Text = "Not signed in";
                _logger.Fatal("ImportWorker|" + Session.UserName + "|" + ex + "^");
                _logger.Fatal("ImportWorker|" + Session.UserName + "|^");
            }
        }

        #endregion Sign-in
    }
}
