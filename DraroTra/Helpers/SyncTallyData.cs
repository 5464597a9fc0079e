/*
 * Runs synchronisation for each company between the local database, the import and export
 * controllers and the API helper. It works either on a schedule for a list of companies (static
 * AutoSyncData) or on demand for one company and a date range (ManualSyncData). Both paths first
 * reset the five sync-status rows to idle. Then, for each enabled company flag, they call the
 * matching import, post or fetch step; a disabled or empty step writes a 'not configured', 'not
 * started yet' or 'failed' message into that company's unposted day-status rows for today. Each
 * run uses one UnitOfWork for all reads and updates and ends by updating the company row so the
 * changed last-sync times reach the repository. Only the manual path raises StatusUpdated,
 * relaying its own and its children's progress messages.
 */
using DraroTra.Common;
using DraroTra.Export;
using DraroTra.Import;
using DraroTra.Utils;
using PriroLio.Models;
using PriroLio.UnitOfWork;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using NLog;
using System.Text.RegularExpressions;
using System.Globalization;

namespace DraroTra.Helpers
{
    /// <summary>
    /// Has no instance state besides the StatusUpdated event. AutoSyncData is static and so can
    /// never raise the event, while ManualSyncData runs on an instance and relays progress through
    /// it.
    /// </summary>
    public class SyncTallyData
    {
        #region Private variables

        /// <summary>
        /// Two NLog loggers. Unrecognised sync errors are written as fatal to both, so the alert
        /// log receives the same lines as the general log.
        /// </summary>
        private static Logger _logger = LogManager.GetLogger("AppLog");
        private static Logger _alertLog = LogManager.GetLogger("AlertLog");
        /// <summary>
        /// A 12-hour clock with an AM/PM marker. With the invariant culture, a time of 14:05:09
        /// renders as 02:05:09 PM after the date part.
        /// </summary>
        private static string _databaseDateTimeFormat = "yyyy-MM-dd hh:mm:ss tt";
        #endregion


        #region Events
        /// <summary>
        /// Raised for each status message of a manual run, whether it comes from
        /// SendStatusToDataGridViewAndNewRelic or is relayed from the import controller, export
        /// controller or API helper.
        /// </summary>
        public event EventHandler<ManualSyncStatusEventArg> StatusUpdated;
        protected virtual void OnStatusUpdated(ManualSyncStatusEventArg e)
        {
            // The null-conditional invoke drops the message silently when nothing is subscribed.
            StatusUpdated?.Invoke(this, e);
        }

        #endregion

        #region Public methods

        /// <summary>
        /// These are the five sync-status keys reset to idle at the start of every run. A key with
        /// no matching SyncStatus row is skipped by SaveSyncStatusValue rather than created.
        /// </summary>
        private static string[] syncStatusArray = new string[] {TextMessageHelper.Outstandings,
            TextMessageHelper.Skus, TextMessageHelper.Stocks, TextMessageHelper.SalesInvoices, TextMessageHelper.SalesOrders};

