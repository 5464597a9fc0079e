using DraroTra.Common;
using DraroTra.Tally;
using PriroLio.Models;
using PriroLio.UnitOfWork;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;

namespace DraroTra.Import
{
    public partial class ImportController
    {
        private static NLog.Logger _logger;
        private static NLog.Logger _httpLogger;

        /// <summary>
        /// Flags local stock rows as deleted for items that Tally still lists but for which it
        /// returns no batches today. A null productNames checks every item; otherwise only the
        /// matching names are checked. It stops by throwing if Tally is not open, is in education
        /// mode, or the company is not open.
        /// </summary>
        private void CheckDeletedStocks(Company company, UnitOfWork uow, string[] productNames)
        {
            try
            {
                TallyConnector tallyConnector = new TallyConnector(Session.TallyIp, Session.TallyPort);
                // The flag is set to true before the probe, so a failed probe leaves it false and
                // the Session always reflects the latest check.
                Session.IsTallyOpen = true;
                if (!tallyConnector.IsTallyOpen())
                {
                    ErrorLogger.LogError(ImportController._logger, "Stocks", "Tally is not open for IP - " + Session.TallyIp + ", PORT - " + Session.TallyPort + "^");
                    Session.IsTallyOpen = false;
                    throw new Exception("Tally is not open for IP - " + Session.TallyIp + ", PORT - " + Session.TallyPort);
                }
                // This is reset on every run so that an earlier education-mode result does not
                // linger once Tally is in normal mode again.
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
                    ErrorLogger.LogError(ImportController._logger, "Stocks", "Checking deleted Stocks error - Company " + company.CompanyName + " is not open in tally for IP - " + Session.TallyIp + " and PORT - " + Session.TallyPort + "^");
                    Session.IsCompanyOpen = false;
                    throw new Exception("Company " + company.CompanyName + " is not open in tally for IP - " + Session.TallyIp + " and PORT - " + Session.TallyPort);
                }
                DateTime today = DateTime.Now;
                // If the company has no local stock rows, there is nothing to mark, so the method
                // returns before fetching any masters or sending per-item stock requests.
                if (uow.Stock.GetList().Where(a => a.CompanyId == company.Id).ToList().Count == 0)
                {
                    ErrorLogger.LogError(ImportController._logger, "Stocks", "No stocks found in database for Company: " + company.CompanyName + "^");
                    return;
                }
                string tallyResponse = tallyConnector.GetMasters(company.CompanyName, 0L, "Stock Item", "MASTERID,ALTERID,BASEUNITS,ADDITIONALUNITS,CATEGORY,DENOMINATOR,CONVERSION,MAILINGNAME.LIST,GUID,PARENT,LANGUAGENAME.LIST/NAME.LIST/");
                // Tally output can contain characters that are not legal in XML, and
                // XmlDocument.Load would throw on them, so they are stripped first.
                tallyResponse = tallyConnector.CleanInvalidXmlChars(tallyResponse);
                ImportController._httpLogger.Trace("Item xml -\n" + tallyResponse);
                ImportController._httpLogger.Trace("");
                XmlDocument xmlDocument = new XmlDocument();
                using (StringReader sreTally = new StringReader(tallyResponse))
                {
                    // With Namespaces off, prefixed names are read as plain names. A null
                    // XmlResolver stops the reader from fetching any external DTD or entity
                    // referenced in the response.
                    using (XmlTextReader xtr = new XmlTextReader(sreTally)
                    { Namespaces = false, XmlResolver = null })
                    {
                        xmlDocument.Load(xtr);
                    }
                }
                // The double slashes match at any depth, so extra wrapper elements between BODY,
                // DATA and COLLECTION do not hide items.
                XmlNodeList stocks = xmlDocument.SelectNodes("//BODY//DATA//COLLECTION//STOCKITEM");
                ImportController._logger.Debug("ImportWorker|" + Session.UserName + "|Received " + stocks.Count.ToString() + " items from Tally^");
                ImportController._logger.Debug("ImportWorker|" + Session.UserName + "|^");
                foreach (XmlNode stock in stocks)
                {
                    string name = TallyUtil.ReadAttribute(stock, "NAME");
                    int masterId = TallyUtil.ReadInt(stock, "MASTERID");
                    string itemGuid = TallyUtil.ReadString(stock, "GUID");
                    if (name == "TestItemSample")
                    {
                        ImportController._logger.Info("TestItemSample");
                    }
                    // Items without a NAME attribute are skipped entirely and never cause stock to
                    // be flagged.
                    if (!string.IsNullOrEmpty(name))
                    {
                        if (productNames == null || ImportController.IsProductNameMatched(name, productNames))
                        {
                            // The from and to dates are both today, so only batches reported for
                            // the current day count. An item with batches on other days but none
                            // today is treated as having none.
                            string tallyResponse2 = tallyConnector.GetStock(company.CompanyName, today, today, masterId);
                            tallyResponse2 = tallyConnector.CleanInvalidXmlChars(tallyResponse2);
                            ImportController._httpLogger.Trace("Stock xml -\n" + tallyResponse2);
                            ImportController._httpLogger.Trace("");
                            XmlDocument xdStocks = new XmlDocument();
                            using (StringReader sreStocks = new StringReader(tallyResponse2))
                            {
                                using (XmlTextReader xtrsock = new XmlTextReader(sreStocks)
                                { Namespaces = false, XmlResolver = null })
                                {
                                    xdStocks.Load(xtrsock);
                                }
                            }
                            XmlNodeList xdStocksList = xdStocks.SelectNodes("//BODY//DATA//COLLECTION//BATCH");
                            ImportController._logger.Debug("ImportWorker|" + Session.UserName + "|Received " + xdStocksList.Count.ToString() + " stocks from Tally^");
                            ImportController._logger.Debug("ImportWorker|" + Session.UserName + "|^");
                            // The local item must match on company, master id and GUID together.
                            // If the GUID differs for the same master id, no local item is found
                            // and its stock is left untouched.
                            Items itemExists = uow.Items.GetList().Where((Items a) => a.CompanyId == company.Id && a.TallyMasterId == masterId && a.ItemGuid == itemGuid).FirstOrDefault<Items>();
                            // Stock is flagged only when both conditions hold: Tally reports zero
                            // batches and the item exists locally. An unknown item with no batches
                            // changes nothing.
                            if (xdStocksList.Count == 0 && itemExists != null)
                            {
                                foreach (Stock stockRec in uow.Stock.GetList().Where((Stock a) => a.CompanyId == company.Id && a.ItemId == itemExists.Id).ToList<Stock>())
                                {
                                    // This is a soft delete. The row stays in the table with
                                    // IsDeleted set and is written back through Update.
                                    stockRec.IsDeleted = true;
                                    ImportController._logger.Debug(string.Concat(new string[]
                                    {
                                        "ImportWorker|",
                                        Session.UserName,
                                        "|Stock for Item Name : ",
                                        name,
                                        " is marked deleted as not found in tally for Company: ",
                                        company.CompanyName,
                                        "^"
                                    }));
                                    ImportController._logger.Debug("ImportWorker|" + Session.UserName + "|^");
                                    uow.Stock.Update(stockRec);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Only exceptions whose message contains "SQL logic error" are logged and
                // swallowed. Every other exception, including the Tally and company checks above,
                // is rethrown with its stack trace intact.
                if (ex.Message.Contains("SQL logic error"))
                {
                    ErrorLogger.LogError(ImportController._logger, "Stocks", ex.Message + "^");
                }
                else
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Reads receipt vouchers from Tally for each customer payment on its ImportedOn date and
        /// records one posting confirmation per voucher. A null list only logs. An empty list logs
        /// the start and completion messages with no work in between.
        /// </summary>
        public void UpdateReceipt(List<CustomerPayment> customerList)
        {
            try
            {
                if (customerList == null)
                {
                    ImportController._logger.Debug("ImportWorker|" + Session.UserName + "|No Receipt entries found for Customer Payment Confirmation^");
                    ImportController._logger.Debug("ImportWorker|" + Session.UserName + "|^");
                }
                else
                {
                    ImportController._logger.Debug("ImportWorker|" + Session.UserName + "|Syncing Receipt entries started for Customer Payment Confirmation^");
                    ImportController._logger.Debug("ImportWorker|" + Session.UserName + "|^");
                    foreach (CustomerPayment customerPayment in customerList)
                    {
                        // Each payment gets its own unit of work, so the database work for one
                        // payment is disposed before the next payment starts.
                        using (UnitOfWork uow = new UnitOfWork(Session.ConnectionString, OrchidDALBase.ConnectionType.SQLITE))
                        {
                            // The company is matched by comparing CompanyCode with the payment's
                            // CompanyId as text. When nothing matches, FirstOrDefault gives null,
                            // and the CompanyName access below throws; that exception leaves the
                            // method.
                            Company company = uow.Company.GetList().Where(a => a.CompanyCode == customerPayment.CompanyId.ToString()).FirstOrDefault<Company>();
                            // Tally availability is re-checked for every payment, so a failure
                            // partway through stops the remaining payments, while work already
                            // done for earlier payments stays done.
                            TallyConnector tallyConnector = new TallyConnector(Session.TallyIp, Session.TallyPort);
                            Session.IsTallyOpen = true;
                            if (!tallyConnector.IsTallyOpen())
                            {
                                ErrorLogger.LogError(ImportController._logger, "Receipt", "Tally is not open for IP - " + Session.TallyIp + ", PORT - " + Session.TallyPort + "^");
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
                                ErrorLogger.LogError(ImportController._logger, "Receipt", "Company " + company.CompanyName + " is not open in tally for IP - " + Session.TallyIp + " and PORT - " + Session.TallyPort + "^");
                                Session.IsCompanyOpen = false;
                                throw new Exception("Company " + company.CompanyName + " is not open in tally for IP - " + Session.TallyIp + " and PORT - " + Session.TallyPort);
                            }
                            // ImportedOn is used as both the start and end date, so only vouchers
                            // dated that single day are returned.
                            string tallyResponse = tallyConnector.GetReceipts(company.CompanyName, customerPayment.ImportedOn, customerPayment.ImportedOn, "GUID,ALTERID,MASTERID,DATE,VOUCHERTYPENAME,\r\n            VOUCHERNUMBER,REFERENCE,REFERENCEDATE,PARTYLEDGERNAME,PARTYPINCODE,ISOPTIONAL,EFFECTIVEDATE");
                            tallyResponse = tallyConnector.CleanInvalidXmlChars(tallyResponse);
                            ImportController._httpLogger.Trace("Receipt xml -\n" + tallyResponse);
                            ImportController._httpLogger.Trace("");
                            XmlDocument xmlDocument = new XmlDocument();
                            using (StringReader sreTally = new StringReader(tallyResponse))
                            {
                                using (XmlTextReader xtr = new XmlTextReader(sreTally)
                                { Namespaces = false, XmlResolver = null })
                                {
                                    xmlDocument.Load(xtr);
                                }
                            }
                            XmlNodeList items = xmlDocument.SelectNodes("//BODY//DATA//COLLECTION//VOUCHER");
                            ImportController._logger.Debug("ImportWorker|" + Session.UserName + "|Received " + items.Count.ToString() + " receipt invoices from Tally^");
                            ImportController._logger.Debug("ImportWorker|" + Session.UserName + "|^");
                            foreach (XmlNode item in items)
                            {
                                DateTime voucherDate = TallyUtil.ReadDate(item, "DATE", "YYYYMMDD");
                                string voucherNo = TallyUtil.ReadString(item, "VOUCHERNUMBER");
                                bool isOptional = TallyUtil.ReadBool(item, "ISOPTIONAL");
                                // Any existing confirmations for the same company, payment,
                                // customer, voucher date and number are deleted first. Re-running
                                // for the same day therefore replaces those rows instead of adding
                                // duplicates.
                                foreach (CustomerPaymentPostingConfirmation customerPaymentConfirmationRecord in uow.CustomerPaymentPostingConfirmation.GetList().Where((CustomerPaymentPostingConfirmation a) => a.CompanyId == customerPayment.CompanyId && a.ElmerenPaymentId == customerPayment.PaymentId && a.CustomerId == customerPayment.CustomerId && a.VoucherDate == voucherDate && a.VoucherNo == voucherNo).ToList<CustomerPaymentPostingConfirmation>())
                                {
                                    uow.CustomerPaymentPostingConfirmation.Delete(customerPaymentConfirmationRecord.Id);
                                }
                                CustomerPaymentPostingConfirmation customerPaymentConfirmationRecord2 = new CustomerPaymentPostingConfirmation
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
                                // RetryCount is one more than the value the new object starts
                                // with; with a default of 0, every newly added record starts at 1.
                                customerPaymentConfirmationRecord2.RetryCount = customerPaymentConfirmationRecord2.RetryCount + 1m;
                                uow.CustomerPaymentPostingConfirmation.Add(customerPaymentConfirmationRecord2);
                                ImportController._logger.Debug(string.Concat(new string[]
                                {
                                    "ImportWorker|",
                                    Session.UserName,
                                    "|Customer Payment entry added for Customer: ",
                                    customerPayment.CustomerName,
                                    ", Company : ",
                                    company.CompanyName,
                                    "^"
                                }));
                                ImportController._logger.Debug("ImportWorker|" + Session.UserName + "|^");
                            }
                        }
                    }
                    ImportController._logger.Debug("ImportWorker|" + Session.UserName + "|Syncing Receipt entries completed for Customer Payment Confirmation^");
                    ImportController._logger.Debug("ImportWorker|" + Session.UserName + "|^");
                }
            }
            catch (Exception ex)
            {
                // As in CheckDeletedStocks, only "SQL logic error" messages are swallowed. Any
                // other failure, including a missing company or Tally not being open, propagates
                // to the caller.
                if (ex.Message.Contains("SQL logic error"))
                {
                    ErrorLogger.LogError(ImportController._logger, "Receipt", ex.Message + "^");
                }
                else
                {
                    throw;
                }
            }
        }
    }
}
