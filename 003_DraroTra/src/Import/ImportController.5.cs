using System;
using System.Data;
using System.Linq;
using System.IO;
using System.Xml;
using DraroTra.Common;
using DraroTra.Tally;
using PriroLio.Models;
using PriroLio.UnitOfWork;
using DraroTra.Helpers;
using System.Diagnostics;
using System.Globalization;

namespace DraroTra.Import
{
    public partial class ImportController
    {
        /// <summary>
        /// Pulls vouchers for one company from Tally and rewrites each one in the local tables with
        /// its item lines and tax/charge lines. It runs three gates in order: Tally open, not in
        /// education mode, company open. Each failing gate records a TallyError sync status and a
        /// "Failed" day status, then throws. By default only vouchers changed after the highest
        /// stored AlterId within the last 60 days are requested. A non-default sync widens the
        /// window and requests all AlterIds. A manual sync uses the caller's dates.
        /// </summary>
        public void UpdateSalesInvoice(string companyName, bool isDefaultSync = true, bool isManualSync = false, DateTime? manualSyncStartDate = null, DateTime? manualSyncEndDate = null)
        {
            try
            {
                // Reset per run; this method never increments it.
                _errorCount = 0;
                int totalDataAddded = 0;

                // Default window is the last 60 days: a run at 10:00 on day 61 starts at 10:00 on
                // day 1.
                int noOfDaysGap = 60;
                DateTime syncStartDate = DateTime.Now.AddDays(noOfDaysGap * -1);
                DateTime syncEndDate = DateTime.Now;

                _logger.Info("ImportWorker|" + Session.UserName + "|Sync started for Sales Invoices" + "^");
                _logger.Info("ImportWorker|" + Session.UserName + "|" + "^");

                _logMessage = "Sync started for Sales Invoice";
                LiveLoggingToNewRelic(companyName, "Sales Invoice Sync", _functionality, _logMessage);

                using (var unitOfWork = new UnitOfWork(Session.ConnectionString, Session.TallyServerDatabaseType))
                {

                    //Get company
                    var company = unitOfWork.Company.GetList().Where(p => p.Name == companyName).FirstOrDefault();

                    //Get Existing Sales Invoice from the DB
                    var existingSalesInvoice = unitOfWork.SalesInvoice.GetList().Where(p => p.CompanyId == company.Guid).ToList();
                    // Deferred query; each SaveDayStatusValueInDatabase call enumerates it again
                    // against the same unit of work. A company name with no match leaves company
                    // null, and the query above throws on company.Guid before this line.
                    var todayStatus = unitOfWork.DayStatus.GetList().Where(p => p.CompanyId == company.Guid);


                    var syncStatus = GetSyncStatusObject(unitOfWork, TextMessageHelper.SalesInvoices);
                    // SyncStarting is written before the Tally checks, so every later failure path
                    // overwrites it with TallyError.
                    SaveSyncStatusInDb(unitOfWork, syncStatus, SyncStatusCondition.SyncStarting);


                    _logger.Debug("ImportWorker|" + Session.UserName + "|Number of Invoices in database table - " + existingSalesInvoice.Count() + "^");
                    _logger.Debug("ImportWorker|" + Session.UserName + "|" + "^");

                    _logMessage = "Number of Invoices in database table - " + existingSalesInvoice.Count();
                    LiveLoggingToNewRelic(companyName, "Sales Invoice Sync", _functionality, _logMessage);

                    // -1 means "no AlterId filter" to GetInvoice. The variable stays -1 for an
                    // empty table or any non-default or manual sync.
                    int maxAlterId = -1;

                    if (existingSalesInvoice.Count > 0)
                    {
                        maxAlterId = existingSalesInvoice.Max(p => p.AlterId);
                    }

                    _logMessage = "Max AlterId from database - " + maxAlterId;
                    LiveLoggingToNewRelic(companyName, "Sales Invoice Sync", _functionality, _logMessage);

                    // A non-default sync re-reads from ReturnOldDateTime() with no AlterId floor,
                    // so vouchers already stored are fetched again and replaced.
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

                    // Manual sync overrides both dates and wins over the default and non-default
                    // settings. A missing date becomes DateTime.MinValue; a missing end date
                    // therefore gives an end before any voucher date.
                    if (isManualSync)
                    {
                        syncStartDate = manualSyncStartDate ?? DateTime.MinValue;
                        syncEndDate = manualSyncEndDate ?? DateTime.MinValue;
                        maxAlterId = -1;
                    }

                    _logMessage = string.Format("Sync start date - {0}. Sync End Date - {1}.", syncStartDate, syncEndDate);
                    LiveLoggingToNewRelic(companyName, "Sales Invoice Sync", _functionality, _logMessage);


                    var tally = new TallyConnector(Session.TallyIp, Session.TallyPort);



                    // Set to true first, so that only the check below can leave it false. Other
                    // code reading Session sees the result of this run's check.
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

                        // Throwing skips every remaining step. The catch block then records the
                        // error a second time in sync status and day status, and rethrows.
                        throw new Exception(logMessage);
                    }

                    // Always true here, because the false case threw above. The success day status
                    // is written on every run that reaches this point.
                    if (Session.IsTallyOpen)
                    {
                        var databaseStatus = "Success. Last check time - " + DateTime.Now.ToString(_databaseDateTimeFormat, CultureInfo.InvariantCulture);
                        SaveDayStatusValueInDatabase(unitOfWork, todayStatus, TextMessageHelper.TallyOpen, databaseStatus);

                        _logMessage = databaseStatus;
                        LiveLoggingToNewRelic(companyName, "Sales Invoice Sync", _functionality, _logMessage);
                    }

                    // Education mode is treated as a failure like a closed Tally, and it throws
                    // before any data is fetched.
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


                    // The company must be open in Tally; otherwise the run stops before the XML
                    // request.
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

                    Stopwatch stopwatch = new Stopwatch();
                    stopwatch.Start();
                    // The field list, the date window and the AlterId floor go into one request.
                    // The fields read below, such as ISDEBITNOTE, ITEMHSNCODE and ITEMGSTRATE, are
                    // not all in this list, so whether they are present depends on GetInvoice.
                    string xml = tally.GetInvoice(companyName, "GUID,ALTERID,MASTERID,REMOTEID,DATE,NARRATION,VOUCHERTYPENAME,\r\n            VOUCHERNUMBER,REFERENCE,REFERENCEDATE,PARTYLEDGERNAME,PARTYPINCODE,ISOPTIONAL,ISCANCELLED,\r\n            ISDELETED,EFFECTIVEDATE,ALTEREDON,STATENAME,COUNTRYOFRESIDENCE,PARTYGSTIN,CURRENCYNAME,CONSIGNEEGSTIN,\r\n            BASICSHIPDOCUMENTNO,BASICORDERREF,BASICSHIPVESSELNO,BASICDUEDATEOFPYMT,BASICBASEPARTYNAME,BASICBUYERNAME,\r\n            CONSIGNEEPINNUMBER,CONSIGNEESTATENAME,CONSIGNEECOUNTRYNAME,CONSIGNEEPINCODE,BUYERADDRESSTYPE,BASICBUYERADDRESS.*,\r\n            ADDRESS.*,BILLOFLADINGNO,PARTYADDRESSTYPE,BASICORDERTERMS.LIST,\r\n            PartyLedgerGuid,\r\n            INVOICEORDERLIST.LIST,\r\n            ALLINVENTORYENTRIES.StockItemGuid,\r\n            ALLLEDGERENTRIES.LEDGERNAME,\r\n            ALLLEDGERENTRIES.LedgerMasterID,\r\n            ALLLEDGERENTRIES.ISDEEMEDPOSITIVE,\r\n            ALLLEDGERENTRIES.AMOUNT,\r\n            ALLLEDGERENTRIES.INVENTORYALLOCATIONS.STOCKITEMNAME,\r\n            ALLLEDGERENTRIES.INVENTORYALLOCATIONS.StockItemGuid,\r\n            ALLLEDGERENTRIES.INVENTORYALLOCATIONS.ISDEEMEDPOSITIVE,\r\n            ALLLEDGERENTRIES.INVENTORYALLOCATIONS.ACTUALQTY,\r\n            ALLLEDGERENTRIES.INVENTORYALLOCATIONS.RATE,\r\n            ALLLEDGERENTRIES.INVENTORYALLOCATIONS.AMOUNT,\r\n            ALLLEDGERENTRIES.INVENTORYALLOCATIONS.BATCHALLOCATIONS.*,\r\n            ALLLEDGERENTRIES.INVENTORYALLOCATIONS.DISCOUNT,\r\n            ALLLEDGERENTRIES.LedgerTaxType,ALLLEDGERENTRIES.LedgerTaxRate", syncStartDate, syncEndDate, maxAlterId);

                    stopwatch.Stop();
                    var ts = stopwatch.Elapsed;
                    // Only the hour component is shown, so a fetch longer than 24 hours prints the
                    // leftover hours.
                    var elapsedTimeInHoursMinSecMilliSec = String.Format("{0:D2} hour : {1:D2} minute : {2:D2} seconds : {3:D3} milliseconds",
                    ts.Hours, ts.Minutes, ts.Seconds, ts.Milliseconds);

                    _logger.Info("ImportWorker|" + Session.UserName + "|XML data fetched from tally for sales invoice. Total time taken : " + elapsedTimeInHoursMinSecMilliSec + "^");
                    _logger.Info("ImportWorker|" + Session.UserName + "|" + "^");

                    //Clean xml
                    xml = tally.CleanInvalidXmlChars(xml);

                    // The whole voucher XML goes to the trace log and, below, to the live log. Its
                    // size grows with the number of vouchers in the window.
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
                        // Namespaces are off so prefixed Tally element names load without
                        // declarations. A null XmlResolver stops external entities or DTDs from
                        // being fetched while parsing.
                        using (XmlTextReader xmlTest = new XmlTextReader(stringReader) { Namespaces = false, XmlResolver = null })
                        {
                            xmlDoc.Load(xmlTest);
                        }
                    }

                    // Only VOUCHER elements under BODY/DATA/COLLECTION are processed. A response
                    // with another shape gives zero vouchers and ends as "synced without data",
                    // not as an error.
                    XmlNodeList voucherList = xmlDoc.SelectNodes("//BODY//DATA//COLLECTION//VOUCHER");

                    _logger.Debug("ImportWorker|" + Session.UserName + "|Received " + voucherList.Count + " invoices from Tally^");
                    _logger.Debug("ImportWorker|" + Session.UserName + "|" + "^");

                    _logMessage = "Received " + voucherList.Count + " vouchers from Tally";
                    LiveLoggingToNewRelic(companyName, "Sales Invoice Sync", _functionality, _logMessage);


                    foreach (XmlNode node in voucherList)
                    {
                        //Read the items form the sales invoice
                        int masterId = TallyUtil.ReadInt(node, "MASTERID");
                        int alterId = TallyUtil.ReadInt(node, "ALTERID");
                        int voucherMasterId = TallyUtil.ReadInt(node, "VOUCHERMASTERID");

                        var salesInvoiceId = TallyUtil.ReadString(node, "GUID");
                        string elmerenOrderId = string.Empty;
                        string transactionType = TallyUtil.ReadString(node, "VOUCHERTYPENAME");
                        bool isCancelled = TallyUtil.ReadBool(node, "ISCANCELLED");
                        string originalSalesInvoiceNo = TallyUtil.ReadString(node, "REFERENCE");

                        var salesInvoiceCompanyId = company.Guid;

                        DateTime originalSalesInvoiceDate = TallyUtil.ReadDate(node, "DATE", "YYYYMMDD");

                        bool isDebitNote = TallyUtil.ReadBool(node, "ISDEBITNOTE");
                        bool isCreditNOte = TallyUtil.ReadBool(node, "ISCREDITNOTE");
                        bool isSale = TallyUtil.ReadBool(node, "CLASSIFICATIONISSALES");
                        string voucherType = string.Empty;

                        // Debit note takes priority over credit note, and credit note over sales.
                        // A voucher with none of these flags is still stored, with an empty
                        // VoucherType.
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

                        // DATE is read twice, as the original date and as the invoice date, so
                        // both fields always hold the same value.
                        var salesInvoiceNo = TallyUtil.ReadString(node, "VOUCHERNUMBER");
                        var salesInvoiceDate = TallyUtil.ReadDate(node, "DATE", "YYYYMMDD");
                        var buyerCustomerName = TallyUtil.ReadString(node, "BASICBASEPARTYNAME");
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


                        // A cancelled voucher only flags an existing row and resets its posting
                        // state so it is posted again. A cancelled voucher that was never stored
                        // is ignored, and its lines are left as they are.
                        if (isCancelled)
                        {
                            //Get the sales invoice from the database and udpate the IsCancelled to true
                            var salesInvoice = unitOfWork.SalesInvoice.GetList().Where(p => p.SalesInvoiceId == salesInvoiceId).FirstOrDefault();

                            if (salesInvoice != null)
                            {
                                salesInvoice.ImportedOn = DateTime.Now;
                                salesInvoice.IsPosted = false;
                                salesInvoice.RetryCount = Convert.ToDecimal(0);
                                salesInvoice.PostingMessage = "";
                                salesInvoice.IsCancelled = isCancelled;
                                // 2000-01-01 is the "not posted" marker used here and in new rows
                                // below.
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

                            // MasterId comes from VOUCHERMASTERID, not from MASTERID read above.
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
                            salesinvoice.ImportedOn = DateTime.Now;
                            salesinvoice.IsDeleted = false;

                            salesinvoice.IsPosted = false;
                            salesinvoice.PostedOn = new DateTime(2000, 1, 1);
                            salesinvoice.PostingMessage = "";

                            // The header is added before its lines. It is removed again further
                            // down if no item line follows.
                            unitOfWork.SalesInvoice.Add(salesinvoice);

                            _logger.Debug("ImportWorker|" + Session.UserName + "|Sales Invoice No - " + salesInvoiceNo + "Date - " + salesInvoiceDate.ToString() + " from Company - " + companyName + " added to database^");
                            _logger.Debug("ImportWorker|" + Session.UserName + "|" + "^");

                            _logMessage = "Sales Invoice No - " + salesInvoiceNo + "Date - " + salesInvoiceDate.ToString() + " from Company - " + companyName + " added to database";
                            LiveLoggingToNewRelic(companyName, "Sales Invoice Sync", _functionality, _logMessage);

                            //Read the taxes and charges from the sales invoice
                            foreach (XmlNode itemNode in node.SelectNodes("./ALLLEDGERENTRIES.LIST"))
                            {
                                // A ledger entry can carry inventory allocations, which become
                                // item lines, or none, which makes it a tax/charge line. It never
                                // yields both, because of the isItemNode check.
                                var ledgerName = TallyUtil.ReadString(itemNode, "LEDGERNAME");

                                //Save Items in database
                                foreach (XmlNode subNode in itemNode.SelectNodes("./INVENTORYALLOCATIONS.LIST"))
                                {
                                    var itemId = TallyUtil.ReadString(subNode, "STOCKITEMGUID");
                                    var itemName = TallyUtil.ReadString(subNode, "STOCKITEMNAME");
                                    string itemHsnCode = TallyUtil.ReadString(subNode, "ITEMHSNCODE");

                                    // Any HSN code containing "Not Found" is stored as empty.
                                    if (itemHsnCode.Contains("Not Found"))
                                    {
                                        itemHsnCode = "";
                                    }

                                    var qty = TallyUtil.ReadQty(subNode, "ACTUALQTY").Quantity;
                                    var rate = TallyUtil.ReadRate(subNode, "RATE").Rate;
                                    var amount = TallyUtil.ReadAmount(subNode, "AMOUNT").BaseCurrencyAmount;
                                    // The rate is stored in base currency, as is the amount, so
                                    // foreign-currency vouchers keep comparable line values.
                                    var baseRate = rate.BaseCurrencyAmount;


                                    var discount = TallyUtil.ReadDecimal(subNode, "DISCOUNT");
                                    var taxrate = TallyUtil.ReadDecimal(subNode, "ITEMGSTRATE");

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

                                // A text search on the inner XML. A ledger entry that merely
                                // contains that tag text anywhere is treated as an item entry, and
                                // no charge line is made for it.
                                bool isItemNode = itemNode.InnerXml.Contains("INVENTORYALLOCATIONS.LIST");
                                //Save Taxes and charges in database
                                if (partyLedgerName != ledgerName && isItemNode == false)
                                {
                                    var stockItemName = TallyUtil.ReadString(itemNode, "LEDGERNAME");
                                    var taxType = TallyUtil.ReadString(itemNode, "LEDGERTAXTYPE");
                                    var percentageRate = TallyUtil.ReadDecimal(itemNode, "LEDGERTAXRATE");
                                    var amount = TallyUtil.ReadAmount(itemNode, "AMOUNT").BaseCurrencyAmount;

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
                            if (salesInvoiceWithNoItem != null)
                            {
                                var chargesTotal = unitOfWork.SalesInvoiceItemLines.GetList().Where(p => p.InvoiceId == salesInvoiceId).FirstOrDefault();
                                if (chargesTotal == null)
                                {
                                    //SalesInvoice added with no item present.
                                    var taxAndCharges = unitOfWork.TaxAndChargesLines.GetList().Where(p => p.SalesInvoiceId == salesInvoiceId).FirstOrDefault();

                                    if (taxAndCharges != null)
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
                                    totalDataAddded++;
                                }
                            }
                        }

                    }

                    // After a non-default sync that returned data, the flag goes back to default,
                    // so the next run is incremental again.
                    if (voucherList.Count > 0)
                    {
                        if (!isDefaultSync)
                        {
                            //Setting IsDefaultSynValue to true
                            SetIsDefaultSyncValue(unitOfWork, true);
                        }
                    }

                    // Runs for every window, including ones that returned nothing, so deletions in
                    // Tally inside the window are still picked up.
                    CheckDeletedInvoice(company, unitOfWork, syncStartDate, syncEndDate);

                    // Counts added vouchers that have items. Cancellations and dropped vouchers do
                    // not count, so a run that only cancelled invoices reports
                    // SyncEndedWithoutData.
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
                using (var unitOfWork = new UnitOfWork(Session.ConnectionString, Session.TallyServerDatabaseType))
                {
                    _logMessage = "Exception in Sales Invoice sync. Exception is - " + e.Message;
                    LiveLoggingToNewRelic(companyName, "Sales Invoice Sync", _functionality, _logMessage);

                    // SQL logic errors are only logged. They are swallowed without updating status
                    // or rethrowing, so the caller sees success.
                    if (e.Message.Contains("SQL logic error"))
                    {
                        ErrorLogger.LogError(_logger, "Sales Invoice", e.Message + "^");
                    }
                    else
                    {
                        SendStatusToDataGridViewAndNewRelic(companyName, "Sales Invoice Sync", false, e.Message);

                        var syncStatus = GetSyncStatusObject(unitOfWork, TextMessageHelper.SalesInvoices);
                        SaveSyncStatusInDb(unitOfWork, syncStatus, SyncStatusCondition.TallyError);

                        // The lookup is repeated because the try block's objects are out of scope.
                        // If the company is missing, this throws a new exception that replaces the
                        // original one.
                        var company = unitOfWork.Company.GetList().Where(p => p.Name == companyName).FirstOrDefault();
                        var todayStatus = unitOfWork.DayStatus.GetList().Where(p => p.CompanyId == company.Guid);

                        var dayStatus = "Failed. " + e.Message;
                        SaveDayStatusValueInDatabase(unitOfWork, todayStatus, TextMessageHelper.SalesInvoiceSync, dayStatus);

                        _salesInvoiceLogger.Fatal("ImportWorker|" + Session.UserName + "|" + e.Message + "^");
                        _salesInvoiceLogger.Fatal("ImportWorker|" + Session.UserName + "|" + "^");



                        // Other errors are rethrown after status is recorded, so the caller also
                        // handles them.
                        throw;
                    }
                }
            }
         }
       }
    }
