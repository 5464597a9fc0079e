/*
 * Holds a response code, response text, exception message and timestamp as settable properties.
 */
namespace DraroTra.API
{
    using System;




    public class ApiResponse
    {
        public string ResponseCode { get; set; }
        public string Response { get; set; }

        public string ExceptionMessage { get; set; }

        public DateTime Timestamp { get; set; }
    }


}
