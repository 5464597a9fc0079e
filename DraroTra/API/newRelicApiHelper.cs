/*
 * Shape of one log entry: timestamp, company id and name, log type and source, functionality, user
 * name and message text.
 */
using System;

namespace DraroTra.API
{
    public class newRelicApiHelper
    {
        public DateTime timeStamp { get; set; }
        public string companyId { get; set; }
        public string companyName { get; set; }
        public string typeOfLog { get; set; }
        public string sourceOfLog { get; set; }
        public string functionality { get; set; }
        public string userName { get; set; }
        public string message { get; set; }
    }
   
}
