// STAND-IN for the cloud sales API (the REST service behind Session.BaseUrl) — not the real service.
// Point the program at it with Session.BaseUrl = "http://127.0.0.1:9101/v1/". Data: <dataDir>/cloud/*.json.
//   POST /v1/login  {username,password,...} -> {"success":true,"token":".."} if users.json has that name and password,
//                   else {"success":false,...}. {username,token,...} with a token issued here to that user -> a new
//                   token (the old one stays valid). Tokens live in memory only.
//   Everything else under /v1/ needs "Authorization: Bearer <token issued here>", else 401.
//   POST /v1/tally/<items|customers|salesInvoice|customerOutstanding|stock|customerOrder|
//                   customerPaymentPostingConfirmation|customerPostedPayment|postOrderStatus|tallyStatus>
//                   JSON array (an object counts as one row) -> kept in memory per endpoint (Received) and answered
//                   {"status":"success","data":[{"<id>":"..","status":"success"}]}, one entry a row, the id copied from
//                   the row's field (IdFields); a row without that field gets "status":"fail", and a request none of
//                   whose rows was accepted is answered "status":"fail" (still HTTP 200). tallyStatus: "data":[].
//   /v1/tally/setting  POST with an object -> merged into the settings ("workflow" or "WORKFLOW" both land in WORKFLOW);
//                   GET, or POST with an empty body -> {"status":"success","data":{TALLY_IP,...,WORKFLOW:{..}}}.
//   POST /v1/tally/getCustomerOrder, /v1/tally/getCustomerPayment {"page":n,...} -> rows of orders.json / payments.json,
//                   pageSize a page (pages 0..pageCount-1), {"status":"success","pagination":{"pageCount":N,..},"data":[..]}.
//   GET /v1/_standin/received/<endpoint> (no token; not part of the real API) -> what that endpoint was sent so far.
// Every reply is HTTP 200 (the program accepts "OK" everywhere; only getCustomerOrder/Payment and setting also take
// "Created"), except 400 for a body that is not JSON, 401 without a valid token, 404/405 for an unknown path or method.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace StandIns
{
    public static class CloudApiStandIn
    {
        /// <summary>Per post endpoint: the field the reply names the row's id with, and the request field it comes from
        /// (as ApiHelper matches them back; null = the caller reads the HTTP status only).</summary>
        static readonly Dictionary<string, string[]> IdFields = new Dictionary<string, string[]>
        {
            { "items", new[] { "itemId", "itemId" } },
            { "customers", new[] { "customerId", "customerId" } },
            { "salesInvoice", new[] { "salesInvoiceId", "salesInvoiceId" } },
            { "customerOutstanding", new[] { "customerId", "customerId" } },
            { "stock", new[] { "itemId", "itemId" } },
            { "customerOrder", new[] { "orderId", "elmerenOrderId" } },
            { "customerPaymentPostingConfirmation", new[] { "elmerenPaymentId", "elmerenPaymentId" } },
            { "customerPostedPayment", new[] { "id", "elmerenPaymentId" } },
            { "postOrderStatus", new[] { "orderId", "elmerenOrderId" } },
            { "tallyStatus", null },
        };

        /// <summary>Rows each post endpoint was sent, in arrival order (lock Gate when reading).</summary>
        public static readonly Dictionary<string, JArray> Received = new Dictionary<string, JArray>();
        public static readonly object Gate = new object();

        static JArray _users;
        static JObject _settings, _orders, _payments;
        static readonly Dictionary<string, string> Tokens = new Dictionary<string, string>(); // token -> user name

        public static void Start(int port, string dataDir)
        {
            string dir = Path.Combine(dataDir, "cloud");
            _users = (JArray)Load(dir, "users.json")["users"];
            _settings = (JObject)Load(dir, "settings.json")["settings"];
            _orders = Load(dir, "orders.json");
            _payments = Load(dir, "payments.json");
            foreach (var name in IdFields.Keys) Received[name] = new JArray();
            Program.Listen(port, Handle);
        }

        static JObject Load(string dir, string file) => JObject.Parse(File.ReadAllText(Path.Combine(dir, file), Encoding.UTF8));

        static void Handle(HttpListenerContext context)
        {
            var request = context.Request;
            string path = request.Url.AbsolutePath;
            string body;
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8)) body = reader.ReadToEnd();

            if (!path.StartsWith("/v1/")) { Send(context, 404, Fail("no such path: " + path)); return; }
            string name = path.Substring(4).TrimEnd('/');

            JToken parsed = null;
            if (!string.IsNullOrWhiteSpace(body))
            {
                try { parsed = JToken.Parse(body); }
                catch (JsonException ex) { Send(context, 400, Fail("body is not JSON: " + ex.Message)); return; }
            }

            lock (Gate)
            {
                if (name == "login")
                {
                    if (request.HttpMethod != "POST") Send(context, 405, Fail("POST only"));
                    else Send(context, 200, Login(parsed as JObject));
                    return;
                }
                if (name.StartsWith("_standin/received/"))
                {
                    JArray rows;
                    if (Received.TryGetValue(name.Substring("_standin/received/".Length), out rows))
                        Send(context, 200, new JObject { ["status"] = "success", ["data"] = rows });
                    else Send(context, 404, Fail("no such endpoint"));
                    return;
                }

                string auth = request.Headers["Authorization"] ?? "";
                if (!auth.StartsWith("Bearer ") || !Tokens.ContainsKey(auth.Substring(7).Trim()))
                {
                    Send(context, 401, new JObject
                    {
                        ["status"] = "fail", ["code"] = "401 UNAUTHORIZED", ["messagetext"] = "Either token or request is invalid."
                    });
                    return;
                }

                if (!name.StartsWith("tally/")) { Send(context, 404, Fail("no such path: " + path)); return; }
                string endpoint = name.Substring(6);

                if (endpoint == "setting")
                {
                    if (request.HttpMethod == "POST" && parsed != null && parsed.Type != JTokenType.Null)
                    {
                        if (!(parsed is JObject)) { Send(context, 400, Fail("settings must be a JSON object")); return; }
                        SaveSettings((JObject)parsed);
                        Send(context, 200, new JObject { ["status"] = "success", ["message"] = "Settings saved", ["data"] = _settings.DeepClone() });
                    }
                    else if (request.HttpMethod == "POST" || request.HttpMethod == "GET")
                        Send(context, 200, new JObject { ["status"] = "success", ["data"] = _settings.DeepClone() });
                    else Send(context, 405, Fail("GET or POST only"));
                    return;
                }
                if (endpoint == "getCustomerOrder" || endpoint == "getCustomerPayment")
                {
                    Send(context, 200, Page(endpoint == "getCustomerOrder" ? _orders : _payments, parsed as JObject));
                    return;
                }
                if (!IdFields.ContainsKey(endpoint)) { Send(context, 404, Fail("no such endpoint: " + endpoint)); return; }
                if (request.HttpMethod != "POST") { Send(context, 405, Fail("POST only")); return; }
                Send(context, 200, Store(endpoint, parsed));
            }
        }

        static JObject Login(JObject body)
        {
            string user = (string)body?["username"] ?? "";
            string password = (string)body?["password"], oldToken = (string)body?["token"];
            bool ok;
            string refused;
            if (password != null)
            {
                ok = _users.Any(u => string.Equals((string)u["username"], user, StringComparison.OrdinalIgnoreCase)
                                     && (string)u["password"] == password);
                refused = "Invalid username or password";
            }
            else
            {
                string owner;
                ok = oldToken != null && Tokens.TryGetValue(oldToken, out owner)
                     && string.Equals(owner, user, StringComparison.OrdinalIgnoreCase);
                refused = "Invalid or expired token";
            }
            if (!ok) return new JObject { ["success"] = false, ["message"] = refused };

            var bytes = new byte[24];
            using (var rng = RandomNumberGenerator.Create()) rng.GetBytes(bytes);
            string token = Convert.ToBase64String(bytes).Replace('+', '-').Replace('/', '_');
            Tokens[token] = user;
            return new JObject { ["success"] = true, ["token"] = token };
        }

        static void SaveSettings(JObject posted)
        {
            foreach (var property in posted.Properties())
            {
                if (property.Name.Equals("WORKFLOW", StringComparison.OrdinalIgnoreCase) && property.Value is JObject)
                {
                    var workflow = _settings["WORKFLOW"] as JObject ?? new JObject();
                    foreach (var flag in ((JObject)property.Value).Properties()) workflow[flag.Name] = flag.Value.DeepClone();
                    _settings["WORKFLOW"] = workflow;
                }
                else _settings[property.Name] = property.Value.DeepClone();
            }
        }

        static JObject Page(JObject source, JObject body)
        {
            var rows = (JArray)source["rows"];
            int size = Math.Max(1, (int?)source["pageSize"] ?? 2);
            int page = Math.Max(0, (int?)body?["page"] ?? 0);
            int pageCount = (rows.Count + size - 1) / size;
            return new JObject
            {
                ["status"] = "success",
                ["pagination"] = new JObject { ["page"] = page, ["pageSize"] = size, ["pageCount"] = pageCount, ["totalCount"] = rows.Count },
                ["data"] = new JArray(rows.Skip(page * size).Take(size).Select(r => r.DeepClone())),
            };
        }

        static JObject Store(string endpoint, JToken parsed)
        {
            var rows = parsed is JArray ? (JArray)parsed : parsed is JObject ? new JArray(parsed) : new JArray();
            var results = new JArray();
            string[] fields = IdFields[endpoint];
            foreach (var row in rows)
            {
                Received[endpoint].Add(row.DeepClone());
                if (fields == null) continue;
                string id = row is JObject ? (string)row[fields[1]] : null;
                var result = new JObject { [fields[0]] = id ?? "", ["status"] = string.IsNullOrEmpty(id) ? "fail" : "success" };
                if (string.IsNullOrEmpty(id)) result["message"] = fields[1] + " is missing";
                results.Add(result);
            }
            // A request none of whose rows was accepted failed as a whole.
            bool none = results.Count > 0 && results.All(r => (string)r["status"] == "fail");
            return new JObject { ["status"] = none ? "fail" : "success", ["data"] = results };
        }

        static JObject Fail(string message) => new JObject { ["status"] = "fail", ["message"] = message };

        static void Send(HttpListenerContext context, int status, JObject reply) =>
            Program.Reply(context, status, "application/json; charset=utf-8", Encoding.UTF8.GetBytes(reply.ToString(Formatting.None)));
    }
}
