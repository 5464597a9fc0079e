using DraroTra.Common;
using DraroTra.Tally;
using PriroLio.Models;
using PriroLio.UnitOfWork;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace DraroTra.Import
{
    public partial class ImportController
    {
        /// <summary>
        /// Marks stored customers of the company as deleted when their GUID no longer appears among
        /// the ledgers read from Tally; it never clears the flag on customers that reappear.
        /// </summary>
        private void CheckDeletedCustomers(Company company, PriroLio.UnitOfWork.UnitOfWork uow)
        {
            try
            {
                TallyConnector connector = new TallyConnector(Session.TallyIp, Session.TallyPort);
                List<string> tallyCustomerGuids = new List<string>();

                #region Tally Validation

                // Each session flag is set to its passing value before the check, so a failure
                // left by an earlier run is cleared when this run passes.
                Session.IsTallyOpen = true;

                if (!connector.IsTallyOpen())
                {
                    ErrorLogger.LogError(_logger, "Customer", "Tally is not open for IP - " + Session.TallyIp + ", PORT - " + Session.TallyPort + "^");
                    // The flag is set before throwing so callers can tell which check failed.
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

                if (!connector.IsCompanyOpenInTally(company.CompanyName))
                {
                    ErrorLogger.LogError(_logger, "Customer", "Checking deleted Customers error - Company " + company.CompanyName + " is not open in tally for IP - " + Session.TallyIp + " and PORT - " + Session.TallyPort + "^");
                    Session.IsCompanyOpen = false;
                    throw new Exception("Company " + company.CompanyName + " is not open in tally for IP - " + Session.TallyIp + " and PORT - " + Session.TallyPort);
                }
                #endregion

                var customerList = uow.Customers.GetList().Where(x => x.CompanyId == company.Guid).ToList();
                // Returning here skips the Tally ledger request when there is nothing to compare.
                if (customerList.Count == 0)
                {
                    ErrorLogger.LogError(_logger, "Customer", "No customers found in database for Company: " + company.CompanyName + "^");
                    return;
                }

                string customerXml = connector.GetMasters(company.CompanyName, 0, "Ledgers", @"NAME,GUID,WEBSITE,ALTERID,MASTERID,PARENT,PrimaryGroupReservedName,LANGUAGENAME.LIST,
            MAILINGNAME.LIST,CURRENCYNAME,INCOMETAXNUMBER,BANKDETAILS,IFSCODE,BANKACCHOLDERNAME,BANKBRANCHNAME,BANKBSRCODE,BANKINGCONFIGBANK,GSTREGISTRATIONTYPE,PARTYGSTIN,GSTNATUREOFSUPPLY,GSTREGISTRATIONTYPE,ADDRESS.LIST,
            LEDSTATENAME,COUNTRYNAME,PINCODE,EMAIL,EMAILCC,LEDGERPHONE,LEDGERFAX,LEDGERCONTACT,LEDGERMOBILE,CREDITLIMIT,
            BILLCREDITPERIOD,OPENINGBALANCE,PRICELEVEL,SORTPOSITION,ISRELATEDPARTY,ISCOSTCENTRESON,ISBILLWISEON,ALTEREDON,BILLALLOCATIONS.LIST,PAYMENTDETAILS.LIST,
            COUPAID,INTLTAXNUM,INACTIVE,BUSINESSTYPE,TDSDEDUCTEETYPE,POEMAIL,CITY,COUNTRYCODE,AUDITDETAILS.LIST,LEDMULTIADDRESSLIST.LIST,TYPEOFACCOUNT1.LIST");

                // XmlDocument refuses characters that are invalid in XML, so they are stripped
                // before loading.
                customerXml = connector.CleanInvalidXmlChars(customerXml);

                _httpLogger.Trace("Customer xml -\n" + customerXml);
                _httpLogger.Trace("");

                XmlDocument doc = new XmlDocument();
                // With no resolver, external entities and DTDs in the response are not fetched.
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
                    // A ledger without a GUID node adds whatever ReadString returns to the list,
                    // which can never match a stored customer.
                    string guid = TallyUtil.ReadString(xmlNodeCustomer, "GUID");
                    tallyCustomerGuids.Add(guid);
                }

                // Now match db customers with xml customers and mark deleted ones in db
                foreach (var dbCustomer in customerList)
                {
                    // The match is against the GUIDs of all ledgers returned, not just customer
                    // ledgers, and is case-sensitive, so a GUID differing only in case counts as
                    // missing.
                    if (!tallyCustomerGuids.Contains(dbCustomer.Guid))
                    {
                        dbCustomer.IsDeleted = true;
                        // Only flagged customers are passed to Update; the others are left
                        // untouched.
                        uow.Customers.Update(dbCustomer);
                    }
                }
            }
            catch (Exception ex)
            {
                // Only exceptions whose message contains "SQL logic error" are logged and
                // swallowed; everything else, including the Tally checks above, goes to the
                // caller.
                if (ex.Message.Contains("SQL logic error"))
                {
                    ErrorLogger.LogError(_logger, "Customers", ex.Message + "^");
                }
                else
                    throw;
            }
        }
    }
}
