/*
 * A WinForms user control that shows a status line and an error line for five sync areas:
 * outstandings, SKUs, stocks, sales invoices and sales orders. The values come from SyncStatus
 * records in a SQLite database. On Load and on every one-second timer tick, it opens a UnitOfWork
 * and copies each area's LedgerValue into the status label, coloured by exact text. It then opens
 * a second UnitOfWork and copies LedgerErrorStatus into the error label. The error label and its
 * ViewLog link are shown only when that text contains "Error". Clicking a ViewLog link opens that
 * area's log file from a Logs folder, or warns if the file is missing.
 */
namespace GarveNex.Controls
{
    using GarveNex.Utils;
    using DraroTra.Common;
    using DraroTra.Helpers;
    using PriroLio.UnitOfWork;
    using OrchidDALBase;
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.IO;
    using System.Linq;
    using System.Windows.Forms;

    public class ctrlSyncStatus : UserControl
    {
        /// <summary>
        /// Both loggers are written only from the catch block in commonLinkLabel_LinkClicked.
        /// </summary>
        private static NLog.Logger _logger = NLog.LogManager.GetLogger("AppLog");
        private static NLog.Logger _alertLog = NLog.LogManager.GetLogger("AlertLog");

        /// <summary>
        /// Owns the timer, so disposing this container in Dispose also stops the ticks.
        /// </summary>
        private IContainer components;
        private Label lblControlTitle;
        private Panel pnlSalesOrder;
        private Label lblSalesOrderDivider;
        private Label lblSalesOrderTitle;
        private Panel pnlCustomer;
        private Label lblCustomerDivider;
        private Label lblCustomerTitle;
        private Panel pnlSKUs;
        private Label lblSKUsDivider;
        private Label lblSKUTitle;
        private Panel pnlSalesInvoices;
        private Label lblSalesInvoicesTitle;
        private Label lblSalesInvoicesDivider;
        private Label lblSalesOrdersStatus;
        private Label lblOutstandingsStatus;
        private Label lblSKUsStatus;
        private Label lblSalesInvoicesStatus;
        private Label lblSalesOrdersError;
        private Label lblOutstandingsError;
        private Label lblSKUsError;
        private Label lblSalesInvoicesError;
        private LinkLabel linkViewLogForSalesOrders;
        private LinkLabel linkViewLogForOutstandings;
        private LinkLabel linkViewLogForSKUs;
        private LinkLabel linkViewLogForSalesInvoices;
        /// <summary>
        /// Enabled in InitializeComponent with a 1000 ms interval, so refreshes run every second
        /// until the control is disposed.
        /// </summary>
        private Timer timerSyncStaus;
        /// <summary>
        /// Holds the Stocks row; label3 is that row's divider.
        /// </summary>
        private Panel panel1;
        private LinkLabel linkViewLogForStocks;
        private Label lblStocksError;
        private Label lblStocksStatus;
        private Label label3;
        private Label lblStockTitle;

        public ctrlSyncStatus()
        {
            this.InitializeComponent();
            // The designer leaves these labels visible with placeholder text "Progress" and
            // "Error". Hiding them here means a status label appears only once its text matches a
            // known status.
            this.HideAllLabelFormElements();
        }

        private void timerSyncStaus_Tick(object sender, EventArgs e)
        {
            // Status must be read before errors. Each call opens its own UnitOfWork, so every tick
            // opens two database connections on the UI thread.
            this.LoadSyncStatusData();
            this.LoadErrorStatusData();
        }

        private void HideAllLabelFormElements()
        {
            this.lblOutstandingsStatus.Visible = false;
            this.lblSalesInvoicesStatus.Visible = false;
            this.lblSalesOrdersStatus.Visible = false;
            this.lblSKUsStatus.Visible = false;
            this.lblStocksStatus.Visible = false;
            this.lblSalesOrdersError.Visible = false;
            this.lblOutstandingsError.Visible = false;
            this.lblSalesInvoicesError.Visible = false;
            this.lblSKUsError.Visible = false;
            this.lblStocksError.Visible = false;
            this.linkViewLogForOutstandings.Visible = false;
            this.linkViewLogForSalesInvoices.Visible = false;
            this.linkViewLogForSalesOrders.Visible = false;
            this.linkViewLogForSKUs.Visible = false;
            this.linkViewLogForStocks.Visible = false;
        }

        private void ctrlSyncStatus_Load(object sender, EventArgs e)
        {
            // Repeats the tick work so the labels are filled immediately rather than one interval
            // later.
            this.LoadSyncStatusData();
            this.LoadErrorStatusData();
        }

