/*
 * Builds XML envelope requests for an accounting server's HTTP interface and sends each one
 * through a single POST helper that returns the raw reply text. Instances hold only the base URL
 * built at construction, so the methods share no other state and can be called in any order. Most
 * methods build a collection export: static variables choose the company and date range, a TDL
 * section declares one or more collections whose fields come from a comma-separated list, and
 * named formulas filter rows by alter id, master id, voucher type or name. A few methods parse the
 * reply themselves to answer yes/no questions or list open companies, and the rest return the XML
 * to the caller. Every request and reply is written to the logger at trace level, and failures are
 * logged in full before the exception is rethrown.
 */
using NLog;
using System;
using System.Data;
using System.Net;
using System.Text;
using System.Security;
using System.Xml;
using System.IO;

namespace DraroTra.Tally
{
    /// <summary>
    /// Keeps no open connection between calls; each method builds a fresh HTTP request to the same
    /// address through XMLRequest, so an instance carries nothing but the URL string.
    /// </summary>
    public class TallyConnector
    {
        #region ------------------------------ Private variables

        /// <summary>
        /// Static and shared by every instance under the logger name HttpLog; XMLRequest writes
        /// each request and reply to it at Trace level and the failure context at Fatal level.
        /// </summary>
        private static Logger _logger = LogManager.GetLogger("HttpLog");

        /// <summary>
        /// Milliseconds, the unit HttpWebRequest.Timeout uses: 600 * 1000 = 600000 ms, ten minutes
        /// per request. It bounds GetRequestStream and GetResponse; reading the reply body falls
        /// under the request's ReadWriteTimeout instead, which is left at its default here.
        /// </summary>
        private const int HTTP_TIMEOUT = 600 * 1000;

        private bool _IsXmlFormatSet;

        /// <summary>
        /// Scheme, host and port only, set once in the constructor; every request is posted to the
        /// root path of this address.
        /// </summary>
        private string _tallyConnectionString;

        #endregion ------------------------------------------

        #region ------------------------------ Constructor

        internal TallyConnector(string ip, string port)
        {
            _tallyConnectionString = "http://" + ip + ":" + port;
        }

        #endregion ------------------------------------------

        #region ------------------------------ Private functions

        /// <summary>
        /// Sends one request body and returns the whole reply as a string; every other method in
        /// the class goes through here. The body is encoded as UTF-16 (Encoding.Unicode) alongside
        /// the Unicode: YES header, and the reply is decoded with the same encoding, so the header
        /// and both encodings belong together. Nothing is retried: network, HTTP status and timeout
        /// errors reach the caller after logging.
        /// </summary>
        internal string XMLRequest(string requestXML)
        {
            // Declared outside the try so the catch block can log whatever reply text was read; it
            // is still empty if the failure came before ReadToEnd finished.
            string response = string.Empty;

            try
            {
                _logger.Trace(requestXML);

                // A new request object is needed on every call because an HttpWebRequest cannot be
                // sent a second time once its response has been obtained.
                HttpWebRequest httpWebRequest = (HttpWebRequest)HttpWebRequest.Create(_tallyConnectionString);
                httpWebRequest.Timeout = HTTP_TIMEOUT;
                httpWebRequest.ContentType = "text/xml";
                httpWebRequest.Headers.Add("Unicode", "YES");
                httpWebRequest.Accept = "application/xml";
                httpWebRequest.Method = "POST";

                string postData = requestXML;
                // Encoding.Unicode is UTF-16 little-endian, two bytes per ordinary character: a
                // 4-character body such as <A/> becomes 8 bytes. GetBytes adds no byte-order mark.
                byte[] postBuffer = Encoding.Unicode.GetBytes(postData);
                // ContentLength must be the byte count, not the character count; writing a
                // different number of bytes than declared makes the request stream throw.
                httpWebRequest.ContentLength = postBuffer.Length;

                // Closing the request stream after the single write marks the body as complete
                // before GetResponse is called.
                Stream postDataStream = httpWebRequest.GetRequestStream();
                postDataStream.Write(postBuffer, 0, postBuffer.Length);
                postDataStream.Close();

                // GetResponse throws WebException for non-success HTTP status codes as well as for
                // timeouts and refused connections, so a reply read below came back with a success
                // status.
                HttpWebResponse httpWebResponse = (HttpWebResponse)httpWebRequest.GetResponse();
                Stream responseStream = httpWebResponse.GetResponseStream();

                // Decodes as UTF-16 to match the request; the reader also follows a byte-order
                // mark if the reply begins with one.
                StreamReader reader = new StreamReader(responseStream, Encoding.Unicode);
                response = reader.ReadToEnd();

                reader.Close();
                responseStream.Close();
                httpWebResponse.Close();

                _logger.Trace(response);
                return response;
            }
            catch (Exception ex)
            {
                // Logs the exception, the target URL, the request and whatever reply text had been
                // read, separated by blank entries, then rethrows with a bare throw so the
                // original stack trace is preserved for the caller.
                _logger.Fatal(ex);
                _logger.Fatal(_tallyConnectionString);
                _logger.Fatal("");
                _logger.Fatal(requestXML);
                _logger.Fatal("");
                _logger.Fatal(response);
                _logger.Fatal("");
                throw;
            }
        }

        /// <summary>
        /// Returns a copy of the text with characters that XmlDocument.LoadXml rejects removed.
        /// XMLRequest does not call it, so a reply only passes through it where a caller applies it
        /// before parsing.
        /// </summary>
        internal string CleanInvalidXmlChars(string text)
        {
            // First pass deletes the literal text &#2010;, &#2011; and &#2012; wherever it
            // appears; any other character reference is left alone.
            string re = @"&#201[0-1];|&#2012;";
            text = System.Text.RegularExpressions.Regex.Replace(text, re, "", System.Text.RegularExpressions.RegexOptions.Compiled);

            re = @"[^\x09\x0A\x0D\x20-\uD7FF\uE000-\uFFFD\uD800-\uDFFF]+";
            return System.Text.RegularExpressions.Regex.Replace(text, re, "", System.Text.RegularExpressions.RegexOptions.Compiled);
        }

        /// <summary>
        /// Posts an export request for the Memorandum Register report with the export format static
        /// variable set to XML. The reply is discarded, so only an exception from XMLRequest
        /// reaches the caller.
        /// </summary>
        private void SetXmlFormat()
        {
            string requestXML = @"<ENVELOPE>" +
                                @"   <HEADER>" +
                                @"       <VERSION>1</VERSION>" +
                                @"       <TALLYREQUEST>Export</TALLYREQUEST>" +
                                @"       <TYPE>Data</TYPE>" +
                                @"       <ID>Memorandum Register</ID>" +
                                @"   </HEADER>" +
                                @"   <BODY>" +
                                @"       <DESC>" +
                                @"           <STATICVARIABLES>" +
                                @"               <SVEXPORTFORMAT>$$Sysname:XML</SVEXPORTFORMAT>" +
                                @"           </STATICVARIABLES>" +
                                @"       </DESC>" +
                                @"   </BODY>" +
                                @"</ENVELOPE>";
            XMLRequest(requestXML);
        }

        /// <summary>
        /// Asks the server to evaluate the $$LicenseInfo function with the IsEducationalMode
        /// parameter and reads the first RESULT element of the reply. Only the exact,
        /// case-sensitive text Yes gives true; "yes" or " Yes" give false. Send and parse failures
        /// are not caught, so exceptions from XMLRequest and LoadXml reach the caller.
        /// </summary>
        internal bool IsTallyEducational()
        {
            string requestXML =
                    @"<ENVELOPE>" +
                        @"<HEADER>" +
                            @"<VERSION>1</VERSION>" +
                            @"<TALLYREQUEST>Export</TALLYREQUEST>" +
                            @"<TYPE>Function</TYPE>" +
                            @"<ID>$$LicenseInfo</ID>" +
                        @"</HEADER>" +
                        @"<BODY>" +
                            @"<DESC>" +
                                @"<FUNCPARAMLIST>" +
                                    @"<PARAM>IsEducationalMode</PARAM>" +
                                @"</FUNCPARAMLIST>" +
                            @"</DESC>" +
                        @"</BODY>" +
                    @"</ENVELOPE>";
            var response = XMLRequest(requestXML);

            XmlDocument xDoc = new XmlDocument();
            // LoadXml throws XmlException if the reply is not well-formed XML; the reply is not
            // run through CleanInvalidXmlChars first.
            xDoc.LoadXml(response);
            XmlNodeList xNodes = xDoc.GetElementsByTagName("RESULT");
            // No RESULT element in the reply is treated as not educational rather than as an
            // error.
            if (xNodes == null || xNodes.Count == 0) return false;

            if (xNodes[0].InnerText == "Yes") return true;

            return false;
        }

