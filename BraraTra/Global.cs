/*
 * Holds process-wide logging switches that Log.WriteLog reads.
 */
namespace BraraTra
{
    class Global
    {
        public static bool ConsoleLog { get; set; }
        public static bool DetailedLog { get; set; }
    }
}
