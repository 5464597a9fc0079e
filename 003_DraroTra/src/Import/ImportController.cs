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

namespace DraroTra.Import
{
    public partial class ImportController
    {
        #region Public Variables
        public event EventHandler<ManualSyncStatusEventArg> StatusUpdated;
        #endregion

        #region Private Variables
        private int _errorCount;
        #endregion

        #region Protected Event Methods
        protected virtual void OnStatusUpdated(ManualSyncStatusEventArg e)
        {
            // Copying the delegate to a local first means a handler unsubscribed on another thread
            // between the null check and the call cannot cause a null reference.
            EventHandler<ManualSyncStatusEventArg> handler = StatusUpdated;
            handler?.Invoke(this, e);
        }
        #endregion
        public void UpdateItems(string companyName, string[] productNames, bool isDefaultSync = true, bool isResyncMaster = false)
        {
            try
            {
                // The error count is reset at the start of each run.
                _errorCount = 0;
                _logger.Info("ImportWorker|" + Session.UserName + "|Sync started for Items^");
                _logger.Info("ImportWorker|" + Session.UserName + "|^");
                _logMessage = "Sync started for Items";
                LiveLoggingToNewRelic(companyName, "Item Sync", _functionality, _logMessage);

                using (var unitOfWork = new UnitOfWork(Session.ConnectionString, ConnectionType.SQLite))
                {
                    // FirstOrDefault returns null when no company has this exact name, and the
                    // company's Id is used by the queries below.
                    var company = unitOfWork.Company.GetList().Where(x => x.CompanyName == companyName)
                       .FirstOrDefault();
                    Settings processedForItemSync = unitOfWork.Settings.GetList().Where(x => x.Key == TextMessageHelper.Process_Item_Status)
                                                .FirstOrDefault();
                    Settings processedTimeForItemSync = unitOfWork.Settings.GetList().Where(x => x.Key == TextMessageHelper.Process_Item_Time)
                                                        .FirstOrDefault();
                    var items = new List<Items>();

                    // The sync status is created and marked as starting before any Tally check, so
                    // each failure path below can move it to TallyError.
                    PriroLio.Models.SyncStatus syncStatus = GetSyncStatusObject(unitOfWork, TextMessageHelper.Skus);
                    SaveSyncStatusInDb(unitOfWork, syncStatus, SyncStatusCondition.SyncStarting);

                    var dayStatusOfTallyOpen = unitOfWork.DayStatus.GetList().Where(e => e.CompanyId == company.Id);

                    // A null productNames selects every non-deleted item of the company. Otherwise
                    // only rows whose name matches exactly are taken. A name repeated in
                    // productNames adds its rows again, which raises the count logged below but
                    // not the maximum AlterId.
                    if (productNames == null)
                    {
                        items = unitOfWork.Items.GetList().Where(e => e.CompanyId == company.Id && e.IsDeleted == false).ToList();
                    }
                    else
                    {
                        foreach (string item in productNames)
                        {
                            foreach (var itm in unitOfWork.Items.GetList().Where(e => e.CompanyId == company.Id && e.IsDeleted == false && e.ItemName == item).ToList())
                                items.Add(itm);
                        }
                    }

                    _logger.Debug("ImportWorker|" + Session.UserName + "|Number of Items from database table - " + items.Count() + "^");
                    _logger.Debug("ImportWorker|" + Session.UserName + "|^");
                    _logMessage = "Number of Items from database table - " + items.Count();
                    LiveLoggingToNewRelic(companyName, "Item Sync", _functionality, _logMessage);

                    var t = new TallyConnector(Session.TallyIp, Session.TallyPort);

                    // The flag is set before the check and cleared only on failure. A failure
                    // throws, so the block at 108 runs only when Tally answered.
                    Session.IsTallyOpen = true;
                    if (!t.IsTallyOpen())
                    {
                        ErrorLogger.LogError(_logger, "Items", "Tally is not open for IP - " + Session.TallyIp + ", PORT - " + Session.TallyPort + "^");
                        Session.IsTallyOpen = false;

                        SaveValueInSettingsDb(unitOfWork, processedForItemSync, TextMessageHelper.Process_Item_Status, "False");

                        SaveSyncStatusInDb(unitOfWork, syncStatus, SyncStatusCondition.TallyError);

                        var status = "Failed. Tally is not open for IP - " + Session.TallyIp + ", PORT - " + Session.TallyPort;
                        SaveDayStatusValueInDatabase(unitOfWork, dayStatusOfTallyOpen, TextMessageHelper.TallyOpen, status);

                        string message = "Tally is not open for IP - " + Session.TallyIp + ", PORT - " + Session.TallyPort;
                        _skuLogger.Fatal("ImportWorker|" + Session.UserName + "|Tally is not open for IP - " + Session.TallyIp + ", PORT - " + Session.TallyPort + "^");
                        _skuLogger.Fatal("ImportWorker|" + Session.UserName + "|^");

                        SendStatusToDataGridViewAndNewRelic(companyName, "Tally Open Check", false, message);
                        _logMessage = message;
                        LiveLoggingToNewRelic(companyName, "Item Sync", _functionality, _logMessage);

                        // This throw lands in the catch below, which records the failure status a
                        // second time and then rethrows to the caller.
                        throw new Exception(message);
                    }
                    if (Session.IsTallyOpen)
                    {
                        string status = "Success. Last check time - " + DateTime.Now.ToString(_databaseDateTimeFormat, CultureInfo.InvariantCulture);
                        SaveDayStatusValueInDatabase(unitOfWork, dayStatusOfTallyOpen, TextMessageHelper.TallyOpen, status);
                        _logMessage = status;
                        LiveLoggingToNewRelic(companyName, "Item Sync", _functionality, _logMessage);
                    }

                    // This check runs only after Tally has answered the open check. An educational
                    // licence stops the sync the same way a closed Tally does.
                    Session.TallyIsEducational = false;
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
                    if (!Session.TallyIsEducational)
                    {
                        string status = "Success. Last check time - " + DateTime.Now.ToString(_databaseDateTimeFormat, CultureInfo.InvariantCulture);
                        SaveDayStatusValueInDatabase(unitOfWork, dayStatusOfTallyOpen, TextMessageHelper.EducationMode, status);
                        _logMessage = status;
                        LiveLoggingToNewRelic(companyName, "Item Sync", _functionality, _logMessage);
                    }

                    // The company must be open in Tally under exactly this name before masters are
                    // requested for it.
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
                    if (Session.IsCompanyOpen)
                    {
                        string status = "Success. Last check time - " + DateTime.Now.ToString(_databaseDateTimeFormat, CultureInfo.InvariantCulture);
                        SaveDayStatusValueInDatabase(unitOfWork, dayStatusOfTallyOpen, TextMessageHelper.CompanyOpen, status);
                        _logMessage = status;
                        LiveLoggingToNewRelic(companyName, "Item Sync", _functionality, _logMessage);
                    }

                    var maxAlterId = 0;
                    // On resync the threshold stays 0 and the stored AlterIds for the company are
                    // zeroed. The update only runs when the list of stored items is not empty.
                    // Otherwise the threshold is the highest stored AlterId: for stored items with
                    // AlterIds 12, 40 and 7, it is 40.
                    if (isResyncMaster == true)
                    {
                        if (items.Count() > 0)
                        {
                            // A separate connection with a 6000 timeout runs the raw update
                            // outside the unit of work.
                            DataDB reset = new DataDB(ConnectionType.SQLite, DraroTra.Common.Session.ConnectionString, 6000);
                            // Single quotes in the GUID are doubled so the value stays inside the
                            // SQL string literal.
                            string updateAlterid = "UPDATE Items SET AlterId = 0 WHERE CompanyId = '" + (company.Guid + string.Empty).Replace("'", "''") + "';";
                            reset.ReturnDataTable(updateAlterid);
                        }
                    }
                    else
                    {
                        if (items.Count() > 0)
                        {
                            maxAlterId = items.Max(mi => mi.AlterId);
                        }
                    }


                    _logMessage = "Max AlterId from database - " + maxAlterId;
                    LiveLoggingToNewRelic(companyName, "Item Sync", _functionality, _logMessage);

                    if (isDefaultSync == false)
                    {
                        // A non-default sync always sends -1, whatever the resync branch computed,
                        // so it overrides both the reset value and the stored maximum.
                        maxAlterId = -1;
                        _logMessage = "Sync is not default sync. Max Alter Id is - " + maxAlterId;
                        LiveLoggingToNewRelic(companyName, "Item Sync", _functionality, _logMessage);
                    }

                    _logMessage = "Requesting to Tally for Item XML";
                    LiveLoggingToNewRelic(companyName, "Item Sync", _functionality, _logMessage);
                    // The stopwatch times only the Tally request, not the parsing or the storing.
                    var s = new Stopwatch();
                    s.Start();
                    // The field list names the values read from each STOCKITEM node in the loop
                    // below.
                    var responseXml = t.GetMasters(companyName, maxAlterId, "Stock Item", "MASTERID,ALTERID,BASEUNITS,ADDITIONALUNITS,CATEGORY,DENOMINATOR,CONVERSION,MAILINGNAME.LIST,GUID,PARENT,LANGUAGENAME.LIST/NAME.LIST/");
                    s.Stop();
                    var ts = s.Elapsed;
                    var elapsedTime = String.Format("{0:D2} hour : {1:D2} minute : {2:D2} seconds : {3:D3} milliseconds",
                        ts.Hours, ts.Minutes, ts.Seconds, ts.Milliseconds);
                    _logger.Info("ImportWorker|" + Session.UserName + "|XML data fetched from tally for items. Total time taken : " + elapsedTime + "^");
                    _logger.Info("ImportWorker|" + Session.UserName + "|^");

                    // Invalid characters are removed before parsing, because XmlDocument.Load
                    // rejects characters that are not allowed in XML.
                    responseXml = t.CleanInvalidXmlChars(responseXml);
                    _logMessage = "Item XML recived";
                    LiveLoggingToNewRelic(companyName, "Item Sync", _functionality, _logMessage);
                    _logMessage = "XML data fetched from tally for items. Total time taken : " + elapsedTime;
                    LiveLoggingToNewRelic(companyName, "Item Sync", _functionality, _logMessage);

                    _logMessage = "Item XML - ";
                    LiveLoggingToNewRelic(companyName, "Item Sync", _functionality, _logMessage);
                    _logMessage = responseXml;
                    LiveLoggingToNewRelic(companyName, "Item Sync", _functionality, _logMessage);

                    _httpLogger.Trace("Items xml -\n" + responseXml);
                    _httpLogger.Trace("ImportWorker|" + Session.UserName + "|");

                    var xmlDoc = new System.Xml.XmlDocument();
                    using (TextReader reader = new StringReader(responseXml))
                    {
                        // Namespaces = false lets element names containing prefixes parse without
                        // namespace declarations.
                        using (var xmlReader = new System.Xml.XmlTextReader(reader) { Namespaces = false })
                            xmlDoc.Load(xmlReader);
                    }

                    // The descendant axes match STOCKITEM at any depth under BODY, DATA and
                    // COLLECTION.
                    System.Xml.XmlNodeList nodeList = xmlDoc.SelectNodes("//BODY//DATA//COLLECTION//STOCKITEM");
                    _logger.Debug("ImportWorker|" + Session.UserName + "|Received " + nodeList.Count + " items from Tally^");
                    _logger.Debug("ImportWorker|" + Session.UserName + "|^");
                    _logMessage = "Received " + nodeList.Count + " items from Tally";
                    LiveLoggingToNewRelic(companyName, "Item Sync", _functionality, _logMessage);

                    var savedItemCount = 0;
                    foreach (System.Xml.XmlNode node in nodeList)
                    {
                        int alterId = TallyUtil.ReadInt(node, "ALTERID");
                        int masterId = TallyUtil.ReadInt(node, "MASTERID");
                        string itemId = TallyUtil.ReadString(node, "GUID");

                        // Every stored row with this GUID for the company is deleted before the
                        // name filter below runs. A node whose name is not in productNames
                        // therefore loses its stored rows and gets no new one.
                        foreach (var deleteOldItem in unitOfWork.Items.GetList().Where(oldItem => oldItem.ItemId == itemId && oldItem.CompanyId == company.Id).ToList())
                        {
                            unitOfWork.Items.Delete(deleteOldItem.Id);
                        }

                        // The item name is read from the NAME attribute, and the alias from the
                        // second NAME entry (index 1) of the language name list.
                        string itemName = TallyUtil.ReadAttribute(node, "NAME");

                        if (productNames == null || productNames.Any(i => i == itemName))
                        {
                            string itemAliasName = TallyUtil.ReadInnerNode(node, "NAME", "LANGUAGENAME.LIST/NAME.LIST/", 1);

                            string itemGroup = TallyUtil.ReadString(node, "PARENT");
                            string itemCategory = TallyUtil.ReadString(node, "CATEGORY");
                            // The part code is the first mailing name. It is trimmed when stored
                            // below.
                            string itemCode = TallyUtil.ReadInnerNode(node, "MAILINGNAME", "MAILINGNAME.LIST/", 0);
                            string uom = TallyUtil.ReadString(node, "BASEUNITS");
                            string altUOM = TallyUtil.ReadString(node, "ADDITIONALUNITS");
                            string conversionNumerator = TallyUtil.ReadString(node, "CONVERSION");
                            string conversionDenominator = TallyUtil.ReadString(node, "DENOMINATOR");


                            // Each item is stored as not posted, with a placeholder posting date
                            // and an empty posting message. The company is stored by its Guid.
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
                            unitOfWork.Items.Add(itemObject);
                            savedItemCount++;

                            _logger.Debug("ImportWorker|" + Session.UserName + "|Item - " + itemObject.ItemName + " Company - " + company.CompanyName + " added to database^");
                            _logger.Debug("ImportWorker|" + Session.UserName + "|^");
                            _logMessage = "Item - " + itemObject.ItemName + " Company - " + company.CompanyName + " added to database";
                            LiveLoggingToNewRelic(companyName, "Item Sync", _functionality, _logMessage);
                        }
                    }

                    _logMessage = "Total item saved in database is - " + savedItemCount;
                    LiveLoggingToNewRelic(companyName, "Item Sync", _functionality, _logMessage);

                    SaveValueInSettingsDb(unitOfWork, processedForItemSync, TextMessageHelper.Process_Item_Status, "True");
                    // Unlike the day-status timestamps, this time uses DateTime.ToString with the
                    // current culture, not the database format.
                    SaveValueInSettingsDb(unitOfWork, processedTimeForItemSync, TextMessageHelper.Process_Item_Time, DateTime.Now.ToString());

                    // Deleted items are checked only after the fetched items have been stored and
                    // the processed flags saved.
                    CheckDeletedItems(company, unitOfWork);

                    //Save Sync Status In Db
                    if (nodeList.Count > 0)
                    {
                        SaveSyncStatusInDb(unitOfWork, syncStatus, SyncStatusCondition.SyncEnded);
                        SendStatusToDataGridViewAndNewRelic(companyName, "Item Sync", true, TextMessageHelper.TallyDataSyncWithoutError);
                    }
                    else
                    {
                        SaveSyncStatusInDb(unitOfWork, syncStatus, SyncStatusCondition.SyncEndedWithoutData);
                        SendStatusToDataGridViewAndNewRelic(companyName, "Item Sync", true, TextMessageHelper.TallySyncWithoutDataFromTally);
                    }

                    // The count reported here is the number of nodes received from Tally, not the
                    // number saved.
                    var message1 = "Success. Total Items synced -  " + nodeList.Count + " .Last check time - " + DateTime.Now.ToString(_databaseDateTimeFormat, CultureInfo.InvariantCulture);
                    SaveDayStatusValueInDatabase(unitOfWork, dayStatusOfTallyOpen, TextMessageHelper.ItemSync, message1);
                }
                _logger.Info("ImportWorker|" + Session.UserName + "|Sync Completed for Items^");
                _logger.Info("ImportWorker|" + Session.UserName + "|^");
                _logMessage = "Sync Completed for Items ";
                LiveLoggingToNewRelic(companyName, "Item Sync", _functionality, _logMessage);
            }
            catch (Exception ex)
            {
                // A fresh unit of work is opened because the one from the try block has already
                // been disposed when the catch runs.
                using (var unitOfWork = new UnitOfWork(Session.ConnectionString, ConnectionType.SQLite))
                {
                    _logMessage = "Exception in item sync. Exception is - " + ex.Message;
                    LiveLoggingToNewRelic(companyName, "Item Sync", _functionality, _logMessage);

                    SendStatusToDataGridViewAndNewRelic(companyName, "Item Sync", false, ex.Message);

                    // The processed flag is set to "False" for every exception, including the SQL
                    // logic case that is not rethrown.
                    Settings processedForItemSync = unitOfWork.Settings.GetList()
                               .Where(x => x.Key == TextMessageHelper.Process_Item_Status)
                               .FirstOrDefault();
                    SaveValueInSettingsDb(unitOfWork, processedForItemSync, TextMessageHelper.Process_Item_Status, "False");

                    // Messages containing "SQL logic error" are only logged. The exception is
                    // swallowed, and neither the sync status nor the day status is updated for
                    // that case. Every other exception marks a Tally error, records the failure,
                    // and is rethrown with "throw;" so the original stack trace is kept.
                    if (ex.Message.Contains("SQL logic error"))
                    {
                        ErrorLogger.LogError(_logger, "Items", ex.Message + "^");
                    }
                    else
                    {
                        var syncStatus = GetSyncStatusObject(unitOfWork, TextMessageHelper.Skus);
                        SaveSyncStatusInDb(unitOfWork, syncStatus, SyncStatusCondition.TallyError);

                        // The company is looked up again because the variables from the try block
                        // are out of scope here.
                        var company = unitOfWork.Company.GetList().Where(x => x.CompanyName == companyName)
                       .FirstOrDefault();
                        var dayStatusOfSync = unitOfWork.DayStatus.GetList().Where(e => e.CompanyId == company.Id);

                        var status = "Failed. " + ex.Message;
                        SaveDayStatusValueInDatabase(unitOfWork, dayStatusOfSync, TextMessageHelper.ItemSync, status);

                        _skuLogger.Fatal("ImportWorker|" + Session.UserName + "|" + ex.Message + "^");
                        _skuLogger.Fatal("ImportWorker|" + Session.UserName + "|^");
                        throw;
                    }
                }
            }
        }

    }
}