        private void LoadSyncStatusData()
        {
            // Disposed when the using block ends, so no connection outlives a single refresh.
            using (UnitOfWork uow = new UnitOfWork(Session.ConnectionString, ConnectionType.SQLite))
            {
                //To check the sync status
                this.lblOutstandingsStatus.Text = this.GetAndSetSyncStatusValue(uow, TextMessageHelper.Outstandings);
                // Must run after Text is assigned, because CustomiseStatusLabels chooses
                // visibility and colour from the label's current text.
                this.CustomiseStatusLabels(this.lblOutstandingsStatus);

                this.lblSKUsStatus.Text = this.GetAndSetSyncStatusValue(uow, TextMessageHelper.Skus);
                this.CustomiseStatusLabels(this.lblSKUsStatus);

                this.lblStocksStatus.Text = this.GetAndSetSyncStatusValue(uow, TextMessageHelper.Stocks);
                this.CustomiseStatusLabels(this.lblStocksStatus);

                this.lblSalesInvoicesStatus.Text = this.GetAndSetSyncStatusValue(uow, TextMessageHelper.SalesInvoices);
                this.CustomiseStatusLabels(this.lblSalesInvoicesStatus);

                this.lblSalesOrdersStatus.Text = this.GetAndSetSyncStatusValue(uow, TextMessageHelper.SalesOrders);
                this.CustomiseStatusLabels(this.lblSalesOrdersStatus);
            }
        }

        private void LoadErrorStatusData()
        {
            // A missing record makes GetErrorStatus return null. WinForms stores a null Text as an
            // empty string, so the Contains checks later do not throw and the error is simply
            // hidden.
            using (UnitOfWork uow = new UnitOfWork(Session.ConnectionString, ConnectionType.SQLite))
            {
                //To check the error status            
                this.lblOutstandingsError.Text = this.GetErrorStatus(uow, TextMessageHelper.Outstandings);
                this.CustomiseErrorLabels(this.lblOutstandingsError, this.linkViewLogForOutstandings);

                this.lblSKUsError.Text = this.GetErrorStatus(uow, TextMessageHelper.Skus);
                this.CustomiseErrorLabels(this.lblSKUsError, this.linkViewLogForSKUs);

                this.lblStocksError.Text = this.GetErrorStatus(uow, TextMessageHelper.Stocks);
                this.CustomiseErrorLabels(this.lblStocksError, this.linkViewLogForStocks);

                this.lblSalesInvoicesError.Text = this.GetErrorStatus(uow, TextMessageHelper.SalesInvoices);
                this.CustomiseErrorLabels(this.lblSalesInvoicesError, this.linkViewLogForSalesInvoices);

                this.lblSalesOrdersError.Text = this.GetErrorStatus(uow, TextMessageHelper.SalesOrders);
                this.CustomiseErrorLabels(this.lblSalesOrdersError, this.linkViewLogForSalesOrders);
            }
        }

        /// <summary>
        /// Loads the whole SyncStatus list and filters it in memory by exact, case-sensitive
        /// LedgerKey; if several rows share a key, the first one wins. For a key with no row, it
        /// builds a record with Idle and an empty error status, passes it to uow.SyncStatus.Add,
        /// and returns Idle. The label therefore reads Idle on first use.
        /// </summary>
        private string GetAndSetSyncStatusValue(UnitOfWork uow, string ledgerKey)
        {
            var ledger = uow.SyncStatus.GetList().Where(x => x.LedgerKey == ledgerKey).FirstOrDefault();

            if (ledger == null)
            {
                ledger = new PriroLio.Models.SyncStatus();
                ledger.LedgerKey = ledgerKey;
                ledger.LedgerValue = TextMessageHelper.Idle;
                ledger.LedgerErrorStatus = "";

                uow.SyncStatus.Add(ledger);
                return ledger.LedgerValue;
            }

            return ledger.LedgerValue;
        }

        private string GetErrorStatus(UnitOfWork uow, string ledgerKey)
        {
            // Uses the same lookup as GetAndSetSyncStatusValue but never creates a record.
            var ledger = uow.SyncStatus.GetList().Where(x => x.LedgerKey == ledgerKey).FirstOrDefault();

            if (ledger != null)
            {
                return ledger.LedgerErrorStatus;
            }

            return null;
        }

