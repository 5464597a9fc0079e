using System;
using System.Collections.Generic;
using System.Linq;
using DraroTra.Common;
using Newtonsoft.Json;
using DraroTra.API;
using Newtonsoft.Json.Linq;
using DraroTra.Enum;
using PriroLio.UnitOfWork;
using NLog;
using PriroLio.Models;
using BeltaTix;
using DraroTra.Helpers;
using static DraroTra.Utils.LogHelper;

namespace DraroTra.Utils
{
    public partial class ApiHelper
    {
        /// <summary>
        /// Posts the given stocks in one request and records the per-item result on each stock,
        /// along with the status flag, time and sync status in the database. Returns true on
        /// success or a non-"success" status, and false on a non-success response code or an
        /// exception.
        /// </summary>
        public bool PostStock(List<PriroLio.Models.Stock> stockList)
        {
            try
            {
                _errorCount = 0;
                using (var unitOfWork = new UnitOfWork(Session.ConnectionString))
                {
                    _logMessage = "Posting started for Stocks";
                    LiveLoggingToNewRelic(_companyName, "Stock Post", _functionality, _logMessage);
                    List<DraroTra.API.stock> stockArray = new List<DraroTra.API.stock>();

                    // Either setting may be null here. SaveValueInSettingsDb is given the key so
                    // it can save the value even when the row is missing.
                    Settings processAPIStatus = unitOfWork.Settings.GetList().Where(x => x.Key == TextMessageHelper.Process_Api_Status).FirstOrDefault();
                    Settings processAPITime = unitOfWork.Settings.GetList().Where(x => x.Key == TextMessageHelper.Process_Api_Time).FirstOrDefault();

                    PriroLio.Models.SyncStatus syncStatusObject = GetSyncStatusObject(unitOfWork, TextMessageHelper.Stocks);

                    // PostStarting is saved before any item is checked. It is replaced by
                    // PostEnded or ApiErrorForOthers only on the paths that write them.
                    SaveSyncStatusInDb(unitOfWork, syncStatusObject, SyncStatusCondition.PostStarting);

                    foreach (var stock in stockList)
                    {
                        var company = unitOfWork.Company.GetList().Where(x => x.Guid == stock.CompanyId).FirstOrDefault();
                        if (company != null)
                        {
                            _logger.Debug("ApiHelper|" + Session.UserName + "|Processing stock: Company Name - " + company.CompanyName
                            + ", Item Id - " + stock.ItemId + "^");
                            _logger.Debug("ApiHelper|" + Session.UserName + "|^");

                            _logMessage = "Processing stock: " + $"Company Name - {company.CompanyName}, Item Id - {stock.ItemId}";
                            LiveLoggingToNewRelic(_companyName, "Stock Post", _functionality, _logMessage);
                        }
                        else
                        {
                            // A stock whose company is missing sets the status flag to "False" and
                            // is left out of the request, but the batch goes on. A later
                            // successful response sets the flag back to "True".
                            SaveValueInSettingsDb(unitOfWork, processAPIStatus, TextMessageHelper.Process_Api_Status, "False");
                            ErrorLogger.LogError(_logger, "Stock", $"Company with guid: {stock.CompanyId} not found in database^");
                            SendStatusToDataGridViewAndNewRelic(_companyName, "Stock Post", false,
                                $"Company with guid: {stock.CompanyId} not found in database", false);

                            _logMessage = $"Company with guid: {stock.CompanyId} not found in database";
                            LiveLoggingToNewRelic(_companyName, "Stock Post", _functionality, _logMessage);
                            continue;
                        }
                        DraroTra.API.stock t = new DraroTra.API.stock();
                        t.amount = stock.Amount;
                        t.companyId = stock.CompanyId;
                        t.godown = stock.Godown;
                        t.itemId = stock.ItemId;
                        t.qty = stock.Qty;
                        t.timestamp = stock.Timestamp;

                        // Null fields are replaced with empty strings before the object is added,
                        // so the posted JSON has "" rather than null for those fields.
                        t = (DraroTra.API.stock)Helpers.ReplaceNullsWithEmptyString(t);
                        stockArray.Add(t);
                    }

                    _logger.Info("ApiHelper|" + Session.UserName + "|Begin api call for Stock for url - " +
                        Session.BaseUrl + ApiType.tally.ToString() + "/" + ApiType.stock.ToString() + "^");
                    _logger.Info("ApiHelper|" + Session.UserName + "|^");

                    _logMessage = "Begin api call for Stock for url - " +
                        Session.BaseUrl + ApiType.tally.ToString() + "/" + ApiType.stock.ToString();
                    LiveLoggingToNewRelic(_companyName, "Stock Post", _functionality, _logMessage);

                    _logger.Info("ApiHelper|" + Session.UserName + "|Post Stocks started...^");
                    _logger.Info("ApiHelper|" + Session.UserName + "|^");


                    // This string is only sent to live logging. PostData receives the list itself
                    // and does its own serialization.
                    string queryString = JsonConvert.SerializeObject(stockArray);

                    _logMessage = "Item json body";
                    LiveLoggingToNewRelic(_companyName, "Stock Post", _functionality, _logMessage);
                    _logMessage = queryString;
                    LiveLoggingToNewRelic(_companyName, "Stock Post", _functionality, _logMessage);

                    ApiResponse apiResponse = new ApiResponse();

                    // The list is posted even when it is empty, for example when every company
                    // lookup failed.
                    apiResponse = RestUtility.PostData(stockArray, Session.BaseUrl + ApiType.tally.ToString() + "/" + ApiType.stock.ToString(), RequestType.Stock);

                    // The call counts as successful only when the response code is "200" or "OK".
                    // Any other value sets the status flag to "False" and the sync status to
                    // ApiErrorForOthers, then returns false without reading the body.
                    if (apiResponse.ResponseCode != "200" && apiResponse.ResponseCode != "OK")
                    {
                        SaveValueInSettingsDb(unitOfWork, processAPIStatus, TextMessageHelper.Process_Api_Status, "False");

                        ErrorLogger.LogError(_logger, "Stock",
                            $"Code - {apiResponse.ResponseCode}, Response - {apiResponse.ExceptionMessage}^");
                        SaveSyncStatusInDb(unitOfWork, syncStatusObject,
                            SyncStatusCondition.ApiErrorForOthers);
                        _stockLogger.Fatal("ApiHelper|" + Session.UserName + "|" + $"Code - {apiResponse.ResponseCode}, Response - {apiResponse.ExceptionMessage}^");
                        _stockLogger.Fatal("ApiHelper|" + Session.UserName + "|^");
                        SendStatusToDataGridViewAndNewRelic
                            (_companyName, "Stock Post", false,
                            $"Code - {apiResponse.ResponseCode}, Response - {apiResponse.ExceptionMessage}", false);

                        _logMessage = $"Code - {apiResponse.ResponseCode}, Response - {apiResponse.ExceptionMessage}";
                        LiveLoggingToNewRelic(_companyName, "Stock Post", _functionality, _logMessage);
                        return false;
                    }

                    string response = apiResponse.Response;
                    // The body must be a JSON object with a "status" field. If it is missing,
                    // `ToString()` on null throws and the outer catch returns false.
                    string status = JObject.Parse(response)["status"].ToString();
                    int stockCount = 0;
                    // The comparison ignores case, so "Success" and "SUCCESS" pass. Any other
                    // status skips all record updates but still returns true, with a posted count
                    // of 0.
                    if (status.ToLower() == "success")
                    {
                        _logMessage = "Stock Posting success";
                        LiveLoggingToNewRelic(_companyName, "Stock Post", _functionality, _logMessage);
                        try
                        {
                            // `Children()` behind `?.` gives a nullable enumerable, so when the
                            // response has no "data" field `.Value` throws
                            // InvalidOperationException with "Nullable object must have a value."
                            // The catch below looks for that exact message.
                            foreach (var data in (JObject.Parse(response)["data"]?.Children()).Value)
                            {
                                string itemId = data["itemId"]?.ToString();
                                // Records are matched by ItemId, and only the first stock with
                                // that id is updated. Response entries that match no stock in the
                                // list are ignored and not counted.
                                var stock = stockList.Where(x => x.ItemId == itemId).FirstOrDefault();
                                if (stock != null)
                                {
                                    // IsPosted follows the per-item status, while PostingMessage
                                    // holds the overall response status. A failed item can
                                    // therefore carry the message "success".
                                    stock.IsPosted = CheckSuccess(data["status"]?.ToString(), "status");
                                    stock.PostingMessage = status;
                                    // RetryCount goes up by one for every item returned in the
                                    // response, whether that item succeeded or not.
                                    stock.RetryCount = (stock.RetryCount) + 1;
                                    // PostedOn takes the timestamp from the API response, not the
                                    // local clock.
                                    stock.PostedOn = apiResponse.Timestamp;
                                    unitOfWork.Stock.Update(stock);
                                    stockCount++;
                                }
                            }

                            _logMessage = "Stock posted count - " + stockCount;
                            LiveLoggingToNewRelic(_companyName, "Stock Post", _functionality, _logMessage);

                            // The status flag is set to "True" and the time is saved only after
                            // every returned item has been updated.
                            SaveValueInSettingsDb(unitOfWork, processAPIStatus, TextMessageHelper.Process_Api_Status, "True");
                            // The time is stored as local time in the current culture's format, so
                            // whoever reads it back must parse it the same way.
                            SaveValueInSettingsDb(unitOfWork, processAPITime, TextMessageHelper.Process_Api_Time, System.DateTime.Now.ToString());

                            SaveSyncStatusInDb(unitOfWork, syncStatusObject,
                                SyncStatusCondition.PostEnded);
                        }
                        catch (Exception x)
                        {
                            _logMessage = x.Message;
                            LiveLoggingToNewRelic(_companyName, "Stock Post", _functionality, _logMessage);

                            SaveValueInSettingsDb(unitOfWork, processAPIStatus, TextMessageHelper.Process_Api_Status, "False");
                            // A missing "data" field is logged and shown, but not rethrown. The
                            // sync status is left at PostStarting, and the method still goes on to
                            // return true. Any other failure is rethrown to the outer catch, which
                            // returns false.
                            if (x.Message.Contains("Nullable object must have a value."))
                            {
                                ErrorLogger.LogError(_logger, "Stock",
                                $"Stock API does not contain any data in the response.^");

                                SendStatusToDataGridViewAndNewRelic(_companyName
                                , "Stock Post", false, "Stock API does not contain any data in the response.", false);
                            }
                            else
                            {
                                SaveSyncStatusInDb(unitOfWork, syncStatusObject,
                                    SyncStatusCondition.PostEnded);
                                _stockLogger.Fatal("ApiHelper|" + Session.UserName + "|Stock API does not contain any data in the response.^");
                                _stockLogger.Fatal("ApiHelper|" + Session.UserName + "|^");
                                _alertLog.Fatal("ApiHelper|" + Session.UserName + "|Stock API does not contain any data in the response.^");
                                _alertLog.Fatal("ApiHelper|" + Session.UserName + "|^");
                                SendStatusToDataGridViewAndNewRelic(_companyName
                                , "Stock Post", false, "Stock API does not contain any data in the response.", false);

                                // Rethrowing sends control to the outer catch. That catch writes
                                // Process_Api_Status "False" again through a fresh unit of work
                                // and returns false.
                                throw;
                            }
                        }
                    }

                    _appLogger.Debug("ImportWorker|" + Session.UserName + "|Posted " + stockCount + " Stocks^");
                    _appLogger.Debug("ImportWorker|" + Session.UserName + "|^");
                }
                _logger.Info("ApiHelper|" + Session.UserName + "|Stock posting completed^");
                _logger.Info("ApiHelper|" + Session.UserName + "|^");

                return true;
            }
            catch (Exception ex)
            {
                // The unit of work from the try block has already been disposed here, so a new one
                // is opened just to record the failure.
                using (var unitOfWork = new UnitOfWork(Session.ConnectionString))
                {
                    _logMessage = $"{ex.Message}";
                    LiveLoggingToNewRelic(_companyName, "Stock Post", _functionality, _logMessage);

                    Settings processAPIStatus = unitOfWork.Settings.GetList().Where(x => x.Key == TextMessageHelper.Process_Api_Status).FirstOrDefault();
                    SaveValueInSettingsDb(unitOfWork, processAPIStatus, TextMessageHelper.Process_Api_Status, "False");
                    _logger.Fatal("ApiHelper|"+Session.UserName+"|" + ex.ToString() + "^");
                    _logger.Fatal("ApiHelper|" + Session.UserName + "|^");
                    _alertLog.Fatal("ApiHelper|" + Session.UserName + "|" + ex.ToString() + "^");
                    _alertLog.Fatal("ApiHelper|" + Session.UserName + "|^");
                    SendStatusToDataGridViewAndNewRelic(_companyName, "Stock Post", false, ex.Message, false);
                    return false;
                }
            }
        }

