/*
 * Sends JSON requests to a REST API through HttpWebRequest, gets and keeps the user's bearer
 * token, and records calls in a local SQLite database. GetToken builds a login or refresh body and
 * sends it. It then posts a separate tracking record. When the reply's success flag is set, it
 * stores the token in Session and in the Login table and updates today's token day-status row.
 * GetData, PostData, DeleteData and UpdateData choose an HTTP verb and forward to GetResponse,
 * which fills the shared static _apiCall record and saves it in its finally block.
 * GetResponseForLoginAndLog sends the same way but keeps no record, and SetLoginForTracking
 * ignores every outcome.
 */
using DraroTra.Common;
using System;
using System.Dynamic;
using System.IO;
using System.Net;
using DraroTra.Utils;
using static DraroTra.Utils.Enum;
using DraroTra.Helpers;
using PriroLio.UnitOfWork;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PriroLio.Models;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using System.Globalization;
using System.Linq;
using Microsoft.Win32;
using System.Text;
using OrchidDALBase;

namespace DraroTra.API
{
    public class RestUtility
    {
        #region "Private variables"

        private const string _APPLICATION_NAME = "invoicemanager";
        private static NLog.Logger _logger = NLog.LogManager.GetLogger("ApiLog");
        private static NLog.Logger _alertLog = NLog.LogManager.GetLogger("AlertLog");
        /// <summary>
        /// Record of the call in flight. GetResponse fills in its URL, request, timestamp, response
        /// and code, then saves it. Being static, it is shared by every caller and replaced
        /// whenever GetToken, GetData or PostData's recorded path assigns a new one.
        /// </summary>
        private static ApiCall _apiCall;
        public static string _groupId = string.Empty;
        private static string _appTrackerUrl = "http://installtracker.example/TallyInstallationTrackerApi/api/InstallationTracker/SetLogin";
        /// <summary>
        /// Windows product name sent as device_model. It is read again on each GetToken call.
        /// </summary>
        private static string _windowsModel = string.Empty;
        /// <summary>
        /// Uses a 12-hour clock with an AM/PM marker and the invariant culture, so a check at
        /// 14:05:09 writes its time part as 02:05:09 PM.
        /// </summary>
        private static string _databaseDateTimeFormat = "yyyy-MM-dd hh:mm:ss tt";

        #endregion

        #region "Get/Post Data"

