/*
 * Lists customer payment posting confirmations from the local SQLite store and lets the user sync
 * or post them. Sync sends every unposted customer payment through ImportController.UpdateReceipt
 * and then reloads the grid. Post turns the current selection into rows, reloads each record by
 * its hidden Id and sends the batch through ApiHelper. Each handler opens its own UnitOfWork for
 * the action, and errors are logged to the application and alert logs and then swallowed, so the
 * grid keeps its previous contents.
 */
using DraroTra.Common;
using DraroTra.Import;
using DraroTra.Utils;
using PriroLio.Models;
using PriroLio.UnitOfWork;
using NLog;
using OrchidDALBase;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace GarveNex.Controls
{
    public partial class ctrlCustomerPaymentConfirmation : UserControl
    {
        private static Logger _logger = LogManager.GetLogger("AppLog");
        private static Logger _alertLog = LogManager.GetLogger("AlertLog");

        public ctrlCustomerPaymentConfirmation()
        {
            InitializeComponent();
        }

        private void ctrlCustomerPaymentConfirmation_Load(object sender, EventArgs e)
        {
            RefreshGrid();
            // Multi-select lets Post send several confirmations at once; the designer sets cell
            // selection, so the user picks cells rather than whole rows.
            this.gridViewCustomerPaymentPostingConfirmation.MultiSelect = true;
        }
        private void RefreshGrid()
        {
            try
            {
                using (UnitOfWork uow = new UnitOfWork(Session.ConnectionString, ConnectionType.SQLite))
                {
                    var domain = uow.CustomerPaymentPostingConfirmation.GetCustomerPaymentPostingData();
                    this.gridViewCustomerPaymentPostingConfirmation.DataSource = new System.Windows.Forms.BindingSource { DataSource = domain };
                    // The bound data must have an Id column: it is hidden from the user but read
                    // back by btnPost_Click to fetch each record.
                    this.gridViewCustomerPaymentPostingConfirmation.Columns["Id"].Visible = false;
                    gridViewCustomerPaymentPostingConfirmation.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
                    this.gridViewCustomerPaymentPostingConfirmation.AutoResizeColumns();
                }
                // A column's own AutoSizeMode overrides the grid-wide Fill setting, so after this
                // loop every column is sized to its content instead of stretched to the grid
                // width.
                foreach (DataGridViewColumn column in this.gridViewCustomerPaymentPostingConfirmation.Columns)
                {
                    column.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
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

        private void btnSync_Click(object sender, EventArgs e)
        {
            try
            {
                using (UnitOfWork uow = new UnitOfWork(Session.ConnectionString, ConnectionType.SQLite))
                {
                    // Posted payments are filtered out after GetList returns, so only those with
                    // IsPosted false reach UpdateReceipt.
                    List<CustomerPayment> domains = uow.CustomerPayment.GetList().Where(x => !x.IsPosted).ToList();
                    ImportController ctrl = new ImportController();
                    ctrl.UpdateReceipt(domains);

                }

                // The grid reloads only when the sync succeeds; an exception jumps to the catch
                // and the old rows stay.
                RefreshGrid();
            }
            catch (Exception ex)
            {
                _logger.Fatal("ImportWorker|" + Session.UserName + "|" + ex + "^");
                _logger.Fatal("ImportWorker|" + Session.UserName + "|^");
                _alertLog.Fatal("ImportWorker|" + Session.UserName + "|" + ex + "^");
                _alertLog.Fatal("ImportWorker|" + Session.UserName + "|^");
            }
        }

        private void btnPost_Click(object sender, EventArgs e)
        {
            try
            {
                using (UnitOfWork uow = new UnitOfWork(Session.ConnectionString, ConnectionType.SQLite))
                {
                    List<CustomerPaymentPostingConfirmation> domains = new List<CustomerPaymentPostingConfirmation>();
                    // Selected cells are mapped to their rows and merged with any fully selected
                    // rows; Union drops duplicates, so two cells in one row plus one cell in
                    // another yield two rows.
                    var selectedRows = this.gridViewCustomerPaymentPostingConfirmation.SelectedCells
                        .Cast<DataGridViewCell>()
                        .Select(c => c.OwningRow)
                        .Union(this.gridViewCustomerPaymentPostingConfirmation.SelectedRows.Cast<DataGridViewRow>())
                        .Distinct()
                        .ToList();
                    foreach (DataGridViewRow row in selectedRows)
                    {
                        Convert.ToBoolean(row.Cells["IsOptional"].Value);
                        Guid result;
                        // Records are fetched again from the store by Id rather than built from
                        // the grid cells, so the batch carries what the database holds.
                        Guid.TryParse(row.Cells["Id"].Value.ToString(), out result);
                        var domain = uow.CustomerPaymentPostingConfirmation.GetById(result);
                        domains.Add(domain);
                    }
                    // Nothing is sent when no cell or row is selected, and the grid is not
                    // reloaded after posting.
                    if (domains.Count > 0)
                    {
                        ApiHelper.PostCustomerPaymentPostingConfirmation(domains);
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

    }
}
