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
using System.Data;
using System.Linq;

namespace DraroTra.Utils
{
    public partial class ApiHelper
    {
        public event EventHandler<ManualSyncStatusEventArg> StatusUpdated;
        /// <summary>
        /// The handler is copied to a local variable first, so a subscriber removed on another
        /// thread between the null check and the call cannot cause a NullReferenceException.
        /// </summary>
        public virtual void OnStatusUpdated(ManualSyncStatusEventArg e)
        {
            EventHandler<ManualSyncStatusEventArg> handler = StatusUpdated;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        #region PostItems
        public bool PostItems(List<Items> itemsList)
        {
            try
            {
                _logMessage = "Posting started for Items";
                LiveLoggingToNewRelic(_companyName, "Item Post", _functionality, _logMessage);
                using (UnitOfWork uow = new UnitOfWork(Session.ConnectionString, OrchidDALBase.ConnectionType.Localhost))
                {
                    var itemApiBody = new List<items>();
                    _errorCount = 0;

                    // Either setting can be null when its key is missing; the null record is
                    // passed to SaveValueInSettingsDb together with the key, which is needed to
                    // store the value under that key.
                    Settings processStatus = uow.Settings.GetList().Where(x => x.Key == TextMessageHelper.Process_Api_Status).FirstOrDefault();
                    Settings processTime = uow.Settings.GetList().Where(x => x.Key == TextMessageHelper.Process_Api_Time).FirstOrDefault();
                    // The sync status record for SKUs is marked PostStarting before any record is
                    // built, so if the batch fails early the record is later moved to
                    // ApiErrorForOthers; a thrown exception caught by the outer catch leaves it at
                    // PostStarting.
                    var syncstatus = GetSyncStatusObject(uow, TextMessageHelper.Skus);
                    // Update event status to Post Started
                    SaveSyncStatusInDb(uow, syncstatus, SyncStatusCondition.PostStarting);

                    // A record whose CompanyId has no match in the Company table is left out of
                    // the request and the process status is set False, but the loop goes on and
                    // the rest of the batch is still posted.
                    foreach (var item in itemsList)
                    {
                        // The full company list is loaded again for each record, so the number of
                        // lookups grows with the size of the batch.
                        var company = uow.Company.GetList().Where(x => x.Guid == item.CompanyId).FirstOrDefault();
                        if (company != null)
                        {
                            _logger.Debug("ApiHelper|" + Session.UserName + "|Processing items: Item Name - " + item.ItemName + ", Item Id - " + item.ItemId + ", Company - " + company.CompanyName + "^");
                            _logger.Debug("ApiHelper|" + Session.UserName + "|^");

                            _logMessage = "Processing items: Item Name -" + item.ItemName + ", Item Id -" + item.ItemId + ", Company - " + company.CompanyName;
                            LiveLoggingToNewRelic(company.CompanyName, "Item Post", _functionality, _logMessage);
                        }
                        else
                        {
                            ErrorLogger.LogError(_logger, "Items", "Company with guid: " + item.CompanyId + " not found in database^");
                            SaveValueInSettingsDb(uow, processStatus, TextMessageHelper.Process_Api_Status, "False");
                            SendStatusToDataGridViewAndNewRelic(_companyName, "Item Post", false, "Company with guid: " + item.CompanyId + " not found in database", false);

                            _logMessage = "Company with guid: " + item.CompanyId + " not found in database";
                            LiveLoggingToNewRelic(_companyName, "Item Post", _functionality, _logMessage);
                            continue;
                        }

                        var itembody = new items();
                        itembody.companyId = item.CompanyId;
                        itembody.itemId = item.ItemId;
                        // Trim is called on the name and alias before nulls are replaced, so a
                        // null ItemName or ItemAliasName throws here and fails the whole batch
                        // through the outer catch.
                        itembody.itemName = item.ItemName.Trim();
                        itembody.itemAliasName = item.ItemAliasName.Trim();
                        itembody.itemGroup = item.ItemGroup;
                        itembody.itemCategory = item.ItemCategory;
                        itembody.partCode = item.PartCode;
                        itembody.unitOfMeasure = item.UnitOfMeasure;
                        itembody.altUnitOfMeasure = item.AltUnitOfMeasure;
                        itembody.conversionNumerator = item.ConversionNumerator;
                        itembody.conversionDenominator = item.ConversionDenominator;
                        // Null fields are turned into empty strings before serializing, so the API
                        // gets "" rather than null for every missing value.
                        itembody = (items)Helpers.ReplaceNullsWithEmptyString(itembody);

                        itemApiBody.Add(itembody);
                    }
                    _logger.Debug("ApiHelper|" + Session.UserName + "|Begin api call for Items for url - " + Session.BaseUrl + Enum.ApiType.tally.ToString() + "/" + Enum.ApiType.items.ToString() + "^");
                    _logger.Debug("ApiHelper|" + Session.UserName + "|^");

                    _logMessage = "Begin api call for Items for url - " + Session.BaseUrl + Enum.ApiType.tally.ToString() + "/" + Enum.ApiType.items.ToString();
                    LiveLoggingToNewRelic(_companyName, "Item Post", _functionality, _logMessage);

                    _logger.Info("ApiHelper|" + Session.UserName + "|Post Items started...^");
                    _logger.Info("ApiHelper|" + Session.UserName + "|^");

                    // This serialized copy is only used for logging; PostData is handed the list
                    // itself.
                    string itemrequest = JsonConvert.SerializeObject(itemApiBody);

                    _logMessage = "Item json body";
                    LiveLoggingToNewRelic(_companyName, "Item Post", _functionality, _logMessage);

                    _logMessage = itemrequest;
                    LiveLoggingToNewRelic(_companyName, "Item Post", _functionality, _logMessage);


                    var apiResponse = new ApiResponse();
                    // The whole batch goes in one request; with an empty list, or with every
                    // record skipped, an empty JSON array is still posted.
                    apiResponse = RestUtility.PostData(itemApiBody, Session.BaseUrl + Enum.ApiType.tally.ToString() + "/" + Enum.ApiType.items.ToString(), Enum.RequestType.Item, false, false);
                    // The response code is compared as a string and accepted as either the number
                    // "200" or the enum name "OK"; every other code, including other 2xx codes,
                    // counts as a failure.
                    if (apiResponse.ResponseCode != "200" && apiResponse.ResponseCode != "OK")
                    {
                        ErrorLogger.LogError(_logger, "Items", "Code - " + apiResponse.ResponseCode + ", Response - " + apiResponse.ExceptionMessage + "^");
                        SaveValueInSettingsDb(uow, processStatus, TextMessageHelper.Process_Api_Status, "False");
                        SaveSyncStatusInDb(uow, syncstatus, SyncStatusCondition.ApiErrorForOthers);
                        _skuLogger.Fatal("ApiHelper|" + Session.UserName + "|Code - " + apiResponse.ResponseCode + ", Response - " + apiResponse.ExceptionMessage + "^");
                        _skuLogger.Fatal("ApiHelper|" + Session.UserName + "|^");
                        SendStatusToDataGridViewAndNewRelic(_companyName, "Item Post", false, "Code - " + apiResponse.ResponseCode + ", Response - " + apiResponse.ExceptionMessage, false);

                        _logMessage = "Code - " + apiResponse.ResponseCode + ", Response - " + apiResponse.ExceptionMessage;
                        LiveLoggingToNewRelic(_companyName, "Item Post", _functionality, _logMessage);
                        return false;
                    }
                    else
                    {
                        var itemsApiResponse = apiResponse.Response;
                        // Assumes a 200 response body is a JSON object with a "status" field; a
                        // missing field or a body that is not JSON throws here and lands in the
                        // outer catch, which reports failure.
                        var itemstatus = JObject.Parse(itemsApiResponse)["status"].ToString();

                        int itemsPostCount = 0;

                        // When the overall status is anything other than "success" (compared
                        // without case), no record is updated and no status is saved, yet the
                        // method still returns true.
                        if (itemstatus.ToLower() == "success")
                        {
                            _logMessage = "Item Posting success";
                            LiveLoggingToNewRelic(_companyName, "Item Post", _functionality, _logMessage);

                            try
                            {
                                // The "data" array is read as a nullable JEnumerable; when the
                                // response has no "data" field, datas.Value throws
                                // InvalidOperationException with the message "Nullable object must
                                // have a value.", which the catch below matches by text to treat
                                // an empty response as a non-fatal case.
                                JEnumerable<JToken>? datas = JObject.Parse(itemsApiResponse)["data"]?.Children();
                                foreach (JToken data in datas.Value)
                                {
                                    var skuId = data["itemId"]?.ToString();

                                    // Results are matched back to the input by ItemId; records the
                                    // response does not mention keep their old IsPosted,
                                    // RetryCount and PostedOn, and with duplicate ids only the
                                    // first matching record is updated.
                                    var itms = itemsList.Where(x => x.ItemId == skuId).FirstOrDefault();
                                    if (itms != null)
                                    {
                                        // IsPosted comes from the per-record status, while
                                        // PostingMessage holds the overall response status, so a
                                        // record can carry "success" as its message yet not be
                                        // posted.
                                        itms.IsPosted = CheckSuccess(data["status"]?.ToString(), "status");
                                        itms.PostingMessage = itemstatus;
                                        // RetryCount goes up on every returned result, whether
                                        // that record succeeded or failed; for example, a record
                                        // posted twice with a failure and then a success ends with
                                        // RetryCount 2.
                                        itms.RetryCount = itms.RetryCount + 1;
                                        itms.PostedOn = apiResponse.Timestamp;
                                        uow.Items.Update(itms);

                                        itemsPostCount++;
                                    }
                                }

                                _logMessage = "Item posted count - " + itemsPostCount.ToString();
                                LiveLoggingToNewRelic(_companyName, "Item Post", _functionality, _logMessage);

                                // Status True and the process time are saved only after every
                                // returned record has been updated; the time uses the local clock
                                // and the current culture's format.
                                SaveValueInSettingsDb(uow, processStatus, TextMessageHelper.Process_Api_Status, "True");
                                SaveValueInSettingsDb(uow, processTime, TextMessageHelper.Process_Api_Time, DateTime.Now.ToString());
                                SaveSyncStatusInDb(uow, syncstatus, SyncStatusCondition.PostEnded);
                            }
                            catch (Exception ex)
                            {
                                _logMessage = ex.Message;
                                LiveLoggingToNewRelic(_companyName, "Item Post", _functionality, _logMessage);

                                SendStatusToDataGridViewAndNewRelic(_companyName, "Item Post", false, ex.Message, false);
                                // This branch matches by message text, so it only applies while
                                // that runtime message stays the same; any other exception marks
                                // the process status False, records ApiErrorForOthers and is
                                // rethrown to the outer catch.
                                if (ex.Message.Contains("Nullable object must have a value."))
                                {
                                    ErrorLogger.LogError(_logger, "Items", "Items API does not contain any data in the response.^");
                                }
                                else
                                {
                                    SaveSyncStatusInDb(uow, syncstatus, SyncStatusCondition.ApiErrorForOthers);
                                    SaveValueInSettingsDb(uow, processStatus, TextMessageHelper.Process_Api_Status, "False");
                                    _skuLogger.Fatal("ApiHelper | " + Session.UserName + " | Items API does not contain any data in the response. ^ ");
                                    _skuLogger.Fatal("ApiHelper|" + Session.UserName + "|^");
                                    throw;
                                }
                            }
                        }
                        _appLogger.Debug("ImportWorker|" + Session.UserName + "|Posted " + itemsPostCount.ToString() + " items^");
                        _appLogger.Debug("ImportWorker|" + Session.UserName + "|^");
                    }
                }

                _logger.Info("ApiHelper|" + Session.UserName + "|Items posting completed^");
                _logger.Info("ApiHelper|" + Session.UserName + "|^");
                return true;
            }
            catch (Exception ex)
            {
                // A new unit of work is opened because the first one has already been disposed by
                // the time control reaches this catch.
                using (UnitOfWork uow = new UnitOfWork(Session.ConnectionString, OrchidDALBase.ConnectionType.Localhost))
                {
                    _logMessage = ex.Message;
                    LiveLoggingToNewRelic(_companyName, "Item Post", _functionality, _logMessage);

                    Settings processStatus = uow.Settings.GetList().Where(x => x.Key == TextMessageHelper.Process_Api_Status).FirstOrDefault();
                    SaveValueInSettingsDb(uow, processStatus, TextMessageHelper.Process_Api_Status, "False");

                    _logger.Fatal("ApiHelper|" + Session.UserName + "|" + ex + "^");
                    _logger.Fatal("ApiHelper|" + Session.UserName + "|^");
                    _alertLog.Fatal("ApiHelper|" + Session.UserName + "|" + ex + "^");
                    _alertLog.Fatal("ApiHelper|" + Session.UserName + "|^");

                    SendStatusToDataGridViewAndNewRelic(_companyName, "Item Post", false, ex.Message, false);
                    return false;
                }
            }
        }
        #endregion
        #region PostCustomer
        /// <summary>
        /// Same flow as PostItems, except that it has no sync status record and does not write to
        /// the SKU logger.
        /// </summary>
        public bool PostCustomer(List<Customers> customersList)
        {
            try
            {
                using (UnitOfWork uow = new UnitOfWork(Session.ConnectionString, OrchidDALBase.ConnectionType.Localhost))
                {
                    _logMessage = "Posting started for Customer";
                    LiveLoggingToNewRelic(_companyName, "Customer Post", _functionality, _logMessage);

                    var customerApiBody = new List<customers>();
                    Settings processStatus = uow.Settings.GetList().Where(x => x.Key == TextMessageHelper.Process_Api_Status).FirstOrDefault();
                    Settings processTime = uow.Settings.GetList().Where(x => x.Key == TextMessageHelper.Process_Api_Time).FirstOrDefault();

                    foreach (var customer in customersList)
                    {
                        var company = uow.Company.GetList().Where(x => x.Guid == customer.CompanyId).FirstOrDefault();
                        if (company != null)
                        {
                            _logger.Debug("ApiHelper|" + Session.UserName + "|Processing customers: Customer Name - " + customer.CustomerName + ", Company Name - " + company.CompanyName + "^");
                            _logger.Debug("ApiHelper|" + Session.UserName + "|^");

                            _logMessage = "Processing customers: Customer Name - " + customer.CustomerName + ", Company Name - " + company.CompanyName;
                            LiveLoggingToNewRelic(_companyName, "Customer Post", _functionality, _logMessage);
                        }
                        else
                        {
                            SaveValueInSettingsDb(uow, processStatus, TextMessageHelper.Process_Api_Status, "False");
                            ErrorLogger.LogError(_logger, "Customer", "Company with guid: " + customer.CompanyId + " not found in database^");
                            SendStatusToDataGridViewAndNewRelic(_companyName, "Customer Post", false, "Company with guid: " + customer.CompanyId + " not found in database", false);

                            _logMessage = "Company with guid: " + customer.CompanyId + " not found in database";
                            LiveLoggingToNewRelic(_companyName, "Customer Post", _functionality, _logMessage);
                            continue;
                        }

                        var customerbody = new customers();
                        customerbody.customerId = customer.CustomerId;
                        // Only the customer name is trimmed, so a null CustomerName throws here
                        // and fails the whole batch through the outer catch.
                        customerbody.customerName = customer.CustomerName.Trim();
                        customerbody.companyId = customer.CompanyId;
                        customerbody.keyContactPerson = customer.KeyContactPerson;
                        customerbody.email = customer.Email;
                        customerbody.mobile = customer.Mobile;
                        customerbody.address1 = customer.Address1;
                        customerbody.address2 = customer.Address2;
                        customerbody.address3 = customer.Address3;
                        customerbody.state = customer.State;
                        customerbody.pinCode = customer.PinCode;
                        customerbody.creditLimit = customer.CreditLimit;
                        customerbody.pan = customer.Pan;
                        customerbody.gstNo = customer.GstNo;
                        customerbody.gstRegistrationType = customer.GstRegistrationType;
                        customerbody = (customers)Helpers.ReplaceNullsWithEmptyString(customerbody);

                        customerApiBody.Add(customerbody);
                    }

                    _logger.Debug("ApiHelper|" + Session.UserName + "|Begin api call for Customers for url - " + Session.BaseUrl + Enum.ApiType.tally.ToString() + "/" + Enum.ApiType.customers.ToString() + "^");
                    _logger.Debug("ApiHelper|" + Session.UserName + "|^");

                    _logMessage = "Begin api call for Customers for url - " + Session.BaseUrl + Enum.ApiType.tally.ToString() + "/" + Enum.ApiType.customers.ToString();
                    LiveLoggingToNewRelic(_companyName, "Customer Post", _functionality, _logMessage);

                    _logger.Info("ApiHelper|" + Session.UserName + "|Post Customers started...^");
                    _logger.Info("ApiHelper|" + Session.UserName + "|^");

                    string customerrequest = JsonConvert.SerializeObject(customerApiBody);

                    _logMessage = "Customer json body";
                    LiveLoggingToNewRelic(_companyName, "Customer Post", _functionality, _logMessage);

                    _logMessage = customerrequest;
                    LiveLoggingToNewRelic(_companyName, "Customer Post", _functionality, _logMessage);

                    var apiResponse = new ApiResponse();
                    apiResponse = RestUtility.PostData(customerApiBody, Session.BaseUrl + Enum.ApiType.tally.ToString() + "/" + Enum.ApiType.customers.ToString(), Enum.RequestType.Customer, false, false);
                    if (apiResponse.ResponseCode != "200" && apiResponse.ResponseCode != "OK")
                    {
                        SaveValueInSettingsDb(uow, processStatus, TextMessageHelper.Process_Api_Status, "False");
                        ErrorLogger.LogError(_logger, "Customer", "Code - " + apiResponse.ResponseCode + ", Response - " + apiResponse.ExceptionMessage + "^");
                        SendStatusToDataGridViewAndNewRelic(_companyName, "Customer Post", false, "Code - " + apiResponse.ResponseCode + ", Response - " + apiResponse.ExceptionMessage, false);

                        _logMessage = "Code - " + apiResponse.ResponseCode + ", Response - " + apiResponse.ExceptionMessage;
                        LiveLoggingToNewRelic(_companyName, "Customer Post", _functionality, _logMessage);
                        return false;
                    }
                    else
                    {
                        var customersApiResponse = apiResponse.Response;
                        var customerStatus = JObject.Parse(customersApiResponse)["status"].ToString();
                        int customerPostCount = 0;

                        if (customerStatus.ToLower() == "success")
                        {
                            _logMessage = "Customer Posting success";
                            LiveLoggingToNewRelic(_companyName, "Customer Post", _functionality, _logMessage);

                            try
                            {

                                JEnumerable<JToken>? datas = JObject.Parse(customersApiResponse)["data"]?.Children();
                                foreach (JToken data in datas.Value)
                                {
                                    var customerId = data["customerId"]?.ToString();

                                    // Results are matched to input records by CustomerId; records
                                    // the response leaves out are not changed.
                                    var cust = customersList.Where(x => x.CustomerId == customerId).FirstOrDefault();
                                    if (cust != null)
                                    {
                                        cust.IsPosted = CheckSuccess(data["status"]?.ToString(), "status");
                                        cust.PostingMessage = customerStatus;
                                        cust.RetryCount = cust.RetryCount + 1;
                                        cust.PostedOn = apiResponse.Timestamp;
                                        uow.Customers.Update(cust);

                                        customerPostCount++;
                                    }
                                }

                                _logMessage = "Customer posted count - " + customerPostCount.ToString();
                                LiveLoggingToNewRelic(_companyName, "Customer Post", _functionality, _logMessage);

                                SaveValueInSettingsDb(uow, processStatus, TextMessageHelper.Process_Api_Status, "True");
                                SaveValueInSettingsDb(uow, processTime, TextMessageHelper.Process_Api_Time, DateTime.Now.ToString());
                            }
                            catch (Exception ex)
                            {
                                _logMessage = ex.Message;
                                LiveLoggingToNewRelic(_companyName, "Customer Post", _functionality, _logMessage);

                                // In this method the status is set False even when the response
                                // has no "data", unlike PostItems, which leaves the status
                                // unchanged in that case.
                                SaveValueInSettingsDb(uow, processStatus, TextMessageHelper.Process_Api_Status, "False");
                                // An empty "data" in the response is reported and the method
                                // returns true; any other exception is rethrown to the outer
                                // catch, which returns false.
                                if (ex.Message.Contains("Nullable object must have a value."))
                                {
                                    ErrorLogger.LogError(_logger, "Customer", "Customer API does not contain any data in the response.^");
                                    SendStatusToDataGridViewAndNewRelic(_companyName, "Customer Post", false, "Customer API does not contain any data in the response.", false);
                                }
                                else
                                {
                                    _alertLog.Fatal("ApiHelper|" + Session.UserName + "|" + ex + "^");
                                    _alertLog.Fatal("ApiHelper|" + Session.UserName + "|^");
                                    SendStatusToDataGridViewAndNewRelic(_companyName, "Customer Post", false, ex.Message, false);
                                    throw;
                                }
                            }
                        }
                        _appLogger.Debug("ImportWorker|" + Session.UserName + "|Posted " + customerPostCount.ToString() + " customers^");
                        _appLogger.Debug("ImportWorker|" + Session.UserName + "|^");
                    }
                }
                _logger.Info("ApiHelper|" + Session.UserName + "|Customer posting completed^");
                _logger.Info("ApiHelper|" + Session.UserName + "|^");
                return true;
            }
            catch (Exception ex)
            {
                using (UnitOfWork uow = new UnitOfWork(Session.ConnectionString, OrchidDALBase.ConnectionType.Localhost))
                {
                    _logMessage = ex.Message;
                    LiveLoggingToNewRelic(_companyName, "Customer Post", _functionality, _logMessage);

                    Settings processStatus = uow.Settings.GetList().Where(x => x.Key == TextMessageHelper.Process_Api_Status).FirstOrDefault();
                    SaveValueInSettingsDb(uow, processStatus, TextMessageHelper.Process_Api_Status, "False");

                    _logger.Fatal("ApiHelper|" + Session.UserName + "|" + ex + "^");
                    _logger.Fatal("ApiHelper|" + Session.UserName + "|^");
                    _alertLog.Fatal("ApiHelper|" + Session.UserName + "|" + ex + "^");
                    _alertLog.Fatal("ApiHelper|" + Session.UserName + "|^");

                    SendStatusToDataGridViewAndNewRelic(_companyName, "Customer Post", false, ex.Message, false);
                    return false;
                }
            }
        }
        #endregion
    }
}
