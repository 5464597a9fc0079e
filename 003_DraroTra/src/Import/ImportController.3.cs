using DraroTra.Common;
using DraroTra.Tally;
using PriroLio.Models;
using PriroLio.UnitOfWork;
using BeltaTix;
using OrchidDALBase;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Xml;
using System.IO;
using System.Globalization;
using DraroTra.Helpers;

namespace DraroTra.Import
{
    public partial class ImportController
    {
        /// <summary>
        /// Syncs customer and cash/bank ledger masters for one company from Tally into the local MS
        /// Access database. It checks that Tally is open, not in education mode and has the company
        /// loaded, then imports the ledgers and records the day's status and settings. Any failure
        /// sets the customer process status to "False". Errors other than "SQL logic error" are
        /// rethrown to the caller.
        /// </summary>
        public void UpdateCustomers(string companyName, bool isResyncMaster = false)
        {
            try
            {
                _errorCount = 0;
                int savedCustomers = 0;

                _logger.Debug("ImportWorker" + "|" + Session.UserName + "|" + "Sync started for Customers" + "^");
                _logger.Debug("ImportWorker" + "|" + Session.UserName + "|" + "^");
                _logMessage = "Sync started for Customers";
                LiveLoggingToNewRelic(companyName, "Customer Sync", _functionality, _logMessage);

                using (var unitOfWork = new UnitOfWork(Session.ConnectionString, ConnectionType.MsAccess))
                {
                    Company company = unitOfWork.Company.GetList().Where(cmp => cmp.Name.Equals(companyName)).FirstOrDefault();
                    Settings customerSettings = unitOfWork.Settings.GetList().Where(stng => stng.SettingKey.Equals(TextMessageHelper.Process_Customer_Status)).FirstOrDefault();
                    Settings customerSyncTimeSettings = unitOfWork.Settings.GetList().Where(st => st.SettingKey.Equals(TextMessageHelper.Process_Customer_Time)).FirstOrDefault();

                    // Where is deferred, so this query runs again each time dayStatusList is
                    // enumerated. Each SaveDayStatusValueInDatabase call therefore sees the rows
                    // as they are at that moment, including rows an earlier call added.
                    var dayStatusList = unitOfWork.DayStatus.GetList().Where(ds => ds.Date.Equals(DateTime.Today) && ds.CompanyId.Equals(company.Guid));
                    List<Customers> customersList = unitOfWork.Customers.GetList().Where(cust => cust.CompanyId.Equals(company.Guid)).ToList();

                    _logger.Debug("ImportWorker" + "|" + Session.UserName + "|" + "Number of Customers from database table - "
                                        + customersList.Count().ToString() + "^");
                    _logger.Debug("ImportWorker" + "|" + Session.UserName + "|" + "^");
                    _logMessage = "Number of Customers from database table - " + customersList.Count().ToString();
                    LiveLoggingToNewRelic(companyName, "Customer Sync", _functionality, _logMessage);

                    TallyConnector tally = new TallyConnector(Session.TallyIp, Session.TallyPort);

                    // The flag is set to true before the check, so the else-if below always holds
                    // when it is reached. A success entry is written whenever Tally answers.
                    Session.IsTallyOpen = true;
                    if (!tally.IsTallyOpen())
                    {
                        ErrorLogger.LogError(_logger, "Customer", "Tally is not open for IP - " + Session.TallyIp + ", PORT - " + Session.TallyPort + "^");
                        Session.IsTallyOpen = false;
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
                        // Throwing here lands in the catch block below, which reports the failure
                        // and overwrites the CustomerSync day status with "Failed." and this
                        // message.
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

                    // Same pattern as the open check: the flag is reset first, so the else-if
                    // records success whenever education mode is not reported.
                    Session.TallyIsEducational = false;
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
                    // The company must be loaded in Tally for GetMasters to return its ledgers.
                    // Otherwise the sync stops here, before any local rows are touched.
                    Session.IsCompanyOpen = true;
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

                    // This is the value passed to GetMasters. It stays 0 on a resync or when the
                    // company has no local customers. Otherwise it is the highest stored AlterId:
                    // stored values 12, 40 and 37 give 40.
                    int maxAlterId = 0;
                    if (isResyncMaster)
                    {
                        if (customersList.Count() > 0)
                        {
                            DataDB db6 = new DataDB(ConnectionType.MsAccess, Session.ConnectionString, 6000);
                            // Single quotes are doubled so the GUID text is a valid SQL string
                            // literal. On a resync this zeroes every stored AlterId for the
                            // company, but maxAlterId stays 0 regardless.
                            string query = String.Format("UPDATE Customers SET AlterId = 0 WHERE CompanyId = '{0}';", ("" + company.Guid).Replace("'", "''"));
                            db6.ReturnDataTable(query);
                        }
                    }
                    else
                    {
                        if (customersList.Count() > 0)
                            maxAlterId = customersList.Max(cust => cust.AlterId);
                    }

                    _logMessage = "Max AlterId from database - " + maxAlterId.ToString();                                        
                    LiveLoggingToNewRelic(companyName, "Customer Sync", _functionality, _logMessage);

                    _logger.Debug("ImportWorker" + "|" + Session.UserName + "|" + "Max Alter Id: " + maxAlterId.ToString()
                                        + "^");
                    _logger.Debug("ImportWorker" + "|" + Session.UserName + "|" + "^");

                    _logMessage = "Requesting to Tally for Customer XML";
                    LiveLoggingToNewRelic(companyName, "Customer Sync", _functionality, _logMessage);

                    Stopwatch tallyXmlSw = new Stopwatch();
                    tallyXmlSw.Start();
                    // This one request covers every ledger group. Customers are picked out below
                    // by PRIMARYGROUPRESERVEDNAME, so that field must stay in the list.
                    string customerXml = tally.GetMasters(companyName, maxAlterId, "Ledger", "NAME,GUID,WEBSITE,ALTERID,MASTERID,PARENT,PrimaryGroupReservedName,LANGUAGENAME.LIST,\r\n" +
            "            MAILINGNAME.LIST,CURRENCYNAME,INCOMETAXNUMBER,BANKDETAILS,IFSCODE,BANKACCHOLDERNAME,BANKBRANCHNAME,BANKBSRCODE,BANKINGCONFIGBANK,GSTREGISTRATIONTYPE,PARTYGSTIN,GSTNATUREOFSUPPLY,GSTREGISTRATIONTYPE,ADDRESS.LIST,\r\n" +
            "            LEDSTATENAME,COUNTRYNAME,PINCODE,EMAIL,EMAILCC,LEDGERPHONE,LEDGERFAX,LEDGERCONTACT,LEDGERMOBILE,CREDITLIMIT,\r\n" +
            "            BILLCREDITPERIOD,OPENINGBALANCE,PRICELEVEL,SORTPOSITION,ISRELATEDPARTY,ISCOSTCENTRESON,ISBILLWISEON,ALTEREDON,BILLALLOCATIONS.LIST,PAYMENTDETAILS.LIST,\r\n" +
            "            COUPAID,INTLTAXNUM,INACTIVE,BUSINESSTYPE,TDSDEDUCTEETYPE,POEMAIL,CITY,COUNTRYCODE,AUDITDETAILS.LIST,LEDMULTIADDRESSLIST.LIST,TYPEOFACCOUNT1.LIST");
                    tallyXmlSw.Stop();

                    TimeSpan timeTaken = tallyXmlSw.Elapsed;
                    // Only the Hours component is printed, so whole days are dropped. For example,
                    // 75.5 seconds prints as "00 hour : 01 minute : 15 seconds : 500
                    // milliseconds".
                    string timeTakenString = string.Format("{0:D2} hour : {1:D2} minute : {2:D2} seconds : {3:D3} milliseconds", timeTaken.Hours, timeTaken.Minutes, timeTaken.Seconds, timeTaken.Milliseconds);

                    _logger.Info("ImportWorker" + "|" + Session.UserName + "|" + "XML data fetched from tally for customers. Total time taken : " + timeTakenString + "^");
                    _logger.Info("ImportWorker" + "|" + Session.UserName + "|" + "^");

                    // XmlDocument.Load rejects characters that are not legal in XML, so the
                    // response is cleaned before parsing.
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
                    // With Namespaces = false, element names containing colons load without
                    // declared prefixes. With XmlResolver = null, no external DTDs or entities are
                    // fetched while loading.
                    using (StringReader stringReader = new StringReader(customerXml))
                    using (XmlTextReader xmlTextReader = new XmlTextReader(stringReader) { Namespaces = false, XmlResolver = null })
                        xmlDoc.Load(xmlTextReader);

                    // The descendant axes match LEDGER elements at any depth under
                    // BODY/DATA/COLLECTION. An empty result gives zero iterations and leads to the
                    // "without data" status below.
                    XmlNodeList customerList = xmlDoc.SelectNodes("//BODY//DATA//COLLECTION//LEDGER");

                    _logger.Debug("ImportWorker" + "|" + Session.UserName + "|" + "Received " + customerList.Count.ToString()
                                        + " customers from Tally^");
                    _logger.Debug("ImportWorker" + "|" + Session.UserName + "|" + "^");

                    _logMessage = "Received " + customerList.Count.ToString() + " Ledgers from Tally";
                    LiveLoggingToNewRelic(companyName, "Customer Sync", _functionality, _logMessage);

                    foreach (XmlNode customerItem in customerList)
                    {
                        // One bad record aborts the whole loop: rows already deleted or added in
                        // this run stay, and the remaining ledgers are not processed.
                        int alterId = TallyUtil.ReadInt(customerItem, "ALTERID");
                        int companyId = company.Id;
                        string group = TallyUtil.ReadString(customerItem, "PRIMARYGROUPRESERVEDNAME");
                        string customerName = TallyUtil.ReadAttribute(customerItem, "NAME");
                        // A MASTERID that is not numeric makes Convert.ToInt32 throw, which ends
                        // the sync through the catch block.
                        int masterId = Convert.ToInt32(TallyUtil.ReadString(customerItem, "MASTERID"));
                        string guid = TallyUtil.ReadString(customerItem, "GUID");

                        // Every stored customer row with this GUID is deleted, whatever its group.
                        // A ledger that has moved out of Sundry Debtors therefore loses its
                        // customer row and is not added back. Duplicate rows for one GUID collapse
                        // into at most one.
                        foreach (Customers preExistingCustomerItem in unitOfWork.Customers.GetList().Where(cus => cus.CompanyId.Equals(company.Guid) && cus.Guid.Equals(guid)))
                        {
                            unitOfWork.Customers.Delete(preExistingCustomerItem.Id);
                        }

                        string keyContactPerson = TallyUtil.ReadString(customerItem, "LEDGERCONTACT");
                        string email = TallyUtil.ReadString(customerItem, "EMAIL");
                        string mobileNo = TallyUtil.ReadString(customerItem, "LEDGERMOBILE");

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
                        // This test is case-sensitive and runs before the group is uppercased
                        // below. Only the exact spelling "Sundry Debtors" creates a customer.
                        if (group.Contains("Sundry Debtors"))
                        {
                            // Customers are always inserted fresh after the delete above, so the
                            // posting fields are reset. A re-imported customer is marked unposted
                            // again.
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
                            newCustomer.CreditLimit = creditLimit;
                            newCustomer.Guid = guid;
                            newCustomer.ImportedOn = DateTime.Now;
                            // A fixed placeholder date stands in for "not yet posted", together
                            // with IsPosted = false.
                            newCustomer.PostedOn = new DateTime(2000, 1, 1);
                            newCustomer.IsPosted = false;
                            newCustomer.PostingMessage = "";
                            newCustomer.IsDeleted = false;
                            // PAN and GSTIN are trimmed for customers. The ledger branch below
                            // stores them untrimmed.
                            newCustomer.Pan = pan.Trim();
                            newCustomer.GstNo = gstNo.Trim();
                            newCustomer.GstRegistrationType = gstRegistrationType;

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
                        // The group is uppercased in place, so the cash/bank test is
                        // case-insensitive and LedgerGroup is stored in upper case.
                        group = group.ToUpper();
                        if (group.Contains("CASH-IN-HAND") || group.Contains("BANK ACCOUNTS"))
                        {
                            // Ledgers are updated in place when the GUID already exists for the
                            // company, unlike customers, which are deleted and re-added. A ledger
                            // can also be a customer if its group text matches both tests.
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

                            _logger.Debug("ImportWorker" + "|" + Session.UserName + "|" + "Ledger - " + customerName + " from Company - " + companyName
                                + " added to database" + "^");
                            _logger.Debug("ImportWorker" + "|" + Session.UserName + "|" + "^");
                        }
                        #endregion //Ledgers
                    }

                    // This counts only Sundry Debtors rows. Cash and bank ledgers written in the
                    // same loop are not included.
                    _logMessage = "Total customers saved in database is - " + savedCustomers.ToString();
                    LiveLoggingToNewRelic(companyName, "Customer Sync", _functionality, _logMessage);

                    #region Settings

                    // The status text keeps the double space after the dash and the " .Last"
                    // spacing as written.
                    var value1 = "Success. Total Customers synced -  " + savedCustomers.ToString() + " .Last check time - " +
                            DateTime.Now.ToString(_databaseDateTimeFormat, CultureInfo.InvariantCulture);

                    SaveDayStatusValueInDatabase(
                        unitOfWork,
                        dayStatusList,
                        TextMessageHelper.CustomerSync,
                        value1);
                    // "True" is written only after every ledger has been processed. Any exception
                    // earlier leaves the catch block's "False".
                    SaveValueInSettingsDb(
                        unitOfWork,
                        customerSettings,
                        TextMessageHelper.Process_Customer_Status,
                        "True");
                    // Unlike the day-status values, this uses the current culture's default
                    // DateTime format, not _databaseDateTimeFormat.
                    SaveValueInSettingsDb(
                        unitOfWork,
                        customerSyncTimeSettings,
                        TextMessageHelper.Process_Customer_Time,
                        DateTime.Now.ToString());

                    // Both branches report success to the grid. Only the message differs,
                    // depending on whether any customer rows were saved.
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

                    // This runs after success has been recorded. If it throws, the catch block
                    // resets the status to "False" even though the settings above already say
                    // "True".
                    CheckDeletedCustomers(company, unitOfWork);
                }

                _logMessage = "Sync Completed for CUstomers ";
                LiveLoggingToNewRelic(companyName, "Customer Sync", _functionality, _logMessage);

                _logger.Debug("ImportWorker" + "|" + Session.UserName + "|" + "Sync completed for Customers" + "^");
                _logger.Debug("ImportWorker" + "|" + Session.UserName + "|" + "^");
            }
            catch (Exception ex)
            {
                // The unit of work from the try block has already been disposed, so failure
                // reporting opens a new one.
                using (var unitOfWork = new UnitOfWork(Session.ConnectionString, ConnectionType.MsAccess))
                {
                    SendStatusToDataGridViewAndNewRelic(companyName, "Customer Sync", false, ex.Message);

                    _logMessage = "Exception in customer sync. Exception is - " + ex.Message;
                    LiveLoggingToNewRelic(companyName, "Customer Sync", _functionality, _logMessage);

                    Settings masterSettings = unitOfWork.Settings.GetList().Where(stng => stng.SettingKey.Equals(TextMessageHelper.Process_Customer_Status)).FirstOrDefault();
                    SaveValueInSettingsDb(
                        unitOfWork,
                        masterSettings,
                        TextMessageHelper.Process_Customer_Status,
                        "False");

                    // A "SQL logic error" is only logged and not rethrown, so the caller sees the
                    // method return normally. The day status is not updated for it.
                    if (ex.Message.Contains("SQL logic error"))
                    {
                        ErrorLogger.LogError(_logger, "Customers", ex.Message + "^");
                    }
                    else
                    {
                        Company company = unitOfWork.Company.GetList().Where(cmp => cmp.Name.Equals(companyName)).FirstOrDefault();
                        var dayStatusList = unitOfWork.DayStatus.GetList().Where(ds => ds.Date.Equals(DateTime.Today) && ds.CompanyId.Equals(company.Guid));

                        var value = "Failed. " + ex.Message;
                        SaveDayStatusValueInDatabase(
                            unitOfWork,
                            dayStatusList,
                            TextMessageHelper.CustomerSync,
                            value);
                        // Every other exception is rethrown after the day status is set, so the
                        // caller still sees the failure.
                        throw;
                    }
                }
            }
        }
    }
}
