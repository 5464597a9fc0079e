/*
 * Fetches company details and master records from Tally through TallyConnector and turns each
 * returned record into an object with Parser.ParseMasterXML. The master loaders reset a static
 * list on the matching master class and check that the company is open. They then fetch the whole
 * response as one string and stream it with an XmlReader, loading each TALLYMESSAGE into its own
 * small XmlDocument. Results live in those shared static lists, so each load replaces earlier
 * contents for that master type. The boolean result only reports whether the company was open.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using BeltaTix.Utils;
using BeltaTix.Company;
using BeltaTix.Masters;
using System.IO;
using System.Collections;

namespace BraraTra
{
    static class MasterLoader
    {
        /// <summary>
        /// Returns null when the company is not open or when the response has no CMPDETAILS
        /// element. Otherwise it parses the first CMPDETAILS found anywhere in the response.
        /// </summary>
        internal static Company LoadCompany(string companyName)
        {
            if (!TallyConnector.IsCompanyOpenInTally(companyName))
            {
                return null;
            }
            string masters = TallyConnector.GetCompanyInfo(companyName);

            masters = masters.CleanInvalidXmlChars();
            XmlDocument doc = new XmlDocument();
            // A null resolver stops loading from fetching external resources such as a referenced
            // DTD.
            doc.XmlResolver = null;
            doc.LoadXml(masters);
            XmlNode node = doc.SelectSingleNode("//CMPDETAILS");

            if (node != null)
            {
                return Parser.ParseMasterXML(node.OuterXml, typeof(Company), companyName, null, null, null) as Company;
            }
            return null;
        }

        internal static bool LoadLedgers(string companyName, long alterID = 0)
        {
            // The list is replaced before the company check, so a false result still leaves
            // Ledger.Ledgers empty rather than holding older entries.
            Ledger.Ledgers = new List<Ledger>();
            if (!TallyConnector.IsCompanyOpenInTally(companyName))
            {
                return false;
            }
            string masters;
            // Only a positive alterID is passed on; 0 or a negative value requests the ledgers
            // without it.
            if (alterID > 0)
            {
                masters = TallyConnector.GetMasters(companyName, "Ledgers", alterID);
            }
            else
            {
                masters = TallyConnector.GetMasters(companyName, "Ledgers");
            }

            masters = masters.CleanInvalidXmlChars();
            // Reading message by message builds a document tree for one ledger at a time instead
            // of one tree for the whole response.
            XmlReader reader = XmlReader.Create(new StringReader(masters));
            reader.MoveToContent();
            // ReadOuterXml already moves the reader past the element, so Read is skipped when that
            // lands on a TALLYMESSAGE directly adjacent to the previous one.
            while ((reader.NodeType == XmlNodeType.Element && reader.Name == "TALLYMESSAGE") || reader.Read())
            {
                if (reader.NodeType == XmlNodeType.Element && reader.Name == "TALLYMESSAGE")
                {
                    string ledger_xml = reader.ReadOuterXml();
                    XmlDocument doc = new XmlDocument();
                    doc.LoadXml(ledger_xml);
                    // Messages without a LEDGER element are skipped.
                    XmlNode node = doc.SelectSingleNode("//LEDGER");
                    if (node != null)
                    {
                        // These lookups search the whole message, so the first MASTERID or
                        // PRIMARYGROUP anywhere in it is used. When one is absent, null is passed
                        // to the parser.
                        XmlNode nodeMasterID = doc.SelectSingleNode("//MASTERID");
                        XmlNode nodeParentName = doc.SelectSingleNode("//PRIMARYGROUP");
                        string tallyName = string.Empty;
                        string reservedName = string.Empty;

                        // Both the NAME and RESERVEDNAME attributes must exist. A missing one
                        // makes the indexer return null, and reading InnerText then throws.
                        tallyName = node.Attributes["NAME"].InnerText;
                        reservedName = node.Attributes["RESERVEDNAME"].InnerText;
                        var masterID = nodeMasterID == null ? null : nodeMasterID.InnerText;
                        var parentName = nodeParentName == null ? null : nodeParentName.InnerText;

                        Ledger newLedger = Parser.ParseMasterXML(node.OuterXml, typeof(Ledger), tallyName, masterID, reservedName, parentName) as Ledger;
                        Ledger.Ledgers.Add(newLedger);
                    }
                }
            }
            // True only means the company was open. An empty response still returns true with no
            // ledgers loaded.
            return true;
        }

        /// <summary>
        /// Loads one of the masters named below into its static list and matches elements named
        /// masterName in upper case, so StockItem matches STOCKITEM. tallyImportName is the name
        /// sent to TallyConnector. Ledger is not handled here; LoadLedgers covers it. Any other
        /// name leaves masterList null, so the first matching element would throw on Add.
        /// </summary>
        internal static bool LoadMaster(string companyName, string masterName, string tallyImportName, Type masterType, long alterID = 0)
        {
            IList masterList = null;
            if (masterName == "Currency")
            {
                Currency.Currencies = new List<Currency>();
                masterList = Currency.Currencies;
            }
            else if (masterName == "Group")
            {
                Group.Groups = new List<Group>();
                masterList = Group.Groups;
            }
            else if (masterName == "CostCategory")
            {
                CostCategory.CostCategories = new List<CostCategory>();
                masterList = CostCategory.CostCategories;
            }
            else if (masterName == "CostCentre")
            {
                CostCentre.CostCentres = new List<CostCentre>();
                masterList = CostCentre.CostCentres;
            }
            else if (masterName == "StockItem")
            {
                StockItem.StockItems = new List<StockItem>();
                masterList = StockItem.StockItems;
            }
            else if (masterName == "Godown")
            {
                Godown.Godowns = new List<Godown>();
                masterList = Godown.Godowns;
            }
            else if (masterName == "StockCategory")
            {
                StockCategory.StockCategories = new List<StockCategory>();
                masterList = StockCategory.StockCategories;
            }
            else if (masterName == "StockGroup")
            {
                StockGroup.StockGroups = new List<StockGroup>();
                masterList = StockGroup.StockGroups;
            }
            else if (masterName == "Unit")
            {
                Unit.Units = new List<Unit>();
                masterList = Unit.Units;
            }
            else if (masterName == "VoucherType")
            {
                VoucherType.VoucherTypes = new List<VoucherType>();
                masterList = VoucherType.VoucherTypes;
            }
            // The list is reset before this check, so a closed company leaves it empty.
            if (!TallyConnector.IsCompanyOpenInTally(companyName))
            {
                return false;
            }
            string masters;
            if (alterID > 0)
            {
                masters = TallyConnector.GetMasters(companyName, tallyImportName, alterID);
            }
            else
            {
                masters = TallyConnector.GetMasters(companyName, tallyImportName);
            }

            masters = masters.CleanInvalidXmlChars();
            XmlReader reader = XmlReader.Create(new StringReader(masters));
            reader.MoveToContent();
            
            while ((reader.NodeType == XmlNodeType.Element && reader.Name == "TALLYMESSAGE") || reader.Read())
            {
                if (reader.NodeType == XmlNodeType.Element && reader.Name == "TALLYMESSAGE")
                {
                    string master_xml = reader.ReadOuterXml();
                    XmlDocument doc = new XmlDocument();
                    doc.LoadXml(master_xml);
                    // Messages whose master element has a different name are skipped.
                    XmlNode node = doc.SelectSingleNode("//" + masterName.ToUpper());
                    if (node != null)
                    {
                        XmlNode nodeMasterID = doc.SelectSingleNode("//MASTERID");
                        string tallyName = string.Empty;
                        string reservedName = string.Empty;

                        tallyName = node.Attributes["NAME"].InnerText;
                        reservedName = node.Attributes["RESERVEDNAME"].InnerText;
                        var masterID = nodeMasterID == null ? null : nodeMasterID.InnerText;


                        // No parent is read in this overload, so an empty string is passed as the
                        // parent name.
                        var newMaster = Parser.ParseMasterXML(node.OuterXml, masterType, tallyName, masterID, reservedName, string.Empty);
                        masterList.Add(newMaster);
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Works like the overload above but also handles Ledger, sends fieldList to
        /// TallyConnector, and always passes alterID, which defaults to -1. Ledger is set by a
        /// separate if, so for Ledger nothing in the chain below matches and masterList keeps the
        /// ledger list.
        /// </summary>
        internal static bool LoadMaster(string companyName, string masterName, string tallyImportName, Type masterType, string fieldList, long alterID = -1L)
        {
            IList masterList = null;
            if (masterName == "Ledger")
            {
                Ledger.Ledgers = new List<Ledger>();
                masterList = Ledger.Ledgers;
            }
            if (masterName == "Currency")
            {
                Currency.Currencies = new List<Currency>();
                masterList = Currency.Currencies;
            }
            else if (masterName == "Group")
            {
                Group.Groups = new List<Group>();
                masterList = Group.Groups;
            }
            else if (masterName == "CostCategory")
            {
                CostCategory.CostCategories = new List<CostCategory>();
                masterList = CostCategory.CostCategories;
            }
            else if (masterName == "CostCentre")
            {
                CostCentre.CostCentres = new List<CostCentre>();
                masterList = CostCentre.CostCentres;
            }
            else if (masterName == "StockItem")
            {
                StockItem.StockItems = new List<StockItem>();
                masterList = StockItem.StockItems;
            }
            else if (masterName == "Godown")
            {
                Godown.Godowns = new List<Godown>();
                masterList = Godown.Godowns;
            }
            else if (masterName == "StockCategory")
            {
                StockCategory.StockCategories = new List<StockCategory>();
                masterList = StockCategory.StockCategories;
            }
            else if (masterName == "StockGroup")
            {
                StockGroup.StockGroups = new List<StockGroup>();
                masterList = StockGroup.StockGroups;
            }
            else if (masterName == "Unit")
            {
                Unit.Units = new List<Unit>();
                masterList = Unit.Units;
            }
            else if (masterName == "VoucherType")
            {
                VoucherType.VoucherTypes = new List<VoucherType>();
                masterList = VoucherType.VoucherTypes;
            }
            if (!TallyConnector.IsCompanyOpenInTally(companyName))
            {
                return false;
            }
            // Unlike the other loaders, alterID is passed through whatever its value, with no
            // branch on its sign.
            string masters = TallyConnector.GetMasters(companyName, alterID, tallyImportName, fieldList);

            masters = masters.CleanInvalidXmlChars();
            XmlReader reader = XmlReader.Create(new StringReader(masters));
            reader.MoveToContent();

            while ((reader.NodeType == XmlNodeType.Element && reader.Name == "TALLYMESSAGE") || reader.Read())
            {
                if (reader.NodeType == XmlNodeType.Element && reader.Name == "TALLYMESSAGE")
                {
                    string master_xml = reader.ReadOuterXml();
                    XmlDocument doc = new XmlDocument();
                    doc.LoadXml(master_xml);
                    XmlNode node = doc.SelectSingleNode("//" + masterName.ToUpper());
                    if (node != null)
                    {
                        XmlNode nodeMasterID = doc.SelectSingleNode("//MASTERID");
                        XmlNode nodeParentName = doc.SelectSingleNode("//PRIMARYGROUP");
                        string tallyName = string.Empty;
                        string reservedName = string.Empty;

                        tallyName = node.Attributes["NAME"].InnerText;
                        reservedName = node.Attributes["RESERVEDNAME"].InnerText;
                        var masterID = nodeMasterID == null ? null : nodeMasterID.InnerText;


                        // If present anywhere in the message, PRIMARYGROUP supplies the parent
                        // name. Otherwise an empty string is passed, not null as in LoadLedgers.
                        var newMaster = Parser.ParseMasterXML(node.OuterXml, masterType, tallyName, masterID, reservedName, nodeParentName == null ? string.Empty : nodeParentName.InnerText);
                        masterList.Add(newMaster);
                    }
                }
            }
            return true;
        }
    }
}
