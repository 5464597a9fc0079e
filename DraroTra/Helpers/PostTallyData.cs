/*
 * Pushes pending local records for each company to a remote API in pages of 100, then writes a
 * per-day outcome line for each kind of record back into the local SQLite store. AutoPostData
 * walks a list of companies, raises no events and lets exceptions reach its caller. ManualPostData
 * handles one company, forwards ApiHelper status events through StatusUpdated and logs exceptions
 * instead of rethrowing them. Both read the first Login row, copy its token and user name into
 * Session, and run sections gated by Company flags. After each paged post,
 * SaveDayStatusValueInDatabase and SaveSyncStatusInDb update today's DayStatus rows and the
 * matching SyncStatus row through the same UnitOfWork.
 */
using DraroTra.Common;
using DraroTra.Utils;
using PriroLio.Models;
using PriroLio.UnitOfWork;
using NLog;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Threading.Tasks;

namespace DraroTra.Helpers
{
    /// <summary>
    /// Holds the two posting routines and the status helpers they share; the only instance state is
    /// the set of StatusUpdated subscribers, used by ManualPostData and its helpers.
    /// </summary>
    public class PostTallyData
    {
        /// <summary>
        /// _logger receives progress and error lines; _alertLog receives a copy of the fatal lines
        /// written by ManualPostData's catch block.
        /// </summary>
        private static Logger _logger = LogManager.GetLogger("AppLog");
        private static Logger _alertLog = LogManager.GetLogger("AlertLog");
        /// <summary>
        /// Format for the 'Last check time' stamp in DayStatus messages: a 12-hour clock with an
        /// AM/PM marker, rendered with the invariant culture so the marker is AM or PM whatever the
        /// machine locale; an hour of 14 prints as 02 followed by PM.
        /// </summary>
        private static string _databaseDateTimeFormat = "yyyy-MM-dd hh:mm:ss tt";
        public const string GET_TOKEN_URL = "https://broker.example/v1/login";
        /// <summary>
        /// Page size for every paged post. The page count is the ceiling of the row count over this
        /// value: 250 pending rows give 250 / 100 = 2, plus 1 for the remainder of 50, so three
        /// calls cover rows 0-99, 100-199 and 200-249. Zero rows give zero pages.
        /// </summary>
        private static int API_PAGE_SIZE = 100;

        /// <summary>
        /// Raised with per-process results during ManualPostData, both for events forwarded from
        /// ApiHelper and for those built by SendStatusToDataGridViewAndNewRelic; AutoPostData never
        /// raises it.
        /// </summary>
        public event EventHandler<ManualSyncStatusEventArg> StatusUpdated;

