/*
 * Builds accounting vouchers from stored customer orders and customer payments, sends them as XML
 * to a Tally server, and records the outcome. Each public post method opens its own SQLite unit of
 * work, loads today's DayStatus rows for the company, builds a Voucher and converts it with
 * TallyUtil.GenerateVoucherXml. Before sending, it checks through TallyConnector that Tally is
 * open and not in educational mode. The response text is matched against success and error markers
 * in a fixed order, the order or payment record gets IsPosted, PostingMessage and RetryCount, and
 * progress goes to DayStatus and, for orders only, to a SyncStatus row. Every reported outcome is
 * also raised through StatusUpdated and posted in the background through ApiHelper.
 */
using DraroTra.Common;
using DraroTra.Helpers;
using DraroTra.Tally;
using DraroTra.Utils;
using PriroLio.Models;
using PriroLio.UnitOfWork;
using NLog;
using BraraTra;
using BraraTra.TallyUtils;
using BeltaTix.Transactions;
using BeltaTix.Utils;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Xml;
using TallyConnector = DraroTra.Tally.TallyConnector;
using TallyUtil = BraraTra.TallyUtils.TallyUtil;
using TallyAmount = BeltaTix.Utils.TallyAmount;
using TallyQuantity = BeltaTix.Utils.TallyQuantity;
using TallyRate = BeltaTix.Utils.TallyRate;

namespace DraroTra.Export
{
    /// <summary>
    /// The only per-instance state is the set of StatusUpdated subscribers. The loggers, the error
    /// counter and the date format are static, so every instance shares them.
    /// </summary>
    public class ExportController
    {
        #region Define
        /// <summary>
        /// _logger takes progress and errors. _httpLogger takes the raw request and response XML at
        /// trace level. _salesOrderLogger takes only fatal customer order failures, and _alertLog
        /// takes only exceptions caught by the two public post methods.
        /// </summary>
        private static Logger _logger = LogManager.GetLogger("AppLog");
        private static Logger _httpLogger = LogManager.GetLogger("HttpLog");
        private static Logger _salesOrderLogger = LogManager.GetLogger("SalesOrderLog");
        private static Logger _alertLog = LogManager.GetLogger("AlertLog");
        /// <summary>
        /// Only SaveSyncStatusInDb changes this, incrementing it for TallyPostingError. Nothing in
        /// this class resets it, so it counts errors across all instances and calls for the life of
        /// the process.
        /// </summary>
        private static int _errorCount = 0;
        #endregion

        #region DATE TIME FORMAT
        /// <summary>
        /// Uses a 12-hour clock with an AM/PM marker and is always applied with the invariant
        /// culture, so a time of 15:05:09 is written as 03:05:09 PM whatever the machine's locale.
        /// </summary>
        private static string _databaseDateTimeFormat = "yyyy-MM-dd hh:mm:ss tt";
        #endregion

        #region Events
        public event EventHandler<ManualSyncStatusEventArg> StatusUpdated;
        /// <summary>
        /// The handler is copied to a local first, so a subscriber that detaches between the null
        /// check and the call cannot cause a null invocation. Handlers run synchronously on the
        /// posting thread.
        /// </summary>
        protected virtual void OnStatusUpdated(ManualSyncStatusEventArg e)
        {
            EventHandler<ManualSyncStatusEventArg> handler = StatusUpdated;
            handler?.Invoke(this, e);
        }
        #endregion

