/*
 * Records an error in three places: the caller's logger at Error level, the shared alert log at
 * Fatal level, and an ErrorLog row written through a SQLite unit of work that uses
 * Session.ConnectionString. Each text line is prefixed with Session.UserName, so Session should be
 * filled in before the first call.
 */
using PriroLio.Models;
using PriroLio.UnitOfWork;
using NLog;
using System;
using System.Linq;

namespace DraroTra.Common
{
    public static class ErrorLogger
    {
        /// <summary>
        /// Shared by every call, so alert entries collect here whichever logger the caller passes.
        /// </summary>
        private static Logger _alertLog = LogManager.GetLogger("AlertLog");

        public static void LogError(Logger logger, string apiName, string message)
        {
            logger.Error("ErrorLogger|" + Session.UserName + "|" + message);
            logger.Error("ErrorLogger|" + Session.UserName + "|^");

            _alertLog.Fatal("ErrorLogger|" + Session.UserName + "|" + message);
            _alertLog.Fatal("ErrorLogger|" + Session.UserName + "|^");

            try
            {
                // Only the database copy is flattened, while the text logs above keep the raw
                // message. For example, "a\r\nb" becomes "a. b".
                if (message.Contains('\r') || message.Contains('\n'))
                {
                    message = message.Replace('\r', '.');
                    message = message.Replace('\n', ' ');
                }

                using (var unitOfWork = new UnitOfWork(Session.ConnectionString, OrchidDALBase.ConnectionType.SQLite))
                {
                    var errorLog = new ErrorLog();
                    errorLog.API = apiName;
                    errorLog.Message = message;
                    errorLog.TimeStamp = DateTime.Now;
                    unitOfWork.ErrorLog.Add(errorLog);
                }
            }
            catch (Exception ex)
            {
                // A failure while writing the row is reported only to the caller's logger, under
                // the ImportWorker prefix, and is not rethrown.
                logger.Fatal("ImportWorker|" + Session.UserName + "|^");
                logger.Fatal("ImportWorker|" + Session.UserName + "|Error on creating error log in database^");
                logger.Fatal("ImportWorker|" + Session.UserName + "|" + ex + "^");
            }
        }
    }
}