        /// <summary>
        /// Compares the label text exactly against the known status strings. Colours follow a
        /// pattern: Idle is #333333, in-progress states are DarkGray, no-data states are Gray,
        /// with-error states are Orange and without-error states are Green. Text that matches no
        /// branch leaves the label unchanged. It stays hidden if it was never matched, or keeps the
        /// visibility and colour from an earlier tick.
        /// </summary>
        private void CustomiseStatusLabels(Label label)
        {
            if (label.Text == TextMessageHelper.Idle)
            {
                label.Visible = true;
                // An HTML hex colour, converted to a dark grey close to black.
                label.ForeColor =
                   ColorTranslator.FromHtml("#333333");
            }

            else if (label.Text == TextMessageHelper.TallyDataSyncProgress)
            {
                label.Visible = true;
                label.ForeColor = Color.DarkGray;
            }
            else if (label.Text == TextMessageHelper.TallySyncWithoutDataFromTally)
            {
                label.Visible = true;
                label.ForeColor = Color.Gray;
            }
            else if (label.Text == TextMessageHelper.TallyDataSyncWithError)
            {
                label.Visible = true;
                label.ForeColor = Color.Orange;
            }

            else if (label.Text == TextMessageHelper.TallyDataSyncWithoutError)
            {
                label.Visible = true;
                label.ForeColor = Color.Green;
            }
            else if (label.Text == TextMessageHelper.TallyDataPostProgress)
            {
                label.Visible = true;
                label.ForeColor = Color.DarkGray;
                
            }
            else if (label.Text == TextMessageHelper.ApiPostWithoutDataFormDb)
            {
                label.Visible = true;
                label.ForeColor = Color.Gray;
            }
            else if (label.Text == TextMessageHelper.TallyDataPostWithError)
            {
                label.Visible = true;
                label.ForeColor = Color.Orange;
            }

            else if (label.Text == TextMessageHelper.TallyDataPostWithoutError)
            {
                label.Visible = true;
                label.ForeColor = Color.Green;
            }
            else if (label.Text == TextMessageHelper.ApiSyncToDbProgress)
            {
                label.Visible = true;
                label.ForeColor = Color.DarkGray;
            }
            else if (label.Text == TextMessageHelper.ApiSyncWithoutDataFromElmeren)
            {
                label.Visible = true;
                label.ForeColor = Color.Gray;
            }
            else if (label.Text == TextMessageHelper.ApiToTallyPostWithError)
            {
                label.Visible = true;
                label.ForeColor = Color.Orange;
            }

            else if (label.Text == TextMessageHelper.ApiSyncToDbSyncWithoutError)
            {
                label.Visible = true;
                label.ForeColor = Color.Green;
            }
            else if (label.Text == TextMessageHelper.ApiSyncToDbWithError)
            {
                label.Visible = true;
                label.ForeColor = Color.Orange;
            }
            else if (label.Text == TextMessageHelper.ApiToTallyPostProgress)
            {
                label.Visible = true;
                label.ForeColor = Color.DarkGray;
            }
            else if (label.Text == TextMessageHelper.ApiDataPostToTallyWithoutData)
            {
                label.Visible = true;
                label.ForeColor = Color.Gray;
            }
            else if (label.Text == TextMessageHelper.ApiToTallyPostWithError)
            {
                label.Visible = true;
                label.ForeColor = Color.Orange;
            }
            else if (label.Text == TextMessageHelper.ApiToTallyPostWithoutError)
            {
                label.Visible = true;
                label.ForeColor = Color.Green;
            }

        }

        /// <summary>
        /// Uses a case-sensitive substring test. For example, "2 Errors" or "Error in row" shows
        /// the red label and its link, while an empty string or "error" hides both. Because the
        /// visible and hidden states are set together on each call, the link never outlives a
        /// cleared error.
        /// </summary>
        private void CustomiseErrorLabels(Label errorLabel, LinkLabel viewLinkLabel)
        {
            if (errorLabel.Text.Contains("Error") || errorLabel.Text.Contains("Errors"))
            {
                errorLabel.Visible = true;
                errorLabel.ForeColor = Color.Red;
                viewLinkLabel.Visible = true;
            }

            else
            {
                errorLabel.Visible = false;
                viewLinkLabel.Visible = false;
            }
        }

        /// <summary>
        /// All five ViewLog links share this handler and are told apart by a substring of the
        /// sender's Name. Each branch resolves a fixed file under a Logs folder and hands the path
        /// to Process.Start. A missing file produces a warning popup instead of an exception.
        /// </summary>
        private void commonLinkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                var linkName = (sender as LinkLabel).Name;

