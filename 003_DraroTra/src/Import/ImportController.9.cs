using DraroTra.Common;
using DraroTra.Tally;
using PriroLio;
using PriroLio.Models;
using PriroLio.UnitOfWork;
using PriroLio.ViewModels;
using Newtonsoft.Json;
using NLog;
using System;
using System.IO;
using System.Linq;
using System.Xml; 

namespace DraroTra.Import
{
    public class ImportController
    {
        static NLog.Logger _logger;
        static NLog.Logger _httpLogger;
        
        #region Sales Order Status Update

        public void UpdateSalesOrderStatus(string companyName)
        {
            try
            {
                // Only orders dated within the last 90 days, up to now, are requested from Tally.
                DateTime fromDate = DateTime.Now.AddDays(-90);
                DateTime toDate = DateTime.Now;

                _logger.Debug("ImportWorker|" + Session.UserName + "|Sync started for SalesOrderStatus^");
                _logger.Debug("ImportWorker|" + Session.UserName + "|^");
                using (UnitOfWork unitOfWork = new UnitOfWork(Session.ConnectionString, DataConnector.DataConnector.ConnectionType))
                {
                    // The company is expected to exist. If no company has this name, company is
                    // null and the next line throws before Tally is contacted.
                    var company = unitOfWork.Company.GetList().Where(x => x.Name == companyName).FirstOrDefault();
                    //Current AlterId in our table
                    var statuses = unitOfWork.OrderStatus.GetList().Where(x => x.CompanyId == company.Guid).ToList();
                    _logger.Debug("ImportWorker|" + Session.UserName + "|Status count in database table - " + statuses.Count() + "^");
                    _logger.Debug("ImportWorker|" + Session.UserName + "|^");

                    // Starting at -1 means that when the company has no statuses yet, Tally is
                    // asked for orders from every alter id. Otherwise only orders at or after the
                    // highest stored alter id are fetched.
                    int fromAlterId = -1;
                    if (statuses.Count > 0)//Do we have orders
                    {
                        fromAlterId = statuses.Max(x => x.AlterId);
                    }

                    TallyConnector connector = new TallyConnector(Session.TallyIp, Session.TallyPort);
                    // Each check below sets its session flag before testing and clears it on
                    // failure, so the flags always reflect the most recent call. Checks run in
                    // order: Tally reachable, not in education mode, then company open.
                    Session.IsTallyOpen = true;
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
                    // Characters that are not valid in XML are removed first, because
                    // XmlDocument.Load rejects them.
                    statusXml = connector.CleanInvalidXmlChars(statusXml);
                    _httpLogger.Trace("Order Status xml -\n" + statusXml);
                    _httpLogger.Trace("");

                    XmlDocument xmlDoc = new XmlDocument();
                    using (StringReader sReader = new StringReader(statusXml))
                    {
                        XmlTextReader xReader = new XmlTextReader(sReader);
                        // The reply is parsed without namespace handling and without resolving
                        // external entities.
                        xReader.Namespaces = false;
                        xReader.XmlResolver = null;
                        using (XmlTextReader xTextReader = xReader)
                        {
                            xmlDoc.Load(xTextReader);
                        }
                    }

                    // Each VOUCHER node in the collection is one order.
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
                        string orderId = TallyUtil.ReadString(node, "REFERENCE");
                        // Both order ids come from the same REFERENCE field.
                        string elmerenOrderId = TallyUtil.ReadString(node, "REFERENCE");
                        bool isCancelled = TallyUtil.ReadBool(node, "ISCANCELLED");
                        bool isDeleted = TallyUtil.ReadBool(node, "ISDELETED");

                        var customerOrder = unitOfWork.CustomerOrder.GetList().Where(cor => cor.VoucherGuid == voucherGuid).FirstOrDefault();
                        if (customerOrder != null)
                        {
                            // A customer order matched by voucher GUID but without an order id
                            // cannot be given a status, so this voucher is skipped.
                            if (customerOrder.OrderId == null)
                            {
                                _logger.Debug("ImportWorker|" + Session.UserName + "|Order Status cannot proceed. No Order found in Database^");
                                continue;
                            }
                            var orderStatus = unitOfWork.OrderStatus.GetList().Where(or => or.VoucherGuid == voucherGuid).FirstOrDefault();
                            //We need to sync
                            if (orderStatus == null)//if cannot find it, add it
                            {
                                orderStatus = new OrderStatus();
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

                                unitOfWork.OrderStatus.Add(orderStatus);

                            }
                            else if (alterId != orderStatus.AlterId)
                            {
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

                                // Old lines are removed before the loop below adds the fresh set,
                                // so a changed voucher never keeps lines from its previous
                                // version.
                                foreach (var orderStatusLine in unitOfWork.OrderStatusLine.GetList().Where(orl => orl.OrderStatusId == orderStatus.OrderId))
                                {
                                    unitOfWork.OrderStatusLine.Delete(orderStatusLine.Id);
                                }

                            }
                            // This loop also runs when the stored alter id is unchanged, so new
                            // lines are added on top of the existing ones for that voucher.
                            foreach (XmlNode subNode in node.SelectNodes("ALLINVENTORYENTRIES.LIST"))
                            {
                                string itemName = TallyUtil.ReadString(subNode, "STOCKITEMNAME");
                                string itemId = TallyUtil.ReadString(subNode, "STOCKITEMGUID");
                                TallyQuantity tq = TallyUtil.ReadQty(subNode, "ACTUALQTY");
                                decimal qty = tq.Quantity;
                                string uom = tq.UOM;
                                // Lines with no pre-closure date keep 1 January 2000 as their
                                // short-close date, so that date stands for "not short-closed" in
                                // the table.
                                DateTime shortClosedDate = new DateTime(2000, 01, 01);

                                // One status line is written per batch allocation, so an item with
                                // two batches gives two lines carrying the same item quantity. An
                                // item entry with no batch allocations writes no line at all.
                                foreach (XmlNode batchNode in subNode.SelectNodes("./BATCHALLOCATIONS.LIST"))
                                {
                                    OrderStatusLine orderStatusLine = new OrderStatusLine();
                                    // Only items already in the local item table get a status
                                    // line; entries for other stock items are skipped without
                                    // logging.
                                    if (unitOfWork.Items.GetList().Where(li => li.ItemId == itemId).FirstOrDefault() != null)
                                    {
                                        orderStatusLine.ItemName = itemName;
                                        orderStatusLine.ItemId = itemId;
                                        orderStatusLine.OrderStatusId = orderStatus.OrderId;
                                        orderStatusLine.Qty = qty;
                                        orderStatusLine.UnitOfMeasure = uom;
                                        orderStatusLine.ShortCloseDate = shortClosedDate;

                                        if (!string.IsNullOrEmpty(TallyUtil.ReadString(batchNode, "ORDERPRECLOSUREDATE")))
                                        {
                                            string sdate = TallyUtil.ReadString(batchNode, "ORDERPRECLOSUREDATE");
                                            // ORDERPRECLOSUREDATE is read as yyyyMMdd: the first
                                            // four characters are the year, the next two the
                                            // month, the last two the day, so "20240315" gives 15
                                            // March 2024. A value shorter than eight characters or
                                            // with non-digits throws here and aborts the whole
                                            // sync.
                                            shortClosedDate = new DateTime(int.Parse(sdate.Substring(0, 4)), int.Parse(sdate.Substring(4, 2)), int.Parse(sdate.Substring(6, 2)));
                                            orderStatusLine.ShortCloseDate = shortClosedDate;
                                        }
                                        // The field name includes a trailing space.
                                        string shortCloseReason = TallyUtil.ReadString(batchNode, "ORDERCLOSUREREASON ");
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
                // SQL errors whose message contains "SQL logic error" are only logged, and the
                // sync ends quietly. Any other exception, including the Tally checks above, goes
                // on to the caller.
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
    }
}
