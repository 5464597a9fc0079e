using DraroTra.API;
using DraroTra.Common;
using DraroTra.Helpers;
using PriroLio.Models;
using PriroLio.UnitOfWork;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using BeltaTix;
using System.Data;
using Connector;
using CommonFunctions;
using AccessManager;
using NLog;
using System.Net;

namespace DraroTra.Utils
{
    public partial class ApiHelper
    {
        /// <summary>
        /// This functions call API and posts Customer's Posted Payment to Elmeren.
        /// </summary>
        /// <param name="customerPostedPaymentList"></param>
        /// <returns></returns>
        public static bool PostCustomerPostedPayment(List<CustomerPayment> customerPostedPaymentList)
        {
            // Any failure, from the database, the HTTP call or JSON parsing, is logged as Fatal
            // and turns into a false return; callers only see true or false.
            try
            {
                // The unit of work stays open through the HTTP call so that confirmations can be
                // written back with the same context.
                using (var masterUnitOfWork = new UnitOfWork(Session.ConnectionString))
                {
                    List<customerPostedPayment> inputDataList = new List<customerPostedPayment>();

                    // An empty input list still results in a call with an empty array.
                    foreach (var postedPayment in customerPostedPaymentList)
                    {
                        var company = masterUnitOfWork.Company.GetList().Where(x => x.Guid == postedPayment.CompanyId).FirstOrDefault();
                        _logger.Debug("ApiHelper" + "|" + Session.UserName + "|Processing customer posted payment: Company Id - " + postedPayment.CompanyId + "^");
                        _logger.Debug("ApiHelper" + "|" + Session.UserName + "|^");

                        customerPostedPayment inputdata = new customerPostedPayment();
                        inputdata.elmerenPaymentId = postedPayment.PaymentId;
                        inputdata.companyId = postedPayment.CompanyId;
                        inputdata.isPosted = postedPayment.IsPosted;
                        inputdata.message = postedPayment.PostingMessage;

                        // Nulls become empty strings so that every field is sent as a string value
                        // and not as JSON null.
                        inputdata = (customerPostedPayment)Helpers.Helpers.ReplaceNullsWithEmptyString(inputdata);

                        inputDataList.Add(inputdata);
                    }

                    _logger.Debug("ApiHelper" + "|" + Session.UserName + "|Begin api call for Customer Posted Payment for url - " + Session.BaseUrl + Enum.ApiType.tally.ToString() + "/" + Enum.ApiType.customerPostedPayment.ToString() + "^");
                    _logger.Debug("ApiHelper" + "|" + Session.UserName + "|^");
                    _logger.Info("ApiHelper" + "|" + Session.UserName + "|Post Customer Posted Payment started...^");
                    _logger.Info("ApiHelper" + "|" + Session.UserName + "|^");

                    string output = RestUtility.PostData(inputDataList, Session.BaseUrl + Enum.ApiType.tally.ToString() + "/"
                        + Enum.ApiType.customerPostedPayment.ToString(), Enum.RequestType.CustomerPostedPayment, false, false).Response;
                    // Throws when the response is null or not JSON, or has no "status" key; the
                    // outer catch logs it and the method returns false.
                    string status = JObject.Parse(output)["status"].ToString();
                    int updateCount = 0;

                    // The comparison ignores case; any other status leaves every payment
                    // unconfirmed, yet the method still returns true.
                    if (status.ToLower() == "success")
                    {
                        try
                        {
                            // With no "data" key this yields null, and reading .Value on it throws
                            // "Nullable object must have a value."; the inner catch treats only
                            // that message as an empty response and rethrows everything else.
                            var outputDataList = JObject.Parse(output)["data"]?.Children();

                            foreach (var datapair in outputDataList.Value)
                            {
                                string elmerenPaymentId = datapair["id"]?.ToString();

                                // Each returned "id" is matched back to the input list by
                                // PaymentId; ids the service returns that were not sent are
                                // skipped, and for duplicate PaymentIds only the first is updated.
                                var customerPayment = customerPostedPaymentList.Where(x => x.PaymentId == elmerenPaymentId).FirstOrDefault();
                                if (customerPayment != null)
                                {
                                    // IsConfirmed comes from the per-item status, but
                                    // ConfirmedMessage below holds the overall response status,
                                    // not the item's own message.
                                    customerPayment.IsConfirmed = CheckSuccess(datapair["status"]?.ToString(), "status");
                                    customerPayment.ConfirmedOn = DateTime.Now;
                                    customerPayment.ConfirmedMessage = status;

                                    _logger.Debug("ApiHelper" + "|" + Session.UserName + "|Elmeren Payment Id - " + elmerenPaymentId + " updated successfully^");
                                    _logger.Debug("ApiHelper" + "|" + Session.UserName + "|");
                                    masterUnitOfWork.CustomerPayment.Update(customerPayment);
                                    updateCount++;
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            if (ex.Message.Contains("Nullable object must have a value."))
                            {
                                ErrorLogger.LogError(_logger, "Customer Posted Payment", "Customer Posted Payment API does not contain any data in the response.^");
                            }
                            else
                            {
                                throw;
                            }
                        }
                    }
                    // Logged through the application logger under the ImportWorker tag, not the
                    // ApiHelper tag used elsewhere here.
                    _appLogger.Debug("ImportWorker" + "|" + Session.UserName + "|Posted " + updateCount.ToString() + " Customer Payment Posted Status^");
                    _appLogger.Debug("ImportWorker" + "|" + Session.UserName + "|^");
                }

                _logger.Info("ApiHelper" + "|" + Session.UserName + "|Customer Posted Payment posting completed^");
                _logger.Info("ApiHelper" + "|" + Session.UserName + "|^");

                return true;
            }
            catch (Exception ex)
            {
                _logger.Fatal("ApiHelper" + "|" + Session.UserName + "|" + ex + "^");
                _logger.Fatal("ApiHelper" + "|" + Session.UserName + "|^");

                return false;
            }
        }

        /// <summary>
        /// This functions call API and posts Settings to Elmeren.
        /// </summary>
        /// <returns></returns>
        public static bool PostSettings()
        {
            try
            {
                _logger.Info("ApiHelper" + "|" + Session.UserName + "|Processing settings^");
                _logger.Info("ApiHelper" + "|" + Session.UserName + "|^");

                using (var masterUnitOfWork = new UnitOfWork(Session.ConnectionString))
                {
                    settings inputSetting = new settings();
                    workflow inputWorkFlow = new workflow();

                    // Each lookup reads the whole Settings list again and takes the first match.
                    // These four keys ignore case; PRODUCT_FILTER and the process keys below need
                    // an exact match.
                    var preference = masterUnitOfWork.Settings.GetList().Where(x => x.Key.ToUpper() == "IP").FirstOrDefault();
                    if (preference != null) inputSetting.TALLY_IP = preference.Value;

                    preference = masterUnitOfWork.Settings.GetList().Where(x => x.Key.ToUpper() == "PORT").FirstOrDefault();
                    if (preference != null) inputSetting.TALLY_PORT = preference.Value;

                    preference = masterUnitOfWork.Settings.GetList().Where(x => x.Key.ToUpper() == "FREQUENCY").FirstOrDefault();
                    if (preference != null) inputSetting.FREQUENCY = preference.Value;

                    preference = masterUnitOfWork.Settings.GetList().Where(x => x.Key.ToUpper() == "RANGE").FirstOrDefault();
                    if (preference != null) inputSetting.RANGE = preference.Value;

                    preference = masterUnitOfWork.Settings.GetList().Where(x => x.Key == "PRODUCT_FILTER").FirstOrDefault();
                    if (preference != null) inputSetting.PRODUCT_FILTER = preference.Value;

                    // Only the first active company is used. When none is active, the workflow
                    // flags stay at their defaults and the payload below falls back to true.
                    var company = masterUnitOfWork.Company.GetList().Where(x => x.IsActive == true).FirstOrDefault();
                    if (company != null)
                    {
                        inputWorkFlow.POST_SKU = true;
                        inputWorkFlow.POST_CUSTOMER = true;
                        inputWorkFlow.POST_INVOICE = true;
                        inputWorkFlow.GET_ORDER = company.CustomerOrder;
                        inputWorkFlow.GET_PAYMENT = company.CustomerPayment;
                        inputWorkFlow.POST_OUTSTANDING = company.CustomerOutstanding;
                        inputWorkFlow.POST_STOCK = company.Stock;
                    }

                    // A setting key that is missing leaves the matching workflow field unset.
                    preference = masterUnitOfWork.Settings.GetList().Where(x => x.Key == TextMessageHelper.Process_Customer_Time).FirstOrDefault();
                    if (preference != null) inputWorkFlow.PROCESS_CUSTOMER_TIME = preference.Value;

                    preference = masterUnitOfWork.Settings.GetList().Where(x => x.Key == TextMessageHelper.Process_Customer_Status).FirstOrDefault();
                    if (preference != null) inputWorkFlow.PROCESS_CUSTOMER_STATUS = preference.Value;

                    preference = masterUnitOfWork.Settings.GetList().Where(x => x.Key == TextMessageHelper.Process_Item_Time).FirstOrDefault();
                    if (preference != null) inputWorkFlow.PROCESS_ITEM_TIME = preference.Value;

                    preference = masterUnitOfWork.Settings.GetList().Where(x => x.Key == TextMessageHelper.Process_Item_Status).FirstOrDefault();
                    if (preference != null) inputWorkFlow.PROCESS_ITEM_STATUS = preference.Value;

                    preference = masterUnitOfWork.Settings.GetList().Where(x => x.Key == TextMessageHelper.Process_Api_Time).FirstOrDefault();
                    if (preference != null) inputWorkFlow.PROCESS_API_TIME = preference.Value;

                    preference = masterUnitOfWork.Settings.GetList().Where(x => x.Key == TextMessageHelper.Process_Api_Status).FirstOrDefault();
                    if (preference != null) inputWorkFlow.PROCESS_API_STATUS = preference.Value;

                    // The anonymous object is serialized and parsed back so that the posted object
                    // carries these exact upper-case property names, not the names of the settings
                    // and workflow classes.
                    var Inputdata = JsonConvert.DeserializeObject(JsonConvert.SerializeObject(new
                    {
                        TALLY_IP = inputSetting.TALLY_IP,
                        TALLY_PORT = inputSetting.TALLY_PORT,
                        FREQUENCY = inputSetting.FREQUENCY,
                        RANGE = inputSetting.RANGE,
                        PRODUCT_FILTER = inputSetting.PRODUCT_FILTER,
                        workflow = new
                        {
                            POST_SKU = (inputWorkFlow.POST_SKU == false && company == null) ? true : Convert.ToBoolean(company.ProductMaster),
                            POST_CUSTOMER = (inputWorkFlow.POST_CUSTOMER == false && company == null) ? true : Convert.ToBoolean(company.CustomerMaster),
                            POST_INVOICE = (inputWorkFlow.POST_INVOICE == false && company == null) ? true : Convert.ToBoolean(company.CustomerInvoice),
                            GET_ORDER = (inputWorkFlow.GET_ORDER == false && company == null) ? true : Convert.ToBoolean(company.CustomerOrder),
                            GET_PAYMENT = (inputWorkFlow.GET_PAYMENT == false && company == null) ? true : Convert.ToBoolean(company.CustomerPayment),
                            POST_OUTSTANDING = (inputWorkFlow.POST_OUTSTANDING == false && company == null) ? true : Convert.ToBoolean(company.CustomerOutstanding),
                            POST_STOCK = (inputWorkFlow.POST_STOCK == false && company == null) ? true : Convert.ToBoolean(company.Stock),
                            PROCESS_CUSTOMER_TIME = inputWorkFlow.PROCESS_CUSTOMER_TIME,
                            PROCESS_CUSTOMER_STATUS = inputWorkFlow.PROCESS_CUSTOMER_STATUS,
                            PROCESS_ITEM_TIME = inputWorkFlow.PROCESS_ITEM_TIME,
                            PROCESS_ITEM_STATUS = inputWorkFlow.PROCESS_ITEM_STATUS,
                            PROCESS_API_TIME = inputWorkFlow.PROCESS_API_TIME,
                            PROCESS_API_STATUS = inputWorkFlow.PROCESS_API_STATUS
                        }
                    }));
                    _logger.Debug("ApiHelper" + "|" + Session.UserName + "|Begin api call for settings for url - " + Session.BaseUrl + Enum.ApiType.setting.ToString() + "^");
                    _logger.Debug("ApiHelper" + "|" + Session.UserName + "|^");
                    _logger.Info("ApiHelper" + "|" + Session.UserName + "|Post Settings started...^");
                    _logger.Info("ApiHelper" + "|" + Session.UserName + "|^");

                    ApiResponse response = new ApiResponse();
                    response = RestUtility.PostData(Inputdata, Session.BaseUrl + Enum.ApiType.tally.ToString() + "/"
                        + Enum.ApiType.setting.ToString(), Enum.RequestType.PostSettings, false, false);

                    // Both 201 and 200 count as success; any other code is logged along with the
                    // exception message and returns false without parsing the body.
                    if (response.ResponseCode != HttpStatusCode.Created.ToString() && response.ResponseCode != HttpStatusCode.OK.ToString())
                    {
                        ErrorLogger.LogError(_logger, "Post Settings", "Code - " + response.ResponseCode + ", Response - " + response.ExceptionMessage + "^");
                        return false;
                    }

                    // Even after a 2xx response, the body must have a "status" of "success" (case
                    // ignored) for this method to return true.
                    string status = JObject.Parse(response.Response)["status"].ToString();

                    if (status.ToLower() == "success")
                    {
                        _logger.Info("ApiHelper" + "|" + Session.UserName + "|Settings posting successfully^");
                        _logger.Info("ApiHelper" + "|" + Session.UserName + "|^");

                        return true;
                    }
                    else
                    {
                        ErrorLogger.LogError(_logger, "Post Settings", "Settings posting failed^");
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Fatal("ApiHelper" + "|" + Session.UserName + "|" + ex + "^");
                _logger.Fatal("ApiHelper" + "|" + Session.UserName + "|^");

                _alertLog.Fatal("ApiHelper" + "|" + Session.UserName + "|" + ex + "^");
                _alertLog.Fatal("ApiHelper" + "|" + Session.UserName + "|^");

                return false;
            }
        }

        /// <summary>
        /// This functions call API and posts log texts and Day date to New Relic.
        /// </summary>
        /// <param name="sendLogHelpers"></param>
        /// <param name="isDayStatus"></param>
        /// <returns></returns>
        public static bool PostTextLogsAndDayStatusToNewRelic(List<NewRelicDataPostingHelper> sendLogHelpers, bool isDayStatus = false)
        {
            // The method returns false on any exception or on a non-202 response, and day status
            // records are then left unmarked.
            try
            {
                List<newRelicApiHelper> inputDataList = new List<newRelicApiHelper>();
                List<DateTime> newRelicTimeStamps = new List<DateTime>();

                foreach (NewRelicDataPostingHelper helper in sendLogHelpers)
                {
                    newRelicApiHelper inputdata = new newRelicApiHelper();
                    inputdata.timeStamp = helper.TimeStamp;
                    inputdata.companyId = helper.CompanyId;
                    inputdata.companyName = helper.CompanynName;
                    inputdata.typeOfLog = helper.TypeOfLog;
                    inputdata.sourceOfLog = helper.SourceOfLog;
                    inputdata.functionality = helper.Functionality;
                    inputdata.userName = helper.UserName;
                    inputdata.message = helper.Message;
                    
                    // The timestamp field is a DateTime that is read with .Date just below, so it
                    // must still be usable as a date after nulls are replaced.
                    inputdata = (newRelicApiHelper)Helpers.Helpers.ReplaceNullsWithEmptyString(inputdata);

                    // Collects each distinct calendar date, with the time dropped, so that day
                    // status records can be matched by date after the upload.
                    if (!newRelicTimeStamps.Contains(inputdata.timeStamp.Date))
                    {
                        newRelicTimeStamps.Add(inputdata.timeStamp.Date);
                    }

                    inputDataList.Add(inputdata);
                }

                // The log service accepts a batch with 202 Accepted, and only that code counts as
                // success below.
                ApiResponse response = RestUtility.PostData(inputDataList, "https://log-api.newrelic.com/log/v1?Api-Key=YOUR_NEW_RELIC_LICENSE_KEY"
                    , Enum.RequestType.Logs, true, true);

                if (response.ResponseCode != HttpStatusCode.Accepted.ToString())
                {
                    ErrorLogger.LogError(_logger, "Post Data To Newrelic", "Code - " + response.ResponseCode + ", Response - " + response.ExceptionMessage + "^");
                    return false;
                }

                // Day status records are marked only after the whole batch has been accepted, so a
                // failed upload leaves them pending for a later send.
                if (isDayStatus)
                {
                    using (var masterUnitOfWork = new UnitOfWork(Session.ConnectionString))
                    {
                        foreach (DateTime timeStamp in newRelicTimeStamps)
                        {
                            // Only unsent records for the same date that have a non-empty Message
                            // are marked; records for that date that were not part of this batch
                            // are marked as well.
                            var dayStatus = masterUnitOfWork.DayStatus.GetList().Where(x => x.TimeStamp.Date == timeStamp.Date && x.IsPostedToNewRelic == false
                            && string.IsNullOrEmpty(x.Message) == false);
                            // Count() runs the filter once, and the foreach below runs it again;
                            // the list is re-read for every date.
                            if (dayStatus.Count() > 0)
                            {
                                foreach (DayStatus dayStat in dayStatus)
                                {
                                    dayStat.IsPostedToNewRelic = true;
                                    masterUnitOfWork.DayStatus.Update(dayStat);
                                }
                            }
                        }
                    }
                    return true;
                }

                return true;
            }
            catch (Exception ex)
            {
                _logger.Fatal("ApiHelper" + "|" + Session.UserName + "|" + ex + "^");
                _logger.Fatal("ApiHelper" + "|" + Session.UserName + "|^");

                _alertLog.Fatal("ApiHelper" + "|" + Session.UserName + "|" + ex + "^");
                _alertLog.Fatal("ApiHelper" + "|" + Session.UserName + "|^");

                return false;
            }
        }
    }
}