        /// <summary>
        /// Copies the delegate into a local before the null-conditional call, so a subscriber
        /// removed on another thread between the check and the call can't turn it into a null
        /// invocation.
        /// </summary>
        protected virtual void OnStatusUpdated(ManualSyncStatusEventArg e)
        {
            var handler = StatusUpdated;
            handler?.Invoke(this, e);
        }
        /// <summary>
        /// Runs the full post for every company in the list on one UnitOfWork, reusing a single
        /// ApiHelper whose _companyName is switched per company. Sections run in this order:
        /// customers, outstandings, items, stock, payment status, customer order status, sales
        /// invoices, order status. The catch block rethrows, so exceptions reach the caller with
        /// their original stack trace.
        /// </summary>
        public static void AutoPostData(IEnumerable<Company> activeCompanyList)
        {
            try
            {
                // One SQLite unit of work spans all companies, so every DayStatus and SyncStatus
                // update below goes through this instance; it is disposed when the method ends or
                // throws.
                using (UnitOfWork uow = new UnitOfWork(Session.ConnectionString, OrchidDALBase.ConnectionType.SQLite))
                {
                    // Only the first Login row is used, and its token must be non-empty before
                    // anything is posted; otherwise the else branch at the end only logs the
                    // reason.
                    var login = uow.Login.GetList().FirstOrDefault();
                    if (login != null && !String.IsNullOrEmpty(login.Token))
                    {
                        // Session is process-wide state that the log lines read and ApiHelper can
                        // use, so these values must be set before the first post.
                        Session.Token = login.Token;
                        Session.UserName = login.UserName;

                        // Shared page counter, overwritten by each section before its loop.
                        int totalCount = 0;
                        ApiHelper apiHelper = new ApiHelper();

                        foreach (Company company in activeCompanyList)
                        {
                            // Set before any section so every instance post for this company
                            // carries its name.
                            apiHelper._companyName = company.CompanyName;
                            #region Sync Customer Master
                            if (company.CustomerMaster)
                            {
                                // Starts false so that an empty list, where the loop never runs,
                                // falls into the 'not started' branch rather than the success
                                // branch.
                                bool customerMasterApiStatus = false;
                                // Today's DayStatus rows for this company that neither IsPostedTo
                                // flag marks. The Where is deferred and only enumerated inside
                                // SaveDayStatusValueInDatabase, so DateTime.Now in the filter is
                                // read at that point, after the posts.
                                IEnumerable<DayStatus> listCP = uow.DayStatus.GetList().Where(x => x.IsPostedToNewRelic == false && x.IsPostedToElmeRen == false && x.TimeStamp.Date == DateTime.Now.Date && x.CompanyId == company.Guid);
                                // Pending customers are rows not yet posted with RetryCount below
                                // 5. ToList fixes the set so the count and the Skip/Take pages
                                // agree.
                                List<Customers> customers = uow.Customers.GetList().Where(x => x.CompanyId == company.Guid && x.RetryCount < 5 && x.IsPosted == false).ToList();
                                // Integer division counts the full pages; the remainder check adds
                                // a final short page.
                                totalCount = customers.Count() / API_PAGE_SIZE;

                                // For exactly 100 pending rows, 100 % 100 is 0, so no extra page
                                // is added and one call is made.
                                if ((customers.Count % API_PAGE_SIZE) != 0)
                                {
                                    totalCount += 1;
                                }
                                // Log lines use an 'ImportWorker|user|text^' layout, each followed
                                // by an empty entry of the same shape.
                                _logger.Info("ImportWorker|" + Session.UserName + "|Post Customer Master started...^");
                                _logger.Info("ImportWorker|" + Session.UserName + "|^");

                                //Sync by page in loop
                                for (int index = 0; index < totalCount; index++)
                                {
                                    _logger.Info("ImportWorker|" + Session.UserName + "|Page: " + (index + 1) + "^");
                                    _logger.Info("ImportWorker|" + Session.UserName + "|^");
                                    // The page index selects rows index*100 through index*100+99;
                                    // with 250 rows, index 2 skips 200 and Take yields the last
                                    // 50.
                                    customerMasterApiStatus = apiHelper.PostCustomer(customers.Skip(index * API_PAGE_SIZE).Take(API_PAGE_SIZE).ToList());
                                    // A failed page stops the section and leaves later pages for a
                                    // later run; the status keeps the failing page's false value.
                                    if (!customerMasterApiStatus)
                                        break;
                                }
                                // There are three outcomes: false with rows means a page failed,
                                // false with no rows means nothing was sent, and otherwise every
                                // page returned true. The message text decides how
                                // SaveDayStatusValueInDatabase treats the result, because it looks
                                // for 'Failed' and the two 'Process is...' phrases.
                                if (!customerMasterApiStatus && customers.Count > 0)
                                {
                                    // The stamp is the current time in _databaseDateTimeFormat;
                                    // the 'Failed' prefix is what marks this as a failure-type
                                    // message.
                                    string customerStatusValue = "Failed. Last check time - " + DateTime.Now.ToString(_databaseDateTimeFormat, CultureInfo.InvariantCulture);
                                    SaveDayStatusValueInDatabase(uow, listCP, TextMessageHelper.CustomerPost, customerStatusValue);
                                }
                                else if (!customerMasterApiStatus && customers.Count == 0)
                                {
                                    // This text marks a section with nothing pending. It counts as
                                    // a failure-type message, so it is only stored when the
                                    // DayStatus Message is empty.
                                    string customerStatusValue = "Process is not started yet";
                                    SaveDayStatusValueInDatabase(uow, listCP, TextMessageHelper.CustomerPost, customerStatusValue);
                                }
                                else
                                {
                                    // Success reports the pending count taken at the start, which
                                    // equals the rows sent because no page failed.
                                    string customerStatusValue = "Success. Total Customer posted -  " + customers.Count + " .Last check time - " + DateTime.Now.ToString(_databaseDateTimeFormat, CultureInfo.InvariantCulture);
                                    SaveDayStatusValueInDatabase(uow, listCP, TextMessageHelper.CustomerPost, customerStatusValue);
                                }
                                _logger.Info("ImportWorker|" + Session.UserName + "|Post Customer Master completed" + "^");
                                _logger.Info("ImportWorker|" + Session.UserName + "|^");
                            }
                            #endregion

                            #region Sync Customer Outstanding
                            // Outstandings, stock, payments and customer orders record 'Process is
                            // not configured.' in their else branch when the flag is off;
                            // customers, items and sales invoices record nothing in that case.
                            if (company.CustomerOutstanding)
                            {
                                bool custOutstandingApiStatus = false;
                                IEnumerable<DayStatus> listCP = uow.DayStatus.GetList().Where(x => x.IsPostedToNewRelic == false && x.IsPostedToElmeRen == false && x.TimeStamp.Date == DateTime.Now.Date && x.CompanyId == company.Guid);
                                // The SyncStatus row keyed by the outstandings ledger key. It may
                                // be null, in which case SaveSyncStatusInDb does nothing.
                                SyncStatus syncStatus = GetSyncStatusObject(uow, TextMessageHelper.Outstandings);
                                List<CustomerOutstanding> customerOutstandings = uow.CustomerOutstanding.GetList().Where(x => x.CompanyId == company.Guid && x.RetryCount < 5 && x.IsPosted == false).ToList();
                                // Replaces the count left by the customer section; with 0 rows it
                                // becomes 0 and the loop is skipped.
                                totalCount = customerOutstandings.Count() / API_PAGE_SIZE;

                                if ((customerOutstandings.Count % API_PAGE_SIZE) != 0)
                                {
                                    totalCount += 1;
                                }
                                _logger.Info("ImportWorker|" + Session.UserName + "|Post Customer Outstanding started...^");
                                _logger.Info("ImportWorker|" + Session.UserName + "|^");

                                //Sync by page in loop
                                for (int index = 0; index < totalCount; index++)
                                {
                                    _logger.Info("ImportWorker|" + Session.UserName + "|Page: " + (index + 1) + "^");
                                    _logger.Info("ImportWorker|" + Session.UserName + "|^");
                                    // Same paging as customers: the outstandings call receives at
                                    // most 100 rows at a time.
                                    custOutstandingApiStatus = apiHelper.PostCustomerOutstanding(customerOutstandings.Skip(index * API_PAGE_SIZE).Take(API_PAGE_SIZE).ToList());
                                    if (!custOutstandingApiStatus)
                                        break;
                                }
                                // An empty pending list marks the SyncStatus row as synced without
                                // data, separately from the DayStatus message written below.
                                if (customerOutstandings.Count == 0)
                                {
                                    SaveSyncStatusInDb(uow, syncStatus, SyncStatusCondition.ApiSyncWithoutData);
                                }
                                if (!custOutstandingApiStatus && customerOutstandings.Count > 0)
                                {
                                    string customerOutstandingStatusValue = "Failed. Last check time - " + DateTime.Now.ToString(_databaseDateTimeFormat, CultureInfo.InvariantCulture);
                                    SaveDayStatusValueInDatabase(uow, listCP, TextMessageHelper.OutStandingPost, customerOutstandingStatusValue);
                                }
                                else if (!custOutstandingApiStatus && customerOutstandings.Count == 0)
                                {
                                    string customerOutstandingStatusValue = "Process is not started yet";
                                    SaveDayStatusValueInDatabase(uow, listCP, TextMessageHelper.OutStandingPost, customerOutstandingStatusValue);
                                }
                                else
                                {
                                    string customerOutstandingStatusValue = "Success. Total Customer Outstandings posted -  " + customerOutstandings.Count + " .Last check time - " + DateTime.Now.ToString(_databaseDateTimeFormat, CultureInfo.InvariantCulture);
                                    SaveDayStatusValueInDatabase(uow, listCP, TextMessageHelper.OutStandingPost, customerOutstandingStatusValue);
                                }
                                _logger.Info("ImportWorker|" + Session.UserName + "|Post Customer Outstanding completed" + "^");
                                _logger.Info("ImportWorker|" + Session.UserName + "|^");
                            }
                            else
                            {
                                // The else branch builds its own DayStatus query to record the
                                // unconfigured state.
                                IEnumerable<DayStatus> listCP = uow.DayStatus.GetList().Where(x => x.IsPostedToNewRelic == false && x.IsPostedToElmeRen == false && x.TimeStamp.Date == DateTime.Now.Date && x.CompanyId == company.Guid);
                                string customerOutstandingStatusValue = "Process is not configured.";
                                SaveDayStatusValueInDatabase(uow, listCP, TextMessageHelper.OutStandingPost, customerOutstandingStatusValue);
                            }
                            #endregion

                            #region Sync Item Master
                            // There is no else branch, so with ProductMaster off the item
                            // DayStatus row is left as it was.
                            if (company.ProductMaster)
                            {
                                bool itemMasterApiStatus = false;
                                IEnumerable<DayStatus> listCP = uow.DayStatus.GetList().Where(x => x.IsPostedToNewRelic == false && x.IsPostedToElmeRen == false && x.TimeStamp.Date == DateTime.Now.Date && x.CompanyId == company.Guid);
                                SyncStatus syncStatus = GetSyncStatusObject(uow, TextMessageHelper.Skus);
                                // Same pending rule as the other sections: IsPosted false and
                                // RetryCount under 5, scoped to this company's Guid.
                                List<Items> items = uow.Items.GetList().Where(x => x.CompanyId == company.Guid && x.RetryCount < 5 && x.IsPosted == false).ToList();
                                totalCount = items.Count() / API_PAGE_SIZE;

                                if ((items.Count % API_PAGE_SIZE) != 0)
                                {
                                    totalCount += 1;
                                }
                                _logger.Info("ImportWorker|" + Session.UserName + "|Post Items started...^");
                                _logger.Info("ImportWorker|" + Session.UserName + "|^");

                                //Sync by page in loop
                                for (int index = 0; index < totalCount; index++)
                                {
                                    _logger.Info("ImportWorker|" + Session.UserName + "|Page: " + (index + 1) + "^");
                                    _logger.Info("ImportWorker|" + Session.UserName + "|^");
                                    // A true result for one page says nothing about later pages;
                                    // only the last value reached is kept.
                                    itemMasterApiStatus = apiHelper.PostItems(items.Skip(index * API_PAGE_SIZE).Take(API_PAGE_SIZE).ToList());
                                    if (!itemMasterApiStatus)
                                        break;
                                }
                                // Here completion is logged before the status writes, unlike the
                                // customer sections, which log it afterwards.
                                _logger.Info("ImportWorker|" + Session.UserName + "|Post Items completed" + "^");
                                _logger.Info("ImportWorker|" + Session.UserName + "|^");
                                if (items.Count == 0)
                                {
                                    SaveSyncStatusInDb(uow, syncStatus, SyncStatusCondition.ApiSyncWithoutData);
                                }
                                if (!itemMasterApiStatus && items.Count > 0)
                                {
                                    string itemMasterStatusValue = "Failed. Last check time - " + DateTime.Now.ToString(_databaseDateTimeFormat, CultureInfo.InvariantCulture);
                                    SaveDayStatusValueInDatabase(uow, listCP, TextMessageHelper.ItemPost, itemMasterStatusValue);
                                }
                                else if (!itemMasterApiStatus && items.Count == 0)
                                {
                                    string itemMasterStatusValue = "Process is not started yet";
                                    SaveDayStatusValueInDatabase(uow, listCP, TextMessageHelper.ItemPost, itemMasterStatusValue);
                                }
                                else
                                {
                                    string itemMasterStatusValue = "Success. Total Product Masters posted -  " + items.Count + " .Last check time - " + DateTime.Now.ToString(_databaseDateTimeFormat, CultureInfo.InvariantCulture);
                                    SaveDayStatusValueInDatabase(uow, listCP, TextMessageHelper.ItemPost, itemMasterStatusValue);
                                }
                            }
                            #endregion

                            #region Sync Stock
                            // Stock follows the items pattern, but its else branch records a 'not
                            // configured' line.
                            if (company.Stock)
                            {
                                bool stockApiStatus = false;
                                IEnumerable<DayStatus> listCP = uow.DayStatus.GetList().Where(x => x.IsPostedToNewRelic == false && x.IsPostedToElmeRen == false && x.TimeStamp.Date == DateTime.Now.Date && x.CompanyId == company.Guid);
                                // Keyed by the stock ledger key; this row only changes when no
                                // stock is pending.
                                SyncStatus syncStatus = GetSyncStatusObject(uow, TextMessageHelper.Stocks);
                                List<Stock> stocks = uow.Stock.GetList().Where(x => x.CompanyId == company.Guid && x.RetryCount < 5 && x.IsPosted == false).ToList();
                                totalCount = stocks.Count() / API_PAGE_SIZE;

                                if ((stocks.Count % API_PAGE_SIZE) != 0)
                                {
                                    totalCount += 1;
                                }
                                _logger.Info("ImportWorker|" + Session.UserName + "|Post Stock started...^");
                                _logger.Info("ImportWorker|" + Session.UserName + "|^");

                                //Sync by page in loop
                                for (int index = 0; index < totalCount; index++)
                                {
                                    _logger.Info("ImportWorker|" + Session.UserName + "|Page: " + (index + 1) + "^");
                                    _logger.Info("ImportWorker|" + Session.UserName + "|^");
                                    stockApiStatus = apiHelper.PostStock(stocks.Skip(index * API_PAGE_SIZE).Take(API_PAGE_SIZE).ToList());
                                    if (!stockApiStatus)
                                        break;
                                }
                                _logger.Info("ImportWorker|" + Session.UserName + "|Post Stock completed" + "^");
                                _logger.Info("ImportWorker|" + Session.UserName + "|^");
                                if (stocks.Count == 0)
                                {
                                    SaveSyncStatusInDb(uow, syncStatus, SyncStatusCondition.ApiSyncWithoutData);
                                }
                                if (!stockApiStatus && stocks.Count > 0)
                                {
                                    string stockStatusValue = "Failed. Last check time - " + DateTime.Now.ToString(_databaseDateTimeFormat, CultureInfo.InvariantCulture);
                                    SaveDayStatusValueInDatabase(uow, listCP, TextMessageHelper.StockPost, stockStatusValue);
                                }
                                else if (!stockApiStatus && stocks.Count == 0)
                                {
                                    string stockStatusValue = "Process is not started yet";
                                    SaveDayStatusValueInDatabase(uow, listCP, TextMessageHelper.StockPost, stockStatusValue);
                                }
                                else
                                {
                                    string stockStatusValue = "Success. Total Stocks posted -  " + stocks.Count + " .Last check time - " + DateTime.Now.ToString(_databaseDateTimeFormat, CultureInfo.InvariantCulture);
                                    SaveDayStatusValueInDatabase(uow, listCP, TextMessageHelper.StockPost, stockStatusValue);
                                }
                            }
                            else
                            {
                                IEnumerable<DayStatus> listCP = uow.DayStatus.GetList().Where(x => x.IsPostedToNewRelic == false && x.IsPostedToElmeRen == false && x.TimeStamp.Date == DateTime.Now.Date && x.CompanyId == company.Guid);
                                string stockStatusValue = "Process is not configured.";
                                SaveDayStatusValueInDatabase(uow, listCP, TextMessageHelper.StockPost, stockStatusValue);
                            }

                            #endregion

                            #region Sync Customer Payment Posted Status
                            // Payment rows already marked posted are sent again as a posted-status
                            // update. When the flag is on, this section writes no DayStatus and
                            // does not use the result of ApiHelper.PostCustomerPostedPayment.
                            if (company.CustomerPayment)
                            {
                                // Filters by TallyCompanyId rather than CompanyId and applies no
                                // RetryCount limit, so every posted row for the company is
                                // included on each run.
                                List<CustomerPayment> customerPaymentsPosted = uow.CustomerPayment.GetList().Where(x => x.IsPosted == true && x.TallyCompanyId == company.Guid).ToList();
                                if (customerPaymentsPosted.Count > 0)
                                {
                                    _logger.Info("ImportWorker|" + Session.UserName + "|Initiating Customer Payments posted status for posted entries" + "^");
                                    _logger.Info("ImportWorker|" + Session.UserName + "|^");
                                    // This is a static call, so the per-company ApiHelper instance
                                    // and its _companyName play no part here.
                                    ApiHelper.PostCustomerPostedPayment(customerPaymentsPosted);
                                    _logger.Info("ImportWorker|" + Session.UserName + "|Customer Payments status posting completed" + "^");
                                    _logger.Info("ImportWorker|" + Session.UserName + "|^");
                                }

                            }
                            else
                            {
                                // Payments record 'not configured' when the flag is off, but
                                // nothing when it is on.
                                IEnumerable<DayStatus> listCP = uow.DayStatus.GetList().Where(x => x.IsPostedToNewRelic == false && x.IsPostedToElmeRen == false && x.TimeStamp.Date == DateTime.Now.Date && x.CompanyId == company.Guid);
                                string customerPaymentStatusValue = "Process is not configured.";
                                SaveDayStatusValueInDatabase(uow, listCP, TextMessageHelper.CustomerPaymentPost, customerPaymentStatusValue);
                            }
                            #endregion

                            #region Sync Customer Orders Status
                            // Orders that are posted but not yet confirmed are sent in one call,
                            // without paging.
                            if (company.CustomerOrder)
                            {
                                // Stays false when no such orders exist, so the 'posting failed'
                                // line is also logged in that case.
                                bool result = false;
                                _logger.Info("ImportWorker|" + Session.UserName + "|Posting Customer Order Status started..." + "^");
                                // Both CompanyId and TallyCompanyId must equal the company Guid
                                // here; ManualPostData checks TallyCompanyId only.
                                List<CustomerOrder> customerOrdersPosted = uow.CustomerOrder.GetList().Where(x => x.CompanyId == company.Guid && x.IsConfirmed == false && x.IsPosted == true && x.TallyCompanyId == company.Guid).ToList();
                                if (customerOrdersPosted.Count > 0)
                                {
                                    // ApiHelper.PostCustomerOrder is static and returns a single
                                    // bool for the whole batch.
                                    result = ApiHelper.PostCustomerOrder(customerOrdersPosted);
                                    _logger.Info("ImportWorker|" + Session.UserName + "|Posted Customer Orders count - " + customerOrdersPosted.Count + "^");
                                    _logger.Info("ImportWorker|" + Session.UserName + "|^");
                                }

                                if (result)
                                {
                                    _logger.Info("ImportWorker|" + Session.UserName + "|Customer Order status posted successfully" + "^");
                                }
                                else
                                {
                                    _logger.Info("ImportWorker|" + Session.UserName + "|Customer Order status posting failed. Please check logs for detail" + "^");
                                }
                                _logger.Info("ImportWorker|" + Session.UserName + "|^");
                            }
                            else
                            {
                                IEnumerable<DayStatus> listCP = uow.DayStatus.GetList().Where(x => x.IsPostedToNewRelic == false && x.IsPostedToElmeRen == false && x.TimeStamp.Date == DateTime.Now.Date && x.CompanyId == company.Guid);
                                string customerOrderStatusValue = "Process is not configured.";
                                SaveDayStatusValueInDatabase(uow, listCP, TextMessageHelper.CustomerOrderPost, customerOrderStatusValue);
                            }
                            #endregion
                            #region Sync Sales invoices
                            // In this method sales invoices run after customer orders;
                            // ManualPostData runs them before.
                            if (company.CustomerInvoice)
                            {
                                bool salesInvoiceApiStatus = false;
                                IEnumerable<DayStatus> listCP = uow.DayStatus.GetList().Where(x => x.IsPostedToNewRelic == false && x.IsPostedToElmeRen == false && x.TimeStamp.Date == DateTime.Now.Date && x.CompanyId == company.Guid);
                                SyncStatus syncStatus = GetSyncStatusObject(uow, TextMessageHelper.SalesInvoices);
                                List<SalesInvoice> salesInvoices = uow.SalesInvoice.GetList().Where(x => x.CompanyId == company.Guid && x.RetryCount < 5 && x.IsPosted == false).ToList();
                                totalCount = salesInvoices.Count() / API_PAGE_SIZE;

                                if ((salesInvoices.Count % API_PAGE_SIZE) != 0)
                                {
                                    totalCount += 1;
                                }
                                _logger.Info("ImportWorker|" + Session.UserName + "|Post Sales Invoice started...^");
                                _logger.Info("ImportWorker|" + Session.UserName + "|^");

                                //Sync by page in loop
                                for (int index = 0; index < totalCount; index++)
                                {
                                    _logger.Info("ImportWorker|" + Session.UserName + "|Page: " + (index + 1) + "^");
                                    _logger.Info("ImportWorker|" + Session.UserName + "|^");
                                    // Invoices are paged like the masters, 100 per call, through
                                    // the shared ApiHelper instance.
                                    salesInvoiceApiStatus = apiHelper.PostSalesInvoice(salesInvoices.Skip(index * API_PAGE_SIZE).Take(API_PAGE_SIZE).ToList());
                                    if (!salesInvoiceApiStatus)
                                        break;

                                }
                                if (salesInvoices.Count == 0)
                                {
                                    SaveSyncStatusInDb(uow, syncStatus, SyncStatusCondition.ApiSyncWithoutData);
                                }
                                if (!salesInvoiceApiStatus && salesInvoices.Count > 0)
                                {
                                    string salesInvoiceStatusValue = "Failed. Last check time - " + DateTime.Now.ToString(_databaseDateTimeFormat, CultureInfo.InvariantCulture);
                                    SaveDayStatusValueInDatabase(uow, listCP, TextMessageHelper.SalesInvoicePost, salesInvoiceStatusValue);
                                }
                                else if (!salesInvoiceApiStatus && salesInvoices.Count == 0)
                                {
                                    string salesInvoiceStatusValue = "Process is not started yet";
                                    SaveDayStatusValueInDatabase(uow, listCP, TextMessageHelper.SalesInvoicePost, salesInvoiceStatusValue);
                                }
                                else
                                {
                                    string salesInvoiceStatusValue = "Success. Total Sales Invoices posted -  " + salesInvoices.Count + " .Last check time - " + DateTime.Now.ToString(_databaseDateTimeFormat, CultureInfo.InvariantCulture);
                                    SaveDayStatusValueInDatabase(uow, listCP, TextMessageHelper.SalesInvoicePost, salesInvoiceStatusValue);
                                }
                                _logger.Info("ImportWorker|" + Session.UserName + "|Post Sales Invoice completed" + "^");
                                _logger.Info("ImportWorker|" + Session.UserName + "|^");
                            }
                            #endregion

                            #region Sync Order Status
                            // Order status needs both the CustomerOrder and the OrderStatus flag;
                            // if either is off, nothing is posted or recorded.
                            if (company.CustomerOrder)
                            {
                                if (company.OrderStatus)
                                {
                                    List<OrderStatus> orderStatuses = uow.OrderStatus.GetList().Where(x => x.CompanyId == company.Guid && x.RetryCount < 5 && x.IsPosted == false).ToList();
                                    totalCount = orderStatuses.Count() / API_PAGE_SIZE;

                                    if ((orderStatuses.Count % API_PAGE_SIZE) != 0)
                                    {
                                        totalCount += 1;
                                    }
                                    _logger.Info("ImportWorker|" + Session.UserName + "|Post Order Status started..." + "^");
                                    _logger.Info("ImportWorker|" + Session.UserName + "|^");

                                    for (int index = 0; index < totalCount; index++)
                                    {
                                        _logger.Info("ImportWorker|" + Session.UserName + "|Page: " + (index + 1) + "^");
                                        _logger.Info("ImportWorker|" + Session.UserName + "|^");

                                        // The result is local to each page, so a failure only ends
                                        // the loop; this section writes no DayStatus or
                                        // SyncStatus.
                                        bool orderStatusPostingResult = ApiHelper.PostOrderStatus(
                                            orderStatuses.Skip(index * API_PAGE_SIZE).Take(API_PAGE_SIZE).ToList());
                                        if (!orderStatusPostingResult)
                                            break;
                                    }
                                    _logger.Info("ImportWorker|" + Session.UserName + "|Post Order Status completed" + "^");
                                    _logger.Info("ImportWorker|" + Session.UserName + "|^");
                                }
                            }
                            #endregion
                            // Logged once per company after all sections, whatever their outcome.
                            _logger.Info("ImportWorker|" + Session.UserName + "|Post tally data completed for company: " + company.CompanyName + "^");
                            _logger.Info("ImportWorker|" + Session.UserName + "|^");
                        }
                    }
                    #region Token or user not found
                    else
                    {
                        // These cases are only logged; with no user or no token the method returns
                        // normally after writing the errors.
                        if (login == null)
                        {
                            _logger.Error("ImportWorker|" + Session.UserName + "|No user found in database. Post Data failed!^");
                            _logger.Error("ImportWorker|" + Session.UserName + "|^");
                        }
                        else if (string.IsNullOrEmpty(login.Token))
                        {
                            _logger.Error("ImportWorker|" + Session.UserName + "|"
                                                             + "Token is empty for user - " + login.UserName + ". Post Data failed!^");
                            _logger.Error("ImportWorker|" + Session.UserName + "|^");
                        }
                    }
                    #endregion
                }
            }
            catch (Exception)
            {
                // Rethrows with the original stack trace; the using block has already disposed the
                // unit of work by the time control reaches here.
                throw;
            }
        }

