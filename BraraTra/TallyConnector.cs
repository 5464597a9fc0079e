/*
 * Builds XML request envelopes and sends each one through XMLRequest, which posts UTF-16 text to
 * the address from TallyConnectionParameters and returns the response body as a string. Most
 * methods hand that raw XML back for Parser to read; the company methods extract names from it.
 * Names placed in element text are escaped with SecurityElement.Escape, while importType and
 * masterType are inserted as given, so they must hold no XML special characters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Net;
using System.Security;
using System.Xml;
using BeltaTix;
using BeltaTix.Reports;

namespace BraraTra
{
    static class TallyConnector
    {
        #region Request Helpers
        /// <summary>
        /// Posts the envelope with a "Unicode: YES" header and reads the reply as UTF-16, with a
        /// one-hour timeout (3,600,000 ms). Any exception, including the one GetResponse throws for
        /// an HTTP error status, returns the fixed ERROR element instead. Callers therefore always
        /// get loadable XML and detect failure only by the absence of the elements they expect.
        /// </summary>
        internal static string XMLRequest(string RequestXML)
        {
            string _strConnectionString = TallyConnectionParameters.tallyHTTPConnectionString;

            try
            {
                HttpWebRequest httpRequest = (HttpWebRequest)WebRequest.Create(_strConnectionString);

                httpRequest.Timeout = 3600000;

                httpRequest.ContentType = "text/xml";
                httpRequest.Headers.Add("Unicode", "YES");
                httpRequest.Accept = "application/xml";
                httpRequest.Method = "POST";

                byte[] requestBytes = Encoding.Unicode.GetBytes(RequestXML);
                // ContentLength is the byte count, two bytes per UTF-16 code unit, so 100
                // characters send 200 bytes.
                httpRequest.ContentLength = requestBytes.Length;
                Stream requestStream = httpRequest.GetRequestStream();
                requestStream.Write(requestBytes, 0, requestBytes.Length);
                requestStream.Close();

                HttpWebResponse httpResponse = (HttpWebResponse)httpRequest.GetResponse();
                Stream responseStream = httpResponse.GetResponseStream();

                StreamReader srRespVoucherData = new StreamReader(responseStream, Encoding.Unicode);
                string strResponse = srRespVoucherData.ReadToEnd();

                srRespVoucherData.Close();

                responseStream.Close();
                httpResponse.Close();

                return strResponse;
            }
            catch (Exception)
            {
                return "<ERROR>Error in XML Request</ERROR>";
            }
        }

        /// <summary>
        /// Sends a Trial Balance export that asks for XML format and discards the reply.
        /// </summary>
        static void SetXmlFormat()
        {
            XMLRequest("<ENVELOPE>" +
                        "   <HEADER>" +
                        "       <VERSION>1</VERSION>" +
                        "       <TALLYREQUEST>Export</TALLYREQUEST>" +
                        "       <TYPE>Data</TYPE>" +
                        "       <ID>Trial Balance</ID>" +
                        "   </HEADER>" +
                        "   <BODY>" +
                        "       <DESC>" +
                        "           <STATICVARIABLES>" +
                        "               <SVEXPORTFORMAT>$$Sysname:XML</SVEXPORTFORMAT>" +
                        "           </STATICVARIABLES>" +
                        "       </DESC>" +
                        "   </BODY>" +
                        "</ENVELOPE>");
        }

        #endregion

        #region Companies
        /// <summary>
        /// Uses == on each slot of the array, so the match is exact and case-sensitive, and the
        /// array's null slots never match a non-null name.
        /// </summary>
        internal static bool IsCompanyOpenInTally(string companyName)
        {
            foreach (var openCompany in GetCompaniesOpenInTally())
            {
                if (openCompany == companyName)
                {
                    return true;
                }
            }

            return false;
        }
        /// <summary>
        /// Returns a 50-slot array filled from the front; unused slots stay null, so callers must
        /// skip nulls. The first request reads every COMPANYNAME element anywhere in the reply.
        /// </summary>
        internal static string[] GetCompaniesOpenInTally()
        {
            string[] companies = new string[50];

            //Tally ERP 9(Silver Release 2) provides collection of loaded companies with Export Data -> 'List of Companies' 
            string strResult = XMLRequest("<ENVELOPE><HEADER><TALLYREQUEST>Export Data</TALLYREQUEST></HEADER><BODY><EXPORTDATA><REQUESTDESC><REPORTNAME>List of Companies</REPORTNAME><SVEXPORTFORMAT>$$SysName:XML</SVEXPORTFORMAT></REQUESTDESC></EXPORTDATA></BODY></ENVELOPE>");
            XmlDocument xmldoc = new XmlDocument();
            xmldoc.XmlResolver = null;
            // A failed request still yields the ERROR element, which loads and has no COMPANYNAME
            // elements.
            xmldoc.LoadXml(strResult);

            XmlNodeList elements = xmldoc.GetElementsByTagName("COMPANYNAME");

            if (elements.Count > 0)
            {
                for (int i = 0; i < elements.Count; i++)
                {
                    companies[i] = elements[i].InnerText; ;
                }
            }


            //Try Prime or later version with collection 
            string test = XMLRequest(@"");
            // The collection request runs only when the first request found no names and the probe
            // reply contains the running-server marker; otherwise the first array is returned,
            // possibly all null.
            if (elements.Count == 0 && test.Contains("<RESPONSE>TallyPrime Server is Running</RESPONSE>"))
            {
                strResult = XMLRequest(@"<ENVELOPE>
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
                            ");

                XmlDocument xmldoc2 = new XmlDocument();
                xmldoc2.XmlResolver = null;
                xmldoc2.LoadXml(strResult);

                XmlNodeList elements2 = xmldoc2.GetElementsByTagName("COMPANY");

                if (elements2.Count > 0)
                {
                    var cnt = 0;
                    foreach (var element in elements2)
                    {
                        var collection = element as System.Xml.XmlElement;
                        // COMPANY elements without a NAME attribute are skipped without using a
                        // slot, so the names stay packed at the front.
                        var attribute = collection.Attributes["NAME"];
                        if (attribute != null)
                        {
                            companies[cnt] = attribute.Value;
                            cnt++;
                        }
                    }
                    return companies;
                }                
            }

            return companies;
        }

        /// <summary>
        /// Returns the raw CompanyInfo reply; characters such as '&amp;' or '&lt;' in the company
        /// name become entities.
        /// </summary>
        internal static string GetCompanyInfo(string companyName)
        {
            return XMLRequest(@"
                    <ENVELOPE>
                    <HEADER>
                    <TALLYREQUEST>Export Data</TALLYREQUEST>
                    </HEADER>
                    <BODY>
                    <EXPORTDATA>
                    <REQUESTDESC>
                    <REPORTNAME>CompanyInfo</REPORTNAME>
                    <STATICVARIABLES>
                    <COMPANYNAME>" + SecurityElement.Escape(companyName) + @"</COMPANYNAME>
                    <SVEXPORTFORMAT>$$SysName:XML</SVEXPORTFORMAT>
                    </STATICVARIABLES>
                    </REQUESTDESC>
                    </EXPORTDATA>
                     </BODY>
                    </ENVELOPE>");
        }
        #endregion

        #region Masters
        /// <summary>
        /// Requests the List of Accounts export with AccountType set to importType.
        /// </summary>
        internal static string GetMasters(string companyName, string importType)
        {
            string strXMLData;

            // make sure you replace &, >, <, ", ' with esacpe characters.
            strXMLData = "<ENVELOPE>" +
                        "   <HEADER>" +
                        "       <VERSION>1</VERSION>" +
                        "       <TALLYREQUEST>Export</TALLYREQUEST>" +
                        "       <TYPE>Data</TYPE>" +
                        "       <ID>List of Accounts</ID>" +
                        "   </HEADER>" +
                        "   <BODY>" +
                        "       <DESC>" +
                        "           <STATICVARIABLES>" +
                        "               <SVCURRENTCOMPANY>" + SecurityElement.Escape(companyName) + "</SVCURRENTCOMPANY>" +
                        "               <AccountType>" + importType + "</AccountType>" +
                        "               <SVEXPORTFORMAT>$$Sysname:XML</SVEXPORTFORMAT>" +
                        "           </STATICVARIABLES>" +
                        "       </DESC>" +
                        "   </BODY>" +
                        "</ENVELOPE>";

            return XMLRequest(strXMLData);
        }

        /// <summary>
        /// Same request as the overload above, with SVALTERID set to the decimal text of alterID.
        /// </summary>
        internal static string GetMasters(string companyName, string importType, long alterID)
        {
            string strXMLData;

            // make sure you replace &, >, <, ", ' with esacpe characters.
            strXMLData = "<ENVELOPE>" +
                        "   <HEADER>" +
                        "       <VERSION>1</VERSION>" +
                        "       <TALLYREQUEST>Export</TALLYREQUEST>" +
                        "       <TYPE>Data</TYPE>" +
                        "       <ID>List of Accounts</ID>" +
                        "   </HEADER>" +
                        "   <BODY>" +
                        "       <DESC>" +
                        "           <STATICVARIABLES>" +
                        "               <SVCURRENTCOMPANY>" + SecurityElement.Escape(companyName) + "</SVCURRENTCOMPANY>" +
                        "               <AccountType>" + importType + "</AccountType>" +
                        "               <SVALTERID>" + alterID + "</SVALTERID>" +
                        "               <SVEXPORTFORMAT>$$Sysname:XML</SVEXPORTFORMAT>" +
                        "           </STATICVARIABLES>" +
                        "       </DESC>" +
                        "   </BODY>" +
                        "</ENVELOPE>";

            return XMLRequest(strXMLData);
        }

        /// <summary>
        /// Builds a collection request for masterType with one NATIVEMETHOD for each
        /// comma-separated entry in fields and a fixed date range. Entries are not trimmed, so
        /// "NAME, PARENT" sends "NAME" and " PARENT".
        /// </summary>
        internal static string GetMasters(string companyName, long alterID, string masterType, string fields)
        {
            string[] str = fields.Split(',');

            // make sure you replace &, >, <, ", ' with esacpe characters.
            
            string strXMLData = "<ENVELOPE>" +
                    "<HEADER>" +
                    "<VERSION>1</VERSION>" +
                    "<TALLYREQUEST>EXPORT</TALLYREQUEST>" +
                    "<TYPE>COLLECTION</TYPE>" +
                    "<ID>Remote Collection</ID>" +
                    "</HEADER>" +
                    "<BODY>" +
                    "<DESC>" +
                    "<STATICVARIABLES>" +
                        "<SVEXPORTFORMAT>$$SysName:XML</SVEXPORTFORMAT>" +
                        "<SVCURRENTCOMPANY>" + SecurityElement.Escape(companyName) + "</SVCURRENTCOMPANY>" +
                        "<SVFROMDATE TYPE=\"Date\">1-Apr-2001</SVFROMDATE>" +
                        "<SVTODATE TYPE=\"Date\">31-Mar-2030</SVTODATE>" +
                        "</STATICVARIABLES>" +
                    "<TDL>" +
                    "<TDLMESSAGE>" +
                    "<COLLECTION NAME = \"Remote Collection\" ISINITIALIZE=\"Yes\">" +
                    "<TYPE>" + masterType + "</TYPE>";


            foreach (string strFld in str)
            {
                strXMLData = strXMLData + "<NATIVEMETHOD>" + strFld + "</NATIVEMETHOD>";
            }

            // The filter keeps only objects whose $AlterID exceeds alterID; with 120 the formula
            // reads "$AlterID > 120", and a literal '>' is valid in element text.
            strXMLData = strXMLData + "<FILTERS>MasterAlterID</FILTERS>" +                        
                        "</COLLECTION>" +
                        "<SYSTEM TYPE =\"Formulae\" NAME=\"MasterAlterID\">$AlterID > " +
                            alterID.ToString() + "</SYSTEM>" +
                        "</TDLMESSAGE>" +
                        "</TDL>" +
                        "</DESC>" +
                        "</BODY>" +
                    "</ENVELOPE>";

            return XMLRequest(strXMLData);
        }

        #endregion

        #region Transactions
        /// <summary>
        /// Requests the Daybook for one date, written as yyyyMMdd digits with no separators, with
        /// alterID in SVALTERID.
        /// </summary>
        internal static string GetAlteredTransactions(string companyName, DateTime date, long alterID)
        {
            string strXMLData;

            // make sure you replace &, >, <, ", ' with esacpe characters.
            strXMLData = "<ENVELOPE>" +
                        "<HEADER>" +
                        "<VERSION>1</VERSION>" +
                        "<TALLYREQUEST>Export</TALLYREQUEST>" +
                        "<TYPE>Data</TYPE>" +
                        "<ID>Daybook</ID>" +
                        "</HEADER>" +
                        "<BODY><DESC>" +
                        "<STATICVARIABLES><SVEXPORTFORMAT>$$Sysname:XML</SVEXPORTFORMAT>" +
                        "<SVCURRENTCOMPANY>" + SecurityElement.Escape(companyName) + "</SVCURRENTCOMPANY>" +
                        "<SVCURRENTDATE TYPE=\"DATE\">" + date.ToString("yyyyMMdd") + "</SVCURRENTDATE>" +
                        "<SVALTERID>" + alterID.ToString() + "</SVALTERID>" +
                        "</STATICVARIABLES>" +
                        "</DESC>" +
                        "</BODY>" +
                        "</ENVELOPE>";

            return XMLRequest(strXMLData);
        }

        /// <summary>
        /// Requests the GetAlteredVoucherDates report with SVALTERID set to alterID.
        /// </summary>
        internal static string GetAlteredDates(string companyName, long alterID)
        {
            string strXMLData;

            // make sure you replace &, >, <, ", ' with esacpe characters.
            strXMLData = "<ENVELOPE>" +
                        "<HEADER>" +
                        "<VERSION>1</VERSION>" +
                        "<TALLYREQUEST>Export</TALLYREQUEST>" +
                        "<TYPE>Data</TYPE>" +
                        "<ID>GetAlteredVoucherDates</ID>" +
                        "</HEADER>" +
                        "<BODY><DESC>" +
                        "<STATICVARIABLES><SVEXPORTFORMAT>$$Sysname:XML</SVEXPORTFORMAT>" +
                        "<SVCURRENTCOMPANY>" + SecurityElement.Escape(companyName) + "</SVCURRENTCOMPANY>" +
                        "<SVALTERID>" + alterID.ToString() + "</SVALTERID>" +
                        "</STATICVARIABLES>" +
                        "</DESC>" +
                        "</BODY>" +
                        "</ENVELOPE>";

            return XMLRequest(strXMLData);
        }

        /// <summary>
        /// Requests TransactionInfo for the range, with both ends written as yyyyMMdd.
        /// </summary>
        internal static string GetVoucherList(string companyName, DateTime startingFrom, DateTime endingAt)
        {
            string strXMLData;
                 
            // make sure you replace &, >, <, ", ' with esacpe characters.
            strXMLData = "<ENVELOPE>" +
                        "<HEADER>" +
                        "<VERSION>1</VERSION>" +
                        "<TALLYREQUEST>Export</TALLYREQUEST>" +
                        "<TYPE>Data</TYPE>" +
                        "<ID>TransactionInfo</ID>" +
                        "</HEADER>" +
                        "<BODY><DESC>" +
                        "<STATICVARIABLES><SVEXPORTFORMAT>$$Sysname:XML</SVEXPORTFORMAT>" +
                        "<SVCURRENTCOMPANY>" + SecurityElement.Escape(companyName) + "</SVCURRENTCOMPANY>" +
                        "<SVFROMDATE TYPE=\"DATE\">" + startingFrom.ToString("yyyyMMdd") + "</SVFROMDATE>" +
                        "<SVTODATE TYPE=\"DATE\">" + endingAt.ToString("yyyyMMdd") + "</SVTODATE>" +
                        "</STATICVARIABLES>" +
                        "</DESC>" +
                        "</BODY>" +
                        "</ENVELOPE>";

            return XMLRequest(strXMLData);
        }
        #endregion

        #region Reports
        /// <summary>
        /// ParseTrialBalance looks for DSPDISPNAME, DSPCLDRAMTA and DSPCLCRAMTA in this reply.
        /// </summary>
        internal static string GetTrialBalance(string companyName, DateTime startingFrom, DateTime endingAt)
        {
            string strXMLData;

            // make sure you replace &, >, <, ", ' with esacpe characters.
            strXMLData = "<ENVELOPE>" +
                        "<HEADER>" +
                        "<VERSION>1</VERSION>" +
                        "<TALLYREQUEST>Export</TALLYREQUEST>" +
                        "<TYPE>Data</TYPE>" +
                        "<ID>Ledger Wise Trial Balance</ID>" +
                        "</HEADER>" +
                        "<BODY><DESC>" +
                        "<STATICVARIABLES><SVEXPORTFORMAT>$$Sysname:XML</SVEXPORTFORMAT>" +
                        "<SVCURRENTCOMPANY>" + SecurityElement.Escape(companyName) + "</SVCURRENTCOMPANY>" +
                        "<SVFROMDATE TYPE=\"DATE\">" + startingFrom.ToString("yyyyMMdd") + "</SVFROMDATE>" +
                        "<SVTODATE TYPE=\"DATE\">" + endingAt.ToString("yyyyMMdd") + "</SVTODATE>" +
                        "</STATICVARIABLES>" +
                        "</DESC>" +
                        "</BODY>" +
                        "</ENVELOPE>";

            return XMLRequest(strXMLData);
        }

        /// <summary>
        /// The placeholders do not follow argument order: {7} is the ledger name, passed last, {0}
        /// to {4} are the company and cost fields, and {5} and {6} the dates. Dates use dd-MMM-yyyy
        /// with the current culture's month abbreviation, unlike the yyyyMMdd of the other
        /// requests. The template holds no other braces, so String.Format needs no doubled braces.
        /// </summary>
        internal static string GetCostAllocatorReport(string companyName, string ledgerName, DateTime startingFrom, DateTime endingAt, string costCategory1, string costCentre1, string costCategory2, string costCentre2)
        {
            return XMLRequest(String.Format(@"<ENVELOPE>
                                    <HEADER>
                                    <TALLYREQUEST>Export Data</TALLYREQUEST></HEADER><BODY>
                                    <EXPORTDATA>
                                    <REQUESTDESC>
                                    <REPORTNAME>Cost Allocator Report</REPORTNAME>
                                    <STATICVARIABLES>
                                    <LEDGERNAME>{7}</LEDGERNAME>
                                    <SVCURRENTCOMPANY>{0}</SVCURRENTCOMPANY>
                                     <CACategory1>{1}</CACategory1>
                                    <CACostCentre1>{2}</CACostCentre1>
                                    <CACategory2>{3}</CACategory2>
                                    <CACostCentre2>{4}</CACostCentre2>
                                    <SVFROMDATE>{5}</SVFROMDATE>
                                     <SVTODATE>{6}</SVTODATE>
                                    <SVEXPORTFORMAT>$$SysName:XML</SVEXPORTFORMAT>
                                    </STATICVARIABLES>
                                    </REQUESTDESC>
                                    </EXPORTDATA>
                                     </BODY>
                                    </ENVELOPE>", 
                                    SecurityElement.Escape(companyName), 
                                    SecurityElement.Escape(costCategory1),
                                    SecurityElement.Escape(costCentre1),
                                    SecurityElement.Escape(costCategory2),
                                    SecurityElement.Escape(costCentre2),
                                    startingFrom.ToString("dd-MMM-yyyy"),
                                    endingAt.ToString("dd-MMM-yyyy"),
                                    SecurityElement.Escape(ledgerName)));
        }
        #endregion

    }
}
