/*
 * Kind of outcome stored in a FunctionMessage: exception helpers set Error, the success helper
 * sets Success.
 */
namespace OrchidDALBase
{
    public enum MessageType
    {
        Error,
        Warning,
        Information,
        Success
    }
}
