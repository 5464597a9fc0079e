using DraroTra.API;
using DraroTra.Common;
using DraroTra.Enum;
using DraroTra.Helpers;
using PriroLio.Models;
using PriroLio.UnitOfWork;
using Newtonsoft.Json.Linq;
using OrchidDALBase;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;

namespace DraroTra.Utils
{
    public partial class ApiHelper
    {
        /// <summary>
        /// Returns false instead of throwing, whether the post is rejected or an exception occurs,
        /// so that failing to log never interrupts the caller.
        /// </summary>
        public static bool PostLiveLogEntriesToNewRelic(NewRelicDataPostingHelper dataPostingHelper)
        {
            try
            {
                dynamic postDataDynamic = new ExpandoObject();
                postDataDynamic.timeStamp = dataPostingHelper.TimeStamp;
                postDataDynamic.companyName = dataPostingHelper.CompanynName;
                postDataDynamic.typeOfLog = dataPostingHelper.TypeOfLog;
                postDataDynamic.functionality = dataPostingHelper.Functionality;
                postDataDynamic.userName = dataPostingHelper.UserName;
                postDataDynamic.message = dataPostingHelper.Message;
                postDataDynamic.sourceOfLog = "LiveLogEntries";

                // Null fields are sent as empty strings so the service receives every key.
                postDataDynamic = Helpers.ReplaceNullsWithEmptyString(postDataDynamic);

                ApiResponse apiResponse = RestUtility.PostData(postDataDynamic, "https://log-api.newrelic.com/log/v1?Api-Key=YOUR_NEW_RELIC_LICENSE_KEY",
                    RequestType.Logs, true, true);

                // The log service answers with "Accepted" rather than 200, so only that code
                // counts as success here.
                if (apiResponse.ResponseCode != "Accepted")
                {
                    ErrorLogger.LogError(_logger, "Post Data To Newrelic", "Code - " + apiResponse.ResponseCode + ", Response - " + apiResponse.ExceptionMessage + "^");
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                _logger.Fatal("ApiHelper|" + Session.UserName + "|" + ex + "^");
                _logger.Fatal("ApiHelper|" + Session.UserName + "|^");

                _alertLog.Fatal("ApiHelper|" + Session.UserName + "|" + ex + "^");
                _alertLog.Fatal("ApiHelper|" + Session.UserName + "|^");
                return false;
            }
        }

        public static bool PostTallyStatus(List<postTallyStatus> oldPostTallyStatusList)
        {
            try
            {
                // Copies are built so the null-to-empty replacement does not change the caller's
                // objects.
                var newpostTallyStatusList = new List<postTallyStatus>();

                foreach (var OldTallyStatus in oldPostTallyStatusList)
                {
                    var newTallyStatus = new postTallyStatus();
                    newTallyStatus.TimeStamp = OldTallyStatus.TimeStamp;
                    newTallyStatus.User = OldTallyStatus.User;
                    newTallyStatus.CompanyName = OldTallyStatus.CompanyName;
                    newTallyStatus.StatusType = OldTallyStatus.StatusType;
                    newTallyStatus.Message = OldTallyStatus.Message;
                    newTallyStatus = (postTallyStatus)Helpers.ReplaceNullsWithEmptyString(newTallyStatus);
                    newpostTallyStatusList.Add(newTallyStatus);
                }

                ApiResponse apiResponse = RestUtility.PostData(
                    newpostTallyStatusList,
                    Session.BaseUrl + ApiType.tally.ToString() + "/" + ApiType.tallyStatus.ToString(),
                    RequestType.TallyStatus, false, false);

                // Depending on how RestUtility reports the status, success shows up either as the
                // numeric code or as the status name, so both are accepted.
                if (apiResponse.ResponseCode != "200" && apiResponse.ResponseCode != "OK")
                {
                    ErrorLogger.LogError(_logger, "Tally Status", "Code - " + apiResponse.ResponseCode + ", Response - " + apiResponse.ExceptionMessage + "^");
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                _logger.Fatal(ex);
                _logger.Fatal("");
                _alertLog.Fatal(ex);
                _alertLog.Fatal("");
                return false;
            }
        }


        /// <summary>
        /// Builds one batched request from the local order status records, posts it, and then
        /// updates the matching local records through the same unit of work.
        /// </summary>
        public static bool PostOrderStatus(List<OrderStatus> orderStatusDal)
        {
            try
            {
                using (var unitOfWork = new UnitOfWork(Session.ConnectionString, ConnectionType.SQLite))
                {
                    var orderStatusList = new List<orderStatus>();
                    foreach (var status in orderStatusDal)
                    {
                        // The whole company table is loaded for each status entry. Entries whose
                        // company guid is not found are logged and left out of the post, so their
                        // local records are never updated.
                        var orderStatusFirst = unitOfWork.Company.GetList().Where(x => x.Guid == status.CompanyId).FirstOrDefault();

                        if (orderStatusFirst != null)
                        {
                            _logger.Debug("ApiHelper|" + Session.UserName + "|Processing Order Status: Order No is - " + status.OrderId + " and Company Id - " + status.CompanyId + "^");
                            _logger.Debug("ApiHelper|" + Session.UserName + "|^");
                        }
                        else
                        {
                            ErrorLogger.LogError(_logger, "Order Status", "Company with guid: " + status.CompanyId + " not found in database^");
                            continue;
                        }

                        var api = new orderStatus();
                        api.elmerenOrderId = status.ElmerenOrderId;

                        // All four combinations of the two flags are covered, so every entry sent
                        // gets one of these messages.
                        if (status.IsCancelled == true && status.IsDeleted == false)
                            api.status = "Order is Cancelled";
                        else if (status.IsCancelled == false && status.IsDeleted == true)
                            api.status = "Order is Deleted";
                        else if (status.IsCancelled == true && status.IsDeleted == true)
                            api.status = "Order is Cancelled and Deleted";
                        else if (status.IsCancelled == false && status.IsDeleted == false)
                            api.status = "Order is not Cancelled or Deleted";

                        api = (orderStatus)Helpers.ReplaceNullsWithEmptyString(api);
                        orderStatusList.Add(api);
                    }

                    _logger.Debug("ApiHelper|" + Session.UserName + "|Begin api call for Order Status for url - " + Session.BaseUrl + ApiType.tally.ToString() + "/" + ApiType.postOrderStatus.ToString() + "^");
                    _logger.Debug("ApiHelper|" + Session.UserName + "|^");

                    _logger.Info("ApiHelper|" + Session.UserName + "|Post Order Status started...^");
                    _logger.Info("ApiHelper|" + Session.UserName + "|^");

                    var apiResponse = new ApiResponse();
                    apiResponse = RestUtility.PostData(orderStatusList, Session.BaseUrl + ApiType.tally.ToString() + "/" + ApiType.postOrderStatus.ToString(), RequestType.PostOrderStatus, false, false);

                    if (apiResponse.ResponseCode != "200" && apiResponse.ResponseCode != "OK")
                    {
                        ErrorLogger.LogError(_logger, "Order Status", "Code - " + apiResponse.ResponseCode + ", Response - " + apiResponse.ExceptionMessage + "^");
                        return false;
                    }

                    var apiResponse_Content = apiResponse.Response;
                    // The body is parsed only after a 200/OK check. A body without "status" throws
                    // here and lands in the outer catch.
                    var status_ = JObject.Parse(apiResponse_Content)["status"].ToString();
                    var successCount = 0;

                    if (status_.ToLower() == "success")
                    {
                        try
                        {
                            var data_array = JObject.Parse(apiResponse_Content)["data"]?.Children();
                            // `data_array` is a `Nullable` produced by `?.Children()`. When the
                            // response has no "data" key, reading `.Value` throws "Nullable object
                            // must have a value." The catch below treats that as an empty
                            // response, not a failure.
                            foreach (var data in data_array.Value)
                            {
                                var _orderId = data["orderId"]?.ToString();
                                // Entries in the response are matched to local records by
                                // ElmerenOrderId. Response entries with no matching record, or
                                // with a null "orderId", are skipped silently.
                                var orderStatus = orderStatusDal.Where(x => x.ElmerenOrderId == _orderId).FirstOrDefault();
                                if (orderStatus != null)
                                {
                                    // IsPosted reflects this entry's own "status", while
                                    // PostingMessage stores the overall response status.
                                    // RetryCount goes up on every matched response, whether or not
                                    // the entry succeeded. For example, two responses where the
                                    // entry failed leave RetryCount at 2 and IsPosted false.
                                    orderStatus.IsPosted = CheckSuccess(data["status"]?.ToString(), "status");
                                    orderStatus.PostingMessage = status_;
                                    orderStatus.RetryCount = orderStatus.RetryCount + 1;
                                    orderStatus.PostedOn = apiResponse.Timestamp;

                                    unitOfWork.OrderStatus.Update(orderStatus);
                                    successCount++;
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // Only a missing "data" array is tolerated here, and it is matched by
                            // exception message text. Any other failure is rethrown to the outer
                            // catch, which makes the method return false.
                            if (ex.Message.Contains("Nullable object must have a value."))
                            {
                                ErrorLogger.LogError(_logger, "Order Status", "Order Status API does not contain any data in the response.^");
                            }
                            else
                            {
                                throw;
                            }

                        }



                    }
                }
                // Returns true once the call itself succeeded, even if no record matched
                // (successCount 0) or the overall status was not "success".
                return true;
            }
            catch (Exception ex)
            {
                _logger.Fatal("ApiHelper|" + Session.UserName + "|" + ex + "^");
                _logger.Fatal("ApiHelper|" + Session.UserName + "|^");
                return false;
            }
        }
    }
}
