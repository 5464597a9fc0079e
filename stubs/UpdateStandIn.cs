// STAND-IN for the update server (not the real one): serves the update feed and the update package on 127.0.0.1.
//   GET /feed.xml    -> <update><version>V</version><url>http://127.0.0.1:PORT/package.zip</url></update>
//                       V is read from ApplicationVersionNumber.txt inside the zip served, so the feed follows the package.
//   GET /package.zip -> the zip itself (the updater 001 downloads it from its first argument).
// The zip is a build product (stubs/make-package.sh writes it): <STANDIN_PACKAGE_DIR or dataDir/update>/package.zip.
// No zip -> 404 for both. Anything else -> 404. Plain http only; the zip is read anew on every request.
using System;
using System.IO;
using System.IO.Compression;
using System.Security;
using System.Text;

namespace StandIns
{
    public static class UpdateStandIn
    {
        public const string VersionEntry = "ApplicationVersionNumber.txt";

        public static string PackagePath { get; private set; }

        public static void Start(int port, string dataDir)
        {
            string dir = Environment.GetEnvironmentVariable("STANDIN_PACKAGE_DIR");
            if (string.IsNullOrEmpty(dir)) dir = Path.Combine(dataDir, "update");
            PackagePath = Path.Combine(dir, "package.zip");

            Program.Listen(port, context =>
            {
                string path = context.Request.Url.AbsolutePath;
                bool get = context.Request.HttpMethod == "GET";
                if (get && path == "/package.zip" && File.Exists(PackagePath))
                {
                    Program.Reply(context, 200, "application/zip", File.ReadAllBytes(PackagePath));
                }
                else if (get && path == "/feed.xml" && File.Exists(PackagePath))
                {
                    string version = ReadVersion(PackagePath);
                    if (version == null) { NotFound(context, "package.zip holds no " + VersionEntry); return; }
                    string xml = "<update><version>" + SecurityElement.Escape(version) + "</version>"
                               + "<url>http://127.0.0.1:" + port + "/package.zip</url></update>";
                    Program.Reply(context, 200, "application/xml; charset=utf-8", Encoding.UTF8.GetBytes(xml));
                }
                else
                {
                    NotFound(context, "not found");
                }
            });
        }

        /// <summary>The trimmed text of ApplicationVersionNumber.txt at the root of the zip, or null.</summary>
        public static string ReadVersion(string zipPath)
        {
            using (var zip = ZipFile.OpenRead(zipPath))
            {
                var entry = zip.GetEntry(VersionEntry);
                if (entry == null) return null;
                using (var reader = new StreamReader(entry.Open(), Encoding.UTF8)) // drops a BOM if present
                    return reader.ReadToEnd().Trim();
            }
        }

        private static void NotFound(System.Net.HttpListenerContext context, string message) =>
            Program.Reply(context, 404, "text/plain; charset=utf-8", Encoding.UTF8.GetBytes(message));
    }
}
