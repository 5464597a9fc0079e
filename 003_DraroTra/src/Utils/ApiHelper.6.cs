using System;
using Newtonsoft.Json;
using NLog;
using DraroTra.API;
using DraroTra.Enum;
using DraroTra.Helpers;
using System.Security.Cryptography;
using DraroTra.Common;
using System.Dynamic;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using System.Net.Http.Headers;
using DraroTra.Dtos.Mapping;
using DraroTra.Dtos.TallyProducts;

namespace DraroTra.Utils
{
    public partial class ApiHelper
    {
        /// <summary>
        /// Returns true only when the log service answers "Accepted"; any other response code or
        /// any exception yields false, so callers never see an exception from here.
        /// </summary>
        public static bool PostManualSyncStausToNewRelic(ManualSyncStatusEventArg manualSyncStatusEventArg)
        {
            try
            {
                dynamic data = new ExpandoObject();
                data.timeStamp = manualSyncStatusEventArg.TimeStamp;
                data.sourceOfLog = "ManualSync";
                data.typeOfLog = "ALERTS";
                data.userName = Session.UserName;
                data.companyName = manualSyncStatusEventArg.CompanyName;
                data.processName = manualSyncStatusEventArg.ProcessName;
                data.successStatus = manualSyncStatusEventArg.SuccessStatus;
                data.message = manualSyncStatusEventArg.Message;
                // Null fields are replaced with empty strings before posting.
                data = Helpers.ReplaceNullsWithEmptyString(data);

                ApiResponse result = RestUtility.PostData(data,
                    "https://log-api.newrelic.com/log/v1?Api-Key=<NEW_RELIC_API_KEY>",
                    Enum.RequestType.Logs, true, true);
                // The comparison is an exact string match, so any other success code such as "OK"
                // is treated as a failure and logged.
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
                // Failures go to both the general and the alert logger, each as a full entry plus
                // a bare closing entry ending in "^".
                _logger.Fatal("ApiHelper|" + Session.UserName + "|" + e + "^");
                _logger.Fatal("ApiHelper|" + Session.UserName + "|^");
                _alertLog.Fatal("ApiHelper|" + Session.UserName + "|" + e + "^");
                _alertLog.Fatal("ApiHelper|" + Session.UserName + "|^");
                return false;
            }
        }
    }
}