        /// <summary>
        /// This method will be used to get token for user.
        /// </summary>
        public static bool GetToken(string userName, string url, string password = null, string savedToken = null, bool isLogin = false)
        {
            try
            {
                // The model only feeds the request body. A failure here is logged to both logs and
                // replaced by ERROR, and the login goes ahead.
                try
                {
                    _windowsModel = GetWindowsVersion();
                }
                catch (Exception windowEx)
                {
                    _windowsModel = "ERROR";
                    _logger.Fatal("Exception at reading windows version");
                    _logger.Fatal("");
                    _logger.Fatal(windowEx);
                    _logger.Fatal("");
                    _alertLog.Fatal("Exception at reading windows version");
                    _alertLog.Fatal("");
                    _alertLog.Fatal(windowEx);
                    _alertLog.Fatal("");
                }

                dynamic requestBody = new ExpandoObject();
                requestBody.username = userName;
                // A login sends the password and a refresh sends the token saved earlier, so the
                // body carries one or the other, never both.
                if (isLogin)
                    requestBody.password = password;
                else
                    requestBody.token = savedToken;
                requestBody.device = "tally";
                requestBody.device_model = _windowsModel;
                requestBody.ver = Session.VersionNo;

                // Fresh record for GetResponse to fill on the refresh path. On the login path
                // nothing else writes to it, so the TimeStamp set here is the one the response
                // gets.
                _apiCall = new ApiCall();
                _apiCall.TimeStamp = DateTime.Now;
                _apiCall.Api = "Token";

                var response = new ApiResponse();

                // A refresh goes through GetResponse and is recorded in the ApiCall table. A login
                // goes through GetResponseForLoginAndLog, which keeps no record. Both pass isToken
                // as true, so no bearer header is sent and the body, which holds the password or
                // token, is masked in the logs.
                response = isLogin == false ? GetResponse(RequestType.POST.ToString(), requestBody, url, true) : GetResponseForLoginAndLog(RequestType.POST.ToString(), requestBody, url, true);

                // Replaces the timestamp set by the sender. On the refresh path GetResponse has
                // reset _apiCall.TimeStamp to the send time; on the login path it still holds the
                // time set above.
                response.Timestamp = _apiCall.TimeStamp;

                // Tracking payload of the app name, the user name and the lower-cased machine
                // name, each passed through StringFunctions.EncryptString.
                dynamic rLog = new ExpandoObject();
                rLog.AppName = StringFunctions.EncryptString("ElmeRen", "YOUR_ENCRYPTION_KEY");
                rLog.Key = StringFunctions.EncryptString(userName, "YOUR_ENCRYPTION_KEY");
                rLog.MachineName = StringFunctions.EncryptString(Environment.MachineName.ToString().ToLower(), "YOUR_ENCRYPTION_KEY");

                JObject rLogData = JObject.FromObject(rLog);

                // Sent before the reply is checked, so tracking is posted for failed logins too.
                // SetLoginForTracking swallows its own errors and cannot change the result, but it
                // runs synchronously and adds its round trip to this call.
                SetLoginForTracking(RequestType.POST.ToString(), rLogData, _appTrackerUrl);

                // The senders leave Response unset when the request throws. A network error or an
                // HTTP error status therefore lands here and returns false.
                if (string.IsNullOrEmpty(response.Response) || string.IsNullOrWhiteSpace(response.Response))
                {
                    ErrorLogger.LogError(_logger, "Get Token", "Login failed for user " + userName + "^");
                    return false;
                }

                // A body that is not a JSON object makes Parse throw, and the outer catch turns
                // that into false.
                JObject json = JObject.Parse(response.Response);
                string token = string.Empty;
                if (json != null)
                {
                    // A missing success field converts to false and takes the failure branch
                    // below.
                    if (Convert.ToBoolean(json["success"]))
                    {
                        // The token is trimmed before it is kept, because GetResponse later sends
                        // it verbatim after the word Bearer.
                        token = json["token"].ToString().Trim();
                        Session.Token = token;
                        Session.UserName = requestBody.username;

                        using (UnitOfWork unitOfWork = new UnitOfWork(Session.ConnectionString, ConnectionType.SQLite))
                        {
                            // Picks today's token-status row whose two IsPosted flags are both
                            // still false. Only rows dated the current local day qualify, so an
                            // unposted row from an earlier day is left alone.
                            var dayStatusObject = unitOfWork.DayStatus.GetList().Where(x => !x.IsPostedToNewRelic && !x.IsPostedToElmeRen && x.TimeStamp.Date == DateTime.Now.Date && x.StatusType == TextMessageHelper.UserTokenStatus).FirstOrDefault();
                            var userObject = unitOfWork.Login.GetList().Where(x => x.UserName == requestBody.username).FirstOrDefault();
                            // The day-status row is changed only when a Login row exists for this
                            // user. Without one, the token is kept only in Session.
                            if (userObject != null)
                            {
                                userObject.Token = token;
                                userObject.GetTokenLastDate = DateTime.Now;
                                unitOfWork.Login.Update(userObject);

                                if (dayStatusObject != null)
                                {
                                    dayStatusObject.Message = "Success. Last check time - " + DateTime.Now.ToString(_databaseDateTimeFormat, System.Globalization.CultureInfo.InvariantCulture);
                                    // Counts successful token checks for the day. For example, a
                                    // third success on the same row moves SuccessCount from 2 to
                                    // 3.
                                    dayStatusObject.SuccessCount = dayStatusObject.SuccessCount + 1;
                                    unitOfWork.DayStatus.Update(dayStatusObject);
                                }
                            }
                           
                            if (isLogin)
                            {
                                _logger.Info("ApiHelper|" + Session.UserName + "|User logged in successfully^");
                                _logger.Info("ApiHelper|" + Session.UserName + "|^");
                            }
                            else
                            {
                                _logger.Info("ApiHelper|" + Session.UserName + "|User token refreshed successfully^");
                                _logger.Info("ApiHelper|" + Session.UserName + "|^");
                            }

                            return true;
                        }
                    }
                    else if (!Convert.ToBoolean(json["success"]))
                    {
                        // The server refused the credentials or the saved token. The stored token
                        // is cleared and the check time is still written, while SuccessCount stays
                        // as it was. Session.Token keeps whatever value it had before.
                        using (UnitOfWork unitOfWork = new UnitOfWork(Session.ConnectionString, ConnectionType.SQLite))
                        {
                            var userObject = unitOfWork.Login.GetList().Where(x => x.UserName == requestBody.username).FirstOrDefault();
                            var dayStatusObject = unitOfWork.DayStatus.GetList().Where(x => !x.IsPostedToElmeRen && !x.IsPostedToNewRelic && x.TimeStamp.Date == DateTime.Now.Date && x.StatusType == TextMessageHelper.UserTokenStatus).FirstOrDefault();
                            if (userObject != null)
                            {
                                userObject.Token = string.Empty;
                                userObject.GetTokenLastDate = DateTime.Now;
                                unitOfWork.Login.Update(userObject);

                                if (dayStatusObject != null)
                                {
                                    dayStatusObject.Message = "Failed. Last check time - " + DateTime.Now.ToString(_databaseDateTimeFormat, System.Globalization.CultureInfo.InvariantCulture);
                                    unitOfWork.DayStatus.Update(dayStatusObject);
                                }
                            }

                            // The same expired-token message is logged whether this was a login or
                            // a refresh.
                            _logger.Error("ApiHelper|" + Session.UserName + "|User token has expired.^");
                            _logger.Error("ApiHelper|" + Session.UserName + "|^");
                            _alertLog.Error("ApiHelper|" + Session.UserName + "|User token has expired.^");
                            _alertLog.Error("ApiHelper|" + Session.UserName + "|^");

                            return false;
                        }
                    }
                }
                return false;
            }
            catch (Exception ex)
            {
                // Any exception ends here as false. This includes a database error raised after
                // the token was already placed in Session.
                _logger.Fatal("ApiHelper|" + Session.UserName + "|" + ex + "^");
                _logger.Fatal("ApiHelper|" + Session.UserName + "|^");
                _alertLog.Fatal("ApiHelper|" + Session.UserName + "|" + ex + "^");
                _alertLog.Fatal("ApiHelper|" + Session.UserName + "|^");
                return false;
            }

        }

