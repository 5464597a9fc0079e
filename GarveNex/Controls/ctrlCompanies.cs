/*
 * Shows the companies stored in the local SQLite database as cards and adds a company by name.
 * Load and every add attempt, whether it succeeds or fails, rebuild the cards through RefreshGrid.
 * RefreshGrid reads the PRODUCT_FILTER setting once and gives that value to every card, with the
 * cards ordered by company name. Errors while rebuilding go only to the logs. Errors while adding
 * are also shown in a popup.
 */
using DraroTra.Common;
using DraroTra.Import;
using GarveNex.Utils;
using NLog;
using OrchidDALBase;
using PriroLio.UnitOfWork;
using System;
using System.Linq;
using System.Windows.Forms;

namespace GarveNex.Controls
{
    /// <summary>
    /// One ctrlCompanyList card per company, in a flow panel directly inside this control: the
    /// cards reach RefreshGrid through Parent.Parent. Companies are added by name from Tally.
    /// </summary>
    public partial class ctrlCompanies : UserControl
    {
        /// <summary>
        /// Each failure is written as a pair of entries: the message, then an entry holding only
        /// the separator.
        /// </summary>
        private static Logger _logger = LogManager.GetLogger("AppLog");
        private static Logger _alertLog = LogManager.GetLogger("AlertLog");

        public ctrlCompanies()
        {
            InitializeComponent();
        }

        private void ctrlCompanies_Load(object sender, EventArgs e)
        {
            RefreshGrid();
        }

        public void RefreshGrid()
        {
            try
            {
                // Paired with the ResumeLayout in finally, so layout resumes even when loading
                // fails.
                flpCompanies.SuspendLayout();

                // A card calls this from its own click handler, so the old cards are disposed only
                // after that handler has returned.
                var oldCards = flpCompanies.Controls.Cast<Control>().ToList();
                flpCompanies.Controls.Clear();
                // BeginInvoke needs a window handle. Without one, the old cards are disposed
                // straight away.
                if (IsHandleCreated)
                    BeginInvoke(new Action(() => oldCards.ForEach(x => x.Dispose())));
                else
                    oldCards.ForEach(x => x.Dispose());

                using (var uow = new UnitOfWork(Session.ConnectionString, ConnectionType.SQLite))
                {
                    // Null when no PRODUCT_FILTER row exists. Every card then gets null.
                    var productFilter = uow.Settings.GetList().Where(x => x.Key == "PRODUCT_FILTER").FirstOrDefault()?.Value;

                    // An empty Company table leaves the panel empty. Otherwise cards appear
                    // alphabetically, for example "Alpha" before "Beta".
                    foreach (var company in uow.Company.GetList().OrderBy(x => x.CompanyName))
                    {
                        var card = new ctrlCompanyList
                        {
                            CompanyName = company.CompanyName,
                            ProductFilter = productFilter,
                            ProductMaster = company.ProductMaster,
                            CustomerMaster = company.CustomerMaster,
                            CustomerInvoice = company.CustomerInvoice,
                            CustomerOrder = company.CustomerOrder,
                            CustomerPayment = company.CustomerPayment,
                            CustomerOutstanding = company.CustomerOutstanding,
                            Stock = company.Stock,
                            IsActive = company.IsActive
                        };
                        // Runs after the initializer, so IsActive and the other properties are
                        // already set when it is called.
                        card.SetActiveStatus();
                        flpCompanies.Controls.Add(card);
                    }
                }
            }
            catch (Exception ex)
            {
                // Cards added before the failure stay in the panel, so the list can be partial.
                _logger.Fatal("ImportWorker|" + Session.UserName + "|" + ex + "^");
                _logger.Fatal("ImportWorker|" + Session.UserName + "|^");
                _alertLog.Fatal("ImportWorker|" + Session.UserName + "|" + ex + "^");
                _alertLog.Fatal("ImportWorker|" + Session.UserName + "|^");
            }
            finally
            {
                flpCompanies.ResumeLayout();
            }
        }

        /// <summary>
        /// GetCompanyDetails adds or refreshes the company after its Tally checks; a failed check
        /// (Tally closed, education mode, company not open) comes back as an exception, whose
        /// message is shown.
        /// </summary>
        private void btnAddCompany_Click(object sender, EventArgs e)
        {
            // Trimming makes input of only spaces count as empty.
            var companyName = txtCompanyName.Text.Trim();
            if (string.IsNullOrEmpty(companyName))
            {
                MessagePopup.ShowWarning("Please enter the company name");
                return;
            }

            try
            {
                Cursor.Current = Cursors.WaitCursor;
                // Reloaded on every add, so the call below uses the address as it is stored now.
                TallyAddress.ReadIntoSession();

                new ImportController().GetCompanyDetails(companyName);

                _logger.Info("ImportWorker|" + Session.UserName + "|Company - " + companyName + " added from Companies screen^");
                _logger.Info("ImportWorker|" + Session.UserName + "|^");
                // The text is cleared only on success, so the user can correct the name after a
                // failure.
                txtCompanyName.Clear();
                Cursor.Current = Cursors.Default;
                MessagePopup.ShowMessage("Company - " + companyName + " added successfully !");
            }
            catch (Exception ex)
            {
                _logger.Error("ImportWorker|" + Session.UserName + "|Add company - " + companyName + " failed: " + ex.Message + "^");
                _logger.Error("ImportWorker|" + Session.UserName + "|^");
                // The cursor is reset on both paths before the popup opens. Otherwise the dialog
                // would show under the wait cursor.
                Cursor.Current = Cursors.Default;
                MessagePopup.ShowError(ex.Message);
            }

            // Runs after both success and failure, so the cards match the database either way.
            RefreshGrid();
        }
    }
}
