/*
 * Checks a user's credentials by posting a JSON login body to a given URL and reporting whether
 * the JSON reply says it succeeded. GetToken builds the body from the user name, password, a fixed
 * device label, the OS name and edition and the application version. It records the request time
 * in the shared static _apiCall and then hands the body to GetResponse. GetResponse sends the POST
 * over TLS 1.2 and wraps the status, the reply text or the exception message in an ApiResponse, so
 * no exception reaches GetToken's caller. _apiCall and _windowsModel are static and are replaced
 * on each GetToken call, and GetResponse's catch blocks write into whatever _apiCall is current.
 */
using GarveNex.Config;
using GarveNex.DAL;
using DraroTra.API;
using DraroTra.Common;
using DraroTra.Utils;
using static DraroTra.Utils.Enum;
using PriroLio.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NLog;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;

namespace GarveNex.Utils
{
    #region ConnectionCheckHelper

    public class ConnectionCheckHelper
    {
        #region Variable Declaration
        
        private static Logger _logger = LogManager.GetLogger("ApiLog");
        private static string _windowsModel = string.Empty;
        private static ApiCall _apiCall;

        #endregion

        #region Methods
        
        /// <summary>
        /// Returns true only when the reply is non-blank, parses as JSON and its "success" value
        /// converts to true. Every other outcome returns false, including a network failure
        /// reported by GetResponse, a non-JSON reply, or any exception caught at the bottom.
        /// </summary>
        public static bool GetToken(string userName, string password, string url)
        {
            try
            {
                #region Get device information
                // Kept in its own try so that a failure reading the OS details does not stop the
                // login; the request is still sent, with the device model set to "ERROR".
                try
                {
                    _windowsModel = OSInfo.Name + " - " + OSInfo.Edition;
                }
                catch (Exception ex)
                {
                    _windowsModel = "ERROR";
                    _logger.Fatal("Exception at reading windows version");
                    _logger.Fatal("");
                    _logger.Fatal(ex);
                    _logger.Fatal("");
                }
                #endregion

                #region set values to dynamic object

                _logger.Info("Generating dynamic objects for passing the values to Api");
                _logger.Info("");

                // ExpandoObject property names become the JSON keys exactly as written (username,
                // password, device, device_model, ver) when GetResponse serializes the object.
                dynamic jsonBody = new ExpandoObject();

                jsonBody.username = userName;
                _logger.Info("User name is : " + userName);
                _logger.Info("");
                
                jsonBody.password = password;
                jsonBody.device = "tally";
                
                jsonBody.device_model = _windowsModel;
                _logger.Info("Device model : " + _windowsModel);
                _logger.Info("");
                
                jsonBody.ver = Session.VersionNo;
                _logger.Info("Application version number : " + Session.VersionNo);
                _logger.Info("");

                #endregion

                #region set api call details

                // Must be created before GetResponse runs, because GetResponse's catch blocks
                // append to _apiCall.Response and set _apiCall.ResponseCode.
                _apiCall = new ApiCall();
                _apiCall.TimeStamp = DateTime.Now;
                _logger.Info("Request time : " + _apiCall.TimeStamp.ToString());
                _logger.Info("");

                _apiCall.Api = "Token";
                _logger.Info("Request type : " + _apiCall.Api);
                _logger.Info("");

                #endregion

                _logger.Info("Starting GetResponse method to get the response from the API");
                _logger.Info("");
                
                // isToken true makes GetResponse log "[hidden]" in place of the request body and
                // the reply, so the password in the body is not written to the log.
                ApiResponse apiResponse = GetResponse(RequestType.POST.ToString(), jsonBody, url, true);

                _logger.Info("GetResponse method has completed");
                _logger.Info("");

                apiResponse.Timestamp = _apiCall.TimeStamp;

                // After any caught failure GetResponse leaves Response unset, so this check turns
                // network errors into false. IsNullOrWhiteSpace alone would also cover the null
                // and empty cases.
                if (string.IsNullOrEmpty(apiResponse.Response) || string.IsNullOrWhiteSpace(apiResponse.Response))
                {
                    _logger.Info("ApiResponse is null.Returing false");
                    _logger.Info("");
                    return false;
                }

                #region Read JSON object
                _logger.Info("Reading JSON objects from the api response");
                _logger.Info("");
                // Throws on a reply that is not valid JSON; the outer catch then returns false.
                JObject response = JObject.Parse(apiResponse.Response);
                #endregion

                if (response != null)
                {
                    // A missing "success" key gives a null token, which Convert.ToBoolean turns
                    // into false.
                    if (Convert.ToBoolean(response["success"]) == true)
                    {
                        // If "success" is true but the "token" key is absent, ToString on the null
                        // token throws and the outer catch returns false.
                        string token = response["token"].ToString().Trim();

                        _logger.Info("Token found returning true");
                        _logger.Info("");
                        return true;
                    }
                    else
                    {
                        _logger.Info("Token not found returning false");
                        _logger.Info("");
                        return false;
                    }
                }
                _logger.Info("Returing false");
                _logger.Info("");
                return false;
            }
            catch (Exception ex)
            {
                _logger.Fatal("There is an exception in GetToken method");
                _logger.Fatal("");
                _logger.Fatal("The exception is : " + ex.Message);
                _logger.Fatal("");
                _logger.Fatal("The exception source : " + ex.Source);
                _logger.Fatal("");
                _logger.Fatal("The exception data : " + ex.Data?.ToString());
                _logger.Fatal("");
                _logger.Fatal("The inner exception of the web exception is : " + ex.InnerException?.ToString());
                _logger.Fatal("");
                _logger.Fatal("Stack Trace : " + ex.StackTrace);
                _logger.Fatal("");

                _logger.Fatal("Returning false");
                _logger.Fatal("");
                return false;
            }
        }
        