        /// <summary>
        /// Method to get data.
        /// </summary>
        /// <param name="requestBody">Acts an parameter. Body consists fields and params</param>
        /// <param name="url">Path build to which server to connect</param>
        /// <param name="requestType">Enum request type recorded as the api name of the call</param>
        /// <returns>Api response</returns>
        public static ApiResponse GetData(object requestBody, string url, RequestType requestType)
        {
            try
            {
                // The verb is always GET. requestType only names the call in the ApiCall record,
                // so a POST type passed here is still sent as GET.
                RequestType requestMethod = RequestType.GET;
                string methodName = requestMethod.ToString();

                _apiCall = new ApiCall();
                _apiCall.Api = requestType.ToString();
                return GetResponse(methodName, requestBody, url);               
            }
            catch (Exception ex)
            {
                _logger.Fatal("ApiHelper|" + Session.UserName + "|" + ex + "Exception at RestUtility_GetData^");
                _alertLog.Fatal("ApiHelper|" + Session.UserName + "|" + ex + "Exception at RestUtility_GetData^");
                // ResponseCode 0 marks an exception thrown outside the HTTP exchange, the same
                // code GetResponse uses for non-web errors.
                return new ApiResponse() { Timestamp = DateTime.Now, ExceptionMessage = ex.Message, ResponseCode = "0", Response = "" };
            }
        }

        /// <summary>
        /// Method to post data.
        /// </summary>
        /// <param name="requestBody">Acts an parameter. Body consists fields and params</param>
        /// <param name="url">Path build to which server to connect</param>
        /// <param name="requestType">Enum request type recorded as the api name of the call</param>
        /// <returns>Api response</returns>
        public static ApiResponse PostData(object requestBody, string url, RequestType requestType, bool isToken = false, bool isLog = false)
        {
            try
            {
                RequestType requestMethod = RequestType.POST;
                string methodName = requestMethod.ToString();
                ApiResponse response = new ApiResponse();

                // isLog sends through the unrecorded path and leaves _apiCall as it was; otherwise
                // a new record is started. isToken drops the auth headers and masks the body in
                // the logs.
                if (!isLog)
                {
                    _apiCall = new ApiCall();
                    _apiCall.Api = requestType.ToString();
                    response = GetResponse(methodName, requestBody, url, isToken);
                }
                else
                    response = GetResponseForLoginAndLog(methodName, requestBody, url, isToken);

                return response;
            }
            catch (Exception ex)
            {
                _logger.Fatal("ApiHelper|" + Session.UserName + "|" + ex + "Exception at RestUtility_PostData^");
                _alertLog.Fatal("ApiHelper|" + Session.UserName + "|" + ex + "Exception at RestUtility_PostData^");
                return new ApiResponse() { Timestamp = DateTime.Now, ExceptionMessage = ex.Message, ResponseCode = "0", Response = "" };
            }
        }

