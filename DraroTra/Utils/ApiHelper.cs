/*
 * Moves data between the local database and a remote HTTP API. Most Post methods turn a list of
 * local records into request objects with nulls replaced, send it in one RestUtility.PostData
 * call, require an accepted response code and a "success" status, then match each "data" entry to
 * a sent record by id and update that record. GetCustomerOrder and GetCustomerPayment page through
 * remote records and insert or update local rows. Instance methods also report progress as live
 * log entries and status events, which go to the logs endpoint on background tasks. Static fields
 * hold the loggers, the missing-field list and the shared _errorCount.
 */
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
using System.Dynamic;
using OrchidDALBase;
using static DraroTra.Utils.Enum;
using BeltaTix;
using System.Collections.Concurrent;
using System.Net;
using System.Security.Cryptography;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Globalization;
using System.Diagnostics;
using System.Threading.Tasks;

namespace DraroTra.Utils
{
    public partial class ApiHelper
    {
        /// <summary>
        /// Raised for each status message built by SendStatusToDataGridViewAndNewRelic when
        /// isOnlyNewrelic is false. Only instance methods can call that helper, so the static
        /// posters never raise it; their outcome shows only in the logs and their return value.
        /// </summary>
        public event EventHandler<ManualSyncStatusEventArg> StatusUpdated;
        /// <summary>
        /// Virtual so a derived class can change how status messages are delivered. Handlers run
        /// synchronously on the thread doing the post, so a slow subscriber delays the rest of the
        /// posting method.
        /// </summary>
        public virtual void OnStatusUpdated(ManualSyncStatusEventArg e)
        {
            // The delegate is copied first so a subscriber detaching between the null check and
            // the call cannot leave the field null at the moment of invocation; with no
            // subscribers nothing is raised.
            EventHandler<ManualSyncStatusEventArg> handler = StatusUpdated;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        #region PostItems
        /// <summary>
        /// Sends each item whose company is stored locally to the items endpoint in one request and
        /// writes each returned result back to the matching item. Returns false after a rejected
        /// code, a status other than "success" or an exception, and each of these stores "False"
        /// under Process_Api_Status; a "success" reply without "data" still returns true.
        /// </summary>
        public bool PostItems(List<Items> itemsList)
        {
            try
            {
                // _logMessage is a scratch field reused before every live log call;
                // LiveLoggingToNewRelic copies the text into a new object at once, so overwriting
                // it for the next line does not change an entry already queued.
                _logMessage = "Posting started for Items";
                LiveLoggingToNewRelic(_companyName, "Item Post", _functionality, _logMessage);
                // One unit of work covers the settings, sync status and item updates of the whole
                // post. An exception disposes it on the way out of the using block, which is why
                // the outer catch opens a fresh one.
                using (UnitOfWork uow = new UnitOfWork(Session.ConnectionString, OrchidDALBase.ConnectionType.SQLite))
                {
                    var itemApiBody = new List<items>();
                    // _errorCount is static and shared by every poster. Resetting it here means
                    // the first ApiErrorForOthers in this run writes a count of 1 into the sync
                    // row, and a second one in the same run writes 2.
                    _errorCount = 0;

                    // Both rows are read once before the loop and may be null;
                    // SaveValueInSettingsDb then adds a row instead of updating, while these
                    // variables keep holding what was read here.
                    Settings processStatus = uow.Settings.GetList().Where(x => x.Key == TextMessageHelper.Process_Api_Status).FirstOrDefault();
                    Settings processTime = uow.Settings.GetList().Where(x => x.Key == TextMessageHelper.Process_Api_Time).FirstOrDefault();
                    // The sync row for the Skus ledger key goes to PostStarting before any item is
                    // built; if no such row exists the variable is null and every later sync
                    // status write for this post is skipped.
                    var syncstatus = GetSyncStatusObject(uow, TextMessageHelper.Skus);
                    // Update event status to Post Started
                    SaveSyncStatusInDb(uow, syncstatus, SyncStatusCondition.PostStarting);

                    // The body keeps list order and gets at most one entry per item, so it is
                    // shorter than itemsList when some companies are missing; an empty itemsList
                    // still produces a request with an empty array.
                    foreach (var item in itemsList)
                    {
                        // Each item's CompanyId is compared with the stored company Guid. GetList
                        // is called again for every item, so a batch of 500 items makes 500
                        // GetList calls.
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
                            // A missing company stores "False" but the batch goes on. If the post
                            // later succeeds, "True" is written over it, so the flag reflects only
                            // the last write of the run, not whether every item was sent.
                            SaveValueInSettingsDb(uow, processStatus, TextMessageHelper.Process_Api_Status, "False");
                            // The last argument false means the message is both posted to the logs
                            // endpoint and raised through StatusUpdated; passing true would skip
                            // the event.
                            SendStatusToDataGridViewAndNewRelic(_companyName, "Item Post", false, "Company with guid: " + item.CompanyId + " not found in database", false);

                            _logMessage = "Company with guid: " + item.CompanyId + " not found in database";
                            LiveLoggingToNewRelic(_companyName, "Item Post", _functionality, _logMessage);
                            continue;
                        }

                        var itembody = new items();
                        itembody.companyId = item.CompanyId;
                        itembody.itemId = item.ItemId;
                        // Trim is called on the name before nulls are replaced, so a null
                        // ItemName throws here and fails the whole batch through the outer catch;
                        // an item without alias (null) keeps a null alias until the nulls are
                        // replaced below.
                        itembody.itemName = item.ItemName.Trim();
                        itembody.itemAliasName = item.ItemAliasName?.Trim();
                        itembody.itemGroup = item.ItemGroup;
                        itembody.itemCategory = item.ItemCategory;
                        itembody.partCode = item.PartCode;
                        itembody.unitOfMeasure = item.UnitOfMeasure;
                        itembody.altUnitOfMeasure = item.AltUnitOfMeasure;
                        itembody.conversionNumerator = item.ConversionNumerator;
                        itembody.conversionDenominator = item.ConversionDenominator;
                        // Nulls are replaced per item after the Trim calls and the field copy, so
                        // a missing alias or group goes out as an empty string rather than null.
                        itembody = (items)Helpers.ReplaceNullsWithEmptyString(itembody);

                        itemApiBody.Add(itembody);
                    }
                    // The URL is BaseUrl followed directly by "tally/items", the enum member
                    // names; nothing is inserted between BaseUrl and "tally", so a BaseUrl ending
                    // in "/api/" gives "/api/tally/items".
                    _logger.Debug("ApiHelper|" + Session.UserName + "|Begin api call for Items for url - " + Session.BaseUrl + Enum.ApiType.tally.ToString() + "/" + Enum.ApiType.items.ToString() + "^");
                    _logger.Debug("ApiHelper|" + Session.UserName + "|^");

                    _logMessage = "Begin api call for Items for url - " + Session.BaseUrl + Enum.ApiType.tally.ToString() + "/" + Enum.ApiType.items.ToString();
                    LiveLoggingToNewRelic(_companyName, "Item Post", _functionality, _logMessage);

                    _logger.Info("ApiHelper|" + Session.UserName + "|Post Items started...^");
                    _logger.Info("ApiHelper|" + Session.UserName + "|^");

                    // This JSON is produced only for the live log. PostData is handed the list
                    // itself, so changing this line does not change what is sent.
                    string itemrequest = JsonConvert.SerializeObject(itemApiBody);

                    _logMessage = "Item json body";
                    LiveLoggingToNewRelic(_companyName, "Item Post", _functionality, _logMessage);

                    _logMessage = itemrequest;
                    // The whole request body goes out as a single live log message, so its size
                    // grows with the number of items in the batch.
                    LiveLoggingToNewRelic(_companyName, "Item Post", _functionality, _logMessage);


                    var apiResponse = new ApiResponse();
                    apiResponse = RestUtility.PostData(itemApiBody, Session.BaseUrl + Enum.ApiType.tally.ToString() + "/" + Enum.ApiType.items.ToString(), Enum.RequestType.Item, false, false);
                    // ResponseCode is text: both the numeric "200" and the enum name "OK" count as
                    // accepted, and every other value, "Created" included, is a rejection here. A
                    // rejection returns before the body is parsed, so no item is touched.
                    if (apiResponse.ResponseCode != "200" && apiResponse.ResponseCode != "OK")
                    {
                        ErrorLogger.LogError(_logger, "Items", "Code - " + apiResponse.ResponseCode + ", Response - " + apiResponse.ExceptionMessage + "^");
                        SaveValueInSettingsDb(uow, processStatus, TextMessageHelper.Process_Api_Status, "False");
                        // This call raises the static _errorCount inside SaveSyncStatusInDb before
                        // writing the error text into the Skus sync row.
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
                        // From here the HTTP call was accepted. A body that is not JSON, or has no
                        // "status", throws while parsing the next line and ends in the outer catch
                        // with false.
                        var itemsApiResponse = apiResponse.Response;
                        var itemstatus = JObject.Parse(itemsApiResponse)["status"].ToString();

                        int itemsPostCount = 0;

                        // When the overall status is anything other than "success" (compared
                        // without case), no record is updated, the failure is saved and the
                        // method returns false.
                        if (itemstatus.ToLower() == "success")
                        {
                            _logMessage = "Item Posting success";
                            LiveLoggingToNewRelic(_companyName, "Item Post", _functionality, _logMessage);

                            try
                            {
                                // With no "data" field the ?. makes datas null, and reading .Value
                                // then throws InvalidOperationException with the message "Nullable
                                // object must have a value.", which the catch below treats as an
                                // empty reply.
                                JEnumerable<JToken>? datas = JObject.Parse(itemsApiResponse)["data"]?.Children();
                                foreach (JToken data in datas.Value)
                                {
                                    // Each reply entry names its item by "itemId"; an entry
                                    // without that field yields a null id, which then matches only
                                    // an item whose ItemId is null.
                                    var skuId = data["itemId"]?.ToString();

                                    // Only the first item with that ItemId is updated. If the
                                    // reply lists the same id twice, that one item is updated
                                    // twice and its RetryCount rises by 2.
                                    var itms = itemsList.Where(x => x.ItemId == skuId).FirstOrDefault();
                                    if (itms != null)
                                    {
                                        // IsPosted follows the entry's own status: "success" in
                                        // any casing gives true, while a missing status is logged
                                        // by CheckNullOrEmpty, added to _missingfields and gives
                                        // false.
                                        itms.IsPosted = CheckSuccess(data["status"]?.ToString(), "status");
                                        // PostingMessage receives the overall reply status, which
                                        // in this branch is some casing of "success", so an item
                                        // whose own entry failed still shows that text.
                                        itms.PostingMessage = itemstatus;
                                        // RetryCount rises for every matched reply whatever the
                                        // entry's outcome, so it counts attempts: an item matched
                                        // in three runs shows its stored count plus 3.
                                        itms.RetryCount = itms.RetryCount + 1;
                                        // PostedOn takes the Timestamp carried by the ApiResponse
                                        // rather than the local clock at this line.
                                        itms.PostedOn = apiResponse.Timestamp;
                                        // Each item is passed to Update inside the loop. If a
                                        // later entry throws, the items already handled have been
                                        // given to the unit of work, while the settings and sync
                                        // writes after the loop do not happen.
                                        uow.Items.Update(itms);

                                        itemsPostCount++;
                                    }
                                }

                                _logMessage = "Item posted count - " + itemsPostCount.ToString();
                                LiveLoggingToNewRelic(_companyName, "Item Post", _functionality, _logMessage);

                                SaveValueInSettingsDb(uow, processStatus, TextMessageHelper.Process_Api_Status, "True");
                                // Process_Api_Time is stored as DateTime.Now.ToString(), so its
                                // text follows the current culture's date format.
                                SaveValueInSettingsDb(uow, processTime, TextMessageHelper.Process_Api_Time, DateTime.Now.ToString());
                                SaveSyncStatusInDb(uow, syncstatus, SyncStatusCondition.PostEnded);
                            }
                            catch (Exception ex)
                            {
                                _logMessage = ex.Message;
                                LiveLoggingToNewRelic(_companyName, "Item Post", _functionality, _logMessage);

                                SendStatusToDataGridViewAndNewRelic(_companyName, "Item Post", false, ex.Message, false);
                                // Only a missing "data" array is tolerated: it is logged,
                                // Process_Api_Status and the sync row keep their earlier values
                                // (the sync row stays at PostStarting), and the method goes on to
                                // return true.
                                if (ex.Message.Contains("Nullable object must have a value."))
                                {
                                    ErrorLogger.LogError(_logger, "Items", "Items API does not contain any data in the response.^");
                                }
                                else
                                {
                                    // Any other exception marks the sync row as errored, which
                                    // also raises _errorCount, stores "False" and is rethrown, so
                                    // the outer catch logs it again and returns false.
                                    SaveSyncStatusInDb(uow, syncstatus, SyncStatusCondition.ApiErrorForOthers);
                                    SaveValueInSettingsDb(uow, processStatus, TextMessageHelper.Process_Api_Status, "False");
                                    _skuLogger.Fatal("ApiHelper | " + Session.UserName + " | Items API does not contain any data in the response. ^ ");
                                    _skuLogger.Fatal("ApiHelper|" + Session.UserName + "|^");
                                    throw;
                                }
                            }
                        }
                        else
                        {
                            ErrorLogger.LogError(_logger, "Items", "Status - " + itemstatus + ", Response - " + itemsApiResponse + "^");
                            SaveValueInSettingsDb(uow, processStatus, TextMessageHelper.Process_Api_Status, "False");
                            SaveSyncStatusInDb(uow, syncstatus, SyncStatusCondition.ApiErrorForOthers);
                            SendStatusToDataGridViewAndNewRelic(_companyName, "Item Post", false, "Status - " + itemstatus + ", Response - " + itemsApiResponse, false);
                            return false;
                        }
                        // Reached only after a "success" reply. itemsPostCount is the number of
                        // matched entries, not of entries whose own status was a success.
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
                // The unit of work from the try is already disposed here, so a new one is opened.
                // This path only stores "False"; the Skus sync row is left as the try last wrote
                // it.
                using (UnitOfWork uow = new UnitOfWork(Session.ConnectionString, OrchidDALBase.ConnectionType.SQLite))
                {
                    _logMessage = ex.Message;
                    LiveLoggingToNewRelic(_companyName, "Item Post", _functionality, _logMessage);

                    // Re-read because the earlier variable is out of scope. If this read or the
                    // write throws, nothing catches it and the exception leaves PostItems.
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
        /// Same path as PostItems, for customers, but no sync row is read or written and
        /// _errorCount is neither reset nor raised. Returns false on a rejected code, a
        /// non-"success" status or an exception; a "success" reply with no "data" stores "False"
        /// and still returns true.
        /// </summary>
        public bool PostCustomer(List<Customers> customersList)
        {
            try
            {
                using (UnitOfWork uow = new UnitOfWork(Session.ConnectionString, OrchidDALBase.ConnectionType.SQLite))
                {
                    _logMessage = "Posting started for Customer";
                    LiveLoggingToNewRelic(_companyName, "Customer Post", _functionality, _logMessage);

                    var customerApiBody = new List<customers>();
                    Settings processStatus = uow.Settings.GetList().Where(x => x.Key == TextMessageHelper.Process_Api_Status).FirstOrDefault();
                    Settings processTime = uow.Settings.GetList().Where(x => x.Key == TextMessageHelper.Process_Api_Time).FirstOrDefault();

                    foreach (var customer in customersList)
                    {
                        // The customer's CompanyId is matched against the stored company Guid,
                        // with one GetList call per customer.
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
                            // The status flag is stored as "False" before logging, and the loop
                            // moves on; the remaining customers still go out in the same request.
                            SaveValueInSettingsDb(uow, processStatus, TextMessageHelper.Process_Api_Status, "False");
                            ErrorLogger.LogError(_logger, "Customer", "Company with guid: " + customer.CompanyId + " not found in database^");
                            SendStatusToDataGridViewAndNewRelic(_companyName, "Customer Post", false, "Company with guid: " + customer.CompanyId + " not found in database", false);

                            _logMessage = "Company with guid: " + customer.CompanyId + " not found in database";
                            LiveLoggingToNewRelic(_companyName, "Customer Post", _functionality, _logMessage);
                            continue;
                        }

                        var customerbody = new customers();
                        customerbody.customerId = customer.CustomerId;
                        // Only the name is trimmed. A null CustomerName throws here, before any
                        // request is sent, and the outer catch returns false for the whole batch.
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
                        // Nulls are replaced per customer, after the copy and trim, so missing
                        // contact, address and tax fields go out as empty strings.
                        customerbody = (customers)Helpers.ReplaceNullsWithEmptyString(customerbody);

                        customerApiBody.Add(customerbody);
                    }

                    _logger.Debug("ApiHelper|" + Session.UserName + "|Begin api call for Customers for url - " + Session.BaseUrl + Enum.ApiType.tally.ToString() + "/" + Enum.ApiType.customers.ToString() + "^");
                    _logger.Debug("ApiHelper|" + Session.UserName + "|^");

                    _logMessage = "Begin api call for Customers for url - " + Session.BaseUrl + Enum.ApiType.tally.ToString() + "/" + Enum.ApiType.customers.ToString();
                    LiveLoggingToNewRelic(_companyName, "Customer Post", _functionality, _logMessage);

                    _logger.Info("ApiHelper|" + Session.UserName + "|Post Customers started...^");
                    _logger.Info("ApiHelper|" + Session.UserName + "|^");

                    // Serialized only for the live log; the list object itself is what PostData
                    // receives.
                    string customerrequest = JsonConvert.SerializeObject(customerApiBody);

                    _logMessage = "Customer json body";
                    LiveLoggingToNewRelic(_companyName, "Customer Post", _functionality, _logMessage);

                    _logMessage = customerrequest;
                    LiveLoggingToNewRelic(_companyName, "Customer Post", _functionality, _logMessage);

                    var apiResponse = new ApiResponse();
                    apiResponse = RestUtility.PostData(customerApiBody, Session.BaseUrl + Enum.ApiType.tally.ToString() + "/" + Enum.ApiType.customers.ToString(), Enum.RequestType.Customer, false, false);
                    // Accepted codes are "200" and "OK" only. A rejection stores "False" and
                    // reports it but, unlike PostItems, writes nothing to a sync row and leaves
                    // _errorCount alone.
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
                        // The reply is parsed once for "status" here and again for "data" below; a
                        // body with no "status" throws a NullReferenceException caught by the
                        // outer catch.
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

                                    // Customers are matched on CustomerId against the reply's
                                    // "customerId". A customer appearing twice in customersList
                                    // has only its first copy updated.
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

                                // Only the flag and time are written on success; there is no
                                // customer sync row to move to PostEnded.
                                SaveValueInSettingsDb(uow, processStatus, TextMessageHelper.Process_Api_Status, "True");
                                SaveValueInSettingsDb(uow, processTime, TextMessageHelper.Process_Api_Time, DateTime.Now.ToString());
                            }
                            catch (Exception ex)
                            {
                                _logMessage = ex.Message;
                                LiveLoggingToNewRelic(_companyName, "Customer Post", _functionality, _logMessage);

                                // The flag becomes "False" before the message is inspected, so
                                // even the tolerated empty-data case leaves Process_Api_Status as
                                // "False" while the method returns true.
                                SaveValueInSettingsDb(uow, processStatus, TextMessageHelper.Process_Api_Status, "False");
                                if (ex.Message.Contains("Nullable object must have a value."))
                                {
                                    ErrorLogger.LogError(_logger, "Customer", "Customer API does not contain any data in the response.^");
                                    SendStatusToDataGridViewAndNewRelic(_companyName, "Customer Post", false, "Customer API does not contain any data in the response.", false);
                                }
                                else
                                {
                                    // Other exceptions are written to the alert log here and
                                    // rethrown; the outer catch writes them to the alert log a
                                    // second time, with the full exception text, and returns
                                    // false.
                                    _alertLog.Fatal("ApiHelper|" + Session.UserName + "|" + ex + "^");
                                    _alertLog.Fatal("ApiHelper|" + Session.UserName + "|^");
                                    SendStatusToDataGridViewAndNewRelic(_companyName, "Customer Post", false, ex.Message, false);
                                    throw;
                                }
                            }
                        }
                        else
                        {
                            ErrorLogger.LogError(_logger, "Customer", "Status - " + customerStatus + ", Response - " + customersApiResponse + "^");
                            SaveValueInSettingsDb(uow, processStatus, TextMessageHelper.Process_Api_Status, "False");
                            SendStatusToDataGridViewAndNewRelic(_companyName, "Customer Post", false, "Status - " + customerStatus + ", Response - " + customersApiResponse, false);
                            return false;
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
                using (UnitOfWork uow = new UnitOfWork(Session.ConnectionString, OrchidDALBase.ConnectionType.SQLite))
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

        /// <summary>
        /// Builds one request per invoice, with its item and tax lines, and posts them all in a
        /// single call. It returns false only when the HTTP code is rejected, the body's status is
        /// not "success" or an exception reaches the outer catch. A body with no "data" still
        /// returns true.
        /// </summary>
        public bool PostSalesInvoice(List<SalesInvoice> salesInvoiceList)
        {
            // Every stage, including the line lookups for each invoice, runs inside this try, so
            // an exception anywhere ends in the outer catch with "False" stored and false
            // returned.
            try
            {
                using (var unitOfWork = new UnitOfWork(Session.ConnectionString, OrchidDALBase.ConnectionType.SQLite))
                {
                    _logMessage = "Posting started for Sales Invoices";
                    LiveLoggingToNewRelic(_companyName, "Sales Invoice Post", _functionality, _logMessage);
                    // _errorCount is reset so the first error recorded in the SalesInvoices sync
                    // row during this run shows a count of 1.
                    _errorCount = 0;

                    List<API.salesInvoice> salesInvoiceRequestList = new List<API.salesInvoice>();

                    var processApiStatus = unitOfWork.Settings.GetList().Where(x => x.Key == TextMessageHelper.Process_Api_Status).FirstOrDefault();
                    var processApiTime = unitOfWork.Settings.GetList().Where(x => x.Key == TextMessageHelper.Process_Api_Time).FirstOrDefault();

                    // The SalesInvoices sync row goes to PostStarting before any invoice is built;
                    // a missing row makes every sync write in this method do nothing.
                    SyncStatus salesInvoiceSyncStatus = GetSyncStatusObject(unitOfWork, TextMessageHelper.SalesInvoices);
                    SaveSyncStatusInDb(unitOfWork, salesInvoiceSyncStatus, SyncStatusCondition.PostStarting);

                    foreach (var salesInvoice in salesInvoiceList)
                    {
                        // The Guid is copied once so the same value feeds the lookup and every
                        // message about a missing company.
                        string guid = salesInvoice.CompanyId;
                        var company = unitOfWork.Company.GetList().Where(x => x.Guid == guid).FirstOrDefault();
                        if (company != null)
                        {
                            _logger.Debug("ApiHelper" + "|" + Session.UserName + "|" + "Processing sales invoice: SalesInvoiceNo - " + salesInvoice.SalesInvoiceNo + ", Voucher Type - " + salesInvoice.VoucherType + ", Voucher Date - " + salesInvoice.SalesInvoiceDate.ToString() + ", Company Name - " + company.CompanyName + "^");
                            _logger.Debug("ApiHelper" + "|" + Session.UserName + "|" + "^");
                            _logMessage = "Processing sales invoice: SalesInvoiceNo - " + salesInvoice.SalesInvoiceNo + ", Voucher Type - " + salesInvoice.VoucherType + ", Voucher Date - " + salesInvoice.SalesInvoiceDate.ToString() + ", Company Name - " + company.CompanyName;
                            LiveLoggingToNewRelic(_companyName, "Sales Invoice Post", _functionality, _logMessage);
                        }
                        else
                        {
                            // A missing company stores "False" and skips only this invoice; a
                            // later successful post writes "True" over it.
                            SaveValueInSettingsDb(unitOfWork, processApiStatus, TextMessageHelper.Process_Api_Status, "False");
                            ErrorLogger.LogError(_logger, "Sales Invoice", "Company with guid: " + guid + " not found in database" + "^");
                            SendStatusToDataGridViewAndNewRelic(_companyName, "Sales Invoice Post", false, "Company with guid: " + guid + " not found in database", false);

                            _logMessage = "Company with guid: " + guid + " not found in database";
                            LiveLoggingToNewRelic(_companyName, "Sales Invoice Post", _functionality, _logMessage);
                            continue;
                        }

                        // Header fields are copied one to one. The item and tax lines below are
                        // appended to lists carried by the request object, which this method uses
                        // without creating them.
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

                        // Item lines are read from the local SalesInvoiceItemLines table by
                        // InvoiceId. An invoice without lines is still sent, with no item entries.
                        var salesInvoiceItemLinesList = unitOfWork.SalesInvoiceItemLines.GetList().Where(x => x.InvoiceId == salesInvoice.SalesInvoiceId).ToList();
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

                        // Tax and charge lines come from TaxAndChargesLines through a column named
                        // SalesInvoiceId, while the item lines use InvoiceId; both are compared
                        // with the invoice's SalesInvoiceId.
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

                    // This JSON is built only for the live log; PostData gets
                    // salesInvoiceRequestList itself.
                    string data = JsonConvert.SerializeObject(salesInvoiceRequestList);

                    _logMessage = "Sales Invoice json body";
                    LiveLoggingToNewRelic(_companyName, "Sales Invoice Post", _functionality, _logMessage);
                    _logMessage = data;
                    LiveLoggingToNewRelic(_companyName, "Sales Invoice Post", _functionality, _logMessage);

                    ApiResponse apiResponse = new ApiResponse();
                    apiResponse = RestUtility.PostData(salesInvoiceRequestList, Session.BaseUrl + Enum.ApiType.tally.ToString() + "/" + Enum.ApiType.salesInvoice.ToString(), Enum.RequestType.SalesInvoice);

                    // Only "200" and "OK" are accepted. A rejection stores "False", marks the sync
                    // row as errored (raising _errorCount) and returns before the body is read, so
                    // no invoice is marked.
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
                    // A body with no "status" throws on this line and goes to the outer catch.
                    string resultStatus = JObject.Parse(json)["status"].ToString();
                    int salesInvoicePostedCount = 0;

                    // Any other status skips the per-invoice update. No invoice is marked, the
                    // failure is saved in the settings and the sync status, and the method
                    // returns false.
                    if (resultStatus.ToLower() == "success")
                    {
                        _logMessage = "Sales Invoice Posting success";
                        LiveLoggingToNewRelic(_companyName, "Sales Invoice Post", _functionality, _logMessage);

                        try
                        {
                            // With no "data" field this is null, and the .Value below throws the
                            // "Nullable object must have a value." exception that the catch treats
                            // as an empty reply.
                            var dataResult = JObject.Parse(json)["data"]?.Children();

                            foreach (var result in dataResult.Value)
                            {
                                string salesInvoiceId = result["salesInvoiceId"]?.ToString();

                                // Invoices are matched by SalesInvoiceId against the reply's
                                // "salesInvoiceId"; entries for ids not in salesInvoiceList are
                                // skipped and not counted.
                                var salesInvoiceData = salesInvoiceList.Where(x => x.SalesInvoiceId == salesInvoiceId).FirstOrDefault();

                                if (salesInvoiceData != null)
                                {
                                    salesInvoiceData.IsPosted = CheckSuccess(result["status"]?.ToString(), "status");
                                    salesInvoiceData.PostingMessage = resultStatus;
                                    // RetryCount counts every matched reply, successful or not; an
                                    // invoice matched in three runs shows its stored count plus 3.
                                    salesInvoiceData.RetryCount += 1;
                                    salesInvoiceData.PostedOn = apiResponse.Timestamp;

                                    unitOfWork.SalesInvoice.Update(salesInvoiceData);
                                    salesInvoicePostedCount++;
                                }
                            }

                            _logMessage = "Sales Invoice posted count - " + salesInvoicePostedCount.ToString();
                            LiveLoggingToNewRelic(_companyName, "Sales Invoice Post", _functionality, _logMessage);

                            // The flag, time and PostEnded are written only when the loop over
                            // every entry finishes without an exception.
                            SaveValueInSettingsDb(unitOfWork, processApiStatus, TextMessageHelper.Process_Api_Status, "True");
                            SaveValueInSettingsDb(unitOfWork, processApiTime, TextMessageHelper.Process_Api_Time, DateTime.Now.ToString());

                            SaveSyncStatusInDb(unitOfWork, salesInvoiceSyncStatus, SyncStatusCondition.PostEnded);
                        }
                        catch (Exception ex)
                        {
                            _logMessage = ex.Message;
                            LiveLoggingToNewRelic(_companyName, "Sales Invoice Post", _functionality, _logMessage);

                            // The flag becomes "False" on any exception in the loop, including the
                            // tolerated empty-data case, which then returns true.
                            SaveValueInSettingsDb(unitOfWork, processApiStatus, TextMessageHelper.Process_Api_Status, "False");

                            // For a missing "data" field the sync row keeps PostStarting, no alert
                            // is logged, and the method goes on to return true.
                            if (ex.Message.Contains("Nullable object must have a value."))
                            {
                                ErrorLogger.LogError(_logger, "Sales Invoice", "Sales Invoice API does not contain any data in the response." + "^");
                                SendStatusToDataGridViewAndNewRelic(_companyName, "Sales Invoice Post", false, "Sales Invoice API does not contain any data in the response.", false);
                            }
                            else
                            {
                                // Other exceptions mark the sync row as errored and are rethrown.
                                // The messages here carry the earlier call's code and
                                // ExceptionMessage; the exception itself is logged by the outer
                                // catch.
                                SaveSyncStatusInDb(unitOfWork, salesInvoiceSyncStatus, SyncStatusCondition.ApiErrorForOthers);

                                _salesInvoiceLogger.Fatal("ApiHelper" + "|" + Session.UserName + "|" + "Code - " + apiResponse.ResponseCode + ", Response - " + apiResponse.ExceptionMessage + "^");
                                _salesInvoiceLogger.Fatal("ApiHelper" + "|" + Session.UserName + "|" + "^");

                                _alertLog.Fatal("ApiHelper" + "|" + Session.UserName + "|" + "Code - " + apiResponse.ResponseCode + ", Response - " + apiResponse.ExceptionMessage + "^");
                                _alertLog.Fatal("ApiHelper" + "|" + Session.UserName + "|" + "^");

                                SendStatusToDataGridViewAndNewRelic(_companyName, "Sales Invoice Post", false, "Code - " + apiResponse.ResponseCode + ", Response - " + apiResponse.ExceptionMessage, false);

                                throw;
                            }
                        }
                    }
                    else
                    {
                        ErrorLogger.LogError(_logger, "Sales Invoice", "Status - " + resultStatus + ", Response - " + json + "^");
                        SaveValueInSettingsDb(unitOfWork, processApiStatus, TextMessageHelper.Process_Api_Status, "False");
                        SaveSyncStatusInDb(unitOfWork, salesInvoiceSyncStatus, SyncStatusCondition.ApiErrorForOthers);
                        SendStatusToDataGridViewAndNewRelic(_companyName, "Sales Invoice Post", false, "Status - " + resultStatus + ", Response - " + json, false);
                        return false;
                    }

                    // Counts matched invoices, whatever their own status; after an empty-data
                    // reply this is 0.
                    _appLogger.Info("ImportWorker" + "|" + Session.UserName + "|" + "Posted " + salesInvoicePostedCount.ToString() + " Sales Invoices" + "^");
                    _appLogger.Info("ImportWorker" + "|" + Session.UserName + "|" + "^");
                }

                _logger.Info("ApiHelper" + "|" + Session.UserName + "|" + "Sales Invoice posting completed^");
                _logger.Info("ApiHelper" + "|" + Session.UserName + "|" + "^");

                return true;
            }
            catch (Exception ex)
            {
                // Opens a new unit of work because the first was disposed by the exception. Only
                // the flag is written; the sync row keeps the value the try last wrote.
                using (var unitOfWork = new UnitOfWork(Session.ConnectionString, OrchidDALBase.ConnectionType.SQLite))
                {
                    _logMessage = ex.Message;
                    LiveLoggingToNewRelic(_companyName, "Sales Invoice Post", _functionality, _logMessage);

                    var processApiStatus = unitOfWork.Settings.GetList().Where(x => x.Key == TextMessageHelper.Process_Api_Status).FirstOrDefault();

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

        /// <summary>
        /// Posts the whole list in one request and returns true only when the call completes
        /// without an unhandled exception. A non-200 reply returns false. A reply whose status is
        /// not "success" returns false too, with no records updated and the sync status set to
        /// ApiErrorForOthers.
        /// </summary>
        public bool PostCustomerOutstanding(List<CustomerOutstanding> customerOutstandingList)
        {
            try
            {
                // Reset before the unit of work is opened, so the first error written to this
                // run's Outstandings sync row reads 1.
                _errorCount = 0;
                using (UnitOfWork unitOfWork = new UnitOfWork(Session.ConnectionString, OrchidDALBase.ConnectionType.SQLite))
                {
                    _logMessage = "Posting started for Customer Outstanding";
                    LiveLoggingToNewRelic(_companyName, "Customer Outstanding Post", _functionality, _logMessage);
                    List<API.customerOutstanding> listLocal = new List<API.customerOutstanding>();
                    var ProcessApiStatus = unitOfWork.Settings.GetList().Where(x => x.Key == TextMessageHelper.Process_Api_Status).FirstOrDefault();
                    var ProcessApiTime = unitOfWork.Settings.GetList().Where(x => x.Key == TextMessageHelper.Process_Api_Time).FirstOrDefault();

                    // The Outstandings sync row is set to PostStarting before any record is built;
                    // without that row, the sync writes here do nothing.
                    SyncStatus syncstatusObj = GetSyncStatusObject(unitOfWork, TextMessageHelper.Outstandings);
                    SaveSyncStatusInDb(unitOfWork, syncstatusObj, SyncStatusCondition.PostStarting);

                    foreach (CustomerOutstanding customerOutstanding in customerOutstandingList)
                    {
                        // The found company's name appears in the message text, but the live log
                        // entry is labelled with the instance field _companyName, unlike
                        // PostItems, which labels it with the record's company.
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

                        // Each entry carries just the company, customer, amount and the record's
                        // own Timestamp.
                        API.customerOutstanding obj = new API.customerOutstanding();
                        obj.companyId = customerOutstanding.CompanyId;
                        obj.customerId = customerOutstanding.CustomerId;
                        obj.outstandingAmount = customerOutstanding.OutstandingAmount;
                        obj.timestamp = customerOutstanding.Timestamp;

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
                    var jsonParam = JsonConvert.SerializeObject(listLocal);
                    _logMessage = "Customer Oustanding json body"; LiveLoggingToNewRelic(_companyName, "Customer Outstanding Post", _functionality, _logMessage);
                    _logMessage = jsonParam; LiveLoggingToNewRelic(_companyName, "Customer Outstanding Post", _functionality, _logMessage);

                    DraroTra.API.ApiResponse apiResponse = new DraroTra.API.ApiResponse();
                    apiResponse = RestUtility.PostData(listLocal, Session.BaseUrl + Enum.ApiType.tally.ToString() + "/" + Enum.ApiType.customerOutstanding.ToString(), Enum.RequestType.CustomerOutstanding, false, false);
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
                    // A body with no "status" throws on this line and reaches the outer catch.
                    string status = JObject.Parse(res)["status"].ToString();
                    // The counter is kept outside the success branch for the final log line.
                    int i = 0;
                    if (status.ToLower() == "success")
                    {
                        try
                        {
                            _logMessage = "Customer Outstanding Posting success";
                            LiveLoggingToNewRelic(_companyName, "Customer Outstanding Post", _functionality, _logMessage);
                            // With no "data" this is null and .Value throws the "Nullable object
                            // must have a value." exception that the catch below recognises.
                            var result = JObject.Parse(res)["data"]?.Children();
                            foreach (var item in result.Value)
                            {
                                string customerId = item["customerId"]?.ToString();
                                // Matched on CustomerId only. If the same customer id appears
                                // under two companies in the list, the first of them receives
                                // every result for that id and the other is never updated.
                                CustomerOutstanding customerOutstanding = customerOutstandingList.Where(x => x.CustomerId == customerId).FirstOrDefault();
                                if (customerOutstanding != null)
                                {
                                    customerOutstanding.IsPosted = CheckSuccess(item["status"]?.ToString(), "status");
                                    customerOutstanding.PostingMessage = status;
                                    customerOutstanding.RetryCount = customerOutstanding.RetryCount + 1;
                                    customerOutstanding.PostedOn = apiResponse.Timestamp;
                                    unitOfWork.CustomerOutstanding.Update(customerOutstanding);
                                    i++;
                                }
                            }
                            _logMessage = "Customer Oustanding posted count - " + i.ToString();
                            LiveLoggingToNewRelic(_companyName, "Customer Outstanding Post", _functionality, _logMessage);

                            // These run only after every entry is processed; an exception in the
                            // loop skips all three.
                            SaveValueInSettingsDb(unitOfWork, ProcessApiStatus, TextMessageHelper.Process_Api_Status, "True");
                            SaveValueInSettingsDb(unitOfWork, ProcessApiTime, TextMessageHelper.Process_Api_Time, System.DateTime.Now.ToString());
                            SaveSyncStatusInDb(unitOfWork, syncstatusObj, SyncStatusCondition.PostEnded);
                        }
                        catch (Exception ex)
                        {
                            // The flag becomes "False" on any exception, so the tolerated
                            // empty-data case also leaves "False" while the method returns true.
                            _logMessage = ex.Message; LiveLoggingToNewRelic(_companyName, "Customer Outstanding Post", _functionality, _logMessage);
                            SaveValueInSettingsDb(unitOfWork, ProcessApiStatus, TextMessageHelper.Process_Api_Status, "False");
                            if (ex.Message.Contains("Nullable object must have a value."))
                            {
                                 DraroTra.Common.ErrorLogger.LogError(_logger, "Customer Outstanding", "Customer Outstanding API does not contain any data in the response.^");
                                SendStatusToDataGridViewAndNewRelic(_companyName, "Customer Outstanding Post", false, "Customer Outstanding API does not contain any data in the response.", false);
                            }
                            else
                            {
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
                    else
                    {
                        // A status other than "success" marks the sync row as errored and returns
                        // false before any record is read.
                        DraroTra.Common.ErrorLogger.LogError(_logger, "Customer Outstanding", "Status - " + status + ", Response - " + res + "^");
                        SaveValueInSettingsDb(unitOfWork, ProcessApiStatus, TextMessageHelper.Process_Api_Status, "False");
                        SaveSyncStatusInDb(unitOfWork, syncstatusObj, SyncStatusCondition.ApiErrorForOthers);
                        SendStatusToDataGridViewAndNewRelic(_companyName, "Customer Outstanding Post", false, "Status - " + status + ", Response - " + res, false);
                        return false;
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
                using (UnitOfWork unitOfWork = new UnitOfWork(Session.ConnectionString, OrchidDALBase.ConnectionType.SQLite))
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

        /// <summary>
        /// Posts the given stocks in one request and records the per-item result on each stock,
        /// along with the status flag, time and sync status in the database. Returns true on
        /// success, and false on a non-success response code, a non-"success" status or an
        /// exception.
        /// </summary>
        public bool PostStock(List<PriroLio.Models.Stock> stockList)
        {
            try
            {
                // Reset first so the Stocks sync row counts only this run's errors, starting from
                // 1.
                _errorCount = 0;
                // This unit of work is created without a connection type, unlike the SQLite form
                // in the posters above; the outer catch uses the same one-argument form.
                using (var unitOfWork = new UnitOfWork(Session.ConnectionString))
                {
                    _logMessage = "Posting started for Stocks";
                    LiveLoggingToNewRelic(_companyName, "Stock Post", _functionality, _logMessage);
                    List<DraroTra.API.stock> stockArray = new List<DraroTra.API.stock>();

                    Settings processAPIStatus = unitOfWork.Settings.GetList().Where(x => x.Key == TextMessageHelper.Process_Api_Status).FirstOrDefault();
                    Settings processAPITime = unitOfWork.Settings.GetList().Where(x => x.Key == TextMessageHelper.Process_Api_Time).FirstOrDefault();

                    // The Stocks sync row is set to PostStarting here; a missing row turns every
                    // sync write of this method into no action.
                    PriroLio.Models.SyncStatus syncStatusObject = GetSyncStatusObject(unitOfWork, TextMessageHelper.Stocks);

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
                            // A missing company stores "False" and skips only this stock; the rest
                            // are still posted in the same request.
                            SaveValueInSettingsDb(unitOfWork, processAPIStatus, TextMessageHelper.Process_Api_Status, "False");
                            ErrorLogger.LogError(_logger, "Stock", $"Company with guid: {stock.CompanyId} not found in database^");
                            SendStatusToDataGridViewAndNewRelic(_companyName, "Stock Post", false,
                                $"Company with guid: {stock.CompanyId} not found in database", false);

                            _logMessage = $"Company with guid: {stock.CompanyId} not found in database";
                            LiveLoggingToNewRelic(_companyName, "Stock Post", _functionality, _logMessage);
                            continue;
                        }
                        // Each stock entry carries amount, company, godown, item, quantity and the
                        // record's own timestamp.
                        DraroTra.API.stock t = new DraroTra.API.stock();
                        t.amount = stock.Amount;
                        t.companyId = stock.CompanyId;
                        t.godown = stock.Godown;
                        t.itemId = stock.ItemId;
                        t.qty = stock.Qty;
                        t.timestamp = stock.Timestamp;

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


                    // Serialized for the live log only; PostData is given stockArray itself.
                    string stockRequest = JsonConvert.SerializeObject(stockArray);

                    _logMessage = "Item json body";
                    LiveLoggingToNewRelic(_companyName, "Stock Post", _functionality, _logMessage);
                    _logMessage = stockRequest;
                    LiveLoggingToNewRelic(_companyName, "Stock Post", _functionality, _logMessage);

                    ApiResponse apiResponse = new ApiResponse();

                    // ApiType and RequestType resolve through the static import of
                    // DraroTra.Utils.Enum, so the path is the same "tally/stock" form the other
                    // posters build.
                    apiResponse = RestUtility.PostData(stockArray, Session.BaseUrl + ApiType.tally.ToString() + "/" + ApiType.stock.ToString(), RequestType.Stock);

                    // Accepted codes are "200" and "OK". A rejection stores "False", marks the
                    // sync row as errored and returns before the body is read.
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
                    // Parsed again below for "data"; a body without "status" throws here and goes
                    // to the outer catch.
                    string status = JObject.Parse(response)["status"].ToString();
                    int stockCount = 0;
                    // The comparison ignores case, so "Success" and "SUCCESS" pass. Any other
                    // status skips all record updates, saves the failure and returns false.
                    if (status.ToLower() == "success")
                    {
                        _logMessage = "Stock Posting success";
                        LiveLoggingToNewRelic(_companyName, "Stock Post", _functionality, _logMessage);
                        try
                        {
                            // The nullable result of Children() is unwrapped in place: with no
                            // "data" the .Value access throws the "Nullable object must have a
                            // value." exception handled by the catch below.
                            foreach (var data in (JObject.Parse(response)["data"]?.Children()).Value)
                            {
                                string itemId = data["itemId"]?.ToString();
                                // Stocks are matched on ItemId alone. Two stocks of the same item,
                                // for example in two godowns, share every reply entry for that id,
                                // and only the first in the list is updated, once per entry.
                                var stock = stockList.Where(x => x.ItemId == itemId).FirstOrDefault();
                                if (stock != null)
                                {
                                    stock.IsPosted = CheckSuccess(data["status"]?.ToString(), "status");
                                    stock.PostingMessage = status;
                                    // RetryCount grows by one per matched entry, whatever that
                                    // entry's own status.
                                    stock.RetryCount = (stock.RetryCount) + 1;
                                    stock.PostedOn = apiResponse.Timestamp;
                                    unitOfWork.Stock.Update(stock);
                                    stockCount++;
                                }
                            }

                            _logMessage = "Stock posted count - " + stockCount;
                            LiveLoggingToNewRelic(_companyName, "Stock Post", _functionality, _logMessage);

                            SaveValueInSettingsDb(unitOfWork, processAPIStatus, TextMessageHelper.Process_Api_Status, "True");
                            SaveValueInSettingsDb(unitOfWork, processAPITime, TextMessageHelper.Process_Api_Time, System.DateTime.Now.ToString());

                            SaveSyncStatusInDb(unitOfWork, syncStatusObject,
                                SyncStatusCondition.PostEnded);
                        }
                        catch (Exception x)
                        {
                            _logMessage = x.Message;
                            LiveLoggingToNewRelic(_companyName, "Stock Post", _functionality, _logMessage);

                            SaveValueInSettingsDb(unitOfWork, processAPIStatus, TextMessageHelper.Process_Api_Status, "False");
                            // The flag becomes "False" on any exception; for a missing "data" the
                            // method then reports it and still returns true.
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

                                throw;
                            }
                        }
                    }
                    else
                    {
                        // A status other than "success" stores "False", marks the sync row as
                        // errored and returns false; the whole body is included in the message.
                        ErrorLogger.LogError(_logger, "Stock", $"Status - {status}, Response - {response}^");
                        SaveValueInSettingsDb(unitOfWork, processAPIStatus, TextMessageHelper.Process_Api_Status, "False");
                        SaveSyncStatusInDb(unitOfWork, syncStatusObject, SyncStatusCondition.ApiErrorForOthers);
                        SendStatusToDataGridViewAndNewRelic(_companyName, "Stock Post", false, $"Status - {status}, Response - {response}", false);
                        return false;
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
                // A fresh unit of work records "False"; the Stocks sync row is left as the try
                // last wrote it.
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
        /// Returns false on a non-success response code or status, or on any exception. Unlike
        /// stock posting, it writes no settings or sync status.
        /// </summary>
        public static bool PostCustomerOrder(List<PriroLio.Models.CustomerOrder> customerOrderList)
        {
            try
            {
                // Used only for the company lookups and the order updates; this method writes no
                // settings, sync rows or status events.
                using (var unitOfWork = new UnitOfWork(Session.ConnectionString))
                {
                    List<DraroTra.API.customerOrderPost> customerOrderArray = new List<DraroTra.API.customerOrderPost>();

                    foreach (var customerOrder in customerOrderList)
                    {
                        // Orders are tied to companies through TallyCompanyId, which is both the
                        // lookup key here and the companyId sent in the request.
                        var company = unitOfWork.Company.GetList().Where(x => x.Guid == customerOrder.TallyCompanyId).FirstOrDefault();
                        if (company != null)
                        {
                            _logger.Debug("ApiHelper|" + Session.UserName + "|Processing customer order status: Company Name - " + company.CompanyName
                                + ", ElmeRen Order Id - " + customerOrder.ElmerenOrderId + "^");
                            _logger.Debug("ApiHelper|" + Session.UserName + "|^");
                        }
                        else
                        {
                            // A missing company only produces a log line, and the order is left
                            // out of the request.
                            ErrorLogger.LogError(_logger, "Post Customer Order", $"Company with guid: {customerOrder.TallyCompanyId} not found in database^");
                            continue;
                        }
                        customerOrderPost co = new customerOrderPost();
                        co.elmerenOrderId = customerOrder.ElmerenOrderId;
                        co.companyId = customerOrder.TallyCompanyId;
                        // isPosted and message come from the order's own IsPosted and
                        // PostingMessage, so the request reports each order's stored posting
                        // result.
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
                    // A rejected code, anything but "200" or "OK", returns false with no order
                    // updated and no settings row changed.
                    apiResponse = RestUtility.PostData(customerOrderArray, Session.BaseUrl + ApiType.tally.ToString() + "/" + ApiType.customerOrder.ToString(), RequestType.CustomerOrder);
                    if (apiResponse.ResponseCode != "200" && apiResponse.ResponseCode != "OK")
                    {
                        ErrorLogger.LogError(_logger, "Post Customer Order",
                                        $"Code - {apiResponse.ResponseCode}, Response - {apiResponse.ExceptionMessage}^");
                        return false;
                    }
                    string result = apiResponse.Response;
                    string status = JObject.Parse(result)["status"].ToString();
                    // customerOrderCount counts matched entries for the final log line only; it
                    // does not affect the return value.
                    int customerOrderCount = 0;

                    if (status.ToLower() == "success")
                    {
                        try
                        {
                            // With no "data" the unwrapped .Value throws the "Nullable object must
                            // have a value." exception caught below.
                            foreach (var data in (JObject.Parse(result)["data"]?.Children()).Value)
                            {
                                // Entries are matched on the response field "orderId" against
                                // ElmerenOrderId. Only the first order with that id is updated.
                                string elmerenOrderId = data["orderId"]?.ToString();
                                var customerOrder = customerOrderList.Where(x => x.ElmerenOrderId == elmerenOrderId).FirstOrDefault();
                                if (customerOrder != null)
                                {
                                    // ConfirmedOn is the local time at processing, whereas the
                                    // instance posters take PostedOn from the response Timestamp;
                                    // RetryCount is not touched here.
                                    customerOrder.ConfirmedOn = DateTime.Now;
                                    customerOrder.ConfirmedMessage = status;
                                    // IsConfirmed follows the entry's own status, while
                                    // ConfirmedMessage keeps the overall status text.
                                    customerOrder.IsConfirmed = CheckSuccess(data["status"]?.ToString(), "status");
                                    unitOfWork.CustomerOrder.Update(customerOrder);
                                    customerOrderCount++;
                                }
                            }
                        }
                        catch (Exception x)
                        {
                            // A missing "data" is logged and the method goes on to return true
                            // with nothing confirmed.
                            if (x.Message.Contains("Nullable object must have a value."))
                            {
                                ErrorLogger.LogError(_logger, "Post Customer Order ",
                                        $"Customer Order API does not contain any data in the response.^");
                            }
                            else
                            {
                                // Other exceptions go to the outer catch, which logs them to the
                                // API log only and returns false.
                                throw;
                            }
                        }
                    }
                    else
                    {
                        ErrorLogger.LogError(_logger, "Post Customer Order", $"Status - {status}, Response - {result}^");
                        return false;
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
        /// false on a non-success response code or status, or on any exception.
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
                        // Payments are tied to companies by CompanyId; an unknown company leaves
                        // the payment out with a log line.
                        var company = unitOfWork.Company.GetList().Where(x => x.Guid == customerPaymentPosting.CompanyId).FirstOrDefault();
                        if (company != null)
                        {
                            _logger.Debug("ApiHelper|" + Session.UserName + "|Processing customer payment posting confirmation: Company Name - " + company.CompanyName
                                + ", ElmeRen Payment Id - " + customerPaymentPosting.ElmerenPaymentId + "^");
                            _logger.Debug("ApiHelper|" + Session.UserName + "|^");
                        }
                        else
                        {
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
                    apiResponse = RestUtility.PostData(customerPaymentPostingConfirmationArray, Session.BaseUrl + ApiType.tally.ToString() + "/" + ApiType.customerPaymentPostingConfirmation.ToString(), RequestType.CustomerPaymentPostingConfirmation);
                    // Only "200" and "OK" are accepted; a rejection returns false with no payment
                    // updated.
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
                        // No try surrounds this loop, so a "success" reply without "data" throws
                        // straight into the outer catch and returns false, unlike the posters that
                        // tolerate an empty reply.
                        foreach (var data in JObject.Parse(result)["data"].Children())
                        {
                            // Entries are matched on "elmerenPaymentId". A missing field throws,
                            // and the outer catch returns false; an id that matches no payment
                            // sent is skipped.
                            string elmerenPaymentId = (data["elmerenPaymentId"]).ToString();
                            var customerPaymentPostingConfirmation = customerPaymentPostingConfirmationList.Where(x => x.ElmerenPaymentId == elmerenPaymentId).FirstOrDefault();
                            if (customerPaymentPostingConfirmation == null)
                                continue;
                            // Every matched payment is marked posted without reading an entry
                            // status, and PostedOn is the local time; RetryCount is not changed.
                            customerPaymentPostingConfirmation.IsPosted = true;
                            customerPaymentPostingConfirmation.PostedOn = DateTime.Now;
                            customerPaymentPostingConfirmation.PostingMessage = status;
                            unitOfWork.CustomerPaymentPostingConfirmation.Update(customerPaymentPostingConfirmation);
                            customerPaymentPostingConfirmationCount++;
                        }
                    }
                    else
                    {
                        ErrorLogger.LogError(_logger, "Customer Payment Posting Confirmation", $"Status - {status}, Response - {result}^");
                        return false;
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

        /// <summary>
        /// This functions call API and posts Customer's Posted Payment to Elmeren.
        /// </summary>
        /// <param name="customerPostedPaymentList"></param>
        /// <returns></returns>
        public static bool PostCustomerPostedPayment(List<CustomerPayment> customerPostedPaymentList)
        {
            try
            {
                using (var masterUnitOfWork = new UnitOfWork(Session.ConnectionString))
                {
                    List<customerPostedPayment> inputDataList = new List<customerPostedPayment>();

                    // Every payment in the list goes into the request; unlike the other posters,
                    // none is left out here for an unknown company.
                    foreach (var postedPayment in customerPostedPaymentList)
                    {
                        var company = masterUnitOfWork.Company.GetList().Where(x => x.Guid == postedPayment.CompanyId).FirstOrDefault();
                        _logger.Debug("ApiHelper" + "|" + Session.UserName + "|Processing customer posted payment: Company Id - " + postedPayment.CompanyId + "^");
                        _logger.Debug("ApiHelper" + "|" + Session.UserName + "|^");

                        customerPostedPayment inputdata = new customerPostedPayment();
                        // The local PaymentId is sent as elmerenPaymentId, and the reply's "id" is
                        // matched back against PaymentId below.
                        inputdata.elmerenPaymentId = postedPayment.PaymentId;
                        inputdata.companyId = postedPayment.CompanyId;
                        inputdata.isPosted = postedPayment.IsPosted;
                        inputdata.message = postedPayment.PostingMessage;

                        inputdata = (customerPostedPayment)Helpers.ReplaceNullsWithEmptyString(inputdata);

                        inputDataList.Add(inputdata);
                    }

                    _logger.Debug("ApiHelper" + "|" + Session.UserName + "|Begin api call for Customer Posted Payment for url - " + Session.BaseUrl + Enum.ApiType.tally.ToString() + "/" + Enum.ApiType.customerPostedPayment.ToString() + "^");
                    _logger.Debug("ApiHelper" + "|" + Session.UserName + "|^");
                    _logger.Info("ApiHelper" + "|" + Session.UserName + "|Post Customer Posted Payment started...^");
                    _logger.Info("ApiHelper" + "|" + Session.UserName + "|^");

                    // Response is read from the result without checking the code. A failed call
                    // whose Response is empty or not JSON throws while parsing and the outer catch
                    // returns false; one that still parses goes through the status check.
                    string output = RestUtility.PostData(inputDataList, Session.BaseUrl + Enum.ApiType.tally.ToString() + "/"
                        + Enum.ApiType.customerPostedPayment.ToString(), Enum.RequestType.CustomerPostedPayment, false, false).Response;
                    string status = JObject.Parse(output)["status"].ToString();
                    int updateCount = 0;

                    // The comparison ignores case; any other status leaves every payment
                    // unconfirmed and the method returns false.
                    if (status.ToLower() == "success")
                    {
                        try
                        {
                            var outputDataList = JObject.Parse(output)["data"]?.Children();

                            foreach (var datapair in outputDataList.Value)
                            {
                                string elmerenPaymentId = datapair["id"]?.ToString();

                                // Only the first payment with that PaymentId is updated; a reply
                                // entry without "id" matches nothing unless some PaymentId is
                                // null.
                                var customerPayment = customerPostedPaymentList.Where(x => x.PaymentId == elmerenPaymentId).FirstOrDefault();
                                if (customerPayment != null)
                                {
                                    // IsConfirmed follows the entry's own status; ConfirmedOn is
                                    // the local time and ConfirmedMessage the overall status.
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
                            // A missing "data" is logged and the method still returns true with
                            // nothing confirmed; other exceptions go to the outer catch.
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
                    else
                    {
                        ErrorLogger.LogError(_logger, "Customer Posted Payment", "Status - " + status + ", Response - " + output + "^");
                        return false;
                    }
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
                    // inputSetting gathers the connection settings and inputWorkFlow the workflow
                    // values; both are flattened into one anonymous object below.
                    settings inputSetting = new settings();
                    workflow inputWorkFlow = new workflow();

                    // IP, PORT, FREQUENCY and RANGE are compared upper-cased, so a key stored as
                    // "ip" or "Ip" matches too; the first matching row wins and a missing row
                    // leaves the field unset.
                    var preference = masterUnitOfWork.Settings.GetList().Where(x => x.Key.ToUpper() == "IP").FirstOrDefault();
                    if (preference != null) inputSetting.TALLY_IP = preference.Value;

                    preference = masterUnitOfWork.Settings.GetList().Where(x => x.Key.ToUpper() == "PORT").FirstOrDefault();
                    if (preference != null) inputSetting.TALLY_PORT = preference.Value;

                    preference = masterUnitOfWork.Settings.GetList().Where(x => x.Key.ToUpper() == "FREQUENCY").FirstOrDefault();
                    if (preference != null) inputSetting.FREQUENCY = preference.Value;

                    preference = masterUnitOfWork.Settings.GetList().Where(x => x.Key.ToUpper() == "RANGE").FirstOrDefault();
                    if (preference != null) inputSetting.RANGE = preference.Value;

                    // PRODUCT_FILTER is compared exactly, unlike the four keys above.
                    preference = masterUnitOfWork.Settings.GetList().Where(x => x.Key == "PRODUCT_FILTER").FirstOrDefault();
                    if (preference != null) inputSetting.PRODUCT_FILTER = preference.Value;

                    // Only the first active company is read; with several active companies the
                    // others do not affect the workflow sent.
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

                    // The six process values come from settings rows named by TextMessageHelper
                    // keys, compared exactly; they include the Process_Api_Status and
                    // Process_Api_Time rows that the posters write.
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

                    // Serializing the anonymous object and deserializing it without a target type
                    // yields a JObject, which is what PostData receives. In WORKFLOW each flag is
                    // the company's matching column converted with Convert.ToBoolean; when no
                    // active company was found and the flag is still false, true is sent instead.
                    // The values assigned to the inputWorkFlow flags above feed only these
                    // conditions.
                    var Inputdata = JsonConvert.DeserializeObject(JsonConvert.SerializeObject(new
                    {
                        TALLY_IP = inputSetting.TALLY_IP,
                        TALLY_PORT = inputSetting.TALLY_PORT,
                        FREQUENCY = inputSetting.FREQUENCY,
                        RANGE = inputSetting.RANGE,
                        PRODUCT_FILTER = inputSetting.PRODUCT_FILTER,
                        WORKFLOW = new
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

                    // Accepts "Created" or "OK", the HttpStatusCode names; the numeric "200" that
                    // other methods allow is not accepted here.
                    if (response.ResponseCode != HttpStatusCode.Created.ToString() && response.ResponseCode != HttpStatusCode.OK.ToString())
                    {
                        ErrorLogger.LogError(_logger, "Post Settings", "Code - " + response.ResponseCode + ", Response - " + response.ExceptionMessage + "^");
                        return false;
                    }

                    // A body without "status" throws and the catch returns false.
                    string status = JObject.Parse(response.Response)["status"].ToString();

                    // Any casing of "success" returns true; any other status is logged without the
                    // body and returns false.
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
            try
            {
                List<newRelicApiHelper> inputDataList = new List<newRelicApiHelper>();
                // Holds each distinct calendar date among the entries; after a successful post
                // these dates select which day statuses are marked.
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
                    
                    // Nulls are replaced before the timestamp is read, so the date list is built
                    // from the cleaned object.
                    inputdata = (newRelicApiHelper)Helpers.ReplaceNullsWithEmptyString(inputdata);

                    // For example, entries at 23:50 one day and 00:10 the next add two dates; a
                    // third entry later on the second day adds none.
                    if (!newRelicTimeStamps.Contains(inputdata.timeStamp.Date))
                    {
                        newRelicTimeStamps.Add(inputdata.timeStamp.Date);
                    }

                    inputDataList.Add(inputdata);
                }

                // All entries go to Session.LogsUrl in one request, with both trailing flags true,
                // as every logs-endpoint call in this class does.
                ApiResponse response = RestUtility.PostData(inputDataList, Session.LogsUrl
                    , Enum.RequestType.Logs, true, true);

                // Only "Accepted" counts as success for the logs endpoint; any other code, "OK"
                // included, returns false before any day status is marked.
                if (response.ResponseCode != HttpStatusCode.Accepted.ToString())
                {
                    ErrorLogger.LogError(_logger, "Post Data To Newrelic", "Code - " + response.ResponseCode + ", Response - " + response.ExceptionMessage + "^");
                    return false;
                }

                if (isDayStatus)
                {
                    // Day statuses are only marked when the caller passes isDayStatus; plain log
                    // batches stop after the post.
                    using (var masterUnitOfWork = new UnitOfWork(Session.ConnectionString))
                    {
                        foreach (DateTime timeStamp in newRelicTimeStamps)
                        {
                            // Selects rows on one of the posted dates that are not yet marked and
                            // have a message; a row whose message is still empty stays unmarked
                            // for a later run.
                            var dayStatus = masterUnitOfWork.DayStatus.GetList().Where(x => x.TimeStamp.Date == timeStamp.Date && x.IsPostedToNewRelic == false
                            && string.IsNullOrEmpty(x.Message) == false);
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

        /// <summary>
        /// Posts one status message to the logs endpoint as a flat object tagged sourceOfLog
        /// "ManualSync" and typeOfLog "ALERTS". SendStatusToDataGridViewAndNewRelic starts it on a
        /// background task and ignores the result, so a failure shows only in the API and alert
        /// logs.
        /// </summary>
        public static bool PostManualSyncStausToNewRelic(ManualSyncStatusEventArg manualSyncStatusEventArg)
        {
            try
            {
                // An ExpandoObject gives the body exactly these properties without a request
                // class; successStatus already holds the text "True" or "False" from
                // bool.ToString().
                dynamic data = new ExpandoObject();
                data.timeStamp = manualSyncStatusEventArg.TimeStamp;
                data.sourceOfLog = "ManualSync";
                data.typeOfLog = "ALERTS";
                // userName comes from the session at posting time, not from the event argument.
                data.userName = Session.UserName;
                data.companyName = manualSyncStatusEventArg.CompanyName;
                data.processName = manualSyncStatusEventArg.ProcessName;
                data.successStatus = manualSyncStatusEventArg.SuccessStatus;
                data.message = manualSyncStatusEventArg.Message;
                // The helper's return value replaces the dynamic object, so whatever it returns is
                // the body posted.
                data = Helpers.ReplaceNullsWithEmptyString(data);

                // A single object, not a list, is posted here, with the same trailing flags as the
                // batch log call.
                ApiResponse result = RestUtility.PostData(data,
                    Session.LogsUrl,
                    Enum.RequestType.Logs, true, true);
                // Only "Accepted" is treated as success, compared as text.
                if (result.ResponseCode != "Accepted")
                {
                    ErrorLogger.LogError(_logger, "Post Data To Newrelic",
                        "Code - " + result.ResponseCode + ", Response - " + result.ExceptionMessage + "^");
                    return false;
                }
                return true;

            }
            catch (Exception e)
            {
                _logger.Fatal("ApiHelper|" + Session.UserName + "|" + e + "^");
                _logger.Fatal("ApiHelper|" + Session.UserName + "|^");
                _alertLog.Fatal("ApiHelper|" + Session.UserName + "|" + e + "^");
                _alertLog.Fatal("ApiHelper|" + Session.UserName + "|^");
                return false;
            }
        }

        /// <summary>
        /// Posts one live log line to the logs endpoint, tagged sourceOfLog "LiveLogEntries".
        /// LiveLoggingToNewRelic starts it on a background task for each progress message, so
        /// failures surface only in the API and alert logs.
        /// </summary>
        public static bool PostLiveLogEntriesToNewRelic(NewRelicDataPostingHelper dataPostingHelper)
        {
            try
            {
                // Unlike the batch entries built in PostTextLogsAndDayStatusToNewRelic, no
                // companyId is set, so only the company name identifies the source.
                dynamic postDataDynamic = new ExpandoObject();
                postDataDynamic.timeStamp = dataPostingHelper.TimeStamp;
                postDataDynamic.companyName = dataPostingHelper.CompanynName;
                postDataDynamic.typeOfLog = dataPostingHelper.TypeOfLog;
                postDataDynamic.functionality = dataPostingHelper.Functionality;
                postDataDynamic.userName = dataPostingHelper.UserName;
                postDataDynamic.message = dataPostingHelper.Message;
                postDataDynamic.sourceOfLog = "LiveLogEntries";

                postDataDynamic = Helpers.ReplaceNullsWithEmptyString(postDataDynamic);

                ApiResponse apiResponse = RestUtility.PostData(postDataDynamic, Session.LogsUrl,
                    RequestType.Logs, true, true);

                // Any code other than "Accepted" is logged and gives false.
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

        /// <summary>
        /// Sends copies of the status entries, nulls replaced, to "tally/tallyStatus" in one
        /// request; the caller's objects are left as they were. No company is looked up and no
        /// reply body is read: a "200" or "OK" code alone gives true.
        /// </summary>
        public static bool PostTallyStatus(List<postTallyStatus> oldPostTallyStatusList)
        {
            try
            {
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

                if (apiResponse.ResponseCode != "200" && apiResponse.ResponseCode != "OK")
                {
                    ErrorLogger.LogError(_logger, "Tally Status", "Code - " + apiResponse.ResponseCode + ", Response - " + apiResponse.ExceptionMessage + "^");
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                // The exception object is logged directly, followed by an empty line, to both the
                // API and alert logs.
                _logger.Fatal(ex);
                _logger.Fatal("");
                _alertLog.Fatal(ex);
                _alertLog.Fatal("");
                return false;
            }
        }


        /// <summary>
        /// Builds a status text for each order from its cancelled and deleted flags, posts the list
        /// to "tally/postOrderStatus", and writes each returned result back to the matching
        /// OrderStatus record. Orders whose company is not stored locally are left out with a log
        /// line.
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
                        // Each order's CompanyId is compared with the stored company Guid, with
                        // one GetList call per order.
                        var company = unitOfWork.Company.GetList().Where(x => x.Guid == status.CompanyId).FirstOrDefault();

                        if (company != null)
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
                        // Only the order id and the status text are sent; the company is used for
                        // the lookup but not included in the request.
                        api.elmerenOrderId = status.ElmerenOrderId;

                        // The two flags map to four fixed texts. For example IsCancelled true with
                        // IsDeleted false sends "Order is Cancelled", and both false sends "Order
                        // is not Cancelled or Deleted".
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

                    // Only "200" and "OK" are accepted; a rejection returns false with no record
                    // updated.
                    if (apiResponse.ResponseCode != "200" && apiResponse.ResponseCode != "OK")
                    {
                        ErrorLogger.LogError(_logger, "Order Status", "Code - " + apiResponse.ResponseCode + ", Response - " + apiResponse.ExceptionMessage + "^");
                        return false;
                    }

                    var apiResponse_Content = apiResponse.Response;
                    // A body without "status" throws here; the comparison below ignores case.
                    var status_ = JObject.Parse(apiResponse_Content)["status"].ToString();
                    var successCount = 0;

                    if (status_.ToLower() == "success")
                    {
                        try
                        {
                            // With no "data" this is null and the .Value below throws the
                            // "Nullable object must have a value." exception handled by the catch.
                            var data_array = JObject.Parse(apiResponse_Content)["data"]?.Children();
                            foreach (var data in data_array.Value)
                            {
                                var _orderId = data["orderId"]?.ToString();
                                // Entries in the response are matched to local records by
                                // ElmerenOrderId. Response entries with no matching record, or
                                // with a null "orderId", are skipped silently.
                                var orderStatus = orderStatusDal.Where(x => x.ElmerenOrderId == _orderId).FirstOrDefault();
                                if (orderStatus != null)
                                {
                                    // IsPosted follows the entry's own status, and PostingMessage
                                    // keeps the overall status text.
                                    orderStatus.IsPosted = CheckSuccess(data["status"]?.ToString(), "status");
                                    orderStatus.PostingMessage = status_;
                                    // RetryCount rises by one for each matched entry, whatever its
                                    // outcome; PostedOn comes from the response Timestamp.
                                    orderStatus.RetryCount = orderStatus.RetryCount + 1;
                                    orderStatus.PostedOn = apiResponse.Timestamp;

                                    unitOfWork.OrderStatus.Update(orderStatus);
                                    successCount++;
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // A missing "data" is logged and the method still returns true; any
                            // other exception goes to the outer catch, which returns false.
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
                    else
                    {
                        ErrorLogger.LogError(_logger, "Order Status", "Status - " + status_ + ", Response - " + apiResponse_Content + "^");
                        return false;
                    }
                }
                // Returns true once the call itself succeeded with the status "success", even if
                // no record matched (successCount 0).
                return true;
            }
            catch (Exception ex)
            {
                _logger.Fatal("ApiHelper|" + Session.UserName + "|" + ex + "^");
                _logger.Fatal("ApiHelper|" + Session.UserName + "|^");
                return false;
            }
        }

        /// <summary>
        /// Pages through payments from "tally/getCustomerPayment" and stores each as a
        /// CustomerPayment row with one BillReferences row, inserting or updating by payment id and
        /// company. Payments for customers not stored locally are reported and skipped without
        /// changing the result. Returns false on a rejected code, a non-"success" status, a page
        /// without "data" or an exception; pages stored before a failure remain.
        /// </summary>
        public bool GetCustomerPayment(Company company)
        {
            try
            {
                int totalRecordCount = 0;
                // Starts at 5 only so the first page is requested; each reply replaces it with its
                // own "pageCount". With pageCount 2 the loop fetches pages 0 and 1; with pageCount
                // 0 it stops after page 0.
                int totalPages = 5;
                // Becomes true once any payment is skipped for an unknown customer and never
                // resets within the call, so every later page reports an error status as well.
                bool DataResult=false;
                for (int page = 0; page < totalPages; page++)
                {
                    pagination paginationData = new pagination();
                    // Pages are numbered from 0; only the page number is sent in the body.
                    paginationData.page = page;
                    
                    _logger.Info($"ApiHelper|{Session.UserName}|Begin api call for get customer payment for url - {Session.BaseUrl}tally/{Enum.ApiType.getCustomerPayment.ToString()}^");
                    _logger.Info($"ApiHelper|{Session.UserName}|^");
                    _logger.Info($"ApiHelper|{Session.UserName}|Get Customer Payment started...^");
                    _logger.Info($"ApiHelper|{Session.UserName}|^");
                    ApiResponse apiResponse = new ApiResponse();
                    apiResponse = RestUtility.PostData(paginationData, $"{Session.BaseUrl}tally/{Enum.ApiType.getCustomerPayment.ToString()}", Enum.RequestType.GetCustomerPayment, false, false);
                    // Here "200", "Created" and "OK" are all accepted. A rejection on any page
                    // returns false at once; earlier pages have already been stored.
                    if (apiResponse.ResponseCode != "200" && apiResponse.ResponseCode != "Created" && apiResponse.ResponseCode != "OK")
                    {
                        ErrorLogger.LogError(_logger, "Get Customer Payment", $"Code - {apiResponse.ResponseCode}, Response - {apiResponse.ExceptionMessage}^");
                        ErrorLogger.LogError(_appLogger, "Get Customer Payment", $"Get Customer Payment failed. Check ApiLog for details^");
                        // Messages in this method are labelled with the given company's name, not
                        // with the _companyName field.
                        SendStatusToDataGridViewAndNewRelic(company.CompanyName, "Customer Payment Sync", false, $"Code - {apiResponse.ResponseCode}, Response - {apiResponse.ExceptionMessage}", false);
                        return false;
                    }
                    // Read before the status check, so every accepted reply must carry
                    // "pagination"; without it the null access throws and the outer catch returns
                    // false.
                    totalPages = Convert.ToInt32(JObject.Parse(apiResponse.Response)["pagination"]["pageCount"]);
                    if (JObject.Parse(apiResponse.Response)["status"].ToString().ToLower() == "success")
                    {
                        // Each child of "data" is one payment object.
                        JToken jToken = JObject.Parse(apiResponse.Response)["data"];
                        {
                            if (jToken != null)
                            {
                                // A new unit of work is opened for every page, so each page's rows
                                // and day status are written through their own instance.
                                using (UnitOfWork unitOfWork = new UnitOfWork(Session.ConnectionString, OrchidDALBase.ConnectionType.SQLite))
                                {
                                    // Selects today's day statuses for this company posted to
                                    // neither target. GetList runs here; the filter is applied
                                    // when SaveDayStatusValueInDatabase enumerates it after the
                                    // page's payments.
                                    var daystatusList = unitOfWork.DayStatus.GetList().Where(x => x.IsPostedToElmeRen == false && x.IsPostedToNewRelic == false && x.TimeStamp.Date == DateTime.Now.Date && x.CompanyId == company.Guid);
                                    foreach (var obj in jToken)
                                    {
                                        // CheckNullOrEmpty turns a missing field into an empty
                                        // string and records its key in _missingfields, so the
                                        // lookups below then compare against an empty string.
                                        string paymentId = CheckNullOrEmpty(obj["id"]?.ToString(), "id");
                                        string companyId = CheckNullOrEmpty(obj["companyId"]?.ToString(), "companyId");
                                        string customerId = CheckNullOrEmpty(obj["customerId"]?.ToString(), "customerId");
                                        // Customers are matched on CompanyId and Guid, so the
                                        // reply's customerId must be the local customer's Guid for
                                        // the payment to be stored.
                                        var customer = unitOfWork.Customers.GetList().Where(x => x.CompanyId == companyId && x.Guid == customerId).FirstOrDefault();                                                                                        
                                        if (customer == null)
                                        {
                                            ErrorLogger.LogError(_logger, "Payment From ElmeRen", $"GetCustomerPayment API - Sync failed for Customer with Id - {customerId} since it is not synced for Company ^");
                                            SendStatusToDataGridViewAndNewRelic(company.CompanyName, "Customer Payment Sync", false, $"GetCustomerPayment API - Sync failed for Customer with Id - {customerId} since it is not synced for Company", true);
                                            // Marks the call as having skipped data; this payment
                                            // is not stored and does not count.
                                            DataResult= true;
                                            continue;
                                        }
                                        string customerName = customer.CustomerName;
                                        string receivedDate = CheckNullOrEmpty(obj["paymentDate"]?.ToString(), "paymentDate");
                                        // An empty paymentDate falls back to the current time; any
                                        // other text goes to HelperFunctions.ParseDateTime with
                                        // the field and API names.
                                        DateTime paymentDate = string.IsNullOrEmpty(receivedDate) ? DateTime.Now : HelperFunctions.ParseDateTime(receivedDate, "PaymentDate", Enum.ApiType.getCustomerPayment.ToString());
                                        string cashOrBankName = string.Empty;
                                        string amount = CheckNullOrEmpty(obj["amount"]?.ToString(), "amount");
                                        // Convert.ToDecimal parses with the current culture; an
                                        // empty amount becomes 0, and text it cannot parse throws
                                        // into the outer catch.
                                        decimal paymentAmount = string.IsNullOrEmpty(amount) ? 0 : Convert.ToDecimal(amount);
                                        string paymentType = CheckNullOrEmpty(obj["mode"]?.ToString(), "mode");
                                        string tallyCompanyId = CheckNullOrEmpty(obj["tallyCompanyId"]?.ToString(), "tallyCompanyId");
                                        string temp = paymentType;
                                        // Any mode other than these seven texts, compared exactly,
                                        // is stored as "Others": "Card" is kept, while "card" and
                                        // "Cash" both become "Others".
                                        if (paymentType != "ATM" && paymentType != "Card" && paymentType != "Cheque/DD" && paymentType != "ECS" && paymentType != "e-Fund Transfer" && paymentType != "Electronic Cheque" && paymentType != "Electronic DD/PO")
                                        {
                                            paymentType = "Others";
                                        }
                                        // The original mode in temp picks the ledger: "CASH" in
                                        // any casing takes the company's first CASH-IN-HAND
                                        // ledger, any other non-empty mode its first BANK ACCOUNTS
                                        // ledger, and either falls back to the name "Cash" when no
                                        // such ledger exists. An empty mode leaves cashOrBankName
                                        // empty.
                                        if (!string.IsNullOrEmpty(temp) && temp.ToUpper() == "CASH")
                                        {
                                            var l = unitOfWork.Ledgers.GetList().Where(x => x.CompanyId == companyId && x.LedgerGroup == "CASH-IN-HAND").FirstOrDefault();
                                            if (l == null)
                                                cashOrBankName = "Cash";
                                            else
                                                cashOrBankName = l.LedgerName;
                                        }
                                        else if (!string.IsNullOrEmpty(temp))
                                        {
                                            var l = unitOfWork.Ledgers.GetList().Where(x => x.CompanyId == companyId && x.LedgerGroup == "BANK ACCOUNTS").FirstOrDefault();
                                            if (l == null)
                                                cashOrBankName = "Cash";
                                            else
                                                cashOrBankName = l.LedgerName;
                                        }
                                        // The remarks text serves as payment reference, narration
                                        // and bill reference number, and the reference date
                                        // repeats the payment date.
                                        string paymentReference = CheckNullOrEmpty(obj["remarks"]?.ToString(), "remarks");
                                        DateTime referenceDate = paymentDate;
                                        string narration = paymentReference;
                                        // PaymentId together with CompanyId decides between insert
                                        // and update. Both paths add to totalRecordCount, so the
                                        // total counts payments received, not only new ones. An
                                        // update keeps the stored row's key, import time and its
                                        // posting, confirmation and retry state.
                                        var existingPayment = unitOfWork.CustomerPayment.GetList().Where(x => x.PaymentId == paymentId && x.CompanyId == companyId).FirstOrDefault();
                                        // A new row starts with ImportedOn set to now, not posted,
                                        // a fixed PostedOn, an empty posting message and not
                                        // confirmed.
                                        var customerPayment = new CustomerPayment
                                        {
                                            PaymentId = paymentId,
                                            CompanyId = companyId,
                                            CustomerId = customerId,
                                            CustomerName = customerName,
                                            PaymentDate = paymentDate,
                                            CashOrBankName = cashOrBankName,
                                            Amount = paymentAmount,
                                            PaymentType = paymentType,
                                            PaymentReference = paymentReference,
                                            ReferenceDate = referenceDate,
                                            Narration = narration,
                                            ImportedOn = DateTime.Now,
                                            IsPosted = false,
                                            PostedOn = new DateTime(2000, 1, 1),
                                            PostingMessage = "",
                                            IsConfirmed = false,
                                            TallyCompanyId = tallyCompanyId
                                            
                                        };
                                        // Raised on the new object before the branch; for an
                                        // existing payment the stored RetryCount replaces it
                                        // below, so the increment only lasts for newly added rows.
                                        customerPayment.RetryCount++;
                                        if (existingPayment == null)
                                        {
                                            unitOfWork.CustomerPayment.Add(customerPayment);
                                            totalRecordCount++;
                                        }
                                        else
                                        {
                                            customerPayment.Id = existingPayment.Id;
                                            customerPayment.ImportedOn = existingPayment.ImportedOn;
                                            customerPayment.IsPosted = existingPayment.IsPosted;
                                            customerPayment.PostedOn = existingPayment.PostedOn;
                                            customerPayment.PostingMessage = existingPayment.PostingMessage;
                                            customerPayment.IsConfirmed = existingPayment.IsConfirmed;
                                            customerPayment.ConfirmedOn = existingPayment.ConfirmedOn;
                                            customerPayment.RetryCount = existingPayment.RetryCount;
                                            unitOfWork.CustomerPayment.Update(customerPayment);
                                            totalRecordCount++;
                                        }
                                        // One bill reference is kept per company and payment id;
                                        // an existing one is overwritten with the current amount
                                        // and remarks and keeps its key.
                                        var existingBillReference = unitOfWork.BillReferences.GetList().Where(x => x.CompanyId == companyId && x.CustomerPaymentId == customerPayment.PaymentId).FirstOrDefault();
                                        var billReference = new BillReferences
                                        {
                                            BillReferenceAmount = paymentAmount,
                                            BillReferenceNo = paymentReference,
                                            CompanyId = companyId,
                                            CustomerPaymentId = paymentId,
                                        };
                                        if (existingBillReference == null)
                                        {
                                            unitOfWork.BillReferences.Add(billReference);
                                        }
                                        else
                                        {
                                            billReference.Id = existingBillReference.Id;
                                            unitOfWork.BillReferences.Update(billReference);
                                        }
                                    }
                                    // totalRecordCount is cumulative over pages, so each page
                                    // reports the running total. The time uses the invariant
                                    // culture as yyyy-MM-dd with a 12-hour clock and AM/PM marker.
                                    // The text contains no "Failed", so each page adds one to the
                                    // SuccessCount of the matching day status, if one exists.
                                    string TextBody = "Success. Total Customer Payment synced -  " + totalRecordCount.ToString() + " .Last check time - " + DateTime.Now.ToString("yyyy-MM-dd hh:mm:ss tt", CultureInfo.InvariantCulture);
                                    SaveDayStatusValueInDatabase(unitOfWork, daystatusList, TextMessageHelper.CustomerPaymentSync, TextBody);
                                    // This grid and monitoring status is also sent once per page
                                    // and reflects DataResult as it stands after this page's
                                    // payments: an error once any payment so far was skipped.
                                    if (DataResult == false)
                                    {
                                        SendStatusToDataGridViewAndNewRelic(company.CompanyName, "Customer Payment Sync", true, TextMessageHelper.ApiSyncToDbSyncWithoutError, false);
                                    }
                                    else if (DataResult==true)
                                    {
                                        SendStatusToDataGridViewAndNewRelic(company.CompanyName, "Customer Payment Sync", false, "Error while syncing the Customer Payment from ElmeRen cloud", false);
                                    }
                                }
                            }
                            else
                            {
                                // A "success" reply without "data" ends the whole sync with false,
                                // even when earlier pages were stored.
                                ErrorLogger.LogError(_logger, "Get Customer Payment", $"No response received from Customer Payment (GET) API^");
                                SendStatusToDataGridViewAndNewRelic(company.CompanyName, "Customer Payment Sync", false, "No response received from Customer Payment (GET) API", false);
                                return false;
                            }
                        }
                    }
                    else
                    {
                        // A status other than "success" also ends the sync with false, after
                        // pageCount has already been read from this reply.
                        _logger.Info($"ApiHelper|{Session.UserName}|Customer Payment GET request unsuccessful^");
                        _logger.Info($"ApiHelper|{Session.UserName}|^");
                        SendStatusToDataGridViewAndNewRelic(company.CompanyName, "Customer Payment Sync", false, "Customer Payment GET request unsuccessful", false);
                        return false;
                    }
                }
                _logger.Info($"ApiHelper|{Session.UserName}|Customer Payment GET response processed successfully. Total payments received: {totalRecordCount}^");
                _logger.Info($"ApiHelper|{Session.UserName}|^");
                _appLogger.Info($"ApiHelper|{Session.UserName}|Customer Payment GET response processed successfully. Total payments received: {totalRecordCount}^");
                _appLogger.Info($"ApiHelper|{Session.UserName}|^");
                return true;
            }
            catch (Exception ex)
            {
                // Parse errors for dates or amounts on any page end here with false; rows stored
                // on earlier pages stay.
                _logger.Fatal($"ApiHelper|{Session.UserName}|{ex}^");
                _logger.Fatal($"ApiHelper|{Session.UserName}|^");
                _alertLog.Fatal($"ApiHelper|{Session.UserName}|{ex}^");
                _alertLog.Fatal($"ApiHelper|{Session.UserName}|^");
                SendStatusToDataGridViewAndNewRelic(company.CompanyName, "Customer Payment Sync", false, ex.Message, false);
                return false;
            }
        }

        /// <summary>
        /// Customer Order(Get)
        /// </summary>
        public bool GetCustomerOrder(Company company)
        {
            // Pages through orders from "tally/getCustomerOrder" and stores each order header and
            // its item lines by insert or update. Orders for customers not stored locally are
            // reported and skipped without failing the call; once any is skipped, isSyncError
            // stays true for the rest of the call.
            try
            {
                var isSyncError = false;
                using (var uow = new UnitOfWork(Session.ConnectionString, ConnectionType.SQLite))
                {
                    int orderCount = 0;
                    // Starts at 5 only so page 0 is requested; each reply replaces it with
                    // "pageCount", read before the status check. With pageCount 1 only page 0 is
                    // fetched.
                    int pageCount = 5;
                    // Reset so this run's errors count from zero. The ApiErrorForSalesOrder case
                    // only reads the count, so this method raises it itself before each such
                    // write.
                    _errorCount = 0;

                    // The SalesOrders sync row is set to its in-progress text before the first
                    // page; without that row, every sync write here does nothing.
                    var orderSyncStatus = GetSyncStatusObject(uow, TextMessageHelper.SalesOrders);

                    SaveSyncStatusInDb(uow, orderSyncStatus, SyncStatusCondition.SalesOrderSyncStarting);

                    // GetList runs once here; the filter for today's unposted day statuses of this
                    // company is reapplied each time SaveDayStatusValueInDatabase enumerates the
                    // query after a page.
                    var days = uow.DayStatus.GetList().Where(x => !x.IsPostedToElmeRen && !x.IsPostedToNewRelic && x.TimeStamp.Date == DateTime.Now.Date && x.CompanyId == company.Guid);
                    for (int pageIndex = 0; pageIndex < pageCount; pageIndex++)
                    {
                        API.pagination pagination = new API.pagination
                        {
                            page = pageIndex,
                        };
                        _logger.Debug("ApiHelper|" + Session.UserName + "|" +
                                      $"Begin api call for get Customer Order for url - {Session.BaseUrl}tally/{Enum.ApiType.getCustomerOrder.ToString()}" + "^");

                        _logger.Debug("ApiHelper|" + Session.UserName + "|" + "^");


                        _logger.Info("ApiHelper|" + Session.UserName + "|" + "Get Customer Order started..." + "^");

                        _logger.Info("ApiHelper|" + Session.UserName + "|" + "^");

                        API.ApiResponse apiResponse = new API.ApiResponse();

                        apiResponse = API.RestUtility.PostData(pagination,
                            $"{Session.BaseUrl}tally/{Enum.ApiType.getCustomerOrder.ToString()}", Enum.RequestType.GetCustomerOrder, false, false);

                        // Accepts "200", "Created" and "OK". A rejection on any page marks the
                        // sync row as errored and returns false; orders stored from earlier pages
                        // stay.
                        if (!(apiResponse.ResponseCode == "200" ||
                              apiResponse.ResponseCode == "Created" ||
                              apiResponse.ResponseCode == "OK"))
                        {
                            ErrorLogger.LogError(_logger, "Order From ElmeRen",
                                $"Code - {apiResponse.ResponseCode}, Response - {apiResponse.ExceptionMessage}" +
                                "^");
                            ErrorLogger.LogError(_appLogger, "Order From ElmeRen",
                                "Get Customer Order failed. Check ApiLog for details" + "^");

                            // After the reset above, the first failure here shows a count of 1 in
                            // the sync row.
                            _errorCount++;

                            SaveSyncStatusInDb(uow, orderSyncStatus, SyncStatusCondition.ApiErrorForSalesOrder);
                            _salesOrderLogger.Fatal("ApiHelper|" + Session.UserName + "|" + $"Code - {apiResponse.ResponseCode}, Response - {apiResponse.ExceptionMessage}" + "^");
                            _salesOrderLogger.Fatal("");
                            _salesOrderLogger.Fatal("ImportWorker|" + Session.UserName + "|" + "Get Customer Order failed. Check ApiLog for details" + "^");
                            _salesOrderLogger.Fatal("ApiHelper|" + Session.UserName + "|" + "^");
                            return false;
                        }
                        else
                        {

                            // A reply without "pagination" throws here and goes to the catch.
                            pageCount = Convert.ToInt32((JObject.Parse(apiResponse.Response)["pagination"])["pageCount"]);
                            if ((JObject.Parse(apiResponse.Response))["status"].ToString().ToLower() == "success")
                            {
                                var token = JObject.Parse(apiResponse.Response)["data"];

                                int order = 0;
                                if (token != null)
                                {
                                    foreach (var item in token)
                                    {
                                        // The single "orderId" field fills ElmerenOrderId, OrderId
                                        // and OrderNo. Each CheckNullOrEmpty call logs and records
                                        // a missing key again, so a missing orderId is logged and
                                        // added to _missingfields three times.
                                        string sid = CheckNullOrEmpty(item["orderId"]?.ToString(), "orderId");
                                        var orderId = CheckNullOrEmpty(item["orderId"]?.ToString(), "orderId");
                                        string companyId = CheckNullOrEmpty(item["companyId"]?.ToString(), "companyId");
                                        string orderNo = CheckNullOrEmpty(item["orderId"]?.ToString(), "orderId");
                                        var orderDate = CheckNullOrEmpty(item["orderDate"]?.ToString(), "orderDate");
                                        // An empty orderDate falls back to the current time;
                                        // otherwise HelperFunctions.ParseDateTime parses it.
                                        DateTime orderDateForDb = (String.IsNullOrEmpty(orderDate)) ? DateTime.Now : HelperFunctions.ParseDateTime(orderDate, "OrderDate", Enum.ApiType.getCustomerOrder.ToString());
                                        string customerId = CheckNullOrEmpty(item["customerId"]?.ToString(), "customerId");
                                        var tallyCompanyId = CheckNullOrEmpty(item["tallyCompanyId"]?.ToString(), "tallyCompanyId");
                                        // Customers are matched on the order's tallyCompanyId and
                                        // customerId, whereas GetCustomerPayment uses companyId
                                        // and the customer Guid.
                                        var customerValue = uow.Customers.GetList().Where(x => x.CompanyId == tallyCompanyId && x.CustomerId == customerId).FirstOrDefault();
                                        if (customerValue == null)
                                        {

                                            ErrorLogger.LogError(_logger, "Get Customer Order", $"GetCustomerOrder API - Sync failed for Customer with Id - {customerId} since it is not synced for Company - " + "^");

                                            // Marks the call as having skipped data; this order
                                            // and its lines are not stored and do not count.
                                            isSyncError = true;

                                            SendStatusToDataGridViewAndNewRelic(company.CompanyName, "Customer Order Sync", false,
                                                            $"GetCustomerOrder API - Sync failed for Customer with Id - {customerId} since it is not synced for Company",
                                                            true);
                                        }
                                        else
                                        {
                                            order++;

                                            string customerName = customerValue.CustomerName;
                                            string buyerCustomerName = CheckNullOrEmpty(item["customerName"]?.ToString(), "customerName");
                                            string shipToCustomerName = customerName;
                                            string buyerCustomerAddress1 = string.Empty;
                                            string buyerCustomerAddress2 = string.Empty;
                                            string buyerCustomerAddress3 = string.Empty;
                                            string buyerState = string.Empty;
                                            string buyerGstin = string.Empty;
                                            string shipToAddress1 = string.Empty;
                                            string shipToAddress2 = string.Empty;
                                            string shipToAddress3 = string.Empty;
                                            string shipToState = string.Empty;
                                            string shipToGstin = string.Empty;

                                            if (customerValue != null)
                                            {
                                                // A state containing "Not Applicable" is stored as
                                                // empty. Buyer and ship-to fields both copy the
                                                // local customer's address lines, state and GstNo.
                                                var splitState = customerValue.State.Contains("Not Applicable") ? string.Empty : customerValue.State;
                                                buyerCustomerAddress1 = shipToAddress1 = customerValue.Address1;
                                                buyerCustomerAddress2 = shipToAddress2 = customerValue.Address2;
                                                buyerCustomerAddress3 = shipToAddress3 = customerValue.Address3;
                                                shipToState = splitState;
                                                buyerState = splitState;
                                                buyerGstin = shipToGstin = customerValue.GstNo;
                                            }

                                            // Looked up by OrderId together with TallyCompanyId,
                                            // so the same order id under another company becomes a
                                            // separate row.
                                            var objFromOrderList = uow.CustomerOrder.GetList().Where(x => x.OrderId == orderId && x.TallyCompanyId == tallyCompanyId).FirstOrDefault();
                                            CustomerOrder saveOrderObj = objFromOrderList;

                                            // A stored order is updated in place, so it keeps its
                                            // key, its voucher and its posting and confirmation
                                            // state; only a new order gets the defaults below.
                                            saveOrderObj = objFromOrderList ?? new CustomerOrder();

                                            saveOrderObj.ElmerenOrderId = sid;
                                            saveOrderObj.OrderId = orderId;
                                            saveOrderObj.CompanyId = companyId;
                                            saveOrderObj.OrderNo = orderNo;
                                            saveOrderObj.OrderDate = orderDateForDb;
                                            saveOrderObj.CustomerId = customerId;
                                            saveOrderObj.CustomerName = customerName;
                                            saveOrderObj.TallyCompanyId = tallyCompanyId;
                                            // BuyerCustomerName comes from the reply's
                                            // "customerName", while CustomerName and
                                            // ShipToCustomerName use the local customer's name.
                                            saveOrderObj.BuyerCustomerName = buyerCustomerName;
                                            saveOrderObj.BuyerCustomerAddress1 = buyerCustomerAddress1;
                                            saveOrderObj.BuyerCustomerAddress2 = buyerCustomerAddress2;
                                            saveOrderObj.BuyerCustomerAddress3 = buyerCustomerAddress3;
                                            saveOrderObj.BuyerState = buyerState;
                                            saveOrderObj.BuyerGstin = buyerGstin;
                                            saveOrderObj.ShipToCustomerName = shipToCustomerName;
                                            saveOrderObj.ShipToAddress1 = shipToAddress1;
                                            saveOrderObj.ShipToAddress2 = shipToAddress2;
                                            saveOrderObj.ShipToAddress3 = shipToAddress3;
                                            saveOrderObj.ShipToState = shipToState;
                                            saveOrderObj.ShipToGstin = shipToGstin;
                                            // The defaults set here are ImportedOn now,
                                            // IsConfirmed and IsPosted false, a fixed PostedOn and
                                            // RetryCount 0.
                                            if (objFromOrderList == null)
                                            {
                                                saveOrderObj.ImportedOn = DateTime.Now;
                                                saveOrderObj.IsConfirmed = false;
                                                saveOrderObj.IsPosted = false;
                                                saveOrderObj.PostedOn = new DateTime(2000, 1, 1);
                                                saveOrderObj.RetryCount = decimal.Zero;
                                            }

                                            // Both branches add one, so orderCount is the number
                                            // of orders added or updated across all pages, not
                                            // only new ones.
                                            if (objFromOrderList == null)
                                            {
                                                uow.CustomerOrder.Add(saveOrderObj);
                                                orderCount = orderCount + 1;
                                            }
                                            else
                                            {
                                                uow.CustomerOrder.Update(saveOrderObj);
                                                orderCount = orderCount + 1;
                                            }

                                            // A missing "itemLines" gives null, and the ?? below
                                            // turns it into an empty sequence, so the order is
                                            // stored without lines.
                                            var orderItemLines = item["itemLines"]?.Children();

                                            foreach (var orderItem in orderItemLines ?? JEnumerable<JToken>.Empty)
                                            {

                                                string itemId = CheckNullOrEmpty(orderItem["itemId"]?.ToString(), "itemId");
                                                string itemName = CheckNullOrEmpty(orderItem["itemName"]?.ToString(), "itemName");
                                                string qty = CheckNullOrEmpty(orderItem["qty"]?.ToString(), "qty");
                                                // Quantities, prices and amounts go through
                                                // Convert.ToDecimal with the current culture, and an
                                                // empty value becomes zero. The reply's "base_price"
                                                // is stored as Rate.
                                                decimal qtyToDecimal = String.IsNullOrEmpty(qty) ? decimal.Zero : Convert.ToDecimal(qty);
                                                string basePrice = CheckNullOrEmpty(orderItem["base_price"]?.ToString(), "base_price");
                                                decimal basePriceToDecimal = String.IsNullOrEmpty(basePrice) ? decimal.Zero : Convert.ToDecimal(basePrice);
                                                string amount = CheckNullOrEmpty(orderItem["amount"]?.ToString(), "amount");
                                                decimal amountToDecimal = String.IsNullOrEmpty(amount) ? decimal.Zero : Convert.ToDecimal(amount);
                                                string dueDate = CheckNullOrEmpty(orderItem["dueDate"]?.ToString(), "dueDate");
                                                // An empty dueDate falls back to the order's date
                                                // rather than the current time.
                                                DateTime dueDateForDb = (String.IsNullOrEmpty(dueDate)) ? orderDateForDb : HelperFunctions.ParseDateTime(dueDate, orderItem["dueDate"]?.ToString(), Enum.ApiType.getCustomerOrder.ToString());

                                                // Item lines are found by ItemId, the order's
                                                // tallyCompanyId and OrderId, so their CompanyId
                                                // holds the tally company id rather than the order's
                                                // companyId.
                                                var orderItemObjFromOrderList = uow.CustomerOrderItemLines.GetList().Where(x => x.ItemId == itemId && x.CompanyId == tallyCompanyId && x.OrderId == orderId).FirstOrDefault();

                                                CustomerOrderItemLines obj = orderItemObjFromOrderList;

                                                // As with the order header, a stored item line is
                                                // updated in place and keeps its key.
                                                obj = orderItemObjFromOrderList ?? new CustomerOrderItemLines();

                                                obj.ItemId = itemId;
                                                obj.OrderId = orderId;
                                                obj.ItemName = itemName;
                                                obj.Qty = qtyToDecimal;
                                                obj.Rate = basePriceToDecimal;
                                                obj.Amount = amountToDecimal;
                                                obj.DueDate = dueDateForDb;
                                                obj.CompanyId = tallyCompanyId;

                                                if (orderItemObjFromOrderList == null)
                                                {
                                                    uow.CustomerOrderItemLines.Add(obj);
                                                }
                                                else
                                                {
                                                    uow.CustomerOrderItemLines.Update(obj);
                                                }

                                            }

                                        }
                                    }

                                    // orderCount accumulates over pages, so once any page has
                                    // stored an order every later page records
                                    // SalesOrderSyncEnded; only while none has does the sync row
                                    // get the without-data text.
                                    if (orderCount > 0)
                                    {
                                        SaveSyncStatusInDb(uow, orderSyncStatus, SyncStatusCondition.SalesOrderSyncEnded);
                                        if (!isSyncError)
                                        {
                                            SendStatusToDataGridViewAndNewRelic(company.CompanyName, "Customer Order Sync", true,
                        TextMessageHelper.ApiSyncToDbSyncWithoutError, false);
                                        }
                                    }
                                    else
                                    {
                                        SaveSyncStatusInDb(uow, orderSyncStatus, SyncStatusCondition.SalesOrderSyncWithoutData);
                                        if (!isSyncError)
                                        {

                                            SendStatusToDataGridViewAndNewRelic(company.CompanyName, "Customer Order Sync", true,
                        TextMessageHelper.ApiSyncWithoutDataFromElmeren, false);
                                        }
                                    }

                                    // With any order skipped so far, the success messages above
                                    // are withheld and this failure message is sent for each
                                    // remaining page.
                                    if (isSyncError)
                                    {
                                        SendStatusToDataGridViewAndNewRelic(company.CompanyName, "Customer Order Sync", false,
                        $"Error while syncing the Customer Order from ElmeRen cloud", false);
                                    }

                                    // The running total goes into today's day status; as in
                                    // GetCustomerPayment, each page adds one to its SuccessCount.
                                    string value = "Success. Total Customer Order synced -  " + orderCount + " .Last check time - " + DateTime.Now.ToString("yyyy-MM-dd hh:mm:ss tt", CultureInfo.InvariantCulture);
                                    SaveDayStatusValueInDatabase(uow, days, TextMessageHelper.CustomerOrderSync, value);
                                    // Moves to the next page; the failure handling below runs only
                                    // when a "success" reply has no "data".
                                    continue;
                                }

                                // A "success" reply without "data" is treated as an API error
                                // here, unlike the posters, which tolerate it.
                                ErrorLogger.LogError(_logger, "Get Customer Order", $"No response received from Customer Order (GET) API" + "^");

                                _errorCount++;

                                SaveSyncStatusInDb(uow, orderSyncStatus, SyncStatusCondition.ApiErrorForSalesOrder);
                                _salesOrderLogger.Fatal("ApiHelper|" + Session.UserName + "|" + $"No response received from Customer Order (GET) API" + "^");
                                _salesOrderLogger.Fatal("");
                                _alertLog.Fatal("ApiHelper|" + Session.UserName + "|" + "No response received from Customer Order (GET) API" + "^");
                                _alertLog.Fatal("");
                                SendStatusToDataGridViewAndNewRelic(company.CompanyName, "Customer Order Sync", false, "No response received from Customer Order (GET) API", false);
                                return false;
                            }

                            // A status other than "success" ends the call with false; this path
                            // writes no sync status and raises no status event.
                            _logger.Info("ApiHelper|" + Session.UserName + "|" + "Customer Order GET request unsuccessful" + "^");

                            _logger.Info("ApiHelper|" + Session.UserName + "|" + "^");
                            return false;
                        }

                    }

                    _logger.Info("ApiHelper|" + Session.UserName + "|" + $"Customer Order GET response processed successfully. Total orders received: {orderCount}" + "^");
                    _logger.Info("ApiHelper|" + Session.UserName + "|" + "^");

                    _appLogger.Info("ApiHelper|" + Session.UserName + "|" + $"Customer Order GET response processed successfully. Total orders received: {orderCount}" + "^");
                    _appLogger.Info("ApiHelper|" + Session.UserName + "|" + "^");

                    return true;

                }
            }
            catch (Exception ex)
            {
                // The catch only logs and reports, so the SalesOrders sync row keeps whatever this
                // call last wrote.
                _logger.Fatal("ApiHelper|" + Session.UserName + "|" + ex + "^");
                _logger.Fatal("ApiHelper|" + Session.UserName + "|" + "^");
                _alertLog.Fatal("ApiHelper|" + Session.UserName + "|" + ex + "^");
                _alertLog.Fatal("ApiHelper|" + Session.UserName + "|" + "^");
                SendStatusToDataGridViewAndNewRelic(company.CompanyName, "Customer Order Sync", false, ex.Message, false);
                return false;
            }
        }
        /// <summary>
        /// Get Settings(Get)
        /// </summary>
        /// <returns></returns>
        public static bool GetSettings()
        {
            // Fetches the settings document and stores twelve values as Settings rows, each
            // through its own unit of work. Unlike every other method here, an exception is logged
            // and rethrown, so the caller must handle it.
            try
            {

                _logger.Info("ApiHelper|" + Session.UserName + "|" + $"Begin api call for get settings for url - {Session.BaseUrl}{Enum.ApiType.tally.ToString()}/{Enum.ApiType.setting.ToString()}" + "^");

                _logger.Info("ApiHelper|" + Session.UserName + "|" + "^");


                _logger.Info("ApiHelper|" + Session.UserName + "|" + "Get Settings started..." + "^");

                _logger.Info("ApiHelper|" + Session.UserName + "|" + "^");


                API.ApiResponse response = new API.ApiResponse();
                // GetData is called with null as its first argument; the same three codes as the
                // paged downloads are accepted.
                response = API.RestUtility.GetData(null, $"{Session.BaseUrl}{Enum.ApiType.tally.ToString()}/{Enum.ApiType.setting.ToString()}", Enum.RequestType.GetSettings);

                // A rejected code returns false without any log line.
                if (!(response.ResponseCode == "200" ||
                    response.ResponseCode == "Created" ||
                    response.ResponseCode == "OK"))
                {
                    return false;
                }

                string apiResult = response.Response;

                var statusResult = JObject.Parse(apiResult)["status"].ToString();
                Newtonsoft.Json.Linq.JToken tokenResult = (JObject.Parse(apiResult)["data"])?.ToString();

                // The status must be exactly "success" here, while the other methods ignore case,
                // so "Success" makes this method return false.
                if (statusResult == "success" && tokenResult != null)
                {

                    // If "data" is not a JSON object the cast throws InvalidCastException, which
                    // the catch logs and rethrows.
                    JObject obj = (JObject)JObject.Parse(apiResult)["data"];

                    string tallyIp = (obj["TALLY_IP"])?.ToString();
                    string tallyPort = (obj["TALLY_PORT"])?.ToString();
                    string frequency = (obj["FREQUENCY"])?.ToString();
                    string range = (obj["RANGE"])?.ToString();
                    string productFilter = (obj["PRODUCT_FILTER"])?.ToString();

                    // A missing WORKFLOW object makes the reads below throw, and none of the
                    // settings are stored because storing starts only after all reads.
                    var workFlow = obj["WORKFLOW"];

                    string postSku = (workFlow["POST_SKU"])?.ToString();
                    string postCustomer = (workFlow["POST_CUSTOMER"])?.ToString();
                    string postInvoice = (workFlow["POST_INVOICE"]).ToString();
                    string getOrder = (workFlow["GET_ORDER"])?.ToString();
                    string getPayment = (workFlow["GET_PAYMENT"])?.ToString();
                    string postOutstanding = (workFlow["POST_OUTSTANDING"])?.ToString();
                    string postStock = (workFlow["POST_STOCK"])?.ToString();

                    // Keys are stored under these names, which PostSettings reads back for the
                    // first five. A field missing from the reply stores a null value, overwriting
                    // any earlier one.
                    GetSettingsApiDataSavingProcessInSettingsTable("IP", tallyIp);
                    GetSettingsApiDataSavingProcessInSettingsTable("PORT", tallyPort);
                    GetSettingsApiDataSavingProcessInSettingsTable("FREQUENCY", frequency);
                    GetSettingsApiDataSavingProcessInSettingsTable("RANGE", range);
                    GetSettingsApiDataSavingProcessInSettingsTable("PRODUCT_FILTER", productFilter);
                    GetSettingsApiDataSavingProcessInSettingsTable("POST_SKU", postSku);
                    GetSettingsApiDataSavingProcessInSettingsTable("POST_CUSTOMER", postCustomer);
                    GetSettingsApiDataSavingProcessInSettingsTable("POST_INVOICE", postInvoice);
                    GetSettingsApiDataSavingProcessInSettingsTable("GET_ORDER", getOrder);
                    GetSettingsApiDataSavingProcessInSettingsTable("GET_PAYMENT", getPayment);
                    GetSettingsApiDataSavingProcessInSettingsTable("POST_OUTSTANDING", postOutstanding);
                    GetSettingsApiDataSavingProcessInSettingsTable("POST_STOCK", postStock);


                    _logger.Info("ApiHelper|" + Session.UserName + "|" + "Get settings completed successfully" + "^");

                    _logger.Info("ApiHelper|" + Session.UserName + "|" + "^");
                    return true;
                }
                _logger.Info("ApiHelper|" + Session.UserName + "|" + "Get settings failed" + "^");

                _logger.Info("ApiHelper|" + Session.UserName + "|" + "^");
                return false;
            }
            catch (Exception ex)
            {
                _logger.Fatal("ApiHelper|" + Session.UserName + "|" + ex + "^");
                _logger.Fatal("ApiHelper|" + Session.UserName + "|" + "^");
                throw;
            }
        }

        /// <summary>
        /// check the errors in the response
        /// </summary>
        /// <param name="responseToken"></param>
        /// <returns></returns>
        private static string CheckErrors(Newtonsoft.Json.Linq.JToken responseToken)
        {
            // For a status of "FAIL" in any casing or exactly "Validation Fail", the text returned
            // is "details", or in the other branch status, code, messagetype, messagetext and
            // details joined by CRLF; any other status is returned as its text. A reply without
            // "status" throws NullReferenceException to the caller.
            if (responseToken["status"].ToString().ToUpper() == "FAIL" || responseToken["status"].ToString() == "Validation Fail")
            {
                if (responseToken["statuscode"].ToString() is null)
                {
                    return responseToken["status"] + "\r\n" + responseToken["code"] + "\r\n" + responseToken["messagetype"] + "\r\n" + responseToken["messagetext"] + "\r\n" + responseToken["details"];
                }
                else
                {
                    return responseToken["details"].ToString();
                }
            }
            else
            {
                return responseToken["status"].ToString();
            }
        }

        /// <summary>
        /// Refresh the token
        /// </summary>
        /// <returns></returns>
        public static bool ReFreshToken()
        {
            // Uses the first stored Login row and returns GetToken's result unchanged. With no
            // stored login, or on an exception, it logs and returns false.
            try
            {
                using (var uow = new UnitOfWork(Session.ConnectionString, ConnectionType.SQLite))
                {
                    var loginDetails = uow.Login.GetList().FirstOrDefault();
                    if (loginDetails != null)
                    {
                        // The login URL is BaseUrl followed by "login", without the "tally/"
                        // segment the data calls use; the stored Token is passed along with the
                        // user name.
                        var refreshResult = API.RestUtility.GetToken(loginDetails.UserName, $"{Session.BaseUrl}{Enum.ApiType.login.ToString()}", null, loginDetails.Token, false);
                        if (refreshResult)
                        {
                            _logger.Info("ApiHelper|" + Session.UserName + "|" + $"User: {loginDetails.UserName} token is refreshed successfully" + "^");
                            _logger.Info("ApiHelper|" + Session.UserName + "|" + "^");
                            return refreshResult;
                        }
                        else
                        {
                            ErrorLogger.LogError(_logger, "Login", $"Refreshing the token failed for user: {loginDetails.UserName}" + "^");
                            return refreshResult;
                        }

                    }
                    _logger.Error("ApiHelper|" + Session.UserName + "|" + $"No default user found to refreshing the token" + "^");
                    _logger.Error("ApiHelper|" + Session.UserName + "|" + "^");
                    return false;
                }
            }
            catch (Exception ex)
            {
                _logger.Fatal("ApiHelper|" + Session.UserName + "|" + ex + "^");
                _logger.Fatal("ApiHelper|" + Session.UserName + "|" + "^");
                return false;
            }
        }

        /// <summary>
        /// Check whether is there any login error
        /// </summary>
        /// <param name="apiResponse"></param>
        private static bool CheckLoginError(API.ApiResponse apiResponse)
        {
            // Recognises an authorisation failure only from ResponseCode "ProtocolError" together
            // with an ExceptionMessage containing "(401) Unauthorized."; any other wording or code
            // returns false.
            if (apiResponse.ResponseCode == "ProtocolError" &&
                apiResponse.ExceptionMessage.Contains("(401) Unauthorized."))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Log any error that we received from the api
        /// </summary>
        /// <param name="jTokenResponse"></param>
        /// <param name="apiResponse"></param>
        private static void LogInvalidResponse(JToken jTokenResponse, API.ApiResponse apiResponse)
        {
            // Parses the body of apiResponse, so a body that is not JSON throws to the caller.
            // Only the exact pair of code "401 UNAUTHORIZED" and the invalid-token message text
            // sets Session.IsTokenError and logs the expiry.
            JObject obj = JObject.Parse(apiResponse.Response);

            if ((obj["code"])?.ToString() == "401 UNAUTHORIZED")
            {
                if ((obj["messagetext"])?.ToString() == "Either token or request is invalid.")
                {
                    Session.IsTokenError = true;
                    ErrorLogger.LogError(_logger, "Login Response", $"Token expired. Relogging user" + "^");
                }
            }
        }

        /// <summary>
        /// Check whether api response is success
        /// </summary>
        /// <param name="value"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        private static bool CheckSuccess(string value, string key)
        {
            // A null or empty value is logged and recorded under key before false is returned.
            // Otherwise only "success" in any casing gives true: "Success" gives true, "partial
            // success" gives false.
            string success = CheckNullOrEmpty(value, key);
            if (!string.IsNullOrEmpty(success) && success.ToLower() == "success")
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Check whether the value is not null or empty. If it is null or empty, track the key.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        private static string CheckNullOrEmpty(string value, string key)
        {
            // Whitespace counts as a value, so "  " is returned unchanged and not recorded. Every
            // missing value appends the key again, so three entries missing "status" add "status"
            // three times.
            if (string.IsNullOrEmpty(value))
            {
                _logger.Info("ApiHelper|" + Session.UserName + "|" + $"{key} is missing or null in the Api response." + "^");
                _logger.Info("ApiHelper|" + Session.UserName + "|" + "^");
                _missingfields.Add(key);
                return string.Empty;
            }
            else
            {
                return value;
            }
        }

        /// <summary>
        /// Settings Api Data Saving Process
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        private static void GetSettingsApiDataSavingProcessInSettingsTable(string key, string value)
        {
            // Opens its own unit of work for each call; an existing row with the key has its value
            // replaced, and otherwise a row is added. A null value is stored as null.
            using (var uow = new UnitOfWork(Session.ConnectionString, ConnectionType.SQLite))
            {
                var setting = uow.Settings.GetList().Where(x => x.Key == key).FirstOrDefault();
                if (setting == null)
                {
                    setting = new Settings();
                    setting.Key = key;
                    setting.Value = value;
                    uow.Settings.Add(setting);
                }
                else
                {
                    setting.Value = value;
                    uow.Settings.Update(setting);
                }
            }
        }

        #region Helpers

        private static SyncStatus GetSyncStatusObject(UnitOfWork uow, string ledgerKey)
        {
            // Returns the first row with that ledger key, or null; SaveSyncStatusInDb does nothing
            // with a null row.
            return uow.SyncStatus.GetList().Where(x => x.LedgerKey == ledgerKey).FirstOrDefault();
        }

        #endregion

        /// <summary>
        /// Static, so keys recorded by CheckNullOrEmpty from every call and instance accumulate in
        /// one list.
        /// </summary>
        private static List<string> _missingfields = new List<string>();

        /// <summary>
        /// NLog loggers looked up by name; where each writes is set by the NLog configuration. Most
        /// messages are followed by a second line holding just the prefix and "^".
        /// </summary>
        private static Logger _logger = LogManager.GetLogger("ApiLog");
        private static Logger _appLogger = LogManager.GetLogger("AppLog");
        /// <summary>
        /// Public instance field, empty until assigned; the posters label live log lines and status
        /// messages with it, so an unset value sends an empty company name.
        /// </summary>
        public string _companyName = string.Empty;
        private string _logMessage = string.Empty;
        /// <summary>
        /// Fixed label sent as the functionality of every live log entry from this class.
        /// </summary>
        private string _functionality = "ApiHelper";
        /// <summary>
        /// Shared by every instance: PostItems, PostSalesInvoice, PostCustomerOutstanding,
        /// PostStock and GetCustomerOrder reset it; SaveSyncStatusInDb raises it for
        /// ApiErrorForOthers and only reads it for ApiErrorForSalesOrder.
        /// </summary>
        private static int _errorCount = 0;
        private static Logger _alertLog = LogManager.GetLogger("AlertLog");
        private static Logger _outstanindgsLogger = LogManager.GetLogger("OutstandingLog");
        private static Logger _skuLogger = LogManager.GetLogger("SKULog");
        private static Logger _salesInvoiceLogger = LogManager.GetLogger("SalesInvoiceLog");
        private static Logger _salesOrderLogger = LogManager.GetLogger("SalesOrderLog");
        private static Logger _stockLogger = LogManager.GetLogger("StockLog");

        /// <summary>
        /// Chooses the text SaveSyncStatusInDb writes: the first three values serve the posters,
        /// the last four the order download.
        /// </summary>
        private enum SyncStatusCondition
        {
            PostStarting = 0,
            PostEnded = 1,
            ApiErrorForOthers = 2,
            SalesOrderSyncStarting = 3,
            SalesOrderSyncEnded = 4,
            SalesOrderSyncWithoutData = 5,
            ApiErrorForSalesOrder = 6
        }

        /// <summary>
        /// Sets LedgerValue for the condition and either clears LedgerErrorStatus or writes the
        /// error count into it, then updates the row; a null row is ignored for every condition.
        /// </summary>
        private static void SaveSyncStatusInDb(UnitOfWork uow, SyncStatus syncStatus, SyncStatusCondition syncStatusCondition)
        {
            switch (syncStatusCondition)
            {
                case SyncStatusCondition.PostStarting:
                    if (syncStatus != null)
                    {
                        syncStatus.LedgerValue = TextMessageHelper.TallyDataPostProgress;
                        syncStatus.LedgerErrorStatus = "";
                        uow.SyncStatus.Update(syncStatus);
                    }
                    break;
                case SyncStatusCondition.ApiErrorForOthers:
                    if (syncStatus != null)
                    {
                        // Incremented before the text is built: after a reset, the first error
                        // gives "1" with SingularErrorText and the second "2" with
                        // PluralErrorText.
                        _errorCount++;
                        syncStatus.LedgerValue = TextMessageHelper.TallyDataPostWithError;
                        if(_errorCount > 1)
                        {
                            syncStatus.LedgerErrorStatus = _errorCount+TextMessageHelper.PluralErrorText;
                        }
                        else
                        {
                            syncStatus.LedgerErrorStatus = _errorCount + TextMessageHelper.SingularErrorText;
                        }
                        uow.SyncStatus.Update(syncStatus);
                    }
                    break;
                case SyncStatusCondition.PostEnded:
                    if (syncStatus != null)
                    {
                        syncStatus.LedgerValue = TextMessageHelper.TallyDataPostWithoutError;
                        syncStatus.LedgerErrorStatus = "";
                        uow.SyncStatus.Update(syncStatus);
                    }
                    break;
                case SyncStatusCondition.SalesOrderSyncStarting:
                    if (syncStatus != null)
                    {
                        syncStatus.LedgerValue = TextMessageHelper.ApiSyncToDbProgress;
                        syncStatus.LedgerErrorStatus = "";
                        uow.SyncStatus.Update(syncStatus);
                    }
                    break;
                case SyncStatusCondition.ApiErrorForSalesOrder:
                    if (syncStatus != null)
                    {
                        syncStatus.LedgerValue = TextMessageHelper.ApiSyncToDbWithError;
                        // Reads _errorCount without incrementing, so the text shows whatever the
                        // caller raised it to; a count still at 0 would show "0" with
                        // SingularErrorText.
                        if (_errorCount > 1)
                        {
                            syncStatus.LedgerErrorStatus = _errorCount + TextMessageHelper.PluralErrorText;
                        }
                        else
                        {
                            syncStatus.LedgerErrorStatus = _errorCount + TextMessageHelper.SingularErrorText;
                        }
                        uow.SyncStatus.Update(syncStatus);
                    }
                    break;
                case SyncStatusCondition.SalesOrderSyncEnded:
                    if (syncStatus != null)
                    {
                        syncStatus.LedgerValue = TextMessageHelper.ApiSyncToDbSyncWithoutError;
                        syncStatus.LedgerErrorStatus = "";
                        uow.SyncStatus.Update(syncStatus);
                    }
                    break;
                case SyncStatusCondition.SalesOrderSyncWithoutData:
                    if (syncStatus != null)
                    {
                        syncStatus.LedgerValue = TextMessageHelper.ApiSyncWithoutDataFromElmeren;
                        syncStatus.LedgerErrorStatus = "";
                        uow.SyncStatus.Update(syncStatus);
                    }
                    break;
            }
        }

        /// <summary>
        /// Adds a row when settings is null, otherwise overwrites key and value and updates it. The
        /// new row is not handed back, so a caller's variable still holds null after an add.
        /// </summary>
        private static void SaveValueInSettingsDb(UnitOfWork uow, Settings settings, string key, string value)
        {
            if (settings == null)
            {
                settings = new Settings();
                settings.Key = key;
                settings.Value = value;
                uow.Settings.Add(settings);
            }
            else
            {
                settings.Key = key;
                settings.Value = value;
                uow.Settings.Update(settings);
            }
        }

        /// <summary>
        /// Writes to the first day status of the given type among those passed; an empty set or no
        /// match changes nothing. dayStatuses may be a deferred query, and it is enumerated twice
        /// here.
        /// </summary>
        private static void SaveDayStatusValueInDatabase(UnitOfWork uow, IEnumerable<DayStatus> dayStatuses, string statusType, string message)
        {
            if (dayStatuses.Count() > 0)
            {
                var dayStatus = dayStatuses.Where(x => x.StatusType == statusType).FirstOrDefault();
                if (dayStatus != null)
                {
                    // A message containing "Failed" or "Not Configured" is stored, with
                    // SuccessCount 0, only while the row has no message, so it never replaces an
                    // earlier text. Any other message overwrites the text and adds one to
                    // SuccessCount: three successful pages in one run add 3.
                    if (message.Contains("Failed") || message.Contains("Not Configured"))
                    {
                        if (string.IsNullOrEmpty(dayStatus.Message))
                        {
                            dayStatus.Message = message;
                            dayStatus.SuccessCount = 0;
                            uow.DayStatus.Update(dayStatus);
                        }
                    }
                    else
                    {
                        dayStatus.Message = message;
                        dayStatus.SuccessCount += 1;
                        uow.DayStatus.Update(dayStatus);
                    }
                }
            }
        }

        /// <summary>
        /// Builds one status event, sends it to the logs endpoint on a background task without
        /// waiting, and, unless isOnlyNewrelic is true, raises StatusUpdated on the calling thread.
        /// </summary>
        private void SendStatusToDataGridViewAndNewRelic(string companyName, string processName, bool successStatus, string message, bool isOnlyNewrelic = false)
        {
            // TimeStamp is the local time when the message is built, not when the background post
            // runs.
            var updateStatusEventArg = new ManualSyncStatusEventArg
            {
                TimeStamp = DateTime.Now,
                CompanyName = companyName,
                ProcessName = processName,
                SuccessStatus = successStatus.ToString(),
                Message = message
            };

            try
            {
                // The try only covers starting the task; an exception inside the task is handled
                // by PostManualSyncStausToNewRelic's own catch, and the task is never awaited.
                Task.Run(() => PostManualSyncStausToNewRelic(updateStatusEventArg));
            }
            catch (Exception ex)
            {
                _logger.Fatal(ex);
                _logger.Fatal("");
            }

            if (!isOnlyNewrelic)
            {
                // Raised after the background post is started, on the calling thread, so
                // subscribers run before this method returns.
                OnStatusUpdated(updateStatusEventArg);
            }
        }

        /// <summary>
        /// Captures the message with the current time and session user into a new object, then
        /// posts it on a background task that is not awaited. Each message is a separate request,
        /// so entries may reach the endpoint out of order.
        /// </summary>
        private void LiveLoggingToNewRelic(string companyName, string typeOfLog, string functionality, string message)
        {
            var newrelicDataPosting = new NewRelicDataPostingHelper
            {
                TimeStamp = DateTime.Now,
                UserName = Session.UserName,
                CompanynName = companyName,
                TypeOfLog = typeOfLog,
                Functionality = functionality,
                Message = message
            };

            try
            {
                // The try guards only the scheduling of the task; failures inside it are caught by
                // PostLiveLogEntriesToNewRelic.
                Task.Run(() => PostLiveLogEntriesToNewRelic(newrelicDataPosting));
            }
            catch (Exception ex)
            {
                _logger.Fatal(ex);
                _logger.Fatal("");
            }
        }
    }
}
