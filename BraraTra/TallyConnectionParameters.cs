/*
 * Holds the server host and port as settable static strings and builds the HTTP address from them;
 * reading the address writes a default into any property that is null or empty.
 */
namespace BraraTra
{
    static class TallyConnectionParameters
    {
        public static string soapTallyIP { get; set; }

        public static string soapTallyPort { get; set; }

        public static string tallyHTTPConnectionString
        {
            get
            {
                if (soapTallyIP == null || soapTallyIP == "")
                {
                    soapTallyIP = "localhost";
                }

                if (soapTallyPort == null || soapTallyPort == "")
                {
                    soapTallyPort =  "9000";
                }

                return "http://" + soapTallyIP + ":" + soapTallyPort;
            }
        }
    }
}
