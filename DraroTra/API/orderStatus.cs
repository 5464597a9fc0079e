/*
 * Pairs an order id with its status, both as strings.
 */
namespace DraroTra.API
{
    public class orderStatus
    {
        public string elmerenOrderId { get; set; }
        public string status { get; set; }
    }
}
