/*
 * Pulls vouchers from Tally into the static Voucher.Vouchers list, either for the dates reported
 * as altered after a given alter ID or for every day in a date range. Both loaders check that the
 * company is open, reset the list and fetch each day's XML. They then strip characters the XML
 * reader rejects and stream through TALLYMESSAGE elements, parsing the first VOUCHER inside each
 * one. GetAlteredDates supplies the date list for the alter-ID path, and GetVoucherList separately
 * collects GUID texts for a range.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Text.RegularExpressions;
using BeltaTix;
using BeltaTix.Transactions;
namespace BraraTra
{
    static class TransactionLoader
    {
        /// <summary>
        /// Returns false with the list untouched when the company is not open. Otherwise the list
        /// is replaced and refilled, and message, which also serves as scratch space for each
        /// TALLYMESSAGE's XML, ends as Success.
        /// </summary>
        internal static bool LoadTransactions(string companyName, long alterID, out string message)
        {
            Log.WriteLog("Checking for company open in Tally");
            if (!TallyConnector.IsCompanyOpenInTally(companyName))
            {
                Log.WriteLog("Company is not open in Tally");
                message = "Company is not open in Tally";
                return false;
            }
            Log.WriteLog("Checking for voucher dates");
            List<DateTime> alteredVoucherDates = new List<DateTime>();
            // The dates come back without duplicates, in the order Tally first lists them, and
            // each one is fetched with the same alterID.
            GetAlteredDates(companyName, alterID, alteredVoucherDates);
            Log.WriteLog("Received dates: " + alteredVoucherDates.Count);
            // The reset comes only after the open check, so a failed check leaves the previous
            // vouchers in place.
            Voucher.Vouchers = new List<Voucher>();
            foreach (DateTime alteredDate in alteredVoucherDates)
            {
                Log.WriteLog("Processing date: " + alteredDate.ToString("dd-MM-yyyy"));
                string messagesXML = TallyConnector.GetAlteredTransactions(companyName, alteredDate, alterID);
                Log.WriteLog("Received transactions from Tally");
                if (Global.DetailedLog)
                {
                    Log.WriteLog(messagesXML);
                }
                // Stripping has to happen before XmlReader.Create, because the reader throws on
                // these control characters.
                messagesXML = ReplaceHexadecimalSymbols(messagesXML);
                XmlReader reader = XmlReader.Create(new StringReader(messagesXML));
                reader.MoveToContent();
                // ReadOuterXml leaves the reader on the node after the element it consumed. If
                // that node is the next TALLYMESSAGE, calling Read would skip it, so the first
                // half of the condition handles it without advancing.
                while ((reader.NodeType == XmlNodeType.Element && reader.Name == "TALLYMESSAGE") || reader.Read())
                {
                    if (reader.NodeType == XmlNodeType.Element &&
                        reader.Name == "TALLYMESSAGE")
                    {
                        message = reader.ReadOuterXml();
                        XmlDocument doc = new XmlDocument();
                        doc.LoadXml(message);
                        // The XPath takes the first VOUCHER at any depth in this message, and
                        // messages without one are passed over silently.
                        XmlNode child = doc.SelectSingleNode("//VOUCHER");
                        if (child != null)
                        {
                            if (Global.DetailedLog)
                            {
                                XmlAttribute att = child.Attributes["VCHKEY"];
                                string guid = att != null ? att.InnerText : null;
                                Log.WriteLog("Processing voucher: " + guid);
                                // A voucher without a VCHKEY attribute logs a blank key, so its
                                // full XML is written out to identify it.
                                if (guid == null)
                                {
                                    Log.WriteLog(child.OuterXml);
                                }
                            }
                            Voucher voucher = Parser.ParseMasterXML(child.OuterXml, typeof(Voucher),
                                null, null, null, null) as Voucher;
                            if (Global.DetailedLog)
                            {
                                Log.WriteLog("Finished processing voucher");
                            }
                            Voucher.Vouchers.Add(voucher);
                        }
                    }
                }
            }
            message = "Success";
            return true;
        }

        internal static bool LoadTransactionsFull(string companyName, 
            DateTime startDate, DateTime endDate, out string message)
        {
            Log.WriteLog("Checking for company open in Tally");
            if(!TallyConnector.IsCompanyOpenInTally(companyName))
            {
                Log.WriteLog("Company is not open in Tally");
                message = "Company is not open in Tally";
                return false;
            }
            Voucher.Vouchers = new List<Voucher>();
            // Days counts whole days and drops any remainder, and the loop adds one so endDate is
            // included: 1 Jan to 3 Jan gives Days 2 and three fetches. An endDate one day before
            // startDate gives Days -1, no fetches, an empty list and a true result.
            int totalDays = endDate.Subtract(startDate).Days;
            for (int i = 0; i < totalDays + 1; i++)
            {
                DateTime currentDate = startDate.AddDays(i);
                Log.WriteLog("Processing date: " + currentDate.ToString("dd-MM-yyyy"));
                // Passes 0 in the place where LoadTransactions passes its alterID.
                string messagesXML = TallyConnector.GetAlteredTransactions(companyName, currentDate, 0);
                if (Global.DetailedLog)
                {
                    Log.WriteLog(messagesXML);
                }
                messagesXML = ReplaceHexadecimalSymbols(messagesXML);
                XmlReader reader = XmlReader.Create(new StringReader(messagesXML));
                reader.MoveToContent();
                while ((reader.NodeType == XmlNodeType.Element && reader.Name == "TALLYMESSAGE") || reader.Read())
                {
                    if (reader.NodeType == XmlNodeType.Element &&
                        reader.Name == "TALLYMESSAGE")
                    {
                        message = reader.ReadOuterXml();
                        XmlDocument doc = new XmlDocument();
                        doc.LoadXml(message);
                        XmlNode child = doc.SelectSingleNode("//VOUCHER");
                        if (child != null)
                        {
                            if (Global.DetailedLog)
                            {
                                XmlAttribute att = child.Attributes["VCHKEY"];
                                string guid = att != null ? att.InnerText : null;
                                Log.WriteLog("Processing voucher: " + guid);
                                if (guid == null)
                                {
                                    Log.WriteLog(child.OuterXml);
                                }
                            }
                            Voucher voucher = Parser.ParseMasterXML(child.OuterXml, typeof(Voucher),
                                null, null, null, null) as Voucher;
                            if (Global.DetailedLog)
                            {
                                Log.WriteLog("Finished processing voucher");
                            }
                            Voucher.Vouchers.Add(voucher);
                        }
                    }
                }
            }
            message = "Success";
            return true;
        }

        /// <summary>
        /// Returns the text of every GUID element in document order, duplicates included; no
        /// company-open check is made here.
        /// </summary>
        internal static List<string> GetVoucherList(string companyName,
            DateTime startDate, DateTime endDate)
        {
            string xml = TallyConnector.GetVoucherList(companyName, startDate, endDate);
            List<string> voucherGUIDs = new List<string>();
            XmlDocument doc = new XmlDocument();
            // Clearing XmlResolver makes LoadXml skip resolving external resources such as a DTD.
            doc.XmlResolver = null;
            doc.LoadXml(xml);
            XmlNodeList nodeList = doc.GetElementsByTagName("GUID");
            foreach (XmlNode node in nodeList)
            {
                voucherGUIDs.Add(node.InnerText);
            }
            return voucherGUIDs;
        }

        /// <summary>
        /// Appends to the caller's list instead of returning a new one. The list is not cleared
        /// first, so dates already in it are kept and not added twice.
        /// </summary>
        static void GetAlteredDates(string companyName, long alterID,
            List<DateTime> alteredVoucherDates)
        {
            string xml = TallyConnector.GetAlteredDates(companyName, alterID);
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.LoadXml(xml);
            XmlNodeList nodeList = doc.SelectNodes("//DATE");
            foreach(XmlNode node in nodeList)
            {
                DateTime alteredDate;
                // TryParse uses the current culture, so date text that does not parse under it is
                // skipped without error.
                if(DateTime.TryParse(node.InnerText, out alteredDate))
                {
                    // Contains makes this a linear scan for each date and keeps first-seen order.
                    if(!alteredVoucherDates.Contains(alteredDate))
                    {
                        alteredVoucherDates.Add(alteredDate);
                    }
                }
            }
        }

        /// <summary>
        /// Removes the C0 control characters that XML 1.0 forbids, keeping tab, line feed and
        /// carriage return. It also removes the literal reference &amp;#4;, which would otherwise
        /// decode to one of those characters during parsing.
        /// </summary>
        internal static string ReplaceHexadecimalSymbols(string txt)
        {
            string r = "[\x00-\x08\x0B\x0C\x0E-\x1F]|&#4;";
            return Regex.Replace(txt, r, "", RegexOptions.Compiled);
        }
    }
}
