/*
 * Implements a Windows Forms settings panel that keeps the Tally IP, port and sync frequency in a
 * SQLite Settings table, in the shared DraroTra.Common.Session object and in its text boxes. On
 * Load it may first ask the API for settings, then reads each stored key into the session and the
 * controls, using fallback values where a key is absent. Save validates the entries, checks that
 * Tally answers at the given address, writes each key through a unit of work, and then posts the
 * settings to the API. Cancel replaces the panel with a new instance, so a fresh Load runs.
 */
using GarveNex.Utils;
using PriroLio.UnitOfWork;
using NLog;
using OrchidDALBase;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace GarveNex.Controls
{
    /// <summary>
    /// The Settings rows are key/value pairs, and each key is looked up by a filter on GetList().
    /// Every write follows the same pattern: when no row is found, a new row is added; otherwise
    /// the found row is updated.
    /// </summary>
    public class ctrlSettings : UserControl
    {
        #region Initialization 

        /// <summary>
        /// Records the running version under VERSION_NUMBER each time a panel is constructed.
        /// Because Cancel constructs a new panel, this write happens again on every cancel.
        /// </summary>
        public ctrlSettings()
        {
            InitializeComponent();

            // Load sets this label again, so it shows Session.VersionNo either way.
            lblVersionNo.Text = DraroTra.Common.Session.VersionNo;

            using (var unitOfWork = new UnitOfWork(DraroTra.Common.Session.ConnectionString, ConnectionType.SQLite))
            {
                // This lookup compares the key exactly, so a row stored as "version_number" would
                // not match and a second row would be added.
                var versionNumber = unitOfWork.Settings.GetList().Where(x => x.Key == "VERSION_NUMBER").FirstOrDefault();
                if (versionNumber == null)
                {
                    versionNumber = new PriroLio.Models.Settings();
                    versionNumber.Key = "VERSION_NUMBER";
                    versionNumber.Value = DraroTra.Common.Session.VersionNo;

                    unitOfWork.Settings.Add(versionNumber);
                }
                else
                {
                    versionNumber.Value = DraroTra.Common.Session.VersionNo;

                    unitOfWork.Settings.Update(versionNumber);
                }
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// The order is validate, copy to session, write the rows, dispose the unit of work, then
        /// post to the API. Any exception from these steps is caught below and shown as a popup.
        /// </summary>
        private void btnSave_Click(object sender, EventArgs e)
        {
            try
            {
                if (ValidEntry())
                {
                    // Both Debug lines go to the AppLog logger. The second one only writes an
                    // empty separator entry ending in "^".
                    if (_logger != null) { _logger.Debug("ImportWorker|" + DraroTra.Common.Session.UserName + "|Base url is - " + DraroTra.Common.Session.BaseUrl + "^"); }
                    if (_logger != null) { _logger.Debug("ImportWorker|" + DraroTra.Common.Session.UserName + "|^"); }

                    //store details in session object;
                    DraroTra.Common.Session.TallyIp = txtTallyIp.Text;
                    DraroTra.Common.Session.TallyPort = txtTallyPort.Text;
                    // int.Parse throws for text such as "abc" or "5.5". For "abc" the
                    // FormatException reaches the catch, which shows the generic popup. By then
                    // the session IP and port have already been replaced.
                    DraroTra.Common.Session.SyncFrequency = int.Parse(txtSyncFrequency.Text);

                    // Everything between here and PostSettings uses this one unit of work. The API
                    // call happens only after it has been disposed.
                    using (var unitOfWork = new UnitOfWork(DraroTra.Common.Session.ConnectionString, ConnectionType.SQLite))
                    {
                        var ip = unitOfWork.Settings.GetList().Where(x => x.Key == "IP").FirstOrDefault();
                        if (ip == null)
                        {
                            ip = new PriroLio.Models.Settings();
                            ip.Key = "IP";
                            ip.Value = DraroTra.Common.Session.TallyIp;

                            unitOfWork.Settings.Add(ip);
                        }
                        else
                        {
                            ip.Value = DraroTra.Common.Session.TallyIp;

                            unitOfWork.Settings.Update(ip);
                        }

                        var port = unitOfWork.Settings.GetList().Where(x => x.Key == "PORT").FirstOrDefault();
                        if (port == null)
                        {
                            port = new PriroLio.Models.Settings();
                            port.Key = "PORT";
                            port.Value = DraroTra.Common.Session.TallyPort;

                            unitOfWork.Settings.Add(port);
                        }
                        else
                        {
                            port.Value = DraroTra.Common.Session.TallyPort;

                            unitOfWork.Settings.Update(port);
                        }

                        var frequency = unitOfWork.Settings.GetList().Where(x => x.Key == "FREQUENCY").FirstOrDefault();
                        if (frequency == null)
                        {
                            frequency = new PriroLio.Models.Settings();
                            frequency.Key = "FREQUENCY";
                            frequency.Value = DraroTra.Common.Session.SyncFrequency.ToString();

                            unitOfWork.Settings.Add(frequency);
                        }
                        else
                        {
                            frequency.Value = DraroTra.Common.Session.SyncFrequency.ToString();

                            unitOfWork.Settings.Update(frequency);
                        }
                        // Only this lookup upper-cases the stored key, so a row saved as "range"
                        // or "Range" is updated rather than duplicated. The value stored is the
                        // combo box text, for example "Hours".
                        var range = unitOfWork.Settings.GetList().Where(x => x.Key.ToUpper() == "RANGE").FirstOrDefault();
                        if (range == null)
                        {
                            range = new PriroLio.Models.Settings();
                            range.Key = "RANGE";
                            range.Value = cmbFreqRange.Text;

                            unitOfWork.Settings.Add(range);
                        }
                        else
                        {
                            range.Value = cmbFreqRange.Text;

                            unitOfWork.Settings.Update(range);
                        }
                        // PRODUCT_FILTER is only created here, with an empty value, when it is
                        // missing. An existing filter value is left untouched, because this panel
                        // has no control for it.
                        var productFilter = unitOfWork.Settings.GetList().Where(x => x.Key == "PRODUCT_FILTER").FirstOrDefault();

                        if (productFilter == null)
                        {
                            productFilter = new PriroLio.Models.Settings();
                            productFilter.Key = "PRODUCT_FILTER";
                            productFilter.Value = "";
                            unitOfWork.Settings.Add(productFilter);
                        }
                    }

                    // The result is a bool, so a false return shows the error popup, even though
                    // the local rows were already written above.
                    var result = DraroTra.Utils.ApiHelper.PostSettings();//Post Data on Settings save

                    if (result)
                    {
                        MessagePopup.ShowMessage("Settings saved successfully");
                    }
                    else
                    {
                        MessagePopup.ShowError("Error saving settings.\nPlease check log for details");
                    }
                }
            }


            catch (Exception ex)
            {
                // The exception is logged to both AppLog and AlertLog, each time followed by a
                // separator entry. The two message prefixes differ by one space.
                if (_logger != null) { _logger.Fatal("Import Worker|" + DraroTra.Common.Session.UserName + "|" + ex + "^"); }
                if (_logger != null) { _logger.Fatal("ImportWorker|" + DraroTra.Common.Session.UserName + "|^"); }

                if (_alertLog != null) { _alertLog.Fatal("Import Worker|" + DraroTra.Common.Session.UserName + "|" + ex + "^"); }
                if (_alertLog != null) { _alertLog.Fatal("ImportWorker|" + DraroTra.Common.Session.UserName + "|^"); }

                // SQLite messages are split on both \r and \n. For "SQL logic error\r\nno such
                // table: Settings", the split gives ["SQL logic error", "", "no such table:
                // Settings"], so m[2] holds the detail line. This branch runs only when the
                // session IP and port are both non-empty.
                if (ex.Message.Contains("SQL logic error") && !string.IsNullOrEmpty(DraroTra.Common.Session.TallyIp) && !string.IsNullOrEmpty(DraroTra.Common.Session.TallyPort))
                {
                    var m = ex.Message.Split(new[] { '\r', '\n' });
                    MessagePopup.ShowError("In Settings table  " + m[2]);
                }
                else
                {
                    MessagePopup.ShowError("Error saving settings.\nPlease check App Log for details");
                }
            }
        }

        /// <summary>
        /// The checks run in order and stop at the first failure, each showing its own popup. Blank
        /// IP is checked first, then blank port, then blank frequency, and last whether Tally is
        /// reachable. The frequency is not checked for being numeric here.
        /// </summary>
        private bool ValidEntry()
        {
            if (string.IsNullOrEmpty(txtTallyIp.Text))
            {
                MessagePopup.ShowError("Tally IP should not be blank");
                return false;
            }

            if (string.IsNullOrEmpty(txtTallyPort.Text))
            {
                MessagePopup.ShowError("Tally Port should not be blank");
                return false;
            }

            if (string.IsNullOrEmpty(txtSyncFrequency.Text))
            {
                MessagePopup.ShowError("Sync Frequency should not be blank");
                return false;
            }

            // The connector is built from the raw text box values. A failure is both shown to the
            // user and written to AppLog through ErrorLogger.
            if (!string.IsNullOrEmpty(txtTallyIp.Text)
                && !string.IsNullOrEmpty(txtTallyPort.Text)
                && !new DraroTra.Tally.TallyConnector(txtTallyIp.Text, txtTallyPort.Text).IsTallyOpen())
            {
                MessagePopup.ShowError("Tally not open for the given IP and Port. Please check Tally configuration and refresh.");
                DraroTra.Common.ErrorLogger.LogError(_logger, "Setting Control", "Tally not open for the given IP and Port. Please check Tally configuration and refresh.^");
                return false;
            }

            return true;
        }

        /// <summary>
        /// The combo box items are added before any stored value is read, because the range
        /// selection below picks by index: 0 is Hours and 1 is Minutes.
        /// </summary>
        private void ctrlSettings_Load(object sender, EventArgs e)
        {
            try
            {
                foreach (string s in new[] { "Hours", "Minutes" })
                {
                    cmbFreqRange.Items.Add(s);
                }
                cmbFreqRange.SelectedItem = cmbFreqRange.Items[1];

                using (var unitOfWork = new UnitOfWork(DraroTra.Common.Session.ConnectionString, ConnectionType.SQLite))
                {
                    //get settings from API
                    bool booGetReponse = false;
                    // Only the first Login row is used. If there is none, booGetReponse stays
                    // false and no API call is made.
                    var login = unitOfWork.Login.GetList().FirstOrDefault();// to get settings from API
                    if (login != null)
                    {
                        // The API is called only while MachineName is null, empty or whitespace.
                        // Once a name is stored, later loads read only the local table.
                        if (login.MachineName == null || string.IsNullOrEmpty(login.MachineName) || string.IsNullOrWhiteSpace(login.MachineName))
                        {
                            booGetReponse = DraroTra.Utils.ApiHelper.GetSettings();
                            if (!booGetReponse)
                            {
                                DraroTra.Common.ErrorLogger.LogError(_logger, "Get Settings", "Error getting settings. Initiating default settings^");
                            }
                        }
                    }
                    // The machine name is stored only once GetSettings has succeeded, so the
                    // settings request above is made again on later loads until it does.
                    if (booGetReponse && login != null && (string.IsNullOrEmpty(login.MachineName) || string.IsNullOrWhiteSpace(login.MachineName)))
                    {
                        // The name is lower-cased before it is stored, so "DESKTOP-A1" becomes
                        // "desktop-a1".
                        var _machineNamr = Environment.MachineName.ToString().ToLower();
                        login.MachineName = _machineNamr;
                        unitOfWork.Login.Update(login);
                    }

                    // Both branches load an existing IP row into the session and the text box,
                    // whatever the API result. Only a missing row leads to the fallback.
                    var ip = unitOfWork.Settings.GetList().Where(x => x.Key.ToUpper() == "IP").FirstOrDefault();
                    if (ip != null && booGetReponse)
                    {
                        DraroTra.Common.Session.TallyIp = ip.Value;
                        txtTallyIp.Text = DraroTra.Common.Session.TallyIp;
                    }
                    else
                    {
                        if (ip != null && !booGetReponse)
                        {
                            DraroTra.Common.Session.TallyIp = ip.Value;
                            txtTallyIp.Text = DraroTra.Common.Session.TallyIp;
                        }
                        else
                        {
                            // When there is no IP row, only the session is set to "localhost". The
                            // text box keeps its designer text, which is also "localhost".
                            DraroTra.Common.Session.TallyIp = "localhost";
                        }
                    }

                    var port = unitOfWork.Settings.GetList().Where(x => x.Key.ToUpper() == "PORT").FirstOrDefault();
                    if (port != null && booGetReponse)
                    {
                        DraroTra.Common.Session.TallyPort = port.Value;
                        txtTallyPort.Text = DraroTra.Common.Session.TallyPort;
                    }
                    else
                    {
                        if (port != null && !booGetReponse)
                        {
                            DraroTra.Common.Session.TallyPort = port.Value;
                            txtTallyPort.Text = DraroTra.Common.Session.TallyPort;
                        }
                        else
                        {
                            // When there is no port row, the session gets "9000", matching the
                            // text box's designer text.
                            DraroTra.Common.Session.TallyPort = "9000";
                        }
                    }

                    var frequency = unitOfWork.Settings.GetList().Where(x => x.Key.ToUpper() == "FREQUENCY").FirstOrDefault();
                    if (frequency != null && booGetReponse)
                    {
                        // Convert.ToInt32 throws on a stored value such as "abc". That exception
                        // is caught below, where only SQL errors produce a popup, and the button
                        // lines at the end of this block are skipped.
                        DraroTra.Common.Session.SyncFrequency = Convert.ToInt32(frequency.Value);
                        txtSyncFrequency.Text = DraroTra.Common.Session.SyncFrequency.ToString();
                    }
                    else
                    {
                        if (frequency != null && !booGetReponse)
                        {
                            DraroTra.Common.Session.SyncFrequency = Convert.ToInt32(frequency.Value);
                            txtSyncFrequency.Text = DraroTra.Common.Session.SyncFrequency.ToString();
                        }
                        else
                        {
                            // With no frequency row, the session gets 4, while the text box keeps
                            // its designer text of "5".
                            DraroTra.Common.Session.SyncFrequency = 4;
                        }
                    }

                    // There is no fallback for the product filter. If the row is missing,
                    // Session.ProductFilter keeps whatever value it already had.
                    var productfilter = unitOfWork.Settings.GetList().Where(x => x.Key.ToUpper() == "PRODUCT_FILTER").FirstOrDefault();
                    if (productfilter != null && booGetReponse)
                    {
                        DraroTra.Common.Session.ProductFilter = productfilter.Value;
                    }
                    else
                    {
                        if (productfilter != null && !booGetReponse)
                        {
                            DraroTra.Common.Session.ProductFilter = productfilter.Value;
                        }
                    }



                    lblVersionNo.Text = DraroTra.Common.Session.VersionNo;


                    var range = unitOfWork.Settings.GetList().Where(x => x.Key.ToUpper() == "RANGE").FirstOrDefault();
                    if (range != null && booGetReponse)
                    {
                        // Any stored value other than exactly "Hours" selects Minutes. For
                        // example, "hours" in lower case selects index 1.
                        cmbFreqRange.SelectedItem = range.Value == "Hours" ? cmbFreqRange.Items[0] : cmbFreqRange.Items[1];
                    }
                    else
                    {
                        if (range != null && !booGetReponse)
                        {
                            cmbFreqRange.SelectedItem = range.Value == "Hours" ? cmbFreqRange.Items[0] : cmbFreqRange.Items[1];
                        }
                        else
                        {
                            // With no range row, Minutes stays selected, as it was set at the top
                            // of this method.
                            cmbFreqRange.SelectedItem = cmbFreqRange.Items[1];
                        }
                    }

                    // Loading ends by showing the Save and Cancel buttons. This line is reached
                    // only if every step above succeeded.
                    btnSave.Visible = true;
                    btnCancel.Visible = true;
                }
            }


            catch (Exception ex)
            {
                if (_logger != null) { _logger.Fatal("ImportWorker|" + DraroTra.Common.Session.UserName + "|" + ex + "^"); }
                if (_logger != null) { _logger.Fatal("ImportWorker|" + DraroTra.Common.Session.UserName + "|^"); }
                if (_alertLog != null) { _alertLog.Fatal("ImportWorker|" + DraroTra.Common.Session.UserName + "|" + ex + "^"); }
                if (_alertLog != null) { _alertLog.Fatal("ImportWorker|" + DraroTra.Common.Session.UserName + "|^"); }
                // Exceptions other than SQL logic errors are only logged, so the panel stays open
                // without any popup.
                if (ex.Message.Contains("SQL logic error"))
                {
                    var m = ex.Message.Split(new[] { '\r', '\n' });
                    MessagePopup.ShowError("In Settings table  " + m[2]);
                }
            }
        }

        /// <summary>
        /// Nothing happens unless the user answers Yes.
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show("Do you want to cancel?", "Question", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                // Cancelling hides this instance (it is not removed) and adds a fresh one to the
                // parent. The new instance's load handler rereads the stored settings, which
                // discards any unsaved edits.
                Hide();
                ctrlSettings userControl = new ctrlSettings();

                // The panel must be hosted in a parent. If Parent is null, this line throws a
                // NullReferenceException after the panel has already been hidden.
                this.Parent.Controls.Add(userControl);
                userControl.Dock = DockStyle.Fill;
            }
        }

        /// <summary>
        /// Each of the three text boxes shows Save and Cancel as soon as its text changes.
        /// </summary>
        private void txtTallyIp_TextChanged(object sender, EventArgs e)
        {
            btnSave.Visible = true;
            btnCancel.Visible = true;
        }

        private void txtTallyPort_TextChanged(object sender, EventArgs e)
        {
            btnSave.Visible = true;
            btnCancel.Visible = true;
        }

        private void txtSyncFrequency_TextChanged(object sender, EventArgs e)
        {
            btnSave.Visible = true;
            btnCancel.Visible = true;
        }

        #endregion

        #region Properties

        /// <summary>
        /// These loggers are static, so every instance, including ones created by Cancel, writes to
        /// the same NLog targets named "AppLog" and "AlertLog".
        /// </summary>
        private static Logger _logger = LogManager.GetLogger("AppLog");
        private static Logger _alertLog = LogManager.GetLogger("AlertLog");

        #endregion

        #region WIndows Generated Code

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Only the components container is disposed here. Child controls are released by
            // base.Dispose.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblTallyIp = new System.Windows.Forms.Label();
            this.lblTallyPort = new System.Windows.Forms.Label();
            this.lblSyncFrequency = new System.Windows.Forms.Label();
            this.txtTallyIp = new System.Windows.Forms.TextBox();
            this.txtTallyPort = new System.Windows.Forms.TextBox();
            this.txtSyncFrequency = new System.Windows.Forms.TextBox();
            this.btnSave = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.lblVersion = new System.Windows.Forms.Label();
            this.lblVersionNo = new System.Windows.Forms.Label();
            this.cmbFreqRange = new System.Windows.Forms.ComboBox();
            this.SuspendLayout();
            // 
            // lblTallyIp
            // 
            this.lblTallyIp.AutoSize = true;
            this.lblTallyIp.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F);
            this.lblTallyIp.Location = new System.Drawing.Point(16, 19);
            this.lblTallyIp.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.lblTallyIp.Name = "lblTallyIp";
            this.lblTallyIp.Size = new System.Drawing.Size(55, 18);
            this.lblTallyIp.TabIndex = 0;
            this.lblTallyIp.Text = "Tally IP";
            // 
            // lblTallyPort
            // 
            this.lblTallyPort.AutoSize = true;
            this.lblTallyPort.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F);
            this.lblTallyPort.Location = new System.Drawing.Point(16, 47);
            this.lblTallyPort.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.lblTallyPort.Name = "lblTallyPort";
            this.lblTallyPort.Size = new System.Drawing.Size(70, 18);
            this.lblTallyPort.TabIndex = 1;
            this.lblTallyPort.Text = "Tally Port";
            // 
            // lblSyncFrequency
            // 
            this.lblSyncFrequency.AutoSize = true;
            this.lblSyncFrequency.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F);
            this.lblSyncFrequency.Location = new System.Drawing.Point(16, 76);
            this.lblSyncFrequency.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.lblSyncFrequency.Name = "lblSyncFrequency";
            this.lblSyncFrequency.Size = new System.Drawing.Size(114, 18);
            this.lblSyncFrequency.TabIndex = 2;
            this.lblSyncFrequency.Text = "Sync Frequency";
            // 
            // txtTallyIp
            // 
            this.txtTallyIp.BackColor = System.Drawing.Color.White;
            this.txtTallyIp.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F);
            this.txtTallyIp.Location = new System.Drawing.Point(184, 16);
            this.txtTallyIp.Margin = new System.Windows.Forms.Padding(2);
            this.txtTallyIp.Name = "txtTallyIp";
            this.txtTallyIp.Size = new System.Drawing.Size(228, 24);
            this.txtTallyIp.TabIndex = 3;
            this.txtTallyIp.Text = "localhost";
            this.txtTallyIp.TextChanged += new System.EventHandler(this.txtTallyIp_TextChanged);
            // 
            // txtTallyPort
            // 
            this.txtTallyPort.BackColor = System.Drawing.Color.White;
            this.txtTallyPort.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F);
            this.txtTallyPort.Location = new System.Drawing.Point(184, 45);
            this.txtTallyPort.Margin = new System.Windows.Forms.Padding(2);
            this.txtTallyPort.Name = "txtTallyPort";
            this.txtTallyPort.Size = new System.Drawing.Size(228, 24);
            this.txtTallyPort.TabIndex = 4;
            this.txtTallyPort.Text = "9000";
            this.txtTallyPort.TextChanged += new System.EventHandler(this.txtTallyPort_TextChanged);
            // 
            // txtSyncFrequency
            // 
            this.txtSyncFrequency.BackColor = System.Drawing.Color.White;
            this.txtSyncFrequency.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F);
            this.txtSyncFrequency.Location = new System.Drawing.Point(278, 73);
            this.txtSyncFrequency.Margin = new System.Windows.Forms.Padding(2);
            this.txtSyncFrequency.Name = "txtSyncFrequency";
            this.txtSyncFrequency.Size = new System.Drawing.Size(134, 24);
            this.txtSyncFrequency.TabIndex = 5;
            this.txtSyncFrequency.Text = "5";
            this.txtSyncFrequency.TextChanged += new System.EventHandler(this.txtSyncFrequency_TextChanged);
            // 
            // btnSave
            // 
            this.btnSave.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnSave.BackColor = System.Drawing.Color.SteelBlue;
            this.btnSave.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnSave.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F);
            this.btnSave.ForeColor = System.Drawing.Color.White;
            this.btnSave.Location = new System.Drawing.Point(232, 403);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new System.Drawing.Size(92, 33);
            this.btnSave.TabIndex = 13;
            this.btnSave.Text = "Save";
            this.btnSave.UseVisualStyleBackColor = false;
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.BackColor = System.Drawing.Color.SteelBlue;
            this.btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnCancel.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F);
            this.btnCancel.ForeColor = System.Drawing.Color.White;
            this.btnCancel.Location = new System.Drawing.Point(328, 403);
            this.btnCancel.Margin = new System.Windows.Forms.Padding(2);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(92, 33);
            this.btnCancel.TabIndex = 14;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = false;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // lblVersion
            // 
            this.lblVersion.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.lblVersion.AutoSize = true;
            this.lblVersion.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblVersion.Location = new System.Drawing.Point(16, 412);
            this.lblVersion.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.lblVersion.Name = "lblVersion";
            this.lblVersion.Size = new System.Drawing.Size(48, 15);
            this.lblVersion.TabIndex = 22;
            this.lblVersion.Text = "Version";
            // 
            // lblVersionNo
            // 
            this.lblVersionNo.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.lblVersionNo.AutoSize = true;
            this.lblVersionNo.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblVersionNo.Location = new System.Drawing.Point(68, 412);
            this.lblVersionNo.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.lblVersionNo.Name = "lblVersionNo";
            this.lblVersionNo.Size = new System.Drawing.Size(34, 15);
            this.lblVersionNo.TabIndex = 23;
            this.lblVersionNo.Text = "1.0.0";
            // 
            // cmbFreqRange
            // 
            this.cmbFreqRange.FormattingEnabled = true;
            this.cmbFreqRange.Location = new System.Drawing.Point(184, 74);
            this.cmbFreqRange.Name = "cmbFreqRange";
            this.cmbFreqRange.Size = new System.Drawing.Size(89, 21);
            this.cmbFreqRange.TabIndex = 24;
            // 
            // ctrlSettings
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.cmbFreqRange);
            this.Controls.Add(this.lblVersionNo);
            this.Controls.Add(this.lblVersion);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnSave);
            this.Controls.Add(this.txtSyncFrequency);
            this.Controls.Add(this.txtTallyPort);
            this.Controls.Add(this.txtTallyIp);
            this.Controls.Add(this.lblSyncFrequency);
            this.Controls.Add(this.lblTallyPort);
            this.Controls.Add(this.lblTallyIp);
            this.Margin = new System.Windows.Forms.Padding(4);
            this.Name = "ctrlSettings";
            this.Size = new System.Drawing.Size(433, 448);
            this.Load += new System.EventHandler(this.ctrlSettings_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        #endregion

        private System.Windows.Forms.Label lblTallyIp;
        private System.Windows.Forms.Label lblTallyPort;
        private System.Windows.Forms.Label lblSyncFrequency;
        /// <summary>
        /// The three text boxes are read by ValidEntry and btnSave_Click, and they are filled by
        /// Load from the stored rows.
        /// </summary>
        private System.Windows.Forms.TextBox txtTallyIp;
        private System.Windows.Forms.TextBox txtTallyPort;
        private System.Windows.Forms.TextBox txtSyncFrequency;
        private System.Windows.Forms.Button btnSave;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Label lblVersion;
        private System.Windows.Forms.Label lblVersionNo;
        /// <summary>
        /// The combo box is filled at load with "Hours" and "Minutes" in that order. Its Text is
        /// saved as the RANGE value.
        /// </summary>
        private System.Windows.Forms.ComboBox cmbFreqRange;
    }
}