        /// <summary>
        /// Posts one company and reports each section's outcome through StatusUpdated as well as
        /// DayStatus. Sections run in this order: customers, outstandings, items, stock, sales
        /// invoices, customer order status, order status, payment status. Every exception,
        /// including the two thrown for a missing user or token, ends in the catch block, which
        /// logs it and returns, so callers see no exception.
        /// </summary>
        public void ManualPostData(Company company)
        {
            try
            {
                using (UnitOfWork uow = new UnitOfWork(Session.ConnectionString, OrchidDALBase.ConnectionType.SQLite))
                {
                    // As in AutoPostData, only the first Login row counts; a missing row or an
                    // empty token throws in the else branch below.
                    var login = uow.Login.GetList().FirstOrDefault();
                    if (login != null && !String.IsNullOrEmpty(login.Token))
                    {
                        // Overwrites the same process-wide Session values that AutoPostData sets.
                        Session.Token = login.Token;
                        Session.UserName = login.UserName;

                        // var infers int here; every paged section below reuses this counter.
                        var totalCount = 0;
                        ApiHelper apiHelper = new ApiHelper();
                        // One ApiHelper serves this company; its events are forwarded below.
                        apiHelper._companyName = company.CompanyName;

                        // Removing the handler before adding it keeps at most one copy on this
                        // instance, so each ApiHelper event reaches StatusUpdated once.
                        apiHelper.StatusUpdated -= ApiHelper_StatusUpdated;
                        apiHelper.StatusUpdated += ApiHelper_StatusUpdated;

                        #region Sync Customer Master
                        if (company.CustomerMaster)
                        {
                            bool customerMasterApiStatus = false;
                            IEnumerable<DayStatus> listCP = uow.DayStatus.GetList().Where(x => x.IsPostedToNewRelic == false && x.IsPostedToElmeRen == false && x.TimeStamp.Date == DateTime.Now.Date && x.CompanyId == company.Guid);
                            List<Customers> customers = uow.Customers.GetList().Where(x => x.CompanyId == company.Guid && x.RetryCount < 5 && x.IsPosted == false).ToList();
                            totalCount = customers.Count() / API_PAGE_SIZE;

                            if ((customers.Count % API_PAGE_SIZE) != 0)
                            {
                                totalCount += 1;
                            }
                            // The 'Manual - ' prefix separates these log lines from those of the
                            // automatic run.
                            _logger.Info("ImportWorker|" + Session.UserName + "|Manual - Post Customer Master started...^");
                            _logger.Info("ImportWorker|" + Session.UserName + "|^");

                            //Sync by page in loop
                            for (int index = 0; index < totalCount; index++)
                            {
                                _logger.Info("ImportWorker|" + Session.UserName + "|Page: " + (index + 1) + "^");
                                _logger.Info("ImportWorker|" + Session.UserName + "|^");
                                customerMasterApiStatus = apiHelper.PostCustomer(customers.Skip(index * API_PAGE_SIZE).Take(API_PAGE_SIZE).ToList());
                                if (!customerMasterApiStatus)
                                    break;
                            }
                            // Unlike AutoPostData, the no-data and success branches also raise a
                            // status event; this method raises none on the failure branch.
                            if (!customerMasterApiStatus && customers.Count > 0)
                            {
                                string customerMasterStatusValue = "Failed. Last check time - " + DateTime.Now.ToString(_databaseDateTimeFormat, CultureInfo.InvariantCulture);
                                SaveDayStatusValueInDatabase(uow, listCP, TextMessageHelper.CustomerPost, customerMasterStatusValue);
                            }
                            else if (!customerMasterApiStatus && customers.Count == 0)
                            {
                                string customerMasterStatusValue = "Process is not started yet";
                                SaveDayStatusValueInDatabase(uow, listCP, TextMessageHelper.CustomerPost, customerMasterStatusValue);
                                // Sent with a true success flag and the no-data text, so a
                                // subscriber sees an empty run as a successful one.
                                SendStatusToDataGridViewAndNewRelic(company.CompanyName, "Customer Post", true, TextMessageHelper.ApiPostWithoutDataFormDb);
                            }
                            else
                            {
                                string customerMasterStatusValue = "Success. Total Customer posted -  " + customers.Count + " .Last check time - " + DateTime.Now.ToString(_databaseDateTimeFormat, CultureInfo.InvariantCulture);
                                SaveDayStatusValueInDatabase(uow, listCP, TextMessageHelper.CustomerPost, customerMasterStatusValue);
                                // The literal process name ends up in the event's ProcessName
                                // field.
                                SendStatusToDataGridViewAndNewRelic(company.CompanyName, "Customer Post", true, TextMessageHelper.TallyDataPostWithoutError);
                            }
                            _logger.Info("ImportWorker|" + Session.UserName + "|Manual - Post Customer Master completed^");
                            _logger.Info("ImportWorker|" + Session.UserName + "|^");

                        }
                        #endregion

                        #region Sync Customer Outstanding
                        if (company.CustomerOutstanding)
                        {
                            bool custOutstandingApiStatus = false;
                            IEnumerable<DayStatus> listCP = uow.DayStatus.GetList().Where(x => x.IsPostedToNewRelic == false && x.IsPostedToElmeRen == false && x.TimeStamp.Date == DateTime.Now.Date && x.CompanyId == company.Guid);
                            SyncStatus syncStatus = GetSyncStatusObject(uow, TextMessageHelper.Outstandings);
                            List<CustomerOutstanding> customerOutstandings = uow.CustomerOutstanding.GetList().Where(x => x.CompanyId == company.Guid && x.RetryCount < 5 && x.IsPosted == false).ToList();
                            totalCount = customerOutstandings.Count() / API_PAGE_SIZE;

                            if ((customerOutstandings.Count % API_PAGE_SIZE) != 0)
                            {
                                totalCount += 1;
                            }
                            _logger.Info("ImportWorker|" + Session.UserName + "|Manual - Post Customer Outstanding started...^");
                            _logger.Info("ImportWorker|" + Session.UserName + "|^");

                            //Sync by page in loop
                            for (int index = 0; index < totalCount; index++)
                            {
                                _logger.Info("ImportWorker|" + Session.UserName + "|Page: " + (index + 1) + "^");
                                _logger.Info("ImportWorker|" + Session.UserName + "|^");
                                custOutstandingApiStatus = apiHelper.PostCustomerOutstanding(customerOutstandings.Skip(index * API_PAGE_SIZE).Take(API_PAGE_SIZE).ToList());
                                if (!custOutstandingApiStatus)
                                    break;
                            }
                            // Written before the DayStatus message, so for an empty list the
                            // SyncStatus ledger and the 'not started' DayStatus line both record
                            // the same run.
                            if (customerOutstandings.Count == 0)
                            {
                                SaveSyncStatusInDb(uow, syncStatus, SyncStatusCondition.ApiSyncWithoutData);
                            }
                            if (!custOutstandingApiStatus && customerOutstandings.Count > 0)
                            {
                                string customerOutstandingStatusValue = "Failed. Last check time - " + DateTime.Now.ToString(_databaseDateTimeFormat, CultureInfo.InvariantCulture);
                                SaveDayStatusValueInDatabase(uow, listCP, TextMessageHelper.OutStandingPost, customerOutstandingStatusValue);
                            }
                            else if (!custOutstandingApiStatus && customerOutstandings.Count == 0)
                            {
                                string customerOutstandingStatusValue = "Process is not started yet";
                                SaveDayStatusValueInDatabase(uow, listCP, TextMessageHelper.OutStandingPost, customerOutstandingStatusValue);
                                SendStatusToDataGridViewAndNewRelic(company.CompanyName, "Customer Outstanding Post", true, TextMessageHelper.ApiPostWithoutDataFormDb);
                            }
                            else
                            {
                                string customerOutstandingStatusValue = "Success. Total Customer Outstandings posted -  " + customerOutstandings.Count + " .Last check time - " + DateTime.Now.ToString(_databaseDateTimeFormat, CultureInfo.InvariantCulture);
                                SaveDayStatusValueInDatabase(uow, listCP, TextMessageHelper.OutStandingPost, customerOutstandingStatusValue);
                                SendStatusToDataGridViewAndNewRelic(company.CompanyName, "Customer Outstanding Post", true, TextMessageHelper.TallyDataPostWithoutError);
                            }
                            _logger.Info("ImportWorker|" + Session.UserName + "|Manual - Post Customer Outstanding completed^");
                            _logger.Info("ImportWorker|" + Session.UserName + "|^");
                        }
                        else
                        {
                            // No event is raised for an unconfigured section; only the DayStatus
                            // row records it.
                            IEnumerable<DayStatus> listCP = uow.DayStatus.GetList().Where(x => x.IsPostedToNewRelic == false && x.IsPostedToElmeRen == false && x.TimeStamp.Date == DateTime.Now.Date && x.CompanyId == company.Guid);
                            string customerOutstandingStatusValue = "Process is not configured.";
                            SaveDayStatusValueInDatabase(uow, listCP, TextMessageHelper.OutStandingPost, customerOutstandingStatusValue);
                        }
                        #endregion

                        #region Sync Item Master
                        // As in AutoPostData there is no else branch, so with ProductMaster off
                        // neither a DayStatus line nor an event is produced.
                        if (company.ProductMaster)
                        {
                            bool itemMasterApiStatus = false;
                            IEnumerable<DayStatus> listCP = uow.DayStatus.GetList().Where(x => x.IsPostedToNewRelic == false && x.IsPostedToElmeRen == false && x.TimeStamp.Date == DateTime.Now.Date && x.CompanyId == company.Guid);
                            SyncStatus syncStatus = GetSyncStatusObject(uow, TextMessageHelper.Skus);
                            List<Items> items = uow.Items.GetList().Where(x => x.CompanyId == company.Guid && x.RetryCount < 5 && x.IsPosted == false).ToList();
                            totalCount = items.Count() / API_PAGE_SIZE;

                            if ((items.Count % API_PAGE_SIZE) != 0)
                            {
                                totalCount += 1;
                            }
                            _logger.Info("ImportWorker|" + Session.UserName + "|Manual - Post Items started...^");
                            _logger.Info("ImportWorker|" + Session.UserName + "|^");

                            //Sync by page in loop
                            for (int index = 0; index < totalCount; index++)
                            {
                                _logger.Info("ImportWorker|" + Session.UserName + "|Page: " + (index + 1) + "^");
                                _logger.Info("ImportWorker|" + Session.UserName + "|^");
                                itemMasterApiStatus = apiHelper.PostItems(items.Skip(index * API_PAGE_SIZE).Take(API_PAGE_SIZE).ToList());
                                if (!itemMasterApiStatus)
                                    break;
                            }
                            _logger.Info("ImportWorker|" + Session.UserName + "|Manual - Post Items completed^");
                            _logger.Info("ImportWorker|" + Session.UserName + "|^");
                            if (items.Count == 0)
                            {
                                SaveSyncStatusInDb(uow, syncStatus, SyncStatusCondition.ApiSyncWithoutData);
                            }
                            if (!itemMasterApiStatus && items.Count > 0)
                            {
                                string itemMasterStatusValue = "Failed. Last check time - " + DateTime.Now.ToString(_databaseDateTimeFormat, CultureInfo.InvariantCulture);
                                SaveDayStatusValueInDatabase(uow, listCP, TextMessageHelper.ItemPost, itemMasterStatusValue);
                            }
                            else if (!itemMasterApiStatus && items.Count == 0)
                            {
                                string itemMasterStatusValue = "Process is not started yet";
                                SaveDayStatusValueInDatabase(uow, listCP, TextMessageHelper.ItemPost, itemMasterStatusValue);
                                SendStatusToDataGridViewAndNewRelic(company.CompanyName, "Item Post", true, TextMessageHelper.ApiPostWithoutDataFormDb);
                            }
                            else
                            {
                                string itemMasterStatusValue = "Success. Total Product Masters posted -  " + items.Count + " .Last check time - " + DateTime.Now.ToString(_databaseDateTimeFormat, CultureInfo.InvariantCulture);
                                SaveDayStatusValueInDatabase(uow, listCP, TextMessageHelper.ItemPost, itemMasterStatusValue);
                                SendStatusToDataGridViewAndNewRelic(company.CompanyName, "Item Post", true, TextMessageHelper.TallyDataPostWithoutError);
                            }
                        }
                        #endregion

                        #region Sync Stock
                        // Stock reports through events on its no-data and success paths, with
                        // 'Stock Post' as the process name.
                        if (company.Stock)
                        {
                            bool stockApiStatus = false;
                            IEnumerable<DayStatus> listCP = uow.DayStatus.GetList().Where(x => x.IsPostedToNewRelic == false && x.IsPostedToElmeRen == false && x.TimeStamp.Date == DateTime.Now.Date && x.CompanyId == company.Guid);
                            SyncStatus syncStatus = GetSyncStatusObject(uow, TextMessageHelper.Stocks);
                            List<Stock> stocks = uow.Stock.GetList().Where(x => x.CompanyId == company.Guid && x.RetryCount < 5 && x.IsPosted == false).ToList();
                            totalCount = stocks.Count() / API_PAGE_SIZE;

                            if ((stocks.Count % API_PAGE_SIZE) != 0)
                            {
                                totalCount += 1;
                            }
                            _logger.Info("ImportWorker|" + Session.UserName + "|Manual - Post Stock started...^");
                            _logger.Info("ImportWorker|" + Session.UserName + "|^");

                            //Sync by page in loop
                            for (int index = 0; index < totalCount; index++)
                            {
                                _logger.Info("ImportWorker|" + Session.UserName + "|Page: " + (index + 1) + "^");
                                _logger.Info("ImportWorker|" + Session.UserName + "|^");
                                stockApiStatus = apiHelper.PostStock(stocks.Skip(index * API_PAGE_SIZE).Take(API_PAGE_SIZE).ToList());
                                if (!stockApiStatus)
                                    break;
                            }
                            _logger.Info("ImportWorker|" + Session.UserName + "|Manual - Post Stock completed^");
                            _logger.Info("ImportWorker|" + Session.UserName + "|^");
                            if (stocks.Count == 0)
                            {
                                SaveSyncStatusInDb(uow, syncStatus, SyncStatusCondition.ApiSyncWithoutData);
                            }
                            if (!stockApiStatus && stocks.Count > 0)
                            {
                                string stockStatusValue = "Failed. Last check time - " + DateTime.Now.ToString(_databaseDateTimeFormat, CultureInfo.InvariantCulture);
                                SaveDayStatusValueInDatabase(uow, listCP, TextMessageHelper.StockPost, stockStatusValue);
                            }
                            else if (!stockApiStatus && stocks.Count == 0)
                            {
                                string stockStatusValue = "Process is not started yet";
                                SaveDayStatusValueInDatabase(uow, listCP, TextMessageHelper.StockPost, stockStatusValue);
                                SendStatusToDataGridViewAndNewRelic(company.CompanyName, "Stock Post", true, TextMessageHelper.ApiPostWithoutDataFormDb);
                            }
                            else
                            {
                                string stockStatusValue = "Success. Total Stocks posted -  " + stocks.Count + " .Last check time - " + DateTime.Now.ToString(_databaseDateTimeFormat, CultureInfo.InvariantCulture);
                                SaveDayStatusValueInDatabase(uow, listCP, TextMessageHelper.StockPost, stockStatusValue);
                                SendStatusToDataGridViewAndNewRelic(company.CompanyName, "Stock Post", true, TextMessageHelper.TallyDataPostWithoutError);
                            }
                        }
                        else
                        {
                            IEnumerable<DayStatus> listCP = uow.DayStatus.GetList().Where(x => x.IsPostedToNewRelic == false && x.IsPostedToElmeRen == false && x.TimeStamp.Date == DateTime.Now.Date && x.CompanyId == company.Guid);
                            string stockStatusValue = "Process is not configured.";
                            SaveDayStatusValueInDatabase(uow, listCP, TextMessageHelper.StockPost, stockStatusValue);
                        }



                        #endregion

                        #region Sales Invoices
                        // Runs before the customer order sections here, the reverse of
                        // AutoPostData.
                        if (company.CustomerInvoice)
                        {
                            bool salesInvoiceApiStatus = false;
                            IEnumerable<DayStatus> listCP = uow.DayStatus.GetList().Where(x => x.IsPostedToNewRelic == false && x.IsPostedToElmeRen == false && x.TimeStamp.Date == DateTime.Now.Date && x.CompanyId == company.Guid);
                            SyncStatus syncStatus = GetSyncStatusObject(uow, TextMessageHelper.SalesInvoices);
                            List<SalesInvoice> salesInvoices = uow.SalesInvoice.GetList().Where(x => x.CompanyId == company.Guid && x.RetryCount < 5 && x.IsPosted == false).ToList();
                            totalCount = salesInvoices.Count() / API_PAGE_SIZE;

                            if ((salesInvoices.Count % API_PAGE_SIZE) != 0)
                            {
                                totalCount += 1;
                            }
                            _logger.Info("ImportWorker|" + Session.UserName + "|Manual - Post Sales Invoice started...^");
                            _logger.Info("ImportWorker|" + Session.UserName + "|^");

                            //Sync by page in loop
                            for (int index = 0; index < totalCount; index++)
                            {
                                _logger.Info("ImportWorker|" + Session.UserName + "|Page: " + (index + 1) + "^");
                                _logger.Info("ImportWorker|" + Session.UserName + "|^");
                                salesInvoiceApiStatus = apiHelper.PostSalesInvoice(salesInvoices.Skip(index * API_PAGE_SIZE).Take(API_PAGE_SIZE).ToList());
                                if (!salesInvoiceApiStatus)
                                    break;

                            }
                            if (salesInvoices.Count == 0)
                            {
                                SaveSyncStatusInDb(uow, syncStatus, SyncStatusCondition.ApiSyncWithoutData);
                            }
                            if (!salesInvoiceApiStatus && salesInvoices.Count > 0)
                            {
                                string salesInvoiceStatusValue = "Failed. Last check time - " + DateTime.Now.ToString(_databaseDateTimeFormat, CultureInfo.InvariantCulture);
                                SaveDayStatusValueInDatabase(uow, listCP, TextMessageHelper.SalesInvoicePost, salesInvoiceStatusValue);
                            }
                            else if (!salesInvoiceApiStatus && salesInvoices.Count == 0)
                            {
                                string salesInvoiceStatusValue = "Process is not started yet";
                                SaveDayStatusValueInDatabase(uow, listCP, TextMessageHelper.SalesInvoicePost, salesInvoiceStatusValue);
                                SendStatusToDataGridViewAndNewRelic(company.CompanyName, "Sales Invoice Post", true, TextMessageHelper.ApiPostWithoutDataFormDb);
                            }
                            else
                            {
                                string salesInvoiceStatusValue = "Success. Total Sales Invoices posted -  " + salesInvoices.Count + " .Last check time - " + DateTime.Now.ToString(_databaseDateTimeFormat, CultureInfo.InvariantCulture);
                                SaveDayStatusValueInDatabase(uow, listCP, TextMessageHelper.SalesInvoicePost, salesInvoiceStatusValue);
                                SendStatusToDataGridViewAndNewRelic(company.CompanyName, "Sales Invoice Post", true, TextMessageHelper.TallyDataPostWithoutError);
                            }
                            _logger.Info("ImportWorker|" + Session.UserName + "|Manual - Post Sales Invoice completed^");
                            _logger.Info("ImportWorker|" + Session.UserName + "|^");
                        }
                        #endregion

                        #region Sync Customer Orders Status
                        if (company.CustomerOrder)
                        {
                            // No branch of this section raises an event; its outcome appears only
                            // in the log.
                            bool result = false;
                            _logger.Info("ImportWorker|" + Session.UserName + "|Posting Customer Order Status started..." + "^");
                            // Matches on TallyCompanyId only, so an order whose CompanyId differs
                            // still qualifies here, although AutoPostData would leave it out.
                            List<CustomerOrder> customerOrdersPosted = uow.CustomerOrder.GetList().Where(x => x.IsConfirmed == false && x.IsPosted == true && x.TallyCompanyId == company.Guid).ToList();
                            if (customerOrdersPosted.Count > 0)
                            {
                                // Sent as one batch; the count logged below is the number of rows
                                // sent, whether or not the call returned true.
                                result = ApiHelper.PostCustomerOrder(customerOrdersPosted);
                                _logger.Info("ImportWorker|" + Session.UserName + "|Posted Customer Orders count - " + customerOrdersPosted.Count + "^");
                                _logger.Info("ImportWorker|" + Session.UserName + "|^");
                            }
                            if (result)
                            {
                                _logger.Info("ImportWorker|" + Session.UserName + "|Customer Order status posted successfully" + "^");
                            }
                            else
                            {
                                _logger.Info("ImportWorker|" + Session.UserName + "|Customer Order status posting failed. Please check logs for detail" + "^");
                            }
                            _logger.Info("ImportWorker|" + Session.UserName + "|^");
                        }
                        else
                        {
                            IEnumerable<DayStatus> listCP = uow.DayStatus.GetList().Where(x => x.IsPostedToNewRelic == false && x.IsPostedToElmeRen == false && x.TimeStamp.Date == DateTime.Now.Date && x.CompanyId == company.Guid);
                            string customerOrderStatusValue = "Process is not configured.";
                            SaveDayStatusValueInDatabase(uow, listCP, TextMessageHelper.CustomerOrderPost, customerOrderStatusValue);
                        }
                        #endregion

                        #region Sync Order Status
                        if (company.CustomerOrder)
                        {
                            // Same nesting as in AutoPostData: both flags are needed, and the
                            // section writes no status and raises no event.
                            if (company.OrderStatus)
                            {
                                // A list of OrderStatus rows pending under the usual RetryCount
                                // and IsPosted rule, despite the singular name.
                                List<OrderStatus> orderStatus = uow.OrderStatus.GetList().Where(x => x.CompanyId == company.Guid && x.RetryCount < 5 && x.IsPosted == false).ToList();
                                totalCount = orderStatus.Count() / API_PAGE_SIZE;

                                if ((orderStatus.Count % API_PAGE_SIZE) != 0)
                                {
                                    totalCount += 1;
                                }
                                _logger.Info("ImportWorker|" + Session.UserName + "|Post Order Status started..." + "^");
                                _logger.Info("ImportWorker|" + Session.UserName + "|^");

                                for (int index = 0; index < totalCount; index++)
                                {
                                    _logger.Info("ImportWorker|" + Session.UserName + "|Page: " + (index + 1) + "^");
                                    _logger.Info("ImportWorker|" + Session.UserName + "|^");

                                    bool orderStatusPostingResult = ApiHelper.PostOrderStatus(
                                        orderStatus.Skip(index * API_PAGE_SIZE).Take(API_PAGE_SIZE).ToList());
                                    if (!orderStatusPostingResult)
                                        break;
                                }
                                _logger.Info("ImportWorker|" + Session.UserName + "|Post Order Status completed" + "^");
                                _logger.Info("ImportWorker|" + Session.UserName + "|^");
                            }
                        }
                        #endregion

                        #region Sync Customer Payment Posted Status
                        // Payment status comes last here; AutoPostData runs it before customer
                        // orders.
                        if (company.CustomerPayment)
                        {
                            // Same posted-payment filter as the automatic run: every row with
                            // IsPosted true for this TallyCompanyId is sent again.
                            List<CustomerPayment> customerPaymentsPosted = uow.CustomerPayment.GetList().Where(x => x.IsPosted == true && x.TallyCompanyId == company.Guid).ToList();
                            if (customerPaymentsPosted.Count > 0)
                            {
                                _logger.Info("ImportWorker|" + Session.UserName + "|Initiating Customer Payments posted status for posted entries" + "^");
                                _logger.Info("ImportWorker|" + Session.UserName + "|^");
                                ApiHelper.PostCustomerPostedPayment(customerPaymentsPosted);
                                _logger.Info("ImportWorker|" + Session.UserName + "|Customer Payments status posting completed" + "^");
                                _logger.Info("ImportWorker|" + Session.UserName + "|^");
                            }

                        }
                        else
                        {
                            IEnumerable<DayStatus> listCP = uow.DayStatus.GetList().Where(x => x.IsPostedToNewRelic == false && x.IsPostedToElmeRen == false && x.TimeStamp.Date == DateTime.Now.Date && x.CompanyId == company.Guid);
                            string customerPaymentStatusValue = "Process is not configured.";
                            SaveDayStatusValueInDatabase(uow, listCP, TextMessageHelper.CustomerPaymentPost, customerPaymentStatusValue);
                        }
                        #endregion
                    }
                    #region Token or user not found
                    else
                    {
                        // Each case logs an error and then throws; the throw lands in this
                        // method's own catch, which logs it again at Fatal level.
                        if (login == null)
                        {
                            _logger.Error("ImportWorker|" + Session.UserName + "|No user found in database. Post Data failed!^");
                            _logger.Error("ImportWorker|" + Session.UserName + "|^");
                            // Thrown inside the try, so the using block disposes the unit of work
                            // before the catch below runs.
                            throw (new Exception("No user found in database. Post Data failed!"));
                        }
                        else if (string.IsNullOrEmpty(login.Token))
                        {
                            _logger.Error("ImportWorker|" + Session.UserName + "|"
                                                             + "Token is empty for user - " + login.UserName + ". Post Data failed!^");
                            _logger.Error("ImportWorker|" + Session.UserName + "|^");
                            throw (new Exception("Token is empty for user - " + login.UserName + ". Post Data failed!"));
                        }
                    }
                    #endregion
                }
            }
            catch (Exception ex)
            {
                // Writes the same four lines to both loggers; the third line carries the
                // exception's ToString text, including its stack trace.
                _logger.Fatal("ImportWorker|" + Session.UserName + "|Exception at Sync Tally Data" + "^");
                _logger.Fatal("ImportWorker|" + Session.UserName + "|^");
                _logger.Fatal("ImportWorker|" + Session.UserName + "|" + ex + "^");
                _logger.Fatal("ImportWorker|" + Session.UserName + "|^");

                // The second logger receives identical lines, so both log targets carry every
                // exception caught here.
                _alertLog.Fatal("ImportWorker|" + Session.UserName + "|Exception at Sync Tally Data" + "^");
                _alertLog.Fatal("ImportWorker|" + Session.UserName + "|^");
                _alertLog.Fatal("ImportWorker|" + Session.UserName + "|" + ex + "^");
                _alertLog.Fatal("ImportWorker|" + Session.UserName + "|^");
            }
        }

