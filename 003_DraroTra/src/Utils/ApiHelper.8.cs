using DraroTra.API;
using DraroTra.Common;
using DraroTra.Helpers;
using PriroLio.Models;
using PriroLio.UnitOfWork;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NLog;
using System;
using System.Globalization;
using System.Linq;

namespace DraroTra.Utils
{
    public partial class ApiHelper
    {
        public bool GetCustomerPayment(Company company)
        {
            try
            {
                int totalRecordCount = 0;
                // The value 5 only lets the loop start. The first response's pageCount replaces
                // it, so the real page count rules every later turn of the loop.
                int totalPages = 5;
                bool DataResult=false;
                // Pages are zero-based. Each page is requested and processed fully before the next
                // request is sent.
                for (int page = 0; page < totalPages; page++)
                {
                    pagination paginationData = new pagination();
                    paginationData.page = page;
                    
                    _logger.Info($"ApiHelper|{Session.UserName}|Begin api call for get customer payment for url - {Session.BaseUrl}tally/{Enum.ApiType.getCustomerPayment.ToString()}^");
                    _logger.Info($"ApiHelper|{Session.UserName}|^");
                    _logger.Info($"ApiHelper|{Session.UserName}|Get Customer Payment started...^");
                    _logger.Info($"ApiHelper|{Session.UserName}|^");
                    ApiResponse apiResponse = new ApiResponse();
                    apiResponse = RestUtility.PostData(paginationData, $"{Session.BaseUrl}tally/{Enum.ApiType.getCustomerPayment.ToString()}", Enum.RequestType.GetCustomerPayment, false, false);
                    // Only "200", "Created" and "OK" count as success. Any other code stops the
                    // whole sync, and no later page is requested.
                    if (apiResponse.ResponseCode != "200" && apiResponse.ResponseCode != "Created" && apiResponse.ResponseCode != "OK")
                    {
                        ErrorLogger.LogError(_logger, "Get Customer Payment", $"Code - {apiResponse.ResponseCode}, Response - {apiResponse.ExceptionMessage}^");
                        ErrorLogger.LogError(_appLogger, "Get Customer Payment", $"Get Customer Payment failed. Check ApiLog for details^");
                        SendStatusToDataGridViewAndNewRelic(company.CompanyName, "Customer Payment Sync", false, $"Code - {apiResponse.ResponseCode}, Response - {apiResponse.ExceptionMessage}", false);
                        return false;
                    }
                    // pageCount is read before the status check. A response without a pagination
                    // object throws here and ends up in the catch block, which returns false. If
                    // pageCount is 0 or 1, the loop stops after page 0.
                    totalPages = Convert.ToInt32(JObject.Parse(apiResponse.Response)["pagination"]["pageCount"]);
                    // The status text is compared in lower case, so "Success" and "SUCCESS" are
                    // both accepted.
                    if (JObject.Parse(apiResponse.Response)["status"].ToString().ToLower() == "success")
                    {
                        JToken jToken = JObject.Parse(apiResponse.Response)["data"];
                        {
                            // A page whose data is missing aborts the whole sync with false, even
                            // after earlier pages have been processed.
                            if (jToken != null)
                            {
                                using (UnitOfWork unitOfWork = new UnitOfWork(Session.ConnectionString, OrchidDALBase.ConnectionType.Elmeren))
                                {
                                    // Only today's day status rows for this company that are not
                                    // yet posted anywhere are handed on for saving the sync
                                    // message.
                                    var daystatusList = unitOfWork.DayStatus.GetList().Where(x => x.IsPostedToElmeRen == false && x.IsPostedToNewRelic == false && x.TimeStamp.Date == DateTime.Now.Date && x.CompanyId == company.Guid);
                                    foreach (var obj in jToken)
                                    {
                                        string paymentId = CheckNullOrEmpty(obj["id"]?.ToString(), "id");
                                        string companyId = CheckNullOrEmpty(obj["companyId"]?.ToString(), "companyId");
                                        string customerId = CheckNullOrEmpty(obj["customerId"]?.ToString(), "customerId");
                                        // A payment is stored only when its customer already
                                        // exists locally for the same companyId. Otherwise the
                                        // payment is skipped, DataResult is set to true, and the
                                        // loop moves on to the next payment.
                                        var customer = unitOfWork.Customers.GetList().Where(x => x.CompanyId == companyId && x.Guid == customerId).FirstOrDefault();                                                                                        
                                        if (customer == null)
                                        {
                                            ErrorLogger.LogError(_logger, "Payment From ElmeRen", $"GetCustomerPayment API - Sync failed for Customer with Id - {customerId} since it is not synced for Company ^");
                                            SendStatusToDataGridViewAndNewRelic(company.CompanyName, "Customer Payment Sync", false, $"GetCustomerPayment API - Sync failed for Customer with Id - {customerId} since it is not synced for Company", true);
                                            DataResult= true;
                                            continue;
                                        }
                                        string customerName = customer.CustomerName;
                                        string receivedDate = CheckNullOrEmpty(obj["paymentDate"]?.ToString(), "paymentDate");
                                        // A missing payment date falls back to the current local
                                        // time.
                                        DateTime paymentDate = string.IsNullOrEmpty(receivedDate) ? DateTime.Now : HelperFunctions.ParseDateTime(receivedDate, "PaymentDate", Enum.ApiType.getCustomerPayment.ToString());
                                        string cashOrBankName = string.Empty;
                                        string amount = CheckNullOrEmpty(obj["amount"]?.ToString(), "amount");
                                        // A missing amount is stored as 0. Convert.ToDecimal
                                        // parses with the current culture, so the decimal
                                        // separator follows the machine's settings.
                                        decimal paymentAmount = string.IsNullOrEmpty(amount) ? 0 : Convert.ToDecimal(amount);
                                        string paymentType = CheckNullOrEmpty(obj["mode"]?.ToString(), "mode");
                                        string tallyCompanyId = CheckNullOrEmpty(obj["tallyCompanyId"]?.ToString(), "tallyCompanyId");
                                        string temp = paymentType;
                                        // Any mode outside this list becomes "Others", and that
                                        // includes "Cash". The original value is kept in temp so
                                        // the ledger choice below still sees the mode as sent.
                                        if (paymentType != "ATM" && paymentType != "Card" && paymentType != "Cheque/DD" && paymentType != "ECS" && paymentType != "e-Fund Transfer" && paymentType != "Electronic Cheque" && paymentType != "Electronic DD/PO")
                                        {
                                            paymentType = "Others";
                                        }
                                        // A cash match ignores case, so "cash" and "CASH" both
                                        // pick the first CASH-IN-HAND ledger of the company. Every
                                        // other non-empty mode picks the first BANK ACCOUNTS
                                        // ledger. In both cases the name falls back to "Cash" when
                                        // no ledger is found. An empty mode leaves cashOrBankName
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
                                        string paymentReference = CheckNullOrEmpty(obj["remarks"]?.ToString(), "remarks");
                                        DateTime referenceDate = paymentDate;
                                        string narration = paymentReference;
                                        // PaymentId together with CompanyId decides between insert
                                        // and update. Both paths add to totalRecordCount, so the
                                        // total counts payments received, not only new ones.
                                        var existingPayment = unitOfWork.CustomerPayment.GetList().Where(x => x.PaymentId == paymentId && x.CompanyId == companyId).FirstOrDefault();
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
                                        customerPayment.RetryCount++;
                                        if (existingPayment == null)
                                        {
                                            unitOfWork.CustomerPayment.Add(customerPayment);
                                            DataResult = false;
                                            totalRecordCount++;
                                        }
                                        else
                                        {
                                            unitOfWork.CustomerPayment.Update(customerPayment);
                                            DataResult = false;
                                            totalRecordCount++;
                                        }
                                        // Each payment has one bill reference, found by CompanyId
                                        // and payment id. Its number and amount mirror the
                                        // payment's remarks and amount.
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
                                            unitOfWork.BillReferences.Update(billReference);
                                        }
                                    }
                                    // The pattern uses a 12-hour clock with an AM/PM marker, for
                                    // example "03:05:09 PM", in the invariant culture.
                                    // totalRecordCount runs across pages, so each page reports the
                                    // total so far.
                                    string TextBody = "Success. Total Customer Payment synced -  " + totalRecordCount.ToString() + " .Last check time - " + DateTime.Now.ToString("yyyy-MM-dd hh:mm:ss tt", CultureInfo.InvariantCulture);
                                    // The status is written once per page, so a later page
                                    // overwrites the message with a larger running total.
                                    SaveDayStatusValueInDatabase(unitOfWork, daystatusList, TextMessageHelper.CustomerPaymentSync, TextBody);
                                    // This grid and monitoring status is also sent once per page
                                    // and reflects DataResult as it stands after this page's
                                    // payments.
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
                                ErrorLogger.LogError(_logger, "Get Customer Payment", $"No response received from Customer Payment (GET) API^");
                                SendStatusToDataGridViewAndNewRelic(company.CompanyName, "Customer Payment Sync", false, "No response received from Customer Payment (GET) API", false);
                                return false;
                            }
                        }
                    }
                    else
                    {
                        // A non-success status also aborts all remaining pages.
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
                // True is returned once every page has been read, even when some payments were
                // skipped for unknown customers.
                return true;
            }
            catch (Exception ex)
            {
                // Any exception, such as malformed JSON, a bad number or a bad date, ends the sync
                // here. It is logged to both the API log and the alert log, and the method returns
                // false.
                _logger.Fatal($"ApiHelper|{Session.UserName}|{ex}^");
                _logger.Fatal($"ApiHelper|{Session.UserName}|^");
                _alertLog.Fatal($"ApiHelper|{Session.UserName}|{ex}^");
                _alertLog.Fatal($"ApiHelper|{Session.UserName}|^");
                SendStatusToDataGridViewAndNewRelic(company.CompanyName, "Customer Payment Sync", false, ex.Message, false);
                return false;
            }
        }
    }
}