        /// <summary>
        /// Each call fetches a fresh company list through GetCompaniesOpenInTally and scans it in
        /// order. Matching uses string ==, which is ordinal and case-sensitive with no trimming:
        /// "Alpha" does not match "ALPHA" or "Alpha ". The empty slots at the end of the array hold
        /// null and never equal a non-null name.
        /// </summary>
        internal bool IsCompanyOpenInTally(string companyName)
        {
            var companiesOpenInTallySoftware = GetCompaniesOpenInTally();
            foreach (var item in companiesOpenInTallySoftware) {
                if (item == companyName) {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Reachability probe that posts an empty body and looks for either of two fixed running
        /// banners in the reply. Unlike the other methods it catches every exception, logs it and
        /// returns false, so a refused connection, a timeout and an unexpected reply all read as
        /// not open. The check is an exact substring search, so a banner with different wording or
        /// spacing also returns false.
        /// </summary>
        internal bool IsTallyOpen() {
            try {
                // An empty string encodes to zero bytes, so XMLRequest sends the request with a
                // Content-Length of 0.
                string requestXML = "";
                string response = XMLRequest(requestXML);
                if (response.Contains(@"<RESPONSE>Tally.ERP 9 Server is Running</RESPONSE>")
                    || response.Contains(@"<RESPONSE>TallyPrime Server is Running</RESPONSE>")) {
                    return true;
                }

                return false;
            }
            catch(Exception ex) {
                _logger.Fatal(ex);
                _logger.Fatal("");
                return false;
            }
        }


        /// <summary>
        /// Exports a collection of type Company and takes the NAME attribute of every COMPANY
        /// element in the reply. The result is a 50-slot array filled from index 0 in reply order;
        /// slots after the last name stay null, so callers have to skip nulls instead of relying on
        /// Length. Send and parse errors are not caught here.
        /// </summary>
        internal string[] GetCompaniesOpenInTally()
        {
            string[] ret = new string[50];

            string requestXML = @"<ENVELOPE>
                                <HEADER>
                                    <VERSION>1</VERSION>
                                    <TALLYREQUEST>EXPORT</TALLYREQUEST>
                                    <TYPE>COLLECTION</TYPE>
                                    <ID>Remote Collection</ID>
                                </HEADER>
                                <BODY>
                                    <DESC>
                                        <STATICVARIABLES>
                                            <SVEXPORTFORMAT>$$SysName:XML</SVEXPORTFORMAT>
                                        </STATICVARIABLES>
                                        <TDL>
                                            <TDLMESSAGE>
                                                <COLLECTION NAME = ""Remote Collection"" ISINITIALIZE = ""Yes"">
                                                    <TYPE> Company </TYPE>
                                                </COLLECTION>
                                            </TDLMESSAGE>
                                        </TDL>
                                    </DESC>
                                </BODY>
                            </ENVELOPE>
                            ";

            string response = XMLRequest(requestXML);
            _logger.Trace(response);
            XmlDocument xDoc = new XmlDocument();
            xDoc.LoadXml(response);
            // GetElementsByTagName finds COMPANY elements at any depth of the reply, not only
            // direct children of the root.
            XmlNodeList xNodes = xDoc.GetElementsByTagName("COMPANY");
            if (xNodes.Count > 0)
            {
                int index = 0;
                foreach (XmlNode xNode in xNodes)
                {
                    // Elements without a NAME attribute are skipped and use no slot, because index
                    // advances only after a name is stored.
                    XmlAttribute xAttr = xNode.Attributes["NAME"];
                    if (xAttr != null)
                    {
                        ret[index] = xAttr.Value;
                        index++;
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Incremental master export: a collection of masterType objects from the company set in
        /// SVCURRENTCOMPANY, with one NATIVEMETHOD per requested field, filtered to objects whose
        /// AlterID is strictly greater than alterID. For example, alterID 120 returns AlterIDs 121
        /// and up but not 120. The date range is fixed in the request text, and the reply XML is
        /// returned without parsing.
        /// </summary>
        internal string GetMasters(string companyName, long alterID, string masterType, string fields)
        {
            // fields must not be null. Each comma-separated piece is used verbatim, so "Name,
            // Parent" gives a second field " Parent" with its leading space, and an empty string
            // gives one empty NATIVEMETHOD element. The pieces are not escaped, so they must
            // already be valid XML text.
            string[] fieldsArray = fields.Split(',');

            // Only companyName goes through SecurityElement.Escape; masterType is inserted into
            // the TYPE element, and later the OBJECT name, exactly as given.
            string requestXML = @"<ENVELOPE>" +
                                    @"<HEADER>" +
                                        @"<VERSION>1</VERSION>" +
                                        @"<TALLYREQUEST>EXPORT</TALLYREQUEST>" +
                                        @"<TYPE>COLLECTION</TYPE>" +
                                        @"<ID>Remote Collection</ID>" +
                                    @"</HEADER>" +
                                    @"<BODY>" +
                                        @"<DESC>" +
                                            @"<STATICVARIABLES>" +
                                                @"<SVEXPORTFORMAT>$$SysName:XML</SVEXPORTFORMAT>" +
                                                @"<SVCURRENTCOMPANY>" + SecurityElement.Escape(companyName) + @"</SVCURRENTCOMPANY>" +
                                                @"<SVFROMDATE TYPE=""Date"">1-Apr-2001</SVFROMDATE>" +
                                                @"<SVTODATE TYPE=""Date"">31-Mar-2030</SVTODATE>" +
                                            @"</STATICVARIABLES>" +
                                            @"<TDL>" +
                                                @"<TDLMESSAGE>" +
                                                    @"<COLLECTION NAME = ""Remote Collection"" ISINITIALIZE=""Yes"">" +
                                                        @"<TYPE>" + masterType + "</TYPE>";
            
            foreach (string fieldName in fieldsArray)
            {
                requestXML = requestXML + "<NATIVEMETHOD>" + fieldName + "</NATIVEMETHOD>";
            }

            // The collection refers to its filter by name, so MasterAlterID here must match the
            // NAME of the SYSTEM formula declared on the next line.
            requestXML = requestXML + @"<FILTERS>MasterAlterID</FILTERS></COLLECTION>";
            // The > is written raw here, while other methods use &gt;; both are legal in XML
            // element text and parse to the same formula. alterID is written as a decimal literal,
            // e.g. 120 gives $AlterID > 120.
            requestXML = requestXML + @"<SYSTEM TYPE =""Formulae"" NAME=""MasterAlterID"">$AlterID > " + alterID.ToString();
            // Opens a modification of the masterType object definition, using the same string as
            // the collection's TYPE, so each exported master also carries the local formula added
            // below.
            requestXML += string.Format(@"</SYSTEM><OBJECT NAME =""{0}"" ISMODIFY=""Yes"">", masterType);

            // PrimaryGroupReservedName is computed as the reserved name of the group named by the
            // object's $_PRIMARYGROUP. The trailing line break is only whitespace between
            // elements.
            requestXML += "<LOCALFORMULA>PrimaryGroupReservedName:$ReservedName:GROUP:$_PRIMARYGROUP</LOCALFORMULA>\r\n";
            requestXML += @"</OBJECT>";
            requestXML += @"</TDLMESSAGE></TDL></DESC></BODY></ENVELOPE>";

            return XMLRequest(requestXML);
        }

        /// <summary>
        /// Exports one row per ledger entry. VouchersCollection gathers the company's vouchers in
        /// the date range, and AdjustmentCollection, the one named in the header ID, walks each
        /// voucher's LedgerEntries and copies voucher-level values (guid, master id, number, date,
        /// type, alter id, narration, type flags) onto every entry row next to the ledger's name,
        /// amount, master id and group. Three named filters limit the rows: ledger master id above
        /// masterId, voucher AlterId above maxAlterId, and a voucher type of receipt, journal,
        /// debit note, payment or credit note.
        /// </summary>
        internal string GetAdjustment(string companyOfCustomer, DateTime dateFrom, DateTime dateTo, int masterId, int maxAlterId, string fields)
        {
            string[] fieldsArray = fields.Split(',');

            // The dd-MMM-yyyy format takes its month abbreviation from the current thread culture,
            // so the date text depends on the machine's culture settings. Under an English culture
            // it is a two-digit day, the three-letter English month and the four-digit year.
            string requestXML = @"<ENVELOPE>" +
                                @"<HEADER>" +
                                    @"<VERSION>1</VERSION>" +
                                    @"<TALLYREQUEST>EXPORT</TALLYREQUEST>" +
                                    @"<TYPE>COLLECTION</TYPE>" +
                                    @"<ID>AdjustmentCollection</ID>" +
                                @"</HEADER>" +
                                @"<BODY>" +
                                    @"<DESC>" +
                                        @"<STATICVARIABLES>" +
                                            @"<SVEXPORTFORMAT>$$SysName:XML </SVEXPORTFORMAT>" +
                                            @"<SVCURRENTCOMPANY>" + SecurityElement.Escape(companyOfCustomer) + @"</SVCURRENTCOMPANY>" +
                                            @"<SVFROMDATE TYPE = ""Date"">" + dateFrom.ToString("dd-MMM-yyyy") + @"</SVFROMDATE>" +
                                            @"<SVTODATE TYPE = ""Date"">" + dateTo.ToString("dd-MMM-yyyy") + @"</SVTODATE>" +
                                        @"</STATICVARIABLES>" +
                                        @"<TDL>" +
                                            @"<TDLMESSAGE>" +
                                                @"<COLLECTION NAME = ""VouchersCollection"" ISINITIALIZE = ""Yes"">" +
                                                    @"<TYPE>VOUCHERS</TYPE>" +
                                                    @"<BELONGSTO>Yes</BELONGSTO>" +
                                                    @"<CHILDOF>##SVCURRENTCOMPANY</CHILDOF>" +
                                                @"</COLLECTION>" +
                                                @"<COLLECTION NAME = ""AdjustmentCollection"" ISINITIALIZE = ""Yes"">" +
                                                    @"<SOURCECOLLECTION>VouchersCollection</SOURCECOLLECTION>" +
                                                    @"<WALK>LedgerEntries</WALK>" +
                                                    @"<METHOD>VoucherGuid:$guid</METHOD>" +
                                                    @"<METHOD>VoucherMasterId:$masterId</METHOD>" +
                                                    @"<METHOD>VoucherNo:$vouchernumber</METHOD>" +
                                                    @"<METHOD>VoucherDate:$Date</METHOD>" +
                                                    @"<METHOD>VoucherTypeName:$VoucherTypeName</METHOD>" +
                                                    @"<METHOD>LedgerName:$.LedgerName</METHOD>" +
                                                    @"<METHOD>LedgerAmount:$.Amount</METHOD>" +
                                                    @"<METHOD>LedgerMasterId:$MasterID:Ledger:$.LedgerName</METHOD>" +
                                                    @"<METHOD>LedgerGroup:$Parent:Ledger:$.LedgerName</METHOD>" +
                                                    @"<METHOD>VoucherAlterID:$AlterId</METHOD>" +
                                                    @"<METHOD>IsReceipt:$$IsReceipt:$VoucherTypeName</METHOD>" +
                                                    @"<METHOD>IsPayment:$$IsPayment:$VoucherTypeName</METHOD>" +
                                                    @"<METHOD>IsJournal:$$IsJournal:$VoucherTypeName</METHOD>" +
                                                    @"<METHOD>IsDebitNote:$$IsDebitNote:$VoucherTypeName</METHOD>" +
                                                    @"<METHOD>IsCreditNote:$$IsCreditNote:$VoucherTypeName</METHOD>" +
                                                    @"<METHOD>Narration:$$Owner:$NARRATION</METHOD>";

            // The caller's fields are added to AdjustmentCollection after its fixed METHOD
            // elements, with the same verbatim splitting as in GetMasters.
            foreach (string fieldName in fieldsArray)
            {
                requestXML = requestXML + "<NATIVEMETHOD>" + fieldName + "</NATIVEMETHOD>";
            }

            // The OBJECT block adds LedgerMasterID to every Ledger Entry, and the SYSTEM formulas
            // define the three filters that the collection lists by name. Both numbers are written
            // as decimal literals with strict comparisons: maxAlterId 4500 gives $VoucherAlterId
            // &gt; 4500, which parses to > 4500, so AlterId 4500 itself is excluded.
            requestXML = requestXML + @"<FILTERS>LedgerNameFilter</FILTERS>" +
                        @"<FILTERS>AlterIDFilter</FILTERS>" +
                        @"<FILTERS>VoucherTypeFilter</FILTERS>" +
                    @"</COLLECTION>" +
                    @"<OBJECT NAME = ""Ledger Entry"" ISMODIFY = ""Yes"">" +
                        @"<LedgerMasterID>$MasterID:Ledger:$LedgerName</LedgerMasterID>" +
                    @"</OBJECT>" +
                    @"<SYSTEM TYPE = ""Formulae"" NAME = ""VoucherTypeFilter"">" +
                        @"$$IsReceipt:$VoucherTypeName Or $$IsJournal:$VoucherTypeName Or $$IsDebitNote:$VoucherTypeName Or $$IsPayment:$VoucherTypeName Or $$IsCreditNote:$VoucherTypeName " +
                    @"</SYSTEM>" +
                    @"<SYSTEM TYPE = ""Formulae"" NAME = ""AlterIDFilter"">$VoucherAlterId &gt; " + maxAlterId.ToString() + @"</SYSTEM>" +
                    @"<SYSTEM TYPE = ""Formulae"" NAME = ""LedgerNameFilter"">" +
                        @"$LedgerMasterId &gt; " + masterId.ToString() + @" " +
                    @"</SYSTEM>" +
                @"</TDLMESSAGE>" +
            @"</TDL>" +
        @"</DESC>" +
    @"</BODY>" +
        @"</ENVELOPE> ";


            return XMLRequest(requestXML);
        }

        /// <summary>
        /// Same request as GetMasters but without the AlterID filter and without the object
        /// modification, so every master of masterType in the company is returned with only the
        /// caller's fields.
        /// </summary>
        internal string GetFullMasters(string companyName, string masterType, string fields)
        {
            string[] fieldsArray = fields.Split(',');

            string requestXML = @"<ENVELOPE>" +
                                    @"<HEADER>" +
                                        @"<VERSION>1</VERSION>" +
                                        @"<TALLYREQUEST>EXPORT</TALLYREQUEST>" +
                                        @"<TYPE>COLLECTION</TYPE>" +
                                        @"<ID>Remote Collection</ID>" +
                                    @"</HEADER>" +
                                    @"<BODY>" +
                                        @"<DESC>" +
                                            @"<STATICVARIABLES>" +
                                                @"<SVEXPORTFORMAT>$$SysName:XML</SVEXPORTFORMAT>" +
                                                @"<SVCURRENTCOMPANY>" + SecurityElement.Escape(companyName) + @"</SVCURRENTCOMPANY>" +
                                                @"<SVFROMDATE TYPE=""Date"">1-Apr-2001</SVFROMDATE>" +
                                                @"<SVTODATE TYPE=""Date"">31-Mar-2030</SVTODATE>" +
                                            @"</STATICVARIABLES>" +
                                            @"<TDL>" +
                                                @"<TDLMESSAGE>" +
                                                    @"<COLLECTION NAME = ""Remote Collection"" ISINITIALIZE=""Yes"">" +
                                                        @"<TYPE>" + masterType + "</TYPE>";

            foreach (string fieldName in fieldsArray)
            {
                requestXML = requestXML + "<NATIVEMETHOD>" + fieldName + "</NATIVEMETHOD>";
            }

            requestXML += @"</COLLECTION></TDLMESSAGE></TDL></DESC></BODY></ENVELOPE>";

            return XMLRequest(requestXML);
        }

        /// <summary>
        /// Exports the company's VOUCHER objects dated between the two arguments whose AlterID is
        /// at least alterId. The comparison is &gt;=, unlike the strict &gt; in GetMasters, so
        /// passing the last AlterID already seen returns that voucher again: alterId 500 returns
        /// 500, 501 and up.
        /// </summary>
        internal string GetTransaction(string companyName, int alterId, string fields, DateTime startVoucherDate, DateTime endVoucherDate)
        {
            string[] fieldsArray = fields.Split(',');

            string requestXML = @"<ENVELOPE>" +
                                @"<HEADER>" +
                                    @"<VERSION>1</VERSION>" +
                                    @"<TALLYREQUEST>EXPORT</TALLYREQUEST>" +
                                    @"<TYPE>COLLECTION</TYPE>" +
                                    @"<ID>Remote Collection</ID>" +
                                @"</HEADER>" +
                                @"<BODY>" +
                                    @"<DESC>" +
                                        @"<STATICVARIABLES>" +
                                            @"<SVEXPORTFORMAT>$$SysName:XML</SVEXPORTFORMAT>" +
                                            @"<SVCURRENTCOMPANY>" + SecurityElement.Escape(companyName) + @"</SVCURRENTCOMPANY>" +
                                            @"<SVFROMDATE TYPE=""Date"">" + startVoucherDate.ToString("dd-MMM-yyyy") + @"</SVFROMDATE>" +
                                            @"<SVTODATE TYPE=""Date"">" + endVoucherDate.ToString("dd-MMM-yyyy") + @"</SVTODATE>" +
                                        @"</STATICVARIABLES>" +
                                        @"<TDL>" +
                                            @"<TDLMESSAGE>" +
                                                @"<COLLECTION NAME = ""Remote Collection"" ISINITIALIZE=""Yes"">" +
                                                    @"<TYPE>VOUCHER</TYPE>";

            foreach (string fieldName in fieldsArray)
            {
                requestXML = requestXML + "<NATIVEMETHOD>" + fieldName + "</NATIVEMETHOD>";
                
            }

            // alterId goes into the formula as a decimal literal; &gt;= parses back to >= when the
            // request XML is read.
            requestXML = requestXML + @"<FILTERS>MasterAlterID</FILTERS></COLLECTION>" +
                                        @"<SYSTEM TYPE =""Formulae"" NAME=""MasterAlterID"">$AlterID &gt;= " + alterId.ToString() + @"</SYSTEM>" +
                                            @"</TDLMESSAGE>" +
                                            @"</TDL>" +
                                        @"</DESC>" +
                                    @"</BODY>" +
                                @"</ENVELOPE>";

            return XMLRequest(requestXML);
        }

        /// <summary>
        /// Same request as the ranged GetTransaction overload, but the date window is fixed in code
        /// instead of taken from the caller; the AlterID filter is still inclusive.
        /// </summary>
        internal string GetAllTransactions(string companyName, int alterId, string fields)
        {
            string[] fieldsArray = fields.Split(',');

            // These fixed dates pass through the same culture-dependent dd-MMM-yyyy formatting as
            // dates supplied by callers.
            var startVoucherDate = new DateTime(2001, 4, 1);
            var endVoucherDate = new DateTime(2030, 3, 31);

            string requestXML = @"<ENVELOPE>" +
                                @"<HEADER>" +
                                    @"<VERSION>1</VERSION>" +
                                    @"<TALLYREQUEST>EXPORT</TALLYREQUEST>" +
                                    @"<TYPE>COLLECTION</TYPE>" +
                                    @"<ID>Remote Collection</ID>" +
                                @"</HEADER>" +
                                @"<BODY>" +
                                    @"<DESC>" +
                                        @"<STATICVARIABLES>" +
                                            @"<SVEXPORTFORMAT>$$SysName:XML</SVEXPORTFORMAT>" +
                                            @"<SVCURRENTCOMPANY>" + SecurityElement.Escape(companyName) + @"</SVCURRENTCOMPANY>" +
                                            @"<SVFROMDATE TYPE=""Date"">" + startVoucherDate.ToString("dd-MMM-yyyy") + @"</SVFROMDATE>" +
                                            @"<SVTODATE TYPE=""Date"">" + endVoucherDate.ToString("dd-MMM-yyyy") + @"</SVTODATE>" +
                                        @"</STATICVARIABLES>" +
                                        @"<TDL>" +
                                            @"<TDLMESSAGE>" +
                                                @"<COLLECTION NAME = ""Remote Collection"" ISINITIALIZE=""Yes"">" +
                                                    @"<TYPE>VOUCHER</TYPE>";

            foreach (string fieldName in fieldsArray)
            {
                requestXML = requestXML + "<NATIVEMETHOD>" + fieldName + "</NATIVEMETHOD>";

            }

            requestXML = requestXML + @"<FILTERS>MasterAlterID</FILTERS></COLLECTION>" +
                                        @"<SYSTEM TYPE =""Formulae"" NAME=""MasterAlterID"">$AlterID &gt;= " + alterId.ToString() + @"</SYSTEM>" +
                                            @"</TDLMESSAGE>" +
                                            @"</TDL>" +
                                        @"</DESC>" +
                                    @"</BODY>" +
                                @"</ENVELOPE>";

            return XMLRequest(requestXML);
        }

        /// <summary>
        /// Fetches vouchers over the fixed date window by master id instead of alter id. The filter
        /// keeps the name MasterAlterID, but its formula is an equality on $MasterID, so the reply
        /// holds the vouchers with that master id or none.
        /// </summary>
        internal string GetTransaction(string companyName, int masterId, string fields)
        {
            string[] fieldsArray = fields.Split(',');

            var startVoucherDate = new DateTime(2001, 4, 1);
            var endVoucherDate = new DateTime(2030, 3, 31);

            string requestXML = @"<ENVELOPE>" +
                                @"<HEADER>" +
                                    @"<VERSION>1</VERSION>" +
                                    @"<TALLYREQUEST>EXPORT</TALLYREQUEST>" +
                                    @"<TYPE>COLLECTION</TYPE>" +
                                    @"<ID>Remote Collection</ID>" +
                                @"</HEADER>" +
                                @"<BODY>" +
                                    @"<DESC>" +
                                        @"<STATICVARIABLES>" +
                                            @"<SVEXPORTFORMAT>$$SysName:XML</SVEXPORTFORMAT>" +
                                            @"<SVCURRENTCOMPANY>" + SecurityElement.Escape(companyName) + @"</SVCURRENTCOMPANY>" +
                                            @"<SVFROMDATE TYPE=""Date"">" + startVoucherDate.ToString("dd-MMM-yyyy") + @"</SVFROMDATE>" +
                                            @"<SVTODATE TYPE=""Date"">" + endVoucherDate.ToString("dd-MMM-yyyy") + @"</SVTODATE>" +
                                        @"</STATICVARIABLES>" +
                                        @"<TDL>" +
                                            @"<TDLMESSAGE>" +
                                                @"<COLLECTION NAME = ""Remote Collection"" ISINITIALIZE=""Yes"">" +
                                                    @"<TYPE>VOUCHER</TYPE>";

            foreach (string fieldName in fieldsArray)
            {
                requestXML = requestXML + "<NATIVEMETHOD>" + fieldName + "</NATIVEMETHOD>";

            }

            // Only the equality on $MasterID is applied here; this overload has no AlterID
            // condition.
            requestXML = requestXML + @"<FILTERS>MasterAlterID</FILTERS></COLLECTION>" +
                                        @"<SYSTEM TYPE =""Formulae"" NAME=""MasterAlterID"">$MasterID = " + masterId.ToString() + @"</SYSTEM>" +
                                            @"</TDLMESSAGE>" +
                                            @"</TDL>" +
                                        @"</DESC>" +
                                    @"</BODY>" +
                                @"</ENVELOPE>";

            return XMLRequest(requestXML);
        }

        /// <summary>
        /// Exports sales, debit-note and credit-note vouchers in the date range whose AlterId is
        /// above maxAlterId. Remote Collection 1 gathers the company's vouchers, and Remote
        /// Collection 2 draws from it, adding the caller's fields, the voucher-type flags, the
        /// voucher master id and per-item tax fields. Three OBJECT blocks attach local formulas:
        /// the party ledger's guid on each Voucher; the ledger's master id, tax type and tax rate
        /// on each Ledger Entry; and the stock item's guid, HSN code, GST rate and supply type on
        /// each InventoryEntry.
        /// </summary>
        internal string GetInvoice(string companyName, string fields, DateTime startDate, DateTime endDate, int maxAlterId)
        {
            string[] fieldsArray = fields.Split(',');

            // The header ID chooses which declared collection is exported; it names Remote
            // Collection 2, the filtered one, not its source collection.
            string requestXML = @"<ENVELOPE>" +
                        @"<HEADER>" +
                            @"<VERSION>1</VERSION>" +
                            @"<TALLYREQUEST>EXPORT</TALLYREQUEST>" +
                            @"<TYPE>COLLECTION</TYPE>" +
                            @"<ID>Remote Collection 2</ID>" +
                        @"</HEADER>" +
                        @"<BODY>" +
                            @"<DESC>" +
                                @"<STATICVARIABLES>" +
                                    @"<SVEXPORTFORMAT>$$SysName:XML</SVEXPORTFORMAT>" +
                                    @"<SVCURRENTCOMPANY>" + SecurityElement.Escape(companyName) + @"</SVCURRENTCOMPANY>" +
                                    @"<SVFROMDATE TYPE = ""Date"">" + startDate.ToString("dd-MMM-yyyy") + @"</SVFROMDATE>" +
                                    @"<SVTODATE TYPE = ""Date"">" + endDate.ToString("dd-MMM-yyyy") + @"</SVTODATE>" +
                                @"</STATICVARIABLES>" +
                                @"<TDL>" +
                                    @"<TDLMESSAGE>" +
                                        @"<COLLECTION NAME = ""Remote Collection 1"" ISINITIALIZE =""Yes"">" +
                                            @"<TYPE>VOUCHERS</TYPE>" +
                                            @"<BELONGSTO>Yes</BELONGSTO>" +
                                            @"<CHILDOF>##SVCURRENTCOMPANY</CHILDOF>" +
                                        @"</COLLECTION>" +
                                        @"<COLLECTION NAME = ""Remote Collection 2"" ISINITIALIZE = ""Yes"">" +
                                            @"<SOURCECOLLECTION>Remote Collection 1</SOURCECOLLECTION>";

            foreach (string fieldName in fieldsArray)
            {
                requestXML = requestXML + "<NATIVEMETHOD>" + fieldName + "</NATIVEMETHOD>";
            }

            // The three ALLLEDGERENTRIES.INVENTORYALLOCATIONS native methods read ItemHsnCode,
            // ItemGstRate and GSTTypeofSupplyA, which the InventoryEntry local formulas below
            // define, so renaming either side breaks the link. The HSN code and GST rate formulas
            // are evaluated with the voucher's $Date, so a change in an item's tax details over
            // time follows the voucher date. maxAlterId is strict: 300 returns AlterId 301 and up.
            requestXML = requestXML + @"<METHOD>IsSales: $$IsSales:$VoucherTypeName</METHOD>" +
                                            @"<METHOD>IsDebitNote: $$IsDebitNote:$VoucherTypeName</METHOD>" +
                                            @"<METHOD>IsCreditNote: $$IsCreditNote:$VoucherTypeName</METHOD>" +
                                            @"<NATIVEMETHOD>ALLLEDGERENTRIES.INVENTORYALLOCATIONS.ITEMHSNCODE</NATIVEMETHOD>" +
                                            @"<NATIVEMETHOD>ALLLEDGERENTRIES.INVENTORYALLOCATIONS.ITEMGSTRATE</NATIVEMETHOD>" +
                                            @"<NATIVEMETHOD>ALLLEDGERENTRIES.INVENTORYALLOCATIONS.GSTTYPEOFSUPPLYA</NATIVEMETHOD>" +
                                            @"<METHOD>VoucherMasterId:$masterId</METHOD>" +
                                            @"<FILTERS>VoucherTypeFilter</FILTERS>" +
                                            @"<FILTERS>AlterIDFilter</FILTERS>" +
                                        @"</COLLECTION>" +
                                        @"<OBJECT NAME=""Voucher"" ISMODIFY=""Yes"">" +
                                            "<LOCALFORMULA>PartyLedgerGuid:$Guid:Ledger:$PartyLedgerName</LOCALFORMULA>\r\n" +
                                        @"</OBJECT>" +
                                        @"<OBJECT NAME=""Ledger Entry"" ISMODIFY=""Yes"">" +
                                            @"<LOCALFORMULA>LedgerMasterID:$MasterID:Ledger:$LedgerName</LOCALFORMULA>" +
                                            @"<LOCALFORMULA>LedgerTaxType:$GSTDUTYHEAD:Ledger:$LedgerName</LOCALFORMULA>" +
                                            @"<LOCALFORMULA>LedgerTaxRate:$RATEOFTAXCALCULATION:Ledger:$LedgerName</LOCALFORMULA>" +
                                        @"</OBJECT>" +
                                        @"<OBJECT NAME=""InventoryEntry"" ISMODIFY=""Yes"">" +
                                            "<LOCALFORMULA>StockItemGuid:$Guid:StockItem:$StockItemName</LOCALFORMULA>\r\n" +
                                            @"<LOCALFORMULA>ItemHsnCode:$$GetInfoFromHierarchy:$StockItemName:""StockItem"":""HSNCode"":$Date:""GST""</LOCALFORMULA>" +
                                            @"<LOCALFORMULA>ItemGstRate:$$GetInfoFromHierarchy:$StockItemName:""StockItem"":""GSTRate"":$Date:""GST"":0:""Integrated Tax""</LOCALFORMULA>" +
                                            @"<LOCALFORMULA>GSTTypeofSupplyA:$GSTTYPEOFSUPPLY:StockItem:$StockItemName</LOCALFORMULA>" +
                                        @"</OBJECT>" +
                                        @"<SYSTEM TYPE =""Formulae"" NAME=""VoucherTypeFilter"">$$IsSales:$VoucherTypeName Or $$IsDebitNote:$VoucherTypeName Or $$IsCreditNote:$VoucherTypeName</SYSTEM>" +
                                        @"<SYSTEM TYPE = ""Formulae"" NAME = ""AlterIDFilter"">$AlterId &gt; " + maxAlterId.ToString() + @"</SYSTEM>" +
                                    @"</TDLMESSAGE>" +
                                @"</TDL>" +
                            @"</DESC>" +
                        @"</BODY>" +
                    @"</ENVELOPE>";

            return XMLRequest(requestXML);
        }

        /// <summary>
        /// Exports sales-order vouchers in the date range whose AlterID is above maxAlterId from a
        /// single collection, adding an IsSalesOrder flag, RemoteId2 taken from $RemoteGuid and the
        /// caller's fields. Object modifications attach a ledger guid to each LedgerEntry, a stock
        /// item guid to each InventoryEntry and the party ledger guid to each Voucher.
        /// </summary>
        internal string GetOrderStatus(string companyName, string fields, DateTime startDate, DateTime endDate, int maxAlterId)
        {
            string[] fieldsArray = fields.Split(',');

            string requestXML = @"<ENVELOPE>" +
                @"<HEADER>" +
                    @"<VERSION>1</VERSION>" +
                    @"<TALLYREQUEST>EXPORT</TALLYREQUEST>" +
                    @"<TYPE>COLLECTION</TYPE>" +
                    @"<ID>Remote Collection</ID>" +
                @"</HEADER>" +
                @"<BODY>" +
                    @"<DESC>" +
                        @"<STATICVARIABLES>" +
                            @"<SVEXPORTFORMAT>$$SysName:XML</SVEXPORTFORMAT>" +
                            @"<SVCURRENTCOMPANY>" + SecurityElement.Escape(companyName) + @"</SVCURRENTCOMPANY>" +
                            @"<SVFROMDATE TYPE=""Date"">" + startDate.ToString("dd-MMM-yyyy") + @"</SVFROMDATE>" +
                            @"<SVTODATE TYPE=""Date"">" + endDate.ToString("dd-MMM-yyyy") + @"</SVTODATE>" +
                        @"</STATICVARIABLES>" +
                        @"<TDL>" +
                            @"<TDLMESSAGE>" +
                                @"<COLLECTION NAME = ""Remote Collection"" ISINITIALIZE=""Yes"">" +
                                    @"<TYPE>VOUCHER</TYPE>" +
                                    @"<METHOD>IsSalesOrder:$$IsSalesOrder:$VoucherTypeName</METHOD>" +
                                    @"<METHOD>RemoteId2:$RemoteGuid</METHOD>";

            foreach (string fieldName in fieldsArray)
            {
                requestXML = requestXML + "<NATIVEMETHOD>" + fieldName + "</NATIVEMETHOD>";
            }

            // Both filters listed on the collection are defined as SYSTEM formulas right after it.
            // The AlterID test is strict, so maxAlterId 300 returns AlterID 301 and up.
            requestXML = requestXML + @"<FILTERS>MasterAlterID</FILTERS><FILTERS>VoucherTypeFilter</FILTERS>" +
                                @"</COLLECTION>" +
                                @"<SYSTEM TYPE = ""Formulae"" NAME = ""MasterAlterID"">$AlterID &gt; " + maxAlterId.ToString() + @"</SYSTEM>" +
                                @"<SYSTEM TYPE = ""Formulae"" NAME = ""VoucherTypeFilter"">$$IsSalesOrder:$VoucherTypeName</SYSTEM>" +
                                @"<OBJECT NAME = ""LedgerEntry"" ISMODIFY = ""Yes"">" +
                                    @"<LOCALFORMULA>LedgerGuid:$Guid:Ledger:$LedgerName</LOCALFORMULA>" +
                                @"</OBJECT>" +
                                @"<OBJECT NAME=""InventoryEntry"" ISMODIFY=""Yes"">" +
                                    @"<LOCALFORMULA>StockItemGuid:$Guid:StockItem:$StockItemName</LOCALFORMULA>" +
                                @"</OBJECT>" +
                                @"<OBJECT NAME=""Voucher"" ISMODIFY=""Yes"">" +
                                    @"<LOCALFORMULA>PartyLedgerGuid:$Guid:Ledger:$PartyLedgerName</LOCALFORMULA>" +
                                @"</OBJECT>" +
                            @"</TDLMESSAGE>" +
                        @"</TDL>" +
                    @"</DESC>" +
                @"</BODY>" +
            @"</ENVELOPE>";

            return XMLRequest(requestXML);
        }

        /// <summary>
        /// Exports VoucherType objects of the company with their MasterID, StatVal and CancVal for
        /// the date range. A null or empty voucherTypeName leaves the collection unfiltered and
        /// returns every voucher type; any other value returns only the type whose $Name equals it.
        /// </summary>
        internal string GetVoucherStatistics(string companyName, DateTime startDate, DateTime endDate, string voucherTypeName)
        {
            string requestXML = @"<ENVELOPE>" +
                        @"<HEADER>" +
                            @"<VERSION>1</VERSION>" +
                            @"<TALLYREQUEST>EXPORT</TALLYREQUEST>" +
                            @"<TYPE>COLLECTION</TYPE>" +
                            @"<ID>STATVchType1</ID>" +
                        @"</HEADER>" +
                        @"<BODY>" +
                            @"<DESC>" +
                                @"<STATICVARIABLES>" +
                                    @"<SVEXPORTFORMAT>$$SysName:XML</SVEXPORTFORMAT>" +
                                    @"<SVCURRENTCOMPANY>" + SecurityElement.Escape(companyName) + @"</SVCURRENTCOMPANY>" +
                                    @"<SVFROMDATE TYPE=""Date"">" + startDate.ToString("dd-MMM-yyyy") + @"</SVFROMDATE>" +
                                    @"<SVTODATE TYPE=""Date""> " + endDate.ToString("dd-MMM-yyyy") + @"</SVTODATE>" +
                                    @" </STATICVARIABLES>" +
                                @"<TDL>" +
                                    @"<TDLMESSAGE>" +
                                        @"<COLLECTION NAME = ""STATVchType1"" ISINITIALIZE=""Yes"">" +
                                            @"<TYPE>VoucherType</TYPE>";

            // An empty FILTERS element refers to no formula, so nothing is filtered;
            // VoucherTypeNameFilter is still declared below, but in this case nothing refers to
            // it.
            if (string.IsNullOrEmpty(voucherTypeName))
            {
                requestXML += @"<FILTERS></FILTERS>";
            }
            else
            {
                requestXML += @"<FILTERS>VoucherTypeNameFilter</FILTERS>";
            }

            // The name is escaped with SecurityElement.Escape and placed inside double quotes in
            // the formula; entities such as &amp; turn back into the original characters when the
            // request XML is parsed, before the formula is read.
            requestXML = requestXML + @"<NATIVEMETHOD>MasterID</NATIVEMETHOD>" +
                                            @"<NATIVEMETHOD>StatVal</NATIVEMETHOD>" +
                                            @"<NATIVEMETHOD>CancVal</NATIVEMETHOD>" +
                                        @"</COLLECTION>" +
                                        @"<SYSTEM TYPE =""Formulae"" NAME=""VoucherTypeNameFilter"">$Name = """ + SecurityElement.Escape(voucherTypeName) + @"""</SYSTEM>" +
                                    @"</TDLMESSAGE>" +
                                @"</TDL>" +
                            @"</DESC>" +
                        @"</BODY>" +
                    @"</ENVELOPE>";

            return XMLRequest(requestXML);
        }

        /// <summary>
        /// Returns the caller's fields for the company whose $Name equals companyName. No
        /// SVCURRENTCOMPANY is set; instead Remote Collection 1 gathers Company objects and Remote
        /// Collection 2, named in the header ID, draws from it and applies CompanyFilter. The
        /// spaces around the header values are part of the request text as written.
        /// </summary>
        internal string GetCompanyDetails(string companyName, string fields)
        {
            string[] fieldsArray = fields.Split(',');

            string requestXML = @"<ENVELOPE>" +
                @"<HEADER>" +
                    @"<VERSION> 1 </VERSION>" +
                    @"<TALLYREQUEST> EXPORT </TALLYREQUEST>" +
                    @"<TYPE> COLLECTION </TYPE>" +
                    @"<ID> Remote Collection 2 </ID>" +
                @"</HEADER>" +
                @"<BODY>" +
                    @"<DESC>" +
                        @"<STATICVARIABLES>" +
                            @"<SVEXPORTFORMAT>$$SysName: XML </SVEXPORTFORMAT>" +
                        @"</STATICVARIABLES>" +
                        @"<TDL>" +
                            @"<TDLMESSAGE>" +
                                @"<COLLECTION NAME = ""Remote Collection 1"" ISINITIALIZE = ""Yes"">" +
                                    @"<TYPE> Company </TYPE>" +
                                    @"<BELONGSTO> Yes </BELONGSTO>" +
                                @"</COLLECTION>" +
                                @"<COLLECTION NAME = ""Remote Collection 2"" ISINITIALIZE = ""Yes"">" +
                                    @"<SOURCECOLLECTION> Remote Collection 1 </SOURCECOLLECTION>";

            foreach (string fieldName in fieldsArray)
            {
                requestXML = requestXML + "<NATIVEMETHOD>" + fieldName + "</NATIVEMETHOD>";
            }

            // CompanyFilter compares $Name with the escaped company name inside single quotes,
            // limiting the exported collection to the company that matches.
            requestXML = requestXML + @"<FILTERS>CompanyFilter</FILTERS>" +
                                @"</COLLECTION>" +
                                @"<SYSTEM TYPE = ""Formulae"" NAME = ""CompanyFilter"">$Name = '" + SecurityElement.Escape(companyName) + @"' </SYSTEM>" +
                            @"</TDLMESSAGE>" +
                        @"</TDL>" +
                    @"</DESC>" +
                @"</BODY>" +
            @"</ENVELOPE>";

            return XMLRequest(requestXML);
        }

        /// <summary>
        /// Fetches the GST registration number through three collections: Remote Collection 0 holds
        /// the companies matching CompanyFilter by name, Remote Collection 1 holds Tax Unit objects
        /// with GSTREGNUMBER, and Remote Collection 2, named in the header ID, lists both in its
        /// COLLECTIONS element. No date range or current company is set, and the reply XML is
        /// returned unparsed for the caller to read the number from.
        /// </summary>
        internal string GetGSTNumber(string companyName)
        {
            string requestXML = @"<ENVELOPE>" +
                    @"<HEADER>" +
                        @"<VERSION> 1 </VERSION>" +
                        @"<TALLYREQUEST> EXPORT </TALLYREQUEST>" +
                        @"<TYPE> COLLECTION </TYPE>" +
                        @"<ID> Remote Collection 2 </ID>" +
                    @"</HEADER>" +
                    @"<BODY>" +
                        @"<DESC>" +
                            @"<STATICVARIABLES>" +
                                @"<SVEXPORTFORMAT>$$SysName: XML </SVEXPORTFORMAT>" +
                            @"</STATICVARIABLES>" +
                            @"<TDL>" +
                                @"<TDLMESSAGE>" +
                                    @"<COLLECTION NAME = ""Remote Collection 0"" ISINITIALIZE = ""Yes"">" +
                                        @"<TYPE> Company </TYPE>" +
                                        @"<BELONGSTO> Yes </BELONGSTO>" +
                                        @"<Filters> CompanyFilter </Filters>" +
                                    @"</COLLECTION>" +
                                    @"<COLLECTION NAME = ""Remote Collection 1"" ISINITIALIZE = ""Yes"">" +
                                        @"<TYPE> Tax Unit </TYPE>" +
                                        @"<NATIVEMETHOD> GSTREGNUMBER </NATIVEMETHOD>" +
                                    @"</COLLECTION>" +
                                    @"<COLLECTION NAME = ""Remote Collection 2"" ISINITIALIZE = ""Yes"">" +
                                        @"<COLLECTIONS> Remote Collection 1:Remote Collection 0 </COLLECTIONS>" +
                                    @"</COLLECTION>" +
                                    @"<SYSTEM TYPE = ""Formulae"" NAME = ""CompanyFilter"" >$Name = '" + SecurityElement.Escape(companyName) + @"' </SYSTEM>" +
                                @"</TDLMESSAGE>" +
                            @"</TDL>" +
                        @"</DESC>" +
                    @"</BODY>" +
                @"</ENVELOPE>";

            return XMLRequest(requestXML);
        }

        /// <summary>
        /// Exports the bank allocations of one voucher. VouchersCollection gathers the company's
        /// vouchers between fromDate and toDate, and BankAllocationsCollection walks LedgerEntries
        /// and then BankAllocations, giving one row per allocation with its voucher's number, date,
        /// guid and master id and the ledger name. VoucherGuidFilter keeps rows whose voucher guid
        /// equals voucherGuid, so the date range has to include that voucher's date or the reply is
        /// empty.
        /// </summary>
        internal string GetBankDetails(string companyName, DateTime fromDate, DateTime toDate, string voucherGuid, string fields)
        {
            string[] fieldsArray = fields.Split(',');

            string requestXML = @"<ENVELOPE>" +
                                @"<HEADER>" +
                                    @"<VERSION>1</VERSION>" +
                                    @"<TALLYREQUEST>EXPORT</TALLYREQUEST>" +
                                    @"<TYPE>COLLECTION</TYPE>" +
                                    @"<ID>BankAllocationsCollection</ID>" +
                                @"</HEADER>" +
                                @"<BODY>" +
                                    @"<DESC>" +
                                        @"<STATICVARIABLES>" +
                                            @"<SVEXPORTFORMAT>$$SysName:XML</SVEXPORTFORMAT>" +
                                            @"<SVCURRENTCOMPANY>" + SecurityElement.Escape(companyName) + @"</SVCURRENTCOMPANY>" +
                                            @"<SVFROMDATE TYPE=""Date"">" + fromDate.ToString("dd-MMM-yyyy") + @"</SVFROMDATE>" +
                                            @"<SVTODATE TYPE=""Date"">" + toDate.ToString("dd-MMM-yyyy") + @"</SVTODATE>" +
                                        @"</STATICVARIABLES>" +
                                        @"<TDL>" +
                                            @"<TDLMESSAGE>" +
                                                @"<COLLECTION NAME = ""VouchersCollection"" ISINITIALIZE=""Yes"">" +
                                                    @"<TYPE>VOUCHERS</TYPE>" +
                                                    @"<BELONGSTO>Yes</BELONGSTO>" +
                                                    @"<CHILDOF>##SVCURRENTCOMPANY</CHILDOF>" +
                                                @"</COLLECTION>" +
                                                @"<COLLECTION NAME = ""BankAllocationsCollection"" ISINITIALIZE=""Yes"">" +
                                                    @"<SOURCECOLLECTION>VouchersCollection</SOURCECOLLECTION>" +
                                                    @"<WALK>LedgerEntries, BankAllocations</WALK>" +
                                                    @"<METHOD>VoucherNo:$vouchernumber</METHOD>" +
                                                    @"<METHOD>VoucherDate:$Date</METHOD>" +
                                                    @"<METHOD>VoucherGuid:$guid</METHOD>" +
                                                    @"<METHOD>VoucherMasterId:$masterId</METHOD>" +
                                                    @"<METHOD>LedgerName: $.LedgerName</METHOD>";

            foreach (string fieldName in fieldsArray)
            {
                requestXML = requestXML + "<NATIVEMETHOD>" + fieldName + "</NATIVEMETHOD>";
            }

            // LedgerMasterID is added to every Ledger Entry, and the guid is compared as a
            // single-quoted string literal after escaping.
            requestXML = requestXML + @"<FILTERS>VoucherGuidFilter</FILTERS>" +
                                                @"</COLLECTION>" +
                                                @"<OBJECT NAME=""Ledger Entry"" ISMODIFY=""Yes"">" +
                                                    @"<LOCALFORMULA>LedgerMasterID:$MasterID:Ledger:$LedgerName</LOCALFORMULA>" +
                                                @"</OBJECT>" +
                                                @"<SYSTEM TYPE =""Formulae"" NAME=""VoucherGuidFilter"">$VoucherGuid = '" + SecurityElement.Escape(voucherGuid) + @"'</SYSTEM>" +
                                            @"</TDLMESSAGE>" +
                                        @"</TDL>" +
                                    @"</DESC>" +
                                @"</BODY>" +
                            @"</ENVELOPE>";


            return XMLRequest(requestXML);
        }

        /// <summary>
        /// Exports every ledger of the company, with no filter, giving id, name, guid, parent group
        /// and closing balance. Only SVTODATE is set, so balances are as of toDate. The balance is
        /// multiplied by -1, so a stored -2500 is exported as 2500 and 1200 as -1200.
        /// </summary>
        internal string GetCustomerOutstanding(string companyName, DateTime toDate)
        {
            string requestXML = @"<ENVELOPE>" +
                        @"<HEADER>" +
                            @"<VERSION>1</VERSION>" +
                            @"<TALLYREQUEST>EXPORT</TALLYREQUEST>" +
                            @"<TYPE>COLLECTION</TYPE>" +
                            @"<ID>LedgerOutstandingCollection</ID>" +
                        @"</HEADER>" +
                        @"<BODY>" +
                            @"<DESC>" +
                                @"<STATICVARIABLES>" +
                                    @"<SVEXPORTFORMAT>$$SysName:XML</SVEXPORTFORMAT>" +
                                    @"<SVCURRENTCOMPANY>" + SecurityElement.Escape(companyName) + @"</SVCURRENTCOMPANY>" +
                                    @"<SVTODATE TYPE=""Date"">" + toDate.ToString("dd-MMM-yyyy") + @"</SVTODATE>" +
                                @"</STATICVARIABLES>" +
                                @"<TDL>" +
                                    @"<TDLMESSAGE>" +
                                        @"<COLLECTION NAME = ""LedgerOutstandingCollection"" ISINITIALIZE=""Yes"">" +
                                            @"<SOURCECOLLECTION>Ledger</SOURCECOLLECTION>" +
                                            @"<METHOD>LedgerId:$MasterId</METHOD>" +
                                            @"<METHOD>LedgerName:$Name</METHOD>" +
                                            @"<METHOD>LedgerGuid:$Guid</METHOD>" +
                                            @"<METHOD>LedgerGroup:$Parent</METHOD>" +
                                            @"<METHOD>ClosingBalance:$ClosingBalance * -1</METHOD>" +
                                        @"</COLLECTION>" +
                                    @"</TDLMESSAGE>" +
                                @"</TDL>" +
                            @"</DESC>" +
                        @"</BODY>" +
                    @"</ENVELOPE>";

            return XMLRequest(requestXML);
        }

        /// <summary>
        /// Exports batch-level stock for one stock item. StockItem11 holds the stock items whose
        /// MasterID equals masterId, StockItemFilteredName takes the Name of its first entry
        /// through $$CollectionField, and the exported STATVchType11 collection lists the Batch
        /// objects under that item, with godown, closing balance and closing value for the date
        /// range. The collections and formulas refer to each other by name, so renaming one means
        /// renaming every use.
        /// </summary>
        internal string GetStock(string companyName, DateTime startDate, DateTime endDate, int masterId)
        {
            string requestXML = @"<ENVELOPE>" +
                        @"<HEADER>" +
                            @"<VERSION>1</VERSION>" +
                            @"<TALLYREQUEST>EXPORT</TALLYREQUEST>" +
                            @"<TYPE>COLLECTION</TYPE>" +
                            @"<ID>STATVchType11</ID>" +
                        @"</HEADER>" +
                        @"<BODY>" +
                            @"<DESC>" +
                                @"<STATICVARIABLES>" +
                                    @"<SVEXPORTFORMAT>$$SysName:XML</SVEXPORTFORMAT>" +
                                    @"<SVCURRENTCOMPANY>" + SecurityElement.Escape(companyName) + @"</SVCURRENTCOMPANY>" +
                                    @"<SVFROMDATE TYPE=""Date"">" + startDate.ToString("dd-MMM-yyyy") + @"</SVFROMDATE>" +
                                    @"<SVTODATE TYPE=""Date""> " + endDate.ToString("dd-MMM-yyyy") + @"</SVTODATE>" +
                                    @" </STATICVARIABLES>" +
                                @"<TDL>" +
                                    @"<TDLMESSAGE>" +
                                        @"<COLLECTION NAME = ""STATVchType11"" ISINITIALIZE=""Yes"">" +
                                            @"<TYPE>Batch</TYPE>" +
                                            @"<CHILDOF>@@StockItemFilteredName</CHILDOF>" +
                                            @"<FILTERS></FILTERS>" +
                                            @"<NATIVEMETHOD>Name</NATIVEMETHOD>" +
                                            @"<NATIVEMETHOD>Guid</NATIVEMETHOD>" +
                                            @"<NATIVEMETHOD>GodownName</NATIVEMETHOD>" +
                                            @"<NATIVEMETHOD>ClosingBalance</NATIVEMETHOD>" +
                                            @"<NATIVEMETHOD>ClosingValue</NATIVEMETHOD>" +
                                            @"<NATIVEMETHOD>BatchName</NATIVEMETHOD>" +
                                        @"</COLLECTION>" +
                                        @"<COLLECTION NAME = ""StockItem11"" ISINITIALIZE=""Yes"">" +
                                            @"<TYPE>StockItem</TYPE>" +
                                            @"<NATIVEMETHOD>Name</NATIVEMETHOD>" +
                                            @"<FILTERS>MasterAlterID</FILTERS>" +
                                        @"</COLLECTION>" +
                                        @"<SYSTEM TYPE =""Formulae"" NAME=""MasterAlterID"">$MasterID = " + masterId.ToString() + @"</SYSTEM>" +
                                        @"<SYSTEM TYPE =""Formulae"" NAME=""StockItemFilteredName"">$$CollectionField:$Name:1:StockItem11</SYSTEM>" +
                                    @"</TDLMESSAGE>" +
                                @"</TDL>" +
                            @"</DESC>" +
                        @"</BODY>" +
                    @"</ENVELOPE>";

            return XMLRequest(requestXML);
        }

        /// <summary>
        /// Exports receipt vouchers of the company between the two dates with the caller's fields,
        /// an IsReceipt flag and the voucher master id. There is no AlterID condition, so each call
        /// returns every receipt in the window. As in GetInvoice, Remote Collection 1 supplies the
        /// vouchers and Remote Collection 2, named in the header ID, filters them.
        /// </summary>
        internal string GetReceipts(string companyName, DateTime startVoucherDate, DateTime endVoucherDate, string fields)
        {
            string[] fieldsArray = fields.Split(',');

            string requestXML = @"<ENVELOPE>" +
                        @"<HEADER>" +
                            @"<VERSION>1</VERSION>" +
                            @"<TALLYREQUEST>EXPORT</TALLYREQUEST>" +
                            @"<TYPE>COLLECTION</TYPE>" +
                            @"<ID>Remote Collection 2</ID>" +
                        @"</HEADER>" +
                        @"<BODY>" +
                            @"<DESC>" +
                                @"<STATICVARIABLES>" +
                                    @"<SVEXPORTFORMAT>$$SysName:XML</SVEXPORTFORMAT>" +
                                    @"<SVCURRENTCOMPANY>" + SecurityElement.Escape(companyName) + @"</SVCURRENTCOMPANY>" +
                                    @"<SVFROMDATE TYPE = ""Date"">" + startVoucherDate.ToString("dd-MMM-yyyy") + @"</SVFROMDATE>" +
                                    @"<SVTODATE TYPE = ""Date"">" + endVoucherDate.ToString("dd-MMM-yyyy") + @"</SVTODATE>" +
                                @"</STATICVARIABLES>" +
                                @"<TDL>" +
                                    @"<TDLMESSAGE>" +
                                        @"<COLLECTION NAME = ""Remote Collection 1"" ISINITIALIZE =""Yes"">" +
                                            @"<TYPE>VOUCHERS</TYPE>" +
                                            @"<BELONGSTO>Yes</BELONGSTO>" +
                                            @"<CHILDOF>##SVCURRENTCOMPANY</CHILDOF>" +
                                        @"</COLLECTION>" +
                                        @"<COLLECTION NAME = ""Remote Collection 2"" ISINITIALIZE = ""Yes"">" +
                                            @"<SOURCECOLLECTION>Remote Collection 1</SOURCECOLLECTION>";

            foreach (string fieldName in fieldsArray)
            {
                requestXML = requestXML + "<NATIVEMETHOD>" + fieldName + "</NATIVEMETHOD>";
            }

            // VoucherTypeFilter is the only filter on this collection, and it is defined directly
            // after the collection that lists it.
            requestXML += @"<METHOD>IsReceipt: $$IsReceipt:$VoucherTypeName</METHOD>" +
                                            @"<METHOD>VoucherMasterId:$masterId</METHOD>" +
                                            @"<FILTERS>VoucherTypeFilter</FILTERS>" +
                                        @"</COLLECTION>" +
                                        @"<SYSTEM TYPE =""Formulae"" NAME=""VoucherTypeFilter"">$$IsReceipt:$VoucherTypeName</SYSTEM>" +
                                    @"</TDLMESSAGE>" +
                                @"</TDL>" +
                            @"</DESC>" +
                        @"</BODY>" +
                    @"</ENVELOPE>";

            return XMLRequest(requestXML);
        }

        #endregion ------------------------------------------
    }
}