        /// <summary>
        /// Forwards ApiHelper's event as this object's own StatusUpdated, passing the original
        /// event args through.
        /// </summary>
        private void ApiHelper_StatusUpdated(object sender, ManualSyncStatusEventArg e)
        {
            OnStatusUpdated(e);
        }

        /// <summary>
        /// Builds one event arg, sends it to the remote side through ApiHelper on a thread-pool
        /// task, and raises StatusUpdated locally with the same object. successStatus is stored as
        /// its string form, "True" or "False"; every call in this class passes true.
        /// </summary>
        private void SendStatusToDataGridViewAndNewRelic(string companyName, string processName, bool successStatus, string message)
        {
            // TimeStamp is the local time at construction; the task and the event both receive
            // this same instance.
            ManualSyncStatusEventArg eventArg = new ManualSyncStatusEventArg()
            {
                TimeStamp = DateTime.Now,
                CompanyName = companyName,
                ProcessName = processName,
                SuccessStatus = successStatus.ToString(),
                Message = message,
            };

            try
            {
                // The task is not awaited, so StatusUpdated is raised without waiting for the
                // remote call to finish.
                Task.Run(() => { return ApiHelper.PostManualSyncStausToNewRelic(eventArg); });
            }
            catch (System.Exception ex)
            {
                _logger.Fatal(ex);
                _logger.Fatal("");
            }
            // Raised on the calling thread after the task is scheduled, so subscribers run
            // synchronously inside ManualPostData.
            OnStatusUpdated(eventArg);
        }

