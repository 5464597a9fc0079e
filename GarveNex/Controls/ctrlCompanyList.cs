/*
 * Shows one company's sync settings as a card of check boxes and lets the user activate or
 * deactivate the company, save its settings, or start a manual sync. The parent sets the Custom
 * Props, and each one stores a field and mirrors it onto its control; the parent can then call
 * SetActiveStatus to style the card from IsActive. Each of the three click handlers opens a SQLite
 * UnitOfWork on Session.ConnectionString, finds the company whose CompanyName equals the label
 * text, and writes to it through unitOfWork.Company. Sync Now collects a date range from
 * frmCompanySyncDate, copies it into fields, and opens frmDataImportLog on a separate STA thread
 * that reads those fields.
 */
using GarveNex.Utils;
using DraroTra.Common;
using DraroTra.Utils;
using PriroLio.Models;
using PriroLio.UnitOfWork;
using System;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using GarveNex.Forms;

namespace GarveNex.Controls
{
    public partial class ctrlCompanyList : UserControl
    {
        #region Data Members

        /// <summary>
        /// AppLog takes both routine and failure entries. AlertLog receives only the fatal entries
        /// from the catch blocks below. Each message has the form "ImportWorker|user|text^" and is
        /// followed by a second entry with empty text.
        /// </summary>
        static NLog.Logger _logger = NLog.LogManager.GetLogger("AppLog");
        static NLog.Logger _alertLog = NLog.LogManager.GetLogger("AlertLog");

        #endregion Data Members

        #region Data Members
        /// <summary>
        /// These fields hold the sync request for the thread started by btnSyncNow_Click.
        /// StartDataImportLog reads them when the thread runs, not when the thread is created.
        /// </summary>
        private Company _company;

        private DateTime _syncStartDate;
        private DateTime _syncEndDate;

        private bool _isResyncMaster;
        private bool _isRepostSalesOrders;

        /// <summary>
        /// Backing fields for the Custom Props. The getters return these fields, not the controls,
        /// so a user click on a check box does not change what the matching property returns. For
        /// example, after IsActive = true, if the user unticks Active, IsActive is still true.
        /// </summary>
        private string _companyName;
        private bool _stock;
        private string _productFilter;
        private bool _prodMaster;
        private bool _customerMaster;
        private bool _customerInvoice;
        private bool _customerOrder;
        private bool _customerPayment;
        private bool _customerOutstanding;
        private bool _active;

        /// <summary>
        /// Setting CompanyName also sets the label text. Every handler compares that text with ==
        /// against CompanyName to find the company row.
        /// </summary>
        [System.ComponentModel.Category("Custom Props")]
        public string CompanyName
        { get { return _companyName; } set { _companyName = value; lblCompanyName.Text = value; } }


        /// <summary>
        /// This only displays the filter. txtProductFilter is disabled in the designer, and btnSave
        /// does not write it back.
        /// </summary>
        [System.ComponentModel.Category("Custom Props")]
        public string ProductFilter
        { get { return _productFilter; } set { _productFilter = value; txtProductFilter.Text = value; } }


        [System.ComponentModel.Category("Custom Props")]
        public bool ProductMaster
        { get { return _prodMaster; } set { _prodMaster = value; chkProductMaster.Checked = value; } }

        [System.ComponentModel.Category("Custom Props")]
        public bool CustomerMaster
        { get { return _customerMaster; } set { _customerMaster = value; chkCustomerMaster.Checked = value; } }

        [System.ComponentModel.Category("Custom Props")]
        public bool CustomerInvoice
        { get { return _customerInvoice; } set { _customerInvoice = value; chkCustomerInvoice.Checked = value; } }

        [System.ComponentModel.Category("Custom Props")]
        public bool CustomerOrder
        { get { return _customerOrder; } set { _customerOrder = value; chkCustomerOrder.Checked = value; } }

