using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using DraroTra.API;
using DraroTra.Helpers;
using PriroLio.Models;
using PriroLio.UnitOfWork;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using OrchidDALBase;
using NLog;
using static DraroTra.Enum;
using DraroTra.Common;

namespace DraroTra.Utils
{
    public partial class ApiHelper
    {
        /// <summary>
        /// Posts the whole list in one request and returns true only when the call completes
        /// without an unhandled exception. A non-200 reply returns false. A reply whose status is
        /// not "success" still returns true, with no records updated and the sync status left at
        /// PostStarting.
        /// </summary>
        public bool PostCustomerOutstanding(List<CustomerOutstanding> customerOutstandingList)
        {
            try
            {
                // The error count is reset at the start of every call, so it reflects only this
                // posting run.
                _errorCount = 0;
                using (UnitOfWork unitOfWork = new UnitOfWork(Session.ConnectionString, OrchidDALBase.ConnectionType.POSTGRESQL))
                {
                    _logMessage = "Posting started for Customer Outstanding";
                    LiveLoggingToNewRelic(_companyName, "Customer Outstanding Post", _functionality, _logMessage);
                    List<API.customerOutstanding> listLocal = new List<API.customerOutstanding>();
                    // These settings rows may be null when absent. They are passed as they are to
                    // SaveValueInSettingsDb, which receives the key along with them.
                    var ProcessApiStatus = unitOfWork.Settings.GetList().Where(x => x.Key == TextMessageHelper.Process_Api_Status).FirstOrDefault();
                    var ProcessApiTime = unitOfWork.Settings.GetList().Where(x => x.Key == TextMessageHelper.Process_Api_Time).FirstOrDefault();

                    SyncStatus syncstatusObj = GetSyncStatusObject(unitOfWork, TextMessageHelper.Outstandings);
                    // The sync status is marked as started before any record is built, so a
                    // failure anywhere after this point leaves a started status unless a later
                    // step overwrites it.
                    SaveSyncStatusInDb(unitOfWork, syncstatusObj, SyncStatusCondition.PostStarting);

                    foreach (CustomerOutstanding customerOutstanding in customerOutstandingList)
                    {
                        // Records whose company guid has no match are left out of the request body
                        // and are never marked, but the overall process status is set to "False"
                        // for each one.
                        var _company = unitOfWork.Company.GetList().Where(x => x.Guid == customerOutstanding.CompanyId).FirstOrDefault();
                        if (_company != null)
                        {
                              _logger.Debug("ApiHelper|" + Session.UserName + "|Processing customer outstanding: Company Name - " + _company.CompanyName + ", Customer Id - " + customerOutstanding.CustomerId + "^");
                             _logger.Debug("ApiHelper|" + Session.UserName + "|^");
                            _logMessage = "Processing customer outstanding: Company Name - " + _company.CompanyName + ", Customer Id - " + customerOutstanding.CustomerId;
                            LiveLoggingToNewRelic(_companyName, "Customer Outstanding Post", _functionality, _logMessage);
                        }
                        else
                        {
                            SaveValueInSettingsDb(unitOfWork, ProcessApiStatus, TextMessageHelper.Process_Api_Status, "False");
                             DraroTra.Common.ErrorLogger.LogError(_logger, "Customer Outstanding", "Company with guid: " + customerOutstanding.CompanyId + " not found in database^");
                            SendStatusToDataGridViewAndNewRelic(_companyName, "Customer Outstanding Post", false, "Company with guid: " + customerOutstanding.CompanyId + " not found in database", false);
                            _logMessage = "Company with guid: " + customerOutstanding.CompanyId + " not found in database";
                            LiveLoggingToNewRelic(_companyName, "Customer Outstanding Post", _functionality, _logMessage);
                            continue;
                        }

                        API.customerOutstanding obj = new API.customerOutstanding();
                        obj.companyId = customerOutstanding.CompanyId;
                        obj.customerId = customerOutstanding.CustomerId;
                        obj.outstandingAmount = customerOutstanding.OutstandingAmount;
                        obj.timestamp = customerOutstanding.Timestamp;

                        // Null fields are turned into empty strings before serialization, so the
                        // request body carries "" rather than null.
                        obj = (API.customerOutstanding)Helpers.ReplaceNullsWithEmptyString(obj);
                        listLocal.Add(obj);
                    }

                    // Api Call and Save Response In DB
                     _logger.Debug("ApiHelper|" + Session.UserName + "|Begin api call for Customer Outstanding for url - " + Common.Session.BaseUrl + Enum.ApiType.tally.ToString() 
                         + "/" + Enum.ApiType.customerOutstanding.ToString() + "^");
                     _logger.Debug("ApiHelper|" + Session.UserName + "|^");

                    _logMessage = "Begin api call for Customer Outstanding for url - " + Common.Session.BaseUrl + Enum.ApiType.tally.ToString() + "/" + Enum.ApiType.customerOutstanding.ToString();
                    LiveLoggingToNewRelic(_companyName, "Customer Outstanding Post", _functionality, _logMessage);

                    _logger.Info("ApiHelper|" + Session.UserName + "|Post Customer Outstanding started...^");
                    _logger.Info("ApiHelper|" + Session.UserName + "|^");
                    // The JSON is serialized here only for logging. PostData receives the list
                    // itself and does its own serialization.
                    var jsonParam = JsonConvert.SerializeObject(listLocal);
                    _logMessage = "Customer Oustanding json body"; LiveLoggingToNewRelic(_companyName, "Customer Outstanding Post", _functionality, _logMessage);
                    _logMessage = jsonParam; LiveLoggingToNewRelic(_companyName, "Customer Outstanding Post", _functionality, _logMessage);

                    DraroTra.API.ApiResponse apiResponse = new DraroTra.API.ApiResponse();
                    apiResponse = RestUtility.PostData(listLocal, Session.BaseUrl + Enum.ApiType.tally.ToString() + "/" + Enum.ApiType.customerOutstanding.ToString(), Enum.RequestType.CustomerOutstanding, false, false);
                    // Both "200" and "OK" count as success, so either form of ResponseCode is
                    // accepted. Anything else stops the run before any record is updated.
                    if (apiResponse.ResponseCode != "200" && apiResponse.ResponseCode != "OK")
                    {
                        SaveValueInSettingsDb(unitOfWork, ProcessApiStatus, TextMessageHelper.Process_Api_Status, "False");
                        DraroTra.Common.ErrorLogger.LogError(_logger, "Customer Outstanding", "Code - " + apiResponse.ResponseCode + ", Response - " + apiResponse.ExceptionMessage + "^");

                        SaveSyncStatusInDb(unitOfWork, syncstatusObj, SyncStatusCondition.ApiErrorForOthers);
                        _outstanindgsLogger.Fatal("ApiHelper|" + Session.UserName + "|Code - " + apiResponse.ResponseCode + ", Response - " + apiResponse.ExceptionMessage + "^");
                        _outstanindgsLogger.Fatal("ApiHelper|" + Session.UserName + "|^");
                        SendStatusToDataGridViewAndNewRelic(_companyName, "Customer Outstanding Post", false, "Code - " + apiResponse.ResponseCode + ", Response - " + apiResponse.ExceptionMessage, false);
                        _logMessage = "Code - " + apiResponse.ResponseCode + ", Response - " + apiResponse.ExceptionMessage;
                        LiveLoggingToNewRelic(_companyName, "Customer Outstanding Post", _functionality, _logMessage);
                        return false;
                    }
                    string res = apiResponse.Response;
                    // This throws if the body is not a JSON object or has no "status" member. That
                    // exception reaches the outer catch, and the method returns false.
                    string status = JObject.Parse(res)["status"].ToString();
                    // The counter is kept outside the success branch so the final log line reports
                    // 0 when the status is not "success".
                    int i = 0;
                    if (status.ToLower() == "success")
                    {
                        try
                        {
                            _logMessage = "Customer Outstanding Posting success";
                            LiveLoggingToNewRelic(_companyName, "Customer Outstanding Post", _functionality, _logMessage);
                            // If "data" is missing, result is null and reading result.Value throws
                            // "Nullable object must have a value.". The inner catch below matches
                            // on that text.
                            var result = JObject.Parse(res)["data"]?.Children();
                            foreach (var item in result.Value)
                            {
                                string customerId = item["customerId"]?.ToString();
                                // Only the first local record with a matching customerId is
                                // updated. Ids in the response with no local match are skipped and
                                // not counted.
                                CustomerOutstanding customerOutstanding = customerOutstandingList.Where(x => x.CustomerId == customerId).FirstOrDefault();
                                if (customerOutstanding != null)
                                {
                                    customerOutstanding.IsPosted = CheckSuccess(item["status"]?.ToString(), "status");
                                    // PostingMessage stores the top-level response status, not the
                                    // per-item status read on the line above.
                                    customerOutstanding.PostingMessage = status;
                                    // RetryCount is increased on every attempt that returns an
                                    // entry for the customer, whether that entry succeeded or not.
                                    customerOutstanding.RetryCount = customerOutstanding.RetryCount + 1;
                                    // PostedOn takes the response timestamp, not the local clock,
                                    // while Process_Api_Time below uses DateTime.Now.
                                    customerOutstanding.PostedOn = apiResponse.Timestamp;
                                    unitOfWork.CustomerOutstanding.Update(customerOutstanding);
                                    i++;
                                }
                            }
                            _logMessage = "Customer Oustanding posted count - " + i.ToString();
                            LiveLoggingToNewRelic(_companyName, "Customer Outstanding Post", _functionality, _logMessage);

                            SaveValueInSettingsDb(unitOfWork, ProcessApiStatus, TextMessageHelper.Process_Api_Status, "True");
                            SaveValueInSettingsDb(unitOfWork, ProcessApiTime, TextMessageHelper.Process_Api_Time, System.DateTime.Now.ToString());
                            SaveSyncStatusInDb(unitOfWork, syncstatusObj, SyncStatusCondition.PostEnded);
                        }
                        catch (Exception ex)
                        {
                            _logMessage = ex.Message; LiveLoggingToNewRelic(_companyName, "Customer Outstanding Post", _functionality, _logMessage);
                            SaveValueInSettingsDb(unitOfWork, ProcessApiStatus, TextMessageHelper.Process_Api_Status, "False");
                            // A missing "data" array is reported but swallowed. The sync status
                            // stays as it is and the method still returns true.
                            if (ex.Message.Contains("Nullable object must have a value."))
                            {
                                 DraroTra.Common.ErrorLogger.LogError(_logger, "Customer Outstanding", "Customer Outstanding API does not contain any data in the response.^");
                                SendStatusToDataGridViewAndNewRelic(_companyName, "Customer Outstanding Post", false, "Customer Outstanding API does not contain any data in the response.", false);
                            }
                            else
                            {
                                // For any other error the sync status is set to PostEnded before
                                // rethrowing. The outer catch then marks the process status
                                // "False" and returns false.
                                SaveSyncStatusInDb(unitOfWork, syncstatusObj, SyncStatusCondition.PostEnded);
                                _outstanindgsLogger.Fatal("ApiHelper|" + Session.UserName + "|Customer Outstanding API does not contain any data in the response.^");
                                _outstanindgsLogger.Fatal("ApiHelper|" + Session.UserName + "|^");
                                _alertLog.Fatal("ApiHelper|" + Session.UserName + "|Customer Outstanding API does not contain any data in the response.^");
                                _alertLog.Fatal("ApiHelper|" + Session.UserName + "|^");
                                SendStatusToDataGridViewAndNewRelic(_companyName, "Customer Outstanding Post", false, "Customer Outstanding API does not contain any data in the response", false);
                                throw;
                            }
                        }
                    }
                     _appLogger.Debug("ImportWorker|" + Session.UserName + "|Posted " + i.ToString() + " Customer Outstandings^");
                     _appLogger.Debug("ImportWorker|" + Session.UserName + "|^");
                }
                _logger.Info("ApiHelper|" + Session.UserName + "|Customer Outstanding posting completed^");
                _logger.Info("ApiHelper|" + Session.UserName + "|^");
                return true;
            }
            catch (Exception ex)
            {
                // A fresh unit of work is opened because the one in the try block has already been
                // disposed when control reaches here.
                using (UnitOfWork unitOfWork = new UnitOfWork(Session.ConnectionString, OrchidDALBase.ConnectionType.POSTGRESQL))
                {
                    _logMessage = ex.Message; LiveLoggingToNewRelic(_companyName, "Customer Outstanding Post", _functionality, _logMessage);
                    var ProcessApiStatus = unitOfWork.Settings.GetList().Where(x => x.Key == TextMessageHelper.Process_Api_Status).FirstOrDefault();
                    SaveValueInSettingsDb(unitOfWork, ProcessApiStatus, TextMessageHelper.Process_Api_Status, "False");
                    _logger.Fatal("ApiHelper|" + Session.UserName + "|"+ ex?.ToString() + "^");
                    _logger.Fatal("ApiHelper|" + Session.UserName + "|^");
                    _alertLog.Fatal("ApiHelper|" + Session.UserName + "|"+ex?.ToString() + "^");
                    _alertLog.Fatal("ApiHelper|" + Session.UserName + "|^");
                    SendStatusToDataGridViewAndNewRelic(_companyName, "Customer Outstanding Post", false, ex.Message, false);
                    return false;
                }
            }
        }
    }
}
