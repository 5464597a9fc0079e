using DraroTra.Helpers;
using DraroTra.Tally;
using PriroLio.Models;
using PriroLio.UnitOfWork;
using NLog;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;

namespace DraroTra.Import
{
    /// <summary>
    /// Class for importing data into Backup Database.
    /// </summary>
    public partial class ImportController
    {
        /// <summary>
        /// Marks a sales invoice as deleted when it is posted and not deleted in the database,
        /// falls in the date range, and its GUID is missing from Tally's voucher list for the same
        /// range. Its item lines and tax and charges lines are marked deleted too. Changes go
        /// through the unit of work; nothing is physically removed.
        /// </summary>
        void CheckDeletedInvoice(Company company, UnitOfWork uow, DateTime startDate, DateTime endDate)
        {
            try
            {
                var tally = new TallyConnector(Common.Session.TallyIp, Common.Session.TallyPort);
                List<string> guids = new List<string>();
                // The session flags are set before each check so the UI reflects the latest
                // result. IsTallyOpen is not cleared here when the check fails.
                Common.Session.IsTallyOpen = true;
                if (!tally.IsTallyOpen())
                {
                    Common.ErrorLogger.LogError(_logger, "Sales Invoice", "Tally is not open for IP - " + Common.Session.TallyIp + ", PORT - " + Common.Session.TallyPort + "^");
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
                // The filter runs in memory over the full GetList result. The range runs from
                // GetStartDate(startDate) to GetEndDate(endDate), both bounds included.
                List<SalesInvoice> list = uow.SalesInvoice.GetList().Where(gi => gi.CompanyId == company.Guid && gi.IsPosted == true && gi.IsDeleted == false && (gi.SalesInvoiceDateTime >= HelperFunctions.GetStartDate(startDate) && gi.SalesInvoiceDateTime <= HelperFunctions.GetEndDate(endDate))).ToList();
                // With no candidate invoices there is nothing to compare, so Tally is never asked
                // for the voucher list.
                if (list.Count == 0)
                {
                    _logger.Debug("ImportWorker|" + Common.Session.UserName + "|No sales invoice found in database for Company: " + company.CompanyName + "^");
                    _logger.Debug("ImportWorker|" + Common.Session.UserName + "|");
                    return;
                }
                // The same startDate and endDate go to Tally, so its voucher set covers the range
                // the database list was filtered on.
                string invoice = tally.GetInvoice(company.CompanyName, "GUID,ALTERID,MASTERID,REMOTEID,DATE,NARRATION,VOUCHERTYPENAME,\r\n            VOUCHERNUMBER,REFERENCE,REFERENCEDATE,PARTYLEDGERNAME,PARTYPINCODE,ISOPTIONAL,ISCANCELLED,\r\n            ISDELETED,EFFECTIVEDATE,ALTEREDON,STATENAME,COUNTRYOFRESIDENCE,PARTYGSTIN,CURRENCYNAME,CONSIGNEEGSTIN,\r\n            BASICSHIPDOCUMENTNO,BASICORDERREF,BASICSHIPVESSELNO,BASICDUEDATEOFPYMT,BASICBASEPARTYNAME,BASICBUYERNAME,\r\n            CONSIGNEEPINNUMBER,CONSIGNEESTATENAME,CONSIGNEECOUNTRYNAME,CONSIGNEEPINCODE,BUYERADDRESSTYPE,BASICBUYERADDRESS.*,\r\n            ADDRESS.*,BILLOFLADINGNO,PARTYADDRESSTYPE,BASICORDERTERMS.LIST,\r\n            PartyLedgerGuid,\r\n            INVOICEORDERLIST.LIST,\r\n            ALLINVENTORYENTRIES.StockItemGuid,\r\n            ALLLEDGERENTRIES.LEDGERNAME,\r\n            ALLLEDGERENTRIES.LedgerMasterID,\r\n            ALLLEDGERENTRIES.ISDEEMEDPOSITIVE,\r\n            ALLLEDGERENTRIES.AMOUNT,\r\n            ALLLEDGERENTRIES.INVENTORYALLOCATIONS.STOCKITEMNAME,\r\n            ALLLEDGERENTRIES.INVENTORYALLOCATIONS.StockItemGuid,\r\n            ALLLEDGERENTRIES.INVENTORYALLOCATIONS.ISDEEMEDPOSITIVE,\r\n            ALLLEDGERENTRIES.INVENTORYALLOCATIONS.ACTUALQTY,\r\n            ALLLEDGERENTRIES.INVENTORYALLOCATIONS.RATE,\r\n            ALLLEDGERENTRIES.INVENTORYALLOCATIONS.AMOUNT,\r\n            ALLLEDGERENTRIES.INVENTORYALLOCATIONS.BATCHALLOCATIONS.*,\r\n            ALLLEDGERENTRIES.INVENTORYALLOCATIONS.DISCOUNT,\r\n            ALLLEDGERENTRIES.LedgerTaxType,ALLLEDGERENTRIES.LedgerTaxRate", startDate, endDate, -1);
                invoice = tally.CleanInvalidXmlChars(invoice);
                // This exact connectivity error text returns before any comparison. Without this,
                // an empty GUID list would mark every invoice in the range as deleted.
                if (invoice == "<ERROR>Unable to connect to the remote server</ERROR>")
                {
                    _logger.Error("Sync deletion for transactions is stopping due to Tally connectivity error");
                    _logger.Error("");
                    return;
                }
                // Any other error or unknown request response also returns early, so a failed
                // fetch never marks an invoice deleted.
                if (invoice.Contains("<ERROR>") || invoice.ToLower().Contains("unknown request"))
                {
                    _logger.Error("Response from tally:");
                    _logger.Error(invoice);
                    _logger.Error(" ");
                    _logger.Error("ERROR in connecting with Tally to retrieve transaction list");
                    _logger.Error(" ");
                    return;
                }
                _httpLogger.Trace("Sales Invoice xml -\n" + invoice);
                _httpLogger.Trace("");
                XmlDocument document = new XmlDocument();
                using (TextReader reader = new StringReader(invoice))
                {
                    // Namespace processing is off so prefixed tag names in Tally's output still
                    // load. A null resolver stops external entities and DTDs from being fetched.
                    using (XmlReader xmlReader = new XmlTextReader(reader) { Namespaces = false, XmlResolver = null })
                    {
                        document.Load(xmlReader);
                    }
                }
                // Only VOUCHER elements under BODY/DATA/COLLECTION are read. Any other element in
                // the response is ignored.
                XmlNodeList xmlNodeList = document.SelectNodes("//BODY//DATA//COLLECTION//VOUCHER");
                _logger.Debug("ImportWorker|" + Common.Session.UserName + "|Received " + xmlNodeList.Count + " invoices^");
                _logger.Debug("ImportWorker|" + Common.Session.UserName + "|^");
                foreach (XmlNode node in xmlNodeList)
                {
                    string text = TallyUtil.ReadString(node, "GUID");
                    guids.Add(text);
                }
                foreach (SalesInvoice invoice2 in list)
                {
                    // A GUID missing from the response means deleted. The match is an exact,
                    // case-sensitive string comparison against SalesInvoiceId.
                    if (!guids.Contains(invoice2.SalesInvoiceId))
                    {
                        // IsPosted is cleared along with setting IsDeleted, so the invoice counts
                        // as not posted after the deletion.
                        invoice2.IsDeleted = true;
                        invoice2.IsPosted = false;
                        _logger.Debug("ImportWorker|" + Common.Session.UserName + "|Sales Invoice No. : " + invoice2.SalesInvoiceNo + " is marked deleted as not found in tally for Company: " + company.CompanyName + "^");
                        _logger.Debug("ImportWorker|" + Common.Session.UserName + "|^");
                        // Lines are matched by company GUID and the invoice's SalesInvoiceId,
                        // which is the same value compared against Tally's GUIDs.
                        foreach (SalesInvoiceItemLines item in uow.SalesInvoiceItemLines.GetList().Where(gj => gj.CompanyId == company.Guid && gj.SalesInvoiceId == invoice2.SalesInvoiceId).ToList())
                        {
                            item.IsDeleted = true;
                            uow.SalesInvoiceItemLines.Update(item);
                        }
                        foreach (TaxAndChargesLines item2 in uow.TaxAndChargesLines.GetList().Where(gk => gk.CompanyId == company.Guid && gk.SalesInvoiceId == invoice2.SalesInvoiceId).ToList())
                        {
                            item2.IsDeleted = true;
                            uow.TaxAndChargesLines.Update(item2);
                        }
                        uow.SalesInvoice.Update(invoice2);
                    }
                }
            }
            catch (Exception ex2)
            {
                // Errors whose message contains "SQL logic error" are logged and swallowed. Every
                // other exception, including the Tally state checks above, goes to the caller.
                if (ex2.Message.Contains("SQL logic error"))
                {
                    Common.ErrorLogger.LogError(_logger, "Sales Invoice", ex2.Message + "^");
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
            try
            {

                _errorCount = 0;
                _logger.Info("ImportWorker|" + Common.Session.UserName + "|Sync started for Customer Outstanding^");
                _logger.Info("ImportWorker|" + Common.Session.UserName + "|^");
                _logMessage = "Sync started for Customer Outstanding";
                LiveLoggingToNewRelic(companyName, "Customer Outstanding Sync", _functionality, _logMessage);
                // This unit of work is disposed before the catch block runs, which is why the
                // catch opens its own.
                using (var uow = new UnitOfWork(Common.Session.ConnectionString, OrchidDALBase.ConnectionType.SqlServer))
                {
                    // Company is looked up by exact name. If no company matches, the first access
                    // to company.Guid throws, and that lands in the catch.
                    Company company = uow.Company.GetList().Where(gl => gl.CompanyName == companyName).FirstOrDefault();
                    var tally = new TallyConnector(Common.Session.TallyIp, Common.Session.TallyPort);

                    SyncStatus syncStatus = GetSyncStatusObject(uow, TextMessageHelper.Outstandings);
                    // SyncStarting is written before the checks, so a failed check moves the same
                    // status record to TallyError.
                    SaveSyncStatusInDb(uow, syncStatus, SyncStatusCondition.SyncStarting);
                    // This query is deferred. Each SaveDayStatusValueInDatabase call that
                    // enumerates it re-runs the filter.
                    IEnumerable<DayStatus> dayStatuses = uow.DayStatus.GetList().Where(gn => gn.CompanyGuid == company.Guid);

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

                    DateTime reportDate = DateTime.Now;
                    _logMessage = "Requesting to Tally for Customer Outstanding XML";
                    LiveLoggingToNewRelic(companyName, "Customer Outstanding Sync", _functionality, _logMessage);
                    Stopwatch stopWatch = new Stopwatch();
                    stopWatch.Start();
                    // reportDate is the current local time, so the balances are as of this sync
                    // run.
                    string xml = tally.GetCustomerOutstanding(companyName, reportDate);
                    stopWatch.Stop();
                    TimeSpan ts = stopWatch.Elapsed;
                    // Hours is only the hours component of the elapsed time, with days dropped.
                    // For example, 65.042 seconds formats as "00 hour : 01 minute : 05 seconds :
                    // 042 milliseconds".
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
                    // The whole cleaned XML is sent to live logging as a single message.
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
                    XmlNodeList outstandings = document.SelectNodes("//BODY//DATA//COLLECTION//LEDGER");
                    // companyGuid holds company.Id, while the rows below are keyed by
                    // company.Guid.
                    var companyGuid = company.Id;

                    _logMessage = "Received " + outstandings.Count + " customer outstanding from Tally";
                    LiveLoggingToNewRelic(companyName, "Customer Outstanding Sync", _functionality, _logMessage);

                    foreach (XmlNode outstanding in outstandings)
                    {
                        // LEDGERGUID is used as the customer id for each outstanding row.
                        var customerId = TallyUtil.ReadString(outstanding, "LEDGERGUID"); ;
                        // Each ledger gets its own DateTime.Now, so timestamps can differ slightly
                        // within one run.
                        DateTime outstandingDate = DateTime.Now;
                        // BaseCurrencyAmount is nullable, and a null balance is stored as-is.
                        decimal? closingBalance = TallyUtil.ReadAmount(outstanding, "CLOSINGBALANCE").BaseCurrencyAmount;

                        //If existing record of the given customer id found,then clear it
                        foreach (CustomerOutstanding item in uow.CustomerOutstanding.GetList().Where(gp => gp.Timestamp == outstandingDate && gp.CompanyId == company.Guid && gp.CustomerId == customerId))
                        {
                            uow.CustomerOutstanding.Delete(item.Id);
                        }
                        CustomerOutstanding outstandingobj = new CustomerOutstanding();
                        //Add customer outstanding to the database
                        outstandingobj.Timestamp = outstandingDate;
                        outstandingobj.CompanyId = company.Guid;
                        outstandingobj.CustomerId = customerId;
                        outstandingobj.OutstandingAmount = closingBalance;
                        outstandingobj.ImportedOn = DateTime.Now;
                        outstandingobj.IsPosted = false;
                        outstandingobj.RetryCount = 0;
                        // A fixed early PostedOn date goes with IsPosted false and RetryCount 0 on
                        // a row that has not been posted yet.
                        outstandingobj.PostedOn = new DateTime(2000, 01, 01);
                        outstandingobj.PostingMessage = "";

                        uow.CustomerOutstanding.Add(outstandingobj);
                        _logger.Debug("ImportWorker|" + Common.Session.UserName + "|Customer Outstanding for Customer Id - " + customerId + " added to database^");
                        _logger.Debug("ImportWorker|" + Common.Session.UserName + "|^");
                        _logMessage = "Customer Outstanding for Customer Id - " + customerId + " added to database";
                        LiveLoggingToNewRelic(companyName, "Customer Outstanding Sync", _functionality, _logMessage);
                    }

                    // Zero ledgers still counts as a successful sync, recorded as
                    // SyncEndedWithoutData rather than SyncEnded.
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
                    // The day status records the count of ledgers received, which equals the
                    // number of rows added.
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
                // A SQL logic error is logged and not rethrown, and it skips the Failed day
                // status. Any other error writes "Failed." plus its message to the outstanding
                // sync day status, then rethrows.
                using (var uow = new UnitOfWork(Common.Session.ConnectionString, OrchidDALBase.ConnectionType.SqlServer))
                {
                    _logMessage = "Exception in outstanding sync. Exception is - " + ex.Message;
                    LiveLoggingToNewRelic(companyName, "Customer Outstanding Sync", _functionality, _logMessage);
                    SendStatusToDataGridViewAndNewRelic(companyName, "Customer Outstanding Sync", false, ex.Message);
                    if (ex.Message.Contains("SQL logic error"))
                    {
                        Common.ErrorLogger.LogError(_logger, "Customer Outstanding", ex.Message + "^");
                    }
                    else
                    {
                        // The company is looked up again here because the first unit of work and
                        // its data are already gone.
                        Company company = uow.Company.GetList().Where(gm => gm.CompanyName == companyName).FirstOrDefault();
                        IEnumerable<DayStatus> dayStatuses = uow.DayStatus.GetList().Where(gq => gq.CompanyGuid == company.Guid);
                        var message2 = "Failed. " + ex.Message;
                        SaveDayStatusValueInDatabase(uow, dayStatuses, TextMessageHelper.OutStandingSync, message2);

                        throw;
                    }
                }
            }
        }
    }
}
