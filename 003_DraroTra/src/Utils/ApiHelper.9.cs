using DraroTra.Common;
using DraroTra.Helpers;
using PriroLio.Models;
using PriroLio.UnitOfWork;
using Newtonsoft.Json.Linq;
using NLog;
using BeltaTix;
using OrchidDALBase;
using System;
using System.Diagnostics;
using System.Globalization;
using System.Linq;

namespace DraroTra.Utils
{
    public partial class ApiHelper
    {
        /// <summary>
        /// Customer Order(Get)
        /// </summary>
        public bool GetCustomerOrder(Company company)
        {
            try
            {
                var isSyncError = false;
                using (var uow = new UnitOfWork(Session.ConnectionString, ConnectionType.SQLServer))
                {
                    int orderCount = 0;
                    int pageCount = 5;
                    // Reset per run so the error tally covers only this company's order sync.
                    _errorCount = 0;

                    // May be null when no row exists for this ledger key; SaveSyncStatusInDb
                    // receives whatever is found.
                    var orderSyncStatus = GetSyncStatusObject(uow, TextMessageHelper.SalesOrders);

                    SaveSyncStatusInDb(uow, orderSyncStatus, SyncStatusCondition.SalesOrderSyncStarting);

                    // Captured once before paging; only today's rows for this company not yet
                    // posted elsewhere are updated with the running order count.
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

                        // The response code is compared as text, so "200", "Created" and "OK" are
                        // all treated as success; anything else stops the whole run on the current
                        // page.
                        if (!(apiResponse.ResponseCode == "200" ||
                              apiResponse.ResponseCode == "Created" ||
                              apiResponse.ResponseCode == "OK"))
                        {
                            ErrorLogger.LogError(_logger, "Order From ElmeRen",
                                $"Code - {apiResponse.ResponseCode}, Response - {apiResponse.ExceptionMessage}" +
                                "^");
                            ErrorLogger.LogError(_appLogger, "Order From ElmeRen",
                                "Get Customer Order failed. Check ApiLog for details" + "^");

                            _errorCount++;

                            SaveSyncStatusInDb(uow, orderSyncStatus, SyncStatusCondition.ApiErrorForSalesOrder);
                            _salesOrderLogger.Fatal("ApiHelper|" + Session.UserName + "|" + $"Code - {apiResponse.ResponseCode}, Response - {apiResponse.ExceptionMessage}" + "^");
                            _salesOrderLogger.Fatal("");
                            _salesOrderLogger.Fatal("ImportWorker|" + Session.UserName + "|" + "Get Customer Order failed. Check ApiLog for details" + "^");
                            _salesOrderLogger.Fatal("ApiHelper|" + Session.UserName + "|" + "^");
                            // Orders saved on earlier pages stay saved; the method reports failure
                            // without rolling them back.
                            return false;
                        }
                        else
                        {

                            // The page count is replaced by the server's value after each
                            // successful page, so the initial 5 only bounds the first request; a
                            // reply without pagination makes this line throw, and the catch
                            // returns false.
                            pageCount = Convert.ToInt32((JObject.Parse(apiResponse.Response)["pagination"])["pageCount"]);
                            if ((JObject.Parse(apiResponse.Response))["status"].ToString().ToLower() == "success")
                            {
                                var token = JObject.Parse(apiResponse.Response)["data"];

                                int order = 0;
                                if (token != null)
                                {
                                    foreach (var item in token)
                                    {
                                        // The same orderId value fills the cloud id, local order
                                        // id and order number.
                                        string sid = CheckNullOrEmpty(item["orderId"]?.ToString(), "orderId");
                                        var orderId = CheckNullOrEmpty(item["orderId"]?.ToString(), "orderId");
                                        string companyId = CheckNullOrEmpty(item["companyId"]?.ToString(), "companyId");
                                        string orderNo = CheckNullOrEmpty(item["orderId"]?.ToString(), "orderId");
                                        var orderDate = CheckNullOrEmpty(item["orderDate"]?.ToString(), "orderDate");
                                        // A missing order date falls back to the import time, and
                                        // that date also becomes the default due date of its item
                                        // lines.
                                        DateTime orderDateForDb = (String.IsNullOrEmpty(orderDate)) ? DateTime.Now : HelperFunctions.ParseDateTime(orderDate, "OrderDate", Enum.ApiType.getCustomerOrder.ToString());
                                        string customerId = CheckNullOrEmpty(item["customerId"]?.ToString(), "customerId");
                                        var tallyCompanyId = CheckNullOrEmpty(item["tallyCompanyId"]?.ToString(), "tallyCompanyId");
                                        // An order is stored only when its customer already exists
                                        // locally for the same company id; otherwise it is skipped
                                        // and reported, and its item lines are ignored.
                                        var customerValue = uow.Customers.GetList().Where(x => x.CompanyId == tallyCompanyId && x.CustomerId == customerId).FirstOrDefault();
                                        if (customerValue == null)
                                        {

                                            ErrorLogger.LogError(_logger, "Get Customer Order", $"GetCustomerOrder API - Sync failed for Customer with Id - {customerId} since it is not synced for Company - " + "^");

                                            isSyncError = true;

                                            SendStatusToDataGridViewAndNewRelic(company.CompanyName, "Customer Order Sync", false,
                                                            $"GetCustomerOrder API - Sync failed for Customer with Id - {customerId} since it is not synced for Company",
                                                            true);
                                        }
                                        else
                                        {
                                            // Counted but never read; orderCount is what is
                                            // reported.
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
                                                // empty for both buyer and ship-to.
                                                var splitState = customerValue.State.Contains("Not Applicable") ? string.Empty : customerValue.State;
                                                buyerCustomerAddress1 = shipToAddress1 = customerValue.Address1;
                                                buyerCustomerAddress2 = shipToAddress2 = customerValue.Address2;
                                                buyerCustomerAddress3 = shipToAddress3 = customerValue.Address3;
                                                shipToState = splitState;
                                                buyerState = splitState;
                                                buyerGstin = shipToGstin = customerValue.GstNo;
                                            }

                                            var objFromOrderList = uow.CustomerOrder.GetList().Where(x => x.OrderId == orderId && x.TallyCompanyId == tallyCompanyId).FirstOrDefault();
                                            CustomerOrder saveOrderObj = objFromOrderList;

                                            // The record found above is discarded and a new
                                            // instance is always built, so Update receives an
                                            // unloaded object carrying only the fields set below;
                                            // the lookup decides only between Add and Update.
                                            saveOrderObj = new CustomerOrder();

                                            saveOrderObj.ElmerenOrderId = sid;
                                            saveOrderObj.OrderId = orderId;
                                            saveOrderObj.CompanyId = companyId;
                                            saveOrderObj.OrderNo = orderNo;
                                            saveOrderObj.OrderDate = orderDateForDb;
                                            saveOrderObj.CustomerId = customerId;
                                            saveOrderObj.CustomerName = customerName;
                                            saveOrderObj.TallyCompanyId = tallyCompanyId;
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
                                            saveOrderObj.ImportedOn = DateTime.Now;
                                            saveOrderObj.IsConfirmed = false;
                                            saveOrderObj.IsPosted = false;
                                            // A fixed early date marks the order as not yet
                                            // posted, together with IsPosted false and a zero
                                            // retry count.
                                            saveOrderObj.PostedOn = new DateTime(2000, 1, 1);
                                            saveOrderObj.RetryCount = decimal.Zero;

                                            if (objFromOrderList == null)
                                            {
                                                uow.CustomerOrder.Add(saveOrderObj);
                                                // A saved order resets isSyncError, so a missing
                                                // customer earlier in the same run no longer
                                                // produces the error status below unless another one
                                                // follows.
                                                isSyncError = false;
                                                orderCount = orderCount + 1;
                                            }
                                            else
                                            {
                                                uow.CustomerOrder.Update(saveOrderObj);
                                                // Same reset as the Add branch: the flag reflects
                                                // only failures after the last saved order.
                                                isSyncError = false;
                                                orderCount = orderCount + 1;
                                            }

                                            var orderItemLines = item["itemLines"]?.Children();

                                            foreach (var orderItem in orderItemLines ?? JEnumerable<JToken>.Empty)
                                            {

                                                string itemId = CheckNullOrEmpty(orderItem["itemId"]?.ToString(), "itemId");
                                                string itemName = CheckNullOrEmpty(orderItem["itemName"]?.ToString(), "itemName");
                                                string qty = CheckNullOrEmpty(orderItem["qty"]?.ToString(), "qty");
                                                // Empty quantity, price or amount becomes zero;
                                                // non-empty text is converted with the current
                                                // culture and a bad value throws into the catch
                                                // below.
                                                decimal qtyToDecimal = String.IsNullOrEmpty(qty) ? decimal.Zero : Convert.ToDecimal(qty);
                                                string basePrice = CheckNullOrEmpty(orderItem["base_price"]?.ToString(), "base_price");
                                                decimal basePriceToDecimal = String.IsNullOrEmpty(basePrice) ? decimal.Zero : Convert.ToDecimal(basePrice);
                                                string amount = CheckNullOrEmpty(orderItem["amount"]?.ToString(), "amount");
                                                decimal amountToDecimal = String.IsNullOrEmpty(amount) ? decimal.Zero : Convert.ToDecimal(amount);
                                                string dueDate = CheckNullOrEmpty(orderItem["dueDate"]?.ToString(), "dueDate");
                                                DateTime dueDateForDb = (String.IsNullOrEmpty(dueDate)) ? orderDateForDb : HelperFunctions.ParseDateTime(dueDate, orderItem["dueDate"]?.ToString(), Enum.ApiType.getCustomerOrder.ToString());

                                                // An item line is matched by item id, company id and
                                                // order id, so two lines with the same item in one
                                                // order map to the same row.
                                                var orderItemObjFromOrderList = uow.CustomerOrderItemLines.GetList().Where(x => x.ItemId == itemId && x.CompanyId == tallyCompanyId && x.OrderId == orderId).FirstOrDefault();

                                                CustomerOrderItemLines obj = orderItemObjFromOrderList;

                                                // As with the order header, the found item line is
                                                // replaced by a new instance, so the lookup result
                                                // only selects Add or Update.
                                                obj = new CustomerOrderItemLines();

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

                                    // These status updates run once per page, so orderCount here
                                    // is the running total across all pages seen so far, not this
                                    // page's count.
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

                                    if (isSyncError)
                                    {
                                        SendStatusToDataGridViewAndNewRelic(company.CompanyName, "Customer Order Sync", false,
                        $"Error while syncing the Customer Order from ElmeRen cloud", false);
                                    }

                                    string value = "Success. Total Customer Order synced -  " + orderCount + " .Last check time - " + DateTime.Now.ToString("yyyy-MM-dd hh:mm:ss tt", CultureInfo.InvariantCulture);
                                    SaveDayStatusValueInDatabase(uow, days, TextMessageHelper.CustomerOrderSync, value);
                                    // Each successful page skips the failure handling below and
                                    // moves on to the next page; only the last page's pageCount
                                    // bounds the loop.
                                    continue;
                                }

                                // Reached when the status field is not "success"; this is treated
                                // as an API failure and ends the run.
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

                            // Not reached: every path of the success branch either continues or
                            // returns.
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
                _logger.Fatal("ApiHelper|" + Session.UserName + "|" + ex + "^");
                _logger.Fatal("ApiHelper|" + Session.UserName + "|" + "^");
                _alertLog.Fatal("ApiHelper|" + Session.UserName + "|" + ex + "^");
                _alertLog.Fatal("ApiHelper|" + Session.UserName + "|" + "^");
                // Any exception, including a malformed reply or a bad number, ends the run with a
                // failed status shown in the grid and sent to monitoring.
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
            try
            {

                _logger.Info("ApiHelper|" + Session.UserName + "|" + $"Begin api call for get settings for url - {Session.BaseUrl}{Enum.ApiType.tally.ToString()}/{Enum.ApiType.setting.ToString()}" + "^");

                _logger.Info("ApiHelper|" + Session.UserName + "|" + "^");


                _logger.Info("ApiHelper|" + Session.UserName + "|" + "Get Settings started..." + "^");

                _logger.Info("ApiHelper|" + Session.UserName + "|" + "^");


                API.ApiResponse response = new API.ApiResponse();
                response = API.RestUtility.GetData(null, $"{Session.BaseUrl}{Enum.ApiType.tally.ToString()}/{Enum.ApiType.setting.ToString()}", Enum.RequestType.GetSettings);

                // A non-success HTTP code returns false without logging, unlike the JSON failure
                // path below.
                if (!(response.ResponseCode == "200" ||
                    response.ResponseCode == "Created" ||
                    response.ResponseCode == "OK"))
                {
                    return false;
                }

                string apiResult = response.Response;

                var statusResult = JObject.Parse(apiResult)["status"].ToString();
                // The data object is turned into text here only to test for presence; it is parsed
                // again below as an object.
                Newtonsoft.Json.Linq.JToken tokenResult = (JObject.Parse(apiResult)["data"])?.ToString();

                if (statusResult == "success" && tokenResult != null)
                {

                    JObject obj = (JObject)JObject.Parse(apiResult)["data"];

                    string tallyIp = (obj["TALLY_IP"])?.ToString();
                    string tallyPort = (obj["TALLY_PORT"])?.ToString();
                    string frequency = (obj["FREQUENCY"])?.ToString();
                    string range = (obj["RANGE"])?.ToString();
                    string productFilter = (obj["PRODUCT_FILTER"])?.ToString();

                    // A reply without WORKFLOW makes the lookups below throw; POST_INVOICE is read
                    // without a null check, so its absence throws too.
                    var workFlow = obj["WORKFLOW"];

                    string postSku = (workFlow["POST_SKU"])?.ToString();
                    string postCustomer = (workFlow["POST_CUSTOMER"])?.ToString();
                    string postInvoice = (workFlow["POST_INVOICE"]).ToString();
                    string getOrder = (workFlow["GET_ORDER"])?.ToString();
                    string getPayment = (workFlow["GET_PAYMENT"])?.ToString();
                    string postOutstanding = (workFlow["POST_OUTSTANDING"])?.ToString();
                    string postStock = (workFlow["POST_STOCK"])?.ToString();

                    // Each key is stored in its own unit of work; if a later call throws, earlier
                    // keys stay updated.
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
                // Unlike the other methods, failures are logged and rethrown, so callers must
                // handle the exception.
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
            // The first status test ignores case, while "Validation Fail" must match exactly.
            if (responseToken["status"].ToString().ToUpper() == "FAIL" || responseToken["status"].ToString() == "Validation Fail")
            {
                // ToString never returns null, so this branch always returns only the details
                // text; a missing statuscode throws instead.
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
            try
            {
                using (var uow = new UnitOfWork(Session.ConnectionString, ConnectionType.SQLServer))
                {
                    // Only the first stored login is refreshed; with no stored login the method
                    // logs and returns false.
                    var loginDetails = uow.Login.GetList().FirstOrDefault();
                    if (loginDetails != null)
                    {
                        // The stored token is passed in place of a password to request a fresh
                        // token for the same user.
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
            // A 401 is recognised only from a ProtocolError code whose message contains this exact
            // text.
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
            JObject obj = JObject.Parse(apiResponse.Response);

            // The token error flag is set only when both the code and the message text match
            // exactly; any other reply leaves it unchanged.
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
            // Missing values are recorded as missing fields before the case-insensitive comparison
            // with "success".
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
            // Null and empty are treated alike: the key is logged and added to the missing field
            // list, and an empty string is returned so callers can use their own defaults.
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
            using (var uow = new UnitOfWork(Session.ConnectionString, ConnectionType.SQLServer))
            {
                // Settings are matched by key; a new row is added only the first time a key is
                // seen, later calls overwrite its value.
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
            // Returns null when no sync status row has this ledger key.
            return uow.SyncStatus.GetList().Where(x => x.LedgerKey == ledgerKey).FirstOrDefault();
        }

        #endregion
    }
}
