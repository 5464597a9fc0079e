/*
 * Status report of user, company, status type and message, with a timestamp held as a double.
 */
namespace DraroTra.API
{
    public class postTallyStatus
    {
        public string User { get; set; }
        public string CompanyName { get; set; }
        public string StatusType { get; set; }
        public string Message { get; set; }
        public double TimeStamp { get; set; }
    }
}
