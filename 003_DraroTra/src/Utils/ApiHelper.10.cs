using DraroTra.Common;
using DraroTra.Helpers;
using PriroLio.Models;
using PriroLio.UnitOfWork;
using NLog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace DraroTra.Utils
{
    public partial class ApiHelper
    {        
        /// <summary>
        /// Collects field names for the whole process, since it is static and shared by every
        /// ApiHelper instance.
        /// </summary>
        private static List<string> _missingfields = new List<string>();

        private static Logger _logger = LogManager.GetLogger("ApiLog");
        private static Logger _appLogger = LogManager.GetLogger("AppLog");
        public string _companyName = string.Empty;
        private string _logMessage = string.Empty;
        private string _functionality = "ApiHelper";
        /// <summary>
        /// Static error tally shared by all instances. Only the ApiErrorForOthers branch raises it,
        /// and nothing shown here resets it.
        /// </summary>
        private static int _errorCount = 0;
        private static Logger _alertLog = LogManager.GetLogger("AlertLog");
        private static Logger _outstanindgsLogger = LogManager.GetLogger("OutstandingLog");
        private static Logger _skuLogger = LogManager.GetLogger("SKULog");
        private static Logger _salesInvoiceLogger = LogManager.GetLogger("SalesInvoiceLog");
        private static Logger _salesOrderLogger = LogManager.GetLogger("SalesOrderLog");
        private static Logger _stockLogger = LogManager.GetLogger("StockLog");

        /// <summary>
        /// States written into the ledger columns of a SyncStatus row. The integer values are
        /// fixed, so keep them when adding members.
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
        /// Writes the status text for one stage into the row and queues an update. A null
        /// syncStatus does nothing. Saving is left to the caller's unit of work.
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
                        // Counted before the text is built, so the first error reads as 1 with the
                        // singular wording.
                        _errorCount++;
                        syncStatus.LedgerValue = TextMessageHelper.TallyDataPostWithError;
                        // With three errors the text becomes "3" followed by PluralErrorText.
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
                // Reports the shared count without raising it, so sales-order errors show whatever
                // the other path has tallied.
                case SyncStatusCondition.ApiErrorForSalesOrder:
                    if (syncStatus != null)
                    {
                        syncStatus.LedgerValue = TextMessageHelper.ApiSyncToDbWithError;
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
        /// Upsert on one settings row. A null row is created with the key, and an existing row is
        /// overwritten with the key passed in.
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
        /// Updates only the first row whose StatusType matches. An empty list or no match leaves
        /// the database unchanged.
        /// </summary>
        private static void SaveDayStatusValueInDatabase(UnitOfWork uow, IEnumerable<DayStatus> dayStatuses, string statusType, string message)
        {
            if (dayStatuses.Count() > 0)
            {
                var dayStatus = dayStatuses.Where(x => x.StatusType == statusType).FirstOrDefault();
                if (dayStatus != null)
                {
                    // A failure message is recorded only while the day's message is still empty,
                    // so the first failure of the day stays. A success always overwrites it.
                    if (message.Contains("Failed") || message.Contains("Not Configured"))
                    {
                        if (string.IsNullOrEmpty(dayStatus.Message))
                        {
                            dayStatus.Message = message;
                            // SuccessCount is reset to 0 only when the failure is the first
                            // message of the day.
                            dayStatus.SuccessCount = 0;
                            uow.DayStatus.Update(dayStatus);
                        }
                    }
                    else
                    {
                        dayStatus.Message = message;
                        // Each success adds one. After two successes the count is 2, even if a
                        // failure came first.
                        dayStatus.SuccessCount += 1;
                        uow.DayStatus.Update(dayStatus);
                    }
                }
            }
        }

        /// <summary>
        /// Builds one status event and sends it to the hosted log service. It also raises
        /// OnStatusUpdated unless isOnlyNewrelic is true.
        /// </summary>
        private void SendStatusToDataGridViewAndNewRelic(string companyName, string processName, bool successStatus, string message, bool isOnlyNewrelic = false)
        {
            var updateStatusEventArg = new ManualSyncStatusEventArg
            {
                TimeStamp = DateTime.Now,
                CompanyName = companyName,
                ProcessName = processName,
                SuccessStatus = successStatus.ToString(),
                Message = message
            };

            // The catch only covers starting the task. An exception thrown inside the posting task
            // is not caught here.
            try
            {
                // Fire-and-forget, so the grid update below does not wait on the network.
                Task.Run(() => PostManualSyncStausToNewRelic(updateStatusEventArg));
            }
            catch (Exception ex)
            {
                _logger.Fatal(ex);
                _logger.Fatal("");
            }

            if (!isOnlyNewrelic)
            {
                // Raised on the calling thread after the post has been queued.
                OnStatusUpdated(updateStatusEventArg);
            }
        }

        /// <summary>
        /// Builds a live log entry tagged with the session user and posts it in the background
        /// without waiting.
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
