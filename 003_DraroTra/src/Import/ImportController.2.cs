using NLog;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Xml;
using System.Data;
using DraroTra.Common;
using DraroTra.Tally;
using PriroLio.UnitOfWork;
using Newtonsoft.Json;
using System.IO;



namespace DraroTra.Import
{
    public partial class ImportController
    {
        /// <summary>
        /// Flags stored stock items of one company as deleted when the company's current stock-item
        /// list no longer contains their GUID. The checks run in order: package running, not in
        /// education mode, company open. Each failed check throws, because it is not caught below.
        /// </summary>
        private void CheckDeletedItems(PriroLio.Models.Company company, PriroLio.UnitOfWork.UnitOfWork uow)
        {
            try
            {
                TallyConnector tallyConnector = new TallyConnector(Session.TallyIp, Session.TallyPort);

                List<string> itemIdList = new List<string>();

                // The Session flags are set to their good state before each check and cleared only
                // on failure. They therefore always reflect the most recent check, even if it
                // threw.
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

                if (!tallyConnector.IsCompanyOpenInTally(company.CompanyName))
                {
                    ErrorLogger.LogError(_logger, "Items", "Checking deleted Items: Company " + company.CompanyName + " is not open in tally for IP - " + Session.TallyIp + " and PORT - " + Session.TallyPort + "^");
                    Session.IsCompanyOpen = false;
                    throw new Exception("Company " + company.CompanyName + " is not open in tally for IP - " + Session.TallyIp + " and PORT - " + Session.TallyPort);
                }

                // GetList loads every stored item, and the filter runs in memory. Items are
                // matched to the company by its Guid, so company.Guid must already hold the
                // accounting GUID.
                List<PriroLio.Models.Items> itemList = uow.Items.GetList().Where(x => x.CompanyId == company.Guid).ToList();

                // An empty database list ends the check before any request is sent to the
                // accounting package.
                if (itemList.Count == 0)
                {
                    ErrorLogger.LogError(_logger, "Items", "No items found in database for Company: " + company.CompanyName + "^");
                    return;
                }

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

                // Zero nodes here (for example, a reply laid out differently) leaves the ID list
                // empty. Every stored item of the company is then flagged as deleted.
                XmlNodeList stockItems = xmlDoc.SelectNodes("//BODY//DATA//COLLECTION//STOCKITEM");
                _logger.Debug("ImportWorker|" + Session.UserName + "|Received " + stockItems.Count + " items from Tally^");
                _logger.Debug("ImportWorker|" + Session.UserName + "|^");

                foreach (XmlNode stockItemNode in stockItems)
                {
                    string id = TallyUtil.ReadString(stockItemNode, "GUID");
                    // Every GUID is collected, including duplicates and whatever ReadString
                    // returns for an item with no GUID element. So a stock item without a GUID
                    // protects no stored item.
                    itemIdList.Add(id);
                }

                // Items are only ever flagged, never removed or un-flagged. An item that was
                // flagged and then shows up in the accounting data again stays flagged here.
                foreach (PriroLio.Models.Items item in itemList)
                {
                    // Matching is by exact, case-sensitive string equality on the GUID text. Any
                    // difference in form between the stored ItemId and the GUID read from the
                    // stock item marks the item deleted.
                    if (!itemIdList.Contains(item.ItemId))
                    {
                        item.IsDeleted = true;
                        uow.Items.Update(item);
                    }
                }
            }
            catch (Exception ex)
            {
                // Only database errors carrying this message text are logged and swallowed. Every
                // other failure, including the open-state checks above, reaches the caller.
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
        /// Adds the named company or refreshes its stored record, after the same three checks as
        /// CheckDeletedItems. A failed check throws to the caller.
        /// </summary>
        public void GetCompanyDetails(string companyName)
        {
            try
            {
                TallyConnector tallyConnector = new TallyConnector(Session.TallyIp, Session.TallyPort);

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

                using (PriroLio.UnitOfWork.UnitOfWork uow = new PriroLio.UnitOfWork.UnitOfWork(Session.ConnectionString, OrchidDALBase.ConnectionType.MYSQL))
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

                    // If the reply holds no COMPANY node, the value passed to ReadString is null.
                    // Whatever it returns for that case is written as the company's Guid below.
                    string tallyGuid = TallyUtil.ReadString(xmlDoc.SelectSingleNode("//BODY//DATA//COLLECTION//COMPANY"), "GUID");
                    // The lookup is by name, not GUID. A company renamed in the accounting package
                    // is not found here and is added as a new row, unless UpdateCompanyName has
                    // already renamed the stored record.
                    PriroLio.Models.Company company = uow.Company.GetList().Where(x => x.CompanyName == companyName).FirstOrDefault();

                    // This is always true, so both branches mark the company active.
                    var company_exists = true;

                    if (company == null)
                    {
                        // A new company starts with every sync feature switched on.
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
                        // Assigning the name is a no-op, since the row was found by this exact
                        // name. The Guid is overwritten with the current one on every refresh.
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
                // As in CheckDeletedItems, only database errors with this text are swallowed, and
                // everything else is rethrown.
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
        /// Renames stored companies whose GUID matches a company open in the accounting package but
        /// whose stored name differs. Unlike the methods above, it returns quietly when the package
        /// is closed or in education mode, and it does not check each company's open state.
        /// </summary>
        public void UpdateCompanyName()
        {
            try
            {
                // This opens its connection string through UnitOfWork.GetConnectionString, not
                // Session.ConnectionString as GetCompanyDetails does.
                using (PriroLio.UnitOfWork.UnitOfWork uow = new PriroLio.UnitOfWork.UnitOfWork(PriroLio.UnitOfWork.UnitOfWork.GetConnectionString(), OrchidDALBase.ConnectionType.MYSQL))
                {
                    // All renames in one run share this single timestamp.
                    DateTime importedOn = DateTime.Now;
                    TallyConnector tallyConnector = new TallyConnector(Session.TallyIp, Session.TallyPort);
                    Session.IsTallyOpen = true;
                    if (!tallyConnector.IsTallyOpen())
                    {
                        ErrorLogger.LogError(_logger, "Company ", "Tally is not open for IP - " + Session.TallyIp + ", PORT - " + Session.TallyPort + "^");
                        Session.IsTallyOpen = false;
                        return;
                    }

                    Session.TallyIsEducational = false;
                    if (tallyConnector.IsTallyEducational())
                    {
                        Session.TallyIsEducational = true;
                        ErrorLogger.LogError(_logger, "Company ", "Tally is running in education mode for IP: " + Session.TallyIp + " and PORT: " + Session.TallyPort + "^");
                        return;
                    }
                    foreach (string companyName in tallyConnector.GetCompaniesOpenInTally())
                    {
                        // Null or empty entries in the open-company list are skipped, not queried.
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
                            // If more than one stored row has this GUID, only the first returned
                            // by GetList is renamed.
                            PriroLio.Models.Company existingCompany = uow.Company.GetList().Where(x => x.Guid == guid).FirstOrDefault();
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
                _logger.Fatal("ImportWorker|" + Session.UserName + "|" + ex?.ToString() + "^");
                _logger.Fatal("ImportWorker|" + Session.UserName + "|^");
            }
        }
    }
}