        /// <summary>
        /// Only one condition exists, and SaveSyncStatusInDb ignores any other value.
        /// </summary>
        private enum SyncStatusCondition
        {
            ApiSyncWithoutData = 0
        }

        /// <summary>
        /// Marks a SyncStatus row as synced with no data: sets LedgerValue to the shared no-data
        /// text, clears LedgerErrorStatus and updates the row through the caller's unit of work. A
        /// null row is skipped.
        /// </summary>
        private static void SaveSyncStatusInDb(UnitOfWork uow, SyncStatus syncStatus,
           SyncStatusCondition syncStatusCondition)
        {
            if (syncStatusCondition == SyncStatusCondition.ApiSyncWithoutData)
            {
                if (syncStatus != null)
                {
                    // This is the same no-data text that ManualPostData sends as the event message
                    // for an empty section.
                    syncStatus.LedgerValue = TextMessageHelper.ApiPostWithoutDataFormDb;
                    syncStatus.LedgerErrorStatus = "";
                    uow.SyncStatus.Update(syncStatus);
                }
            }

        }

        /// <summary>
        /// Returns the first SyncStatus whose LedgerKey equals the given key, or null when none
        /// matches.
        /// </summary>
        private static SyncStatus GetSyncStatusObject(UnitOfWork uow, string ledgerKey)
        {
            return uow.SyncStatus.GetList().Where(x => x.LedgerKey == ledgerKey)
                .FirstOrDefault();
        }