                if (linkName.Contains("linkViewLogForOutstandings"))
                {
                    // Goes two folders up from CommonAppDataPath, with GetFullPath collapsing the
                    // dots. For example, <base>\A\B\C becomes <base>\A\, and the result is
                    // <base>\A\Logs\OutstandingLog.txt.
                    var orderErrorLogFilePath = Path.Combine(Path.GetFullPath(Path.Combine(Application.CommonAppDataPath, @"..\..\")), @"Logs\OutstandingLog.txt");

                    if (File.Exists(orderErrorLogFilePath))
                    {
                        System.Diagnostics.Process.Start(orderErrorLogFilePath);
                    }
                    else
                    {
                        MessagePopup.ShowWarning($"File doesn't exist on path - {orderErrorLogFilePath}.Please contact elmeren support");
                    }
                }
                else if (linkName.Contains("linkViewLogForSKUs"))
                {
                    var orderErrorLogFilePath = Path.Combine(Path.GetFullPath(Path.Combine(Application.CommonAppDataPath, @"..\..\")), @"Logs\SKULog.txt");

                    if (File.Exists(orderErrorLogFilePath))
                    {
                        System.Diagnostics.Process.Start(orderErrorLogFilePath);
                    }
                    else
                    {
                        MessagePopup.ShowWarning($"File doesn't exist on path - {orderErrorLogFilePath}.Please contact elmeren support");
                    }
                }
                else if (linkName.Contains("linkViewLogForStocks"))
                {
                    var orderErrorLogFilePath = Path.Combine(Path.GetFullPath(Path.Combine(Application.CommonAppDataPath, @"..\..\")), @"Logs\StockLog.txt");

                    if (File.Exists(orderErrorLogFilePath))
                    {
                        System.Diagnostics.Process.Start(orderErrorLogFilePath);
                    }
                    else
                    {
                        MessagePopup.ShowWarning($"File doesn't exist on path - {orderErrorLogFilePath}.Please contact elmeren support");
                    }
                }
                else if (linkName.Contains("linkViewLogForSalesInvoices"))
                {
                    var orderErrorLogFilePath = Path.Combine(Path.GetFullPath(Path.Combine(Application.CommonAppDataPath, @"..\..\")), @"Logs\SalesInvoiceLog.txt");

                    if (File.Exists(orderErrorLogFilePath))
                    {
                        System.Diagnostics.Process.Start(orderErrorLogFilePath);
                    }
                    else
                    {
                        MessagePopup.ShowWarning($"File doesn't exist on path - {orderErrorLogFilePath}.Please contact elmeren support");
                    }
                }
                else if (linkName.Contains("linkViewLogForSalesOrder"))
                {
                    // "linkViewLogForSalesOrder" matches linkViewLogForSalesOrders as a prefix.
                    // None of the earlier names contain it, so only the sales-orders link reaches
                    // this branch.
                    var orderErrorLogFilePath = Path.Combine(Path.GetFullPath(Path.Combine(Application.CommonAppDataPath, @"..\..\")), @"Logs\SalesOrderLog.txt");

                    if (File.Exists(orderErrorLogFilePath))
                    {
                        System.Diagnostics.Process.Start(orderErrorLogFilePath);
                    }
                    else
                    {
                        MessagePopup.ShowWarning($"File doesn't exist on path - {orderErrorLogFilePath}.Please contact elmeren support");
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure here is logged and swallowed, so the UI keeps running. This includes
                // a sender that is not a LinkLabel (null Name) or a Process.Start error. Each
                // logger gets two pipe-separated Fatal lines: one with the exception and one with
                // only the user name.
                _logger.Fatal("ImportWorker|" + Session.UserName + "|" + ex + "^");
                _logger.Fatal("ImportWorker|" + Session.UserName + "|^");
                _alertLog.Fatal("ImportWorker|" + Session.UserName + "|" + ex + "^");
                _alertLog.Fatal("ImportWorker|" + Session.UserName + "|^");
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Disposing components also disposes the timer, which stops further ticks.
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays out five 721x70 rows at y 83, 159, 234, 310 and 386, in the order outstandings,
        /// SKUs, stocks, sales invoices and sales orders. Each row has the same internal positions.
        /// The code enables the timer here and wires the Load handler last. Layout is suspended
        /// while children are added, then resumed and performed once per panel and for the control
        /// itself.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            this.lblControlTitle = new Label();
            this.pnlSalesOrder = new Panel();
            this.linkViewLogForSalesOrders = new LinkLabel();
            this.lblSalesOrdersError = new Label();
            this.lblSalesOrdersStatus = new Label();
            this.lblSalesOrderDivider = new Label();
            this.lblSalesOrderTitle = new Label();
            this.pnlCustomer = new Panel();
            this.linkViewLogForOutstandings = new LinkLabel();
            this.lblOutstandingsError = new Label();
            this.lblOutstandingsStatus = new Label();
            this.lblCustomerDivider = new Label();
            this.lblCustomerTitle = new Label();
            this.pnlSKUs = new Panel();
            this.linkViewLogForSKUs = new LinkLabel();
            this.lblSKUsError = new Label();
            this.lblSKUsStatus = new Label();
            this.lblSKUsDivider = new Label();
            this.lblSKUTitle = new Label();
            this.pnlSalesInvoices = new Panel();
            this.linkViewLogForSalesInvoices = new LinkLabel();
            this.lblSalesInvoicesError = new Label();
            this.lblSalesInvoicesStatus = new Label();
            this.lblSalesInvoicesTitle = new Label();
            this.lblSalesInvoicesDivider = new Label();
            this.timerSyncStaus = new Timer(this.components);
            this.panel1 = new Panel();
            this.linkViewLogForStocks = new LinkLabel();
            this.lblStocksError = new Label();
            this.lblStocksStatus = new Label();
            this.label3 = new Label();
            this.lblStockTitle = new Label();
            this.pnlSalesOrder.SuspendLayout();
            this.pnlCustomer.SuspendLayout();
            this.pnlSKUs.SuspendLayout();
            this.pnlSalesInvoices.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // lblControlTitle
            // 
            this.lblControlTitle.AutoSize = true;
            this.lblControlTitle.Font = new Font("Microsoft Sans Serif", 18F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.lblControlTitle.Location = new Point(9, 12);
            this.lblControlTitle.Name = "lblControlTitle";
            this.lblControlTitle.Size = new Size(276, 29);
            this.lblControlTitle.TabIndex = 0;
            this.lblControlTitle.Text = "Synchronization Status";
            // 
            // pnlSalesOrder
            // 
            this.pnlSalesOrder.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.pnlSalesOrder.Controls.Add(this.linkViewLogForSalesOrders);
            this.pnlSalesOrder.Controls.Add(this.lblSalesOrdersError);
            this.pnlSalesOrder.Controls.Add(this.lblSalesOrdersStatus);
            this.pnlSalesOrder.Controls.Add(this.lblSalesOrderDivider);
            this.pnlSalesOrder.Controls.Add(this.lblSalesOrderTitle);
            this.pnlSalesOrder.Location = new Point(20, 386);
            this.pnlSalesOrder.Name = "pnlSalesOrder";
            this.pnlSalesOrder.Size = new Size(721, 70);
            this.pnlSalesOrder.TabIndex = 11;
            // 
            // linkViewLogForSalesOrders
            // 
            this.linkViewLogForSalesOrders.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.linkViewLogForSalesOrders.AutoSize = true;
            this.linkViewLogForSalesOrders.Font = new Font("Microsoft Sans Serif", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.linkViewLogForSalesOrders.Location = new Point(644, 40);
            this.linkViewLogForSalesOrders.Name = "linkViewLogForSalesOrders";
            this.linkViewLogForSalesOrders.Size = new Size(54, 15);
            this.linkViewLogForSalesOrders.TabIndex = 9;
            this.linkViewLogForSalesOrders.TabStop = true;
            this.linkViewLogForSalesOrders.Text = "ViewLog";
            this.linkViewLogForSalesOrders.LinkClicked += new LinkLabelLinkClickedEventHandler(this.commonLinkLabel_LinkClicked);
            // 
            // lblSalesOrdersError
            // 
            this.lblSalesOrdersError.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.lblSalesOrdersError.AutoSize = true;
            this.lblSalesOrdersError.Font = new Font("Microsoft Sans Serif", 11.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.lblSalesOrdersError.ForeColor = Color.Red;
            this.lblSalesOrdersError.Location = new Point(578, 39);
            this.lblSalesOrdersError.Name = "lblSalesOrdersError";
            this.lblSalesOrdersError.Size = new Size(42, 18);
            this.lblSalesOrdersError.TabIndex = 8;
            this.lblSalesOrdersError.Text = "Error";
            // 
            // lblSalesOrdersStatus
            // 
            this.lblSalesOrdersStatus.Anchor = AnchorStyles.Top | AnchorStyles.Bottom;
            this.lblSalesOrdersStatus.AutoSize = true;
            this.lblSalesOrdersStatus.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.lblSalesOrdersStatus.ForeColor = Color.Black;
            this.lblSalesOrdersStatus.Location = new Point(241, 40);
            this.lblSalesOrdersStatus.Name = "lblSalesOrdersStatus";
            this.lblSalesOrdersStatus.Size = new Size(63, 16);
            this.lblSalesOrdersStatus.TabIndex = 7;
            this.lblSalesOrdersStatus.Text = "Progress";
            // 
            // lblSalesOrderDivider
            // 
            this.lblSalesOrderDivider.BorderStyle = BorderStyle.Fixed3D;
            this.lblSalesOrderDivider.Dock = DockStyle.Bottom;
            this.lblSalesOrderDivider.ForeColor = SystemColors.ActiveCaptionText;
            this.lblSalesOrderDivider.Location = new Point(0, 68);
            this.lblSalesOrderDivider.Margin = new Padding(0);
            this.lblSalesOrderDivider.Name = "lblSalesOrderDivider";
            this.lblSalesOrderDivider.Size = new Size(721, 2);
            this.lblSalesOrderDivider.TabIndex = 6;
            // 
            // lblSalesOrderTitle
            // 
            this.lblSalesOrderTitle.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.lblSalesOrderTitle.AutoSize = true;
            this.lblSalesOrderTitle.Font = new Font("Century Gothic", 11.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.lblSalesOrderTitle.ForeColor = Color.Black;
            this.lblSalesOrderTitle.Location = new Point(3, 35);
            this.lblSalesOrderTitle.Name = "lblSalesOrderTitle";
            this.lblSalesOrderTitle.Size = new Size(98, 20);
            this.lblSalesOrderTitle.TabIndex = 5;
            this.lblSalesOrderTitle.Text = "Sales Orders";
            // 
            // pnlCustomer
            // 
            this.pnlCustomer.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.pnlCustomer.Controls.Add(this.linkViewLogForOutstandings);
            this.pnlCustomer.Controls.Add(this.lblOutstandingsError);
            this.pnlCustomer.Controls.Add(this.lblOutstandingsStatus);
            this.pnlCustomer.Controls.Add(this.lblCustomerDivider);
            this.pnlCustomer.Controls.Add(this.lblCustomerTitle);
            this.pnlCustomer.Location = new Point(20, 83);
            this.pnlCustomer.Name = "pnlCustomer";
            this.pnlCustomer.Size = new Size(721, 70);
            this.pnlCustomer.TabIndex = 12;
            // 
            // linkViewLogForOutstandings
            // 
            this.linkViewLogForOutstandings.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.linkViewLogForOutstandings.AutoSize = true;
            this.linkViewLogForOutstandings.Font = new Font("Microsoft Sans Serif", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.linkViewLogForOutstandings.Location = new Point(644, 40);
            this.linkViewLogForOutstandings.Name = "linkViewLogForOutstandings";
            this.linkViewLogForOutstandings.Size = new Size(54, 15);
            this.linkViewLogForOutstandings.TabIndex = 11;
            this.linkViewLogForOutstandings.TabStop = true;
            this.linkViewLogForOutstandings.Text = "ViewLog";
            this.linkViewLogForOutstandings.LinkClicked += new LinkLabelLinkClickedEventHandler(this.commonLinkLabel_LinkClicked);
            // 
            // lblOutstandingsError
            // 
            this.lblOutstandingsError.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.lblOutstandingsError.AutoSize = true;
            this.lblOutstandingsError.Font = new Font("Microsoft Sans Serif", 11.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.lblOutstandingsError.ForeColor = Color.Red;
            this.lblOutstandingsError.Location = new Point(578, 39);
            this.lblOutstandingsError.Name = "lblOutstandingsError";
            this.lblOutstandingsError.Size = new Size(42, 18);
            this.lblOutstandingsError.TabIndex = 10;
            this.lblOutstandingsError.Text = "Error";
            // 
            // lblOutstandingsStatus
            // 
            this.lblOutstandingsStatus.Anchor = AnchorStyles.Top | AnchorStyles.Bottom;
            this.lblOutstandingsStatus.AutoSize = true;
            this.lblOutstandingsStatus.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.lblOutstandingsStatus.ForeColor = Color.Black;
            this.lblOutstandingsStatus.Location = new Point(241, 40);
            this.lblOutstandingsStatus.Name = "lblOutstandingsStatus";
            this.lblOutstandingsStatus.Size = new Size(63, 16);
            this.lblOutstandingsStatus.TabIndex = 9;
            this.lblOutstandingsStatus.Text = "Progress";
            // 
            // lblCustomerDivider
            // 
            this.lblCustomerDivider.BorderStyle = BorderStyle.Fixed3D;
            this.lblCustomerDivider.Dock = DockStyle.Bottom;
            this.lblCustomerDivider.ForeColor = SystemColors.ActiveCaptionText;
            this.lblCustomerDivider.Location = new Point(0, 68);
            this.lblCustomerDivider.Margin = new Padding(0);
            this.lblCustomerDivider.Name = "lblCustomerDivider";
            this.lblCustomerDivider.Size = new Size(721, 2);
            this.lblCustomerDivider.TabIndex = 8;
            // 
            // lblCustomerTitle
            // 
            this.lblCustomerTitle.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.lblCustomerTitle.AutoSize = true;
            this.lblCustomerTitle.Font = new Font("Century Gothic", 11.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.lblCustomerTitle.ForeColor = Color.Black;
            this.lblCustomerTitle.Location = new Point(3, 35);
            this.lblCustomerTitle.Name = "lblCustomerTitle";
            this.lblCustomerTitle.Size = new Size(167, 20);
            this.lblCustomerTitle.TabIndex = 7;
            this.lblCustomerTitle.Text = "Outstanding Summary";
            // 
            // pnlSKUs
            // 
            this.pnlSKUs.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.pnlSKUs.Controls.Add(this.linkViewLogForSKUs);
            this.pnlSKUs.Controls.Add(this.lblSKUsError);
            this.pnlSKUs.Controls.Add(this.lblSKUsStatus);
            this.pnlSKUs.Controls.Add(this.lblSKUsDivider);
            this.pnlSKUs.Controls.Add(this.lblSKUTitle);
            this.pnlSKUs.Location = new Point(20, 159);
            this.pnlSKUs.Name = "pnlSKUs";
            this.pnlSKUs.Size = new Size(721, 70);
            this.pnlSKUs.TabIndex = 13;
            // 
            // linkViewLogForSKUs
            // 
            this.linkViewLogForSKUs.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.linkViewLogForSKUs.AutoSize = true;
            this.linkViewLogForSKUs.Font = new Font("Microsoft Sans Serif", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.linkViewLogForSKUs.Location = new Point(644, 40);
            this.linkViewLogForSKUs.Name = "linkViewLogForSKUs";
            this.linkViewLogForSKUs.Size = new Size(54, 15);
            this.linkViewLogForSKUs.TabIndex = 13;
            this.linkViewLogForSKUs.TabStop = true;
            this.linkViewLogForSKUs.Text = "ViewLog";
            this.linkViewLogForSKUs.LinkClicked += new LinkLabelLinkClickedEventHandler(this.commonLinkLabel_LinkClicked);
            // 
            // lblSKUsError
            // 
            this.lblSKUsError.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.lblSKUsError.AutoSize = true;
            this.lblSKUsError.Font = new Font("Microsoft Sans Serif", 11.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.lblSKUsError.ForeColor = Color.Red;
            this.lblSKUsError.Location = new Point(578, 39);
            this.lblSKUsError.Name = "lblSKUsError";
            this.lblSKUsError.Size = new Size(42, 18);
            this.lblSKUsError.TabIndex = 12;
            this.lblSKUsError.Text = "Error";
            // 
            // lblSKUsStatus
            // 
            this.lblSKUsStatus.Anchor = AnchorStyles.Top | AnchorStyles.Bottom;
            this.lblSKUsStatus.AutoSize = true;
            this.lblSKUsStatus.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.lblSKUsStatus.ForeColor = Color.Black;
            this.lblSKUsStatus.Location = new Point(241, 40);
            this.lblSKUsStatus.Name = "lblSKUsStatus";
            this.lblSKUsStatus.Size = new Size(63, 16);
            this.lblSKUsStatus.TabIndex = 11;
            this.lblSKUsStatus.Text = "Progress";
            // 
            // lblSKUsDivider
            // 
            this.lblSKUsDivider.BorderStyle = BorderStyle.Fixed3D;
            this.lblSKUsDivider.Dock = DockStyle.Bottom;
            this.lblSKUsDivider.ForeColor = SystemColors.ActiveCaptionText;
            this.lblSKUsDivider.Location = new Point(0, 68);
            this.lblSKUsDivider.Margin = new Padding(0);
            this.lblSKUsDivider.Name = "lblSKUsDivider";
            this.lblSKUsDivider.Size = new Size(721, 2);
            this.lblSKUsDivider.TabIndex = 10;
            // 
            // lblSKUTitle
            // 
            this.lblSKUTitle.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.lblSKUTitle.AutoSize = true;
            this.lblSKUTitle.Font = new Font("Century Gothic", 11.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.lblSKUTitle.ForeColor = Color.Black;
            this.lblSKUTitle.Location = new Point(3, 35);
            this.lblSKUTitle.Name = "lblSKUTitle";
            this.lblSKUTitle.Size = new Size(42, 20);
            this.lblSKUTitle.TabIndex = 9;
            this.lblSKUTitle.Text = "SKUs";
            // 
            // pnlSalesInvoices
            // 
            this.pnlSalesInvoices.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.pnlSalesInvoices.Controls.Add(this.linkViewLogForSalesInvoices);
            this.pnlSalesInvoices.Controls.Add(this.lblSalesInvoicesError);
            this.pnlSalesInvoices.Controls.Add(this.lblSalesInvoicesStatus);
            this.pnlSalesInvoices.Controls.Add(this.lblSalesInvoicesTitle);
            this.pnlSalesInvoices.Controls.Add(this.lblSalesInvoicesDivider);
            this.pnlSalesInvoices.Location = new Point(20, 310);
            this.pnlSalesInvoices.Name = "pnlSalesInvoices";
            this.pnlSalesInvoices.Size = new Size(721, 70);
            this.pnlSalesInvoices.TabIndex = 14;
            // 
            // linkViewLogForSalesInvoices
            // 
            this.linkViewLogForSalesInvoices.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.linkViewLogForSalesInvoices.AutoSize = true;
            this.linkViewLogForSalesInvoices.Font = new Font("Microsoft Sans Serif", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.linkViewLogForSalesInvoices.Location = new Point(644, 40);
            this.linkViewLogForSalesInvoices.Name = "linkViewLogForSalesInvoices";
            this.linkViewLogForSalesInvoices.Size = new Size(54, 15);
            this.linkViewLogForSalesInvoices.TabIndex = 15;
            this.linkViewLogForSalesInvoices.TabStop = true;
            this.linkViewLogForSalesInvoices.Text = "ViewLog";
            this.linkViewLogForSalesInvoices.LinkClicked += new LinkLabelLinkClickedEventHandler(this.commonLinkLabel_LinkClicked);
            // 
            // lblSalesInvoicesError
            // 
            this.lblSalesInvoicesError.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.lblSalesInvoicesError.AutoSize = true;
            this.lblSalesInvoicesError.Font = new Font("Microsoft Sans Serif", 11.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.lblSalesInvoicesError.ForeColor = Color.Red;
            this.lblSalesInvoicesError.Location = new Point(578, 39);
            this.lblSalesInvoicesError.Name = "lblSalesInvoicesError";
            this.lblSalesInvoicesError.Size = new Size(42, 18);
            this.lblSalesInvoicesError.TabIndex = 14;
            this.lblSalesInvoicesError.Text = "Error";
            // 
            // lblSalesInvoicesStatus
            // 
            this.lblSalesInvoicesStatus.Anchor = AnchorStyles.Top | AnchorStyles.Bottom;
            this.lblSalesInvoicesStatus.AutoSize = true;
            this.lblSalesInvoicesStatus.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.lblSalesInvoicesStatus.ForeColor = Color.Black;
            this.lblSalesInvoicesStatus.Location = new Point(241, 40);
            this.lblSalesInvoicesStatus.Name = "lblSalesInvoicesStatus";
            this.lblSalesInvoicesStatus.Size = new Size(63, 16);
            this.lblSalesInvoicesStatus.TabIndex = 13;
            this.lblSalesInvoicesStatus.Text = "Progress";
            // 
            // lblSalesInvoicesTitle
            // 
            this.lblSalesInvoicesTitle.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.lblSalesInvoicesTitle.AutoSize = true;
            this.lblSalesInvoicesTitle.Font = new Font("Century Gothic", 11.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.lblSalesInvoicesTitle.ForeColor = Color.Black;
            this.lblSalesInvoicesTitle.Location = new Point(3, 35);
            this.lblSalesInvoicesTitle.Name = "lblSalesInvoicesTitle";
            this.lblSalesInvoicesTitle.Size = new Size(112, 20);
            this.lblSalesInvoicesTitle.TabIndex = 12;
            this.lblSalesInvoicesTitle.Text = "Sales Invoices";
            // 
            // lblSalesInvoicesDivider
            // 
            this.lblSalesInvoicesDivider.BorderStyle = BorderStyle.Fixed3D;
            this.lblSalesInvoicesDivider.Dock = DockStyle.Bottom;
            this.lblSalesInvoicesDivider.ForeColor = SystemColors.ActiveCaptionText;
            this.lblSalesInvoicesDivider.Location = new Point(0, 68);
            this.lblSalesInvoicesDivider.Margin = new Padding(0);
            this.lblSalesInvoicesDivider.Name = "lblSalesInvoicesDivider";
            this.lblSalesInvoicesDivider.Size = new Size(721, 2);
            this.lblSalesInvoicesDivider.TabIndex = 11;
            // 
            // timerSyncStaus
            // 
            this.timerSyncStaus.Enabled = true;
            this.timerSyncStaus.Interval = 1000;
            this.timerSyncStaus.Tick += new EventHandler(this.timerSyncStaus_Tick);
            // 
            // panel1
            // 
            this.panel1.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.panel1.Controls.Add(this.linkViewLogForStocks);
            this.panel1.Controls.Add(this.lblStocksError);
            this.panel1.Controls.Add(this.lblStocksStatus);
            this.panel1.Controls.Add(this.label3);
            this.panel1.Controls.Add(this.lblStockTitle);
            this.panel1.Location = new Point(20, 234);
            this.panel1.Name = "panel1";
            this.panel1.Size = new Size(721, 70);
            this.panel1.TabIndex = 15;
            // 
            // linkViewLogForStocks
            // 
            this.linkViewLogForStocks.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.linkViewLogForStocks.AutoSize = true;
            this.linkViewLogForStocks.Font = new Font("Microsoft Sans Serif", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.linkViewLogForStocks.Location = new Point(644, 40);
            this.linkViewLogForStocks.Name = "linkViewLogForStocks";
            this.linkViewLogForStocks.Size = new Size(54, 15);
            this.linkViewLogForStocks.TabIndex = 9;
            this.linkViewLogForStocks.TabStop = true;
            this.linkViewLogForStocks.Text = "ViewLog";
            this.linkViewLogForStocks.LinkClicked += new LinkLabelLinkClickedEventHandler(this.commonLinkLabel_LinkClicked);
            // 
            // lblStocksError
            // 
            this.lblStocksError.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.lblStocksError.AutoSize = true;
            this.lblStocksError.Font = new Font("Microsoft Sans Serif", 11.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.lblStocksError.ForeColor = Color.Red;
            this.lblStocksError.Location = new Point(578, 39);
            this.lblStocksError.Name = "lblStocksError";
            this.lblStocksError.Size = new Size(42, 18);
            this.lblStocksError.TabIndex = 8;
            this.lblStocksError.Text = "Error";
            // 
            // lblStocksStatus
            // 
            this.lblStocksStatus.Anchor = AnchorStyles.Top | AnchorStyles.Bottom;
            this.lblStocksStatus.AutoSize = true;
            this.lblStocksStatus.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.lblStocksStatus.ForeColor = Color.Black;
            this.lblStocksStatus.Location = new Point(241, 40);
            this.lblStocksStatus.Name = "lblStocksStatus";
            this.lblStocksStatus.Size = new Size(63, 16);
            this.lblStocksStatus.TabIndex = 7;
            this.lblStocksStatus.Text = "Progress";
            // 
            // label3
            // 
            this.label3.BorderStyle = BorderStyle.Fixed3D;
            this.label3.Dock = DockStyle.Bottom;
            this.label3.ForeColor = SystemColors.ActiveCaptionText;
            this.label3.Location = new Point(0, 68);
            this.label3.Margin = new Padding(0);
            this.label3.Name = "label3";
            this.label3.Size = new Size(721, 2);
            this.label3.TabIndex = 6;
            // 
            // lblStockTitle
            // 
            this.lblStockTitle.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.lblStockTitle.AutoSize = true;
            this.lblStockTitle.Font = new Font("Century Gothic", 11.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.lblStockTitle.ForeColor = Color.Black;
            this.lblStockTitle.Location = new Point(3, 35);
            this.lblStockTitle.Name = "lblStockTitle";
            this.lblStockTitle.Size = new Size(55, 20);
            this.lblStockTitle.TabIndex = 5;
            this.lblStockTitle.Text = "Stocks";
            // 
            // ctrlSyncStatus
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.White;
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.pnlSalesInvoices);
            this.Controls.Add(this.pnlSKUs);
            this.Controls.Add(this.pnlCustomer);
            this.Controls.Add(this.pnlSalesOrder);
            this.Controls.Add(this.lblControlTitle);
            this.Name = "ctrlSyncStatus";
            this.Size = new Size(842, 487);
            this.Load += new EventHandler(this.ctrlSyncStatus_Load);
            this.pnlSalesOrder.ResumeLayout(false);
            this.pnlSalesOrder.PerformLayout();
            this.pnlCustomer.ResumeLayout(false);
            this.pnlCustomer.PerformLayout();
            this.pnlSKUs.ResumeLayout(false);
            this.pnlSKUs.PerformLayout();
            this.pnlSalesInvoices.ResumeLayout(false);
            this.pnlSalesInvoices.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