        /// <summary>
        /// Sends the body as a DELETE through GetResponse. Failures are logged only to the API log,
        /// not the alert log, and return ResponseCode 0.
        /// </summary>
        public static ApiResponse DeleteData(object requestBody, string url)
        {
            try
            {
                RequestType requestMethod = RequestType.DELETE;
                string methodName = requestMethod.ToString();

                return GetResponse(methodName, requestBody, url);
            }
            catch (Exception ex)
            {
                _logger.Fatal("ApiHelper|" + Session.UserName + "|" + ex + "Exception at RestUtility_PostData^");
                return new ApiResponse() { Timestamp = DateTime.Now, ExceptionMessage = ex.Message, ResponseCode = "0", Response = "" };
            }
        }

        /// <summary>
        /// Works like DeleteData but sends PUT.
        /// </summary>
        public static ApiResponse UpdateData(object requestBody, string url)
        {
            try
            {
                RequestType requestMethod = RequestType.PUT;
                string methodName = requestMethod.ToString();

                return GetResponse(methodName, requestBody, url);
            }
            catch (Exception ex)
            {
                _logger.Fatal("ApiHelper|" + Session.UserName + "|" + ex + "Exception at RestUtility_PostData^");
                return new ApiResponse() { Timestamp = DateTime.Now, ExceptionMessage = ex.Message, ResponseCode = "0", Response = "" };
            }
        }