        [System.ComponentModel.Category("Custom Props")]
        public bool CustomerPayment
        { get { return _customerPayment; } set { _customerPayment = value; chkCustomerPayments.Checked = value; } }


        [System.ComponentModel.Category("Custom Props")]
        public bool CustomerOutstanding
        { get { return _customerOutstanding; } set { _customerOutstanding = value; chkCustomerOutstanding.Checked = value; } }


        [System.ComponentModel.Category("Custom Props")]
        public bool Stock
        { get { return _stock; } set { _stock = value; chkStock.Checked = value; } }


        /// <summary>
        /// The setter changes only the field and the check box. Call SetActiveStatus afterwards to
        /// update the caption, the colour and the Sync Now button.
        /// </summary>
        [System.ComponentModel.Category("Custom Props")]
        public bool IsActive
        { get { return _active; } set { _active = value; chkIsActive.Checked = value; } }
        #endregion Data Members

        #region Constructor

        /// <summary>
        /// Default Constructor
        /// </summary>
        public ctrlCompanyList()
        {
            // Builds the controls with every check box ticked. Product Master, Customer Master and
            // Customer Invoice are disabled, so only the parent's property setters change them.
            InitializeComponent();
        }

        #endregion Constructor


        #region Public Methods

        /// <summary>
        /// Restyles the card from the IsActive field. Active shows a green Active caption and an
        /// enabled orange Sync Now button; inactive shows a crimson Inactive caption and a disabled
        /// grey button. Setting Checked from code raises no Click, so no confirmation or database
        /// write follows.
        /// </summary>
        public void SetActiveStatus()
        {
            if (IsActive)
            {
                chkIsActive.Text = "Active";
                chkIsActive.ForeColor = System.Drawing.Color.Green;
                chkIsActive.Checked = true;

                this.btnSyncNow.Enabled = true;
                this.btnSyncNow.BackColor = System.Drawing.Color.DarkOrange;
                this.btnSyncNow.ForeColor = System.Drawing.Color.White;
            }
            else
                if (!IsActive)
            {
                chkIsActive.Text = "Inactive";
                chkIsActive.ForeColor = System.Drawing.Color.Crimson;
                chkIsActive.Checked = false;

                this.btnSyncNow.Enabled = false;
                this.btnSyncNow.BackColor = System.Drawing.Color.Gray;
                this.btnSyncNow.ForeColor = System.Drawing.Color.Black;

            }
        }
        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Runs after the check box has already toggled, so Checked holds the state the user asked
        /// for. On confirmation it updates the caption and colour, sets IsActive on the matching
        /// company row and refreshes the grid; on refusal it puts the box back. Changing Checked in
        /// code does not raise Click again.
        /// </summary>
        private void chkIsActive_Click(object sender, EventArgs e)
        {
            try
            {
                using (UnitOfWork unitOfWork = new UnitOfWork(Session.ConnectionString, OrchidDALBase.ConnectionType.SQLite))
                {
                    if (chkIsActive.Checked)
                    {
                        if (MessagePopup.AskConfirmation("Are you sure you want to activate this company ?"))
                        {
                            chkIsActive.Text = "Active";
                            chkIsActive.ForeColor = System.Drawing.Color.Green;

                            // The caption and colour change before the lookup. If no company
                            // matches, the card shows the new state while the database keeps the
                            // old one, and nothing is logged.
                            var companyName = lblCompanyName.Text;
                            var company = unitOfWork.Company.GetList().Where(x => x.CompanyName == companyName).FirstOrDefault();

                            if (company != null)
                            {
                                company.IsActive = true;
                                unitOfWork.Company.Update(company);

                                // After the log entries, the grid refresh casts the grandparent to
                                // ctrlCompanies. Any other parent chain throws
                                // InvalidCastException, which the catch logs without telling the
                                // user.
                                _logger.Info("ImportWorker|" + Session.UserName + "|" + "Company - " + companyName + " is activated successfully" + "^");
                                _logger.Info("ImportWorker|" + Session.UserName + "|" + string.Empty + "^");

                                ((Controls.ctrlCompanies)this.Parent.Parent).RefreshGrid();

                            }
                        }
                        else
                        {
                            // Declined, so the box is restored to match the database again.
                            chkIsActive.Checked = false;
                        }

                    }
                    else if (!chkIsActive.Checked)
                    {
                        if (MessagePopup.AskConfirmation("Are you sure you want to deactivate this company ?"))
                        {
                            chkIsActive.Text = "Inactive";
                            chkIsActive.ForeColor = System.Drawing.Color.Crimson;

                            var companyName = lblCompanyName.Text;
                            var company = unitOfWork.Company.GetList().Where(x => x.CompanyName == companyName).FirstOrDefault();

                            if (company != null)
                            {
                                company.IsActive = false;
                                unitOfWork.Company.Update(company);

                                _logger.Info("ImportWorker|" + Session.UserName + "|" + "Company - " + companyName + " is deactivated successfully" + "^");
                                _logger.Info("ImportWorker|" + Session.UserName + "|" + string.Empty + "^");

                                ((Controls.ctrlCompanies)this.Parent.Parent).RefreshGrid();
                            }
                        }
                        else
                        {
                            chkIsActive.Checked = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                
                // Failures are logged to both loggers but no message is shown, so the box may
                // already display a state that was never saved.
                _logger.Fatal("ImportWorker|" + Session.UserName + "|" + ex + "^");
                _logger.Fatal("ImportWorker|" + Session.UserName + "|" + string.Empty + "^");
            
                _alertLog.Fatal("ImportWorker|" + Session.UserName + "|" + ex + "^");
                _alertLog.Fatal("ImportWorker|" + Session.UserName + "|" + string.Empty + "^");
            }
        }

        /// <summary>
        /// Copies the seven data check boxes into the matching company and saves it, then pushes
        /// the settings through ApiHelper.PostSettings. IsActive and the product filter are not
        /// written here. If no company matches the label text, nothing is saved and no message
        /// appears.
        /// </summary>
        private void btnSave_Click(object sender, EventArgs e)
        {
            try
            {
                using (UnitOfWork unitOfWork = new UnitOfWork(Session.ConnectionString, OrchidDALBase.ConnectionType.SQLite))
                {
                    // The lambda reads lblCompanyName.Text once for each company in the list, and
                    // the first exact match wins.
                    var comp = unitOfWork.Company.GetList().Where(x => x.CompanyName == lblCompanyName.Text).FirstOrDefault();
                    if (comp != null)
                    {
                        comp.ProductMaster = chkProductMaster.Checked;
                        comp.CustomerMaster = chkCustomerMaster.Checked;
                        comp.CustomerInvoice = chkCustomerInvoice.Checked;
                        comp.CustomerOrder = chkCustomerOrder.Checked;
                        comp.CustomerPayment = chkCustomerPayments.Checked;
                        comp.CustomerOutstanding = chkCustomerOutstanding.Checked;
                        comp.Stock = chkStock.Checked;

                        unitOfWork.Company.Update(comp);

                        // The local save has already happened by this point. The success popup
                        // below therefore appears whether or not the post succeeds, and only the
                        // log records a failed post.
                        if (ApiHelper.PostSettings())
                        {
                            _logger.Info("ImportWorker|" + Session.UserName + "|" + "Settings posting successfully from AddCompnay screen" + "^");
                        }
                        else
                        {
                            ErrorLogger.LogError(_logger, "Post Settings", "Settings posting failed from AddCompnay screen" + "^");
                        }
                        MessagePopup.ShowMessage(string.Format("Settings for {0} saved successfully !", comp.CompanyName));
                    }
                }
            }
            catch (Exception ex)
            {

                _logger.Fatal("ImportWorker|" + Session.UserName + "|" + ex + "^");
                _logger.Fatal("ImportWorker|" + Session.UserName + "|" + string.Empty + "^");
            
                _alertLog.Fatal("ImportWorker|" + Session.UserName + "|" + ex + "^");
                _alertLog.Fatal("ImportWorker|" + Session.UserName + "|" + string.Empty + "^");
            }
        }

        #endregion Private Methods


        /// <summary>
        /// Checks connectivity, asks for a date range and resync options, then starts the import on
        /// a new thread and returns, which leaves the UI free.
        /// </summary>
        private void btnSyncNow_Click(object sender, EventArgs e)
        {
            try
            {
                using (UnitOfWork unitOfWork = new UnitOfWork(Session.ConnectionString, OrchidDALBase.ConnectionType.SQLite))
                {
                    try
                    {
                        // The finally below restores the cursor on every path out of this block,
                        // including both early returns. Leaving through return also disposes the
                        // unit of work.
                        Cursor.Current = Cursors.WaitCursor;

                        if (!ImportWorker.IsInternetPresent())
                        {
                            MessagePopup.ShowError("Please check your internet connection!");

                            return;
                        }
                    }
                    catch (Exception ex)
                    {
                        MessagePopup.ShowError(ex.Message);

                        return;
                    }
                    finally
                    {
                        Cursor.Current = Cursors.Default;
                    }

                    // The date dialog is closed and disposed whatever it returns.
                    frmCompanySyncDate frm = new frmCompanySyncDate();
                    frm.ShowDialog();
                    if (frm.DialogResult == DialogResult.OK)
                    {
                        var startDateTime = frm._syncStartDateTime;
                        var endDateTime = frm._syncEndDateTime;
                        // Cancel, or any result other than OK, skips the sync.
                        var compny = unitOfWork.Company.GetList().Where(x => x.CompanyName == lblCompanyName.Text).FirstOrDefault();

                        if (compny != null)
                        {
                            // These values are copied into fields because the thread body reaches
                            // them only through StartDataImportLog, which takes no parameters.
                            _syncStartDate = startDateTime;
                            _syncEndDate = endDateTime;
                            _company = compny;
                            _isResyncMaster = frm._isResyncMaster;
                            _isRepostSalesOrders = frm._isRepostSalesOrders;

                            Thread thread = new Thread(new ThreadStart(() =>
                            {
                                StartDataImportLog();
                            }));

                            // The thread must be set to STA before Start because it shows a
                            // WinForms dialog. It is a foreground thread, so the process stays
                            // alive until that dialog closes.
                            thread.SetApartmentState(ApartmentState.STA);
                            thread.Start();
                        }
                    }
                    frm.Close();
                    frm.Dispose();
                }
            }
            catch (Exception ex)
            {

                _logger.Fatal("ImportWorker|" + Session.UserName + "|" + ex + "^");
                _logger.Fatal("ImportWorker|" + Session.UserName + "|" + string.Empty + "^");
            
                _alertLog.Fatal("ImportWorker|" + Session.UserName + "|" + ex + "^");
                _alertLog.Fatal("ImportWorker|" + Session.UserName + "|" + string.Empty + "^");

                // Unlike the other handlers, this one also shows the failure to the user.
                MessagePopup.ShowError(ex.Message);
            }
        }

        /// <summary>
        /// Runs on the worker thread and blocks it until the import log dialog closes. The form is
        /// explicitly closed and disposed only when the dialog returns Abort.
        /// </summary>
        private void StartDataImportLog()
        {
            frmDataImportLog frmDataImportLog = new frmDataImportLog(this._company, this._syncStartDate, this._syncEndDate, this._isResyncMaster, this._isRepostSalesOrders);
            frmDataImportLog.ShowDialog();
            if (frmDataImportLog.DialogResult == DialogResult.Abort)
            {
                frmDataImportLog.Close();
                frmDataImportLog.Dispose();
            }
        }

    }
}