        #region Customer Order
        /// <summary>
        /// Returns a message for the outcome: success text with the voucher id, the server's line
        /// error, a connection or request error text, or a Tally check failure. It stays empty when
        /// the response matches none of the markers. After a caught exception it holds whatever had
        /// been assigned before the exception.
        /// </summary>
        public string PostCustomerOrderToTally(CustomerOrder customerOrder, Company company)
        {
            // The trailing caret and the bare "^" line follow the log format used throughout this
            // class, where each entry ends with a caret and is followed by a separator entry.
            _logger.Info($"ImportWorker|{Session.UserName}|" + string.Format("Starting posting Customer Order to Tally: {0} dt. {1}., Order ID: {2}", customerOrder.OrderNo, customerOrder.OrderDate, customerOrder.OrderId) + "^");
            _logger.Info($"ImportWorker|{Session.UserName}|^");
            string response = string.Empty;
            try
            {
                // A new unit of work is opened per call. The using block disposes it on every
                // exit, including the early returns after the Tally checks and any thrown
                // exception.
                using (UnitOfWork uow = new UnitOfWork(Session.ConnectionString, OrchidDALBase.ConnectionType.SQLite))
                {
                    // Keeps only today's rows for the company argument that have not yet been sent
                    // to either service. Where is deferred, so the filter, including
                    // DateTime.Now.Date, runs again each time dayStatuses is enumerated by Count,
                    // Where or the helpers below.
                    IEnumerable<DayStatus> dayStatuses = uow.DayStatus.GetList().Where(x => !x.IsPostedToNewRelic &&
                                                                                            !x.IsPostedToElmeRen &&
                                                                                            x.TimeStamp.Date == DateTime.Now.Date &&
                                                                                            x.CompanyId == company.Guid);

                    // The company is looked up by the order's own company id, not by the company
                    // argument. If nothing matches, the first use of CompanyName throws and the
                    // exception is logged in the catch block.
                    var linkedTallyCompany = uow.Company.GetList().Where(x => x.Guid == customerOrder.TallyCompanyId).FirstOrDefault();

                    // Finds the SyncStatus row keyed by the sales orders text. FirstOrDefault
                    // gives null when no row exists, and then every SaveSyncStatusInDb call in
                    // this method writes nothing.
                    SyncStatus postSyncStatus = GetSyncStatusObject(uow, TextMessageHelper.SalesOrders);
                    // Marks the row as in progress and clears its error text before any voucher
                    // data is built, so a later exception leaves it in this state.
                    SaveSyncStatusInDb(uow, postSyncStatus, SyncStatusCondition.PostStarting);

                    Voucher customerOrderVoucher = new Voucher();
                    customerOrderVoucher.VOUCHERTYPENAME = "Sales Order";
                    // Builds the remote id from the order id, so an order id of SO12 gives "Sales
                    // Order-SO12".
                    customerOrderVoucher.REMOTEID = $"Sales Order-{customerOrder.OrderId}";
                    // The voucher date and reference date come from the order date. The effective
                    // and bill of lading dates come from the import date, and both dates keep only
                    // their day part.
                    customerOrderVoucher.EFFECTIVEDATE = customerOrder.ImportedOn.Date;
                    customerOrderVoucher.VOUCHERNUMBER = customerOrder.OrderId;
                    customerOrderVoucher.REFERENCEDATE = customerOrder.OrderDate.Date;
                    customerOrderVoucher.BILLOFLADINGDATE = customerOrder.ImportedOn.Date;
                    // Party, base party, buyer and stock item names go through
                    // ReturnModifiedStringValue, which encodes line breaks as character
                    // references. The replacement after GenerateVoucherXml depends on that
                    // encoding.
                    customerOrderVoucher.PARTYLEDGERNAME = ReturnModifiedStringValue(customerOrder.CustomerName);
                    customerOrderVoucher.ISINVOICE = true;
                    customerOrderVoucher.PERSISTEDVIEW = "Invoice Voucher View";
                    customerOrderVoucher.REFERENCE = customerOrder.OrderNo;
                    customerOrderVoucher.DATE = customerOrder.OrderDate;
                    customerOrderVoucher.PARTYNAME = ReturnModifiedStringValue(customerOrder.CustomerName);
                    customerOrderVoucher.BASICDUEDATEOFPYMT = customerOrder.TermsOfPayment;
                    customerOrderVoucher.BASICORDERREF = customerOrder.OtherReference;
                    customerOrderVoucher.BASICORDERTERMS = customerOrder.TermsOfDelivery;
                    customerOrderVoucher.BASICSHIPPEDBY = customerOrder.DespatchThrough;
                    customerOrderVoucher.BASICFINALDESTINATION = customerOrder.Destination;
                    customerOrderVoucher.BASICBASEPARTYNAME = ReturnModifiedStringValue(customerOrder.BuyerCustomerName);
                    // Each call adds three entries, one per address field, whether or not a field
                    // is empty or null. The ship-to address below follows the same rule.
                    customerOrderVoucher.ADDRESS.Add(customerOrder.BuyerCustomerAddress1);
                    customerOrderVoucher.ADDRESS.Add(customerOrder.BuyerCustomerAddress2);
                    customerOrderVoucher.ADDRESS.Add(customerOrder.BuyerCustomerAddress3);
                    customerOrderVoucher.STATENAME = customerOrder.BuyerState;
                    customerOrderVoucher.PARTYGSTIN = customerOrder.BuyerGstin;
                    customerOrderVoucher.BASICBUYERNAME = ReturnModifiedStringValue(customerOrder.ShipToCustomerName);
                    customerOrderVoucher.BASICBUYERADDRESS.Add(customerOrder.ShipToAddress1);
                    customerOrderVoucher.BASICBUYERADDRESS.Add(customerOrder.ShipToAddress2);
                    customerOrderVoucher.BASICBUYERADDRESS.Add(customerOrder.ShipToAddress3);
                    customerOrderVoucher.CONSIGNEESTATENAME = customerOrder.ShipToState;
                    customerOrderVoucher.CONSIGNEEGSTIN = customerOrder.ShipToGstin;
                    customerOrderVoucher.NARRATION = customerOrder.Narration;

                    // Loads the lines for this order id and the order's company. Matching on
                    // company as well as order id keeps the same order id under another company
                    // out of this voucher.
                    List<CustomerOrderItemLines> itemLines = uow.CustomerOrderItemLines.GetList().Where(x => x.CompanyId == customerOrder.TallyCompanyId &&
                                                                                                              x.OrderId == customerOrder.OrderId).ToList();

                    // Sums every loaded line. For example, lines of 100 and 250 give 350. The
                    // LINEERROR branch below checks this sum against zero.
                    decimal totalOrderAmount = 0;
                    foreach (var item in itemLines)
                    {
                        totalOrderAmount += item.Amount;
                    }
                    // The party ledger carries the order total negated and flagged as deemed
                    // positive. A total of 350 is sent as -350 against the customer ledger.
                    LedgerEntry partyLeddger = new LedgerEntry();
                    partyLeddger.LEDGERNAME = ReturnModifiedStringValue(customerOrder.CustomerName);
                    partyLeddger.AMOUNT = new TallyAmount() { BaseCurrencyAmount = totalOrderAmount * -1 };
                    partyLeddger.ISDEEMEDPOSITIVE = true;
                    partyLeddger.ISPARTYLEDGER = true;
                    customerOrderVoucher.LEDGERENTRIESLIST.Add(partyLeddger);

                    foreach (var item in itemLines)
                    {
                        // Matches the stock item by the linked company and the line's item id. The
                        // full Items list is requested once per line.
                        var itemModel = uow.Items.GetList().Where(x => x.CompanyId == linkedTallyCompany.Guid &&
                                                                       x.ItemId == item.ItemId).FirstOrDefault();
                        // A line whose item is missing is logged and left out of the inventory
                        // entries, but the rest of the order is still posted.
                        if (itemModel == null)
                        {
                            ErrorLogger.LogError(_logger, $"Post Costomer Order to Tally", $"Item ID - {item.Id}, Item Name - {item.ItemName} is not synced for Company - {linkedTallyCompany.CompanyName}, Order No - {customerOrder.OrderNo}, Order Date - {customerOrder.OrderDate}^");
                            continue;
                        }

                        // One unit of measure from the item record is used for actual quantity,
                        // billed quantity, rate and the batch allocation. All of them therefore
                        // agree even if the order line was recorded in another unit.
                        var itemUom = itemModel.UnitOfMeasure;

                        InventoryEntry inventoryEntry = new InventoryEntry();
                        inventoryEntry.STOCKITEMNAME = ReturnModifiedStringValue(itemModel.ItemName);
                        inventoryEntry.AMOUNT = new TallyAmount() { BaseCurrencyAmount = item.Amount };
                        inventoryEntry.ACTUALQTY = new TallyQuantity() { Quantity = item.Qty, UOM = itemUom };
                        inventoryEntry.BILLEDQTY = new TallyQuantity() { Quantity = item.Qty, UOM = itemUom };
                        inventoryEntry.RATE = new TallyRate() { Rate = new TallyAmount { BaseCurrencyAmount = item.Rate }, UOM = itemUom };
                        // Each inventory entry gets exactly one batch allocation, repeating the
                        // line's quantity and amount.
                        BatchAllocation allocation = new BatchAllocation();
                        allocation.ACTUALQTY = new TallyQuantity() { Quantity = item.Qty, UOM = itemUom };
                        allocation.BILLEDQTY = new TallyQuantity() { Quantity = item.Qty, UOM = itemUom };
                        allocation.AMOUNT = new TallyAmount() { BaseCurrencyAmount = item.Amount };
                        // The manufacturing date is the moment of posting, not a value from the
                        // order.
                        allocation.MFDON = DateTime.Now;
                        // No culture is passed, so the month abbreviation follows the current
                        // culture. The result is the day, abbreviated month name and four-digit
                        // year joined by hyphens.
                        allocation.ORDERDUEDATE = item.DueDate.ToString("dd-MMM-yyyy");
                        inventoryEntry.BATCHALLOCATIONSLIST.Add(allocation);

                        customerOrderVoucher.ALLINVENTORYENTRIESLIST.Add(inventoryEntry);
                    }

                    // The company name from the order's linked company is passed with the CREATE
                    // action. If no company matched, this line throws and the catch block reports
                    // the exception.
                    string voucher = TallyUtil.GenerateVoucherXml(linkedTallyCompany.CompanyName, customerOrderVoucher, "CREATE");
                    // ReturnModifiedStringValue turns line breaks into "&#13;" and "&#10;", and
                    // the XML generator escapes the ampersand again. This undoes that second
                    // escaping so the server receives real character references. Only the order
                    // path needs it, because the payment path never calls
                    // ReturnModifiedStringValue.
                    voucher = voucher.Replace("&amp;#13;", "&#13;").Replace("&amp;#10;", "&#10;");

                    // The full request XML is traced before Tally is contacted, so it is logged
                    // even when the checks below stop the post.
                    _httpLogger.Trace(voucher);
                    _httpLogger.Trace("");

                    // A fresh connector is built from the session address and port on each call.
                    // The open flag is set first and cleared only when the check fails.
                    TallyConnector tallyConnector = new TallyConnector(Session.TallyIp, Session.TallyPort);
                    Session.IsTallyOpen = true;

                    // When Tally is closed, the method records a posting error on SyncStatus and a
                    // failed TallyOpen day status, raises the event, and returns. The return skips
                    // the final CustomerOrder update, so the stored order keeps its retry count
                    // and posting message.
                    if (!tallyConnector.IsTallyOpen())
                    {
                        Session.IsTallyOpen = false;

                        response = $"Tally is not open for IP: {Session.TallyIp}, PORT: {Session.TallyPort}";
                        ErrorLogger.LogError(_logger, $"Post Customer Order to Tally", $"{response}^");

                        SaveSyncStatusInDb(uow, postSyncStatus, SyncStatusCondition.TallyPostingError);

                        _salesOrderLogger.Fatal($"ImportWorker|{Session.UserName}|{response}^");
                        _salesOrderLogger.Fatal($"ImportWorker|{Session.UserName}|^");

                        string statusMessage = $"Failed. {response}";
                        SaveDayStatusValueInDatabase(uow, dayStatuses, TextMessageHelper.TallyOpen, statusMessage);

                        SendStatusToDataGridViewAndNewRelic(linkedTallyCompany.CompanyName, "Tally Open Check", false, response);

                        return response;
                    }
                    else if (Session.IsTallyOpen)
                    {
                        // This runs whenever the open check passes, because the flag was set true
                        // just above. A success message always overwrites the TallyOpen day status
                        // and adds one to its SuccessCount.
                        string statusMessage = "Success. Last check time - " + DateTime.Now.ToString(_databaseDateTimeFormat, CultureInfo.InvariantCulture.DateTimeFormat);
                        SaveDayStatusValueInDatabase(uow, dayStatuses, TextMessageHelper.TallyOpen, statusMessage);
                    }

                    // Reset before each check, so the session flag reflects only the latest call.
                    Session.TallyIsEducational = false;

                    // Educational mode is treated like a closed server. The method records the
                    // error, writes a failed EducationMode day status, raises the event, and
                    // returns without sending the voucher or updating the order.
                    if (tallyConnector.IsTallyEducational())
                    {
                        Session.TallyIsEducational = true;

                        response = $"Posting failed! Tally is running in educational mode for IP: {Session.TallyIp}, PORT: {Session.TallyPort}";
                        ErrorLogger.LogError(_logger, $"Post Customer Order to Tally", $"{response}^");

                        SaveSyncStatusInDb(uow, postSyncStatus, SyncStatusCondition.TallyPostingError);

                        _salesOrderLogger.Fatal($"ImportWorker|{Session.UserName}|{response}^");
                        _salesOrderLogger.Fatal($"ImportWorker|{Session.UserName}|^");

                        string statusMessage = $"Failed. {response}";
                        SaveDayStatusValueInDatabase(uow, dayStatuses, TextMessageHelper.EducationMode, statusMessage);

                        SendStatusToDataGridViewAndNewRelic(linkedTallyCompany.CompanyName, "Tally License Check", false, response);

                        return response;
                    }
                    else if (!Session.TallyIsEducational)
                    {
                        // The flag was just reset to false and the check passed, so this branch
                        // always runs here and records a success for EducationMode.
                        string statusMessage = "Success. Last check time - " + DateTime.Now.ToString(_databaseDateTimeFormat, CultureInfo.InvariantCulture.DateTimeFormat);
                        SaveDayStatusValueInDatabase(uow, dayStatuses, TextMessageHelper.EducationMode, statusMessage);
                    }

                    // The voucher is sent only after both checks pass. Invalid XML characters are
                    // stripped from the reply before it is logged or parsed.
                    var responseXml = tallyConnector.XMLRequest(voucher);
                    responseXml = tallyConnector.CleanInvalidXmlChars(responseXml);

                    _httpLogger.Trace("Customer Order response xml");
                    _httpLogger.Trace(responseXml);
                    _httpLogger.Trace("");

                    // The document is parsed only in the branches that read elements. The other
                    // branches work on the raw text alone.
                    XmlDocument xmlDoc = new XmlDocument();

                    // The markers are plain substring checks on the raw text, tested in this
                    // order. A reply containing "<CREATED>0" fails this test and falls through to
                    // the error checks.
                    if (responseXml.Contains("<CREATED>1") || responseXml.Contains("<ALTERED>1"))
                    {
                        var VCHID = string.Empty;
                        xmlDoc.LoadXml(responseXml);
                        XmlNodeList nodeList = xmlDoc.GetElementsByTagName("LASTVCHID");
                        // LASTVCHID may be absent. The id then stays empty, but the post still
                        // counts as a success.
                        if (nodeList.Count > 0)
                        {
                            VCHID = nodeList[0].InnerText;
                        }

                        response = "Voucher successfully posted: Voucher Id - " + VCHID;
                        _logger.Info($"ImportWorker|{Session.UserName}|" + response + "^");

                        // The in-memory order is marked posted here. It is saved only by the
                        // CustomerOrder update at the end of the method.
                        customerOrder.IsPosted = true;
                        customerOrder.PostedOn = DateTime.Now;
                        customerOrder.PostingMessage = response;
                        // On success the retry count grows by one only while it is below 5. A
                        // count of 4 becomes 5, and 5 stays 5.
                        customerOrder.RetryCount = customerOrder.RetryCount < 5 ? customerOrder.RetryCount + 1 : customerOrder.RetryCount;

                        _logger.Info($"ImportWorker|{Session.UserName}|Voucher with Voucher Id - " + VCHID + " posted to Tally successfully^");
                        _logger.Info($"ImportWorker|{Session.UserName}|^");

                        // The sync row becomes PostEnded when a voucher id came back and
                        // TallyPostWithoutData when the reply had none.
                        if (nodeList.Count > 0)
                        {
                            SaveSyncStatusInDb(uow, postSyncStatus, SyncStatusCondition.PostEnded);
                        }
                        else
                        {
                            SaveSyncStatusInDb(uow, postSyncStatus, SyncStatusCondition.TallyPostWithoutData);
                        }

                        // On success the CustomerOrderPost day status is overwritten every time
                        // and its SuccessCount grows by one.
                        if (dayStatuses.Count() > 0)
                        {
                            var dayStatus = dayStatuses.Where(x => x.StatusType == TextMessageHelper.CustomerOrderPost).FirstOrDefault();
                            if (dayStatus != null)
                            {
                                // The number reported is the count of LASTVCHID elements in this
                                // reply, not a running total of orders.
                                dayStatus.Message = "Success. Total Customer Order posted -  " + nodeList.Count.ToString() + " .Success check last time - " + DateTime.Now.ToString(_databaseDateTimeFormat, CultureInfo.InvariantCulture.DateTimeFormat);
                                dayStatus.SuccessCount += 1;
                                uow.DayStatus.Update(dayStatus);
                            }
                        }

                        // The success notice carries the shared no-error text rather than the
                        // voucher id built above.
                        SendStatusToDataGridViewAndNewRelic(linkedTallyCompany.CompanyName, "Customer Order Post", true, TextMessageHelper.ApiToTallyPostWithoutError);
                    }
                    else if (responseXml.Contains("LINEERROR"))
                    {
                        // The text of the first LINEERROR element becomes the message, and
                        // explanatory suffixes may be appended to it.
                        xmlDoc.LoadXml(responseXml);
                        XmlNodeList nodeList = xmlDoc.GetElementsByTagName("LINEERROR");
                        response = nodeList[0].InnerText;
                        // A zero total and an empty order both add their suffix. An order with no
                        // lines has a total of zero, so it gets both suffixes after the server's
                        // text.
                        if (totalOrderAmount == 0) response += " - The order amount is zero and could not be posted";
                        if (itemLines.Count == 0) response += " - The order does not have any line items";

                        customerOrder.IsPosted = false;
                        customerOrder.PostedOn = DateTime.Now;
                        customerOrder.PostingMessage = response;
                        // Failure branches increment RetryCount with no upper limit, unlike the
                        // success branch.
                        customerOrder.RetryCount++;

                        ErrorLogger.LogError(_logger, $"Post Customer Order to Tally", $"{response}^");

                        SaveSyncStatusInDb(uow, postSyncStatus, SyncStatusCondition.TallyPostingError);

                        _salesOrderLogger.Fatal($"ImportWorker|{Session.UserName}|{response}^");
                        _salesOrderLogger.Fatal($"ImportWorker|{Session.UserName}|^");

                        SendStatusToDataGridViewAndNewRelic(linkedTallyCompany.CompanyName, "Customer Order Post", false, response);

                        if (dayStatuses.Count() > 0)
                        {
                            var dayStatus = dayStatuses.Where(x => x.StatusType == TextMessageHelper.CustomerOrderPost).FirstOrDefault();
                            // A failure is written only while the day status is still empty or
                            // shows "Process is not started yet". A success or an earlier failure
                            // recorded today is kept.
                            if (dayStatus != null && (string.IsNullOrEmpty(dayStatus.Message) || dayStatus.Message.Equals("Process is not started yet")))
                            {
                                dayStatus.Message = "Failed. check last time - " + DateTime.Now.ToString(_databaseDateTimeFormat, CultureInfo.InvariantCulture.DateTimeFormat);
                                dayStatus.SuccessCount = 0;
                                uow.DayStatus.Update(dayStatus);
                            }
                        }
                    }
                    else if (responseXml.ToUpper().Contains("ERROR IN XML"))
                    {
                        // Appending to the still-empty response gives exactly this text.
                        response += "Tally is not running or could not connect to Tally";

                        customerOrder.IsPosted = false;
                        customerOrder.PostedOn = DateTime.Now;
                        customerOrder.PostingMessage = response;
                        customerOrder.RetryCount++;

                        ErrorLogger.LogError(_logger, $"Post Customer Order to Tally", $"{response}^");

                        SaveSyncStatusInDb(uow, postSyncStatus, SyncStatusCondition.TallyPostingError);

                        _salesOrderLogger.Fatal($"ImportWorker|{Session.UserName}|{response}^");
                        _salesOrderLogger.Fatal($"ImportWorker|{Session.UserName}|^");

                        SendStatusToDataGridViewAndNewRelic(linkedTallyCompany.CompanyName, "Customer Order Post", false, response);

                        if (dayStatuses.Count() > 0)
                        {
                            var dayStatus = dayStatuses.Where(x => x.StatusType == TextMessageHelper.CustomerOrderPost).FirstOrDefault();
                            if (dayStatus != null && (string.IsNullOrEmpty(dayStatus.Message) || dayStatus.Message.Equals("Process is not started yet")))
                            {
                                dayStatus.Message = "Failed. check last time - " + DateTime.Now.ToString(_databaseDateTimeFormat, CultureInfo.InvariantCulture.DateTimeFormat);
                                dayStatus.SuccessCount = 0;
                                uow.DayStatus.Update(dayStatus);
                            }
                        }
                    }
                    else if (responseXml.Contains("<RESPONSE>Unknown Request"))
                    {
                        // Handles a reply the server did not recognise as a request. The day
                        // status rule is the same as in the other failure branches.
                        response = "Unknown request";

                        customerOrder.IsPosted = false;
                        customerOrder.PostedOn = DateTime.Now;
                        customerOrder.PostingMessage = response;
                        customerOrder.RetryCount++;

                        ErrorLogger.LogError(_logger, $"Post Customer Order to Tally", $"{response}^");

                        SaveSyncStatusInDb(uow, postSyncStatus, SyncStatusCondition.TallyPostingError);

                        _salesOrderLogger.Fatal($"ImportWorker|{Session.UserName}|{response}^");
                        _salesOrderLogger.Fatal($"ImportWorker|{Session.UserName}|^");

                        SendStatusToDataGridViewAndNewRelic(linkedTallyCompany.CompanyName, "Customer Order Post", false, response);

                        if (dayStatuses.Count() > 0)
                        {
                            var dayStatus = dayStatuses.Where(x => x.StatusType == TextMessageHelper.CustomerOrderPost).FirstOrDefault();
                            if (dayStatus != null)
                            {
                                if (string.IsNullOrEmpty(dayStatus.Message) || dayStatus.Message.Equals("Process is not started yet"))
                                {
                                    dayStatus.Message = "Failed. check last time - " + DateTime.Now.ToString(_databaseDateTimeFormat, CultureInfo.InvariantCulture.DateTimeFormat);
                                    dayStatus.SuccessCount = 0;
                                    uow.DayStatus.Update(dayStatus);
                                }
                            }
                        }
                    }

                    // Saves the order after any of the response branches. When no marker matched,
                    // the order's fields are unchanged but the record is still written. A thrown
                    // exception skips this save.
                    uow.CustomerOrder.Update(customerOrder);
                }
            }
            catch (Exception ex)
            {
                // The whole exception, including its stack trace, goes to both the application log
                // and the alert log.
                _logger.Fatal("ImportWorker|" + Session.UserName + "|" + ex + "^");
                _logger.Fatal($"ImportWorker|{Session.UserName}|^");
                _alertLog.Fatal("ImportWorker|" + Session.UserName + "|" + ex + "^");
                _alertLog.Fatal($"ImportWorker|{Session.UserName}|^");
                // The company argument is used here because the linked company may be the cause of
                // the failure and can be null.
                SendStatusToDataGridViewAndNewRelic(company.CompanyName, "Customer Order Post", false, ex.Message);
            }

            return response;
        }
        #endregion