        /// <summary>
        /// Serializes the body, sends it with the given verb and returns the trimmed reply text
        /// with the status name. Errors come back inside the ApiResponse instead of as exceptions.
        /// It writes into _apiCall throughout, so the caller must have assigned that record first.
        /// </summary>
        private static ApiResponse GetResponse(string method, object requestBody, string url, bool isToken = false)
        {
            // These ServicePointManager settings apply to the whole process, so every later
            // request in it also uses TLS 1.2 only.
            ServicePointManager.Expect100Continue = true;
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            HttpWebResponse httpWebResponse = null;
            ApiResponse apiResponse = new ApiResponse();

            try
            {
                string strRequestBody = string.Empty;
                // A null body stays an empty string, which gives a zero-length body.
                if (requestBody != null)
                {
                    strRequestBody = JsonConvert.SerializeObject(requestBody);
                }

                // With isToken set, the body holds credentials, so a fixed marker is logged
                // instead of the body.
                _logger.Trace("ApiHelper|" + Session.UserName + "|" + (isToken ? "[credentials hidden]" : strRequestBody) + "^");
                _logger.Trace("ApiHelper|" + Session.UserName + "|^");

                HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(url);
                httpWebRequest.Method = method;
                httpWebRequest.Accept = "*/*";
                httpWebRequest.ContentType = "application/json";
                httpWebRequest.UserAgent = "ElmerenTallyConnector";
                // Token requests are what obtain the token, so they carry no bearer, username or
                // device headers.
                if (!isToken)
                {
                    httpWebRequest.Headers["Authorization"] = "Bearer " + Common.Session.Token;
                    httpWebRequest.Headers["username"] = Session.UserName;
                    httpWebRequest.Headers["device"] = "tally";
                }

                // UTF-8, as on the login path, so that non-ASCII characters in the JSON arrive
                // as they are.
                byte[] bytes = Encoding.UTF8.GetBytes(strRequestBody);
                // Set before the stream is opened. For an empty body this is 0 and the GET branch
                // below writes nothing.
                httpWebRequest.ContentLength = bytes.Length;

                // HttpWebRequest normally refuses a body on GET. A private framework flag is
                // switched through reflection to allow it. If that flag is renamed or removed in
                // the framework, GetProperty or GetField returns null and the call throws, which
                // lands in the generic catch. A GET without a body sends none.
                if (method == RequestType.GET.ToString() && bytes.Length > 0)
                {
                    object objMethod = httpWebRequest.GetType().GetProperty("CurrentMethod",
                        BindingFlags.Instance | BindingFlags.NonPublic).GetValue(httpWebRequest);
                    objMethod.GetType().GetField("ContentBodyNotAllowed",
                    BindingFlags.Instance | BindingFlags.NonPublic).SetValue(objMethod, false);

                    using (Stream dataStream = httpWebRequest.GetRequestStream())
                    {
                        dataStream.Write(bytes, 0, bytes.Length);
                        dataStream.Close();
                    }
                }
                else if (method != RequestType.GET.ToString())
                {
                    using (Stream dataStream = httpWebRequest.GetRequestStream())
                    {
                        dataStream.Write(bytes, 0, bytes.Length);
                        dataStream.Close();
                    }
                }

                // Stamped just before sending, so the recorded time is the send time and not the
                // time the caller created the record.
                _apiCall.TimeStamp = DateTime.Now;
                _apiCall.Url = url;
                _apiCall.Request = strRequestBody;

                // HttpWebRequest throws WebException for 4xx and 5xx statuses, so only success
                // statuses get past this line.
                httpWebResponse = (HttpWebResponse)httpWebRequest.GetResponse();

                // Stores the enum name, not the number: a 200 reply records OK and a 201 records
                // Created.
                _apiCall.ResponseCode = httpWebResponse.StatusCode.ToString();
                apiResponse.ResponseCode = httpWebResponse.StatusCode.ToString();
                apiResponse.Timestamp = _apiCall.TimeStamp;

                if (httpWebResponse == null)
                {
                    _logger.Error("ApiHelper|" + Session.UserName + "|Response is null ....returning^");
                    _logger.Error("ApiHelper|" + Session.UserName + "|^");
                    _alertLog.Error("ApiHelper|" + Session.UserName + "|Response is null ....returning^");
                    _alertLog.Error("ApiHelper|" + Session.UserName + "|^");

                    return null;
                }

                // The whole body is read as one trimmed string, so GetToken can test it for
                // emptiness directly.
                var response = new StreamReader(httpWebResponse.GetResponseStream()).ReadToEnd().Trim();
                httpWebResponse.Close();
                _logger.Debug("ApiHelper|" + Session.UserName + "|Response received - " + (isToken ? "[credentials hidden]" : response) + "^");
                apiResponse.Response = response;
                _apiCall.Response = response;
                apiResponse.ExceptionMessage = "";

            }
            catch (WebException webex)
            {
                _logger.Fatal("ApiHelper|" + Session.UserName + "|" + webex + "^");
                _logger.Fatal("ApiHelper|" + Session.UserName + "|^");
                _alertLog.Fatal("ApiHelper|" + Session.UserName + "|" + webex + "^");
                _alertLog.Fatal("ApiHelper|" + Session.UserName + "|^");
                // Appends to whatever Response already held. A null Response simply becomes the
                // message.
                _apiCall.Response += webex.Message;
                _apiCall.ResponseCode = webex.Status.ToString();
                // Stores a WebExceptionStatus name, not an HTTP code: an error status gives
                // ProtocolError and an unreachable host gives values such as NameResolutionFailure
                // or ConnectFailure. The error reply's body is not read.
                apiResponse.ResponseCode = webex.Status.ToString();
                apiResponse.ExceptionMessage = webex.Message;
                apiResponse.Timestamp = _apiCall.TimeStamp;
                return apiResponse;
            }
            catch (Exception ex)
            {
                _logger.Fatal("ApiHelper|" + Session.UserName + "|" + ex + "^");
                _logger.Fatal("ApiHelper|" + Session.UserName + "|^");
                _alertLog.Fatal("ApiHelper|" + Session.UserName + "|" + ex + "^");
                _alertLog.Fatal("ApiHelper|" + Session.UserName + "|^");
                _apiCall.Response += ex.Message;
                _apiCall.ResponseCode = "0";
                // Code 0 marks a failure outside the web stack, such as serialization or the
                // reflection step on GET.
                apiResponse.ResponseCode = "0";
                apiResponse.ExceptionMessage = ex.Message;
                apiResponse.Timestamp = _apiCall.TimeStamp;
                return apiResponse;
            }
            finally
            {
                // Runs on every exit, including the early returns in both catch blocks, so the
                // record is written after each call made through here. A failed insert is only
                // logged and does not change the returned response.
                try
                {
                    using (UnitOfWork unitOfWork = new UnitOfWork(Session.ConnectionString, ConnectionType.SQLite))
                    {
                        unitOfWork.ApiCall.Add(_apiCall);
                        _logger.Info("ApiHelper|" + Session.UserName + "|" + _apiCall.Api + " - Api call saved in database^");
                        _logger.Info("ApiHelper|" + Session.UserName + "|^");
                    }
                }
                catch (Exception ex)
                {
                    _logger.Fatal("ApiHelper|" + Session.UserName + "|" + ex + "^");
                    _logger.Fatal("ApiHelper|" + Session.UserName + "|^");
                    _alertLog.Fatal("ApiHelper|" + Session.UserName + "|" + ex + "^");
                    _alertLog.Fatal("ApiHelper|" + Session.UserName + "|^");
                }
               
            }

            return apiResponse;
        }

