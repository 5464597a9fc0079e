/*
 * Copies data from the server reached through TallyConnector into the local store behind
 * UnitOfWork: items, customers and ledgers, sales invoices, outstandings, stock, receipt
 * confirmations, order statuses and companies. A typical sync finds the company by name and probes
 * the server three times: that it is running, that it is not in education mode, and that the
 * company is open. Each probe sets Session flags and DayStatus rows. The sync then fetches XML and
 * replaces stored rows that match by GUID. The item, customer, invoice and stock syncs then
 * refetch the full list and flag rows missing from it. Progress goes to NLog,
 * LiveLoggingToNewRelic and StatusUpdated. Most methods rethrow errors unless the message contains
 * "SQL logic error".
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using PriroLio.Models;
using PriroLio.UnitOfWork;
using DraroTra.Common;
using DraroTra.Helpers;
using DraroTra.Tally;
using NLog;
using OrchidDALBase;
using Settings = PriroLio.Models.Settings;
using System.Xml;
using Newtonsoft.Json;
using BeltaTix;
using System.Text.RegularExpressions;
using TallyConnector = DraroTra.Tally.TallyConnector;
using PriroLio;
using DraroTra.Utils;
using System.Threading.Tasks;

namespace DraroTra.Import
{
    /// <summary>
    /// Class for importing data into Backup Database.
    /// </summary>
    public partial class ImportController
    {
        #region Public Variables
        /// <summary>
        /// Raised by SendStatusToDataGridViewAndNewRelic once per reported step. It carries a
        /// ManualSyncStatusEventArg with the company, process name, success flag as text and
        /// message. Handlers run on the thread that called the sync method, after the matching
        /// background post has only been scheduled.
        /// </summary>
        public event EventHandler<ManualSyncStatusEventArg> StatusUpdated;
        #endregion

        #region Private Variables
        /// <summary>
        /// Error count for the current run. UpdateItems, UpdateCustomers, UpdateSalesInvoice,
        /// UpdateCustomerOutstanding and UpdateStock reset it to zero at their start.
        /// SaveSyncStatusInDb adds one for every TallyError written to an existing SyncStatus row
        /// and picks singular or plural text from the result. Being an instance field, it is shared
        /// by every call made on the same controller.
        /// </summary>
        private int _errorCount;
        #endregion

        #region Protected Event Methods
        /// <summary>
        /// Protected virtual hook through which every status report reaches subscribers. A derived
        /// class can override it to intercept reports before, or instead of, raising StatusUpdated.
        /// </summary>
        protected virtual void OnStatusUpdated(ManualSyncStatusEventArg e)
        {
            // The delegate is copied to a local first. A handler removed on another thread between
            // the null check and the call therefore cannot turn the invocation into a
            // NullReferenceException.
            EventHandler<ManualSyncStatusEventArg> handler = StatusUpdated;
            handler?.Invoke(this, e);
        }
        #endregion
        /// <summary>
        /// Imports stock items for one company. With productNames null every item in the reply is
        /// stored; otherwise only nodes whose NAME equals one of the given names are stored. The
        /// alter id sent to GetMasters is the highest stored AlterId, 0 when isResyncMaster resets
        /// the stored values, or -1 when isDefaultSync is false. Changed items replace their stored
        /// rows. CheckDeletedItems then flags items the server no longer lists, and the outcome is
        /// written to settings, SyncStatus and DayStatus.
        /// </summary>
        public void UpdateItems(string companyName, string[] productNames, bool isDefaultSync = true, bool isResyncMaster = false)
        {
            try
            {
                // Reset so that the count SaveSyncStatusInDb writes reflects only this run: the
                // first TallyError of the run stores 1 with the singular text.
                _errorCount = 0;
                // Log entries use the form ImportWorker|user|text^, followed by an entry holding
                // only the separator; the same pattern recurs throughout the class.
                _logger.Info("ImportWorker|" + Session.UserName + "|Sync started for Items^");
                _logger.Info("ImportWorker|" + Session.UserName + "|^");
                // _logMessage is a shared scratch field. It is set and handed straight to
                // LiveLoggingToNewRelic, which copies it into the posted object before starting
                // the background task, so reassigning it later does not alter entries already
                // queued.
                _logMessage = "Sync started for Items";
                LiveLoggingToNewRelic(companyName, "Item Sync", _functionality, _logMessage);

                // The SQLite unit of work lives for the whole import. The catch opens a second one
                // because this one is disposed as the exception leaves the using block.
                using (var unitOfWork = new UnitOfWork(Session.ConnectionString, ConnectionType.SQLite))
                {
                    // Exact, case-sensitive name match. If no company has this name, company is
                    // null, and the first query that reads company.Guid throws
                    // NullReferenceException, which ends in the catch.
                    var company = unitOfWork.Company.GetList().Where(x => x.CompanyName == companyName)
                       .FirstOrDefault();
                    // Either settings row may be absent; SaveValueInSettingsDb then adds a new row
                    // instead of updating.
                    Settings processedForItemSync = unitOfWork.Settings.GetList().Where(x => x.Key == TextMessageHelper.Process_Item_Status)
                                                .FirstOrDefault();
                    Settings processedTimeForItemSync = unitOfWork.Settings.GetList().Where(x => x.Key == TextMessageHelper.Process_Item_Time)
                                                        .FirstOrDefault();
                    var items = new List<Items>();

                    // The SyncStatus row keyed by Skus may not exist. SaveSyncStatusInDb ignores
                    // every condition when it is null, so the run then proceeds without any
                    // SyncStatus reporting.
                    PriroLio.Models.SyncStatus syncStatus = GetSyncStatusObject(unitOfWork, TextMessageHelper.Skus);
                    SaveSyncStatusInDb(unitOfWork, syncStatus, SyncStatusCondition.SyncStarting);

                    // GetList runs once here, but the Where is deferred and re-evaluated each time
                    // SaveDayStatusValueInDatabase enumerates it. Unlike the customer and stock
                    // syncs, this filter has no date condition, so day-status rows of any day for
                    // the company can match.
                    var dayStatusOfTallyOpen = unitOfWork.DayStatus.GetList().Where(e => e.CompanyId == company.Guid);

                    // With no product filter, all non-deleted items of the company are loaded.
                    // They serve only for the count log and for finding the highest AlterId below.
                    if (productNames == null)
                    {
                        items = unitOfWork.Items.GetList().Where(e => e.CompanyId == company.Guid && e.IsDeleted == false).ToList();
                    }
                    else
                    {
                        // One query per requested name. A name listed twice loads the same rows
                        // twice, which inflates the logged count but leaves the highest AlterId
                        // unchanged; a name with no stored row adds nothing.
                        foreach (string item in productNames)
                        {
                            foreach (var itm in unitOfWork.Items.GetList().Where(e => e.CompanyId == company.Guid && e.IsDeleted == false && e.ItemName == item).ToList())
                                items.Add(itm);
                        }
                    }

                    // The count is of stored rows loaded above, including any duplicates from a
                    // repeated product name.
                    _logger.Debug("ImportWorker|" + Session.UserName + "|Number of Items from database table - " + items.Count() + "^");
                    _logger.Debug("ImportWorker|" + Session.UserName + "|^");
                    _logMessage = "Number of Items from database table - " + items.Count();
                    LiveLoggingToNewRelic(companyName, "Item Sync", _functionality, _logMessage);

                    // One connector serves the three probes and the master request; its address
                    // and port come from Session.
                    var t = new TallyConnector(Session.TallyIp, Session.TallyPort);

                    // The flag is set true before probing and back to false on failure. After this
                    // block it holds the latest probe result for any other code that reads
                    // Session.
                    Session.IsTallyOpen = true;
                    if (!t.IsTallyOpen())
                    {
                        ErrorLogger.LogError(_logger, "Items", "Tally is not open for IP - " + Session.TallyIp + ", PORT - " + Session.TallyPort + "^");
                        Session.IsTallyOpen = false;

                        // On this path the status is written as False here, and again in the
                        // catch.
                        SaveValueInSettingsDb(unitOfWork, processedForItemSync, TextMessageHelper.Process_Item_Status, "False");

                        // Together with the TallyError the catch writes, a failed probe records
                        // two errors. With a SyncStatus row present, _errorCount ends at 2 and the
                        // plural error text is stored.
                        SaveSyncStatusInDb(unitOfWork, syncStatus, SyncStatusCondition.TallyError);

                        var status = "Failed. Tally is not open for IP - " + Session.TallyIp + ", PORT - " + Session.TallyPort;
                        // Records the failure on the TallyOpen day-status row.
                        // SaveDayStatusValueInDatabase keeps any existing non-empty message, so
                        // this text lands only on a row whose Message is empty.
                        SaveDayStatusValueInDatabase(unitOfWork, dayStatusOfTallyOpen, TextMessageHelper.TallyOpen, status);

                        string message = "Tally is not open for IP - " + Session.TallyIp + ", PORT - " + Session.TallyPort;
                        _skuLogger.Fatal("ImportWorker|" + Session.UserName + "|Tally is not open for IP - " + Session.TallyIp + ", PORT - " + Session.TallyPort + "^");
                        _skuLogger.Fatal("ImportWorker|" + Session.UserName + "|^");

                        // Raises StatusUpdated with success false and schedules the same report as
                        // a background post.
                        SendStatusToDataGridViewAndNewRelic(companyName, "Tally Open Check", false, message);
                        _logMessage = message;
                        LiveLoggingToNewRelic(companyName, "Item Sync", _functionality, _logMessage);

                        // The plain Exception carries this message into the catch. The catch
                        // reports it again as the item sync failure and writes it into the
                        // ItemSync day status.
                        throw new Exception(message);
                    }
                    // Execution reaches here only when the probe passed. The success text, with
                    // the current time in _databaseDateTimeFormat, is therefore written on every
                    // run that gets this far.
                    if (Session.IsTallyOpen)
                    {
                        string status = "Success. Last check time - " + DateTime.Now.ToString(_databaseDateTimeFormat, CultureInfo.InvariantCulture);
                        SaveDayStatusValueInDatabase(unitOfWork, dayStatusOfTallyOpen, TextMessageHelper.TallyOpen, status);
                        _logMessage = status;
                        LiveLoggingToNewRelic(companyName, "Item Sync", _functionality, _logMessage);
                    }

                    // Cleared before probing, so that an earlier education-mode result does not
                    // linger once the server reports otherwise.
                    Session.TallyIsEducational = false;
                    // Same pattern as the running check, but the failure is recorded on the
                    // EducationMode day-status row.
                    if (t.IsTallyEducational())
                    {
                        ErrorLogger.LogError(_logger, "Items", "Tally is running in education mode for IP - " + Session.TallyIp + ", PORT - " + Session.TallyPort + "^");
                        Session.TallyIsEducational = true;

                        SaveValueInSettingsDb(unitOfWork, processedForItemSync, TextMessageHelper.Process_Item_Status, "False");

                        SaveSyncStatusInDb(unitOfWork, syncStatus, SyncStatusCondition.TallyError);

                        var status = "Failed. Tally is running in education mode for IP - " + Session.TallyIp + ", PORT - " + Session.TallyPort;
                        SaveDayStatusValueInDatabase(unitOfWork, dayStatusOfTallyOpen, TextMessageHelper.EducationMode, status);

                        _skuLogger.Fatal("ImportWorker|" + Session.UserName + "|Tally is running in education mode for IP - " + Session.TallyIp + ", PORT - " + Session.TallyPort + "^");
                        _skuLogger.Fatal("ImportWorker|" + Session.UserName + "|^");

                        string message = "Tally is running in education mode for IP - " + Session.TallyIp + ", PORT - " + Session.TallyPort;

                        SendStatusToDataGridViewAndNewRelic(companyName, "Tally License Check", false, message);
                        _logMessage = message;
                        LiveLoggingToNewRelic(companyName, "Item Sync", _functionality, _logMessage);

                        throw new Exception(message);
                    }
                    // Reached only when the education probe returned false, so the EducationMode
                    // row receives the success text each time.
                    if (!Session.TallyIsEducational)
                    {
                        string status = "Success. Last check time - " + DateTime.Now.ToString(_databaseDateTimeFormat, CultureInfo.InvariantCulture);
                        SaveDayStatusValueInDatabase(unitOfWork, dayStatusOfTallyOpen, TextMessageHelper.EducationMode, status);
                        _logMessage = status;
                        LiveLoggingToNewRelic(companyName, "Item Sync", _functionality, _logMessage);
                    }

                    // The company probe uses the name exactly as the caller passed it; a failure
                    // is recorded on the CompanyOpen day-status row.
                    Session.IsCompanyOpen = true;
                    if (!t.IsCompanyOpenInTally(companyName))
                    {
                        ErrorLogger.LogError(_logger, "Items", "Company - '" + companyName + "' is not open in tally for IP - " + Session.TallyIp + " and PORT - " + Session.TallyPort + "^");
                        Session.IsCompanyOpen = false;

                        SaveValueInSettingsDb(unitOfWork, processedForItemSync, TextMessageHelper.Process_Item_Status, "False");
                        SaveSyncStatusInDb(unitOfWork, syncStatus, SyncStatusCondition.TallyError);

                        var status = "Failed. Company - '" + companyName + "' is not open in tally for IP - " + Session.TallyIp + " and PORT - " + Session.TallyPort;
                        SaveDayStatusValueInDatabase(unitOfWork, dayStatusOfTallyOpen, TextMessageHelper.CompanyOpen, status);

                        _skuLogger.Fatal("ImportWorker|" + Session.UserName + "|Company - '" + companyName + "' is not open in tally for IP - " + Session.TallyIp + ", PORT - " + Session.TallyPort + "^");
                        _skuLogger.Fatal("ImportWorker|" + Session.UserName + "|^");

                        string message = "Company - '" + companyName + "' is not open in tally for IP - " + Session.TallyIp + " and PORT - " + Session.TallyPort;
                        SendStatusToDataGridViewAndNewRelic(companyName, "Tally Company Open Check", false, message);
                        _logMessage = message;
                        LiveLoggingToNewRelic(companyName, "Item Sync", _functionality, _logMessage);

                        throw new Exception(message);
                    }
                    // Likewise reached only after the company probe passed.
                    if (Session.IsCompanyOpen)
                    {
                        string status = "Success. Last check time - " + DateTime.Now.ToString(_databaseDateTimeFormat, CultureInfo.InvariantCulture);
                        SaveDayStatusValueInDatabase(unitOfWork, dayStatusOfTallyOpen, TextMessageHelper.CompanyOpen, status);
                        _logMessage = status;
                        LiveLoggingToNewRelic(companyName, "Item Sync", _functionality, _logMessage);
                    }

                    // Worked example: stored items with AlterIds 5, 12 and 9 send 12. With
                    // isResyncMaster the stored values are reset and 0 is sent. With isDefaultSync
                    // false, -1 is sent whatever was chosen before.
                    var maxAlterId = 0;
                    if (isResyncMaster == true)
                    {
                        if (items.Count() > 0)
                        {
                            // The reset goes through a separate DataDB connection on the same
                            // connection string, not through the unit of work. It touches every
                            // Items row of the company, including deleted ones and names outside
                            // productNames. The Guid has its single quotes doubled before it is
                            // spliced into the SQL literal.
                            DataDB reset = new DataDB(ConnectionType.SQLite, DraroTra.Common.Session.ConnectionString, 6000);
                            string updateAlterid = "UPDATE Items SET AlterId = 0 WHERE CompanyId = '" + (company.Guid + string.Empty).Replace("'", "''") + "';";
                            // ReturnDataTable executes the UPDATE and its result is discarded. The
                            // in-memory items list keeps the old AlterIds, but nothing below reads
                            // them.
                            reset.ReturnDataTable(updateAlterid);
                        }
                    }
                    else
                    {
                        if (items.Count() > 0)
                        {
                            // With a product filter, this is the highest AlterId among the
                            // requested names only, not across the whole company.
                            maxAlterId = items.Max(mi => mi.AlterId);
                        }
                    }


                    // This live entry reports the stored maximum; the -1 override below is logged
                    // separately.
                    _logMessage = "Max AlterId from database - " + maxAlterId;
                    LiveLoggingToNewRelic(companyName, "Item Sync", _functionality, _logMessage);

                    // Runs after the stored maximum was logged. The log above therefore shows the
                    // stored value while the request uses -1.
                    if (isDefaultSync == false)
                    {
                        maxAlterId = -1;
                        _logMessage = "Sync is not default sync. Max Alter Id is - " + maxAlterId;
                        LiveLoggingToNewRelic(companyName, "Item Sync", _functionality, _logMessage);
                    }

                    _logMessage = "Requesting to Tally for Item XML";
                    LiveLoggingToNewRelic(companyName, "Item Sync", _functionality, _logMessage);
                    // The stopwatch times only the GetMasters round trip, not the parsing or the
                    // database writes.
                    var s = new Stopwatch();
                    s.Start();
                    // The field list names the elements read in the loop below: MASTERID, ALTERID,
                    // GUID, PARENT, CATEGORY, MAILINGNAME.LIST, BASEUNITS, ADDITIONALUNITS,
                    // CONVERSION, DENOMINATOR and the LANGUAGENAME name list.
                    var responseXml = t.GetMasters(companyName, maxAlterId, "Stock Item", "MASTERID,ALTERID,BASEUNITS,ADDITIONALUNITS,CATEGORY,DENOMINATOR,CONVERSION,MAILINGNAME.LIST,GUID,PARENT,LANGUAGENAME.LIST/NAME.LIST/");
                    s.Stop();
                    var ts = s.Elapsed;
                    // TimeSpan.Hours drops whole days, so a fetch of 1 day 2 hours logs 02 hour. A
                    // fetch of 65.25 seconds logs 00 hour : 01 minute : 05 seconds : 250
                    // milliseconds.
                    var elapsedTime = String.Format("{0:D2} hour : {1:D2} minute : {2:D2} seconds : {3:D3} milliseconds",
                        ts.Hours, ts.Minutes, ts.Seconds, ts.Milliseconds);
                    _logger.Info("ImportWorker|" + Session.UserName + "|XML data fetched from tally for items. Total time taken : " + elapsedTime + "^");
                    _logger.Info("ImportWorker|" + Session.UserName + "|^");

                    // The reply passes through the connector's CleanInvalidXmlChars before it is
                    // logged or parsed.
                    responseXml = t.CleanInvalidXmlChars(responseXml);
                    _logMessage = "Item XML recived";
                    LiveLoggingToNewRelic(companyName, "Item Sync", _functionality, _logMessage);
                    _logMessage = "XML data fetched from tally for items. Total time taken : " + elapsedTime;
                    LiveLoggingToNewRelic(companyName, "Item Sync", _functionality, _logMessage);

                    _logMessage = "Item XML - ";
                    LiveLoggingToNewRelic(companyName, "Item Sync", _functionality, _logMessage);
                    // The whole response is sent as one live log entry, so a company with many
                    // items produces one very large entry.
                    _logMessage = responseXml;
                    LiveLoggingToNewRelic(companyName, "Item Sync", _functionality, _logMessage);

                    // The HttpLog logger receives the raw XML, followed by a separator entry.
                    _httpLogger.Trace("Items xml -\n" + responseXml);
                    _httpLogger.Trace("ImportWorker|" + Session.UserName + "|");

                    var xmlDoc = new System.Xml.XmlDocument();
                    using (TextReader reader = new StringReader(responseXml))
                    {
                        // With Namespaces false, the reader accepts element names containing
                        // colons without namespace processing; with it true, XmlTextReader throws
                        // on an undeclared prefix.
                        using (var xmlReader = new System.Xml.XmlTextReader(reader) { Namespaces = false })
                            xmlDoc.Load(xmlReader);
                    }

                    // Descendant axes at each step, so STOCKITEM elements are found at any depth
                    // below COLLECTION, DATA and BODY.
                    System.Xml.XmlNodeList nodeList = xmlDoc.SelectNodes("//BODY//DATA//COLLECTION//STOCKITEM");
                    // nodeList.Count counts every STOCKITEM node received, before the productNames
                    // filter is applied.
                    _logger.Debug("ImportWorker|" + Session.UserName + "|Received " + nodeList.Count + " items from Tally^");
                    _logger.Debug("ImportWorker|" + Session.UserName + "|^");
                    _logMessage = "Received " + nodeList.Count + " items from Tally";
                    LiveLoggingToNewRelic(companyName, "Item Sync", _functionality, _logMessage);

                    // Counts rows written after the name filter; the final status, however, is
                    // chosen from nodeList.Count.
                    var savedItemCount = 0;
                    foreach (System.Xml.XmlNode node in nodeList)
                    {
                        // ALTERID and MASTERID are parsed by TallyUtil.ReadInt. GUID becomes
                        // ItemId, the key used both for replacement here and for the deletion
                        // check later.
                        int alterId = TallyUtil.ReadInt(node, "ALTERID");
                        int masterId = TallyUtil.ReadInt(node, "MASTERID");
                        string itemId = TallyUtil.ReadString(node, "GUID");

                        // The item name is the NAME attribute of the STOCKITEM element; it is the
                        // value compared against productNames and used in the logs.
                        string itemName = TallyUtil.ReadAttribute(node, "NAME");

                        // The reply is not limited by productNames, so the filter is applied again
                        // here, using exact, case-sensitive equality.
                        if (productNames == null || productNames.Any(i => i == itemName))
                        {
                            // Every stored row with this GUID for the company is replaced by the
                            // new one. A node whose name is not in productNames keeps its stored
                            // rows.
                            foreach (var deleteOldItem in unitOfWork.Items.GetList().Where(oldItem => oldItem.ItemId == itemId && oldItem.CompanyId == company.Guid).ToList())
                            {
                                unitOfWork.Items.Delete(deleteOldItem.Id);
                            }

                            // The alias is read from the NAME entries under
                            // LANGUAGENAME.LIST/NAME.LIST/ at index 1. The part code below uses
                            // index 0 of the MAILINGNAME.LIST entries.
                            string itemAliasName = TallyUtil.ReadInnerNode(node, "NAME", "LANGUAGENAME.LIST/NAME.LIST/", 1);

                            string itemGroup = TallyUtil.ReadString(node, "PARENT");
                            string itemCategory = TallyUtil.ReadString(node, "CATEGORY");
                            string itemCode = TallyUtil.ReadInnerNode(node, "MAILINGNAME", "MAILINGNAME.LIST/", 0);
                            string uom = TallyUtil.ReadString(node, "BASEUNITS");
                            string altUOM = TallyUtil.ReadString(node, "ADDITIONALUNITS");
                            string conversionNumerator = TallyUtil.ReadString(node, "CONVERSION");
                            string conversionDenominator = TallyUtil.ReadString(node, "DENOMINATOR");


                            // Each new row starts unposted and not deleted, with an empty posting
                            // message and the same fixed PostedOn value the other syncs here use.
                            // ImportedOn is the local time of the write, and only PartCode is
                            // trimmed.
                            var itemObject = new Items
                            {
                                MasterId = masterId,
                                AlterId = alterId,
                                CompanyId = company.Guid,
                                ItemId = itemId,
                                ItemName = itemName,
                                ItemAliasName = itemAliasName,
                                ItemGroup = itemGroup,
                                ItemCategory = itemCategory,
                                PartCode = itemCode.Trim(),
                                UnitOfMeasure = uom,
                                AltUnitOfMeasure = altUOM,
                                ConversionNumerator = conversionNumerator,
                                ConversionDenominator = conversionDenominator,
                                ImportedOn = DateTime.Now,
                                IsDeleted = false,
                                IsPosted = false,
                                PostedOn = new DateTime(2000, 1, 1),
                                PostingMessage = string.Empty
                            };
                            // Add goes through the same unit of work that deleted the old rows
                            // above, so for each node the old rows are removed before the
                            // replacement is added.
                            unitOfWork.Items.Add(itemObject);
                            // Incremented only for nodes that passed the name filter.
                            savedItemCount++;

                            _logger.Debug("ImportWorker|" + Session.UserName + "|Item - " + itemObject.ItemName + " Company - " + company.CompanyName + " added to database^");
                            _logger.Debug("ImportWorker|" + Session.UserName + "|^");
                            _logMessage = "Item - " + itemObject.ItemName + " Company - " + company.CompanyName + " added to database";
                            LiveLoggingToNewRelic(companyName, "Item Sync", _functionality, _logMessage);
                        }
                    }

                    _logMessage = "Total item saved in database is - " + savedItemCount;
                    LiveLoggingToNewRelic(companyName, "Item Sync", _functionality, _logMessage);

                    // The status is marked True and the finish time stored via
                    // DateTime.Now.ToString(). That call uses the current culture, unlike the
                    // invariant _databaseDateTimeFormat used for day statuses.
                    SaveValueInSettingsDb(unitOfWork, processedForItemSync, TextMessageHelper.Process_Item_Status, "True");
                    SaveValueInSettingsDb(unitOfWork, processedTimeForItemSync, TextMessageHelper.Process_Item_Time, DateTime.Now.ToString());

                    // Runs only after every node is stored, with the same unit of work, and issues
                    // a second, full GetMasters request. If it throws anything other than a SQL
                    // logic error, the catch sets the status just written back to False.
                    CheckDeletedItems(company, unitOfWork);

                    //Save Sync Status In Db
                    if (nodeList.Count > 0)
                    {
                        // The choice rests on nodes received, not rows saved. If productNames
                        // filters out every node the run still reports SyncEnded, and a reply with
                        // zero nodes reports SyncEndedWithoutData.
                        SaveSyncStatusInDb(unitOfWork, syncStatus, SyncStatusCondition.SyncEnded);
                        SendStatusToDataGridViewAndNewRelic(companyName, "Item Sync", true, TextMessageHelper.TallyDataSyncWithoutError);
                    }
                    else
                    {
                        SaveSyncStatusInDb(unitOfWork, syncStatus, SyncStatusCondition.SyncEndedWithoutData);
                        SendStatusToDataGridViewAndNewRelic(companyName, "Item Sync", true, TextMessageHelper.TallySyncWithoutDataFromTally);
                    }

                    // The day-status total is nodeList.Count, so it counts nodes received before
                    // the productNames filter, not savedItemCount.
                    var message1 = "Success. Total Items synced -  " + nodeList.Count + " .Last check time - " + DateTime.Now.ToString(_databaseDateTimeFormat, CultureInfo.InvariantCulture);
                    SaveDayStatusValueInDatabase(unitOfWork, dayStatusOfTallyOpen, TextMessageHelper.ItemSync, message1);
                }
                // Reached only when the try block finishes, so a swallowed SQL logic error skips
                // this completion entry.
                _logger.Info("ImportWorker|" + Session.UserName + "|Sync Completed for Items^");
                _logger.Info("ImportWorker|" + Session.UserName + "|^");
                _logMessage = "Sync Completed for Items ";
                LiveLoggingToNewRelic(companyName, "Item Sync", _functionality, _logMessage);
            }
            catch (Exception ex)
            {
                // A fresh unit of work, because the one from the try block has already been
                // disposed.
                using (var unitOfWork = new UnitOfWork(Session.ConnectionString, ConnectionType.SQLite))
                {
                    // The live entry and the status report both record the message before it is
                    // classified.
                    _logMessage = "Exception in item sync. Exception is - " + ex.Message;
                    LiveLoggingToNewRelic(companyName, "Item Sync", _functionality, _logMessage);

                    // Because this runs before the SQL logic error test, even a swallowed SQL
                    // error raises StatusUpdated with success false.
                    SendStatusToDataGridViewAndNewRelic(companyName, "Item Sync", false, ex.Message);

                    // Re-read here because the row fetched in the try block is out of scope.
                    Settings processedForItemSync = unitOfWork.Settings.GetList()
                               .Where(x => x.Key == TextMessageHelper.Process_Item_Status)
                               .FirstOrDefault();
                    SaveValueInSettingsDb(unitOfWork, processedForItemSync, TextMessageHelper.Process_Item_Status, "False");

                    // Messages containing "SQL logic error" are logged and marked in the sync
                    // status. The exception is swallowed, and the day status is not updated for
                    // that case. Every other exception marks a Tally error, records the failure,
                    // and is rethrown with "throw;" so the original stack trace is kept.
                    if (ex.Message.Contains("SQL logic error"))
                    {
                        ErrorLogger.LogError(_logger, "Items", ex.Message + "^");
                        // In this branch the SyncStatus row still gets a TallyError, so
                        // _errorCount rises even though the exception is not rethrown.
                        SaveSyncStatusInDb(unitOfWork, GetSyncStatusObject(unitOfWork, TextMessageHelper.Skus), SyncStatusCondition.TallyError);
                    }
                    else
                    {
                        var syncStatus = GetSyncStatusObject(unitOfWork, TextMessageHelper.Skus);
                        SaveSyncStatusInDb(unitOfWork, syncStatus, SyncStatusCondition.TallyError);

                        // Same name lookup as in the try block. If the company is missing, company
                        // is null, and reading company.Guid while the day statuses are enumerated
                        // throws from inside this catch.
                        var company = unitOfWork.Company.GetList().Where(x => x.CompanyName == companyName)
                       .FirstOrDefault();
                        var dayStatusOfSync = unitOfWork.DayStatus.GetList().Where(e => e.CompanyId == company.Guid);

                        var status = "Failed. " + ex.Message;
                        // Writes "Failed. " plus the message on the ItemSync row.
                        // SaveDayStatusValueInDatabase stores it only when that row's Message is
                        // empty, so an earlier success text on the row stays.
                        SaveDayStatusValueInDatabase(unitOfWork, dayStatusOfSync, TextMessageHelper.ItemSync, status);

                        _skuLogger.Fatal("ImportWorker|" + Session.UserName + "|" + ex.Message + "^");
                        _skuLogger.Fatal("ImportWorker|" + Session.UserName + "|^");
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Flags stored items the server no longer lists. It repeats the three probes and returns
        /// early when the company has no stored items. Otherwise it requests every stock item with
        /// alter id 0 and collects the returned GUIDs. Each stored item of the company whose ItemId
        /// is absent is set IsDeleted and updated. UpdateItems calls it after its import loop.
        /// </summary>
        private void CheckDeletedItems(PriroLio.Models.Company company, PriroLio.UnitOfWork.UnitOfWork uow)
        {
            try
            {
                TallyConnector tallyConnector = new TallyConnector(Session.TallyIp, Session.TallyPort);

                List<string> itemIdList = new List<string>();

                // Each failed probe throws a plain Exception whose message lacks SQL logic error.
                // The catch below therefore rethrows it into the caller's catch.
                Session.IsTallyOpen = true;

                if (!tallyConnector.IsTallyOpen())
                {
                    ErrorLogger.LogError(_logger, "Items", "Tally is not open for IP - " + Session.TallyIp + ", PORT - " + Session.TallyPort + "^");
                    Session.IsTallyOpen = false;

                    throw new Exception("Tally is not open for IP - " + Session.TallyIp + ", PORT - " + Session.TallyPort);
                }

                Session.TallyIsEducational = false;


                if (tallyConnector.IsTallyEducational())
                {
                    ErrorLogger.LogError(_logger, "Items", "Tally is running in education mode for IP - " + Session.TallyIp + ", PORT - " + Session.TallyPort + "^");
                    Session.TallyIsEducational = true;

                    throw new Exception("Tally is running in education mode for IP - " + Session.TallyIp + ", PORT - " + Session.TallyPort);
                }

                Session.IsCompanyOpen = true;

                // This probe uses the CompanyName of the stored company object, not the caller's
                // text.
                if (!tallyConnector.IsCompanyOpenInTally(company.CompanyName))
                {
                    ErrorLogger.LogError(_logger, "Items", "Checking deleted Items: Company " + company.CompanyName + " is not open in tally for IP - " + Session.TallyIp + " and PORT - " + Session.TallyPort + "^");
                    Session.IsCompanyOpen = false;
                    throw new Exception("Company " + company.CompanyName + " is not open in tally for IP - " + Session.TallyIp + " and PORT - " + Session.TallyPort);
                }

                // All stored items of the company, including those already flagged. An already
                // flagged item that is still missing gets IsDeleted set and Update called once
                // more.
                List<PriroLio.Models.Items> itemList = uow.Items.GetList().Where(x => x.CompanyId == company.Guid).ToList();

                // With nothing stored there is nothing to flag, so the full request is skipped;
                // the ErrorLogger entry is the only trace.
                if (itemList.Count == 0)
                {
                    ErrorLogger.LogError(_logger, "Items", "No items found in database for Company: " + company.CompanyName + "^");
                    return;
                }

                // Requested with alter id 0 and the same field list as the import, although only
                // GUID is read from the reply.
                string xml = tallyConnector.GetMasters(company.CompanyName, 0, "Stock Item", "MASTERID,ALTERID,BASEUNITS,ADDITIONALUNITS,CATEGORY,DENOMINATOR,CONVERSION,MAILINGNAME.LIST,GUID,PARENT,LANGUAGENAME.LIST/NAME.LIST/");
                xml = tallyConnector.CleanInvalidXmlChars(xml);

                _httpLogger.Trace("Item xml -\n" + xml);
                _httpLogger.Trace("");

                XmlDocument xmlDoc = new XmlDocument();
                using (var sreader = new StringReader(xml))
                using (var reader = new XmlTextReader(sreader) { Namespaces = false, XmlResolver = null })
                {
                    xmlDoc.Load(reader);
                }

                XmlNodeList stockItems = xmlDoc.SelectNodes("//BODY//DATA//COLLECTION//STOCKITEM");
                _logger.Debug("ImportWorker|" + Session.UserName + "|Received " + stockItems.Count + " items from Tally^");
                _logger.Debug("ImportWorker|" + Session.UserName + "|^");

                // If the reply holds no STOCKITEM nodes, the list stays empty and every stored
                // item of the company is flagged deleted below.
                foreach (XmlNode stockItemNode in stockItems)
                {
                    // Only GUID is collected; names and alter ids in the reply are ignored.
                    string id = TallyUtil.ReadString(stockItemNode, "GUID");
                    itemIdList.Add(id);
                }

                foreach (PriroLio.Models.Items item in itemList)
                {
                    // List.Contains is a linear scan, so the check costs stored times returned
                    // comparisons. With 2,000 items on each side that is up to four million string
                    // comparisons.
                    if (!itemIdList.Contains(item.ItemId))
                    {
                        // Only IsDeleted changes here. UpdateItems writes replacement rows with
                        // IsDeleted false whenever the item comes back in its reply.
                        item.IsDeleted = true;
                        uow.Items.Update(item);
                    }
                }
            }
            catch (Exception ex)
            {
                // Only SQL logic errors are absorbed here. Probe failures and parse errors go up
                // to UpdateItems.
                if (ex.Message.Contains("SQL logic error"))
                {
                    ErrorLogger.LogError(_logger, "Items", ex.Message + "^");
                }
                else
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Creates or refreshes the stored Company row for one name. After the three probes it
        /// fetches the company XML and reads the GUID of the first COMPANY node. It then either
        /// adds a row with every module flag on or updates the existing row found by exact name. It
        /// writes no SyncStatus or DayStatus rows and raises no StatusUpdated.
        /// </summary>
        public void GetCompanyDetails(string companyName)
        {
            try
            {
                TallyConnector tallyConnector = new TallyConnector(Session.TallyIp, Session.TallyPort);

                // Probe failures throw before the "Sync started" log entry, so a failed call
                // leaves only the ErrorLogger entries.
                Session.IsTallyOpen = true;

                if (!tallyConnector.IsTallyOpen())
                {
                    ErrorLogger.LogError(_logger, "Company", "Tally is not open for IP - " + Session.TallyIp + ", PORT - " + Session.TallyPort + "^");
                    Session.IsTallyOpen = false;

                    throw new Exception("Tally is not open for IP - " + Session.TallyIp + ", PORT - " + Session.TallyPort);
                }

                Session.TallyIsEducational = false;

                if (tallyConnector.IsTallyEducational())
                {
                    ErrorLogger.LogError(_logger, "Company", "Tally is running in education mode for IP - " + Session.TallyIp + ", PORT - " + Session.TallyPort + "^");
                    Session.TallyIsEducational = true;

                    throw new Exception("Tally is running in education mode for IP - " + Session.TallyIp + ", PORT - " + Session.TallyPort);
                }

                Session.IsCompanyOpen = true;

                if (!tallyConnector.IsCompanyOpenInTally(companyName))
                {
                    ErrorLogger.LogError(_logger, "Company", "Company - '" + companyName + "' is not open in tally for IP - " + Session.TallyIp + " and PORT - " + Session.TallyPort + "^");
                    Session.IsCompanyOpen = false;

                    throw new Exception("Company - '" + companyName + "' is not open in tally for IP - " + Session.TallyIp + " and PORT - " + Session.TallyPort);
                }

                _logger.Info("ImportWorker|" + Session.UserName + "|Sync started for Companies^");
                _logger.Info("ImportWorker|" + Session.UserName + "|^");

                using (PriroLio.UnitOfWork.UnitOfWork uow = new PriroLio.UnitOfWork.UnitOfWork(Session.ConnectionString, OrchidDALBase.ConnectionType.SQLite))
                {
                    // The field list contains a line break and spaces inside the string, passed as
                    // they stand. Only GUID is read from the reply here.
                    string xml = tallyConnector.GetCompanyDetails(companyName, "GUID,NAME,ADDRESS,STATENAME,PINCODE,COUNTRYNAME,BOOKSFROM,CMPVCHID,ALTMSTID,COMPANYNUMBER,PHONENUMBER,GSTREGISTRATIONNUMBER,LASTVOUCHERDATE,MOBILENUMBERS,\r\n          INCOMETAXNUMBER,EMAIL,CorporateIdentityNo");
                    xml = tallyConnector.CleanInvalidXmlChars(xml);

                    _httpLogger.Trace("Company xml -\n" + xml);
                    _httpLogger.Trace("");

                    XmlDocument xmlDoc = new XmlDocument();
                    using (var sreader = new StringReader(xml))
                    using (var reader = new XmlTextReader(sreader) { Namespaces = false, XmlResolver = null })
                    {
                        xmlDoc.Load(reader);
                    }

                    // SelectSingleNode returns the first COMPANY node in document order, or null
                    // when the reply has none.
                    string tallyGuid = TallyUtil.ReadString(xmlDoc.SelectSingleNode("//BODY//DATA//COLLECTION//COMPANY"), "GUID");
                    // Exact name match; with several stored rows of the same name, only the first
                    // is updated.
                    PriroLio.Models.Company company = uow.Company.GetList().Where(x => x.CompanyName == companyName).FirstOrDefault();

                    // Constant true, so both branches mark the company active.
                    var company_exists = true;

                    if (company == null)
                    {
                        // A new company gets every module flag on, IsActive true, the server GUID
                        // and the current time as ImportedOn.
                        company = new PriroLio.Models.Company();
                        company.CompanyName = companyName;
                        company.CustomerInvoice = true;
                        company.CustomerMaster = true;
                        company.CustomerOrder = true;
                        company.CustomerOutstanding = true;
                        company.CustomerPayment = true;
                        company.ProductMaster = true;
                        company.Stock = true;
                        company.OrderStatus = true;
                        company.SalesOrderDeletionChceking = true;
                        company.IsActive = company_exists;
                        company.Guid = tallyGuid;
                        company.ImportedOn = DateTime.Now;
                        uow.Company.Add(company);

                        _logger.Info("ImportWorker|" + Session.UserName + "|Company added: " + company.CompanyName + "^");
                        _logger.Info("ImportWorker|" + Session.UserName + "|^");
                    }
                    else
                    {
                        // The name is rewritten with the value it was matched on. The effective
                        // changes are IsActive, the GUID from the server and ImportedOn.
                        company.CompanyName = companyName;
                        company.IsActive = company_exists;
                        company.Guid = tallyGuid;
                        company.ImportedOn = DateTime.Now;
                        uow.Company.Update(company);

                        _logger.Info("ImportWorker|" + Session.UserName + "|Company updated: " + company.CompanyName + "^");
                        _logger.Info("ImportWorker|" + Session.UserName + "|^");
                    }
                }

                _logger.Info("ImportWorker|" + Session.UserName + "|Sync Completed for Companies^");
                _logger.Info("ImportWorker|" + Session.UserName + "|^");
            }
            catch (Exception ex)
            {
                // SQL logic errors are logged and swallowed; probe failures, parse errors and
                // everything else are rethrown to the caller.
                if (ex.Message.Contains("SQL logic error"))
                {
                    ErrorLogger.LogError(_logger, "Company", ex.Message + "^");
                }
                else
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Renames stored companies whose GUID matches a company open on the server under a
        /// different name. It opens its own unit of work on UnitOfWork.GetConnectionString() rather
        /// than Session.ConnectionString. It stops quietly when the server is not running or is in
        /// education mode. It never adds rows for companies that are not already stored. Every
        /// exception is logged at fatal level and swallowed.
        /// </summary>
        public void UpdateCompanyName()
        {
            try
            {
                using (PriroLio.UnitOfWork.UnitOfWork uow = new PriroLio.UnitOfWork.UnitOfWork(PriroLio.UnitOfWork.UnitOfWork.GetConnectionString(), OrchidDALBase.ConnectionType.SQLite))
                {
                    // Taken once, so every company renamed in this run shares the same ImportedOn.
                    DateTime importedOn = DateTime.Now;
                    TallyConnector tallyConnector = new TallyConnector(Session.TallyIp, Session.TallyPort);
                    Session.IsTallyOpen = true;
                    if (!tallyConnector.IsTallyOpen())
                    {
                        ErrorLogger.LogError(_logger, "Company ", "Tally is not open for IP - " + Session.TallyIp + ", PORT - " + Session.TallyPort + "^");
                        Session.IsTallyOpen = false;
                        // Returns instead of throwing. The caller sees no error, only
                        // Session.IsTallyOpen set false.
                        return;
                    }

                    Session.TallyIsEducational = false;
                    if (tallyConnector.IsTallyEducational())
                    {
                        Session.TallyIsEducational = true;
                        ErrorLogger.LogError(_logger, "Company ", "Tally is running in education mode for IP: " + Session.TallyIp + " and PORT: " + Session.TallyPort + "^");
                        return;
                    }
                    // No company-open probe is made here, because the loop only visits names that
                    // GetCompaniesOpenInTally returns.
                    foreach (string companyName in tallyConnector.GetCompaniesOpenInTally())
                    {
                        // Empty or null names in that list are skipped before any request is made
                        // for them.
                        if (!string.IsNullOrEmpty(companyName))
                        {
                            string xml = tallyConnector.GetCompanyDetails(companyName, "GUID,NAME,ADDRESS,STATENAME,PINCODE,COUNTRYNAME,BOOKSFROM,CMPVCHID,ALTMSTID,COMPANYNUMBER,PHONENUMBER,GSTREGISTRATIONNUMBER,LASTVOUCHERDATE,MOBILENUMBERS,\r\n          INCOMETAXNUMBER,EMAIL,CorporateIdentityNo");
                            xml = tallyConnector.CleanInvalidXmlChars(xml);

                            _httpLogger.Trace("Company xml -\n" + xml);
                            _httpLogger.Trace("");

                            XmlDocument xmlDoc = new XmlDocument();
                            using (var sreader = new StringReader(xml))
                            using (var reader = new XmlTextReader(sreader) { Namespaces = false, XmlResolver = null })
                            {
                                xmlDoc.Load(reader);
                            }

                            XmlNode companyNode = xmlDoc.SelectSingleNode("//BODY//DATA//COLLECTION//COMPANY");
                            string guid = TallyUtil.ReadString(companyNode, "GUID");
                            // Matched by GUID rather than by name, which is what lets a renamed
                            // company be recognised. With no match the company is not stored and
                            // is left alone.
                            PriroLio.Models.Company existingCompany = uow.Company.GetList().Where(x => x.Guid == guid).FirstOrDefault();
                            // Only a differing name triggers a write, so repeated runs with
                            // unchanged names leave ImportedOn as it was.
                            if (existingCompany != null && existingCompany.CompanyName != companyName)
                            {
                                existingCompany.CompanyName = companyName;
                                existingCompany.ImportedOn = importedOn;
                                uow.Company.Update(existingCompany);
                                _logger.Info("ImportWorker|" + Session.UserName + "|" + string.Format("Company {0} updated", existingCompany.CompanyName) + "^");
                                _logger.Info("ImportWorker|" + Session.UserName + "|^");
                                _logMessage = string.Format("Company {0} updated", existingCompany.CompanyName);
                                LiveLoggingToNewRelic(companyName, "Update Company Name", _functionality, _logMessage);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The full exception text, stack trace included, is logged at fatal level, and the
                // method returns normally.
                _logger.Fatal("ImportWorker|" + Session.UserName + "|" + ex?.ToString() + "^");
                _logger.Fatal("ImportWorker|" + Session.UserName + "|^");
            }
        }

        /// <summary>
        /// Imports ledgers for one company and sorts them by primary group. Groups containing
        /// Sundry Debtors become Customers rows; Cash-in-Hand and Bank Accounts groups are upserted
        /// into Ledgers. The alter id is the stored maximum, or 0 after a resync reset. There is no
        /// isDefaultSync option. It writes settings and day statuses but no SyncStatus row, then
        /// calls CheckDeletedCustomers.
        /// </summary>
        public void UpdateCustomers(string companyName, bool isResyncMaster = false)
        {
            try
            {
                _errorCount = 0;
                // Counts debtor rows written; ledger upserts are not counted.
                int savedCustomers = 0;

                _logger.Debug("ImportWorker" + "|" + Session.UserName + "|" + "Sync started for Customers" + "^");
                _logger.Debug("ImportWorker" + "|" + Session.UserName + "|" + "^");
                _logMessage = "Sync started for Customers";
                LiveLoggingToNewRelic(companyName, "Customer Sync", _functionality, _logMessage);

                using (var unitOfWork = new UnitOfWork(Session.ConnectionString, ConnectionType.SQLite))
                {
                    // Exact match through string.Equals. A missing company leaves company null,
                    // and the later Guid filters then throw NullReferenceException.
                    Company company = unitOfWork.Company.GetList().Where(cmp => cmp.CompanyName.Equals(companyName)).FirstOrDefault();
                    Settings customerSettings = unitOfWork.Settings.GetList().Where(stng => stng.Key.Equals(TextMessageHelper.Process_Customer_Status)).FirstOrDefault();
                    Settings customerSyncTimeSettings = unitOfWork.Settings.GetList().Where(st => st.Key.Equals(TextMessageHelper.Process_Customer_Time)).FirstOrDefault();

                    // Restricted to today's rows of the company, unlike the item sync. The filter
                    // is deferred and runs again each time it is enumerated.
                    var dayStatusList = unitOfWork.DayStatus.GetList().Where(ds => ds.TimeStamp.Date.Equals(DateTime.Today) && ds.CompanyId.Equals(company.Guid));
                    // Customers of the company, deleted ones included, loaded only for the count
                    // log and the highest AlterId.
                    List<Customers> customersList = unitOfWork.Customers.GetList().Where(cust => cust.CompanyId.Equals(company.Guid)).ToList();

                    _logger.Debug("ImportWorker" + "|" + Session.UserName + "|" + "Number of Customers from database table - "
                                        + customersList.Count().ToString() + "^");
                    _logger.Debug("ImportWorker" + "|" + Session.UserName + "|" + "^");
                    _logMessage = "Number of Customers from database table - " + customersList.Count().ToString();
                    LiveLoggingToNewRelic(companyName, "Customer Sync", _functionality, _logMessage);

                    TallyConnector tally = new TallyConnector(Session.TallyIp, Session.TallyPort);

                    Session.IsTallyOpen = true;
                    // In this if/else-if form, the else branch runs whenever the probe succeeds,
                    // because the failing branch throws.
                    if (!tally.IsTallyOpen())
                    {
                        ErrorLogger.LogError(_logger, "Customer", "Tally is not open for IP - " + Session.TallyIp + ", PORT - " + Session.TallyPort + "^");
                        Session.IsTallyOpen = false;
                        // Marks the customer status False before throwing; the catch sets it False
                        // again.
                        SaveValueInSettingsDb(
                            unitOfWork,
                            customerSettings,
                            TextMessageHelper.Process_Customer_Status,
                            "False");

                        var value = "Failed. Tally is not open for IP - " + Session.TallyIp + ", PORT - " + Session.TallyPort;
                        SaveDayStatusValueInDatabase(
                            unitOfWork,
                            dayStatusList,
                            TextMessageHelper.TallyOpen,
                            value);

                        var errorMessage = "Tally is not open for IP - " + Session.TallyIp + ", PORT - " + Session.TallyPort;
                        SendStatusToDataGridViewAndNewRelic(companyName, "Tally Open Check", false, errorMessage);
                        _logMessage = errorMessage;
                        LiveLoggingToNewRelic(companyName, "Customer Sync", _functionality, _logMessage);
                        // Caught below, where the failure is reported a second time and written to
                        // the CustomerSync day status.
                        throw new Exception(errorMessage);
                    }
                    else if (Session.IsTallyOpen)
                    {
                        var value = "Success. Last check time - " + DateTime.Now.ToString(_databaseDateTimeFormat, CultureInfo.InvariantCulture);
                        SaveDayStatusValueInDatabase(
                            unitOfWork,
                            dayStatusList,
                            TextMessageHelper.TallyOpen,
                            value);
                        _logMessage = value;
                        LiveLoggingToNewRelic(companyName, "Customer Sync", _functionality, _logMessage);
                    }

                    Session.TallyIsEducational = false;
                    // An education-mode failure is recorded on today's EducationMode row.
                    if (tally.IsTallyEducational())
                    {
                        ErrorLogger.LogError(_logger, "Customer", "Tally is running in education mode for IP - " +
                            Session.TallyIp + ", PORT - " + Session.TallyPort + "^");
                        Session.TallyIsEducational = true;
                        SaveValueInSettingsDb(
                            unitOfWork,
                            customerSettings,
                            TextMessageHelper.Process_Customer_Status,
                            "False");
                        
                        var value = "Failed. Tally is running in education mode for IP - " +
                            Session.TallyIp + ", PORT - " + Session.TallyPort;
                        SaveDayStatusValueInDatabase(
                            unitOfWork,
                            dayStatusList,
                            TextMessageHelper.EducationMode,
                            value);
                        
                        var errorMessage = "Tally is running in education mode for IP - " +
                            Session.TallyIp + ", PORT - " + Session.TallyPort;
                        SendStatusToDataGridViewAndNewRelic(companyName, "Tally License Check", false, errorMessage);
                        _logMessage = errorMessage;
                        LiveLoggingToNewRelic(companyName, "Customer Sync", _functionality, _logMessage);
                        throw new Exception(errorMessage);
                    }
                    else if (!Session.TallyIsEducational)
                    {
                        var value = "Success. Last check time - " +
                            DateTime.Now.ToString(_databaseDateTimeFormat, CultureInfo.InvariantCulture);
                        
                        SaveDayStatusValueInDatabase(
                            unitOfWork,
                            dayStatusList,
                            TextMessageHelper.EducationMode,
                            value);
                        _logMessage = value;
                        LiveLoggingToNewRelic(companyName, "Customer Sync", _functionality, _logMessage);
                    }
                    Session.IsCompanyOpen = true;
                    // A company-open failure is recorded on today's CompanyOpen row.
                    if (!tally.IsCompanyOpenInTally(companyName))
                    {
                        ErrorLogger.LogError(_logger, "Customer", "Company - '" + companyName + "' is not open in tally for IP - " +
                            Session.TallyIp + " and PORT - " + Session.TallyPort + "^");
                        Session.IsCompanyOpen = false;
                        SaveValueInSettingsDb(
                            unitOfWork,
                            customerSettings,
                            TextMessageHelper.Process_Customer_Status,
                            "False");
                        
                        var value = "Failed. Company - '" + companyName + "' is not open in tally for IP - " +
                            Session.TallyIp + " and PORT - " + Session.TallyPort;
                        SaveDayStatusValueInDatabase(
                            unitOfWork,
                            dayStatusList,
                            TextMessageHelper.CompanyOpen,
                            value);
                        
                        var errorMessage = "Company - '" + companyName + "' is not open in tally for IP - " +
                            Session.TallyIp + " and PORT - " + Session.TallyPort;
                        SendStatusToDataGridViewAndNewRelic(companyName, "Tally Company Open Check", false, errorMessage);
                        _logMessage = errorMessage;
                        LiveLoggingToNewRelic(companyName, "Customer Sync", _functionality, _logMessage);
                        throw new Exception(errorMessage);
                    }
                    else if (Session.IsCompanyOpen)
                    {
                        var value = "Success. Last check time - " +
                            DateTime.Now.ToString(_databaseDateTimeFormat, CultureInfo.InvariantCulture);

                        SaveDayStatusValueInDatabase(
                            unitOfWork,
                            dayStatusList,
                            TextMessageHelper.CompanyOpen,
                            value);
                        _logMessage = value;
                        LiveLoggingToNewRelic(companyName, "Customer Sync", _functionality, _logMessage);
                    }

                    // Worked example: stored customers with AlterIds 40 and 55 send 55; after a
                    // resync reset, 0 is sent. Unlike items, there is no -1 case here.
                    int maxAlterId = 0;
                    if (isResyncMaster)
                    {
                        if (customersList.Count() > 0)
                        {
                            // Same reset as in the item sync: a separate DataDB connection sets
                            // AlterId to 0 on every Customers row of the company. The Guid's
                            // quotes are doubled for the SQL literal.
                            DataDB db = new DataDB(ConnectionType.SQLite, Session.ConnectionString, 6000);
                            string query = String.Format("UPDATE Customers SET AlterId = 0 WHERE CompanyId = '{0}';", ("" + company.Guid).Replace("'", "''"));
                            db.ReturnDataTable(query);
                        }
                    }
                    else
                    {
                        if (customersList.Count() > 0)
                            maxAlterId = customersList.Max(cust => cust.AlterId);
                    }

                    // Logs the value about to be sent, either the stored maximum or 0.
                    _logMessage = "Max AlterId from database - " + maxAlterId.ToString();                                        
                    LiveLoggingToNewRelic(companyName, "Customer Sync", _functionality, _logMessage);

                    _logger.Debug("ImportWorker" + "|" + Session.UserName + "|" + "Max Alter Id: " + maxAlterId.ToString()
                                        + "^");
                    _logger.Debug("ImportWorker" + "|" + Session.UserName + "|" + "^");

                    _logMessage = "Requesting to Tally for Customer XML";
                    LiveLoggingToNewRelic(companyName, "Customer Sync", _functionality, _logMessage);

                    // Times only the ledger request.
                    Stopwatch tallyXmlSw = new Stopwatch();
                    tallyXmlSw.Start();
                    // The field list spans several concatenated lines with embedded line breaks
                    // and spaces, passed as they stand. The loop reads group, name, ids, contact,
                    // address, state, PIN, credit limit, PAN and GST fields from it.
                    string customerXml = tally.GetMasters(companyName, maxAlterId, "Ledger", "NAME,GUID,WEBSITE,ALTERID,MASTERID,PARENT,PrimaryGroupReservedName,LANGUAGENAME.LIST,\r\n" +
            "            MAILINGNAME.LIST,CURRENCYNAME,INCOMETAXNUMBER,BANKDETAILS,IFSCODE,BANKACCHOLDERNAME,BANKBRANCHNAME,BANKBSRCODE,BANKINGCONFIGBANK,GSTREGISTRATIONTYPE,PARTYGSTIN,GSTNATUREOFSUPPLY,GSTREGISTRATIONTYPE,ADDRESS.LIST,\r\n" +
            "            LEDSTATENAME,COUNTRYNAME,PINCODE,EMAIL,EMAILCC,LEDGERPHONE,LEDGERFAX,LEDGERCONTACT,LEDGERMOBILE,CREDITLIMIT,\r\n" +
            "            BILLCREDITPERIOD,OPENINGBALANCE,PRICELEVEL,SORTPOSITION,ISRELATEDPARTY,ISCOSTCENTRESON,ISBILLWISEON,ALTEREDON,BILLALLOCATIONS.LIST,PAYMENTDETAILS.LIST,\r\n" +
            "            COUPAID,INTLTAXNUM,INACTIVE,BUSINESSTYPE,TDSDEDUCTEETYPE,POEMAIL,CITY,COUNTRYCODE,AUDITDETAILS.LIST,LEDMULTIADDRESSLIST.LIST,TYPEOFACCOUNT1.LIST");
                    tallyXmlSw.Stop();

                    TimeSpan timeTaken = tallyXmlSw.Elapsed;
                    string timeTakenString = string.Format("{0:D2} hour : {1:D2} minute : {2:D2} seconds : {3:D3} milliseconds", timeTaken.Hours, timeTaken.Minutes, timeTaken.Seconds, timeTaken.Milliseconds);

                    _logger.Info("ImportWorker" + "|" + Session.UserName + "|" + "XML data fetched from tally for customers. Total time taken : " + timeTakenString + "^");
                    _logger.Info("ImportWorker" + "|" + Session.UserName + "|" + "^");

                    customerXml = tally.CleanInvalidXmlChars(customerXml);

                    _httpLogger.Trace("Customer xml -\n" + customerXml);
                    _httpLogger.Trace("");

                    _logMessage = "Customer XML recived";
                    LiveLoggingToNewRelic(companyName, "Customer Sync", _functionality, _logMessage);

                    _logMessage = "XML data fetched from tally for Customer. Total time taken : " + timeTakenString;
                    LiveLoggingToNewRelic(companyName, "Customer Sync", _functionality, _logMessage);

                    _logMessage = "Customer XML - ";
                    LiveLoggingToNewRelic(companyName, "Customer Sync", _functionality, _logMessage);

                    _logMessage = customerXml;
                    LiveLoggingToNewRelic(companyName, "Customer Sync", _functionality, _logMessage);

                    XmlDocument xmlDoc = new XmlDocument();
                    using (StringReader stringReader = new StringReader(customerXml))
                    using (XmlTextReader xmlTextReader = new XmlTextReader(stringReader) { Namespaces = false, XmlResolver = null })
                        xmlDoc.Load(xmlTextReader);

                    // LEDGER elements at any depth below COLLECTION. Ledgers of every group
                    // arrive; the group tests below decide what is stored.
                    XmlNodeList customerList = xmlDoc.SelectNodes("//BODY//DATA//COLLECTION//LEDGER");

                    _logger.Debug("ImportWorker" + "|" + Session.UserName + "|" + "Received " + customerList.Count.ToString()
                                        + " customers from Tally^");
                    _logger.Debug("ImportWorker" + "|" + Session.UserName + "|" + "^");

                    _logMessage = "Received " + customerList.Count.ToString() + " Ledgers from Tally";
                    LiveLoggingToNewRelic(companyName, "Customer Sync", _functionality, _logMessage);

                    // For each ledger, stored customers with its GUID are removed first; the group
                    // then decides which tables receive it.
                    foreach (XmlNode customerItem in customerList)
                    {
                        int alterId = TallyUtil.ReadInt(customerItem, "ALTERID");
                        // The primary group name drives both branches below and is read before any
                        // case change.
                        string group = TallyUtil.ReadString(customerItem, "PRIMARYGROUPRESERVEDNAME");
                        string customerName = TallyUtil.ReadAttribute(customerItem, "NAME");
                        // Unlike ALTERID, MASTERID goes through Convert.ToInt32, which throws
                        // FormatException for text that is not an integer. Such a throw leaves the
                        // loop and reaches the catch.
                        int masterId = Convert.ToInt32(TallyUtil.ReadString(customerItem, "MASTERID"));
                        string guid = TallyUtil.ReadString(customerItem, "GUID");

                        // Every stored customer with this GUID is deleted before the group test. A
                        // ledger moved out of Sundry Debtors therefore loses its customer row and
                        // gets none back.
                        foreach (Customers preExistingCustomerItem in unitOfWork.Customers.GetList().Where(cus => cus.CompanyId.Equals(company.Guid) && cus.Guid.Equals(guid)))
                        {
                            unitOfWork.Customers.Delete(preExistingCustomerItem.Id);
                        }

                        string keyContactPerson = TallyUtil.ReadString(customerItem, "LEDGERCONTACT");
                        string email = TallyUtil.ReadString(customerItem, "EMAIL");
                        string mobileNo = TallyUtil.ReadString(customerItem, "LEDGERMOBILE");

                        // Up to three address lines, taken by index 0 to 2 from the ADDRESS.LIST
                        // entries.
                        string address1 = TallyUtil.ReadInnerNode(customerItem, "ADDRESS", "ADDRESS.LIST/", 0);
                        string address2 = TallyUtil.ReadInnerNode(customerItem, "ADDRESS", "ADDRESS.LIST/", 1);
                        string address3 = TallyUtil.ReadInnerNode(customerItem, "ADDRESS", "ADDRESS.LIST/", 2);

                        string state = TallyUtil.ReadString(customerItem, "LEDSTATENAME");
                        string pinCode = TallyUtil.ReadString(customerItem, "PINCODE");

                        decimal creditLimit = TallyUtil.ReadDecimal(customerItem, "CREDITLIMIT");

                        string pan = TallyUtil.ReadString(customerItem, "INCOMETAXNUMBER");

                        string gstNo = TallyUtil.ReadString(customerItem, "PARTYGSTIN");
                        string gstRegistrationType = TallyUtil.ReadString(customerItem, "GSTREGISTRATIONTYPE");

                        #region Debtors
                        // Case-sensitive substring test on the original group text: Sundry Debtors
                        // matches, SUNDRY DEBTORS does not.
                        if (group.Contains("Sundry Debtors"))
                        {
                            Customers newCustomer = new Customers();
                            newCustomer.AlterId = alterId;
                            newCustomer.MasterId = masterId;
                            newCustomer.CompanyId = company.Guid;
                            newCustomer.CustomerId = guid;
                            newCustomer.CustomerName = customerName;
                            newCustomer.KeyContactPerson = keyContactPerson;
                            newCustomer.Email = email;
                            newCustomer.Mobile = mobileNo;
                            newCustomer.Address1 = address1;
                            newCustomer.Address2 = address2;
                            newCustomer.Address3 = address3;
                            newCustomer.State = state;
                            newCustomer.PinCode = pinCode;
                            // CreditLimit is parsed by TallyUtil.ReadDecimal and stored on both
                            // customer and ledger rows.
                            newCustomer.CreditLimit = creditLimit;
                            newCustomer.Guid = guid;
                            // ImportedOn is the time of this row's write, so rows from one run
                            // carry slightly different times.
                            newCustomer.ImportedOn = DateTime.Now;
                            newCustomer.PostedOn = new DateTime(2000, 1, 1);
                            newCustomer.IsPosted = false;
                            newCustomer.PostingMessage = "";
                            newCustomer.IsDeleted = false;
                            // PAN and GST number are trimmed for customers; the ledger branch
                            // stores them untrimmed.
                            newCustomer.Pan = pan.Trim();
                            newCustomer.GstNo = gstNo.Trim();
                            newCustomer.GstRegistrationType = gstRegistrationType;

                            // Customers rows are only added in this method. Together with the
                            // deletion above, this keeps one row per GUID within the company.
                            unitOfWork.Customers.Add(newCustomer);
                            savedCustomers++;

                            _logger.Debug("ImportWorker" + "|" + Session.UserName + "|" + "Customer - " + customerName + " from Company - " + companyName
                                + " added to database" + "^");
                            _logger.Debug("ImportWorker" + "|" + Session.UserName + "|" + "^");
                            _logMessage = "Customer - " + customerName + " from Company - " + companyName + " added to database";
                            LiveLoggingToNewRelic(companyName, "Customer Sync", _functionality, _logMessage);
                        }
                        #endregion //Debtors

                        #region Ledgers
                        // Upper-casing makes the ledger test case-insensitive, and the upper-cased
                        // text is what gets stored as LedgerGroup: Bank Accounts is stored as BANK
                        // ACCOUNTS. The debtor test above has already run on the original text.
                        group = group.ToUpper();
                        if (group.Contains("CASH-IN-HAND") || group.Contains("BANK ACCOUNTS"))
                        {
                            // Ledgers are updated in place by GUID, not deleted and re-added as
                            // customers are. With several matching rows, only the first is
                            // updated.
                            Ledgers existingLedger = unitOfWork.Ledgers.GetList().Where(ldg => ldg.CompanyId.Equals(company.Guid) && ldg.Guid.Equals(guid)).FirstOrDefault();
                            if (existingLedger == null)
                            {
                                existingLedger = new Ledgers();
                                existingLedger.AlterId = alterId;
                                existingLedger.MasterId = masterId;
                                existingLedger.CompanyId = company.Guid;
                                existingLedger.LedgerId = guid;
                                existingLedger.LedgerName = customerName;
                                existingLedger.LedgerGroup = group;
                                existingLedger.KeyContactPerson = keyContactPerson;
                                existingLedger.Email = email;
                                existingLedger.Mobile = mobileNo;
                                existingLedger.Pan = pan;
                                existingLedger.Address1 = address1;
                                existingLedger.Address2 = address2;
                                existingLedger.Address3 = address3;
                                existingLedger.State = state;
                                existingLedger.PinCode = pinCode;
                                existingLedger.GstNo = gstNo;
                                existingLedger.CreditLimit = creditLimit;
                                existingLedger.Guid = guid;

                                unitOfWork.Ledgers.Add(existingLedger);
                            }
                            else
                            {
                                existingLedger.AlterId = alterId;
                                existingLedger.MasterId = masterId;
                                existingLedger.CompanyId = company.Guid;
                                existingLedger.LedgerId = guid;
                                existingLedger.LedgerName = customerName;
                                existingLedger.LedgerGroup = group;
                                existingLedger.KeyContactPerson = keyContactPerson;
                                existingLedger.Email = email;
                                existingLedger.Mobile = mobileNo;
                                existingLedger.Pan = pan;
                                existingLedger.Address1 = address1;
                                existingLedger.Address2 = address2;
                                existingLedger.Address3 = address3;
                                existingLedger.State = state;
                                existingLedger.PinCode = pinCode;
                                existingLedger.GstNo = gstNo;
                                existingLedger.CreditLimit = creditLimit;
                                existingLedger.Guid = guid;

                                unitOfWork.Ledgers.Update(existingLedger);
                            }

                            // Logged as added for both the insert and the update branch.
                            _logger.Debug("ImportWorker" + "|" + Session.UserName + "|" + "Ledger - " + customerName + " from Company - " + companyName
                                + " added to database" + "^");
                            _logger.Debug("ImportWorker" + "|" + Session.UserName + "|" + "^");
                        }
                        #endregion //Ledgers
                    }

                    _logMessage = "Total customers saved in database is - " + savedCustomers.ToString();
                    LiveLoggingToNewRelic(companyName, "Customer Sync", _functionality, _logMessage);

                    #region Settings

                    // The total counts debtor rows only, so a reply containing only bank and cash
                    // ledgers reports 0 synced.
                    var value1 = "Success. Total Customers synced -  " + savedCustomers.ToString() + " .Last check time - " +
                            DateTime.Now.ToString(_databaseDateTimeFormat, CultureInfo.InvariantCulture);

                    // Written before CheckDeletedCustomers runs. If that check then fails, the
                    // catch finds this success text on the row, and its Failed message is not
                    // stored.
                    SaveDayStatusValueInDatabase(
                        unitOfWork,
                        dayStatusList,
                        TextMessageHelper.CustomerSync,
                        value1);
                    // Status True and the finish time, the latter formatted in the current culture
                    // by DateTime.Now.ToString().
                    SaveValueInSettingsDb(
                        unitOfWork,
                        customerSettings,
                        TextMessageHelper.Process_Customer_Status,
                        "True");
                    SaveValueInSettingsDb(
                        unitOfWork,
                        customerSyncTimeSettings,
                        TextMessageHelper.Process_Customer_Time,
                        DateTime.Now.ToString());

                    // The message depends on saved debtor rows, whereas the item sync looks at
                    // nodes received.
                    if (savedCustomers > 0)
                    {
                        SendStatusToDataGridViewAndNewRelic(
                            companyName,
                            "Customer Sync",
                            true,
                            TextMessageHelper.TallyDataSyncWithoutError);
                    }
                    else
                    {
                        SendStatusToDataGridViewAndNewRelic(
                            companyName,
                            "Customer Sync",
                            true,
                            TextMessageHelper.TallySyncWithoutDataFromTally);
                    }
                    #endregion //Settings

                    // Runs last, after success was reported. If it throws anything but a SQL logic
                    // error, the catch reports a second, failed status and sets the settings value
                    // back to False.
                    CheckDeletedCustomers(company, unitOfWork);
                }

                _logMessage = "Sync Completed for CUstomers ";
                LiveLoggingToNewRelic(companyName, "Customer Sync", _functionality, _logMessage);

                _logger.Debug("ImportWorker" + "|" + Session.UserName + "|" + "Sync completed for Customers" + "^");
                _logger.Debug("ImportWorker" + "|" + Session.UserName + "|" + "^");
            }
            catch (Exception ex)
            {
                using (var unitOfWork = new UnitOfWork(Session.ConnectionString, ConnectionType.SQLite))
                {
                    // Reported before classification, so swallowed SQL logic errors still raise
                    // StatusUpdated with success false.
                    SendStatusToDataGridViewAndNewRelic(companyName, "Customer Sync", false, ex.Message);

                    _logMessage = "Exception in customer sync. Exception is - " + ex.Message;
                    LiveLoggingToNewRelic(companyName, "Customer Sync", _functionality, _logMessage);

                    Settings masterSettings = unitOfWork.Settings.GetList().Where(stng => stng.Key.Equals(TextMessageHelper.Process_Customer_Status)).FirstOrDefault();
                    SaveValueInSettingsDb(
                        unitOfWork,
                        masterSettings,
                        TextMessageHelper.Process_Customer_Status,
                        "False");

                    if (ex.Message.Contains("SQL logic error"))
                    {
                        ErrorLogger.LogError(_logger, "Customers", ex.Message + "^");
                    }
                    else
                    {
                        Company company = unitOfWork.Company.GetList().Where(cmp => cmp.CompanyName.Equals(companyName)).FirstOrDefault();
                        // Today's rows only, matching the filter used in the try block.
                        var dayStatusList = unitOfWork.DayStatus.GetList().Where(ds => ds.TimeStamp.Date.Equals(DateTime.Today) && ds.CompanyId.Equals(company.Guid));

                        var value = "Failed. " + ex.Message;
                        SaveDayStatusValueInDatabase(
                            unitOfWork,
                            dayStatusList,
                            TextMessageHelper.CustomerSync,
                            value);
                        // Rethrown with its stack trace intact after the failure is recorded.
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Flags stored customers whose GUID the server no longer lists. After the three probes it
        /// returns early when no customers are stored. Otherwise it requests all Ledgers masters
        /// with alter id 0 and gathers every LEDGER GUID. Each stored customer of the company not
        /// among them gets IsDeleted set. A GUID counts as present whatever its ledger group is.
        /// </summary>
        private void CheckDeletedCustomers(Company company, PriroLio.UnitOfWork.UnitOfWork uow)
        {
            try
            {
                TallyConnector connector = new TallyConnector(Session.TallyIp, Session.TallyPort);
                // Filled from the reply. The linear Contains below means stored times returned
                // comparisons.
                List<string> tallyCustomerGuids = new List<string>();

                #region Tally Validation

                Session.IsTallyOpen = true;

                if (!connector.IsTallyOpen())
                {
                    ErrorLogger.LogError(_logger, "Customer", "Tally is not open for IP - " + Session.TallyIp + ", PORT - " + Session.TallyPort + "^");
                    Session.IsTallyOpen = false;
                    throw new Exception("Tally is not open for IP - " + Session.TallyIp + ", PORT - " + Session.TallyPort);
                }

                Session.TallyIsEducational = false;

                if (connector.IsTallyEducational())
                {
                    ErrorLogger.LogError(_logger, "Customer", "Tally is running in education mode for IP - " + Session.TallyIp + ", PORT - " + Session.TallyPort + "^");
                    Session.TallyIsEducational = true;
                    throw new Exception("Tally is running in education mode for IP - " + Session.TallyIp + ", PORT - " + Session.TallyPort);
                }

                Session.IsCompanyOpen = true;

                // Uses the CompanyName of the stored company object passed in.
                if (!connector.IsCompanyOpenInTally(company.CompanyName))
                {
                    ErrorLogger.LogError(_logger, "Customer", "Checking deleted Customers error - Company " + company.CompanyName + " is not open in tally for IP - " + Session.TallyIp + " and PORT - " + Session.TallyPort + "^");
                    Session.IsCompanyOpen = false;
                    throw new Exception("Company " + company.CompanyName + " is not open in tally for IP - " + Session.TallyIp + " and PORT - " + Session.TallyPort);
                }
                #endregion

                // All customers of the company, deleted ones included.
                var customerList = uow.Customers.GetList().Where(x => x.CompanyId == company.Guid).ToList();
                if (customerList.Count == 0)
                {
                    ErrorLogger.LogError(_logger, "Customer", "No customers found in database for Company: " + company.CompanyName + "^");
                    return;
                }

                // Verbatim string: its line breaks and indentation are part of the field list
                // sent. Only GUID is read back.
                string customerXml = connector.GetMasters(company.CompanyName, 0, "Ledgers", @"NAME,GUID,WEBSITE,ALTERID,MASTERID,PARENT,PrimaryGroupReservedName,LANGUAGENAME.LIST,
            MAILINGNAME.LIST,CURRENCYNAME,INCOMETAXNUMBER,BANKDETAILS,IFSCODE,BANKACCHOLDERNAME,BANKBRANCHNAME,BANKBSRCODE,BANKINGCONFIGBANK,GSTREGISTRATIONTYPE,PARTYGSTIN,GSTNATUREOFSUPPLY,GSTREGISTRATIONTYPE,ADDRESS.LIST,
            LEDSTATENAME,COUNTRYNAME,PINCODE,EMAIL,EMAILCC,LEDGERPHONE,LEDGERFAX,LEDGERCONTACT,LEDGERMOBILE,CREDITLIMIT,
            BILLCREDITPERIOD,OPENINGBALANCE,PRICELEVEL,SORTPOSITION,ISRELATEDPARTY,ISCOSTCENTRESON,ISBILLWISEON,ALTEREDON,BILLALLOCATIONS.LIST,PAYMENTDETAILS.LIST,
            COUPAID,INTLTAXNUM,INACTIVE,BUSINESSTYPE,TDSDEDUCTEETYPE,POEMAIL,CITY,COUNTRYCODE,AUDITDETAILS.LIST,LEDMULTIADDRESSLIST.LIST,TYPEOFACCOUNT1.LIST");

                customerXml = connector.CleanInvalidXmlChars(customerXml);

                _httpLogger.Trace("Customer xml -\n" + customerXml);
                _httpLogger.Trace("");

                XmlDocument doc = new XmlDocument();
                // The resolver is cleared on both the document and the reader, so neither resolves
                // external resources while loading.
                doc.XmlResolver = null;
                using (var stringReader = new System.IO.StringReader(customerXml))
                using (var xmlReader = new XmlTextReader(stringReader) { Namespaces = false, XmlResolver = null })
                {
                    doc.Load(xmlReader);
                }

                // Load customers from xml.
                XmlNodeList xmlNodeListCustomers = doc.SelectNodes(@"//BODY//DATA//COLLECTION//LEDGER");

                _logger.Debug("ImportWorker|" + Session.UserName + "|Received " + xmlNodeListCustomers.Count + " customers from Tally^");
                _logger.Debug("ImportWorker|" + Session.UserName + "|^");

                foreach (XmlNode xmlNodeCustomer in xmlNodeListCustomers)
                {
                    // Only GUID is collected from each ledger.
                    string guid = TallyUtil.ReadString(xmlNodeCustomer, "GUID");
                    tallyCustomerGuids.Add(guid);
                }

                // Now match db customers with xml customers and mark deleted ones in db
                foreach (var dbCustomer in customerList)
                {
                    // An empty reply leaves the GUID list empty, so every stored customer of the
                    // company is flagged.
                    if (!tallyCustomerGuids.Contains(dbCustomer.Guid))
                    {
                        dbCustomer.IsDeleted = true;
                        uow.Customers.Update(dbCustomer);
                    }
                }
            }
            catch (Exception ex)
            {
                if (ex.Message.Contains("SQL logic error"))
                {
                    ErrorLogger.LogError(_logger, "Customers", ex.Message + "^");
                }
                else
                    throw;
            }
        }

        /// <summary>
        /// Imports sales vouchers for one company within a date window and above an alter id. A
        /// default run uses the last 60 days and the highest stored AlterId, or -1 when none is
        /// stored. isDefaultSync false moves the start to the ReturnOldDateTime value and sends -1.
        /// isManualSync replaces both dates with the given ones and sends -1. Each voucher either
        /// flags a stored invoice cancelled or replaces the invoice with its item and tax lines.
        /// CheckDeletedInvoice then runs over the same window.
        /// </summary>
        public void UpdateSalesInvoice(string companyName, bool isDefaultSync = true, bool isManualSync = false, DateTime? manualSyncStartDate = null, DateTime? manualSyncEndDate = null)
        {
            try
            {
                _errorCount = 0;
                // Counts invoices kept after the item-line check, not vouchers received.
                int totalDataAddded = 0;

                // Worked example: on a default run the window runs from now minus 60 days to now,
                // both carrying the current time of day.
                int noOfDaysGap = 60;
                DateTime syncStartDate = DateTime.Now.AddDays(noOfDaysGap * -1);
                DateTime syncEndDate = DateTime.Now;

                _logger.Info("ImportWorker|" + Session.UserName + "|Sync started for Sales Invoices" + "^");
                _logger.Info("ImportWorker|" + Session.UserName + "|" + "^");

                _logMessage = "Sync started for Sales Invoice";
                LiveLoggingToNewRelic(companyName, "Sales Invoice Sync", _functionality, _logMessage);

                // This unit of work uses Session.TallyServerDatabaseType rather than a fixed
                // SQLite type, and so does the catch.
                using (var unitOfWork = new UnitOfWork(Session.ConnectionString, Session.TallyServerDatabaseType))
                {

                    //Get company
                    var company = unitOfWork.Company.GetList().Where(p => p.CompanyName == companyName).FirstOrDefault();

                    //Get Existing Sales Invoice from the DB
                    var existingSalesInvoice = unitOfWork.SalesInvoice.GetList().Where(p => p.CompanyId == company.Guid).ToList();
                    // Day statuses of the company with no date filter; deferred, and re-evaluated
                    // on each SaveDayStatusValueInDatabase call.
                    var todayStatus = unitOfWork.DayStatus.GetList().Where(p => p.CompanyId == company.Guid);


                    // SyncStatus row for the SalesInvoices key, marked as starting before the
                    // probes.
                    var syncStatus = GetSyncStatusObject(unitOfWork, TextMessageHelper.SalesInvoices);
                    SaveSyncStatusInDb(unitOfWork, syncStatus, SyncStatusCondition.SyncStarting);


                    _logger.Debug("ImportWorker|" + Session.UserName + "|Number of Invoices in database table - " + existingSalesInvoice.Count() + "^");
                    _logger.Debug("ImportWorker|" + Session.UserName + "|" + "^");

                    _logMessage = "Number of Invoices in database table - " + existingSalesInvoice.Count();
                    LiveLoggingToNewRelic(companyName, "Sales Invoice Sync", _functionality, _logMessage);

                    // -1 is kept when no invoices are stored. Otherwise the highest stored AlterId
                    // is used, for example 120 when the stored values are 80, 95 and 120.
                    int maxAlterId = -1;

                    if (existingSalesInvoice.Count > 0)
                    {
                        maxAlterId = existingSalesInvoice.Max(p => p.AlterId);
                    }

                    _logMessage = "Max AlterId from database - " + maxAlterId;
                    LiveLoggingToNewRelic(companyName, "Sales Invoice Sync", _functionality, _logMessage);

                    // This block moves the start date and clears the alter id. The next one
                    // repeats the clearing and adds the log entry.
                    if (!isDefaultSync)
                    {
                        syncStartDate = ReturnOldDateTime();
                        maxAlterId = -1;
                    }

                    if (!isDefaultSync)
                    {
                        maxAlterId = -1;

                        _logMessage = "Sync is not default sync. Max Alter Id is - " + maxAlterId;
                        LiveLoggingToNewRelic(companyName, "Sales Invoice Sync", _functionality, _logMessage);
                    }

                    if (isManualSync)
                    {
                        // A null manual date becomes DateTime.MinValue. An omitted end date with a
                        // given start therefore produces a window that ends before it starts.
                        syncStartDate = manualSyncStartDate ?? DateTime.MinValue;
                        syncEndDate = manualSyncEndDate ?? DateTime.MinValue;
                        maxAlterId = -1;
                    }

                    // The window is logged using DateTime's default text in the current culture.
                    _logMessage = string.Format("Sync start date - {0}. Sync End Date - {1}.", syncStartDate, syncEndDate);
                    LiveLoggingToNewRelic(companyName, "Sales Invoice Sync", _functionality, _logMessage);


                    var tally = new TallyConnector(Session.TallyIp, Session.TallyPort);



                    // Probe failures here write TallyError to the SalesInvoices row. The non-SQL
                    // branch of the catch writes a second one, so _errorCount reaches 2.
                    Session.IsTallyOpen = true;
                    if (!tally.IsTallyOpen())
                    {
                        ErrorLogger.LogError(_logger, "Sales Invoice", "Tally is not open for IP - " + Session.TallyIp + ", PORT - " + Session.TallyPort + "^");
                        Session.IsTallyOpen = false;
                        SaveSyncStatusInDb(unitOfWork, syncStatus, SyncStatusCondition.TallyError);

                        _salesInvoiceLogger.Fatal("ImportWorker|" + Session.UserName + "|Tally is not open for IP - " + Session.TallyIp + ", PORT - " + Session.TallyPort + "^");
                        _salesInvoiceLogger.Fatal("ImportWorker|" + Session.UserName + "|" + "^");

                        var databaseStatus = "Failed. Tally is not open for IP - " + Session.TallyIp + ", PORT - " + Session.TallyPort;
                        SaveDayStatusValueInDatabase(unitOfWork, todayStatus, TextMessageHelper.TallyOpen, databaseStatus);

                        var logMessage = "Tally is not open for IP - " + Session.TallyIp + ", PORT - " + Session.TallyPort;
                        SendStatusToDataGridViewAndNewRelic(companyName, "Tally Open Check", false, logMessage);


                        _logMessage = logMessage;
                        LiveLoggingToNewRelic(companyName, "Sales Invoice Sync", _functionality, _logMessage);

                        throw new Exception(logMessage);
                    }

                    // Reached only after a successful probe, so the success text is written every
                    // time.
                    if (Session.IsTallyOpen)
                    {
                        var databaseStatus = "Success. Last check time - " + DateTime.Now.ToString(_databaseDateTimeFormat, CultureInfo.InvariantCulture);
                        SaveDayStatusValueInDatabase(unitOfWork, todayStatus, TextMessageHelper.TallyOpen, databaseStatus);

                        _logMessage = databaseStatus;
                        LiveLoggingToNewRelic(companyName, "Sales Invoice Sync", _functionality, _logMessage);
                    }

                    Session.TallyIsEducational = false;
                    if (tally.IsTallyEducational())
                    {
                        ErrorLogger.LogError(_logger, "Sales Invoice", "Tally is running in education mode for IP - " + Session.TallyIp + ", PORT - " + Session.TallyPort + "^");
                        Session.TallyIsEducational = true;
                        SaveSyncStatusInDb(unitOfWork, syncStatus, SyncStatusCondition.TallyError);

                        _salesInvoiceLogger.Fatal("ImportWorker|" + Session.UserName + "|Tally is running in education mode for IP - " + Session.TallyIp + ", PORT - " + Session.TallyPort + "^");
                        _salesInvoiceLogger.Fatal("ImportWorker|" + Session.UserName + "|" + "^");

                        var databaseStatus = "Failed. Tally is running in education mode for IP - " + Session.TallyIp + ", PORT - " + Session.TallyPort;
                        SaveDayStatusValueInDatabase(unitOfWork, todayStatus, TextMessageHelper.EducationMode, databaseStatus);

                        var logMessage = "Tally is running in education mode for IP - " + Session.TallyIp + ", PORT - " + Session.TallyPort;
                        SendStatusToDataGridViewAndNewRelic(companyName, "Tally License Check", false, logMessage);

                        _logMessage = logMessage;
                        LiveLoggingToNewRelic(companyName, "Sales Invoice Sync", _functionality, _logMessage);

                        throw new Exception(logMessage);
                    }

                    if (!Session.TallyIsEducational)
                    {
                        var databaseStatus = "Success. Last check time - " + DateTime.Now.ToString(_databaseDateTimeFormat, CultureInfo.InvariantCulture);
                        SaveDayStatusValueInDatabase(unitOfWork, todayStatus, TextMessageHelper.EducationMode, databaseStatus);

                        _logMessage = databaseStatus;
                        LiveLoggingToNewRelic(companyName, "Sales Invoice Sync", _functionality, _logMessage);
                    }


                    Session.IsCompanyOpen = true;
                    if (!tally.IsCompanyOpenInTally(companyName))
                    {
                        ErrorLogger.LogError(_logger, "Sales Invoice", "Company - '" + companyName + "' is not open in tally for IP - " + Session.TallyIp + " and PORT - " + Session.TallyPort + "^");
                        Session.IsCompanyOpen = false;
                        SaveSyncStatusInDb(unitOfWork, syncStatus, SyncStatusCondition.TallyError);

                        _salesInvoiceLogger.Fatal("ImportWorker|" + Session.UserName + "|Company - '" + companyName + "' is not open in tally for IP - " + Session.TallyIp + ", PORT - " + Session.TallyPort + "^");
                        _salesInvoiceLogger.Fatal("ImportWorker|" + Session.UserName + "|" + "^");

                        var databaseStatus = "Failed. Company - '" + companyName + "' is not open in tally for IP - " + Session.TallyIp + " and PORT - " + Session.TallyPort;
                        SaveDayStatusValueInDatabase(unitOfWork, todayStatus, TextMessageHelper.CompanyOpen, databaseStatus);

                        var logMessage = "Company - '" + companyName + "' is not open in tally for IP - " + Session.TallyIp + " and PORT - " + Session.TallyPort;
                        SendStatusToDataGridViewAndNewRelic(companyName, "Tally Company Open Check", false, logMessage);

                        _logMessage = logMessage;
                        LiveLoggingToNewRelic(companyName, "Sales Invoice Sync", _functionality, _logMessage);

                        throw new Exception(logMessage);
                    }

                    if (Session.IsCompanyOpen)
                    {
                        var databaseStatus = "Success. Last check time - " + DateTime.Now.ToString(_databaseDateTimeFormat, CultureInfo.InvariantCulture);
                        SaveDayStatusValueInDatabase(unitOfWork, todayStatus, TextMessageHelper.CompanyOpen, databaseStatus);

                        _logMessage = databaseStatus;
                        LiveLoggingToNewRelic(companyName, "Sales Invoice Sync", _functionality, _logMessage);
                    }

                    //Get the sale invoice xml

                    _logMessage = "Requesting to Tally for Sales Invoice XML";
                    LiveLoggingToNewRelic(companyName, "Sales Invoice Sync", _functionality, _logMessage);

                    // Times only the invoice request.
                    Stopwatch stopwatch = new Stopwatch();
                    stopwatch.Start();
                    // The dates and alter id chosen above accompany a field list covering the
                    // header, address, ledger-entry and inventory-allocation fields read in the
                    // loop below.
                    string xml = tally.GetInvoice(companyName, "GUID,ALTERID,MASTERID,REMOTEID,DATE,NARRATION,VOUCHERTYPENAME,\r\n            VOUCHERNUMBER,REFERENCE,REFERENCEDATE,PARTYLEDGERNAME,PARTYPINCODE,ISOPTIONAL,ISCANCELLED,\r\n            ISDELETED,EFFECTIVEDATE,ALTEREDON,STATENAME,COUNTRYOFRESIDENCE,PARTYGSTIN,CURRENCYNAME,CONSIGNEEGSTIN,\r\n            BASICSHIPDOCUMENTNO,BASICORDERREF,BASICSHIPVESSELNO,BASICDUEDATEOFPYMT,BASICBASEPARTYNAME,BASICBUYERNAME,\r\n            CONSIGNEEPINNUMBER,CONSIGNEESTATENAME,CONSIGNEECOUNTRYNAME,CONSIGNEEPINCODE,BUYERADDRESSTYPE,BASICBUYERADDRESS.*,\r\n            ADDRESS.*,BILLOFLADINGNO,PARTYADDRESSTYPE,BASICORDERTERMS.LIST,\r\n            PartyLedgerGuid,\r\n            INVOICEORDERLIST.LIST,\r\n            ALLINVENTORYENTRIES.StockItemGuid,\r\n            ALLLEDGERENTRIES.LEDGERNAME,\r\n            ALLLEDGERENTRIES.LedgerMasterID,\r\n            ALLLEDGERENTRIES.ISDEEMEDPOSITIVE,\r\n            ALLLEDGERENTRIES.AMOUNT,\r\n            ALLLEDGERENTRIES.INVENTORYALLOCATIONS.STOCKITEMNAME,\r\n            ALLLEDGERENTRIES.INVENTORYALLOCATIONS.StockItemGuid,\r\n            ALLLEDGERENTRIES.INVENTORYALLOCATIONS.ISDEEMEDPOSITIVE,\r\n            ALLLEDGERENTRIES.INVENTORYALLOCATIONS.ACTUALQTY,\r\n            ALLLEDGERENTRIES.INVENTORYALLOCATIONS.RATE,\r\n            ALLLEDGERENTRIES.INVENTORYALLOCATIONS.AMOUNT,\r\n            ALLLEDGERENTRIES.INVENTORYALLOCATIONS.BATCHALLOCATIONS.*,\r\n            ALLLEDGERENTRIES.INVENTORYALLOCATIONS.DISCOUNT,\r\n            ALLLEDGERENTRIES.LedgerTaxType,ALLLEDGERENTRIES.LedgerTaxRate", syncStartDate, syncEndDate, maxAlterId);

                    stopwatch.Stop();
                    var ts = stopwatch.Elapsed;
                    var elapsedTimeInHoursMinSecMilliSec = String.Format("{0:D2} hour : {1:D2} minute : {2:D2} seconds : {3:D3} milliseconds",
                    ts.Hours, ts.Minutes, ts.Seconds, ts.Milliseconds);

                    _logger.Info("ImportWorker|" + Session.UserName + "|XML data fetched from tally for sales invoice. Total time taken : " + elapsedTimeInHoursMinSecMilliSec + "^");
                    _logger.Info("ImportWorker|" + Session.UserName + "|" + "^");

                    //Clean xml
                    xml = tally.CleanInvalidXmlChars(xml);

                    _httpLogger.Trace("Sales Invoice xml -\n" + xml);
                    _httpLogger.Trace("");

                    _logMessage = "Sales Invoice XML recived";
                    LiveLoggingToNewRelic(companyName, "Sales Invoice Sync", _functionality, _logMessage); 
                    _logMessage = "XML data fetched from tally for Sales Invoice. Total time taken : " + elapsedTimeInHoursMinSecMilliSec;
                    LiveLoggingToNewRelic(companyName, "Sales Invoice Sync", _functionality, _logMessage);

                    _logMessage = "Sales Invoice XML - ";
                    LiveLoggingToNewRelic(companyName, "Sales Invoice Sync", _functionality, _logMessage);
                    _logMessage = xml;
                    LiveLoggingToNewRelic(companyName, "Sales Invioce Sync", _functionality, _logMessage);

                    //Read the sales invoice xml and save it in database
                    XmlDocument xmlDoc = new XmlDocument();
                    using (StringReader stringReader = new StringReader(xml))
                    {
                        using (XmlTextReader xmlTest = new XmlTextReader(stringReader) { Namespaces = false, XmlResolver = null })
                        {
                            xmlDoc.Load(xmlTest);
                        }
                    }

                    // VOUCHER elements at any depth below COLLECTION.
                    XmlNodeList voucherList = xmlDoc.SelectNodes("//BODY//DATA//COLLECTION//VOUCHER");

                    _logger.Debug("ImportWorker|" + Session.UserName + "|Received " + voucherList.Count + " invoices from Tally^");
                    _logger.Debug("ImportWorker|" + Session.UserName + "|" + "^");

                    _logMessage = "Received " + voucherList.Count + " vouchers from Tally";
                    LiveLoggingToNewRelic(companyName, "Sales Invoice Sync", _functionality, _logMessage);


                    // Vouchers are handled one at a time in reply order; each GUID's stored rows
                    // are replaced before the next voucher is read.
                    foreach (XmlNode node in voucherList)
                    {
                        //Read the items form the sales invoice
                        int masterId = TallyUtil.ReadInt(node, "MASTERID");
                        int alterId = TallyUtil.ReadInt(node, "ALTERID");
                        // The stored MasterId comes from VOUCHERMASTERID.
                        int voucherMasterId = TallyUtil.ReadInt(node, "VOUCHERMASTERID");

                        // The voucher GUID becomes SalesInvoiceId, the key that ties item and tax
                        // lines to the invoice.
                        var salesInvoiceId = TallyUtil.ReadString(node, "GUID");
                        // Set to an empty string for every imported invoice.
                        string elmerenOrderId = string.Empty;
                        string transactionType = TallyUtil.ReadString(node, "VOUCHERTYPENAME");
                        // ISCANCELLED chooses between the update-only path and the replace path
                        // below.
                        bool isCancelled = TallyUtil.ReadBool(node, "ISCANCELLED");
                        // REFERENCE is kept as the original invoice number. The original invoice
                        // date is read from DATE, the same element as the invoice date.
                        string originalSalesInvoiceNo = TallyUtil.ReadString(node, "REFERENCE");

                        var salesInvoiceCompanyId = company.Guid;

                        DateTime originalSalesInvoiceDate = TallyUtil.ReadDate(node, "DATE", "YYYYMMDD");

                        bool isDebitNote = TallyUtil.ReadBool(node, "ISDEBITNOTE");
                        bool isCreditNOte = TallyUtil.ReadBool(node, "ISCREDITNOTE");
                        bool isSale = TallyUtil.ReadBool(node, "CLASSIFICATIONISSALES");
                        string voucherType = string.Empty;

                        // The first true flag wins: a voucher flagged as both debit note and
                        // credit note is typed Debit Note. If none of the three flags is true,
                        // VoucherType stays empty.
                        if (isDebitNote)
                        {
                            voucherType = "Debit Note";
                        }
                        else if (isCreditNOte)
                        {
                            voucherType = "Credit Note";
                        }
                        else if (isSale)
                        {
                            voucherType = "Sales";
                        }

                        // Voucher number and date as shown on the invoice. DATE is parsed with the
                        // YYYYMMDD pattern string.
                        var salesInvoiceNo = TallyUtil.ReadString(node, "VOUCHERNUMBER");
                        var salesInvoiceDate = TallyUtil.ReadDate(node, "DATE", "YYYYMMDD");
                        var buyerCustomerName = TallyUtil.ReadString(node, "BASICBASEPARTYNAME");
                        // Buyer address lines come from ADDRESS.LIST and ship-to lines from
                        // BASICBUYERADDRESS.LIST, each by index 0 to 2.
                        var buyerAddress1 = TallyUtil.ReadInnerNode(node, "ADDRESS", "ADDRESS.LIST/", 0);
                        var buyerAddress2 = TallyUtil.ReadInnerNode(node, "ADDRESS", "ADDRESS.LIST/", 1);
                        var buyerAddress3 = TallyUtil.ReadInnerNode(node, "ADDRESS", "ADDRESS.LIST/", 2);
                        var buyerState = TallyUtil.ReadString(node, "STATENAME");
                        var buyerPostalCode = TallyUtil.ReadString(node, "PARTYPINCODE");
                        var buyerGstin = TallyUtil.ReadString(node, "PARTYGSTIN");
                        var shipToCustomerName = TallyUtil.ReadString(node, "BASICBUYERNAME");
                        var shipToAddress1 = TallyUtil.ReadInnerNode(node, "BASICBUYERADDRESS", "BASICBUYERADDRESS.LIST/", 0);
                        var shipToAddress2 = TallyUtil.ReadInnerNode(node, "BASICBUYERADDRESS", "BASICBUYERADDRESS.LIST/", 1);
                        var shipToAddress3 = TallyUtil.ReadInnerNode(node, "BASICBUYERADDRESS", "BASICBUYERADDRESS.LIST/", 2);
                        var shipToState = TallyUtil.ReadString(node, "CONSIGNEESTATENAME");
                        var shipToGstin = TallyUtil.ReadString(node, "CONSIGNEEGSTIN");
                        var pyamentTerms = TallyUtil.ReadString(node, "BASICDUEDATEOFPYMT");
                        var narration = TallyUtil.ReadString(node, "NARRATION");
                        var partyLedgerName = TallyUtil.ReadString(node, "PARTYLEDGERNAME");
                        var customerId = TallyUtil.ReadString(node, "PARTYLEDGERGUID");

                        _logMessage = string.Format("Reading vouchers. Voucher No - {0}. Transaction Type - {1}. Voucher Type Name - {2}. Voucher Date - {3}. Party Name - {4}. Alter Id - {5}. Original Invoice No - {6}.",
                            salesInvoiceNo, transactionType, voucherType, salesInvoiceDate, partyLedgerName, alterId, originalSalesInvoiceNo);
                        LiveLoggingToNewRelic(companyName, "Sales Invoice Sync", _functionality, _logMessage);


                        // A cancelled voucher only updates an existing invoice. If none is stored
                        // nothing is written, and the stored lines of a found invoice are kept.
                        if (isCancelled)
                        {
                            //Get the sales invoice from the database and udpate the IsCancelled to true
                            var salesInvoice = unitOfWork.SalesInvoice.GetList().Where(p => p.SalesInvoiceId == salesInvoiceId).FirstOrDefault();

                            if (salesInvoice != null)
                            {
                                salesInvoice.ImportedOn = DateTime.Now;
                                // The posting fields are reset (IsPosted false, RetryCount 0,
                                // empty message, fixed PostedOn), so the row reads as unposted
                                // again with IsCancelled set.
                                salesInvoice.IsPosted = false;
                                salesInvoice.RetryCount = Convert.ToDecimal(0);
                                salesInvoice.PostingMessage = "";
                                salesInvoice.IsCancelled = isCancelled;
                                salesInvoice.PostedOn = new DateTime(2000, 1, 1);
                                unitOfWork.SalesInvoice.Update(salesInvoice);

                                _logMessage = string.Format("Sales Invoice Cancelled. Sales Invoice No - {0}. Sales Invoice Date - {1}. Sales Invoice Type - {2}.",
                                    salesInvoice.SalesInvoiceNo, salesInvoice.SalesInvoiceDate, salesInvoice.VoucherType);
                                LiveLoggingToNewRelic(companyName, "Sales Invoice Sync", _functionality, _logMessage);
                            }
                        }
                        else
                        {

                            //To delete sales invoice if SaleInvoice is exist in db and need to updated through xml
                            {
                                // Every stored invoice with this GUID is removed before the new
                                // copy is added. Its item lines go by InvoiceId and its tax lines
                                // by SalesInvoiceId, so no line of the previous copy survives.
                                var existingSalesInvoiceList = unitOfWork.SalesInvoice.GetList()
                                .Where(p => p.SalesInvoiceId == salesInvoiceId)
                                .ToList();

                                foreach (var invoice in existingSalesInvoiceList)
                                {
                                    var itemList = unitOfWork.SalesInvoiceItemLines.GetList()
                                    .Where(p => p.InvoiceId == invoice.SalesInvoiceId).ToList();

                                    foreach (var item in itemList)
                                    {
                                        unitOfWork.SalesInvoiceItemLines.Delete(item.Id);
                                    }
                                    var chargesList = unitOfWork.TaxAndChargesLines.GetList().Where(p => p.SalesInvoiceId == invoice.SalesInvoiceId).ToList();

                                    foreach (var charges in chargesList)
                                    {
                                        unitOfWork.TaxAndChargesLines.Delete(charges.Id);
                                    }
                                    unitOfWork.SalesInvoice.Delete(invoice.Id);
                                }
                            }


                            var salesinvoice = new SalesInvoice();

                            salesinvoice.MasterId = voucherMasterId;
                            salesinvoice.AlterId = alterId;
                            salesinvoice.SalesInvoiceId = salesInvoiceId;
                            salesinvoice.ElmerenOrderId = elmerenOrderId;
                            salesinvoice.TransactionType = transactionType;
                            salesinvoice.OriginalInvoiceNo = originalSalesInvoiceNo;
                            salesinvoice.OriginalInvoiceDate = originalSalesInvoiceDate;

                            salesinvoice.CompanyId = salesInvoiceCompanyId;
                            salesinvoice.VoucherType = voucherType;
                            salesinvoice.SalesInvoiceNo = salesInvoiceNo;
                            salesinvoice.SalesInvoiceDate = salesInvoiceDate;

                            salesinvoice.CustomerId = customerId;
                            salesinvoice.BuyerCustomerName = buyerCustomerName;
                            salesinvoice.BuyerAddress1 = buyerAddress1;
                            salesinvoice.BuyerAddress2 = buyerAddress2;
                            salesinvoice.BuyerAddress3 = buyerAddress3;
                            salesinvoice.BuyerState = buyerState;
                            salesinvoice.BuyerGstin = buyerGstin;
                            salesinvoice.ShipToCustomerName = shipToCustomerName;
                            salesinvoice.ShipToAddress1 = shipToAddress1;
                            salesinvoice.ShipToAddress2 = shipToAddress2;
                            salesinvoice.ShipToAddress3 = shipToAddress3;
                            salesinvoice.ShipToState = shipToState;
                            salesinvoice.ShipToGstin = shipToGstin;

                            salesinvoice.PaymentTerms = pyamentTerms;

                            salesinvoice.Narration = narration;
                            // New invoices start unposted and not deleted, with an empty posting
                            // message.
                            salesinvoice.ImportedOn = DateTime.Now;
                            salesinvoice.IsDeleted = false;

                            salesinvoice.IsPosted = false;
                            salesinvoice.PostedOn = new DateTime(2000, 1, 1);
                            salesinvoice.PostingMessage = "";

                            // The invoice is added before its lines. The check after the line loop
                            // reads it back to decide whether it stays.
                            unitOfWork.SalesInvoice.Add(salesinvoice);

                            _logger.Debug("ImportWorker|" + Session.UserName + "|Sales Invoice No - " + salesInvoiceNo + "Date - " + salesInvoiceDate.ToString() + " from Company - " + companyName + " added to database^");
                            _logger.Debug("ImportWorker|" + Session.UserName + "|" + "^");

                            _logMessage = "Sales Invoice No - " + salesInvoiceNo + "Date - " + salesInvoiceDate.ToString() + " from Company - " + companyName + " added to database";
                            LiveLoggingToNewRelic(companyName, "Sales Invoice Sync", _functionality, _logMessage);

                            //Read the taxes and charges from the sales invoice
                            foreach (XmlNode itemNode in node.SelectNodes("./ALLLEDGERENTRIES.LIST"))
                            {
                                var ledgerName = TallyUtil.ReadString(itemNode, "LEDGERNAME");

                                //Save Items in database
                                foreach (XmlNode subNode in itemNode.SelectNodes("./INVENTORYALLOCATIONS.LIST"))
                                {
                                    // Each INVENTORYALLOCATIONS.LIST becomes one item line,
                                    // labelled with the enclosing ledger entry's name and keyed to
                                    // the invoice by its GUID.
                                    var itemId = TallyUtil.ReadString(subNode, "STOCKITEMGUID");
                                    var itemName = TallyUtil.ReadString(subNode, "STOCKITEMNAME");
                                    string itemHsnCode = TallyUtil.ReadString(subNode, "ITEMHSNCODE");

                                    // An HSN value containing Not Found is stored as an empty
                                    // string.
                                    if (itemHsnCode.Contains("Not Found"))
                                    {
                                        itemHsnCode = "";
                                    }

                                    // Quantity, rate and amount are parsed by TallyUtil helpers;
                                    // the rate stored is the base-currency part of the parsed
                                    // rate.
                                    var qty = TallyUtil.ReadQty(subNode, "ACTUALQTY").Quantity;
                                    var rate = TallyUtil.ReadRate(subNode, "RATE").Rate;
                                    var amount = TallyUtil.ReadAmount(subNode, "AMOUNT").BaseCurrencyAmount;
                                    var baseRate = rate.BaseCurrencyAmount;


                                    var discount = TallyUtil.ReadDecimal(subNode, "DISCOUNT");
                                    var taxrate = TallyUtil.ReadDecimal(subNode, "ITEMGSTRATE");

                                    // Item lines carry the invoice GUID as InvoiceId and the
                                    // company Guid; they are added after the invoice.
                                    var salesinvoiceitemlines = new SalesInvoiceItemLines();
                                    salesinvoiceitemlines.ItemId = itemId;
                                    salesinvoiceitemlines.InvoiceId = salesInvoiceId;
                                    salesinvoiceitemlines.ItemName = itemName;
                                    salesinvoiceitemlines.LedgerName = ledgerName;
                                    salesinvoiceitemlines.Qty = qty;
                                    salesinvoiceitemlines.Rate = baseRate;
                                    salesinvoiceitemlines.Amount = amount;
                                    salesinvoiceitemlines.Discount = discount;
                                    salesinvoiceitemlines.TaxRate = taxrate;
                                    salesinvoiceitemlines.CompanyId = salesInvoiceCompanyId;
                                    salesinvoiceitemlines.IsDeleted = false;
                                    salesinvoiceitemlines.HsnCode = itemHsnCode;

                                    unitOfWork.SalesInvoiceItemLines.Add(salesinvoiceitemlines);

                                    _logger.Debug("ImportWorker|" + Session.UserName + "|Sales Invoice Item " + itemName + " for Sales Invoice - " + salesInvoiceNo + " added to database^");
                                    _logger.Debug("ImportWorker|" + Session.UserName + "|" + "^");

                                    _logMessage = "Sales Invoice Item " + itemName + " Qty - " + qty + " for Sales Invoice - " + salesInvoiceNo + " added to database";
                                    LiveLoggingToNewRelic(companyName, "Sales Invoice Sync", _functionality, _logMessage);
                                }

                                // A plain substring test on the inner XML: any entry whose markup
                                // contains INVENTORYALLOCATIONS.LIST anywhere counts as an item
                                // entry.
                                bool isItemNode = itemNode.InnerXml.Contains("INVENTORYALLOCATIONS.LIST");
                                //Save Taxes and charges in database
                                if (partyLedgerName != ledgerName && isItemNode == false)
                                {
                                    var stockItemName = TallyUtil.ReadString(itemNode, "LEDGERNAME");
                                    // Tax and charge lines come only from entries that are neither
                                    // the party ledger nor item-bearing. An entry naming the party
                                    // ledger is skipped, while a separate tax ledger entry without
                                    // allocations is stored.
                                    var taxType = TallyUtil.ReadString(itemNode, "LEDGERTAXTYPE");
                                    var percentageRate = TallyUtil.ReadDecimal(itemNode, "LEDGERTAXRATE");
                                    // AMOUNT is read from the ledger entry itself, and any sign
                                    // handling is left to ReadAmount.
                                    var amount = TallyUtil.ReadAmount(itemNode, "AMOUNT").BaseCurrencyAmount;

                                    // Tax lines carry the invoice GUID as SalesInvoiceId, the key
                                    // used by the deletions above and by CheckDeletedInvoice.
                                    var taxAndCharges = new TaxAndChargesLines();
                                    taxAndCharges.SalesInvoiceId = salesInvoiceId;
                                    taxAndCharges.LedgerName = ledgerName;
                                    taxAndCharges.TaxType = taxType;
                                    taxAndCharges.PercentageRate = percentageRate;
                                    taxAndCharges.Amount = amount;
                                    taxAndCharges.CompanyId = salesInvoiceCompanyId;
                                    taxAndCharges.IsDeleted = false;
                                    unitOfWork.TaxAndChargesLines.Add(taxAndCharges);

                                    _logger.Debug("ImportWorker|" + Session.UserName + "|Sales Invoice Taxes and Charges: Ledger" + ledgerName + " for Sales Invoice - " + salesInvoiceNo + " added to database^");
                                    _logger.Debug("ImportWorker|" + Session.UserName + "|" + "^");

                                    _logMessage = "Sales Invoice Taxes and Charges: Ledger" + ledgerName + " for Sales Invoice - " + salesInvoiceNo + " Tax type - " + taxType + " added to database";
                                    LiveLoggingToNewRelic(companyName, "Sales Invoice Sync", _functionality, _logMessage);
                                }
                            }

                            //Check whether sales Invoice got added with out ant Items Lines
                            var salesInvoiceWithNoItem = unitOfWork.SalesInvoice.GetList().Where(p => p.SalesInvoiceId == salesInvoiceId).FirstOrDefault();
                            // An invoice with no item line is dropped together with its tax lines,
                            // so an invoice made only of ledger entries is not kept. The check
                            // reads back the rows added above through GetList, by SalesInvoiceId
                            // without the company filter.
                            if (salesInvoiceWithNoItem != null)
                            {
                                var firstItemLine = unitOfWork.SalesInvoiceItemLines.GetList().Where(p => p.InvoiceId == salesInvoiceId).FirstOrDefault();
                                if (firstItemLine == null)
                                {
                                    //SalesInvoice added with no item present.
                                    foreach (var taxAndCharges in unitOfWork.TaxAndChargesLines.GetList().Where(p => p.SalesInvoiceId == salesInvoiceId).ToList())
                                    {
                                        //Delete the chargeLine and TaxLine also
                                        unitOfWork.TaxAndChargesLines.Delete(taxAndCharges.Id);
                                    }

                                    unitOfWork.SalesInvoice.Delete(salesInvoiceWithNoItem.Id);

                                    _logMessage = "Dropping Sales Invoice from databse beacuse no item found in the sales invoice";
                                    LiveLoggingToNewRelic(companyName, "Sales Invoice Sync", _functionality, _logMessage);

                                    _logMessage = string.Format("Sales Invoice No - {0}. Sales Invoice Type - {1}. Sales Invoice Date - {2}. Transaction Type - {3}",
                                        salesInvoiceWithNoItem.SalesInvoiceNo, salesInvoiceWithNoItem.VoucherType, salesInvoiceWithNoItem.SalesInvoiceDate, salesInvoiceWithNoItem.TransactionType);
                                    LiveLoggingToNewRelic(companyName, "Sales Invoice Sync", _functionality, _logMessage);


                                }
                                else
                                {
                                    // Counted only when at least one item line was found for the
                                    // invoice.
                                    totalDataAddded++;
                                }
                            }
                        }

                    }

                    // After a non-default run that received at least one voucher, the stored login
                    // flag is set back to default sync. An empty reply leaves the flag unchanged.
                    if (voucherList.Count > 0)
                    {
                        if (!isDefaultSync)
                        {
                            //Setting IsDefaultSynValue to true
                            SetIsDefaultSyncValue(unitOfWork, true);
                        }
                    }

                    // Receives the same window, including a manual or non-default start date.
                    CheckDeletedInvoice(company, unitOfWork, syncStartDate, syncEndDate);

                    // Based on invoices kept, so a reply of only cancelled vouchers or item-less
                    // invoices reports SyncEndedWithoutData.
                    if (totalDataAddded > 0)
                    {
                        SaveSyncStatusInDb(unitOfWork, syncStatus, SyncStatusCondition.SyncEnded);
                        SendStatusToDataGridViewAndNewRelic(companyName, "Sales Invoice Sync", true, TextMessageHelper.TallyDataSyncWithoutError);
                    }
                    else
                    {
                        SaveSyncStatusInDb(unitOfWork, syncStatus, SyncStatusCondition.SyncEndedWithoutData);
                        SendStatusToDataGridViewAndNewRelic(companyName, "Sales Invoice Sync", true, TextMessageHelper.TallySyncWithoutDataFromTally);
                    }

                    // The synced total in the day status is the same kept-invoice count.
                    var dayStatus = "Success. Total Sales Invoices synced -  " + totalDataAddded + " .Last check time - " + DateTime.Now.ToString(_databaseDateTimeFormat, CultureInfo.InvariantCulture);
                    SaveDayStatusValueInDatabase(unitOfWork, todayStatus, TextMessageHelper.SalesInvoiceSync, dayStatus);

                    _logMessage = "Total Sales Invoice saved in database is - " + totalDataAddded;
                    LiveLoggingToNewRelic(companyName, "Sales Invoice Sync", _functionality, _logMessage);

                    _logMessage = "Sync completed for Sales Invoices ";
                    LiveLoggingToNewRelic(companyName, "Sales Invoice Sync", _functionality, _logMessage);

                    _logger.Info("ImportWorker|" + Session.UserName + "|Sync completed for Sales Invoices" + "^");
                    _logger.Info("ImportWorker|" + Session.UserName + "|" + "^");
                }
            }
            catch (Exception e)
            {
                // The unit of work from the try block is disposed; this one uses the same database
                // type.
                using (var unitOfWork = new UnitOfWork(Session.ConnectionString, Session.TallyServerDatabaseType))
                {
                    _logMessage = "Exception in Sales Invoice sync. Exception is - " + e.Message;
                    LiveLoggingToNewRelic(companyName, "Sales Invoice Sync", _functionality, _logMessage);

                    // SQL logic errors are logged and recorded in the sync status. They are not
                    // rethrown, so the caller goes on with its next module.
                    if (e.Message.Contains("SQL logic error"))
                    {
                        ErrorLogger.LogError(_logger, "Sales Invoice", e.Message + "^");
                        SaveSyncStatusInDb(unitOfWork, GetSyncStatusObject(unitOfWork, TextMessageHelper.SalesInvoices), SyncStatusCondition.TallyError);
                    }
                    else
                    {
                        // Only this branch raises StatusUpdated; a SQL logic error reaches the log
                        // and the SyncStatus row only.
                        SendStatusToDataGridViewAndNewRelic(companyName, "Sales Invoice Sync", false, e.Message);

                        var syncStatus = GetSyncStatusObject(unitOfWork, TextMessageHelper.SalesInvoices);
                        SaveSyncStatusInDb(unitOfWork, syncStatus, SyncStatusCondition.TallyError);

                        var company = unitOfWork.Company.GetList().Where(p => p.CompanyName == companyName).FirstOrDefault();
                        // Company day statuses of any date, as in the try block.
                        var todayStatus = unitOfWork.DayStatus.GetList().Where(p => p.CompanyId == company.Guid);

                        var dayStatus = "Failed. " + e.Message;
                        SaveDayStatusValueInDatabase(unitOfWork, todayStatus, TextMessageHelper.SalesInvoiceSync, dayStatus);

                        _salesInvoiceLogger.Fatal("ImportWorker|" + Session.UserName + "|" + e.Message + "^");
                        _salesInvoiceLogger.Fatal("ImportWorker|" + Session.UserName + "|" + "^");



                        throw;
                    }
                }
            }
         }

        /// <summary>
        /// Flags posted invoices in the date window that the server no longer returns. It repeats
        /// the probes and loads stored invoices of the company that are posted, not deleted and
        /// dated within HelperFunctions.GetStartDate(startDate) to GetEndDate(endDate). It
        /// refetches the window with alter id -1. Each stored invoice whose GUID is absent gets
        /// IsDeleted set and IsPosted cleared, and its item and tax lines are flagged. Error
        /// replies stop it before anything is flagged.
        /// </summary>
        void CheckDeletedInvoice(Company company, UnitOfWork uow, DateTime startDate, DateTime endDate)
        {
            try
            {
                var tally = new TallyConnector(Common.Session.TallyIp, Common.Session.TallyPort);
                List<string> guids = new List<string>();
                // The session flags are set before each check so the UI reflects the latest
                // result, and cleared when the check fails.
                Common.Session.IsTallyOpen = true;
                if (!tally.IsTallyOpen())
                {
                    Common.ErrorLogger.LogError(_logger, "Sales Invoice", "Tally is not open for IP - " + Common.Session.TallyIp + ", PORT - " + Common.Session.TallyPort + "^");
                    Common.Session.IsTallyOpen = false;
                    throw new Exception("Tally is not open for IP - " + Common.Session.TallyIp + ", PORT - " + Common.Session.TallyPort);
                }
                Common.Session.TallyIsEducational = false;
                if (tally.IsTallyEducational())
                {
                    Common.ErrorLogger.LogError(_logger, "Sales Invoice", "Tally is running in education mode for IP - " + Common.Session.TallyIp + ", PORT - " + Common.Session.TallyPort + "^");
                    Common.Session.TallyIsEducational = true;
                    throw new Exception("Tally is running in education mode for IP - " + Common.Session.TallyIp + ", PORT - " + Common.Session.TallyPort);
                }
                Common.Session.IsCompanyOpen = true;
                if (!tally.IsCompanyOpenInTally(company.CompanyName))
                {
                    Common.ErrorLogger.LogError(_logger, "Sales Invoice", "Checking deleted Customers error - Company " + company.CompanyName + " is not open in tally for IP - " + Common.Session.TallyIp + " and PORT - " + Common.Session.TallyPort + "^");
                    Common.Session.IsCompanyOpen = false;
                    throw new Exception("Company " + company.CompanyName + " is not open in tally for IP - " + Common.Session.TallyIp + " and PORT - " + Common.Session.TallyPort);
                }
                // Unposted or already deleted invoices are not considered, so a voucher removed
                // before its invoice was posted stays unflagged here.
                List<SalesInvoice> list = uow.SalesInvoice.GetList().Where(gi => gi.CompanyId == company.Guid && gi.IsPosted == true && gi.IsDeleted == false && (gi.SalesInvoiceDate >= HelperFunctions.GetStartDate(startDate) && gi.SalesInvoiceDate <= HelperFunctions.GetEndDate(endDate))).ToList();
                // Nothing to compare, so the request is skipped.
                if (list.Count == 0)
                {
                    _logger.Debug("ImportWorker|" + Common.Session.UserName + "|No sales invoice found in database for Company: " + company.CompanyName + "^");
                    _logger.Debug("ImportWorker|" + Common.Session.UserName + "|");
                    return;
                }
                // Requested with alter id -1 for the same window and the same field list as the
                // import, although only GUID is read.
                string invoiceXml = tally.GetInvoice(company.CompanyName, "GUID,ALTERID,MASTERID,REMOTEID,DATE,NARRATION,VOUCHERTYPENAME,\r\n            VOUCHERNUMBER,REFERENCE,REFERENCEDATE,PARTYLEDGERNAME,PARTYPINCODE,ISOPTIONAL,ISCANCELLED,\r\n            ISDELETED,EFFECTIVEDATE,ALTEREDON,STATENAME,COUNTRYOFRESIDENCE,PARTYGSTIN,CURRENCYNAME,CONSIGNEEGSTIN,\r\n            BASICSHIPDOCUMENTNO,BASICORDERREF,BASICSHIPVESSELNO,BASICDUEDATEOFPYMT,BASICBASEPARTYNAME,BASICBUYERNAME,\r\n            CONSIGNEEPINNUMBER,CONSIGNEESTATENAME,CONSIGNEECOUNTRYNAME,CONSIGNEEPINCODE,BUYERADDRESSTYPE,BASICBUYERADDRESS.*,\r\n            ADDRESS.*,BILLOFLADINGNO,PARTYADDRESSTYPE,BASICORDERTERMS.LIST,\r\n            PartyLedgerGuid,\r\n            INVOICEORDERLIST.LIST,\r\n            ALLINVENTORYENTRIES.StockItemGuid,\r\n            ALLLEDGERENTRIES.LEDGERNAME,\r\n            ALLLEDGERENTRIES.LedgerMasterID,\r\n            ALLLEDGERENTRIES.ISDEEMEDPOSITIVE,\r\n            ALLLEDGERENTRIES.AMOUNT,\r\n            ALLLEDGERENTRIES.INVENTORYALLOCATIONS.STOCKITEMNAME,\r\n            ALLLEDGERENTRIES.INVENTORYALLOCATIONS.StockItemGuid,\r\n            ALLLEDGERENTRIES.INVENTORYALLOCATIONS.ISDEEMEDPOSITIVE,\r\n            ALLLEDGERENTRIES.INVENTORYALLOCATIONS.ACTUALQTY,\r\n            ALLLEDGERENTRIES.INVENTORYALLOCATIONS.RATE,\r\n            ALLLEDGERENTRIES.INVENTORYALLOCATIONS.AMOUNT,\r\n            ALLLEDGERENTRIES.INVENTORYALLOCATIONS.BATCHALLOCATIONS.*,\r\n            ALLLEDGERENTRIES.INVENTORYALLOCATIONS.DISCOUNT,\r\n            ALLLEDGERENTRIES.LedgerTaxType,ALLLEDGERENTRIES.LedgerTaxRate", startDate, endDate, -1);
                invoiceXml = tally.CleanInvalidXmlChars(invoiceXml);
                // The exact connection-failure text is tested after cleaning. On a match the
                // method returns without flagging, so a lost connection does not mark invoices
                // deleted.
                if (invoiceXml == "<ERROR>Unable to connect to the remote server</ERROR>")
                {
                    _logger.Error("Sync deletion for transactions is stopping due to Tally connectivity error");
                    _logger.Error("");
                    return;
                }
                // Any other ERROR element or an unknown request reply also stops the method, with
                // the reply written to the log.
                if (invoiceXml.Contains("<ERROR>") || invoiceXml.ToLower().Contains("unknown request"))
                {
                    _logger.Error("Response from tally:");
                    _logger.Error(invoiceXml);
                    _logger.Error(" ");
                    _logger.Error("ERROR in connecting with Tally to retrieve transaction list");
                    _logger.Error(" ");
                    return;
                }
                _httpLogger.Trace("Sales Invoice xml -\n" + invoiceXml);
                _httpLogger.Trace("");
                XmlDocument document = new XmlDocument();
                using (TextReader reader = new StringReader(invoiceXml))
                {
                    using (XmlReader xmlReader = new XmlTextReader(reader) { Namespaces = false, XmlResolver = null })
                    {
                        document.Load(xmlReader);
                    }
                }
                // VOUCHER nodes of the reply; only GUID is read from each.
                XmlNodeList xmlNodeList = document.SelectNodes("//BODY//DATA//COLLECTION//VOUCHER");
                _logger.Debug("ImportWorker|" + Common.Session.UserName + "|Received " + xmlNodeList.Count + " invoices^");
                _logger.Debug("ImportWorker|" + Common.Session.UserName + "|^");
                foreach (XmlNode node in xmlNodeList)
                {
                    string text = TallyUtil.ReadString(node, "GUID");
                    guids.Add(text);
                }
                foreach (SalesInvoice invoice in list)
                {
                    // Linear Contains over the GUID list. An invoice missing from the reply is
                    // flagged and unposted.
                    if (!guids.Contains(invoice.SalesInvoiceId))
                    {
                        invoice.IsDeleted = true;
                        // IsPosted false makes the flagged row read as unposted again, alongside
                        // IsDeleted true.
                        invoice.IsPosted = false;
                        _logger.Debug("ImportWorker|" + Common.Session.UserName + "|Sales Invoice No. : " + invoice.SalesInvoiceNo + " is marked deleted as not found in tally for Company: " + company.CompanyName + "^");
                        _logger.Debug("ImportWorker|" + Common.Session.UserName + "|^");
                        // Line rows are flagged rather than deleted, filtered by company and
                        // invoice GUID.
                        foreach (SalesInvoiceItemLines item in uow.SalesInvoiceItemLines.GetList().Where(gj => gj.CompanyId == company.Guid && gj.InvoiceId == invoice.SalesInvoiceId).ToList())
                        {
                            item.IsDeleted = true;
                            uow.SalesInvoiceItemLines.Update(item);
                        }
                        foreach (TaxAndChargesLines chargeLine in uow.TaxAndChargesLines.GetList().Where(gk => gk.CompanyId == company.Guid && gk.SalesInvoiceId == invoice.SalesInvoiceId).ToList())
                        {
                            chargeLine.IsDeleted = true;
                            uow.TaxAndChargesLines.Update(chargeLine);
                        }
                        // The invoice row is updated after its lines.
                        uow.SalesInvoice.Update(invoice);
                    }
                }
            }
            catch (Exception ex)
            {
                if (ex.Message.Contains("SQL logic error"))
                {
                    Common.ErrorLogger.LogError(_logger, "Sales Invoice", ex.Message + "^");
                    // Returns after logging a SQL logic error; any other exception goes to
                    // UpdateSalesInvoice's catch.
                    return;
                }
                throw;
            }
        }

        /// <summary>
        /// Updates Customer Outstanding table with customer outstanding received from tally -
        /// </summary>
        public void UpdateCustomerOutstanding(string companyName)
        {
            // Takes one closing balance per ledger from the outstanding report as of the current
            // moment and keeps one row per customer per day. Same-day rows for the customer are
            // deleted before the new row is added, while rows of earlier days remain.
            try
            {

                _errorCount = 0;
                _logger.Info("ImportWorker|" + Common.Session.UserName + "|Sync started for Customer Outstanding^");
                _logger.Info("ImportWorker|" + Common.Session.UserName + "|^");
                _logMessage = "Sync started for Customer Outstanding";
                LiveLoggingToNewRelic(companyName, "Customer Outstanding Sync", _functionality, _logMessage);
                using (var uow = new UnitOfWork(Common.Session.ConnectionString, OrchidDALBase.ConnectionType.SQLite))
                {
                    Company company = uow.Company.GetList().Where(gl => gl.CompanyName == companyName).FirstOrDefault();
                    var tally = new TallyConnector(Common.Session.TallyIp, Common.Session.TallyPort);

                    // Outstandings SyncStatus row. If it is null, this run has no SyncStatus
                    // reporting, and a probe failure raises _errorCount only through a present
                    // row.
                    SyncStatus syncStatus = GetSyncStatusObject(uow, TextMessageHelper.Outstandings);
                    SaveSyncStatusInDb(uow, syncStatus, SyncStatusCondition.SyncStarting);
                    // Day statuses of the company with no date filter.
                    IEnumerable<DayStatus> dayStatuses = uow.DayStatus.GetList().Where(gn => gn.CompanyId == company.Guid);

                    // The three probes follow the else-if pattern of the customer sync. They write
                    // the TallyOpen, EducationMode and CompanyOpen day statuses and a TallyError
                    // on the Outstandings row; the catch adds no second TallyError.
                    Common.Session.IsTallyOpen = true;
                    if (!tally.IsTallyOpen())
                    {
                        Common.ErrorLogger.LogError(_logger, "Customer Outstanding", "Tally is not open for IP - " + Common.Session.TallyIp + ", PORT - " + Common.Session.TallyPort + "^");
                        Common.Session.IsTallyOpen = false;
                        SaveSyncStatusInDb(uow, syncStatus, SyncStatusCondition.TallyError);
                        _outstanindgsLogger.Fatal("ImportWorker|" + Common.Session.UserName + "|Tally is not open for IP - " + Common.Session.TallyIp + ", PORT - " + Common.Session.TallyPort + "^");
                        _outstanindgsLogger.Fatal("ImportWorker|" + Common.Session.UserName + "|^");
                        var message1 = "Tally is not open for IP - " + Common.Session.TallyIp + ", PORT - " + Common.Session.TallyPort;
                        var message2 = "Failed. Tally is not open for IP - " + Common.Session.TallyIp + ", PORT - " + Common.Session.TallyPort;
                        SaveDayStatusValueInDatabase(uow, dayStatuses, TextMessageHelper.TallyOpen, message2);
                        SendStatusToDataGridViewAndNewRelic(companyName, "Tally Open Check", false, message1);
                        _logMessage = message1;
                        LiveLoggingToNewRelic(companyName, "Customer Outstanding Sync", _functionality, _logMessage);
                        throw new Exception(message1);
                    }
                    else if (Common.Session.IsTallyOpen)
                    {
                        var message2 = "Success. Last check time - " + DateTime.Now.ToString(_databaseDateTimeFormat, CultureInfo.InvariantCulture);
                        SaveDayStatusValueInDatabase(uow, dayStatuses, TextMessageHelper.TallyOpen, message2);
                        _logMessage = message2;
                        LiveLoggingToNewRelic(companyName, "Customer Outstanding Sync", _functionality, _logMessage);
                    }

                    Common.Session.TallyIsEducational = false;
                    if (tally.IsTallyEducational())
                    {
                        Common.ErrorLogger.LogError(_logger, "Customer Outstanding", "Tally is running in education mode for IP - " + Common.Session.TallyIp + ", PORT - " + Common.Session.TallyPort + "^");
                        Common.Session.TallyIsEducational = true;
                        SaveSyncStatusInDb(uow, syncStatus, SyncStatusCondition.TallyError);
                        _outstanindgsLogger.Fatal("ImportWorker|" + Common.Session.UserName + "|Tally is running in education mode for IP - " + Common.Session.TallyIp + ", PORT - " + Common.Session.TallyPort + "^");
                        _outstanindgsLogger.Fatal("ImportWorker|" + Common.Session.UserName + "|^");
                        // Here message1 holds the Failed. text for the day status and message2 the
                        // plain text for the reports, the reverse of the neighbouring branches.
                        var message1 = "Failed. Tally is running in education mode for IP - " + Common.Session.TallyIp + ", PORT - " + Common.Session.TallyPort;
                        var message2 = "Tally is running in education mode for IP - " + Common.Session.TallyIp + ", PORT - " + Common.Session.TallyPort;
                        SendStatusToDataGridViewAndNewRelic(companyName, "Tally License Check", false, message2);
                        SaveDayStatusValueInDatabase(uow, dayStatuses, TextMessageHelper.EducationMode, message1);
                        _logMessage = message2;
                        LiveLoggingToNewRelic(companyName, "Customer Outstanding Sync", _functionality, _logMessage);
                        throw new Exception(message2);
                    }
                    else if (!Common.Session.TallyIsEducational)
                    {
                        var message2 = "Success. Last check time - " + DateTime.Now.ToString(_databaseDateTimeFormat, CultureInfo.InvariantCulture);
                        SaveDayStatusValueInDatabase(uow, dayStatuses, TextMessageHelper.EducationMode, message2);
                        _logMessage = message2;
                        LiveLoggingToNewRelic(companyName, "Customer Outstanding Sync", _functionality, _logMessage);
                    }

                    Common.Session.IsCompanyOpen = true;
                    if (!tally.IsCompanyOpenInTally(companyName))
                    {
                        Common.ErrorLogger.LogError(_logger, "Customer Outstanding", "Company - '" + companyName + "' is not open in tally for IP - " + Common.Session.TallyIp + " and PORT - " + Common.Session.TallyPort + "^");
                        Common.Session.IsCompanyOpen = false;
                        SaveSyncStatusInDb(uow, syncStatus, SyncStatusCondition.TallyError);
                        _outstanindgsLogger.Fatal("ImportWorker|" + Common.Session.UserName + "|Company - '" + companyName + "' is not open in tally for IP - " + Common.Session.TallyIp + ", PORT - " + Common.Session.TallyPort + "^");
                        _outstanindgsLogger.Fatal("ImportWorker|" + Common.Session.UserName + "|^");
                        var message1 = "Company - '" + companyName + "' is not open in tally for IP - " + Common.Session.TallyIp + " and PORT - " + Common.Session.TallyPort;
                        var message2 = "Failed. Company - '" + companyName + "' is not open in tally for IP - " + Common.Session.TallyIp + " and PORT - " + Common.Session.TallyPort;
                        SaveDayStatusValueInDatabase(uow, dayStatuses, TextMessageHelper.CompanyOpen, message2);
                        SendStatusToDataGridViewAndNewRelic(companyName, "Tally Company Open Check", false, message1);
                        _logMessage = message1;
                        LiveLoggingToNewRelic(companyName, "Customer Outstanding Sync", _functionality, _logMessage);
                        throw new Exception("Company - '" + companyName + "' is not open in tally for IP - " + Common.Session.TallyIp + " and PORT - " + Common.Session.TallyPort);
                    }
                    else if (Common.Session.IsCompanyOpen)
                    {
                        var message2 = "Success. Last check time - " + DateTime.Now.ToString(_databaseDateTimeFormat, CultureInfo.InvariantCulture);
                        SaveDayStatusValueInDatabase(uow, dayStatuses, TextMessageHelper.CompanyOpen, message2);
                        _logMessage = message2;
                        LiveLoggingToNewRelic(companyName, "Customer Outstanding Sync", _functionality, _logMessage);
                    }

                    // No alter id is involved; every run requests the report as of this moment.
                    DateTime reportDate = DateTime.Now;
                    _logMessage = "Requesting to Tally for Customer Outstanding XML";
                    LiveLoggingToNewRelic(companyName, "Customer Outstanding Sync", _functionality, _logMessage);
                    Stopwatch stopWatch = new Stopwatch();
                    stopWatch.Start();
                    // The stopwatch covers only this request.
                    string xml = tally.GetCustomerOutstanding(companyName, reportDate);
                    stopWatch.Stop();
                    TimeSpan ts = stopWatch.Elapsed;
                    var timeTaken = $"{ts.Hours:D2} hour : {ts.Minutes:D2} minute : {ts.Seconds:D2} seconds : {ts.Milliseconds:D3} milliseconds";
                    _logger.Info("ImportWorker|" + Common.Session.UserName + "|XML data fetched from tally for customer outstanding. Total time taken : " + timeTaken + "^");
                    _logger.Info("ImportWorker|" + Common.Session.UserName + "|^");

                    xml = tally.CleanInvalidXmlChars(xml);
                    _httpLogger.Trace("Customer Outstanding xml -\n" + xml);
                    _httpLogger.Trace("");

                    _logMessage = "Customer Outstanding XML recived";
                    LiveLoggingToNewRelic(companyName, "Customer Outstanding Sync", _functionality, _logMessage);
                    _logMessage = "XML data fetched from tally for Customer Outstanding. Total time taken : " + timeTaken;
                    LiveLoggingToNewRelic(companyName, "Customer Outstanding Sync", _functionality, _logMessage);
                    _logMessage = "Customer Outstaning XML - ";
                    LiveLoggingToNewRelic(companyName, "Customer Outstanding Sync", _functionality, _logMessage);
                    _logMessage = xml;
                    LiveLoggingToNewRelic(companyName, "Customer Outstanding Sync", _functionality, _logMessage);

                    //First of all parse the xml into  an xmlDocument

                    XmlDocument document = new XmlDocument();
                    using (TextReader reader = new StringReader(xml))
                    {
                        using (XmlReader xmlReader = new XmlTextReader(reader) { Namespaces = false, XmlResolver = null })
                        {
                            document.Load(xmlReader);
                        }
                    }
                    // LEDGER elements at any depth below COLLECTION, one per customer in the
                    // report.
                    XmlNodeList outstandings = document.SelectNodes("//BODY//DATA//COLLECTION//LEDGER");
                    // companyId holds company.Id, while the rows below are keyed by
                    // company.Guid.
                    var companyId = company.Id;

                    _logMessage = "Received " + outstandings.Count + " customer outstanding from Tally";
                    LiveLoggingToNewRelic(companyName, "Customer Outstanding Sync", _functionality, _logMessage);

                    foreach (XmlNode outstanding in outstandings)
                    {
                        // The customer link is LEDGERGUID.
                        var customerId = TallyUtil.ReadString(outstanding, "LEDGERGUID"); ;
                        // Taken per node, so a run crossing midnight dates later rows on the next
                        // day, and their same-day deletion looks at that day.
                        DateTime outstandingDate = DateTime.Now;
                        // BaseCurrencyAmount is a decimal that defaults to 0, so it is never null.
                        decimal closingBalance = TallyUtil.ReadAmount(outstanding, "CLOSINGBALANCE").BaseCurrencyAmount;

                        //If existing record of the given customer id found for today,then clear it
                        foreach (CustomerOutstanding item in uow.CustomerOutstanding.GetList().Where(gp => gp.Timestamp.Date == outstandingDate.Date && gp.CompanyId == company.Guid && gp.CustomerId == customerId))
                        {
                            // Example: a second run on the same day deletes the first run's row
                            // for the customer and adds a fresh one, so the day ends with one row
                            // per customer.
                            uow.CustomerOutstanding.Delete(item.Id);
                        }
                        CustomerOutstanding outstandingobj = new CustomerOutstanding();
                        //Add customer outstanding to the database
                        outstandingobj.Timestamp = outstandingDate;
                        outstandingobj.CompanyId = company.Guid;
                        outstandingobj.CustomerId = customerId;
                        outstandingobj.OutstandingAmount = closingBalance;
                        outstandingobj.ImportedOn = DateTime.Now;
                        // New rows start unposted, with RetryCount 0 and the shared fixed PostedOn
                        // value.
                        outstandingobj.IsPosted = false;
                        outstandingobj.RetryCount = 0;
                        outstandingobj.PostedOn = new DateTime(2000, 01, 01);
                        outstandingobj.PostingMessage = "";

                        // Added after the same-day deletion. Timestamp equals outstandingDate, and
                        // ImportedOn takes a fresh DateTime.Now.
                        uow.CustomerOutstanding.Add(outstandingobj);
                        _logger.Debug("ImportWorker|" + Common.Session.UserName + "|Customer Outstanding for Customer Id - " + customerId + " added to database^");
                        _logger.Debug("ImportWorker|" + Common.Session.UserName + "|^");
                        _logMessage = "Customer Outstanding for Customer Id - " + customerId + " added to database";
                        LiveLoggingToNewRelic(companyName, "Customer Outstanding Sync", _functionality, _logMessage);
                    }

                    // The status follows the number of ledgers received, even if every one carried
                    // a zero balance.
                    if (outstandings.Count > 0)
                    {
                        SaveSyncStatusInDb(uow, syncStatus, SyncStatusCondition.SyncEnded);
                        SendStatusToDataGridViewAndNewRelic(companyName, "Customer Outstanding Sync", true, TextMessageHelper.TallyDataSyncWithoutError);
                    }
                    else
                    {
                        SaveSyncStatusInDb(uow, syncStatus, SyncStatusCondition.SyncEndedWithoutData);
                        SendStatusToDataGridViewAndNewRelic(companyName, "Customer Outstanding Sync", true, TextMessageHelper.TallySyncWithoutDataFromTally);
                    }
                    // The day-status total is the node count.
                    var message3 = "Success. Total Customer Outstandings synced -  " + outstandings.Count + " .Last check time - " + DateTime.Now.ToString(_databaseDateTimeFormat, CultureInfo.InvariantCulture);
                    SaveDayStatusValueInDatabase(uow, dayStatuses, TextMessageHelper.OutStandingSync, message3);
                    _logMessage = "Total Customer Outstanding saved in database is - " + outstandings?.Count;
                    LiveLoggingToNewRelic(companyName, "Item Sync", _functionality, _logMessage);
                    _logMessage = "Sync Completed for Customer Outstanding ";
                    LiveLoggingToNewRelic(companyName, "Customer Outstanding Sync", _functionality, _logMessage);
                }
                _logger.Info("ImportWorker|" + Common.Session.UserName + "|Sync completed for Customer Outstanding^");
                _logger.Info("ImportWorker|" + Common.Session.UserName + "|^");
            }
            catch (Exception ex)
            {
                using (var uow = new UnitOfWork(Common.Session.ConnectionString, OrchidDALBase.ConnectionType.SQLite))
                {
                    _logMessage = "Exception in outstanding sync. Exception is - " + ex.Message;
                    LiveLoggingToNewRelic(companyName, "Customer Outstanding Sync", _functionality, _logMessage);
                    SendStatusToDataGridViewAndNewRelic(companyName, "Customer Outstanding Sync", false, ex.Message);
                    // The status report has already run above, so SQL logic errors still reach
                    // subscribers as failures before being swallowed.
                    if (ex.Message.Contains("SQL logic error"))
                    {
                        Common.ErrorLogger.LogError(_logger, "Customer Outstanding", ex.Message + "^");
                    }
                    else
                    {
                        // Day statuses of any date for the company, as in the try block.
                        Company company = uow.Company.GetList().Where(gm => gm.CompanyName == companyName).FirstOrDefault();
                        IEnumerable<DayStatus> dayStatuses = uow.DayStatus.GetList().Where(gq => gq.CompanyId == company.Guid);
                        var message2 = "Failed. " + ex.Message;
                        SaveDayStatusValueInDatabase(uow, dayStatuses, TextMessageHelper.OutStandingSync, message2);

                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds stock rows for items whose names contain one of the configured strings,
        /// case-insensitively. It lists every stock item. For each match, it requests the item's
        /// batches for the current moment, deletes the item's stored stock rows, and adds one row
        /// with summed quantity and value. CheckDeletedStocks then flags items that returned no
        /// batches. Each matching item costs one request after the master request.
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
                using (var uow = new UnitOfWork(Session.ConnectionString, ConnectionType.SQLite))
                {
                    // The prefix list comes from the setting named by ItemMasterNameString. If
                    // that setting row is absent, productFilterSetting is null and Value throws, which
                    // lands in the catch below.
                    Settings productFilterSetting = uow.Settings.GetList().Where(s => s.Key == TextMessageHelper.ItemMasterNameString).FirstOrDefault();
                    string[] prefixes = null;

                    if(!string.IsNullOrEmpty(productFilterSetting.Value))
                    {
                        string pattern = @"[ ,;]+";
                        // Runs of spaces, commas and semicolons separate the entries, so a setting
                        // of Rod, Pipe;Sheet gives Rod, Pipe and Sheet. An empty value leaves
                        // prefixes null, which means no filter.
                        prefixes = Regex.Split(productFilterSetting.Value, pattern);
                    }

                    var company = uow.Company.GetList().Where(a => a.CompanyName == companyName).FirstOrDefault();
                    var tallyConnector = new TallyConnector(Session.TallyIp, Session.TallyPort);
                    // The Stocks SyncStatus row is marked starting before the probes; only the
                    // probe failures write a TallyError to it.
                    var syncStatus = GetSyncStatusObject(uow, TextMessageHelper.Stocks);
                    SaveSyncStatusInDb(uow, syncStatus, SyncStatusCondition.SyncStarting);
                    // Today's day statuses of the company; deferred and re-evaluated on each use.
                    var dayStatuses = uow.DayStatus.GetList().Where(s => s.CompanyId == company.Guid && s.TimeStamp.Date == DateTime.Today);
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

                    // One timestamp, used for every stock row of this run and as both the from and
                    // to date of every GetStock request.
                    var fetchDate = DateTime.Now;
                    Stopwatch runtime = new Stopwatch();
                    runtime.Start();
                    // Lists every stock item with only NAME, MASTERID and GUID, using alter id -1.
                    var masterString = tallyConnector.GetMasters(companyName, -1, "StockItem", "NAME, MASTERID, GUID");
                    runtime.Stop();
                    TimeSpan ts = runtime.Elapsed;
                    string timeDuration = String.Format("{0:D2} hour : {1:D2} minute : {2:D2} seconds : {3:D3} milliseconds",
                        ts.Hours, ts.Minutes, ts.Seconds, ts.Milliseconds);
                    _logger.Info("ImportWorker|" + Session.UserName + "|XML data fetched from tally for stock. Total time taken : " + timeDuration + "^");
                    _logger.Info("ImportWorker|" + Session.UserName + "|^");
                    // This response is cleaned with the static TallyUtil.CleanInvalidXmlChars; the
                    // per-item replies below use the connector's method.
                    masterString = TallyUtil.CleanInvalidXmlChars(masterString);
                    _httpLogger.Trace(masterString);
                    _httpLogger.Trace("");
                    var xmlDoc = new XmlDocument();

                    using (XmlReader reader = new XmlTextReader(new StringReader(masterString)) { Namespaces = false, XmlResolver = null })
                    {
                        xmlDoc.Load(reader);
                    }

                    _logger.Debug("ImportWorker|" + Session.UserName + "|Loading stock xml^");
                    _logger.Debug("ImportWorker|" + Session.UserName + "|^");
                    var masters = xmlDoc.SelectNodes("//BODY//DATA//COLLECTION//STOCKITEM");
                    var syncedStockRecords = 0;
                    // Masters are visited in reply order. Each one that passes the filters costs
                    // one GetStock request.
                    foreach (XmlNode master in masters)
                    {
                        var itemName = TallyUtil.ReadAttribute(master, "NAME");
                        var masterId = TallyUtil.ReadInt(master, "MASTERID");
                        var guid = TallyUtil.ReadString(master, "GUID");
                        // Nameless masters are skipped before the filter.
                        if (!string.IsNullOrEmpty(itemName))
                        {
                            // prefixes null means every named item is requested.
                            if(prefixes == null || IsProductNameMatched(itemName, prefixes))
                            {
                                _logMessage = "Requesting to Tally for Stock XML";
                                LiveLoggingToNewRelic(companyName, "Stock Sync", _functionality, _logMessage);
                                // One request per matching item, keyed by its MASTERID, for the
                                // single moment in fetchDate.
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

                                // BATCH elements at any depth. Each one is a closing balance line
                                // of the item and is summed below.
                                var stocks = stockXmlDoc.SelectNodes("//BODY//DATA//COLLECTION//BATCH");
                                _logMessage = "Received " + stocks.Count + " stocks from Tally for Item - " + itemName;
                                LiveLoggingToNewRelic(companyName, "Stock Sync", _functionality, _logMessage);
                                _logger.Debug("ImportWorker|" + Session.UserName + "|Received " + stocks.Count + " stocks from Tally for Item - " + itemName + "^");
                                _logger.Debug("ImportWorker|" + Session.UserName + "|^");
                                // Accumulators for this item only; godown ends up holding the
                                // value of the last BATCH node.
                                decimal qty = 0;
                                decimal amt = 0;
                                string itemId = string.Empty;
                                string godown = string.Empty;
                                foreach (XmlNode stock in stocks)
                                {
                                    var stockItemName = TallyUtil.ReadString(stock, "NAME");
                                    var stockQty = TallyUtil.ReadQty(stock, "CLOSINGBALANCE").Quantity;
                                    var stockValue = TallyUtil.ReadAmount(stock, "CLOSINGVALUE").BaseCurrencyAmount;
                                    godown = TallyUtil.ReadString(stock, "GODOWNNAME");
                                    // check if item exists or not
                                    var itemExists = uow.Items.GetList().Where(i => i.ItemId == guid).FirstOrDefault();
                                    // is object is a null test. The item is looked up by the
                                    // master GUID on each batch, without a company filter. An item
                                    // that is not stored contributes nothing and produces no stock
                                    // row.
                                    if (itemExists is object)
                                    {
                                        itemId = itemExists.ItemId;
                                        // delete current itemId
                                        foreach (var itm in uow.Stock.GetList().Where(s => s.ItemId == itemId))
                                        {
                                            // Every stock row with this ItemId, in any company, is
                                            // deleted, and this deletion repeats for each batch of
                                            // the item.
                                            uow.Stock.Delete(itm.Id);
                                        }
                                        // Worked example: batches of 10 units worth 500 and 5
                                        // units worth 250 give Qty 15 and Amount 750, with the
                                        // godown of the second batch.
                                        qty = qty + stockQty;
                                        amt = amt + stockValue;
                                    }
                                }
                                // itemId stays empty when there were no batches or no stored item.
                                // In that case no row is added and any previous stock rows stay
                                // untouched.
                                if(!string.IsNullOrEmpty(itemId))
                                {
                                    // One row per item per run, stamped with fetchDate, with
                                    // ImportedOn set to the write time.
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
                    // Logs the number of stock rows added, not the number of batches.
                    _logger.Debug("ImportWorker|" + Session.UserName + "|Recieved " + syncedStockRecords + " stocks from Tally^");
                    _logger.Debug("ImportWorker|" + Session.UserName + "|^");

                    // The same filter list is passed, so the deletion check covers the same items.
                    CheckDeletedStocks(company, uow, prefixes);

                    // The status follows the count of stock rows added.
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
                using (UnitOfWork uow = new UnitOfWork(Session.ConnectionString, ConnectionType.SQLite))
                {
                    _logMessage = "Exception in stock sync. Exception is - " + ex.Message;
                    LiveLoggingToNewRelic(companyName, "Stock Sync", _functionality, _logMessage);
                    SendStatusToDataGridViewAndNewRelic(companyName, "Stock Sync", false, ex.Message);
                    // SQL logic errors have already been reported as failed through StatusUpdated
                    // above, and are then swallowed.
                    if (ex.Message.Contains("SQL logic error"))
                    {
                        ErrorLogger.LogError(_logger, "Stocks", ex.Message + "^");
                    }
                    else
                    {
                        var company = uow.Company.GetList().Where(a => a.CompanyName == companyName).FirstOrDefault();
                        var dayStatuses = uow.DayStatus.GetList().Where(s => s.CompanyId == company.Guid && s.TimeStamp.Date == DateTime.Today);
                        var status = "Failed. " + ex.Message;
                        SaveDayStatusValueInDatabase(uow, dayStatuses, TextMessageHelper.StockSync, status);
                        throw;
                    }
                }
            }
        }


        /// <summary>
        /// Flags the stock rows of items that now return no batches. After the probes, it returns
        /// early when the company has no stock rows. Otherwise it lists every stock item with alter
        /// id 0 and, for each named item passing the filter, requests today's batches. When none
        /// come back and the item is stored with the same company, MASTERID and GUID, all its stock
        /// rows in the company are set IsDeleted. Items missing from the master list are not
        /// visited.
        /// </summary>
        private void CheckDeletedStocks(Company company, UnitOfWork uow, string[] productNames)
        {
            try
            {
                TallyConnector tallyConnector = new TallyConnector(Session.TallyIp, Session.TallyPort);
                Session.IsTallyOpen = true;
                if (!tallyConnector.IsTallyOpen())
                {
                    ErrorLogger.LogError(_logger, "Stocks", "Tally is not open for IP - " + Session.TallyIp + ", PORT - " + Session.TallyPort + "^");
                    Session.IsTallyOpen = false;
                    throw new Exception("Tally is not open for IP - " + Session.TallyIp + ", PORT - " + Session.TallyPort);
                }
                Session.TallyIsEducational = false;
                if (tallyConnector.IsTallyEducational())
                {
                    ErrorLogger.LogError(ImportController._logger, "Stocks", "Tally is running in education mode for IP - " + Session.TallyIp + ", PORT - " + Session.TallyPort + "^");
                    Session.TallyIsEducational = true;
                    throw new Exception("Tally is running in education mode for IP - " + Session.TallyIp + ", PORT - " + Session.TallyPort);
                }
                Session.IsCompanyOpen = true;
                if (!tallyConnector.IsCompanyOpenInTally(company.CompanyName))
                {
                    ErrorLogger.LogError(_logger, "Stocks", "Checking deleted Stocks error - Company " + company.CompanyName + " is not open in tally for IP - " + Session.TallyIp + " and PORT - " + Session.TallyPort + "^");
                    Session.IsCompanyOpen = false;
                    throw new Exception("Company " + company.CompanyName + " is not open in tally for IP - " + Session.TallyIp + " and PORT - " + Session.TallyPort);
                }
                // DateTime.Now, used as both dates of every batch request in this check.
                DateTime today = DateTime.Now;
                // The whole filtered list is materialised just to test for an empty result.
                if (uow.Stock.GetList().Where(a => a.CompanyId == company.Guid).ToList().Count == 0)
                {
                    ErrorLogger.LogError(_logger, "Stocks", "No stocks found in database for Company: " + company.CompanyName + "^");
                    return;
                }
                // Master list with the item field list and alter id 0; only NAME, MASTERID and
                // GUID are read from it.
                string tallyResponse = tallyConnector.GetMasters(company.CompanyName, 0, "Stock Item", "MASTERID,ALTERID,BASEUNITS,ADDITIONALUNITS,CATEGORY,DENOMINATOR,CONVERSION,MAILINGNAME.LIST,GUID,PARENT,LANGUAGENAME.LIST/NAME.LIST/");
                tallyResponse = tallyConnector.CleanInvalidXmlChars(tallyResponse);
                _httpLogger.Trace("Item xml -\n" + tallyResponse);
                _httpLogger.Trace("");
                XmlDocument xmlDocument = new XmlDocument();
                using (StringReader sreTally = new StringReader(tallyResponse))
                {
                    using (XmlTextReader xtr = new XmlTextReader(sreTally)
                    { Namespaces = false, XmlResolver = null })
                    {
                        xmlDocument.Load(xtr);
                    }
                }
                XmlNodeList stocks = xmlDocument.SelectNodes("//BODY//DATA//COLLECTION//STOCKITEM");
                _logger.Debug("ImportWorker|" + Session.UserName + "|Received " + stocks.Count.ToString() + " items from Tally^");
                _logger.Debug("ImportWorker|" + Session.UserName + "|^");
                foreach (XmlNode stock in stocks)
                {
                    string name = TallyUtil.ReadAttribute(stock, "NAME");
                    int masterId = TallyUtil.ReadInt(stock, "MASTERID");
                    string itemGuid = TallyUtil.ReadString(stock, "GUID");
                    if (name == "TestItemSample")
                    {
                        _logger.Info("TestItemSample");
                    }
                    if (!string.IsNullOrEmpty(name))
                    {
                        // Same filter as UpdateStock: a null list means all items.
                        if (productNames == null || IsProductNameMatched(name, productNames))
                        {
                            // A second batch request per matching item, after the one UpdateStock
                            // already made.
                            string stockResponse = tallyConnector.GetStock(company.CompanyName, today, today, masterId);
                            stockResponse = tallyConnector.CleanInvalidXmlChars(stockResponse);
                            _httpLogger.Trace("Stock xml -\n" + stockResponse);
                            _httpLogger.Trace("");
                            XmlDocument xdStocks = new XmlDocument();
                            using (StringReader sreStocks = new StringReader(stockResponse))
                            {
                                using (XmlTextReader xtrsock = new XmlTextReader(sreStocks)
                                { Namespaces = false, XmlResolver = null })
                                {
                                    xdStocks.Load(xtrsock);
                                }
                            }
                            XmlNodeList xdStocksList = xdStocks.SelectNodes("//BODY//DATA//COLLECTION//BATCH");
                            _logger.Debug("ImportWorker|" + Session.UserName + "|Received " + xdStocksList.Count.ToString() + " stocks from Tally^");
                            _logger.Debug("ImportWorker|" + Session.UserName + "|^");
                            // A match needs company, MASTERID and GUID all equal; an item stored
                            // under another MASTERID is left alone.
                            Items itemExists = uow.Items.GetList().Where(a => a.CompanyId == company.Guid && a.MasterId == masterId && a.ItemId == itemGuid).FirstOrDefault();
                            // If batches are present, the item still has stock and nothing is
                            // flagged. Flagged rows keep their quantities and values.
                            if (xdStocksList.Count == 0 && itemExists != null)
                            {
                                // All stock rows of the item in this company are flagged.
                                foreach (Stock stockRec in uow.Stock.GetList().Where(a => a.CompanyId == company.Guid && a.ItemId == itemExists.ItemId).ToList())
                                {
                                    stockRec.IsDeleted = true;
                                    _logger.Debug("ImportWorker|" + Session.UserName + "|Stock for Item Name : " + name + " is marked deleted as not found in tally for Company: " + company.CompanyName + "^");
                                    _logger.Debug("ImportWorker|" + Session.UserName + "|^");
                                    uow.Stock.Update(stockRec);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                if (ex.Message.Contains("SQL logic error"))
                {
                    ErrorLogger.LogError(_logger, "Stocks", ex.Message + "^");
                }
                else
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// For each customer payment, records the receipt vouchers the server holds on the
        /// payment's ImportedOn date as CustomerPaymentPostingConfirmation rows. Each payment gets
        /// its own unit of work and its own three probes. A failed probe throws, which ends the
        /// loop and stops the remaining payments. A null list is only logged.
        /// </summary>
        public void UpdateReceipt(List<CustomerPayment> customerPayments)
        {
            try
            {
                // An empty list skips the loop and logs only the start and completion entries.
                if (customerPayments == null)
                {
                    _logger.Debug("ImportWorker|" + Session.UserName + "|No Receipt entries found for Customer Payment Confirmation^");
                    _logger.Debug("ImportWorker|" + Session.UserName + "|^");
                }
                else
                {
                    _logger.Debug("ImportWorker|" + Session.UserName + "|Syncing Receipt entries started for Customer Payment Confirmation^");
                    _logger.Debug("ImportWorker|" + Session.UserName + "|^");
                    foreach (CustomerPayment customerPayment in customerPayments)
                    {
                        // A separate unit of work per payment, disposed before the next payment is
                        // handled.
                        using (UnitOfWork uow = new UnitOfWork(Session.ConnectionString, OrchidDALBase.ConnectionType.SQLite))
                        {
                            // The company is matched by comparing its Guid with the payment's
                            // CompanyId as text. A payment whose company is not stored is logged
                            // and skipped, and the remaining payments go on.
                            Company company = uow.Company.GetList().Where(a => a.Guid == customerPayment.CompanyId.ToString()).FirstOrDefault();
                            if (company == null)
                            {
                                ErrorLogger.LogError(_logger, "Receipt", "Company " + customerPayment.CompanyId + " of Customer Payment " + customerPayment.PaymentId + " not found in database^");
                                continue;
                            }
                            // A new connector and probe set per payment, so N payments cost up to
                            // 3N probe calls.
                            TallyConnector tallyConnector = new TallyConnector(Session.TallyIp, Session.TallyPort);
                            Session.IsTallyOpen = true;
                            if (!tallyConnector.IsTallyOpen())
                            {
                                ErrorLogger.LogError(_logger, "Receipt", "Tally is not open for IP - " + Session.TallyIp + ", PORT - " + Session.TallyPort + "^");
                                Session.IsTallyOpen = false;
                                throw new Exception("Tally is not open for IP - " + Session.TallyIp + ", PORT - " + Session.TallyPort);
                            }
                            Session.TallyIsEducational = false;
                            if (tallyConnector.IsTallyEducational())
                            {
                                ErrorLogger.LogError(ImportController._logger, "Receipt", "Tally is running in education mode for IP - " + Session.TallyIp + ", PORT - " + Session.TallyPort + "^");
                                Session.TallyIsEducational = true;
                                throw new Exception("Tally is running in education mode for IP - " + Session.TallyIp + ", PORT - " + Session.TallyPort);
                            }
                            Session.IsCompanyOpen = true;
                            if (!tallyConnector.IsCompanyOpenInTally(company.CompanyName))
                            {
                                ErrorLogger.LogError(_logger, "Receipt", "Company " + company.CompanyName + " is not open in tally for IP - " + Session.TallyIp + " and PORT - " + Session.TallyPort + "^");
                                Session.IsCompanyOpen = false;
                                throw new Exception("Company " + company.CompanyName + " is not open in tally for IP - " + Session.TallyIp + " and PORT - " + Session.TallyPort);
                            }
                            // Both dates are the payment's ImportedOn. The field list covers the
                            // date, number and ISOPTIONAL values read below.
                            string tallyResponse = tallyConnector.GetReceipts(company.CompanyName, customerPayment.ImportedOn, customerPayment.ImportedOn, "GUID,ALTERID,MASTERID,DATE,VOUCHERTYPENAME,\r\n            VOUCHERNUMBER,REFERENCE,REFERENCEDATE,PARTYLEDGERNAME,PARTYPINCODE,ISOPTIONAL,EFFECTIVEDATE");
                            tallyResponse = tallyConnector.CleanInvalidXmlChars(tallyResponse);
                            _httpLogger.Trace("Receipt xml -\n" + tallyResponse);
                            _httpLogger.Trace("");
                            XmlDocument xmlDocument = new XmlDocument();
                            using (StringReader sreTally = new StringReader(tallyResponse))
                            {
                                using (XmlTextReader xtr = new XmlTextReader(sreTally)
                                { Namespaces = false, XmlResolver = null })
                                {
                                    xmlDocument.Load(xtr);
                                }
                            }
                            // VOUCHER elements at any depth; each becomes one confirmation row.
                            XmlNodeList vouchers = xmlDocument.SelectNodes("//BODY//DATA//COLLECTION//VOUCHER");
                            _logger.Debug("ImportWorker|" + Session.UserName + "|Received " + vouchers.Count.ToString() + " receipt invoices from Tally^");
                            _logger.Debug("ImportWorker|" + Session.UserName + "|^");
                            // Every voucher in the reply is recorded against this payment; nothing
                            // in this loop compares the voucher's party with the payment's
                            // customer.
                            foreach (XmlNode voucher in vouchers)
                            {
                                // The voucher date is parsed with the YYYYMMDD pattern string.
                                // Date and number are part of the deletion key below.
                                DateTime voucherDate = TallyUtil.ReadDate(voucher, "DATE", "YYYYMMDD");
                                string voucherNo = TallyUtil.ReadString(voucher, "VOUCHERNUMBER");
                                bool isOptional = TallyUtil.ReadBool(voucher, "ISOPTIONAL");
                                // Earlier confirmations for the same company, payment, customer,
                                // voucher date and number are deleted first, so repeating the run
                                // keeps one row per combination.
                                foreach (CustomerPaymentPostingConfirmation customerPaymentConfirmationRecord in uow.CustomerPaymentPostingConfirmation.GetList().Where(a => a.CompanyId == customerPayment.CompanyId && a.ElmerenPaymentId == customerPayment.PaymentId && a.CustomerId == customerPayment.CustomerId && a.VoucherDate == voucherDate && a.VoucherNo == voucherNo).ToList())
                                {
                                    uow.CustomerPaymentPostingConfirmation.Delete(customerPaymentConfirmationRecord.Id);
                                }
                                // IsSuccess is the inverse of ISOPTIONAL, so an optional voucher
                                // is stored with IsSuccess false. Message copies the payment's
                                // posting message.
                                CustomerPaymentPostingConfirmation newCustomerPaymentConfirmationRecord = new CustomerPaymentPostingConfirmation
                                {
                                    CompanyId = customerPayment.CompanyId,
                                    ElmerenPaymentId = customerPayment.PaymentId,
                                    CustomerId = customerPayment.CustomerId,
                                    CustomerName = customerPayment.CustomerName,
                                    ImportedOn = DateTime.Now,
                                    IsOptional = isOptional,
                                    IsPosted = false,
                                    IsSuccess = !isOptional,
                                    Message = customerPayment.PostingMessage,
                                    PostedOn = new DateTime(2000, 1, 1),
                                    PostingMessage = "",
                                    VoucherDate = voucherDate,
                                    VoucherNo = voucherNo
                                };
                                // RetryCount is not set in the initializer, so this adds one to
                                // the value a new object starts with.
                                newCustomerPaymentConfirmationRecord.RetryCount = newCustomerPaymentConfirmationRecord.RetryCount + 1;
                                uow.CustomerPaymentPostingConfirmation.Add(newCustomerPaymentConfirmationRecord);
                                _logger.Debug("ImportWorker|" + Session.UserName + "|Customer Payment entry added for Customer: " + customerPayment.CustomerName + ", Company : " + company.CompanyName + "^");
                                _logger.Debug("ImportWorker|" + Session.UserName + "|^");
                            }
                        }
                    }
                    _logger.Debug("ImportWorker|" + Session.UserName + "|Syncing Receipt entries completed for Customer Payment Confirmation^");
                    _logger.Debug("ImportWorker|" + Session.UserName + "|^");
                }
            }
            catch (Exception ex)
            {
                if (ex.Message.Contains("SQL logic error"))
                {
                    ErrorLogger.LogError(_logger, "Receipt", ex.Message + "^");
                }
                else
                {
                    throw;
                }
            }
        }

        
        #region Sales Order Status Update

        /// <summary>
        /// Updates OrderStatus and OrderStatusLine rows from sales-order vouchers of the last 90
        /// days. The alter id sent is the highest stored OrderStatus AlterId, or -1 when none
        /// exists. Only vouchers matching a stored CustomerOrder by VoucherGuid with a non-null
        /// OrderId are processed. New ones are added, ones with a changed alter id are updated and
        /// their lines rebuilt, and unchanged ones are skipped.
        /// </summary>
        public void UpdateSalesOrderStatus(string companyName)
        {
            try
            {
                // Window of the last 90 days up to now, both ends carrying the current time of
                // day.
                DateTime fromDate = DateTime.Now.AddDays(-90);
                DateTime toDate = DateTime.Now;

                _logger.Debug("ImportWorker|" + Session.UserName + "|Sync started for SalesOrderStatus^");
                _logger.Debug("ImportWorker|" + Session.UserName + "|^");
                // The database type comes from DataConnector.DataConnector.ConnectionType, not the
                // fixed SQLite value used elsewhere.
                using (UnitOfWork unitOfWork = new UnitOfWork(Session.ConnectionString, DataConnector.DataConnector.ConnectionType))
                {
                    var company = unitOfWork.Company.GetList().Where(x => x.CompanyName == companyName).FirstOrDefault();
                    //Current AlterId in our table
                    var statuses = unitOfWork.OrderStatus.GetList().Where(x => x.CompanyId == company.Guid).ToList();
                    _logger.Debug("ImportWorker|" + Session.UserName + "|Status count in database table - " + statuses.Count() + "^");
                    _logger.Debug("ImportWorker|" + Session.UserName + "|^");

                    // Example: stored statuses with AlterIds 7 and 19 send 19; an empty table
                    // sends -1.
                    int fromAlterId = -1;
                    if (statuses.Count > 0)//Do we have orders
                    {
                        fromAlterId = statuses.Max(x => x.AlterId);
                    }

                    TallyConnector connector = new TallyConnector(Session.TallyIp, Session.TallyPort);
                    Session.IsTallyOpen = true;
                    // Probe failures throw without writing settings, SyncStatus or DayStatus rows.
                    if (!connector.IsTallyOpen())
                    {
                        ErrorLogger.LogError(_logger, "Order Status", "Tally is not open for IP - " + Session.TallyIp + ", PORT - " + Session.TallyPort + "^");
                        Session.IsTallyOpen = false;
                        throw new Exception("Tally is not open for IP - " + Session.TallyIp + ", PORT - " + Session.TallyPort);
                    }
                    Session.TallyIsEducational = false;
                    if (connector.IsTallyEducational())
                    {
                        ErrorLogger.LogError(_logger, "Order Status", "Tally is running in education mode for IP - " + Session.TallyIp + ", PORT - " + Session.TallyPort + "^");
                        Session.TallyIsEducational = true;
                        throw new Exception("Tally is running in education mode for IP - " + Session.TallyIp + ", PORT - " + Session.TallyPort);
                    }
                    Session.IsCompanyOpen = true;
                    if (!connector.IsCompanyOpenInTally(companyName))
                    {
                        ErrorLogger.LogError(_logger, "Order Status", "Company - '" + companyName + "' is not open in tally for IP - " + Session.TallyIp + " and PORT - " + Session.TallyPort + "^");
                        Session.IsCompanyOpen = false;
                        throw new Exception("Company - '" + companyName + "' is not open in tally for IP - " + Session.TallyIp + " and PORT - " + Session.TallyPort);
                    }
                    //1. Call tally here and get the list of orders
                    //2. Check if the orders are already there, if it is there, compare alter id, if alter id is greater means updated
                    //2.1 update order - remove order lines and add new lines
                    //3. if the orders are missing, then create new order, add orders
                    string statusXml = connector.GetOrderStatus(companyName, "NAME,GUID,ALTERID,MASTERID,REMOTEID,PARTYLEDGERNAME,DATE,NARRATION,VOUCHERTYPENAME,\r\n            VOUCHERNUMBER,REFERENCE,REFERENCEDATE,ISOPTIONAL,ISCANCELLED,ISDELETED,STOCKITEMNAME,AMOUNT, ACTUALQTY,BILLEDQTY,RATE, \r\n            ACTUALQTY,BILLEDQTY,ORDERDUEDATE,\r\n            ALLINVENTORYENTRIES.StockItemGuid,\r\n            ALLLEDGERENTRIES.LEDGERNAME,\r\n            ALLLEDGERENTRIES.LedgerMasterID,\r\n            ALLLEDGERENTRIES.ISDEEMEDPOSITIVE,\r\n            ALLLEDGERENTRIES.AMOUNT,\r\n            ALLLEDGERENTRIES.INVENTORYALLOCATIONS.STOCKITEMNAME,\r\n            ALLLEDGERENTRIES.INVENTORYALLOCATIONS.StockItemGuid,\r\n            ALLINVENTORYENTRIESLIST.*,ALLINVENTORYENTRIESLIST.BATCHALLOCATIONS.*,ORDERNO,STOCKITEMNAME,BASEUNITS,REMOTEGUID,\r\n            ORDERPRECLOSUREDATE,ORDERCLOSUREREASON,ORDERPRECLOSUREQTY", fromDate, toDate, fromAlterId);
                    statusXml = connector.CleanInvalidXmlChars(statusXml);
                    _httpLogger.Trace("Order Status xml -\n" + statusXml);
                    _httpLogger.Trace("");

                    XmlDocument xmlDoc = new XmlDocument();
                    using (StringReader sReader = new StringReader(statusXml))
                    {
                        // Namespaces and XmlResolver are set on the reader before the using
                        // statement takes ownership of it, so the configured reader is disposed
                        // after loading.
                        XmlTextReader xReader = new XmlTextReader(sReader);
                        xReader.Namespaces = false;
                        xReader.XmlResolver = null;
                        using (XmlTextReader xTextReader = xReader)
                        {
                            xmlDoc.Load(xTextReader);
                        }
                    }

                    XmlNodeList nodeList = xmlDoc.SelectNodes("//BODY//DATA//COLLECTION//VOUCHER");
                    _logger.Debug("ImportWorker|" + Session.UserName + "|Received " + nodeList.Count + " Orders from Tally^");
                    _logger.Debug("ImportWorker|" + Session.UserName + "|^");
                    foreach (XmlNode node in nodeList)
                    {
                        //1. Check if it available
                        //2. Compare Altered Id.
                        //3. If altered is same, do nothing
                        //4. If different, do update with all the lines
                        //5. If not there, Add the Alter Id and Order lines in OrderStatus and OrderLines
                        int alterId = TallyUtil.ReadInt(node, "ALTERID");//altered id;
                        string voucherGuid = TallyUtil.ReadString(node, "GUID");
                        // OrderId and ElmerenOrderId both take the REFERENCE value.
                        string orderId = TallyUtil.ReadString(node, "REFERENCE");
                        string elmerenOrderId = TallyUtil.ReadString(node, "REFERENCE");
                        bool isCancelled = TallyUtil.ReadBool(node, "ISCANCELLED");
                        bool isDeleted = TallyUtil.ReadBool(node, "ISDELETED");

                        // Looked up by VoucherGuid alone, without a company filter; a voucher with
                        // no matching customer order is only logged.
                        var customerOrder = unitOfWork.CustomerOrder.GetList().Where(cor => cor.VoucherGuid == voucherGuid).FirstOrDefault();
                        if (customerOrder != null)
                        {
                            // Status lines are keyed by OrderId, so a customer order without one
                            // is skipped.
                            if (customerOrder.OrderId == null)
                            {
                                _logger.Debug("ImportWorker|" + Session.UserName + "|Order Status cannot proceed. No Order found in Database^");
                                continue;
                            }
                            // OrderStatus is also matched by VoucherGuid; the three branches below
                            // add, update or skip.
                            var orderStatus = unitOfWork.OrderStatus.GetList().Where(or => or.VoucherGuid == voucherGuid).FirstOrDefault();
                            //We need to sync
                            if (orderStatus == null)//if cannot find it, add it
                            {
                                // New status rows start unposted and modified, with RetryCount 0.
                                orderStatus = new OrderStatus();
                                orderStatus.AlterId = alterId;
                                orderStatus.VoucherGuid = voucherGuid;
                                orderStatus.OrderId = orderId;
                                orderStatus.ElmerenOrderId = elmerenOrderId;
                                orderStatus.CompanyId = company.Guid;
                                orderStatus.IsPosted = false;
                                orderStatus.IsDeleted = isDeleted;
                                // PostedOn is left at default(DateTime), unlike the fixed value
                                // other rows in this class receive.
                                orderStatus.PostedOn = default(DateTime);
                                orderStatus.IsModified = true;
                                orderStatus.IsCancelled = isCancelled;
                                orderStatus.PostingMessage = "";
                                orderStatus.RetryCount = 0;

                                unitOfWork.OrderStatus.Add(orderStatus);

                            }
                            else if (alterId != orderStatus.AlterId)
                            {
                                // An alter id that differs in either direction counts as a change.
                                orderStatus.AlterId = alterId;
                                orderStatus.VoucherGuid = voucherGuid;
                                orderStatus.OrderId = orderId;
                                orderStatus.ElmerenOrderId = elmerenOrderId;
                                orderStatus.CompanyId = company.Guid;
                                orderStatus.IsPosted = false;
                                orderStatus.IsDeleted = isDeleted;
                                orderStatus.PostedOn = default(DateTime);
                                orderStatus.IsModified = true;
                                orderStatus.IsCancelled = isCancelled;
                                orderStatus.PostingMessage = "";
                                orderStatus.RetryCount = 0;

                                unitOfWork.OrderStatus.Update(orderStatus);

                                // Old lines are found by OrderStatusId equal to the order's
                                // OrderId, the same key the new lines are written with.
                                foreach (var orderStatusLine in unitOfWork.OrderStatusLine.GetList().Where(orl => orl.OrderStatusId == orderStatus.OrderId))
                                {
                                    unitOfWork.OrderStatusLine.Delete(orderStatusLine.Id);
                                }

                            }
                            else
                            {
                                // The alter id is unchanged, so the stored lines stay as they are.
                                continue;
                            }
                            // Relative path, so only the direct ALLINVENTORYENTRIES.LIST children
                            // of the voucher are read.
                            foreach (XmlNode subNode in node.SelectNodes("ALLINVENTORYENTRIES.LIST"))
                            {
                                string itemName = TallyUtil.ReadString(subNode, "STOCKITEMNAME");
                                string itemId = TallyUtil.ReadString(subNode, "STOCKITEMGUID");
                                TallyQuantity tq = TallyUtil.ReadQty(subNode, "ACTUALQTY");
                                // The unit of measure is taken from the item entry's ACTUALQTY and
                                // applied to each batch line; the batch quantities come from the
                                // batches.
                                string uom = tq.UOM;

                                // One status line is written per batch allocation, each with the
                                // quantity of its batch. An item entry with no batch allocations
                                // writes no line at all.
                                foreach (XmlNode batchNode in subNode.SelectNodes("./BATCHALLOCATIONS.LIST"))
                                {
                                    DateTime shortClosedDate = new DateTime(2000, 01, 01);
                                    OrderStatusLine orderStatusLine = new OrderStatusLine();
                                    // Lines are written only for items stored locally, matched by
                                    // GUID without a company filter.
                                    if (unitOfWork.Items.GetList().Where(li => li.ItemId == itemId).FirstOrDefault() != null)
                                    {
                                        orderStatusLine.ItemName = itemName;
                                        orderStatusLine.ItemId = itemId;
                                        orderStatusLine.OrderStatusId = orderStatus.OrderId;
                                        // Each batch line takes its own ACTUALQTY.
                                        orderStatusLine.Qty = TallyUtil.ReadQty(batchNode, "ACTUALQTY").Quantity;
                                        orderStatusLine.UnitOfMeasure = uom;
                                        orderStatusLine.ShortCloseDate = shortClosedDate;

                                        // A present closure date is cut by position: characters
                                        // 1-4 give the year, 5-6 the month and 7-8 the day. A
                                        // shorter string throws ArgumentOutOfRangeException and
                                        // non-digits throw FormatException, both of which the
                                        // catch rethrows.
                                        if (!string.IsNullOrEmpty(TallyUtil.ReadString(batchNode, "ORDERPRECLOSUREDATE")))
                                        {
                                            string sdate = TallyUtil.ReadString(batchNode, "ORDERPRECLOSUREDATE");
                                            shortClosedDate = new DateTime(int.Parse(sdate.Substring(0, 4)), int.Parse(sdate.Substring(4, 2)), int.Parse(sdate.Substring(6, 2)));
                                            orderStatusLine.ShortCloseDate = shortClosedDate;
                                        }
                                        string shortCloseReason = TallyUtil.ReadString(batchNode, "ORDERCLOSUREREASON ");
                                        // The short-close quantity is parsed like the other
                                        // quantities, and only its numeric part is kept.
                                        decimal shortCloseQty = TallyUtil.ReadQty(batchNode, "ORDERPRECLOSUREQTY").Quantity;

                                        orderStatusLine.ShortCloseQty = shortCloseQty;
                                        orderStatusLine.ShortCloseReason = shortCloseReason;

                                        unitOfWork.OrderStatusLine.Add(orderStatusLine);
                                    }
                                }
                            }


                        }
                        else
                        {
                            _logger.Debug("ImportWorker|" + Session.UserName + "|Order Status cannot proceed, because there is no Customer Order^");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                if (ex.Message.Contains("SQL logic error"))
                {
                    ErrorLogger.LogError(_logger, "Order Status", ex.Message + "^");
                }
                else
                {
                    throw;
                }
            }
        }
        #endregion

        /// <summary>
        /// NLog loggers looked up by name. AppLog takes general entries, HttpLog raw XML, and one
        /// logger per module takes the fatal probe failures.
        /// </summary>
        private static Logger _logger = LogManager.GetLogger("AppLog");
        private static Logger _httpLogger = LogManager.GetLogger("HttpLog");
        private static Logger _outstanindgsLogger = LogManager.GetLogger("OutstandingLog");        
        private static Logger _skuLogger = LogManager.GetLogger("SKULog");
        private static Logger _stocksLogger = LogManager.GetLogger("StockLog");
        private static Logger _salesInvoiceLogger = LogManager.GetLogger("SalesInvoiceLog");
        /// <summary>
        /// Twelve-hour clock format: with the invariant culture, a time of 14:05:09 renders as
        /// 02:05:09 PM after the year-month-day part.
        /// </summary>
        private static string _databaseDateTimeFormat = "yyyy-MM-dd hh:mm:ss tt";
        /// <summary>
        /// Shared by every method of the instance. Each value is copied into a posted entry right
        /// after it is set.
        /// </summary>
        private string _logMessage = string.Empty;

        /// <summary>
        /// Functionality label sent with every live log entry.
        /// </summary>
        private string _functionality = "Import Controller";

        /// <summary>
        /// Records posted customer orders of the last 30 days that the server no longer holds as
        /// deleted OrderStatus rows. A statistics request first compares the server's sales-order
        /// count with the stored count and stops when they match. Otherwise each day is fetched
        /// separately. Each posted order of that day whose Sales Order-&lt;OrderId&gt; key is
        /// missing from the REMOTEGUID values gets a deleted OrderStatus with AlterId -1, unless a
        /// deleted status for that order already exists.
        /// </summary>
        public void UpdateDeletedSalesOrders(string companyName)
        {
            try
            {
                // Whole dates: the window runs from the start of the day 30 days ago to the start
                // of today, 31 days counting both ends.
                DateTime endDate = DateTime.Now.Date;
                DateTime startDate = DateTime.Now.AddDays(-30).Date;

                _logger.Debug("ImportWorker|" + Session.UserName + "|Sync started for SalesOrderStatus^");
                _logger.Debug("ImportWorker|" + Session.UserName + "|^");

                using (var uow = new UnitOfWork(Session.ConnectionString, ConnectionType.SQLite))
                {
                    var company = uow.Company.GetList().Where(x => x.CompanyName == companyName).FirstOrDefault();
                    // Posted orders from the start date on, with no upper bound, counted against
                    // the server statistic.
                    var allOrdersFromDb = uow.CustomerOrder.GetList().Where(x => x.TallyCompanyId == company.Guid && x.OrderDate >= startDate && x.IsPosted == true).ToList();

                    _logger.Debug("ImportWorker|" + Session.UserName + "|Order count in database table - " + allOrdersFromDb.Count() + "^");
                    _logger.Debug("ImportWorker|" + Session.UserName + "|^");

                    var tallyConnector = new TallyConnector(Session.TallyIp, Session.TallyPort);
                    
                    Session.IsTallyOpen = true;
                    // The same three probes, with each result kept in a local before it is tested.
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

                    // Voucher statistics for the Sales Order type across the window; only STATVAL
                    // of the single VOUCHERTYPE node is read.
                    var tallyResponse = tallyConnector.GetVoucherStatistics(companyName, startDate, endDate, "Sales Order");
                    _logger.Debug("ImportWorker|" + Session.UserName + "|Getting Sales Order Voucher Statitcs^");
                    _logger.Debug("ImportWorker|"+Session.UserName + "|^");
                    // Compared before cleaning; the exact connection-failure text ends the method
                    // without recording anything.
                    if (tallyResponse == "<ERROR>Unable to connect to the remote server</ERROR>")
                    {
                        _logger.Error("ImportWorker|" + Session.UserName + "|Sync deletion for transactions is stopping due to Tally connectivity error^");
                        _logger.Error("");
                        ErrorLogger.LogError(_logger, "Sales Order", "Sync deletion for transactions is stopping due to Tally connectivity error^");
                        return;
                    }

                    tallyResponse = tallyConnector.CleanInvalidXmlChars(tallyResponse);

                    _logger.Debug("ImportWorker|" + Session.UserName + "|Reading Sales Order Voucher Statitcs^");
                    _logger.Debug("ImportWorker|" + Session.UserName + "|^");

                    _httpLogger.Trace("Order Status xml -\n" + tallyResponse);
                    _httpLogger.Trace("");

                    var xmlDocument = new XmlDocument();
                    using (var stringReader = new StringReader(tallyResponse))
                    using (var xmlTextReader = new XmlTextReader(stringReader) { Namespaces = false, XmlResolver = null })
                        xmlDocument.Load(xmlTextReader);

                    var nodes = xmlDocument.SelectNodes("//BODY//DATA//COLLECTION//VOUCHERTYPE");
                    _logger.Debug("ImportWorker|" + Session.UserName + "|Received " + nodes.Count + " Orders from Tally^");
                    _logger.Debug("ImportWorker|" + Session.UserName + "|^");
                    // Anything other than exactly one VOUCHERTYPE node, zero included, ends the
                    // method without changes.
                    if (nodes.Count != 1)
                    {
                        _logger.Debug("ImportWorker|" + Session.UserName + "|Order XML list count cannot be greater than 1^");
                        _logger.Debug("ImportWorker|" + Session.UserName + "|^");
                        return;
                    }

                    // STATVAL is read as an integer from that single node.
                    var statval = TallyUtil.ReadInt(nodes[0], "STATVAL");
                    // Equal counts are taken to mean no order is missing, so the per-day requests
                    // are skipped. For example, 42 stored orders and a STATVAL of 42 return here.
                    if (allOrdersFromDb.Count == statval)
                    {
                        _logger.Debug("ImportWorker|" + Session.UserName + "|Order List in Database and Order List from are matched^");
                        _logger.Debug("ImportWorker|" + Session.UserName + "|^");
                        return;
                    }

                    XmlNodeList xmlNodeList;
                    // The bound is recomputed on each pass but stays 31 for whole dates 30 days
                    // apart, giving one request per day from startDate to endDate.
                    for (int j = 0; j < (endDate.Subtract(startDate).TotalDays + 1); j++)
                    {
                        DateTime currentDate = startDate.AddDays(j);

                        // Alter id -1 is sent for each daily request.
                        int counterFrom = -1;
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
                        // Any error reply stops the whole method, so later days are not checked;
                        // additions made for earlier days are not undone here.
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

                        // Posted orders dated exactly on this day.
                        List<CustomerOrder> customerOrders = uow.CustomerOrder.GetList().Where(x => x.TallyCompanyId == company.Guid && x.OrderDate.Date == currentDate.Date && x.IsPosted == true).ToList();
                        
                        // Each VOUCHER must carry a REMOTEGUID child. Otherwise SelectSingleNode
                        // returns null, reading InnerText throws NullReferenceException, and the
                        // catch rethrows it.
                        List<string> allRemoteIds = xmlNodeList.Cast<XmlElement>().Select(x => x.SelectSingleNode("REMOTEGUID").InnerText.Trim()).ToList();
                        
                        foreach (CustomerOrder customerOrder in customerOrders)
                        {
                            // Example: OrderId 1234 counts as present only if some trimmed
                            // REMOTEGUID equals Sales Order-1234.
                            bool isPresent = allRemoteIds.Contains("Sales Order-" + customerOrder.OrderId);
                            if (!isPresent)
                            {
                                // The lookup ignores the company and matches any deleted status
                                // with this OrderId, so a repeat run does not add a second one.
                                var existingOrderStatus = uow.OrderStatus.GetList()
                                    .Where(x => x.IsDeleted == true && x.OrderId == customerOrder.OrderId).FirstOrDefault();
                                if (existingOrderStatus == null)
                                {
                                    // AlterId -1, IsModified false, no voucher GUID and PostedOn
                                    // set to now, while IsPosted stays false.
                                    var deletedOrderStatus = new OrderStatus()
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

                                    uow.OrderStatus.Add(deletedOrderStatus);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // SQL logic errors are logged and the method returns; any other exception
                // propagates.
                if (ex.Message.Contains("SQL logic error"))
                {
                    ErrorLogger.LogError(_logger, "Receipt", ex.Message + "^");
                    return;

                }
                throw;
            }
        }

        /// <summary>
        /// Case-insensitive substring match using ToLower in the current culture, returning on the
        /// first hit. Example: Steel Rod 10mm matches the list rod, pipe. An empty list matches
        /// nothing, and a null list throws, which both callers avoid by testing for null first.
        /// </summary>
        static bool IsProductNameMatched(string stockItemName, string[] productNames)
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

        /// <summary>
        /// Returns the first SyncStatus row whose LedgerKey equals the module key, or null when
        /// none exists.
        /// </summary>
        private SyncStatus GetSyncStatusObject(UnitOfWork uow, string ledgerKey)
        {
            return uow.SyncStatus.GetList().Where(x => x.LedgerKey == ledgerKey).FirstOrDefault();
        }

        /// <summary>
        /// Maps a condition to the row's LedgerValue text and error status, then updates the row.
        /// With a null row every branch does nothing, and a TallyError on a null row leaves
        /// _errorCount unchanged.
        /// </summary>
        private void SaveSyncStatusInDb(UnitOfWork uow, SyncStatus syncStatus, SyncStatusCondition syncStatusCondition)
        {
            switch (syncStatusCondition)
            {
                // Progress text with an empty error status, written before the probes.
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
                        // Worked example: the first TallyError of a run stores 1 with
                        // SingularErrorText and the second stores 2 with PluralErrorText, because
                        // _errorCount is reset only at the start of a sync method.
                        _errorCount++;
                        syncStatus.LedgerValue = TextMessageHelper.TallyDataSyncWithError;

                        if (_errorCount > 1)
                            syncStatus.LedgerErrorStatus = _errorCount.ToString() + TextMessageHelper.PluralErrorText;
                        else
                            syncStatus.LedgerErrorStatus = _errorCount.ToString() + TextMessageHelper.SingularErrorText;

                        uow.SyncStatus.Update(syncStatus);
                    }
                    break;
                // SyncEnded and SyncEndedWithoutData clear the error status but leave _errorCount
                // as it is.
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
                // Any other value writes nothing.
                default:
                    break;
            }
        }

        /// <summary>
        /// Sets the flag on the first Login row. With no Login row, login is null and the
        /// assignment throws NullReferenceException.
        /// </summary>
        private void SetIsDefaultSyncValue(UnitOfWork uow, bool isDefaultSync)
        {
            var login = uow.Login.GetList().FirstOrDefault();
            login.IsDefaultSync = isDefaultSync;
            uow.Login.Update(login);
        }

        /// <summary>
        /// Fixed start date for non-default sales invoice syncs, used in place of the 60-day window
        /// start.
        /// </summary>
        private DateTime ReturnOldDateTime()
        {
            return new DateTime(2022, 6, 1);
        }

        #endregion

        /// <summary>
        /// Upsert of one settings value. A null row means none was found, so a new row with the key
        /// is added; otherwise the passed row is updated in place. The caller supplies the row it
        /// read earlier, and the key is not looked up again here.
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
        /// Updates the row of the given status type; it never adds one, so a company without
        /// matching rows gets no status. Failure texts, recognised by Failed. or Not Configured,
        /// are written only into a row whose Message is empty and reset SuccessCount to 0. Any
        /// other text overwrites the message and adds one to SuccessCount.
        /// </summary>
        private static void SaveDayStatusValueInDatabase(UnitOfWork uow, IEnumerable<DayStatus> dayStatuses, string statusType, string message)
        {
            // The deferred filter is enumerated twice, once to count and once to search.
            if (dayStatuses.Count() > 0)
            {
                // Only the first row of this status type is used.
                var syncDayStatus = dayStatuses.Where(x => x.StatusType == statusType).FirstOrDefault();

                if (syncDayStatus != null)
                {
                    // Example: a row holding a success text with SuccessCount 3 ignores a Failed.
                    // message and becomes 4 on the next success. A row with an empty message takes
                    // the failure, with SuccessCount 0.
                    if (message.Contains("Failed. ") || message.Contains("Not Configured"))
                    {
                        if (string.IsNullOrEmpty(syncDayStatus.Message))
                        {
                            syncDayStatus.Message = message;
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

        /// <summary>
        /// Reports one step. It builds a ManualSyncStatusEventArg with the current time and the
        /// success flag as text, posts it in the background, then raises StatusUpdated on the
        /// calling thread.
        /// </summary>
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

            // The catch covers only scheduling the task. An exception thrown by the post itself
            // stays on the returned Task, which is not awaited.
            try
            {
                Task.Run(() => ApiHelper.PostManualSyncStausToNewRelic(updateStatusEventArg));
            }
            catch (Exception ex)
            {
                _logger.Fatal(ex);
                _logger.Fatal("");
            }

            // Subscribers are notified whether or not the background post succeeds.
            OnStatusUpdated(updateStatusEventArg);
        }

        /// <summary>
        /// Builds a live log entry with the session user and the given texts, and posts it on a
        /// background task without waiting. The message is copied into the entry at once, so later
        /// changes to _logMessage do not reach it.
        /// </summary>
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
                // As in SendStatusToDataGridViewAndNewRelic, only failures to start the task reach
                // the catch.
                Task.Run(() => ApiHelper.PostLiveLogEntriesToNewRelic(newRelicDataPostingHelper));
            }
            catch (Exception ex)
            {
                _logger.Fatal(ex);
                _logger.Fatal("");
            }
        }

        /// <summary>
        /// Outcome passed to SaveSyncStatusInDb. SyncStarting writes the progress text and clears
        /// the error status. TallyError writes the error text with the run's error count. SyncEnded
        /// and SyncEndedWithoutData write the two final texts and clear the error status.
        /// </summary>
        private enum SyncStatusCondition
        {
            SyncStarting = 0,
            SyncEnded = 1,
            TallyError = 2,
            SyncEndedWithoutData = 3
        }
    }
}
