/*
 * Carries the posting outcome for one order: the ids, a success flag and a message.
 */
namespace DraroTra.API
{
    public class customerOrderPost
    {
        public string elmerenOrderId { get; set; }
        public string companyId { get; set; }
        public bool isPosted { get; set; }
        public string message { get; set; }
    }
}
