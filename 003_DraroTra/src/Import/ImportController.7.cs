using DraroTra.Common;
using DraroTra.Enum;
using DraroTra.Helpers;
using DraroTra.Json.Classes.Credit;
using DraroTra.Json.Classes.Items;
using DraroTra.Json.Classes.Receivables;
using DraroTra.Json.Classes.Receipt;
using DraroTra.Json.Classes.SalesOrder;
using DraroTra.Json.Converter;
using DraroTra.Tally;
using PriroLio.Models;
using PriroLio.UnitOfWork;
using Newtonsoft.Json;
using NLog;
using OrchidDALBase;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using TallyConnector = DraroTra.Tally.TallyConnector;

namespace DraroTra.Import
{
    public partial class ImportController
    {
        /// <summary>
        /// Syncs closing stock from Tally into the local Stock table for one company. Order of
        /// work: health checks (Tally open, not educational, company open), then per-item stock
        /// fetch, then stale-row cleanup, then sync and day status. Any failed check throws, so no
        /// stock rows are touched in that case.
        /// </summary>
        public void UpdateStock(string companyName)
        {
            try
            {
                _errorCount = 0;
                _logger.Info("ImportWorker|" + Session.UserName + "|Sync started for Stocks^");
                _logger.Info("ImportWorker|" + Session.UserName + "|^");
                _logMessage = "Sync started for Stock";
                LiveLoggingToNewRelic(companyName, "Stock Sync", _functionality, _logMessage);
                using (var uow = new UnitOfWork(Session.ConnectionString, ConnectionType.Direct))
                {
                    // The prefix list comes from the setting named by ItemMasterNameString. If
                    // that setting row is absent, dateSetting is null and Value throws, which
                    // lands in the catch below.
                    Settings dateSetting = uow.Settings.GetList().Where(s => s.Name == TextMessageHelper.ItemMasterNameString).FirstOrDefault();
                    string[] prefixes = null;

                    if(!string.IsNullOrEmpty(dateSetting.Value))
                    {
                        // Prefixes may be separated by any run of spaces, commas or semicolons,
                        // e.g. "AB, CD;EF" gives AB, CD and EF. An empty value leaves prefixes
                        // null, which means every item is synced.
                        string pattern = @"[ ,;]+";
                        prefixes = Regex.Split(dateSetting.Value, pattern);
                    }

                    var company = uow.Company.GetList().Where(a => a.Name == companyName).FirstOrDefault();
                    var tallyConnector = new TallyConnector(Session.TallyIp, Session.TallyPort);
                    var syncStatus = GetSyncStatusObject(uow, TextMessageHelper.Stocks);
                    SaveSyncStatusInDb(uow, syncStatus, SyncStatusCondition.SyncStarting);
                    // Day status rows are picked for this company and today's date only; the
                    // company lookup must succeed here or company.Guid throws.
                    var dayStatuses = uow.DayStatus.GetList().Where(s => s.CompanyId == company.Guid && s.Date.Date == DateTime.Today);
                    // The session flag is set true first and cleared only on failure, so later
                    // code reading Session sees the result of this run's check.
                    Session.IsTallyOpen = true;
                    if (!tallyConnector.IsTallyOpen())
                    {
                        ErrorLogger.LogError(_logger, "Stock", "Tally is not open for IP - " + Session.TallyIp + ", PORT - " + Session.TallyPort + "^");
                        Session.IsTallyOpen = false;
                        SaveSyncStatusInDb(uow, syncStatus, SyncStatusCondition.TallyError);
                        _stocksLogger.Fatal("ImportWorker|" + Session.UserName + "|Tally is not open for IP - " + Session.TallyIp + ", PORT - " + Session.TallyPort + "^");
                        _stocksLogger.Fatal("ImportWorker|" + Session.UserName + "|^");
                        var status = "Failed. Tally is not open for IP - " + Session.TallyIp + ", PORT - " + Session.TallyPort;
                        SaveDayStatusValueInDatabase(uow, dayStatuses, TextMessageHelper.TallyOpen, status);
                        var statusMessage = "Tally is not open for IP - " + Session.TallyIp + ", PORT - " + Session.TallyPort;
                        SendStatusToDataGridViewAndNewRelic(companyName, "Tally Open Check", false, statusMessage);
                        _logMessage = statusMessage;
                        LiveLoggingToNewRelic(companyName, "Stock Sync", _functionality, _logMessage);
                        throw new Exception(statusMessage);
                    }

                    if (Session.IsTallyOpen)
                    {
                        var status = "Success. Last check time - " + DateTime.Now.ToString(_databaseDateTimeFormat, System.Globalization.CultureInfo.InvariantCulture);
                        SaveDayStatusValueInDatabase(uow, dayStatuses, TextMessageHelper.TallyOpen, status);
                        _logMessage = status;
                        LiveLoggingToNewRelic(companyName, "Stock Sync", _functionality, _logMessage);
                    }

                    Session.TallyIsEducational = false;
                    if (tallyConnector.IsTallyEducational())
                    {
                        ErrorLogger.LogError(_logger, "Stock", "Tally is running in education mode for IP - " + Session.TallyIp + ", PORT - " + Session.TallyPort + "^");
                        Session.TallyIsEducational = true;
                        SaveSyncStatusInDb(uow, syncStatus, SyncStatusCondition.TallyError);
                        _stocksLogger.Fatal("ImportWorker|" + Session.UserName + "|Tally is running in education mode for IP - " + Session.TallyIp + ", PORT - " + Session.TallyPort + "^");
                        _stocksLogger.Fatal("ImportWorker|" + Session.UserName + "|^");
                        var status = "Failed. Tally is running in education mode for IP - " + Session.TallyIp + ", PORT - " + Session.TallyPort;
                        SaveDayStatusValueInDatabase(uow, dayStatuses, TextMessageHelper.EducationMode, status);
                        var statusMessage = "Tally is running in education mode for IP - " + Session.TallyIp + ", PORT - " + Session.TallyPort;
                        SendStatusToDataGridViewAndNewRelic(companyName, "Tally License Check", false, statusMessage);
                        _logMessage = statusMessage;
                        LiveLoggingToNewRelic(companyName, "Stock Sync", _functionality, _logMessage);
                        throw new Exception(statusMessage);
                    }

                    if (!Session.TallyIsEducational)
                    {
                        var status = "Success. Last check time - " + DateTime.Now.ToString(_databaseDateTimeFormat, System.Globalization.CultureInfo.InvariantCulture);
                        SaveDayStatusValueInDatabase(uow, dayStatuses, TextMessageHelper.EducationMode, status);
                        _logMessage = status;
                        LiveLoggingToNewRelic(companyName, "Stock Sync", _functionality, _logMessage);
                    }

                    Session.IsCompanyOpen = true;
                    if (!tallyConnector.IsCompanyOpenInTally(companyName))
                    {
                        ErrorLogger.LogError(_logger, "Stock", "Company - '" + companyName + "' is not open in tally for IP - " + Session.TallyIp + " and PORT - " + Session.TallyPort + "^");
                        Session.IsCompanyOpen = false;
                        SaveSyncStatusInDb(uow, syncStatus, SyncStatusCondition.TallyError);
                        _stocksLogger.Fatal("ImportWorker|" + Session.UserName + "|Company - '" + companyName + "' is not open in tally for IP - " + Session.TallyIp + ", PORT - " + Session.TallyPort + "^");
                        _stocksLogger.Fatal("ImportWorker|" + Session.UserName + "|^");
                        var status = "Failed. Company - '" + companyName + "' is not open in tally for IP - " + Session.TallyIp + " and PORT - " + Session.TallyPort;
                        SaveDayStatusValueInDatabase(uow, dayStatuses, TextMessageHelper.CompanyOpen, status);
                        var statusMessage = "Company - '" + companyName + "' is not open in tally for IP - " + Session.TallyIp + " and PORT - " + Session.TallyPort;
                        SendStatusToDataGridViewAndNewRelic(companyName, "Tally Company Open Check", false, statusMessage);
                        _logMessage = statusMessage;
                        LiveLoggingToNewRelic(companyName, "Stock Sync", _functionality, _logMessage);
                        throw new Exception(statusMessage);
                    }

                    if (Session.IsCompanyOpen)
                    {
                        var status = "Success. Last check time - " + DateTime.Now.ToString(_databaseDateTimeFormat, System.Globalization.CultureInfo.InvariantCulture);
                        SaveDayStatusValueInDatabase(uow, dayStatuses, TextMessageHelper.CompanyOpen, status);
                        _logMessage = status;
                        LiveLoggingToNewRelic(companyName, "Stock Sync", _functionality, _logMessage);
                    }

                    // One timestamp is used both as the from and to date of each stock request and
                    // as the row Timestamp, so every row of this run carries the same fetch time.
                    var fetchDate = DateTime.Now;
                    Stopwatch runtime = new Stopwatch();
                    runtime.Start();
                    // -1 is passed through to GetMasters as given; only name, master id and GUID
                    // are requested, which is all the loop below reads.
                    var masterString = tallyConnector.GetMasters(companyName, -1, "StockItem", "NAME, MASTERID, GUID");
                    runtime.Stop();
                    TimeSpan ts = runtime.Elapsed;
                    string timeDuration = String.Format("{0:D2} hour : {1:D2} minute : {2:D2} seconds : {3:D3} milliseconds",
                        ts.Hours, ts.Minutes, ts.Seconds, ts.Milliseconds);
                    _logger.Info("ImportWorker|" + Session.UserName + "|XML data fetched from tally for stock. Total time taken : " + timeDuration + "^");
                    _logger.Info("ImportWorker|" + Session.UserName + "|^");
                    masterString = TallyUtil.CleanInvalidXmlChars(masterString);
                    _httpLogger.Trace(masterString);
                    _httpLogger.Trace("");
                    var xmlDoc = new XmlDocument();

                    // Namespaces off and XmlResolver null keep the parser from resolving external
                    // entities or DTDs in the Tally response; CleanInvalidXmlChars must run first
                    // or Load throws on control characters.
                    using (XmlReader reader = new XmlTextReader(new StringReader(masterString)) { Namespaces = false, XmlResolver = null })
                    {
                        xmlDoc.Load(reader);
                    }

                    _logger.Debug("ImportWorker|" + Session.UserName + "|Loading stock xml^");
                    _logger.Debug("ImportWorker|" + Session.UserName + "|^");
                    var masters = xmlDoc.SelectNodes("//BODY//DATA//COLLECTION//STOCKITEM");
                    var syncedStockRecords = 0;
                    foreach (XmlNode master in masters)
                    {
                        var itemName = TallyUtil.ReadAttribute(master, "NAME");
                        var masterId = TallyUtil.ReadInt(master, "MASTERID");
                        var guid = TallyUtil.ReadString(master, "GUID");
                        // Masters without a name are skipped entirely, including their stock
                        // request.
                        if (!string.IsNullOrEmpty(itemName))
                        {
                            if(prefixes == null || IsProductNameMatched(itemName, prefixes))
                            {
                                _logMessage = "Requesting to Tally for Stock XML";
                                LiveLoggingToNewRelic(companyName, "Stock Sync", _functionality, _logMessage);
                                // Stock is requested per item by master id, so a run costs one
                                // Tally round trip per matching item.
                                var stockXml = tallyConnector.GetStock(companyName, fetchDate, fetchDate, masterId);
                                stockXml = tallyConnector.CleanInvalidXmlChars(stockXml);
                                _logMessage = "Stock XML - ";
                                LiveLoggingToNewRelic(companyName, "Stock Sync", _functionality, _logMessage);
                                _logMessage = stockXml;
                                LiveLoggingToNewRelic(companyName, "Stock Sync", _functionality, _logMessage);
                                _httpLogger.Trace("Stock xml -\n" + stockXml);
                                _httpLogger.Trace("");
                                var stockXmlDoc = new XmlDocument();

                                using (XmlReader reader = new XmlTextReader(new StringReader(stockXml)) { Namespaces = false, XmlResolver = null })
                                {
                                    stockXmlDoc.Load(reader);
                                }

                                var stocks = stockXmlDoc.SelectNodes("//BODY//DATA//COLLECTION//BATCH");
                                _logMessage = "Received " + stocks.Count + " stocks from Tally for Item - " + itemName;
                                LiveLoggingToNewRelic(companyName, "Stock Sync", _functionality, _logMessage);
                                _logger.Debug("ImportWorker|" + Session.UserName + "|Received " + stocks.Count + " stocks from Tally for Item - " + itemName + "^");
                                _logger.Debug("ImportWorker|" + Session.UserName + "|^");
                                decimal qty = 0;
                                decimal amt = 0;
                                string itemId = string.Empty;
                                string godown = string.Empty;
                                foreach (XmlNode stock in stocks)
                                {
                                    var stockItemName = TallyUtil.ReadString(stock, "NAME");
                                    var stockQty = TallyUtil.ReadQty(stock, "CLOSINGBALANCE").Quantity;
                                    var stockValue = TallyUtil.ReadAmount(stock, "CLOSINGVALUE").BaseCurrencyAmount;
                                    // Only the last batch's godown survives, so Godown on the
                                    // summed row names one godown even when the item is spread
                                    // over several.
                                    godown = TallyUtil.ReadString(stock, "GODOWNNAME");
                                    // check if item exists or not
                                    var itemExists = uow.Items.GetList().Where(i => i.GUID == guid).FirstOrDefault();
                                    if (itemExists is object)
                                    {
                                        itemId = itemExists.ItemId;
                                        // delete current itemId
                                        foreach (var itm in uow.Stock.GetList().Where(s => s.ItemId == itemId))
                                        {
                                            uow.Stock.Delete(itm.Id);
                                        }
                                        // Quantities and values are summed across all batches, so
                                        // the stored row is a total, e.g. batches of 5 at 100 and
                                        // 3 at 60 give Qty 8 and Amount 160.
                                        qty = qty + stockQty;
                                        amt = amt + stockValue;
                                    }
                                }
                                // itemId stays empty when the item's GUID has no local Items row
                                // or when Tally returned no batches; then nothing is added and any
                                // existing stock for the item is left as is.
                                if(!string.IsNullOrEmpty(itemId))
                                {
                                    var newStock = new Stock
                                    {
                                        Amount = amt,
                                        CompanyId = company.Guid,
                                        Godown = godown,
                                        ItemId = itemId,
                                        Qty = qty,
                                        Timestamp = fetchDate,
                                        ImportedOn = DateTime.Now,
                                        IsDeleted = false,
                                        PostedOn = new DateTime(2000, 1, 1),
                                        IsPosted = false,
                                        PostingMessage = string.Empty
                                    };
                                    uow.Stock.Add(newStock);
                                    syncedStockRecords += 1;
                                    _logMessage = "Stock for Item - " + itemName + " added to database";
                                    LiveLoggingToNewRelic(companyName, "Stock Sync", _functionality, _logMessage);
                                    _logger.Debug("ImportWorker|" + Session.UserName + "|Stock for Item - " + itemName + " added to database^");
                                    _logger.Debug("ImportWorker|" + Session.UserName + "|^");
                                }
                            }
                        }
                    }
                    _logger.Debug("ImportWorker|" + Session.UserName + "|Recieved " + syncedStockRecords + " stocks from Tally^");
                    _logger.Debug("ImportWorker|" + Session.UserName + "|^");

                    // Stale-row cleanup runs after all items are written and gets the same prefix
                    // list, so it judges against the filtered set just synced.
                    CheckDeletedStocks(company, uow, prefixes);

                    // A run that added no rows is still a success, recorded as ended without data
                    // rather than as an error.
                    if (syncedStockRecords > 0)
                    {
                        SaveSyncStatusInDb(uow, syncStatus, SyncStatusCondition.SyncEnded);
                        SendStatusToDataGridViewAndNewRelic(companyName, "Stock Sync", true, TextMessageHelper.TallyDataSyncWithoutError);
                    }
                    else
                    {
                        SaveSyncStatusInDb(uow, syncStatus, SyncStatusCondition.SyncEndedWithoutData);
                        SendStatusToDataGridViewAndNewRelic(companyName, "Stock Sync", true, TextMessageHelper.TallySyncWithoutDataFromTally);
                    }
                    // The day status text keeps the count and the check time formatted with the
                    // invariant culture and the database date format, so it reads the same on any
                    // machine locale.
                    var stockSyncStatus = "Success. Total Stocks synced -  " + syncedStockRecords.ToString()
                        + " .Last check time - " + DateTime.Now.ToString(_databaseDateTimeFormat, System.Globalization.CultureInfo.InvariantCulture);
                    SaveDayStatusValueInDatabase(uow, dayStatuses, TextMessageHelper.StockSync, stockSyncStatus);
                    _logMessage = stockSyncStatus;
                    LiveLoggingToNewRelic(companyName, "Stock Sync", _functionality, _logMessage);
                }
                _logger.Info("ImportWorker|" + Session.UserName + "|Sync completed for Stocks^");
                _logger.Info("ImportWorker|" + Session.UserName + "|^");
            }
            catch (Exception ex)
            {
                // A fresh unit of work is opened here because the one from the try block is
                // already disposed once control reaches the catch.
                using (UnitOfWork uow = new UnitOfWork(Session.ConnectionString, ConnectionType.Direct))
                {
                    _logMessage = "Exception in stock sync. Exception is - " + ex.Message;
                    LiveLoggingToNewRelic(companyName, "Stock Sync", _functionality, _logMessage);
                    SendStatusToDataGridViewAndNewRelic(companyName, "Stock Sync", false, ex.Message);
                    // Messages containing "SQL logic error" are only logged and swallowed: no day
                    // status is written and the exception does not reach the caller. All other
                    // errors record a failed day status and are rethrown.
                    if (ex.Message.Contains("SQL logic error"))
                    {
                        ErrorLogger.LogError(_logger, "Stocks", ex.Message + "^");
                    }
                    else
                    {
                        // The company lookup is repeated here; if the company name is unknown this
                        // throws a new exception from inside the catch in place of the original.
                        var company = uow.Company.GetList().Where(a => a.Name == companyName).FirstOrDefault();
                        var dayStatuses = uow.DayStatus.GetList().Where(s => s.CompanyId == company.Guid && s.Date.Date == DateTime.Today);
                        var status = "Failed. " + ex.Message;
                        SaveDayStatusValueInDatabase(uow, dayStatuses, TextMessageHelper.StockSync, status);
                        throw;
                    }
                }
            }
        }
    }
}
