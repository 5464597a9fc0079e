/*
 * Event data with settable properties for a timestamp, company, process name, success status and
 * message.
 */
using System;

namespace DraroTra.Helpers
{
    public class ManualSyncStatusEventArg : EventArgs
    {
        public DateTime TimeStamp { get; set; }
        public string CompanyName { get; set; }
        public string ProcessName { get; set; }
        /// <summary>
        /// Holds free text rather than a boolean.
        /// </summary>
        public string SuccessStatus { get; set; }
        public string Message { get; set; }
    }
}