        /// <summary>
        /// This is the same request as GetResponse, but it names the UTF-8 charset in its content
        /// type and writes no ApiCall record. It is used for the login and for log uploads.
        /// </summary>
        private static ApiResponse GetResponseForLoginAndLog(string method, object requestBody, string url, bool isToken = false)
        {
            ServicePointManager.Expect100Continue = true;
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            HttpWebResponse httpWebResponse = null;
            ApiResponse apiResponse = new ApiResponse();

            try
            {
                string strRequestBody = string.Empty;
                if (requestBody != null)
                {
                    strRequestBody = JsonConvert.SerializeObject(requestBody);
                }

                _logger.Trace("ApiHelper|" + Session.UserName + "|" + (isToken ? "[credentials hidden]" : strRequestBody) + "^");
                _logger.Trace("ApiHelper|" + Session.UserName + "|^");

                HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(url);
                httpWebRequest.Method = method;
                httpWebRequest.Accept = "*/*";
                httpWebRequest.ContentType = "application/json; charset=utf-8";
                httpWebRequest.UserAgent = "ElmerenTallyConnector";
                if (!isToken)
                {
                    httpWebRequest.Headers["Authorization"] = "Bearer " + Common.Session.Token;
                    httpWebRequest.Headers["username"] = Session.UserName;
                    httpWebRequest.Headers["device"] = "tally";
                }

                // Same UTF-8 bytes as GetResponse; only the content type differs by naming the
                // charset.
                byte[] bytes = Encoding.UTF8.GetBytes(strRequestBody);
                httpWebRequest.ContentLength = bytes.Length;

                // Unlike GetResponse, a GET here always goes through the reflection step and opens
                // the stream, even when the body is empty.
                if (method == RequestType.GET.ToString())
                {
                    object objMethod = httpWebRequest.GetType().GetProperty("CurrentMethod",
                        BindingFlags.Instance | BindingFlags.NonPublic).GetValue(httpWebRequest);
                    objMethod.GetType().GetField("ContentBodyNotAllowed",
                    BindingFlags.Instance | BindingFlags.NonPublic).SetValue(objMethod, false);

                    using (Stream dataStream = httpWebRequest.GetRequestStream())
                    {
                        dataStream.Write(bytes, 0, bytes.Length);
                        dataStream.Close();
                    }
                }
                else
                {
                    using (Stream dataStream = httpWebRequest.GetRequestStream())
                    {
                        dataStream.Write(bytes, 0, bytes.Length);
                        dataStream.Close();
                    }
                }

                httpWebResponse = (HttpWebResponse)httpWebRequest.GetResponse();

                apiResponse.ResponseCode = httpWebResponse.StatusCode.ToString();
                // Stamped after the reply arrives, not at send time.
                apiResponse.Timestamp = System.DateTime.Now;

                if (httpWebResponse == null)
                {
                    _logger.Error("ApiHelper|" + Session.UserName + "|Response is null ....returning^");
                    _logger.Error("ApiHelper|" + Session.UserName + "|^");
                    _alertLog.Error("ApiHelper|" + Session.UserName + "|Response is null ....returning^");
                    _alertLog.Error("ApiHelper|" + Session.UserName + "|^");

                    return null;
                }

                var response = new StreamReader(httpWebResponse.GetResponseStream()).ReadToEnd().Trim();
                httpWebResponse.Close();
                _logger.Debug("ApiHelper|" + Session.UserName + "|Response received - " + (isToken ? "[credentials hidden]" : response) + "^");
                apiResponse.Response = response;
                apiResponse.ExceptionMessage = "";

            }
            catch (WebException webex)
            {
                _logger.Fatal("ApiHelper|" + Session.UserName + "|" + webex + "^");
                _logger.Fatal("ApiHelper|" + Session.UserName + "|^");
                _alertLog.Fatal("ApiHelper|" + Session.UserName + "|" + webex + "^");
                _alertLog.Fatal("ApiHelper|" + Session.UserName + "|^");             
                // Uses the same mapping as GetResponse: the WebExceptionStatus name here, and 0
                // for other exceptions below. There is no finally block, so nothing is saved to
                // the database on any outcome.
                apiResponse.ResponseCode = webex.Status.ToString();
                apiResponse.ExceptionMessage = webex.Message;
                apiResponse.Timestamp = System.DateTime.Now;
                return apiResponse;
            }
            catch (Exception ex)
            {
                _logger.Fatal("ApiHelper|" + Session.UserName + "|" + ex + "^");
                _logger.Fatal("ApiHelper|" + Session.UserName + "|^");
                _alertLog.Fatal("ApiHelper|" + Session.UserName + "|" + ex + "^");
                _alertLog.Fatal("ApiHelper|" + Session.UserName + "|^");
                apiResponse.ResponseCode = "0";
                apiResponse.ExceptionMessage = ex.Message;
                apiResponse.Timestamp = System.DateTime.Now;
                return apiResponse;
            }

            return apiResponse;
        }