        #region GetResponse
        /// <summary>
        /// Sends one request and never throws outward. On success, Response holds the trimmed reply
        /// body and ExceptionMessage is "". A WebException sets ResponseCode to its
        /// WebExceptionStatus name, and any other exception sets ResponseCode to "0". In both
        /// failure cases Response stays unset.
        /// </summary>
        private static ApiResponse GetResponse(string method, object requestBody, string url, bool isToken = false)
        {
            _logger.Info("GetResponse method has started");
            _logger.Info("");

            _logger.Info("Method is : " + method);
            _logger.Info("");

            _logger.Info("Base Url : " + url);
            _logger.Info("");

            _logger.Info("Token Status : " + isToken.ToString());
            _logger.Info("");

            // These ServicePointManager settings are process-wide, so they also apply to every
            // later HttpWebRequest in the process. Setting SecurityProtocol replaces any protocols
            // chosen earlier with TLS 1.2 alone.
            ServicePointManager.Expect100Continue = true;
            _logger.Info("ServicePointManager.Expect100Continue = true");
            _logger.Info("");
            
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            _logger.Info("Security Protocol is : TLS1.2");
            _logger.Info("");

            HttpWebResponse httpResponse = null;
            ApiResponse apiResponse = new ApiResponse();

            try
            {
                #region Serialize requestBody

                String jsonBody = String.Empty;
                // With a null body the request is sent with an empty string and a ContentLength of
                // 0.
                if (requestBody != null)
                {
                    // Indented formatting adds whitespace and line breaks; these are counted in
                    // the byte length below, so the length still matches what is written.
                    jsonBody = JsonConvert.SerializeObject(requestBody, Newtonsoft.Json.Formatting.Indented);
                }
                _logger.Info("Serialize jSON body : " + (isToken ? "[hidden]" : jsonBody));
                _logger.Info("");

                #endregion

                #region Prepare Web Request
                _logger.Info("Creating HttpWebRequest");
                _logger.Info("");
                
                // The as-cast yields null for a URL whose scheme is not http or https. Setting
                // Method on that null then throws, and the general catch reports ResponseCode "0".
                // A malformed URL throws inside Create and takes the same path.
                HttpWebRequest request = WebRequest.Create(url) as HttpWebRequest;
                _logger.Info("WebRequest has created");
                _logger.Info("");

                request.Method = method;
                _logger.Info("WebRequest Method is : " + method);
                _logger.Info("");

                request.Accept = "*/*";
                _logger.Info("WebRequest AcceptType : " + request.Accept);
                _logger.Info("");

                request.ContentType = "application/json";
                _logger.Info("WebRequest ContentType : " + request.ContentType);
                _logger.Info("");

                request.UserAgent = "ElmerenTallyConnector";
                _logger.Info("WebRequest UserAgent : " + request.UserAgent);
                _logger.Info("");

                _logger.Info("Converting JSON-body into byte array");
                _logger.Info("");
                // UTF-8, so a user name or password outside ASCII is sent as it is. The byte count
                // gives ContentLength, so both must use the same encoding.
                byte[] JsonBytes = Encoding.UTF8.GetBytes(jsonBody);
                // Logs only the array's type name, not its contents.
                _logger.Info("Converted byte array : " + JsonBytes?.ToString());
                _logger.Info("");

                // ContentLength has to be set before GetRequestStream and must equal the number of
                // bytes written, or the write fails.
                request.ContentLength = JsonBytes.Length;
                _logger.Info("WebRequest ContentLength: "+ request.ContentLength.ToString());
                _logger.Info("");
                #endregion

                #region Get the stream request from the web request
                _logger.Info("Getting the stream request from the web request property");
                _logger.Info("");
                // Opening the request stream makes the connection, so DNS, connection and TLS
                // failures surface here as a WebException.
                using (Stream requestStream = request.GetRequestStream())
                {
                    _logger.Info("Writing the byte array to the web request");
                    _logger.Info("");
                    requestStream.Write(JsonBytes, 0, JsonBytes.Length);
                    _logger.Info("Operation completed");
                    _logger.Info("");
                    requestStream.Close();
                }
                #endregion

                #region Get API Response
                _logger.Info("Getting response from the HttpWebResponse");
                _logger.Info("");
                // HttpWebRequest throws a WebException for 4xx and 5xx statuses, so only success
                // statuses reach the next line, and error bodies are never read.
                httpResponse = (HttpWebResponse)request.GetResponse();
                // Stores the enum name, for example "OK", not the numeric code.
                apiResponse.ResponseCode = httpResponse.StatusCode.ToString();
                _logger.Info("Response status code : " + httpResponse.StatusCode.ToString());
                _logger.Info("");

                if (httpResponse == null)
                {
                    _logger.Info("Response is null. Returning as null object");
                    _logger.Info("");
                    return null;
                }
                _logger.Info("Response is not null");
                _logger.Info("");

                _logger.Info("Reading the response stream");
                _logger.Info("");
                string response;
                using (var reader = new StreamReader(httpResponse.GetResponseStream()))
                {
                    response = reader.ReadToEnd().Trim();
                }
                _logger.Info("Response content : " + (isToken ? "[hidden]" : response));
                _logger.Info("");
                apiResponse.Response = response;
                apiResponse.ExceptionMessage = "";
                #endregion
            }
            #region Catching web exceptions
            catch (WebException webException)
            {
                _logger.Fatal("There is an web exception in GetReponse method");
                _logger.Fatal("");
                _logger.Fatal("The exception is : " + webException.Message);
                _logger.Fatal("");
                _logger.Fatal("The exception status is : " + webException.Status.ToString());
                _logger.Fatal("");

                _logger.Fatal("The exception source : " + webException.Source);
                _logger.Fatal("");
                _logger.Fatal("The exception response : " + webException.Response?.ToString());
                _logger.Fatal("");
                _logger.Fatal("The exception data : " + webException.Data?.ToString());
                _logger.Fatal("");
                _logger.Fatal("The inner exception of the web exception is : " + webException.InnerException?.ToString());
                _logger.Fatal("");
                // Closes the error response, when there is one, so its connection is released.
                webException.Response?.Close();

                _apiCall.Response += webException.Message;
                _apiCall.ResponseCode = webException.Status.ToString();

                // The status name, for example "ProtocolError" for an HTTP error status or
                // "NameResolutionFailure" for an unknown host.
                apiResponse.ResponseCode = webException.Status.ToString();
                apiResponse.ExceptionMessage = webException.Message;
                apiResponse.Timestamp = _apiCall.TimeStamp;
                return apiResponse;
            }
            #endregion

            #region catching general exceptions
            catch (Exception ex)
            {
                _logger.Fatal("There is an exception in GetReponse method");
                _logger.Fatal("");
                _logger.Fatal("The exception is : " + ex.Message);
                _logger.Fatal("");
                _logger.Fatal("The exception source : " + ex.Source);
                _logger.Fatal("");
                _logger.Fatal("The exception data : " + ex.Data?.ToString());
                _logger.Fatal("");
                _logger.Fatal("The inner exception of the web exception is : " + ex.InnerException?.ToString());
                _logger.Fatal("");
                _logger.Fatal("Stack Trace : " + ex.StackTrace);
                _logger.Fatal("");

                _apiCall.Response += ex.Message;
                // "0" marks failures that did not come from the web stack, so callers can tell
                // them apart from WebExceptionStatus names.
                _apiCall.ResponseCode = "0";

                apiResponse.ResponseCode = "0";
                apiResponse.ExceptionMessage = ex.Message;
                apiResponse.Timestamp = _apiCall.TimeStamp;
                return apiResponse;
            }
            #endregion
            finally
            {
                // Runs on every path, including the returns inside the catch blocks, so a received
                // response is always closed.
                httpResponse?.Close();
            }

            return apiResponse;
        }
        #endregion

        #endregion
    }
    #endregion
}
