using DraroTra.API;
using DraroTra.Common;
using DraroTra.Helpers;
using PriroLio.Models;
using PriroLio.UnitOfWork;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NLog;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DraroTra.Utils
{
    public partial class ApiHelper
    {
        /// <summary>
        /// Builds one request per invoice, with its item and tax lines, and posts them all in a
        /// single call. It returns false only when the HTTP code is rejected or an exception
        /// reaches the outer catch. A body whose status is not "success", or a body with no "data",
        /// still returns true.
        /// </summary>
        public bool PostSalesInvoice(List<SalesInvoice> salesInvoiceList)
        {
            try
            {
                using (var unitOfWork = new UnitOfWork(Session.ConnectionString, OrchidDALBase.ConnectionType.OleDb))
                {
                    _logMessage = "Posting started for Sales Invoices";
                    LiveLoggingToNewRelic(_companyName, "Sales Invoice Post", _functionality, _logMessage);
                    // The error count is reset per run.
                    _errorCount = 0;

                    List<API.salesInvoice> salesInvoiceRequestList = new List<API.salesInvoice>();

                    // The settings rows are read once before the loop so each save can reuse the
                    // existing row. Either row may be null if no setting exists yet.
                    var processApiStatus = unitOfWork.Settings.GetList().Where(x => x.SettingsId == TextMessageHelper.Process_Api_Status).FirstOrDefault();
                    var processApiTime = unitOfWork.Settings.GetList().Where(x => x.SettingsId == TextMessageHelper.Process_Api_Time).FirstOrDefault();

                    SyncStatus salesInvoiceSyncStatus = GetSyncStatusObject(unitOfWork, TextMessageHelper.SalesInvoices);
                    // The sync status is saved as started before any work. Only a parsed "success"
                    // body moves it to PostEnded, and only the error paths move it to
                    // ApiErrorForOthers.
                    SaveSyncStatusInDb(unitOfWork, salesInvoiceSyncStatus, SyncStatusCondition.PostStarting);

                    foreach (var salesInvoice in salesInvoiceList)
                    {
                        string guid = salesInvoice.CompanyId;
                        var company = unitOfWork.Company.GetList().Where(x => x.CompanyId == guid).FirstOrDefault();
                        // An invoice whose company is not in the database is left out of the
                        // request and never marked. Its id will not be in the response, so it
                        // keeps its current state.
                        if (company != null)
                        {
                            _logger.Debug("ApiHelper" + "|" + Session.UserName + "|" + "Processing sales invoice: SalesInvoiceNo - " + salesInvoice.SalesInvoiceNo + ", Voucher Type - " + salesInvoice.VoucherType + ", Voucher Date - " + salesInvoice.SalesInvoiceDate.ToString() + ", Company Name - " + company.CompanyName + "^");
                            _logger.Debug("ApiHelper" + "|" + Session.UserName + "|" + "^");
                            _logMessage = "Processing sales invoice: SalesInvoiceNo - " + salesInvoice.SalesInvoiceNo + ", Voucher Type - " + salesInvoice.VoucherType + ", Voucher Date - " + salesInvoice.SalesInvoiceDate.ToString() + ", Company Name - " + company.CompanyName;
                            LiveLoggingToNewRelic(_companyName, "Sales Invoice Post", _functionality, _logMessage);
                        }
                        else
                        {
                            // This sets the process flag to "False" but does not stop the loop.
                            // The rest of the invoices are still posted.
                            SaveValueInSettingsDb(unitOfWork, processApiStatus, TextMessageHelper.Process_Api_Status, "False");
                            ErrorLogger.LogError(_logger, "Sales Invoice", "Company with guid: " + guid + " not found in database" + "^");
                            SendStatusToDataGridViewAndNewRelic(_companyName, "Sales Invoice Post", false, "Company with guid: " + guid + " not found in database", false);

                            _logMessage = "Company with guid: " + guid + " not found in database";
                            LiveLoggingToNewRelic(_companyName, "Sales Invoice Post", _functionality, _logMessage);
                            continue;
                        }

                        API.salesInvoice salesInvoiceRequest = new API.salesInvoice();

                        salesInvoiceRequest.salesInvoiceId = salesInvoice.SalesInvoiceId;
                        salesInvoiceRequest.salesInvoiceNo = salesInvoice.SalesInvoiceNo;
                        salesInvoiceRequest.salesInvoiceDate = salesInvoice.SalesInvoiceDate;
                        salesInvoiceRequest.elmerenOrderId = salesInvoice.ElmerenOrderId;
                        salesInvoiceRequest.buyerAddress1 = salesInvoice.BuyerAddress1;
                        salesInvoiceRequest.buyerAddress2 = salesInvoice.BuyerAddress2;
                        salesInvoiceRequest.buyerAddress3 = salesInvoice.BuyerAddress3;
                        salesInvoiceRequest.buyerCustomerName = salesInvoice.BuyerCustomerName;
                        salesInvoiceRequest.buyerGstin = salesInvoice.BuyerGstin;
                        salesInvoiceRequest.buyerState = salesInvoice.BuyerState;
                        salesInvoiceRequest.companyId = salesInvoice.CompanyId;
                        salesInvoiceRequest.customerId = salesInvoice.CustomerId;
                        salesInvoiceRequest.narration = salesInvoice.Narration;
                        salesInvoiceRequest.originalInvoiceDate = salesInvoice.OriginalInvoiceDate;
                        salesInvoiceRequest.originalInvoiceNo = salesInvoice.OriginalInvoiceNo;
                        salesInvoiceRequest.paymentTerms = salesInvoice.PaymentTerms;
                        salesInvoiceRequest.shipToAddress1 = salesInvoice.ShipToAddress1;
                        salesInvoiceRequest.shipToAddress2 = salesInvoice.ShipToAddress2;
                        salesInvoiceRequest.shipToAddress3 = salesInvoice.ShipToAddress3;
                        salesInvoiceRequest.shipToCustomerName = salesInvoice.ShipToCustomerName;
                        salesInvoiceRequest.shipToGstin = salesInvoice.ShipToGstin;
                        salesInvoiceRequest.shipToState = salesInvoice.ShipToState;
                        salesInvoiceRequest.isCancelled = salesInvoice.IsCancelled;
                        salesInvoiceRequest.isDeleted = salesInvoice.IsDeleted;
                        salesInvoiceRequest.transactionType = salesInvoice.TransactionType;
                        salesInvoiceRequest.voucherType = salesInvoice.VoucherType;

                        // Lines are matched on the local SalesInvoiceId. An invoice with no lines
                        // is still sent, with empty lists.
                        var salesInvoiceItemLinesList = unitOfWork.SalesInvoiceItemLines.GetList().Where(x => x.SalesInvoiceId == salesInvoice.SalesInvoiceId).ToList();
                        foreach (var salesInvoiceItemLines in salesInvoiceItemLinesList)
                        {
                            API.salesInvoiceitemLines salesInvoiceitemLines = new API.salesInvoiceitemLines();
                            salesInvoiceitemLines.amount = salesInvoiceItemLines.Amount;
                            salesInvoiceitemLines.discount = salesInvoiceItemLines.Discount;
                            salesInvoiceitemLines.itemId = salesInvoiceItemLines.ItemId;
                            salesInvoiceitemLines.itemName = salesInvoiceItemLines.ItemName;
                            salesInvoiceitemLines.ledgerName = salesInvoiceItemLines.LedgerName;
                            salesInvoiceitemLines.qty = salesInvoiceItemLines.Qty;
                            salesInvoiceitemLines.rate = salesInvoiceItemLines.Rate;
                            salesInvoiceitemLines.taxRate = salesInvoiceItemLines.TaxRate;
                            salesInvoiceitemLines.hsnCode = salesInvoiceItemLines.HsnCode;

                            // changing all null string values to an empty string
                            salesInvoiceitemLines = (API.salesInvoiceitemLines)Helpers.ReplaceNullsWithEmptyString(salesInvoiceitemLines);
                            salesInvoiceRequest.salesInvoiceLinesItemList.Add(salesInvoiceitemLines);
                        }

                        var taxesAndChargesLinesList = unitOfWork.TaxAndChargesLines.GetList().Where(x => x.SalesInvoiceId == salesInvoice.SalesInvoiceId).ToList();
                        foreach (var taxesAndChargesLines in taxesAndChargesLinesList)
                        {
                            API.taxesAndChargesLines request = new API.taxesAndChargesLines();
                            request.amount = taxesAndChargesLines.Amount;
                            request.ledgerName = taxesAndChargesLines.LedgerName;
                            request.percentageRate = taxesAndChargesLines.PercentageRate;
                            request.taxType = taxesAndChargesLines.TaxType;

                            // changing all null string values to an empty string
                            request = (API.taxesAndChargesLines)Helpers.ReplaceNullsWithEmptyString(request);
                            salesInvoiceRequest.taxesAndChargesLinesList.Add(request);
                        }

                        // changing all null string values to an empty string
                        salesInvoiceRequest = (API.salesInvoice)Helpers.ReplaceNullsWithEmptyString(salesInvoiceRequest);
                        salesInvoiceRequestList.Add(salesInvoiceRequest);
                    }

                    _logger.Debug("ApiHelper" + "|" + Session.UserName + "|" + "Begin api call for Sales Invoices for url - " + Session.BaseUrl + Enum.ApiType.tally.ToString() + "/" + Enum.ApiType.salesInvoice.ToString() + "^");
                    _logger.Debug("ApiHelper" + "|" + Session.UserName + "|" + "^");
                    _logMessage = "Begin api call for Sales Invoices for url - " + Session.BaseUrl + Enum.ApiType.tally.ToString() + "/" + Enum.ApiType.salesInvoice.ToString();
                    LiveLoggingToNewRelic(_companyName, "Sales Invoice Post", _functionality, _logMessage);
                    _logger.Info("ApiHelper" + "|" + Session.UserName + "|" + "Post Sales Invoice started...^");
                    _logger.Info("ApiHelper" + "|" + Session.UserName + "|" + "^");

                    // An empty input list, or one where every company was missing, still
                    // serializes to "[]" and is posted.
                    string data = JsonConvert.SerializeObject(salesInvoiceRequestList);

                    _logMessage = "Sales Invoice json body";
                    LiveLoggingToNewRelic(_companyName, "Sales Invoice Post", _functionality, _logMessage);
                    _logMessage = data;
                    LiveLoggingToNewRelic(_companyName, "Sales Invoice Post", _functionality, _logMessage);

                    ApiResponse apiResponse = new ApiResponse();
                    // The list object is passed, not the "data" string. The serialized string
                    // above is used only for the live log.
                    apiResponse = RestUtility.PostData(salesInvoiceRequestList, Session.BaseUrl + Enum.ApiType.tally.ToString() + "/" + Enum.ApiType.salesInvoice.ToString(), Enum.RequestType.SalesInvoice);

                    // ResponseCode is a string, so both the numeric and the text form of success
                    // are accepted. Anything else, including an empty code, is treated as an
                    // error.
                    if (apiResponse.ResponseCode != "200" && apiResponse.ResponseCode != "OK")
                    {
                        SaveValueInSettingsDb(unitOfWork, processApiStatus, TextMessageHelper.Process_Api_Status, "False");
                        ErrorLogger.LogError(_logger, "Sales Invoice", "Code - " + apiResponse.ResponseCode + ", Response - " + apiResponse.ExceptionMessage + "^");

                        SaveSyncStatusInDb(unitOfWork, salesInvoiceSyncStatus, SyncStatusCondition.ApiErrorForOthers);

                        _salesInvoiceLogger.Fatal("ApiHelper" + "|" + Session.UserName + "|" + "Code - " + apiResponse.ResponseCode + ", Response - " + apiResponse.ExceptionMessage + "^");
                        _salesInvoiceLogger.Fatal("ApiHelper" + "|" + Session.UserName + "|" + "^");

                        SendStatusToDataGridViewAndNewRelic(_companyName, "Sales Invoice Post", false, "Code - " + apiResponse.ResponseCode + ", Response - " + apiResponse.ExceptionMessage, false);

                        _logMessage = "Code - " + apiResponse.ResponseCode + ", Response - " + apiResponse.ExceptionMessage;
                        LiveLoggingToNewRelic(_companyName, "Sales Invoice Post", _functionality, _logMessage);

                        return false;
                    }

                    string json = apiResponse.Response;
                    // A missing "status" key makes ToString throw on null. The outer catch handles
                    // that, so a malformed body returns false.
                    string resultStatus = JObject.Parse(json)["status"].ToString();
                    int salesInvoicePostedCount = 0;

                    // Any other status skips the per-invoice update and the settings writes. No
                    // invoice is marked, the sync status stays at PostStarting, and the method
                    // still returns true.
                    if (resultStatus.ToLower() == "success")
                    {
                        _logMessage = "Sales Invoice Posting success";
                        LiveLoggingToNewRelic(_companyName, "Sales Invoice Post", _functionality, _logMessage);

                        try
                        {
                            // Children() returns a struct, so "?." makes this a nullable. When
                            // "data" is absent, reading .Value throws "Nullable object must have a
                            // value.", which the catch below tests for by message text.
                            var dataResult = JObject.Parse(json)["data"]?.Children();

                            foreach (var result in dataResult.Value)
                            {
                                string salesInvoiceId = result["salesInvoiceId"]?.ToString();

                                // Entries are matched to the caller's list by id. An id that was
                                // not sent is skipped. A repeated id updates the same invoice
                                // again and is counted twice.
                                var salesInvoiceData = salesInvoiceList.Where(x => x.SalesInvoiceId == salesInvoiceId).FirstOrDefault();

                                if (salesInvoiceData != null)
                                {
                                    // IsPosted comes from each entry's own "status".
                                    // PostingMessage below holds the overall response status, so
                                    // it reads "success" even for an entry that failed.
                                    salesInvoiceData.IsPosted = CheckSuccess(result["status"]?.ToString(), "status");
                                    salesInvoiceData.PostingMessage = resultStatus;
                                    // The count goes up on every returned entry, whether or not
                                    // that entry succeeded.
                                    salesInvoiceData.RetryCount += 1;
                                    // The time comes from the API response, not the local clock,
                                    // so every invoice in one call gets the same value.
                                    salesInvoiceData.PostedOn = apiResponse.Timestamp;

                                    unitOfWork.SalesInvoice.Update(salesInvoiceData);
                                    // This counts returned entries that matched an invoice, not
                                    // successful ones. For example, 3 matched entries of which 1
                                    // failed still log "posted count - 3".
                                    salesInvoicePostedCount++;
                                }
                            }

                            _logMessage = "Sales Invoice posted count - " + salesInvoicePostedCount.ToString();
                            LiveLoggingToNewRelic(_companyName, "Sales Invoice Post", _functionality, _logMessage);

                            // This write runs whenever the response is parsed. It replaces the
                            // "False" stored earlier for invoices whose company was missing.
                            SaveValueInSettingsDb(unitOfWork, processApiStatus, TextMessageHelper.Process_Api_Status, "True");
                            // This stores local time formatted with the current culture.
                            SaveValueInSettingsDb(unitOfWork, processApiTime, TextMessageHelper.Process_Api_Time, DateTime.Now.ToString());

                            SaveSyncStatusInDb(unitOfWork, salesInvoiceSyncStatus, SyncStatusCondition.PostEnded);
                        }
                        catch (Exception ex)
                        {
                            _logMessage = ex.Message;
                            LiveLoggingToNewRelic(_companyName, "Sales Invoice Post", _functionality, _logMessage);

                            SaveValueInSettingsDb(unitOfWork, processApiStatus, TextMessageHelper.Process_Api_Status, "False");

                            // This branch does not rethrow or change the sync status. The method
                            // goes on to the app log and returns true, with the posted count still
                            // 0.
                            if (ex.Message.Contains("Nullable object must have a value."))
                            {
                                ErrorLogger.LogError(_logger, "Sales Invoice", "Sales Invoice API does not contain any data in the response." + "^");
                                SendStatusToDataGridViewAndNewRelic(_companyName, "Sales Invoice Post", false, "Sales Invoice API does not contain any data in the response.", false);
                            }
                            else
                            {
                                SaveSyncStatusInDb(unitOfWork, salesInvoiceSyncStatus, SyncStatusCondition.ApiErrorForOthers);

                                _salesInvoiceLogger.Fatal("ApiHelper" + "|" + Session.UserName + "|" + "Code - " + apiResponse.ResponseCode + ", Response - " + apiResponse.ExceptionMessage + "^");
                                _salesInvoiceLogger.Fatal("ApiHelper" + "|" + Session.UserName + "|" + "^");

                                _alertLog.Fatal("ApiHelper" + "|" + Session.UserName + "|" + "Code - " + apiResponse.ResponseCode + ", Response - " + apiResponse.ExceptionMessage + "^");
                                _alertLog.Fatal("ApiHelper" + "|" + Session.UserName + "|" + "^");

                                SendStatusToDataGridViewAndNewRelic(_companyName, "Sales Invoice Post", false, "Code - " + apiResponse.ResponseCode + ", Response - " + apiResponse.ExceptionMessage, false);

                                // Rethrowing hands control to the outer catch. That catch sets
                                // Process_Api_Status to "False" again, logs once more and returns
                                // false.
                                throw;
                            }
                        }
                    }

                    _appLogger.Info("ImportWorker" + "|" + Session.UserName + "|" + "Posted " + salesInvoicePostedCount.ToString() + " Sales Invoices" + "^");
                    _appLogger.Info("ImportWorker" + "|" + Session.UserName + "|" + "^");
                }

                _logger.Info("ApiHelper" + "|" + Session.UserName + "|" + "Sales Invoice posting completed^");
                _logger.Info("ApiHelper" + "|" + Session.UserName + "|" + "^");

                return true;
            }
            catch (Exception ex)
            {
                // The first unit of work has already been disposed when control reaches here, so a
                // new one is opened to record the failure flag.
                using (var unitOfWork = new UnitOfWork(Session.ConnectionString, OrchidDALBase.ConnectionType.OleDb))
                {
                    _logMessage = ex.Message;
                    LiveLoggingToNewRelic(_companyName, "Sales Invoice Post", _functionality, _logMessage);

                    // This is looked up again because the earlier variable is out of scope. It may
                    // be null if no such setting exists.
                    var processApiStatus = unitOfWork.Settings.GetList().Where(x => x.SettingsId == TextMessageHelper.Process_Api_Status).FirstOrDefault();

                    SaveValueInSettingsDb(unitOfWork, processApiStatus, TextMessageHelper.Process_Api_Status, "False");

                    _logger.Fatal("ApiHelper" + "|" + Session.UserName + "|" + ex + "^");
                    _logger.Fatal("ApiHelper" + "|" + Session.UserName + "|" + "^");

                    _alertLog.Fatal("ApiHelper" + "|" + Session.UserName + "|" + ex + "^");
                    _alertLog.Fatal("ApiHelper" + "|" + Session.UserName + "|" + "^");

                    SendStatusToDataGridViewAndNewRelic(_companyName, "Sales Invoice Post", false, ex.Message, false);

                    return false;
                }
            }
        }
    }
}
