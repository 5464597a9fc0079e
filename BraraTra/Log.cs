/*
 * Writes one timestamped, tab-separated line per message, to the console when Global.ConsoleLog is
 * set, otherwise appended to TallyImportLog.txt in the working directory.
 */
using System;
using System.IO;

namespace BraraTra
{
    class Log
    {
        public static void WriteLog(string message)
        {
            if (Global.ConsoleLog)
            {
                Console.WriteLine(DateTime.Now.ToString("dd-MM-yyyy hh:mm:ss") + "\t" + message);
                return;
            }
            using (var log = new StreamWriter("TallyImportLog.txt", true))
            {
                log.WriteLine(DateTime.Now.ToString("dd-MM-yyyy hh:mm:ss") + "\t" + message);
            }
        }
    }
}