        /// <summary>
        /// Posts order confirmation status for orders whose company exists in the local database.
        /// Returns false on a non-success response code or on any exception. Unlike stock posting,
        /// it writes no settings or sync status.
        /// </summary>
        public static bool PostCustomerOrder(List<PriroLio.Models.CustomerOrder> customerOrderList)
        {
            try
            {
                using (var unitOfWork = new UnitOfWork(Session.ConnectionString))
                {
                    List<DraroTra.API.customerOrderPost> customerOrderArray = new List<DraroTra.API.customerOrderPost>();

                    foreach (var customerOrder in customerOrderList)
                    {
                        // Orders whose TallyCompanyId matches no company are only logged and left
                        // out of the request.
                        var company = unitOfWork.Company.GetList().Where(x => x.Guid == customerOrder.TallyCompanyId).FirstOrDefault();
                        if (company != null)
                        {
                            _logger.Debug("ApiHelper|" + Session.UserName + "|Processing customer order status: Company Name - " + company.CompanyName
                                + ", ElmeRen Order Id - " + customerOrder.ElmerenOrderId + "^");
                            _logger.Debug("ApiHelper|" + Session.UserName + "|^");
                        }
                        else
                        {
                            ErrorLogger.LogError(_logger, "Post Customer Order", $"Company with guid: {customerOrder.TallyCompanyId} not found in database^");
                            continue;
                        }
                        customerOrderPost co = new customerOrderPost();
                        co.elmerenOrderId = customerOrder.ElmerenOrderId;
                        co.companyId = customerOrder.TallyCompanyId;
                        co.isPosted = customerOrder.IsPosted;
                        co.message = customerOrder.PostingMessage;
                        co = (DraroTra.API.customerOrderPost)Helpers.ReplaceNullsWithEmptyString(co);
                        customerOrderArray.Add(co);
                    }
                    _logger.Debug("ApiHelper|" + Session.UserName + "|Begin api call for Customer Order Status for url - " +
                       Session.BaseUrl + ApiType.tally.ToString() + "/" + ApiType.customerOrder.ToString() + "^");
                    _logger.Debug("ApiHelper|" + Session.UserName + "|^");

                    _logger.Info("ApiHelper|" + Session.UserName + "|Post Customer Order Status started...^");
                    _logger.Info("ApiHelper|" + Session.UserName + "|^");

                    ApiResponse apiResponse = new ApiResponse();
                    // The list is posted even when it is empty.
                    apiResponse = RestUtility.PostData(customerOrderArray, Session.BaseUrl + ApiType.tally.ToString() + "/" + ApiType.customerOrder.ToString(), RequestType.CustomerOrder);
                    if (apiResponse.ResponseCode != "200" && apiResponse.ResponseCode != "OK")
                    {
                        ErrorLogger.LogError(_logger, "Post Customer Order",
                                        $"Code - {apiResponse.ResponseCode}, Response - {apiResponse.ExceptionMessage}^");
                        return false;
                    }
                    string result = apiResponse.Response;
                    // A missing "status" field throws here, and the outer catch returns false.
                    string status = JObject.Parse(result)["status"].ToString();
                    int customerOrderCount = 0;

                    if (status.ToLower() == "success")
                    {
                        try
                        {
                            // This uses the same nullable `.Value` pattern as stock posting. A
                            // missing "data" field is caught below by its message, and the method
                            // still returns true.
                            foreach (var data in (JObject.Parse(result)["data"]?.Children()).Value)
                            {
                                // Entries are matched on the response field "orderId" against
                                // ElmerenOrderId. Only the first order with that id is updated.
                                string elmerenOrderId = data["orderId"]?.ToString();
                                var customerOrder = customerOrderList.Where(x => x.ElmerenOrderId == elmerenOrderId).FirstOrDefault();
                                if (customerOrder != null)
                                {
                                    // ConfirmedOn uses the local clock, not the timestamp from the
                                    // response.
                                    customerOrder.ConfirmedOn = DateTime.Now;
                                    // ConfirmedMessage holds the overall response status, while
                                    // IsConfirmed follows the per-order status.
                                    customerOrder.ConfirmedMessage = status;
                                    customerOrder.IsConfirmed = CheckSuccess(data["status"]?.ToString(), "status");
                                    unitOfWork.CustomerOrder.Update(customerOrder);
                                    customerOrderCount++;
                                }
                            }
                        }
                        catch (Exception x)
                        {
                            if (x.Message.Contains("Nullable object must have a value."))
                            {
                                ErrorLogger.LogError(_logger, "Post Customer Order ",
                                        $"Customer Order API does not contain any data in the response.^");
                            }
                            else
                            {
                                throw;
                            }
                        }
                    }

                    _appLogger.Debug("ImportWorker|" + Session.UserName + "|Posted " + customerOrderCount + " Customer Order Status^");
                    _appLogger.Debug("ImportWorker|" + Session.UserName + "|^");
                }
                _logger.Info("ApiHelper|" + Session.UserName + "|Customer Order status posting completed^");
                _logger.Info("ApiHelper|" + Session.UserName + "|^");

                return true;
            }
            catch (Exception ex)
            {
                _logger.Fatal("ApiHelper|"+Session.UserName+"|" + ex.ToString() + "^");
                _logger.Fatal("ApiHelper|" + Session.UserName + "|^");
                return false;
            }
        }
        /// <summary>
        /// Posts payment posting confirmations for payments whose company exists locally. Returns
        /// false on a non-success response code or on any exception.
        /// </summary>
        public static bool PostCustomerPaymentPostingConfirmation(List<PriroLio.Models.CustomerPaymentPostingConfirmation> customerPaymentPostingConfirmationList)
        {
            try
            {
                using (var unitOfWork = new UnitOfWork(Session.ConnectionString))
                {
                    List<DraroTra.API.customerPaymentPostingConfirmation> customerPaymentPostingConfirmationArray = new List<DraroTra.API.customerPaymentPostingConfirmation>();

                    foreach (var customerPaymentPosting in customerPaymentPostingConfirmationList)
                    {
                        var company = unitOfWork.Company.GetList().Where(x => x.Guid == customerPaymentPosting.CompanyId).FirstOrDefault();
                        if (company != null)
                        {
                            _logger.Debug("ApiHelper|" + Session.UserName + "|Processing customer payment posting confirmation: Company Name - " + company.CompanyName
                                + ", ElmeRen Payment Id - " + customerPaymentPosting.ElmerenPaymentId + "^");
                            _logger.Debug("ApiHelper|" + Session.UserName + "|^");
                        }
                        else
                        {
                            // Payments whose CompanyId matches no company are only logged and left
                            // out of the request.
                            ErrorLogger.LogError(_logger, "Customer Payment Posting Confirmation", $"Company with guid: {customerPaymentPosting.CompanyId} not found in database^");
                            continue;
                        }
                        customerPaymentPostingConfirmation cppc = new customerPaymentPostingConfirmation();
                        cppc.elmerenPaymentId = customerPaymentPosting.ElmerenPaymentId;
                        cppc.companyId = customerPaymentPosting.CompanyId;
                        cppc.isSuccess = customerPaymentPosting.IsSuccess;
                        cppc.message = customerPaymentPosting.PostingMessage;
                        cppc = (DraroTra.API.customerPaymentPostingConfirmation)Helpers.ReplaceNullsWithEmptyString(cppc);
                        customerPaymentPostingConfirmationArray.Add(cppc);
                    }

                    _logger.Debug("ApiHelper|" + Session.UserName + "|Begin api call for Customer Payment Posting Confirmation for url - " +
                       Session.BaseUrl + ApiType.tally.ToString() + "/" + ApiType.customerPaymentPostingConfirmation.ToString() + "^");
                    _logger.Debug("ApiHelper|" + Session.UserName + "|^");

                    _logger.Info("ApiHelper|" + Session.UserName + "|Post Customer Payment Posting Confirmation started...^");
                    _logger.Info("ApiHelper|" + Session.UserName + "|^");
                    ApiResponse apiResponse = new ApiResponse();
                    // The list is posted even when it is empty.
                    apiResponse = RestUtility.PostData(customerPaymentPostingConfirmationArray, Session.BaseUrl + ApiType.tally.ToString() + "/" + ApiType.customerPaymentPostingConfirmation.ToString(), RequestType.CustomerPaymentPostingConfirmation);
                    if (apiResponse.ResponseCode != "200" && apiResponse.ResponseCode != "OK")
                    {
                        ErrorLogger.LogError(_logger, "Customer Payment Posting Confirmation",
                                        $"Code - {apiResponse.ResponseCode}, Response - {apiResponse.ExceptionMessage}^");
                        return false;
                    }
                    string result = apiResponse.Response;
                    string status = JObject.Parse(result)["status"].ToString();
                    int customerPaymentPostingConfirmationCount = 0;
                    if (status.ToLower() == "success")
                    {
                        // There is no null check here, so a missing "data" field throws. The outer
                        // catch then makes the method return false, unlike the order and stock
                        // methods.
                        foreach (var data in JObject.Parse(result)["data"].Children())
                        {
                            // Entries are matched on "elmerenPaymentId". A missing field throws,
                            // and the outer catch returns false.
                            string elmerenPaymentId = (data["elmerenPaymentId"]).ToString();
                            var customerPaymentPostingConfirmation = customerPaymentPostingConfirmationList.Where(x => x.ElmerenPaymentId == elmerenPaymentId).FirstOrDefault();
                            // Every matched payment is marked posted, whatever the per-entry
                            // result. PostingMessage holds the overall response status.
                            customerPaymentPostingConfirmation.IsPosted = true;
                            customerPaymentPostingConfirmation.PostedOn = DateTime.Now;
                            customerPaymentPostingConfirmation.PostingMessage = status;
                            unitOfWork.CustomerPaymentPostingConfirmation.Update(customerPaymentPostingConfirmation);
                            customerPaymentPostingConfirmationCount++;
                        }
                    }

                    _appLogger.Debug("ImportWorker|" + Session.UserName + "|Posted " + customerPaymentPostingConfirmationCount + " Customer Payment Confirmations^");
                    _appLogger.Debug("ImportWorker|" + Session.UserName + "|^");
                }

                _logger.Info("ApiHelper|" + Session.UserName + "|Customer Payment Posting Confirmation posting completed^");
                _logger.Info("ApiHelper|" + Session.UserName + "|^");
                return true;
            }
            catch (Exception ex)
            {
                _logger.Fatal("ApiHelper|" + Session.UserName + "|" + ex.ToString() + "^");
                _logger.Fatal("ApiHelper|" + Session.UserName + "|^");
                return false;
            }
        }
    }
}