        #region Customer payment
        /// <summary>
        /// Follows the same sequence as the customer order post, with three differences. No
        /// SyncStatus row is touched, the retry count is never capped, and failure replies do not
        /// change DayStatus.
        /// </summary>
        public string PostCustomerPaymentToTally(CustomerPayment customerPayment, Company company)
        {
            _logger.Info("ImportWorker|" + Session.UserName + "|" + string.Format("Starting posting Customer payment to Tally: {0} dt. {1}., Customer payment ID: {2}", customerPayment.PaymentReference, customerPayment.PaymentDate, customerPayment.PaymentId) + "^");
            _logger.Info($"ImportWorker|{Session.UserName}|^");
            string response = string.Empty;
            try
            {
                using (UnitOfWork uow = new UnitOfWork(Session.ConnectionString, OrchidDALBase.ConnectionType.SQLite))
                {
                    IEnumerable<DayStatus> dayStatuses = uow.DayStatus.GetList().Where(x => !x.IsPostedToNewRelic &&
                                                                                            !x.IsPostedToElmeRen &&
                                                                                            x.TimeStamp.Date == DateTime.Now.Date &&
                                                                                            x.CompanyId == company.Guid);

                    // The company is looked up by the payment's own company id. If none matches,
                    // the first use of CompanyName throws and the catch block reports it.
                    var linkedTallyCompany = uow.Company.GetList().Where(x => x.Guid == customerPayment.CompanyId).FirstOrDefault();

                    Voucher customerPaymentVoucher = new Voucher();
                    // The voucher date is the payment date. The effective and bill of lading dates
                    // come from the import date.
                    customerPaymentVoucher.DATE = customerPayment.PaymentDate;
                    customerPaymentVoucher.REFERENCE = customerPayment.PaymentReference;
                    customerPaymentVoucher.REFERENCEDATE = customerPayment.ReferenceDate;
                    customerPaymentVoucher.VOUCHERTYPENAME = "Receipt";
                    customerPaymentVoucher.NARRATION = customerPayment.Narration;
                    // Builds the remote id from the payment id, so a payment id of 77 gives
                    // "Receipt-77".
                    customerPaymentVoucher.REMOTEID = "Receipt-" + customerPayment.PaymentId;
                    customerPaymentVoucher.ISINVOICE = false;
                    customerPaymentVoucher.PERSISTEDVIEW = "Accounting Voucher View";
                    customerPaymentVoucher.EFFECTIVEDATE = customerPayment.ImportedOn.Date;
                    customerPaymentVoucher.BILLOFLADINGDATE = customerPayment.ImportedOn.Date;
                    customerPaymentVoucher.PARTYLEDGERNAME = customerPayment.CustomerName;
                    // The receipt is flagged as optional and uses the accounting view rather than
                    // the invoice view.
                    customerPaymentVoucher.ISOPTIONAL = true;

                    decimal totalBillAmount = 0;
                    // Loads every bill reference for this payment and company, and their amounts
                    // are summed as the total received.
                    List<BillReferences> billReferencesList = uow.BillReferences.GetList().Where(x => x.CompanyId == customerPayment.CompanyId &&
                                                                                                          x.CustomerPaymentId == customerPayment.PaymentId).ToList();
                    foreach (var item in billReferencesList)
                    {
                        totalBillAmount += item.BillReferenceAmount;
                    }

                    LedgerEntry partyAccount = new LedgerEntry();
                    partyAccount.LEDGERNAME = customerPayment.CustomerName;
                    // The party amount is always sent as a positive value, and the sign moves into
                    // the deemed positive flag. A total of 500 is sent as 500 with the flag false,
                    // a total of -200 as 200 with the flag true, and zero as 0 with the flag
                    // false.
                    var isDeemedPositiveValue = totalBillAmount < 0;
                    partyAccount.AMOUNT = new TallyAmount() { BaseCurrencyAmount = totalBillAmount < 0 ? (totalBillAmount * -1) : totalBillAmount };
                    partyAccount.ISDEEMEDPOSITIVE = isDeemedPositiveValue;
                    partyAccount.ISPARTYLEDGER = true;
                    foreach (var item in billReferencesList)
                    {
                        partyAccount.BILLALLOCATIONSLIST = new List<BillAllocation>();
                        partyAccount.BILLALLOCATIONSLIST.Add(new BillAllocation()
                        {
                            NAME = customerPayment.CustomerName,
                            BILLTYPE = "New Ref",
                            AMOUNT = new TallyAmount() { BaseCurrencyAmount = totalBillAmount < 0 ? (totalBillAmount * -1) : totalBillAmount }
                        });
                    }
                    customerPaymentVoucher.ALLLEDGERENTRIESLIST.Add(partyAccount);

                    LedgerEntry cashOrBankAccount = new LedgerEntry();
                    cashOrBankAccount.LEDGERNAME = customerPayment.CashOrBankName;
                    // The bank side mirrors the party side. A total of 500 is sent as -500 with
                    // the flag true. A total of -200 stays -200 with the flag false, because only
                    // positive totals are negated.
                    var isDeemedPositiveValueForBankAccount = totalBillAmount > 0;
                    cashOrBankAccount.AMOUNT = new TallyAmount() { BaseCurrencyAmount = totalBillAmount > 0 ? (totalBillAmount * -1) : totalBillAmount };
                    cashOrBankAccount.ISDEEMEDPOSITIVE = isDeemedPositiveValueForBankAccount;
                    cashOrBankAccount.ISPARTYLEDGER = true;
                    // The bank allocation uses the payment date as both instrument and banker's
                    // date. Its amount equals the bank ledger amount, so the two never differ.
                    BankAllocation bankAllocation = new BankAllocation();
                    bankAllocation.NAME = customerPayment.CashOrBankName;
                    bankAllocation.INSTRUMENTDATE = customerPayment.PaymentDate;
                    bankAllocation.TRANSACTIONTYPE = customerPayment.PaymentType;
                    bankAllocation.DATE = customerPayment.ImportedOn.Date;
                    bankAllocation.PAYMENTMODE = "Transacted";
                    bankAllocation.BANKERSDATE = customerPayment.PaymentDate;
                    bankAllocation.BANKPARTYNAME = customerPayment.CustomerName;
                    bankAllocation.AMOUNT = new TallyAmount { BaseCurrencyAmount = totalBillAmount > 0 ? (totalBillAmount * -1) : totalBillAmount };
                    cashOrBankAccount.BANKALLOCATIONSLIST.Add(bankAllocation);
                    customerPaymentVoucher.ALLLEDGERENTRIESLIST.Add(cashOrBankAccount);

                    // Unlike the order path, the generated XML is sent as it is, with no
                    // replacement of escaped line breaks.
                    string voucher = TallyUtil.GenerateVoucherXml(linkedTallyCompany.CompanyName, customerPaymentVoucher, "CREATE");
                    _httpLogger.Trace(voucher);
                    _httpLogger.Trace("");

                    TallyConnector tallyConnector = new TallyConnector(Session.TallyIp, Session.TallyPort);
                    Session.IsTallyOpen = true;

                    // The Tally checks match the order path except that no SyncStatus or sales
                    // order log entry is written. The early returns again skip the payment update.
                    if (!tallyConnector.IsTallyOpen())
                    {
                        Session.IsTallyOpen = false;

                        response = $"Tally is not open for IP: {Session.TallyIp}, PORT: {Session.TallyPort}";
                        ErrorLogger.LogError(_logger, $"Post Customer Payment to Tally", $"{response}^");

                        string statusMessage = $"Failed. {response}";
                        SaveDayStatusValueInDatabase(uow, dayStatuses, TextMessageHelper.TallyOpen, statusMessage);

                        SendStatusToDataGridViewAndNewRelic(linkedTallyCompany.CompanyName, "Tally Open Check", false, response);

                        return response;
                    }
                    else if (Session.IsTallyOpen)
                    {
                        string statusMessage = "Success. Last check time - " + DateTime.Now.ToString(_databaseDateTimeFormat, CultureInfo.InvariantCulture.DateTimeFormat);
                        SaveDayStatusValueInDatabase(uow, dayStatuses, TextMessageHelper.TallyOpen, statusMessage);
                    }

                    Session.TallyIsEducational = false;

                    if (tallyConnector.IsTallyEducational())
                    {
                        Session.TallyIsEducational = true;

                        response = $"Posting failed! Tally is running in educational mode for IP: {Session.TallyIp}, PORT: {Session.TallyPort}";
                        ErrorLogger.LogError(_logger, $"Post Customer Payment to Tally", $"{response}^");

                        string statusMessage = $"Failed. {response}";
                        SaveDayStatusValueInDatabase(uow, dayStatuses, TextMessageHelper.EducationMode, statusMessage);

                        SendStatusToDataGridViewAndNewRelic(linkedTallyCompany.CompanyName, "Tally License Check", false, response);

                        return response;
                    }
                    else if (!Session.TallyIsEducational)
                    {
                        string statusMessage = "Success. Last check time - " + DateTime.Now.ToString(_databaseDateTimeFormat, CultureInfo.InvariantCulture.DateTimeFormat);
                        SaveDayStatusValueInDatabase(uow, dayStatuses, TextMessageHelper.EducationMode, statusMessage);
                    }

                    var responseXml = tallyConnector.XMLRequest(voucher);
                    responseXml = tallyConnector.CleanInvalidXmlChars(responseXml);

                    _httpLogger.Trace("Customer Payment response xml");
                    _httpLogger.Trace(responseXml);
                    _httpLogger.Trace("");

                    XmlDocument xmlDoc = new XmlDocument();

                    // Same marker order as the order path: success first, then LINEERROR, then the
                    // connection text, then an unknown request.
                    if (responseXml.Contains("<CREATED>1") || responseXml.Contains("<ALTERED>1"))
                    {
                        var VCHID = string.Empty;
                        xmlDoc.LoadXml(responseXml);
                        XmlNodeList nodeList = xmlDoc.GetElementsByTagName("LASTVCHID");
                        if (nodeList.Count > 0)
                        {
                            VCHID = nodeList[0].InnerText;
                        }

                        response = "Voucher successfully posted: Voucher Id - " + VCHID;
                        _logger.Info("ImportWorker|" + Session.UserName + "|" + response + "^");

                        // The retry count grows on success as well, with no upper limit.
                        customerPayment.IsPosted = true;
                        customerPayment.PostedOn = DateTime.Now;
                        customerPayment.PostingMessage = response;
                        customerPayment.RetryCount++;

                        _logger.Info("ImportWorker|" + Session.UserName + "|Voucher with Voucher Id - " + VCHID + " posted successfully to Tally^");
                        _logger.Info($"ImportWorker|{Session.UserName}|^");

                        if (dayStatuses.Count() > 0)
                        {
                            var dayStatus = dayStatuses.Where(x => x.StatusType == TextMessageHelper.CustomerPaymentPost).FirstOrDefault();
                            if (dayStatus != null)
                            {
                                // As in the order path, the count is the number of LASTVCHID
                                // elements in this reply. The day status is overwritten and its
                                // SuccessCount incremented.
                                dayStatus.Message = "Success. Total Customer Payment posted -  " + nodeList.Count.ToString() + " .Success check last time - " + DateTime.Now.ToString(_databaseDateTimeFormat, CultureInfo.InvariantCulture.DateTimeFormat);
                                dayStatus.SuccessCount += 1;
                                uow.DayStatus.Update(dayStatus);
                            }
                        }

                        SendStatusToDataGridViewAndNewRelic(linkedTallyCompany.CompanyName, "Customer Payment Post", true, TextMessageHelper.ApiToTallyPostWithoutError);
                    }
                    else if (responseXml.Contains("LINEERROR"))
                    {
                        // Payment failures update only the payment record, the log and the event.
                        // DayStatus is left as it was.
                        xmlDoc.LoadXml(responseXml);
                        XmlNodeList nodeList = xmlDoc.GetElementsByTagName("LINEERROR");
                        response = nodeList[0].InnerText;

                        customerPayment.IsPosted = false;
                        customerPayment.PostedOn = DateTime.Now;
                        customerPayment.PostingMessage = response;
                        customerPayment.RetryCount++;

                        ErrorLogger.LogError(_logger, $"Post Customer Payment to Tally", $"{response}^");

                        SendStatusToDataGridViewAndNewRelic(linkedTallyCompany.CompanyName, "Customer Payment Post", false, response);
                    }
                    else if (responseXml.ToUpper().Contains("ERROR IN XML"))
                    {
                        // Appending to the still-empty response gives exactly this text.
                        response += "Tally is not running or could not connect to Tally";

                        customerPayment.IsPosted = false;
                        customerPayment.PostedOn = DateTime.Now;
                        customerPayment.PostingMessage = response;
                        customerPayment.RetryCount++;

                        ErrorLogger.LogError(_logger, $"Post Customer Payment to Tally", $"{response}^");

                        SendStatusToDataGridViewAndNewRelic(linkedTallyCompany.CompanyName, "Customer Payment Post", false, response);
                    }
                    else if (responseXml.Contains("<RESPONSE>Unknown Request"))
                    {
                        response = "Unknown request";

                        customerPayment.IsPosted = false;
                        customerPayment.PostedOn = DateTime.Now;
                        customerPayment.PostingMessage = response;
                        customerPayment.RetryCount++;

                        ErrorLogger.LogError(_logger, $"Post Customer Payment to Tally", $"{response}^");

                        SendStatusToDataGridViewAndNewRelic(linkedTallyCompany.CompanyName, "Customer Payment Post", false, response);
                    }

                    // Saves the payment after any response branch, including when no marker
                    // matched. Exceptions and the early returns skip this save.
                    uow.CustomerPayment.Update(customerPayment);
                }
            }
            catch (Exception ex)
            {
                // The whole exception, including its stack trace, goes to both the application log
                // and the alert log.
                _logger.Fatal("ImportWorker|" + Session.UserName + "|" + ex + "^");
                _logger.Fatal("ImportWorker|" + Session.UserName + "|^");
                _alertLog.Fatal("ImportWorker|" + Session.UserName + "|" + ex + "^");
                _alertLog.Fatal("ImportWorker|" + Session.UserName + "|^");
                // The company argument is used because the linked company may be the cause of the
                // failure and can be null.
                SendStatusToDataGridViewAndNewRelic(company.CompanyName, "Customer Payment Post", false, ex.Message);
            }

            return response;
        }
        #endregion

