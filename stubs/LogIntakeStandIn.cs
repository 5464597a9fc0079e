// STAND-IN for the log intake (New Relic Log API, log-api.newrelic.com) — not the real server.
//   POST /log/v1 (any query string, e.g. ?Api-Key=...) with a UTF-8 JSON object or array -> 202, recorded:
//     in memory (Received, one compact JSON string per request; lock Received when reading it) and as one line
//     appended to <dataDir>/../logs-received.jsonl (outside the tracked data).
//   A body that is not a JSON object or array -> 400. Anything else -> 404.
using System.Collections.Generic;
using System.IO;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace StandIns
{
    public static class LogIntakeStandIn
    {
        public static readonly List<string> Received = new List<string>();

        public static string ReceivedFile { get; private set; }

        public static void Start(int port, string dataDir)
        {
            ReceivedFile = Path.GetFullPath(Path.Combine(dataDir, "..", "logs-received.jsonl"));

            Program.Listen(port, context =>
            {
                if (context.Request.HttpMethod != "POST" || context.Request.Url.AbsolutePath != "/log/v1")
                {
                    Program.Reply(context, 404, "text/plain; charset=utf-8", Encoding.UTF8.GetBytes("not found"));
                    return;
                }

                string body;
                using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                    body = reader.ReadToEnd();

                JToken json;
                try { json = JToken.Parse(body); } catch (JsonException) { json = null; }
                if (!(json is JObject) && !(json is JArray))
                {
                    Program.Reply(context, 400, "application/json", Encoding.UTF8.GetBytes("{\"error\":\"expected a JSON object or array\"}"));
                    return;
                }

                string line = json.ToString(Formatting.None);
                lock (Received)
                {
                    Received.Add(line);
                    File.AppendAllText(ReceivedFile, line + "\n", new UTF8Encoding(false));
                }
                Program.Reply(context, 202, "application/json", Encoding.UTF8.GetBytes("{\"requestId\":\"stand-in\"}"));
            });
        }
    }
}