        /// <summary>
        /// Updates the row of the given StatusType among the supplied rows; nothing happens when
        /// the sequence is empty or has no such row. Failure-type messages only fill an empty
        /// Message and reset SuccessCount to 0, while any other message always overwrites Message
        /// and adds 1 to SuccessCount.
        /// </summary>
        private static void SaveDayStatusValueInDatabase(UnitOfWork uow, IEnumerable<DayStatus> dayStatuses, string statusType, string message)
        {
            // Count() enumerates the deferred query, and the Where below enumerates it again.
            if (dayStatuses.Count() > 0)
            {
                // Only the first row with a matching StatusType is changed; any other rows of that
                // type are left as they are.
                DayStatus dayStatus = dayStatuses.Where(x => x.StatusType == statusType).FirstOrDefault();
                if (dayStatus != null)
                {
                    // Classification is by substring. Example: a row with an empty Message gets
                    // 'Failed...' and a count of 0; a second failure leaves it untouched; a
                    // success then sets the success text and a count of 1; a later failure keeps
                    // the success text because Message is no longer empty.
                    if (message.Contains("Failed") || message.Contains("Process is not configured.") || message.Contains("Process is not started yet"))
                    {
                        // A non-empty Message, whether from an earlier failure or a success,
                        // blocks failure-type overwrites.
                        if (string.IsNullOrEmpty(dayStatus.Message))
                        {
                            dayStatus.Message = message;
                            dayStatus.SuccessCount = 0;
                            uow.DayStatus.Update(dayStatus);
                        }
                    }
                    else
                    {
                        // On the success path the counter grows with every successful post of this
                        // status type on each run that day.
                        dayStatus.Message = message;
                        dayStatus.SuccessCount = dayStatus.SuccessCount + 1;
                        uow.DayStatus.Update(dayStatus);
                    }
                }
            }
        }
    }
}