        #region Private method
        /// <summary>
        /// The four states written to a SyncStatus row: in progress, finished with data, finished
        /// with an error, and finished without a voucher id in the reply.
        /// </summary>
        private enum SyncStatusCondition : int
        {
            PostStarting = 0,
            PostEnded = 1,
            TallyPostingError = 2,
            TallyPostWithoutData = 3
        }
        /// <summary>
        /// Returns the first row whose ledger key equals the given text, or null when none exists.
        /// </summary>
        private static SyncStatus GetSyncStatusObject(UnitOfWork uow, string ledgerKey)
        {
            return uow.SyncStatus.GetList().Where(x => x.LedgerKey == ledgerKey).FirstOrDefault();
        }
        /// <summary>
        /// Each case sets the row's LedgerValue text and error text and saves it. A null row is
        /// ignored in every case, so callers need not check for null.
        /// </summary>
        private static void SaveSyncStatusInDb(UnitOfWork uow, SyncStatus syncStatus, SyncStatusCondition syncStatusCondition)
        {
            switch (syncStatusCondition)
            {
                // Starting a post clears any error text left from an earlier run.
                case SyncStatusCondition.PostStarting:
                    if (syncStatus != null)
                    {
                        syncStatus.LedgerValue = TextMessageHelper.ApiToTallyPostProgress;
                        syncStatus.LedgerErrorStatus = "";
                        uow.SyncStatus.Update(syncStatus);
                    }
                    break;
                // The error text uses the static counter. The first error gives "1" plus the
                // singular text, and the second gives "2" plus the plural text. The count keeps
                // rising across calls.
                case SyncStatusCondition.TallyPostingError:
                    if (syncStatus != null)
                    {
                        _errorCount++;
                        syncStatus.LedgerValue = TextMessageHelper.ApiToTallyPostWithError;
                        if (_errorCount > 1)
                        {
                            syncStatus.LedgerErrorStatus = _errorCount.ToString()
                                                           + TextMessageHelper.PluralErrorText;
                        }
                        else
                        {
                            syncStatus.LedgerErrorStatus = _errorCount.ToString()
                                                           + TextMessageHelper.SingularErrorText;
                        }
                        uow.SyncStatus.Update(syncStatus);
                    }
                    break;
                // A successful post clears the error text, but the static counter keeps its value.
                case SyncStatusCondition.PostEnded:
                    if (syncStatus != null)
                    {
                        syncStatus.LedgerValue = TextMessageHelper.ApiToTallyPostWithoutError;
                        syncStatus.LedgerErrorStatus = "";
                        uow.SyncStatus.Update(syncStatus);
                    }
                    break;
                // Used when the server accepted the voucher but returned no voucher id.
                case SyncStatusCondition.TallyPostWithoutData:
                    if (syncStatus != null)
                    {
                        syncStatus.LedgerValue = TextMessageHelper.ApiDataPostToTallyWithoutData;
                        syncStatus.LedgerErrorStatus = "";
                        uow.SyncStatus.Update(syncStatus);
                    }
                    break;
            }
        }
        /// <summary>
        /// Updates the row for the given status type among today's rows. A message containing
        /// "Failed" or "Not Configured" is stored only when the row's message is empty, and it
        /// resets SuccessCount to 0. Any other message always overwrites and adds one. So after a
        /// success, a later failure on the same day leaves the success text in place.
        /// </summary>
        private static void SaveDayStatusValueInDatabase(UnitOfWork uow, IEnumerable<DayStatus> dayStatuses, string statusType, string message)
        {
            if (dayStatuses.Count() > 0)
            {
                var dayStatus = dayStatuses.Where(x => x.StatusType == statusType).FirstOrDefault();
                if (dayStatus != null)
                {
                    // The check is case-sensitive, so the callers' messages must begin with
                    // "Failed." exactly.
                    if (message.Contains("Failed") || message.Contains("Not Configured"))
                    {
                        if (string.IsNullOrEmpty(dayStatus.Message))
                        {
                            dayStatus.Message = message;
                            dayStatus.SuccessCount = 0;
                            uow.DayStatus.Update(dayStatus);
                        }
                    }
                    else
                    {
                        dayStatus.Message = message;
                        dayStatus.SuccessCount += 1;
                        uow.DayStatus.Update(dayStatus);
                    }
                }
            }
        }
        /// <summary>
        /// Stamps the status with the current time and turns the success flag into its text form.
        /// It then posts the status to the monitoring service and raises StatusUpdated for the
        /// grid.
        /// </summary>
        private void SendStatusToDataGridViewAndNewRelic(string companyName, string processName, bool successStatus, string message)
        {
            var updateStatusEventArg = new ManualSyncStatusEventArg()
            {
                TimeStamp = DateTime.Now,
                CompanyName = companyName,
                ProcessName = processName,
                SuccessStatus = successStatus.ToString(),
                Message = message
            };

            try
            {
                // Task.Run starts the post without awaiting it, so this catch only sees errors
                // from scheduling the task. Failures inside the posted work are not caught here.
                Task.Run(() => ApiHelper.PostManualSyncStausToNewRelic(updateStatusEventArg));
            }
            catch (Exception ex)
            {
                _logger.Fatal(ex);
                _logger.Fatal("");
            }

            // The event is raised on the calling thread right after the background post is
            // scheduled, without waiting for it.
            OnStatusUpdated(updateStatusEventArg);
        }
        /// <summary>
        /// Encodes carriage returns and line feeds as XML character references so that multi-line
        /// names survive GenerateVoucherXml.
        /// </summary>
        private string ReturnModifiedStringValue(string stringValue)
        {
            // IsNullOrWhiteSpace also covers the empty case. A value made only of whitespace, such
            // as a lone "\r\n", is returned unchanged rather than encoded.
            if (string.IsNullOrEmpty(stringValue) || string.IsNullOrWhiteSpace(stringValue))
            {
                return stringValue;
            }

            string[] findValues = new[] { "\r", "\n" };
            // One pass replaces every CR and LF, so the loop always ends after a single iteration.
            // For example, "A\r\nB" becomes "A&#13;&#10;B".
            while (findValues.Any(stringValue.Contains))
            {
                if (stringValue.Contains("\r"))
                {
                    stringValue = stringValue.Replace("\r", "&#13;");
                }
                if (stringValue.Contains("\n"))
                {
                    stringValue = stringValue.Replace("\n", "&#10;");
                }
            }
            return stringValue;
        }
        #endregion
    }
}
