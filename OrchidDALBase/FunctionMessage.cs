/*
 * Holds a message number and text, its MessageType and an attached object.
 */
namespace OrchidDALBase
{
    public class FunctionMessage
    {
        public string MessageNo { get; set; }
        public string Message { get; set; }
        public MessageType MessageType { get; set; }
        public object TypeOfObject { get; set; }
    }
}
