using System;
using System.IO;
using System.Linq;
using System.Xml;
using DraroTra.Common;
using PriroLio.Models;
using PriroLio.UnitOfWork;
using DraroTra.Tally;
using NLog;
using DraroTra.Helpers;
using DraroTra.Managers;
using DraroTra.Utils;
using System.Threading.Tasks;
using System.Collections.Generic;
using OrchidDALBase;

namespace DraroTra.Import
{
    public partial class ImportController
    {
        private static Logger _logger = LogManager.GetLogger("AppLog");
        private static Logger _httpLogger = LogManager.GetLogger("HttpLog");
        private static Logger _outstanindgsLogger = LogManager.GetLogger("OutstandingLog");        
        private static Logger _skuLogger = LogManager.GetLogger("SKULog");
        private static Logger _stocksLogger = LogManager.GetLogger("StockLog");
        private static Logger _salesInvoiceLogger = LogManager.GetLogger("SalesInvoiceLog");
        private static string _databaseDateTimeFormat = "yyyy-MM-dd hh:mm:ss tt";
        private string _logMessage = string.Empty;

        private string _functionality = "Import Controller";

        public void UpdateDeletedSalesOrders(string companyName)
        {
            try
            {
                DateTime endDate = DateTime.Now.Date;
                // Both bounds are truncated to midnight, so the window starts at 00:00 thirty days
                // ago and includes all of today.
                DateTime startDate = DateTime.Now.AddDays(-30).Date;

                _logger.Debug("ImportWorker|" + Session.UserName + "|Sync started for SalesOrderStatus^");
                _logger.Debug("ImportWorker|" + Session.UserName + "|^");

                using (var uow = new UnitOfWork(Session.ConnectionString, ConnectionType.SQLite))
                {
                    var company = uow.Company.GetList().Where(x => x.CompanyName == companyName).FirstOrDefault();
                    var allOrdersFromDb = uow.CustomerOrder.GetList().Where(x => x.CompanyId == company.Guid && x.OrderDate >= startDate && x.IsPosted == true).ToList();

                    _logger.Debug("ImportWorker|" + Session.UserName + "|Order count in database table - " + allOrdersFromDb.Count() + "^");
                    _logger.Debug("ImportWorker|" + Session.UserName + "|^");

                    var tallyConnector = new TallyConnector(Session.TallyIp, Session.TallyPort);
                    
                    // The flag is set before the check and cleared only on failure, so afterwards
                    // it reflects this check's outcome. The education-mode and company-open flags
                    // below follow the same pattern.
                    Session.IsTallyOpen = true;
                    bool isTallyOpen = tallyConnector.IsTallyOpen();
                    
                    if (!isTallyOpen)
                    {
                        ErrorLogger.LogError(_logger, "Order Status", "Tally is not open for IP - " + Session.TallyIp + ", PORT - " + Session.TallyPort + "^");
                        Session.IsTallyOpen = false;
                        throw new Exception("Tally is not open for IP - " + Session.TallyIp + ", PORT - " + Session.TallyPort);
                    }

                    Session.TallyIsEducational = false;
                    bool isTallyEducational = tallyConnector.IsTallyEducational();
                    
                    if (isTallyEducational)
                    {
                        ErrorLogger.LogError(_logger, "Order Status", "Tally is running in education mode for IP - " + Session.TallyIp + ", PORT - " + Session.TallyPort + "^");
                        Session.TallyIsEducational = true;
                        throw new Exception("Tally is running in education mode for IP - " + Session.TallyIp + ", PORT - " + Session.TallyPort);
                    }

                    Session.IsCompanyOpen = true;
                    bool isCompanyOpenInTally = tallyConnector.IsCompanyOpenInTally(companyName);
                    
                    if (!isCompanyOpenInTally)
                    {
                        ErrorLogger.LogError(_logger, "Order Status", "Company - '" + companyName + "' is not open in tally for IP - " + Session.TallyIp + " and PORT - " + Session.TallyPort + "^");
                        Session.IsCompanyOpen = false;
                        throw new Exception("Company - '" + companyName + "' is not open in tally for IP - " + Session.TallyIp + " and PORT - " + Session.TallyPort);
                    }

                    var tallyResponse = tallyConnector.GetVoucherStatistics(companyName, startDate, endDate, "Sales Order");
                    _logger.Debug("ImportWorker|" + Session.UserName + "|Getting Sales Order Voucher Statitcs^");
                    _logger.Debug("ImportWorker|"+Session.UserName + "|^");
                    // Only this exact connection-failure reply stops the run quietly here. Any
                    // other error text goes on to the XML parse below.
                    if (tallyResponse == "<ERROR>Unable to connect to the remote server</ERROR>")
                    {
                        _logger.Error("ImportWorker|" + Session.UserName + "|Sync deletion for transactions is stopping due to Tally connectivity error^");
                        _logger.Error("");
                        ErrorLogger.LogError(_logger, "Sales Order", "Sync deletion for transactions is stopping due to Tally connectivity error^");
                        return;
                    }

                    // Characters that are invalid in XML are removed before parsing, so the load
                    // below does not fail on them.
                    tallyResponse = tallyConnector.CleanInvalidXmlChars(tallyResponse);

                    _logger.Debug("ImportWorker|" + Session.UserName + "|Reading Sales Order Voucher Statitcs^");
                    _logger.Debug("ImportWorker|" + Session.UserName + "|^");

                    _httpLogger.Trace("Order Status xml -\n" + tallyResponse);
                    _httpLogger.Trace("");

                    var xmlDocument = new XmlDocument();
                    // Namespaces are off and no resolver is set, so Tally's unprefixed tags load
                    // as plain names and no external resources are fetched during the load.
                    using (var stringReader = new StringReader(tallyResponse))
                    using (var xmlTextReader = new XmlTextReader(stringReader) { Namespaces = false, XmlResolver = null })
                        xmlDocument.Load(xmlTextReader);

                    var nodes = xmlDocument.SelectNodes("//BODY//DATA//COLLECTION//VOUCHERTYPE");
                    _logger.Debug("ImportWorker|" + Session.UserName + "|Received " + nodes.Count + " Orders from Tally^");
                    _logger.Debug("ImportWorker|" + Session.UserName + "|^");
                    // The statistics reply must hold exactly one VOUCHERTYPE entry, the one for
                    // "Sales Order". With zero or several entries there is no single STATVAL to
                    // compare, so the run stops without marking anything.
                    if (nodes.Count != 1)
                    {
                        _logger.Debug("ImportWorker|" + Session.UserName + "|Order XML list count cannot be greater than 1^");
                        _logger.Debug("ImportWorker|" + Session.UserName + "|^");
                        return;
                    }

                    var statval = TallyUtil.ReadInt(nodes[0], "STATVAL");
                    // When the posted-order count in the database equals Tally's voucher count for
                    // the window, the per-day pass is skipped entirely and no deletions are
                    // recorded.
                    if (allOrdersFromDb.Count == statval)
                    {
                        _logger.Debug("ImportWorker|" + Session.UserName + "|Order List in Database and Order List from are matched^");
                        _logger.Debug("ImportWorker|" + Session.UserName + "|^");
                        return;
                    }

                    XmlNodeList xmlNodeList;
                    // The window is inclusive at both ends. endDate minus startDate is 30 days, so
                    // j runs from 0 to 30 and makes 31 daily requests, the last one for today.
                    for (int j = 0; j < (endDate.Subtract(startDate).TotalDays + 1); j++)
                    {
                        DateTime currentDate = startDate.AddDays(j);

                        int counterFrom = -1;
                        // From and to dates are both currentDate, so each request covers a single
                        // day's vouchers.
                        tallyResponse = tallyConnector.GetOrderStatus(companyName, @"NAME,GUID,ALTERID,MASTERID,REMOTEID,PARTYLEDGERNAME,DATE,NARRATION,VOUCHERTYPENAME,
            VOUCHERNUMBER,REFERENCE,REFERENCEDATE,ISOPTIONAL,ISCANCELLED,ISDELETED,STOCKITEMNAME,AMOUNT, ACTUALQTY,BILLEDQTY,RATE, 
            ACTUALQTY,BILLEDQTY,ORDERDUEDATE,
            ALLINVENTORYENTRIES.StockItemGuid,
            ALLLEDGERENTRIES.LEDGERNAME,
            ALLLEDGERENTRIES.LedgerMasterID,
            ALLLEDGERENTRIES.ISDEEMEDPOSITIVE,
            ALLLEDGERENTRIES.AMOUNT,
            ALLLEDGERENTRIES.INVENTORYALLOCATIONS.STOCKITEMNAME,
            ALLLEDGERENTRIES.INVENTORYALLOCATIONS.StockItemGuid,
            ALLINVENTORYENTRIESLIST.*,ALLINVENTORYENTRIESLIST.BATCHALLOCATIONS.*,ORDERNO,STOCKITEMNAME,BASEUNITS,REMOTEGUID,
            ORDERPRECLOSUREDATE,ORDERCLOSUREREASON,ORDERPRECLOSUREQTY", currentDate, currentDate, counterFrom);
                        tallyResponse = tallyConnector.CleanInvalidXmlChars(tallyResponse);
                        // A reply is rejected if it holds an ERROR tag or contains "unknown
                        // request" in any letter case. One failing day aborts the remaining days,
                        // and orders already marked on earlier days stay marked.
                        if (tallyResponse.Contains("<ERROR>") || tallyResponse.ToLower().Contains("unknown request"))
                        {
                            _logger.Error("ImportWorker|" + Session.UserName + "|Response from Tally^");
                            _logger.Error("ImportWorker|" + Session.UserName + "|^");
                            _logger.Error("ImportWorker|" + Session.UserName + "|" + tallyResponse + "^");
                            _logger.Error("ImportWorker|" + Session.UserName + "|^");
                            ErrorLogger.LogError(_logger, "Sales Order", "ERROR in connecting with Tally to retrieve Sales Order list^");
                            return;
                        }

                        _httpLogger.Trace("Order Status xml -\n" + tallyResponse);
                        _httpLogger.Trace("");

                        xmlDocument = new XmlDocument();
                        using (var stringReader = new StringReader(tallyResponse))
                        using (var xmlTextReader = new XmlTextReader(stringReader) { Namespaces = false, XmlResolver = null })
                            xmlDocument.Load(xmlTextReader);

                        xmlNodeList = xmlDocument.SelectNodes("//BODY//DATA//COLLECTION//VOUCHER");

                        _logger.Debug("ImportWorker|" + Session.UserName + "|Received " + xmlNodeList.Count + " Orders from Tally^");
                        _logger.Debug("ImportWorker|" + Session.UserName + "|^");

                        if (currentDate.Date == new DateTime(2021, 11, 15))
                        {
                            _logger.Trace("15 Nov");
                        }

                        // Only orders posted from this side are checked, since only they are
                        // expected to exist in Tally.
                        List<CustomerOrder> customerOrders = uow.CustomerOrder.GetList().Where(x => x.TallyCompanyId == company.Guid && x.OrderDate.Date == currentDate.Date && x.IsPosted == true).ToList();
                        
                        List<string> allRemoteIds = xmlNodeList.Cast<XmlElement>().Select(x => x.SelectSingleNode("REMOTEGUID").InnerText.Trim()).ToList();
                        
                        foreach (CustomerOrder customerOrder in customerOrders)
                        {
                            // A posted order carries the remote GUID "Sales Order-" followed by
                            // its OrderId. If no voucher that day carries it, the order is treated
                            // as deleted in Tally.
                            bool isPresent = allRemoteIds.Contains("Sales Order-" + customerOrder.OrderId);
                            if (!isPresent)
                            {
                                // An order already marked deleted is not added again. Without this
                                // check every run would insert a duplicate deleted status for the
                                // same order.
                                var existingOrderStatus = uow.OrderStatus.GetList()
                                    .Where(x => x.IsDeleted == true && x.OrderId == customerOrder.OrderId).FirstOrDefault();
                                if (existingOrderStatus == null)
                                {
                                    // AlterId -1 and a null VoucherGuid show that no Tally voucher
                                    // backs this status. IsPosted false keeps it apart from normal
                                    // posting results.
                                    var filterObject = new OrderStatus()
                                    {
                                        OrderId = customerOrder.OrderId,
                                        ElmerenOrderId = customerOrder.ElmerenOrderId,
                                        AlterId = -1,
                                        CompanyId = customerOrder.TallyCompanyId,
                                        IsCancelled = false,
                                        IsDeleted = true,
                                        IsModified = false,
                                        IsPosted = false,
                                        PostedOn = DateTime.Now,
                                        PostingMessage = "",
                                        RetryCount = 0,
                                        VoucherGuid = null
                                    };

                                    uow.OrderStatus.Add(filterObject);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Only SQLite "SQL logic error" failures are logged and swallowed. Every other
                // exception, including the Tally-not-open ones thrown above, reaches the caller.
                if (ex.Message.Contains("SQL logic error"))
                {
                    ErrorLogger.LogError(_logger, "Receipt", ex.Message + "^");
                    return;

                }
                throw;
            }
        }

        /// <summary>
        /// Matching is case-insensitive and by substring. An empty entry in productNames matches
        /// every name, and an empty array never matches.
        /// </summary>
        bool IsProductNameMatched(string stockItemName, string[] productNames)
        {
            foreach (var item in productNames)
            {
                if (stockItemName.ToLower().Contains(item.ToLower()))
                {
                    return true;
                }
            }

            return false;
        }

        #region SyncStatus Methods

        private SyncStatus GetSyncStatusObject(UnitOfWork uow, string ledgerKey)
        {
            return uow.SyncStatus.GetList().Where(x => x.LedgerKey == ledgerKey).FirstOrDefault();
        }

        /// <summary>
        /// A null syncStatus is ignored in every case, so a ledger key with no row is never created
        /// here.
        /// </summary>
        private void SaveSyncStatusInDb(UnitOfWork uow, SyncStatus syncStatus, SyncStatusCondition syncStatusCondition)
        {
            switch (syncStatusCondition)
            {
                case SyncStatusCondition.SyncStarting:
                    if (syncStatus != null)
                    {
                        syncStatus.LedgerValue = TextMessageHelper.TallyDataSyncProgress;
                        syncStatus.LedgerErrorStatus = "";
                        uow.SyncStatus.Update(syncStatus);
                    }
                    break;
                case SyncStatusCondition.TallyError:
                    if (syncStatus != null)
                    {
                        // _errorCount is an instance field and is not reset here, so it keeps
                        // counting across calls. A count of 1 gets the singular text, and 2 or
                        // more get the plural text.
                        _errorCount++;
                        syncStatus.LedgerValue = TextMessageHelper.TallyDataSyncWithError;

                        if (_errorCount > 1)
                            syncStatus.LedgerErrorStatus = _errorCount.ToString() + TextMessageHelper.PluralErrorText;
                        else
                            syncStatus.LedgerErrorStatus = _errorCount.ToString() + TextMessageHelper.SingularErrorText;

                        uow.SyncStatus.Update(syncStatus);
                    }
                    break;
                case SyncStatusCondition.SyncEnded:
                    if (syncStatus != null)
                    {
                        syncStatus.LedgerValue = TextMessageHelper.TallyDataSyncWithoutError;
                        syncStatus.LedgerErrorStatus = "";
                        uow.SyncStatus.Update(syncStatus);
                    }
                    break;
                case SyncStatusCondition.SyncEndedWithoutData:
                    if (syncStatus != null)
                    {
                        syncStatus.LedgerValue = TextMessageHelper.TallySyncWithoutDataFromTally;
                        syncStatus.LedgerErrorStatus = "";
                        uow.SyncStatus.Update(syncStatus);
                    }
                    break;
                default:
                    break;
            }
        }

        private void SetIsDefaultSyncValue(UnitOfWork uow, bool isDefaultSync)
        {
            // Only the first login row is changed, so a single stored login is assumed.
            var login = uow.Login.GetList().FirstOrDefault();
            login.IsDefaultSync = isDefaultSync;
            uow.Login.Update(login);
        }

        private DateTime ReturnOldDateTime()
        {
            return new DateTime(2022, 6, 1);
        }

        #endregion

        /// <summary>
        /// Upsert step. A null settings object creates a new row with the key. Otherwise the passed
        /// row is overwritten, its key included.
        /// </summary>
        private void SaveValueInSettingsDb(UnitOfWork uow, Settings settings, string key, string value)
        {
            if (settings == null)
            {
                settings = new Settings();
                settings.Key = key;
                settings.Value = value;

                uow.Settings.Add(settings);
            }
            else
            {
                settings.Key = key;
                settings.Value = value;

                uow.Settings.Update(settings);
            }
        }

        /// <summary>
        /// Failure messages ("Failed. " or "Not Configured") are written only while the day's
        /// message is still empty, so the first failure of the day is kept. Any other message
        /// overwrites it and adds one to SuccessCount. An empty sequence or an unknown statusType
        /// changes nothing.
        /// </summary>
        private static void SaveDayStatusValueInDatabase(UnitOfWork uow, IEnumerable<DayStatus> dayStatuses, string statusType, string message)
        {
            if (dayStatuses.Count() > 0)
            {
                var syncDayStatus = dayStatuses.Where(x => x.StatusType == statusType).FirstOrDefault();

                if (syncDayStatus != null)
                {
                    if (message.Contains("Failed. ") || message.Contains("Not Configured"))
                    {
                        if (string.IsNullOrEmpty(syncDayStatus.Message))
                        {
                            syncDayStatus.Message = message;
                            // A recorded failure resets the day's success tally.
                            syncDayStatus.SuccessCount = 0;

                            uow.DayStatus.Update(syncDayStatus);
                        }
                    }
                    else
                    {
                        syncDayStatus.Message = message;
                        syncDayStatus.SuccessCount += 1;

                        uow.DayStatus.Update(syncDayStatus);
                    }
                }
            }
        }

        private void SendStatusToDataGridViewAndNewRelic(string companyName, string processName,
            bool successStatus, string message)
        {
            ManualSyncStatusEventArg updateStatusEventArg = new ManualSyncStatusEventArg()
            {
                TimeStamp = DateTime.Now,
                CompanyName = companyName,
                ProcessName = processName,
                SuccessStatus = successStatus.ToString(),
                Message = message
            };

            try
            {
                // The post runs without being awaited, so this catch sees only errors from
                // starting the task, not errors inside the post. The grid event below is always
                // raised.
                Task.Run(() => ApiHelper.PostManualSyncStausToNewRelic(updateStatusEventArg));
            }
            catch (Exception ex)
            {
                _logger.Fatal(ex);
                _logger.Fatal("");
            }

            OnStatusUpdated(updateStatusEventArg);
        }

        private void LiveLoggingToNewRelic(string companyName, string typeOfLog,
            string functionality, string message)
        {
            NewRelicDataPostingHelper newRelicDataPostingHelper = new NewRelicDataPostingHelper()
            {
                TimeStamp = DateTime.Now,
                UserName = Session.UserName,
                CompanynName = companyName,
                TypeOfLog = typeOfLog,
                Functionality = functionality,
                Message = message
            };

            try
            {
                // As above, the post is not awaited, and failures inside it are not caught here.
                Task.Run(() => ApiHelper.PostLiveLogEntriesToNewRelic(newRelicDataPostingHelper));
            }
            catch (Exception ex)
            {
                _logger.Fatal(ex);
                _logger.Fatal("");
            }
        }
    }
}
