// STAND-IN for Tally (TallyPrime's XML-over-HTTP server) — not the real program. It answers the requests the connector
// sends, from the made-up company data in <dataDir>/tally/*.xml (Tally's import format: each file's TALLYMESSAGEs belong
// to its SVCURRENTCOMPANY; a COMPANY element gives the company details; every company found is "open").
// Always POST; the body is UTF-16LE (header Unicode: YES, or a BOM, or zero high bytes) or else UTF-8; every reply is
// UTF-16LE XML. Values in requests are trimmed (the connector puts a newline after every '>'). Requests:
//   empty body                          -> <RESPONSE>TallyPrime Server is Running</RESPONSE>
//   TYPE Function, ID $$LicenseInfo,
//     PARAM IsEducationalMode           -> RESULT Yes, ALWAYS: this stand-in runs in education mode and nothing changes
//                                          that (a licence check stays in force; no stand-in passes it).
//   ID/REPORTNAME List of Accounts      -> the masters of SVCURRENTCOMPANY of AccountType (Ledgers, Groups, Currencies,
//                                          Godowns, Cost Categories, Cost Centres, Voucher Types, Stock Groups, Stock
//                                          Categories, Stock Items, Units) with ALTERID > SVALTERID, one TALLYMESSAGE each;
//                                          a ledger also gets PRIMARYGROUP (its top group, worked out from the groups).
//   TYPE Collection (Remote Collection) -> TYPE Company: the open companies; another master type: those with
//                                          $AlterID > n (the SYSTEM formula), only the NATIVEMETHOD fields ("*" = all;
//                                          a ledger keeps its PRIMARYGROUP),
//                                          under DATA/COLLECTION, each in a TALLYMESSAGE (as 005's loader looks for).
//   REPORTNAME CompanyInfo              -> <CMPDETAILS> of COMPANYNAME.
//   ID Ledger Wise Trial Balance        -> closing balance a ledger (opening + vouchers dated up to SVTODATE; orders,
//                                          optional and cancelled vouchers left out): DSPDISPNAME, DSPCLDRAMTA (debit,
//                                          negative), DSPCLCRAMTA (credit); zero balances left out.
//   REPORTNAME Cost Allocator Report    -> a row a cost-centre allocation of LEDGERNAME's entries between SVFROMDATE and
//                                          SVTODATE, matching CACategory1/CACostCentre1 when given (one allocation level:
//                                          CATEGORY2/COSTCENTRE2 are empty).
//   TALLYREQUEST Import (Data)          -> each TALLYMESSAGE's VOUCHER or master. A voucher naming a ledger, stock item,
//                                          godown or voucher type the company lacks, or a master whose PARENT/CATEGORY/
//                                          BASEUNITS is unknown, is refused: <LINEERROR>Ledger 'X' does not exist!</LINEERROR>.
//                                          Others are kept in memory (lost on restart) and then answered by the queries
//                                          above; a voucher with a known REMOTEID, or a master with a known name, is altered.
//                                          Reply <RESPONSE>[LINEERRORs]<CREATED>n</CREATED><ALTERED>n</ALTERED>...<LASTVCHID>..
//   anything else                       -> LINEERROR "Could not find Report '..'!" (so "List of Companies", a Tally.ERP 9
//                                          report, is not found and 005 asks with the TallyPrime collection instead), or
//                                          <RESPONSE>Unknown Request, cannot be processed</RESPONSE> for a non-XML body.
// Amounts: "-12.5" (negative = debit); the part after '=' of "USD 10 @ 83/USD = 830". Dates: yyyyMMdd or d-MMM-yyyy.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace StandIns
{
    public static class TallyStandIn
    {
        class Company
        {
            public string Name, Guid = System.Guid.NewGuid().ToString();
            public XElement Info;
            public readonly List<XElement> Masters = new List<XElement>(), Vouchers = new List<XElement>();
            public long LastMasterId, LastAlterId;
        }

        /// <summary>The master types kept (element name) and how Tally names them in messages.</summary>
        static readonly Dictionary<string, string> Labels = new Dictionary<string, string>
        {
            { "LEDGER", "Ledger" }, { "GROUP", "Group" }, { "CURRENCY", "Currency" }, { "GODOWN", "Godown" },
            { "COSTCATEGORY", "Cost Category" }, { "COSTCENTRE", "Cost Centre" }, { "VOUCHERTYPE", "Voucher Type" },
            { "STOCKGROUP", "Stock Group" }, { "STOCKCATEGORY", "Stock Category" }, { "STOCKITEM", "Stock Item" },
            { "UNIT", "Unit" },
        };

        /// <summary>Names a voucher (element) or a master (type, element) must find among the company's masters.</summary>
        static readonly string[][] VoucherRefs =
        {
            new[] { "LEDGERNAME", "LEDGER" }, new[] { "PARTYLEDGERNAME", "LEDGER" },
            new[] { "STOCKITEMNAME", "STOCKITEM" }, new[] { "GODOWNNAME", "GODOWN" },
        };
        static readonly string[][] MasterRefs =
        {
            new[] { "LEDGER", "PARENT", "GROUP" }, new[] { "GROUP", "PARENT", "GROUP" },
            new[] { "STOCKGROUP", "PARENT", "STOCKGROUP" }, new[] { "STOCKCATEGORY", "PARENT", "STOCKCATEGORY" },
            new[] { "STOCKITEM", "PARENT", "STOCKGROUP" }, new[] { "STOCKITEM", "CATEGORY", "STOCKCATEGORY" },
            new[] { "STOCKITEM", "BASEUNITS", "UNIT" }, new[] { "COSTCENTRE", "CATEGORY", "COSTCATEGORY" },
            new[] { "COSTCENTRE", "PARENT", "COSTCENTRE" }, new[] { "VOUCHERTYPE", "PARENT", "VOUCHERTYPE" },
        };

        static readonly List<Company> Companies = new List<Company>();
        static readonly object Gate = new object();
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        public static void Start(int port, string dataDir)
        {
            foreach (string file in Directory.GetFiles(Path.Combine(dataDir, "tally"), "*.xml").OrderBy(f => f, StringComparer.Ordinal))
            {
                XDocument doc = XDocument.Load(file);
                string name = Var(doc, "SVCURRENTCOMPANY") ?? (string)doc.Descendants("COMPANY").FirstOrDefault()?.Attribute("NAME");
                Company c = Find(name);
                if (c == null) Companies.Add(c = new Company { Name = name });
                foreach (XElement e in doc.Descendants("TALLYMESSAGE").Elements())
                {
                    if (e.Name == "COMPANY") { c.Info = e; c.Guid = Val(e, "GUID") ?? c.Guid; }
                    else (e.Name == "VOUCHER" ? c.Vouchers : c.Masters).Add(e);
                    c.LastMasterId = Math.Max(c.LastMasterId, Num(Val(e, "MASTERID")));
                    c.LastAlterId = Math.Max(c.LastAlterId, Num(Val(e, "ALTERID")));
                }
            }
            Program.Listen(port, Handle);
        }

        static void Handle(HttpListenerContext context)
        {
            byte[] raw;
            using (var buffer = new MemoryStream()) { context.Request.InputStream.CopyTo(buffer); raw = buffer.ToArray(); }
            string reply;
            lock (Gate) reply = Answer(Decode(raw, context.Request.Headers["Unicode"]));
            Program.Reply(context, 200, "text/xml; charset=utf-16", Encoding.Unicode.GetBytes(reply));
        }

        static string Decode(byte[] raw, string unicodeHeader)
        {
            if (raw.Length >= 2 && raw[0] == 0xFF && raw[1] == 0xFE) return Encoding.Unicode.GetString(raw, 2, raw.Length - 2);
            bool utf16 = string.Equals(unicodeHeader, "YES", StringComparison.OrdinalIgnoreCase) || (raw.Length >= 2 && raw[1] == 0);
            return (utf16 ? Encoding.Unicode : Encoding.UTF8).GetString(raw).TrimStart('\uFEFF');
        }

        static string Answer(string body)
        {
            if (body.Trim().Length == 0) return "<RESPONSE>TallyPrime Server is Running</RESPONSE>";
            XDocument req;
            try { req = XDocument.Parse(body); }
            catch (Exception) { return "<RESPONSE>Unknown Request, cannot be processed</RESPONSE>"; }
            foreach (XElement leaf in req.Descendants().Where(e => !e.HasElements)) leaf.Value = leaf.Value.Trim();

            XElement header = req.Root?.Element("HEADER");
            string request = Val(header, "TALLYREQUEST") ?? "", type = Val(header, "TYPE") ?? "";
            string id = Val(header, "ID") ?? Var(req, "REPORTNAME") ?? "";
            if (request.StartsWith("Import", StringComparison.OrdinalIgnoreCase)) return Import(req).ToString();
            if (Same(type, "Function"))
                return Same(id, "$$LicenseInfo") && Same(Var(req, "PARAM"), "IsEducationalMode")
                    ? Data(new XElement("RESULT", new XAttribute("TYPE", "Logical"), "Yes")).ToString() // always education mode
                    : "<RESPONSE>Unknown Request, cannot be processed</RESPONSE>";
            if (Same(type, "Collection")) return Collection(req).ToString();
            switch (id.ToUpperInvariant())
            {
                case "COMPANYINFO": return CompanyInfo(req).ToString();
                case "LIST OF ACCOUNTS": return ListOfAccounts(req).ToString();
                case "LEDGER WISE TRIAL BALANCE": return TrialBalance(req).ToString();
                case "COST ALLOCATOR REPORT": return CostAllocator(req).ToString();
                default: return Data(new XElement("LINEERROR", "Could not find Report '" + id + "'!")).ToString();
            }
        }

        // ---- exports

        static XElement ListOfAccounts(XDocument req)
        {
            Company c = CompanyFor(req, out XElement error);
            if (c == null) return error;
            string tag = MasterTag(Var(req, "AccountType"));
            long after = Num(Var(req, "SVALTERID"));
            var messages = c.Masters.Where(m => m.Name == tag && Num(Val(m, "ALTERID")) > after)
                .Select(m => Message(WithPrimaryGroup(c, m)));
            return new XElement("ENVELOPE",
                new XElement("HEADER", new XElement("TALLYREQUEST", "Import Data")),
                new XElement("BODY", new XElement("IMPORTDATA",
                    new XElement("REQUESTDESC", new XElement("REPORTNAME", "All Masters"),
                        new XElement("STATICVARIABLES", new XElement("SVCURRENTCOMPANY", c.Name))),
                    new XElement("REQUESTDATA", messages))));
        }

        static XElement Collection(XDocument req)
        {
            string type = req.Descendants("COLLECTION").Elements("TYPE").Select(e => e.Value).FirstOrDefault() ?? "";
            if (Same(type, "Company"))
                return Data(new XElement("COLLECTION", Companies.Select(c => Message(new XElement("COMPANY",
                    new XAttribute("NAME", c.Name), new XAttribute("RESERVEDNAME", ""), new XElement("NAME", c.Name),
                    c.Info == null ? null : c.Info.Elements())))));
            Company company = CompanyFor(req, out XElement error);
            if (company == null) return error;
            string tag = MasterTag(type);
            Match formula = req.Descendants("SYSTEM").Select(e => Regex.Match(e.Value, @"\$AlterID\s*>\s*(-?\d+)", RegexOptions.IgnoreCase))
                .FirstOrDefault(m => m.Success);
            long after = formula == null ? long.MinValue : long.Parse(formula.Groups[1].Value, Inv);
            var fields = new HashSet<string>(req.Descendants("NATIVEMETHOD").Select(e => e.Value), StringComparer.OrdinalIgnoreCase);
            var rows = company.Masters.Where(m => m.Name == tag && Num(Val(m, "ALTERID")) > after).Select(m => WithPrimaryGroup(company, m))
                .Select(m => Message(new XElement(m.Name, m.Attributes(), m.Elements().Where(e => fields.Contains("*") || fields.Contains(e.Name.LocalName) || e.Name == "PRIMARYGROUP"))));
            return Data(new XElement("COLLECTION", rows));
        }

        static XElement CompanyInfo(XDocument req)
        {
            Company c = CompanyFor(req, out XElement error);
            if (c == null) return error;
            return new XElement("ENVELOPE", new XElement("CMPDETAILS", new XElement("NAME", c.Name), c.Info?.Elements()));
        }

        static XElement TrialBalance(XDocument req)
        {
            Company c = CompanyFor(req, out XElement error);
            if (c == null) return error;
            DateTime to = Date(Var(req, "SVTODATE")) ?? DateTime.MaxValue;
            var balances = new Dictionary<string, decimal>(StringComparer.OrdinalIgnoreCase);
            foreach (XElement ledger in c.Masters.Where(m => m.Name == "LEDGER"))
                balances[Name(ledger)] = Amount(Val(ledger, "OPENINGBALANCE"));
            foreach (XElement voucher in Books(c).Where(v => Date(Val(v, "DATE")) <= to))
                foreach (XElement entry in Entries(voucher))
                    if (balances.ContainsKey(Val(entry, "LEDGERNAME") ?? "")) balances[Val(entry, "LEDGERNAME")] += Amount(Val(entry, "AMOUNT"));
            return new XElement("ENVELOPE", balances.Where(b => b.Value != 0).SelectMany(b => new[]
            {
                new XElement("DSPACCNAME", new XElement("DSPDISPNAME", b.Key)),
                new XElement("DSPACCINFO",
                    new XElement("DSPCLDRAMT", new XElement("DSPCLDRAMTA", b.Value < 0 ? Money(b.Value) : "")),
                    new XElement("DSPCLCRAMT", new XElement("DSPCLCRAMTA", b.Value > 0 ? Money(b.Value) : ""))),
            }));
        }

        static XElement CostAllocator(XDocument req)
        {
            Company c = CompanyFor(req, out XElement error);
            if (c == null) return error;
            string ledger = Var(req, "LEDGERNAME"), category = Var(req, "CACategory1"), centre = Var(req, "CACostCentre1");
            DateTime from = Date(Var(req, "SVFROMDATE")) ?? DateTime.MinValue, to = Date(Var(req, "SVTODATE")) ?? DateTime.MaxValue;
            var rows = new List<XElement>();
            foreach (XElement voucher in Books(c).Where(v => Date(Val(v, "DATE")) >= from && Date(Val(v, "DATE")) <= to))
                foreach (XElement entry in Entries(voucher).Where(e => string.IsNullOrEmpty(ledger) || Same(Val(e, "LEDGERNAME"), ledger)))
                    foreach (XElement cat in entry.Elements("CATEGORYALLOCATIONS.LIST").Where(a => string.IsNullOrEmpty(category) || Same(Val(a, "CATEGORY"), category)))
                        foreach (XElement cc in cat.Elements("COSTCENTREALLOCATIONS.LIST").Where(a => string.IsNullOrEmpty(centre) || Same(Val(a, "NAME"), centre)))
                            rows.Add(new XElement("ROW", new XElement("LEDGERNAME", Val(entry, "LEDGERNAME")),
                                new XElement("VCHNO", Val(voucher, "VOUCHERNUMBER") ?? ""), new XElement("DATE", Val(voucher, "DATE")),
                                new XElement("CATEGORY1", Val(cat, "CATEGORY")), new XElement("COSTCENTRE1", Val(cc, "NAME")),
                                new XElement("CATEGORY2", ""), new XElement("COSTCENTRE2", ""),
                                new XElement("AMOUNT", Money(Amount(Val(cc, "AMOUNT")))))); // AMOUNT last: 005 takes the row there
            return new XElement("ENVELOPE", rows);
        }

        // ---- import

        static XElement Import(XDocument req)
        {
            int created = 0, altered = 0, deleted = 0;
            long lastVoucher = 0, lastMaster = 0;
            var errors = new List<string>();
            Company c = CompanyFor(req, out XElement notOpen);
            if (c == null) errors.Add(notOpen.Descendants("LINEERROR").First().Value);
            foreach (XElement item in c == null ? new XElement[0] : req.Descendants("TALLYMESSAGE").Elements().ToArray())
            {
                bool isVoucher = item.Name.LocalName == "VOUCHER";
                string problem = isVoucher ? CheckVoucher(c, item) : CheckMaster(c, item);
                if (problem != null) { errors.Add(problem); continue; }
                string action = (string)item.Attribute("ACTION") ?? "Create";
                List<XElement> list = isVoucher ? c.Vouchers : c.Masters;
                string remoteId = (string)item.Attribute("REMOTEID");
                XElement old = isVoucher
                    ? (string.IsNullOrEmpty(remoteId) ? null : c.Vouchers.FirstOrDefault(v => (string)v.Attribute("REMOTEID") == remoteId))
                    : c.Masters.FirstOrDefault(m => m.Name == item.Name && Same(Name(m), Name(item)));
                if (old == null && !Same(action, "Create"))
                {
                    errors.Add((isVoucher ? "Voucher" : Labels[item.Name.LocalName] + " '" + Name(item) + "'") + " does not exist!");
                    continue;
                }
                if (Same(action, "Delete")) { list.Remove(old); deleted++; continue; }

                var kept = new XElement(item);
                long masterId = old == null ? ++c.LastMasterId : Num(Val(old, "MASTERID"));
                string guid = new[] { Val(old, "GUID"), Val(kept, "GUID") }.FirstOrDefault(g => !string.IsNullOrEmpty(g))
                    ?? c.Guid + "-" + masterId.ToString("x8");
                Set(kept, "GUID", guid);
                Set(kept, "MASTERID", masterId.ToString(Inv));
                Set(kept, "ALTERID", (++c.LastAlterId).ToString(Inv));
                if (isVoucher)
                {
                    if (string.IsNullOrEmpty(remoteId)) kept.SetAttributeValue("REMOTEID", guid);
                    string vchType = VoucherType(kept);
                    if (string.IsNullOrEmpty(Val(kept, "VOUCHERNUMBER")))
                        Set(kept, "VOUCHERNUMBER", (c.Vouchers.Count(v => Same(VoucherType(v), vchType)) + 1).ToString(Inv));
                    lastVoucher = masterId;
                }
                else
                {
                    if (kept.Attribute("RESERVEDNAME") == null) kept.SetAttributeValue("RESERVEDNAME", Val(old, "RESERVEDNAME") ?? "");
                    lastMaster = masterId;
                }
                if (old != null) { list[list.IndexOf(old)] = kept; altered++; }
                else { list.Add(kept); created++; }
            }
            return new XElement("RESPONSE", errors.Select(e => new XElement("LINEERROR", e)),
                new XElement("CREATED", created), new XElement("ALTERED", altered), new XElement("DELETED", deleted),
                new XElement("LASTVCHID", lastVoucher), new XElement("LASTMID", lastMaster), new XElement("COMBINED", 0),
                new XElement("IGNORED", 0), new XElement("ERRORS", errors.Count), new XElement("CANCELLED", 0));
        }

        static string CheckVoucher(Company c, XElement voucher)
        {
            string type = VoucherType(voucher);
            if (Master(c, "VOUCHERTYPE", type) == null) return "Voucher Type '" + type + "' does not exist!";
            foreach (string[] r in VoucherRefs)
                foreach (string name in voucher.Descendants(r[0]).Select(e => e.Value).Where(n => n.Length > 0))
                    if (Master(c, r[1], name) == null) return Labels[r[1]] + " '" + name + "' does not exist!";
            return null;
        }

        static string CheckMaster(Company c, XElement master)
        {
            string tag = master.Name.LocalName;
            if (!Labels.ContainsKey(tag)) return "Unknown object type '" + tag + "'!";
            if (Name(master).Length == 0) return Labels[tag] + ": name is missing!";
            foreach (string[] r in MasterRefs.Where(r => r[0] == tag))
            {
                string name = Val(master, r[1]) ?? "";
                bool primary = name.Length == 0 || Same(name, "Primary");
                if ((tag == "LEDGER" && primary) || (!primary && Master(c, r[2], name) == null && !Same(name, Name(master))))
                    return Labels[r[2]] + " '" + name + "' does not exist!";
            }
            return null;
        }

        // ---- helpers

        static Company Find(string name) => Companies.FirstOrDefault(c => Same(c.Name, name));

        /// <summary>The company the request names (SVCURRENTCOMPANY or COMPANYNAME), else the first one; null with a
        /// LINEERROR reply when the named company is not open.</summary>
        static Company CompanyFor(XDocument req, out XElement error)
        {
            string name = Var(req, "SVCURRENTCOMPANY") ?? Var(req, "COMPANYNAME");
            Company c = string.IsNullOrEmpty(name) ? Companies.FirstOrDefault() : Find(name);
            error = c != null ? null : Data(new XElement("LINEERROR", "Could not set 'SVCurrentCompany' to '" + name + "'"));
            return c;
        }

        static XElement Master(Company c, string tag, string name) =>
            c.Masters.FirstOrDefault(m => m.Name == tag && Same(Name(m), name));

        /// <summary>"Stock Items", "StockItem", "Ledgers" ... -> STOCKITEM, LEDGER ...; null if not a kept master type.</summary>
        static string MasterTag(string type)
        {
            string tag = Regex.Replace(type ?? "", @"\s", "").ToUpperInvariant();
            tag = tag.EndsWith("IES") ? tag.Substring(0, tag.Length - 3) + "Y" : tag.EndsWith("S") ? tag.Substring(0, tag.Length - 1) : tag;
            return Labels.ContainsKey(tag) ? tag : null;
        }

        /// <summary>A copy of a ledger with PRIMARYGROUP, the group under Primary its PARENT chain ends in.</summary>
        static XElement WithPrimaryGroup(Company c, XElement master)
        {
            if (master.Name != "LEDGER") return master;
            string group = Val(master, "PARENT") ?? "";
            for (int depth = 0; depth < 50; depth++)
            {
                string parent = Val(Master(c, "GROUP", group), "PARENT") ?? "";
                if (parent.Length == 0 || Same(parent, "Primary")) break;
                group = parent;
            }
            var copy = new XElement(master);
            Set(copy, "PRIMARYGROUP", group.Length == 0 ? "Primary" : group);
            return copy;
        }

        /// <summary>Vouchers that move balances: not orders, not optional, cancelled or deleted.</summary>
        static IEnumerable<XElement> Books(Company c) => c.Vouchers.Where(v =>
        {
            XElement type = Master(c, "VOUCHERTYPE", VoucherType(v));
            string kind = Val(type, "PARENT") ?? VoucherType(v);
            return !kind.EndsWith("Order", StringComparison.OrdinalIgnoreCase) && Val(v, "ISOPTIONAL") != "Yes"
                && Val(v, "ISCANCELLED") != "Yes" && Val(v, "ISDELETED") != "Yes";
        });

        /// <summary>A voucher's ledger entries: ALLLEDGERENTRIES.LIST if it has them, else LEDGERENTRIES.LIST, and the
        /// inventory entries' ACCOUNTINGALLOCATIONS.LIST.</summary>
        static IEnumerable<XElement> Entries(XElement voucher)
        {
            string list = voucher.Descendants("ALLLEDGERENTRIES.LIST").Any() ? "ALLLEDGERENTRIES.LIST" : "LEDGERENTRIES.LIST";
            return voucher.Descendants().Where(e => e.Name == list || e.Name == "ACCOUNTINGALLOCATIONS.LIST");
        }

        static string VoucherType(XElement voucher) => Val(voucher, "VOUCHERTYPENAME") is string t && t.Length > 0 ? t : (string)voucher.Attribute("VCHTYPE") ?? "";

        static XElement Message(XElement content) =>
            new XElement("TALLYMESSAGE", new XAttribute(XNamespace.Xmlns + "UDF", "TallyUDF"), content);

        static XElement Data(XElement content) => new XElement("ENVELOPE",
            new XElement("HEADER", new XElement("VERSION", 1), new XElement("STATUS", content.Name == "LINEERROR" ? 0 : 1)),
            new XElement("BODY", new XElement("DESC"), new XElement("DATA", content)));

        /// <summary>The first element called name anywhere in the request (static variables and the like), trimmed.</summary>
        static string Var(XDocument doc, string name) =>
            doc.Descendants().FirstOrDefault(e => Same(e.Name.LocalName, name))?.Value.Trim();

        /// <summary>A child element's value, or an attribute's when there is no such child (NAME, RESERVEDNAME).</summary>
        static string Val(XElement e, string name) =>
            e == null ? null : (string)e.Elements().FirstOrDefault(x => x.Name.LocalName == name) ?? (string)e.Attribute(name);

        static string Name(XElement e) => ((string)e.Attribute("NAME") ?? "").Trim();

        static void Set(XElement e, string name, string value)
        {
            XElement child = e.Element(name);
            if (child == null) e.Add(new XElement(name, value)); else child.Value = value;
        }

        static bool Same(string a, string b) => string.Equals(a?.Trim(), b?.Trim(), StringComparison.OrdinalIgnoreCase);

        static long Num(string s) => long.TryParse(s, NumberStyles.Integer, Inv, out long n) ? n : 0;

        static decimal Amount(string s)
        {
            if (string.IsNullOrEmpty(s)) return 0;
            if (s.Contains("=")) s = s.Substring(s.LastIndexOf('=') + 1);
            return decimal.TryParse(Regex.Replace(s, @"[^0-9.\-]", ""), NumberStyles.Number, Inv, out decimal d) ? d : 0;
        }

        static string Money(decimal d) => d.ToString("0.00", Inv);

        static DateTime? Date(string s) =>
            DateTime.TryParseExact(s ?? "", new[] { "yyyyMMdd", "d-MMM-yyyy", "d-MMM-yy", "yyyy-MM-dd" }, Inv, DateTimeStyles.None, out DateTime d)
                ? d : (DateTime?)null;
    }
}