        /// <summary>
        /// This method syncs Tally data to Elmeren
        /// </summary>
        public static void AutoSyncData(IEnumerable<Company> activeCompanyList)
        {
            // Any exception not caught by the per-company blocks, including one from reading login
            // or settings rows, is logged to both loggers and rethrown to the caller.
            try
            {
                // One unit of work serves both phases and every company, so all repository reads
                // and updates below go through it.
                using (var uow = new UnitOfWork(Session.ConnectionString))
                {
                    // Takes the first login row. Its IsDefaultSync value is passed to the item and
                    // sales-invoice imports of every company in this run.
                    bool isDeafultSync = uow.Login.GetList().FirstOrDefault().IsDefaultSync;
                    // This is the optional product filter, split into entries only for companies
                    // that have ProductMaster enabled.
                    Settings productFilterValue = uow.Settings.GetList().Where(x => x.Key == "PRODUCT_FILTER").FirstOrDefault();
                    // Get Call
                    var processStatus = GetValueFormSettings(uow, TextMessageHelper.Process_Customer_Status);
                    // This is the customer-import throttle. When the status setting reads true,
                    // the import runs only once 120 minutes have passed since this time. A missing
                    // key yields an empty string, which DateTime.Parse rejects with a
                    // FormatException that reaches the outer catch.
                    DateTime sstart = DateTime.Parse(GetValueFormSettings(uow, TextMessageHelper.Process_Customer_Time));

                    var itempprocessStatus = GetValueFormSettings(uow, TextMessageHelper.Process_Item_Status);
                    // This is the same status and time pair for item imports, read once for the
                    // whole run.
                    DateTime sstart1 = DateTime.Parse(GetValueFormSettings(uow, TextMessageHelper.Process_Item_Time));

                    // Stays null, meaning no filter, until a ProductMaster company finds a
                    // non-empty filter value. The split is then recomputed from the same setting
                    // for each such company.
                    string[] productSplitResults = null;

                    var impController = new ImportController();                    
                    var apiHelper = new ApiHelper();

                    // Phase one handles each company passed in: it imports master data, balances,
                    // stock and invoices, then posts pending orders and payments through the
                    // export controller.
                    foreach (var company in activeCompanyList)
                    {
                        foreach (var syncStatus in syncStatusArray)
                        {
                            // The reset runs inside the company loop, so each company's steps
                            // start from idle statuses.
                            SaveSyncStatusValue(uow, syncStatus);
                        }
                        // This is a deferred query of today's day-status rows for this company not
                        // yet posted to either target. The filter runs again each time
                        // SaveDayStatusValueInDatabase enumerates it.
                        var dayStatuses = uow.DayStatus.GetList().Where(x => x.IsPostedToElmeRen == false && x.IsPostedToNewRelic == false &&
                        x.TimeStamp.Date == DateTime.Now.Date && x.CompanyId == company.Guid);

                        // A failure here stops the remaining steps for this company, including the
                        // company update at the end, but the loop still moves on to the next
                        // company.
                        try
                        {
                            // Take a status setting of true and a stored time of 10:00. A run at
                            // 11:30 (90 minutes) skips the customer import and one at 12:05 (125
                            // minutes) performs it. With the setting false, the import runs on
                            // every pass.
                            if (company.CustomerMaster)
                            {
                                // Check the value exists
                                if (Convert.ToBoolean(processStatus))
                                {
                                    // Check the date time in min
                                    if (DateTime.Now.Subtract(sstart).TotalMinutes >= 120)
                                    {
                                        impController.UpdateCustomers(company.CompanyName);
                                    }
                                }
                                else
                                {
                                    impController.UpdateCustomers(company.CompanyName);
                                }
                            }
                            else
                            {
                                // A disabled flag records this text. SaveDayStatusValueInDatabase
                                // only writes it into an empty message and sets SuccessCount to
                                // zero.
                                string message = "Process is not configured.";
                                SaveDayStatusValueInDatabase(uow, dayStatuses, TextMessageHelper.CustomerSync, message);
                            }

                            if (company.CustomerOutstanding)
                            {
                                // Balances sync at most once per 24 hours per company. If the last
                                // sync was yesterday at 09:00, a pass today at 08:00 sees 23 hours
                                // and waits.
                                if (DateTime.Now.Subtract(company.LastSyncCustomerOutStanding).TotalHours >= 24)
                                {
                                    impController.UpdateCustomerOutstanding(company.CompanyName);
                                    // The new timestamp is set on the in-memory company and
                                    // written back by uow.Company.Update at the end of this
                                    // company's block.
                                    company.LastSyncCustomerOutStanding = DateTime.Now;
                                    _logger.Debug("ImportWorker|" + Session.UserName + "|Customer Outstanding last synced on - " + company.LastSyncCustomerOutStanding.ToString() + "^");
                                    _logger.Debug("ImportWorker|" + Session.UserName + "|^");
                                }
                            }
                            else
                            {
                                string message = "Process is not configured.";
                                SaveDayStatusValueInDatabase(uow, dayStatuses, TextMessageHelper.OutStandingSync, message);
                            }

                            if (company.ProductMaster)
                            {
                                // productFilterValue is read without a null check, so a
                                // PRODUCT_FILTER settings row must exist whenever a company has
                                // ProductMaster enabled.
                                if (!string.IsNullOrEmpty(productFilterValue.Value))
                                {
                                    string productRegxPattern = @"[,;]+";
                                    // Runs of commas and semicolons count as one separator.
                                    // 'A,B;;C' splits into A, B and C, while a leading separator
                                    // yields an empty first element.
                                    productSplitResults = Regex.Split(productFilterValue.Value, productRegxPattern);
                                }
                                // Item imports follow the same 120-minute rule as customers, but
                                // use the item status and time settings.
                                if (Convert.ToBoolean(itempprocessStatus))
                                {
                                    // Check the date time in min
                                    if (DateTime.Now.Subtract(sstart1).TotalMinutes >= 120)
                                    {
                                        impController.UpdateItems(company.CompanyName, productSplitResults, isDeafultSync);
                                    }
                                }
                                else
                                {
                                    impController.UpdateItems(company.CompanyName, productSplitResults, isDeafultSync);
                                }
                            }
                            else
                            {
                                string message = "Process is not configured.";
                                SaveDayStatusValueInDatabase(uow, dayStatuses, TextMessageHelper.ItemSync, message);
                            }

                            if (company.Stock)
                            {
                                // Stock follows the same 24-hour rule as outstanding balances,
                                // keyed on LastSyncStock.
                                if (DateTime.Now.Subtract(company.LastSyncStock).TotalHours >= 24)
                                {
                                    impController.UpdateStock(company.CompanyName);
                                    company.LastSyncStock = DateTime.Now;
                                    _logger.Debug("ImportWorker|" + Session.UserName + "|Stock last synced on - " + company.LastSyncStock.ToString() + "^");
                                    _logger.Debug("ImportWorker|" + Session.UserName + "|^");
                                }
                            }
                            else
                            {
                                string message = "Process is not configured.";
                                SaveDayStatusValueInDatabase(uow, dayStatuses, TextMessageHelper.StockSync, message);
                            }

                            //CustomerInvoice
                            if (company.CustomerInvoice)
                            {
                                // Sales invoices have no time throttle and run on every pass. The
                                // default-sync flag from the login row is passed through.
                                impController.UpdateSalesInvoice(company.CompanyName, isDeafultSync);
                            }
                            else
                            {
                                string message = "Process is not configured.";
                                SaveDayStatusValueInDatabase(uow, dayStatuses, TextMessageHelper.SalesInvoiceSync, message);
                            }

                            if (company.CustomerOrder)
                            {
                                // Only this company's unposted orders tried fewer than five times
                                // are posted; RetryCount values 0 through 4 qualify.
                                var customerOrdersToRepost = uow.CustomerOrder.GetList().Where(x => x.RetryCount < 5
                                && x.IsPosted == false && x.TallyCompanyId == company.Guid).ToList();
                                // A new export controller is created here without any event
                                // subscription, so posting progress in this path shows only in the
                                // logs.
                                var exportController = new ExportController();
                                _logger.Info("ImportWorker|" + Session.UserName + "|Initiating Customer Order entries posting to Tally^");
                                _logger.Info("ImportWorker|" + Session.UserName + "|^");
                                foreach (var customerOrder in customerOrdersToRepost)
                                {
                                    exportController.PostCustomerOrderToTally(customerOrder, company);
                                }

                                // This count covers posted orders of every company and every day,
                                // not just those posted in this pass.
                                var postedCustomerOrdersCount = uow.CustomerOrder.GetList().Where(x => x.IsPosted == true).Count();
                                _logger.Info("ImportWorker|" + Session.UserName + "|" + postedCustomerOrdersCount + " Customer Orders posted to Tally^");
                                _logger.Info("ImportWorker|" + Session.UserName + "|^");

                                // Order status and deleted-order updates run whether or not any
                                // order was posted above.
                                impController.UpdateSalesOrderStatus(company.CompanyName);
                                //Deleted Sales Order
                                impController.UpdateDeletedSalesOrders(company.CompanyName);
                                // An empty post list marks the day status 'not started yet'. As a
                                // failure-type text, it only fills a message that is still empty.
                                if(customerOrdersToRepost.Count == 0)
                                {
                                    string message = "Process is not started yet";
                                    SaveDayStatusValueInDatabase(uow, dayStatuses, TextMessageHelper.CustomerOrderPost, message);
                                }
                            }
                            else
                            {
                                string message = "Process is not configured.";
                                SaveDayStatusValueInDatabase(uow, dayStatuses, TextMessageHelper.CustomerOrderPost, message);
                            }

                            if (company.CustomerPayment)
                            {
                                // Payments must match the company Guid on both CompanyId and
                                // TallyCompanyId, and must also be unposted and have a RetryCount
                                // below five.
                                var customerPaymentToRepost = uow.CustomerPayment.GetList().Where(x => x.CompanyId == company.Guid && x.RetryCount < 5
                                && x.IsPosted == false && x.TallyCompanyId == company.Guid).ToList();
                                var exportController = new ExportController();
                                _logger.Info("ImportWorker|" + Session.UserName + "|Initiating Customer Payment (Receipt) entries posting to Tally^");
                                _logger.Info("ImportWorker|" + Session.UserName + "|^");
                                foreach (var customerPayment in customerPaymentToRepost)
                                {
                                    exportController.PostCustomerPaymentToTally(customerPayment, company);
                                }

                                // Like the order count, this counts posted payments across all
                                // companies and days.
                                var postedCustomerPaymentCount = uow.CustomerPayment.GetList().Where(x => x.IsPosted == true).Count();
                                _logger.Info("ImportWorker|" + Session.UserName + "|Customer Payment posting to Tally completed^");
                                _logger.Info("ImportWorker|" + Session.UserName + "|" + postedCustomerPaymentCount + " Customer Payments posted to Tally^");
                                _logger.Info("ImportWorker|" + Session.UserName + "|^");
                                if (customerPaymentToRepost.Count == 0)
                                {
                                    string message = "Process is not started yet";
                                    SaveDayStatusValueInDatabase(uow, dayStatuses, TextMessageHelper.CustomerPaymentPost, message);
                                }
                            }
                            else
                            {
                                string message = "Process is not configured.";
                                SaveDayStatusValueInDatabase(uow, dayStatuses, TextMessageHelper.CustomerPaymentPost, message);
                            }
                            // Refresh Company
                            uow.Company.Update(company);
                        }
                        catch (Exception ex)
                        {
                            // Because && binds tighter than ||, this reads as (connection message
                            // and both Session.TallyIp and Session.TallyPort non-empty) or the
                            // not-open message. A refused connection with an empty IP or port
                            // falls through to the fatal branch.
                            if (Convert.ToString(ex.Message).Contains("Unable to connect to the remote server") && (!string.IsNullOrEmpty(Session.TallyIp) && !string.IsNullOrEmpty(Session.TallyPort))
                                || Convert.ToString(ex.Message).Contains("Tally is not open"))
                            {
                                // Known unavailability and mode messages go through ErrorLogger
                                // and skip the alert log.
                                ErrorLogger.LogError(_logger, "Import Worker", "Tally is not available for IP: " + Session.TallyIp + ", PORT: " + Session.TallyPort + "^");
                            }
                            else if (Convert.ToString(ex.Message).Contains("is not open in tally"))
                            {
                                ErrorLogger.LogError(_logger, "Import Worker", ex.Message + "^");
                            }
                            else if (Convert.ToString(ex.Message).Contains("Tally is running in education mode"))
                            {
                                ErrorLogger.LogError(_logger, "Import Worker", ex.Message + "^");
                            }
                            else
                            {
                                // Unrecognised errors are logged with the message and inner
                                // exception to both loggers. Nothing is rethrown, so the remaining
                                // companies still sync.
                                _logger.Fatal("ImportWorker|" + Session.UserName + "|Error in syncing tally data: " + ex.Message + "\r\n" + ex.InnerException?.ToString() + "^");
                                _logger.Fatal("ImportWorker|" + Session.UserName + "|^");
                                _alertLog.Fatal("ImportWorker|" + Session.UserName + "|Error in syncing tally data: " + ex.Message + "\r\n" + ex.InnerException?.ToString() + "^");
                                _alertLog.Fatal("ImportWorker|" + Session.UserName + "|^");

                            }
                        }
                    }

                    // Post Call
                    var users = uow.Login.GetList().FirstOrDefault();
                    // Phase two needs a stored token. It copies the token and user name into
                    // Session before the API helper calls, and is skipped with an error log when
                    // there is no login row or it has no token.
                    if (users != null && !string.IsNullOrEmpty(users.Token))
                    {
                        Session.Token = users.Token;
                        Session.UserName = users.UserName;
                        // Companies here are the active rows read from the database, not the list
                        // given to the method, so the two phases can cover different sets.
                        IEnumerable<Company> companies = uow.Company.GetList().Where(x => x.IsActive);
                        foreach (var company in companies)
                        {
                            // As in the first phase, only today's unposted rows of this company
                            // receive the message.
                            var dayStatuses = uow.DayStatus.GetList().Where(x => x.IsPostedToElmeRen == false &&
                            x.IsPostedToNewRelic == false && x.TimeStamp.Date == DateTime.Now.Date && x.CompanyId == company.Guid);
                            // A failure in the order fetch skips the payment fetch for this
                            // company only, and the loop continues.
                            try
                            {
                                if (company.CustomerOrder)
                                {
                                    _logger.Info("ImportWorker|" + Session.UserName + "|Get Customer Order started...^");
                                    _logger.Info("ImportWorker|" + Session.UserName + "|^");
                                    // A false return writes a failure text with the check time. A
                                    // true return leaves the day-status row untouched.
                                    var statusCustomerOrder = apiHelper.GetCustomerOrder(company);
                                    if (!statusCustomerOrder)
                                    {
                                        // For a failed check at 14:05:09, the message is 'Failed.
                                        // Last check time - ' followed by the date and 02:05:09
                                        // PM. It is stored only if the row's message is still
                                        // empty.
                                        string message = "Failed. Last check time - " + DateTime.Now.ToString(_databaseDateTimeFormat, CultureInfo.InvariantCulture);
                                        SaveDayStatusValueInDatabase(uow, dayStatuses, TextMessageHelper.CustomerOrderSync, message);
                                    }
                                    _logger.Info("ImportWorker|" + Session.UserName + "|Get Customer Order completed^");
                                    _logger.Info("ImportWorker|" + Session.UserName + "|^");
                                }
                                else
                                {
                                    string message = "Process is not configured.";
                                    SaveDayStatusValueInDatabase(uow, dayStatuses, TextMessageHelper.CustomerOrderSync, message);
                                }

                                if (company.CustomerPayment)
                                {
                                    _logger.Info("ImportWorker|" + Session.UserName + "|Get Customer Payment started...^");
                                    _logger.Info("ImportWorker|" + Session.UserName + "|^");
                                    var statusCustomerPayment = apiHelper.GetCustomerPayment(company);
                                    if (!statusCustomerPayment)
                                    {
                                        string message = "Failed. Last check time - " + DateTime.Now.ToString(_databaseDateTimeFormat, CultureInfo.InvariantCulture);
                                        SaveDayStatusValueInDatabase(uow, dayStatuses, TextMessageHelper.CustomerPaymentSync, message);
                                    }
                                    _logger.Info("ImportWorker|" + Session.UserName + "|Get Customer Payment completed^");
                                    _logger.Info("ImportWorker|" + Session.UserName + "|^");
                                }
                                else
                                {
                                    string message = "Process is not configured.";
                                    SaveDayStatusValueInDatabase(uow, dayStatuses, TextMessageHelper.CustomerPaymentSync, message);
                                }
                            }
                            catch (Exception ex)
                            {
                                _logger.Fatal("ImportWorker|" + Session.UserName + "|Error in syncing tally data: " + ex.Message + "\r\n" + ex.InnerException?.ToString() + "^");
                                _logger.Fatal("ImportWorker|" + Session.UserName + "|^");
                                _alertLog.Fatal("ImportWorker|" + Session.UserName + "|Error in syncing tally data: " + ex.Message + "\r\n" + ex.InnerException?.ToString() + "^");
                                _alertLog.Fatal("ImportWorker|" + Session.UserName + "|^");

                            }
                        }
                    }
                    else
                    {
                        // With no login row or token, only the fetch phase is skipped. Phase-one
                        // work already done for each company is not undone.
                        _logger.Error("ImportWorker|" + Session.UserName + "|No user found in database. Get API calls from Sync Tally Data failed!^");
                        _logger.Error("ImportWorker|" + Session.UserName + "|^");
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Fatal("ImportWorker|" + Session.UserName + "|Exception at Sync Tally Data^");
                _logger.Fatal("ImportWorker|" + Session.UserName + "|^");
                _logger.Fatal("ImportWorker|" + Session.UserName + "|" + ex + "^");
                _logger.Fatal("ImportWorker|" + Session.UserName + "|^");
                _alertLog.Fatal("ImportWorker|" + Session.UserName + "|Exception at Sync Tally Data^");
                _alertLog.Fatal("ImportWorker|" + Session.UserName + "|^");
                _alertLog.Fatal("ImportWorker|" + Session.UserName + "|" + ex + "^");
                _alertLog.Fatal("ImportWorker|" + Session.UserName + "|^");
                // A bare throw keeps the original stack trace, so the scheduling caller receives
                // the same exception after it has been logged.
                throw;
            }
        }

        /// <summary>
        /// Syncs data to Elmeren using start date and end date
        /// </summary>
        /// <param name="syncStartDate"></param>
        /// <param name="syncEndDate"></param>
        public void ManualSyncData(Company company, DateTime syncStartDate, DateTime syncEndDate,
            bool isResyncMaster, bool isRepostSalesOrders)
        {
            // Unlike AutoSyncData, failures here are logged and swallowed. The caller sees a
            // normal return and must rely on the logs and StatusUpdated messages.
            try
            {
                using (var uow = new UnitOfWork(Session.ConnectionString))
                {
                    // This reads the same product filter setting as the automatic path, with the
                    // same need for the row to exist when ProductMaster is on.
                    var productFilterValue = uow.Settings.GetList().Where(x => x.Key == "PRODUCT_FILTER").FirstOrDefault();
                    string[] productSplitResults = null;

                    var impController = new ImportController();
                    var exportController = new ExportController();
                    var apiHelper = new ApiHelper();

                    // The handlers forward every child status event through this instance's
                    // StatusUpdated. Removing each one before adding it leaves exactly one
                    // subscription per handler.
                    impController.StatusUpdated -= ImpController_StatusUpdated;
                    apiHelper.StatusUpdated -= ApiHelper_StatusUpdated;
                    exportController.StatusUpdated -= ExportController_StatusUpdated;
                    impController.StatusUpdated += ImpController_StatusUpdated;
                    apiHelper.StatusUpdated += ApiHelper_StatusUpdated;
                    exportController.StatusUpdated += ExportController_StatusUpdated;
                    
                    // Refreshing sync status.
                    foreach (var syncStatus in syncStatusArray)
                    {
                        // Like the automatic path, the run starts with the five sync statuses
                        // reset to idle.
                        SaveSyncStatusValue(uow, syncStatus);
                    }

                    _logger.Info("ImportWorker|" + Session.UserName + "|Manual sync process has been started^");
                    _logger.Info("ImportWorker|" + Session.UserName + "|^");
                    // This is the same deferred day-status query as phase one of AutoSyncData,
                    // built once for the single company.
                    var dayStatuses = uow.DayStatus.GetList().Where(x => x.IsPostedToElmeRen == false && x.IsPostedToNewRelic == false &&
                    x.TimeStamp.Date == DateTime.Now.Date && x.CompanyId == company.Guid);


                    if (company.CustomerMaster)
                    {
                        // The manual path has no 120-minute throttle and no 24-hour wait.
                        // isResyncMaster is passed through to the customer and item imports.
                        impController.UpdateCustomers(company.CompanyName, isResyncMaster);
                    }
                    else
                    {
                        string message = "Process is not configured.";
                        SaveDayStatusValueInDatabase(uow, dayStatuses, TextMessageHelper.CustomerSync, message);
                    }

                    if (company.CustomerOutstanding)
                    {
                        // Balances sync unconditionally here, but the timestamp is still updated,
                        // so the next automatic pass waits a further 24 hours.
                        impController.UpdateCustomerOutstanding(company.CompanyName);
                        company.LastSyncCustomerOutStanding = DateTime.Now;
                        _logger.Debug("ImportWorker|" + Session.UserName + "|Customer Outstanding last synced on - " + company.LastSyncCustomerOutStanding.ToString() + "^");
                        _logger.Debug("ImportWorker|" + Session.UserName + "|^");
                    }
                    else if(!company.CustomerOutstanding)
                    {
                        string message = "Process is not configured.";
                        SaveDayStatusValueInDatabase(uow, dayStatuses, TextMessageHelper.OutStandingSync, message);
                    }

                    if (company.ProductMaster)
                    {
                        if (!string.IsNullOrEmpty(productFilterValue.Value))
                        {
                            string productRegxPattern = @"[,;]+";
                            productSplitResults = Regex.Split(productFilterValue.Value, productRegxPattern);
                        }
                        // Items are imported with the default-sync argument forced to true, while
                        // the automatic path uses the login row's flag.
                        impController.UpdateItems(company.CompanyName, productSplitResults, true, isResyncMaster);
                    }
                    else
                    {
                        string message = "Process is not configured.";
                        SaveDayStatusValueInDatabase(uow, dayStatuses, TextMessageHelper.ItemSync, message);
                    }

                    if (company.Stock)
                    {
                        // Stock likewise runs unconditionally and restarts the 24-hour window used
                        // by the automatic path.
                        impController.UpdateStock(company.CompanyName);
                        company.LastSyncStock = DateTime.Now;
                        _logger.Debug("ImportWorker|" + Session.UserName + "|Stock last synced on - " + company.LastSyncStock.ToString() + "^");
                        _logger.Debug("ImportWorker|" + Session.UserName + "|^");
                    }
                    else if(!company.Stock)
                    {
                        string message = "Process is not configured.";
                        SaveDayStatusValueInDatabase(uow, dayStatuses, TextMessageHelper.StockSync, message);
                    }

                    //CustomerInvoice
                    if (company.CustomerInvoice)
                    {
                        // Invoices are imported for the requested start and end dates. The two
                        // true arguments replace the automatic path's default-sync flag.
                        impController.UpdateSalesInvoice(company.CompanyName, true, true, syncStartDate, syncEndDate);
                    }
                    else
                    {
                        string message = "Process is not configured.";
                        SaveDayStatusValueInDatabase(uow, dayStatuses, TextMessageHelper.SalesInvoiceSync, message);
                    }

                    if (company.CustomerOrder)
                    {
                        // Get Sales Order
                        _logger.Info("ImportWorker|" + Session.UserName + "|Get Customer Order started...^");
                        _logger.Info("ImportWorker|" + Session.UserName + "|^");
                        // Here orders are fetched first and then posted. The automatic path posts
                        // in phase one and fetches in phase two.
                        var statusCustomerOrder = apiHelper.GetCustomerOrder(company);
                        if (!statusCustomerOrder)
                        {
                            // Unlike the automatic path, this failure text carries no timestamp.
                            string message = "Failed";
                            SaveDayStatusValueInDatabase(uow, dayStatuses, TextMessageHelper.CustomerOrderSync, message);
                        }
                        _logger.Info("ImportWorker|" + Session.UserName + "|Get Customer Order completed^");
                        _logger.Info("ImportWorker|" + Session.UserName + "|^");

                        var customerOrdersToRepost = new List<CustomerOrder>();

                        if (isRepostSalesOrders)
                        {
                            // A repost ignores the retry cap. It takes every unposted order of
                            // this company whose date falls within the range, with both ends
                            // inclusive and compared by date only.
                            customerOrdersToRepost = uow.CustomerOrder.GetList().Where(x => x.IsPosted == false &&
                        x.OrderDate.Date >= syncStartDate.Date && x.OrderDate.Date <= syncEndDate.Date && x.TallyCompanyId == company.Guid).ToList();
                        }
                        else
                        {
                            // Without the repost option, the same retry cap of fewer than five
                            // attempts applies as in the automatic path.
                            customerOrdersToRepost = uow.CustomerOrder.GetList().Where(x => x.RetryCount < 5
                    && x.IsPosted == false && x.TallyCompanyId == company.Guid).ToList();
                        }

                        _logger.Info("ImportWorker|" + Session.UserName + "|Initiating Customer Order entries posting to Tally^");
                        _logger.Info("ImportWorker|" + Session.UserName + "|^");

                        foreach (var customerOrder in customerOrdersToRepost)
                        {
                            exportController.PostCustomerOrderToTally(customerOrder, company);
                        }

                        // This counts posted orders across all companies and dates, not just the
                        // ones posted in this run.
                        var postedCustomerOrdersCount = uow.CustomerOrder.GetList().Where(x => x.IsPosted == true).Count();
                        _logger.Info("ImportWorker|" + Session.UserName + "|" + postedCustomerOrdersCount + " Customer Orders posted to Tally^");
                        _logger.Info("ImportWorker|" + Session.UserName + "|^");
                        impController.UpdateSalesOrderStatus(company.CompanyName);
                        //Deleted Sales Order
                        impController.UpdateDeletedSalesOrders(company.CompanyName);
                        // Besides the day-status row, an empty post list is reported to the grid
                        // and the remote status post as a successful run with no data.
                        if (customerOrdersToRepost.Count == 0)
                        {
                            string message = "Process is not started yet";
                            SaveDayStatusValueInDatabase(uow, dayStatuses, TextMessageHelper.CustomerOrderPost, message);
                            SendStatusToDataGridViewAndNewRelic(company.CompanyName, "Customer Order Post", true, TextMessageHelper.ApiDataPostToTallyWithoutData);
                        }
                    }
                    else
                    {
                        string message = "Process is not configured.";
                        SaveDayStatusValueInDatabase(uow, dayStatuses, TextMessageHelper.CustomerOrderPost, message);
                    }

                    if (company.CustomerPayment)
                    {
                        // Get Customer Payment
                        _logger.Info("ImportWorker|" + Session.UserName + "|Get Customer Payment started...^");
                        _logger.Info("ImportWorker|" + Session.UserName + "|^");
                        // A false return marks only the payment fetch as failed; payment posting
                        // below runs regardless.
                        var statusCustomerPayment = apiHelper.GetCustomerPayment(company);
                        if (!statusCustomerPayment)
                        {
                            string message = "Failed";
                            SaveDayStatusValueInDatabase(uow, dayStatuses, TextMessageHelper.CustomerPaymentSync, message);
                        }
                        _logger.Info("ImportWorker|" + Session.UserName + "|Get Customer Payment completed^");
                        _logger.Info("ImportWorker|" + Session.UserName + "|^");

                        // There is no repost option for payments, so the retry cap applies even
                        // when isRepostSalesOrders is set.
                        var customerPaymentToRepost = uow.CustomerPayment.GetList().Where(x => x.CompanyId == company.Guid && x.RetryCount < 5
                        && x.IsPosted == false && x.TallyCompanyId == company.Guid).ToList();
                        _logger.Info("ImportWorker|" + Session.UserName + "|Initiating Customer Payment (Receipt) entries posting to Tally^");
                        _logger.Info("ImportWorker|" + Session.UserName + "|^");

                        foreach (var customerPayment in customerPaymentToRepost)
                        {
                            exportController.PostCustomerPaymentToTally(customerPayment, company);
                        }

                        var postedCustomerPaymentCount = uow.CustomerPayment.GetList().Where(x => x.IsPosted == true).Count();
                        _logger.Info("ImportWorker|" + Session.UserName + "|Customer Payment posting to Tally completed^");
                        _logger.Info("ImportWorker|" + Session.UserName + "|" + postedCustomerPaymentCount + " Customer Payments posted to Tally^");
                        _logger.Info("ImportWorker|" + Session.UserName + "|^");
                        // An empty payment list is handled the same way as orders: a 'not started
                        // yet' day status plus a success-without-data message to the grid.
                        if (customerPaymentToRepost.Count == 0)
                        {
                            string message = "Process is not started yet";
                            SaveDayStatusValueInDatabase(uow, dayStatuses, TextMessageHelper.CustomerPaymentPost, message);
                            SendStatusToDataGridViewAndNewRelic(company.CompanyName, "Customer Payment Post", true, TextMessageHelper.ApiDataPostToTallyWithoutData);
                        }
                    }
                    else
                    {
                        string message = "Process is not configured.";
                        SaveDayStatusValueInDatabase(uow, dayStatuses, TextMessageHelper.CustomerPaymentPost, message);
                    }
                    _logger.Info("ImportWorker|" + Session.UserName + "|Manual sync process has been completed^");
                    _logger.Info("ImportWorker|" + Session.UserName + "|^");

                    // Refresh 
                    uow.Company.Update(company);
                }
            }
            catch (Exception ex)
            {
                _logger.Fatal("ImportWorker|" + Session.UserName + "|Exception at Sync Tally Data^");
                _logger.Fatal("ImportWorker|" + Session.UserName + "|^");
                _logger.Fatal("ImportWorker|" + Session.UserName + "|" + ex + "^");
                _logger.Fatal("ImportWorker|" + Session.UserName + "|^");
                _alertLog.Fatal("ImportWorker|" + Session.UserName + "|Exception at Sync Tally Data^");
                _alertLog.Fatal("ImportWorker|" + Session.UserName + "|^");
                _alertLog.Fatal("ImportWorker|" + Session.UserName + "|" + ex + "^");
                _alertLog.Fatal("ImportWorker|" + Session.UserName + "|^");
            }
        }
        #endregion

        #region Private methods

        /// <summary>
        /// Sync tally success or failed status to database.
        /// Although same values we are updateing to NewRelic, user can
        /// perform sync later for some modules if sided applicaiton is
        /// closed at particular time.
        /// </summary>
        /// <param name="uow"></param>
        /// <param name="dayStatuses"></param>
        /// <param name="statusType"></param>
        /// <param name="message"></param>
        private static void SaveDayStatusValueInDatabase(UnitOfWork uow, IEnumerable<DayStatus> dayStatuses, string statusType, string message)
        {
            // Nothing happens when no unposted row exists for today or none matches statusType;
            // rows are never created here.
            if (dayStatuses.Count() > 0)
            {
                var dayStatus = dayStatuses.Where(x => x.StatusType == statusType).FirstOrDefault();
                if (dayStatus != null)
                {
                    // A message with none of the three markers counts as success: it overwrites
                    // the stored message and raises SuccessCount by one, from 2 to 3 for example.
                    if (!message.Contains("Failed") && !message.Contains("Process is not configured.") && !message.Contains("Process is not started yet"))
                    {
                        dayStatus.Message = message;
                        dayStatus.SuccessCount += 1;
                        uow.DayStatus.Update(dayStatus);
                    }
                    else
                    {
                        // A failure-type message only fills an empty message and sets SuccessCount
                        // to 0. The first such text recorded for the day stays until a success
                        // message replaces it.
                        if (string.IsNullOrEmpty(dayStatus.Message))
                        {
                            dayStatus.Message = message;
                            dayStatus.SuccessCount = 0;
                            uow.DayStatus.Update(dayStatus);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the value of the first Settings row with the key, or an empty string when there
        /// is none. Callers that parse the result get the empty string on a missing key.
        /// </summary>
        private static string GetValueFormSettings(UnitOfWork uow, string key)
        {
            var nvalue = uow.Settings.GetList().Where(x => x.Key == key).FirstOrDefault();
            if (nvalue != null)
            {
                return nvalue.Value;
            }

            return "";
        }

        /// <summary>
        /// Resets the sync status of the given ledger key to idle
        /// </summary>
        /// <param name="uow"></param>
        /// <param name="ledgerKey"></param>
        private static void SaveSyncStatusValue(UnitOfWork uow, string ledgerKey)
        {
            // Only an existing row is reset, with its error text cleared. Nothing is written when
            // no row has the key.
            var data = uow.SyncStatus.GetList().Where(x => x.LedgerKey == ledgerKey).FirstOrDefault();
            if (data != null)
            {
                data.LedgerKey = ledgerKey;
                data.LedgerValue = TextMessageHelper.Idle;
                data.LedgerErrorStatus = "";
                uow.SyncStatus.Update(data);
            }
        }

        /// <summary>
        /// Post Sync Status to NewRelic and Update the Datagrid in application.
        /// </summary>
        /// <param name="companyName"></param>
        /// <param name="processName"></param>
        /// <param name="successStatus"></param>
        /// <param name="message"></param>
        private void SendStatusToDataGridViewAndNewRelic(string companyName, string processName, bool successStatus, string message)
        {
            // One event argument serves both the remote post and the local event. SuccessStatus
            // holds the bool's text, either 'True' or 'False'.
            ManualSyncStatusEventArg updateStatusEventArg = new ManualSyncStatusEventArg
            {
                TimeStamp = DateTime.Now,
                CompanyName = companyName,
                ProcessName = processName,
                SuccessStatus = successStatus.ToString(),
                Message = message
            };

            try
            {
                // The post runs on the thread pool without being awaited, so the local event below
                // fires without waiting for it to finish.
                Task.Run(() => ApiHelper.PostManualSyncStausToNewRelic(updateStatusEventArg));
            }
            catch (Exception ex)
            {
                _logger.Fatal(ex);
                _logger.Fatal("");
            }

            // Push message to Datagrid
            OnStatusUpdated(updateStatusEventArg);
        }

        #endregion

        #region Child class notifier EventHandlers

        /// <summary>
        /// Relays import-controller messages unchanged, so subscribers of this class see child
        /// progress in the same stream as its own messages.
        /// </summary>
        private void ImpController_StatusUpdated(object sender, ManualSyncStatusEventArg e)
        {
            OnStatusUpdated(e);
        }

        /// <summary>
        /// Relays export-controller posting messages unchanged through StatusUpdated.
        /// </summary>
        private void ExportController_StatusUpdated(object sender, ManualSyncStatusEventArg e)
        {
            OnStatusUpdated(e);
        }

        /// <summary>
        /// Relays API-helper fetch messages unchanged through StatusUpdated.
        /// </summary>
        private void ApiHelper_StatusUpdated(object sender, ManualSyncStatusEventArg e)
        {
            OnStatusUpdated(e);
        }
        #endregion
    }
}