        /// <summary>
        /// Reads ProductName under the Wow6432Node path of HKEY_LOCAL_MACHINE. If the key or the
        /// value is missing, the null dereference throws and the exception message itself is
        /// returned as the model, so GetToken sends that text as device_model.
        /// </summary>
        private static string GetWindowsVersion()
        {
            string model;
            try
            {
                string s = @"SOFTWARE\Wow6432Node\Microsoft\Windows NT\CurrentVersion";
                var key = Registry.LocalMachine.OpenSubKey(@s);
                string subVersion = key.GetValue("ProductName").ToString();
                if (subVersion == null)
                    subVersion = "";
                model = subVersion;
            }
            catch (Exception ex)
            {
                // Logged at Info level only. The caller gets an ordinary string and sees no error.
                _logger.Info(ex);
                _logger.Info("");
                _alertLog.Info(ex);
                _alertLog.Info("");
                model = ex.Message;
            }

            return model;
        }

        /// <summary>
        /// Posts the tracking record without auth headers, logging or an ApiCall record. Every
        /// exception is swallowed, so nothing reaches GetToken.
        /// </summary>
        private static void SetLoginForTracking(string method, object requestBody, string url)
        {
            ServicePointManager.Expect100Continue = true;
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            HttpWebResponse httpWebResponse = null;
            ApiResponse apiResponse = new ApiResponse();
            try
            {
                string strRequestBody = string.Empty;
                if (requestBody != null)
                {
                    strRequestBody = JsonConvert.SerializeObject(requestBody);
                }

                HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(url);
                httpWebRequest.Method = method;
                httpWebRequest.Accept = "*/*";
                httpWebRequest.ContentType = "application/json";
                httpWebRequest.UserAgent = "ElmerenTallyConnector";

                // ASCII here, unlike the other two senders, so any non-ASCII character in the body
                // is sent as a question mark.
                byte[] bytes = Encoding.ASCII.GetBytes(strRequestBody);
                httpWebRequest.ContentLength = bytes.Length;

                if (method == RequestType.GET.ToString())
                {
                    object objMethod = httpWebRequest.GetType().GetProperty("CurrentMethod",
                        BindingFlags.Instance | BindingFlags.NonPublic).GetValue(httpWebRequest);
                    objMethod.GetType().GetField("ContentBodyNotAllowed",
                    BindingFlags.Instance | BindingFlags.NonPublic).SetValue(objMethod, false);

                    using (Stream dataStream = httpWebRequest.GetRequestStream())
                    {
                        dataStream.Write(bytes, 0, bytes.Length);
                        dataStream.Close();
                    }
                }
                else
                {
                    using (Stream dataStream = httpWebRequest.GetRequestStream())
                    {
                        dataStream.Write(bytes, 0, bytes.Length);
                        dataStream.Close();
                    }
                }

                httpWebResponse = (HttpWebResponse)httpWebRequest.GetResponse();

                if (httpWebResponse == null)
                    return;

                // The reply is read and then discarded; only completion of the request matters.
                var response = new StreamReader(httpWebResponse.GetResponseStream()).ReadToEnd().Trim();
                httpWebResponse.Close();

            }
            catch (WebException)
            {

            }
            catch (Exception)
            {

            }
        }

        #endregion

    }
}
