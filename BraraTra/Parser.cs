/*
 * Turns XML responses into objects. ParseMasterXML builds an instance of a given type by
 * reflection and matches its public property names to child elements of the root. It recurses into
 * mapped list properties and hands scalar text to ReadNode, which converts the text by property
 * type and falls back to defaults on bad input. ReadNode passes amounts containing '=' to
 * ProcessFCAmount, which splits them into a foreign amount, a rate and a base amount. The two
 * report parsers stream through the XML with an XmlReader and replace static lists on TrialBalance
 * and CostAllocatorReport, which callers read after the call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using BeltaTix;
using System.Xml;
using System.Collections;
using System.Globalization;
using BeltaTix.UDF;
using System.Text.RegularExpressions;
using BeltaTix.Mapping;
using System.IO;
using BeltaTix.Reports;
using Utils = BeltaTix.Utils;

namespace BraraTra
{
    static class Parser
    {
        #region XML Helpers
        /// <summary>
        /// Sets one property of obj from trimmed element text, choosing a conversion by the
        /// property's declared type. Each if tests a different type, so at most one branch runs,
        /// and a property of any other type is left untouched. Every branch except string, Boolean
        /// and DateTime catches parse failures and stores zero or a default-constructed value.
        /// </summary>
        static void ReadNode(object obj, PropertyInfo field, string value)
        {            
            if (field.PropertyType == typeof(string))
            {
                field.SetValue(obj, value, null);
            }

            if (field.PropertyType == typeof(Boolean))
            {
                // Only the exact text "Yes" gives true; "yes", "True" or anything else gives
                // false.
                if (value == "Yes") field.SetValue(obj, true, null);
                else field.SetValue(obj, false, null);
            }

            if (field.PropertyType == typeof(DateTime))
            {                
                // Reads the first eight characters as a four-digit year, a two-digit month and a
                // two-digit day with no separators. This branch has no try, so shorter or
                // non-numeric text, or an out-of-range month or day, throws out of ReadNode.
                field.SetValue(obj, new DateTime(int.Parse(value.Substring(0, 4)), int.Parse(value.Substring(4, 2)), int.Parse(value.Substring(6, 2))), null);
            }

            if (field.PropertyType == typeof(Guid))
            {
                Guid id;

                // Text shorter than 36 characters makes Substring throw, and bad hex makes the
                // constructor throw; both end in Guid.Empty. Characters past the 36th are ignored.
                try
                {
                    var val = value;
                    val = val.Substring(0, 36); //Guid standard length
                    id = new Guid(val);                    
                }
                catch
                {
                    id = new Guid();
                }

                field.SetValue(obj, id, null);
            }

            if (field.PropertyType == typeof(decimal))
            {
                try
                {
                    // With the invariant culture, '.' is always the decimal point, and
                    // decimal.Parse's default style allows thousands separators, so "1,250.50"
                    // gives 1250.50.
                    field.SetValue(obj, decimal.Parse(value, CultureInfo.InvariantCulture), null);
                }
                catch
                {
                    field.SetValue(obj, 0m, null);
                }
            }

            if (field.PropertyType == typeof(Int32))
            {
                try
                {
                    // Parsed with the current culture and integer style, so text such as "12.0" or
                    // a value out of range stores 0.
                    field.SetValue(obj, Int32.Parse(value), null);
                }
                catch
                {
                    field.SetValue(obj, 0, null);
                }
            }

            if (field.PropertyType == typeof(Int64))
            {
                try
                {
                    field.SetValue(obj, Int64.Parse(value), null);
                }
                catch
                {
                    field.SetValue(obj, 0L, null);
                }
            }

            if (field.PropertyType == typeof(Utils.TallyAmount))
            {

                try
                {
                    // Text with '=' goes to ProcessFCAmount. Plain text such as "-450.00" fills
                    // only BaseCurrencyAmount. A failure in either path stores an empty
                    // TallyAmount.
                    if (value.Contains("="))
                    {
                        Utils.TallyAmount amount = ProcessFCAmount(value);

                        field.SetValue(obj, amount, null);
                    }
                    else
                    {
                        Utils.TallyAmount amount = new Utils.TallyAmount();
                        amount.BaseCurrencyAmount = decimal.Parse(value, CultureInfo.InvariantCulture);
                        field.SetValue(obj, amount, null);
                    }
                }
                catch
                {
                    field.SetValue(obj, new Utils.TallyAmount(), null);
                }

            }

            if (field.PropertyType == typeof(Utils.TallyRate))
            {

                try
                {
                    // Expects "amount/unit", so "12.50/Nos" gives Rate 12.50 and UOM "Nos". Text
                    // without '/' throws on index 1 and falls back to an empty TallyRate.
                    var ValueInString = value.Split('/')[0];
                    var UOMInString = value.Split('/')[1];

                    Utils.TallyAmount amount = null;

                    if (ValueInString.Contains("="))
                    {
                        amount = ProcessFCAmount(ValueInString);
                    }
                    else
                    {
                        amount = new Utils.TallyAmount();
                        amount.BaseCurrencyAmount = decimal.Parse(ValueInString, CultureInfo.InvariantCulture);
                    }

                    var rate = new Utils.TallyRate();
                    rate.Rate = amount;
                    rate.UOM = UOMInString;

                    field.SetValue(obj, rate, null);
                }
                catch
                {
                    field.SetValue(obj, new Utils.TallyRate(), null);
                }

            }


            if (field.PropertyType == typeof(Utils.TallyQuantity))
            {
                try
                {

                    // With '=', the text carries a main and an alternate measure. For "10 Nos = 2
                    // Box", each side is trimmed, its first space-separated token becomes the
                    // number and its second the unit: Quantity 10 "Nos", AlternateQuantity 2
                    // "Box".
                    if (value.Contains("="))
                    {
                        value = value.Trim();
                        string strQuantity = value.Split('=')[0];
                        string strAltQuantity = value.Split('=')[1];

                        strQuantity = strQuantity.Trim();
                        strAltQuantity = strAltQuantity.Trim();
                        
                        string val = strQuantity.Split(' ')[0];
                        string UOM = strQuantity.Split(' ')[1];

                        Utils.TallyQuantity quantity = new Utils.TallyQuantity();
                        quantity.UOM = UOM;
                        quantity.Quantity = decimal.Parse(val, CultureInfo.InvariantCulture);

                        val = strAltQuantity.Split(' ')[0];
                        UOM = strAltQuantity.Split(' ')[1];

                        quantity.AlternateUOM = UOM;
                        quantity.AlternateQuantity = decimal.Parse(val, CultureInfo.InvariantCulture);

                        field.SetValue(obj, quantity, null);

                    }
                    else
                    {

                        // Without '=', only the main measure is set; a bare number such as "10"
                        // throws on index 1 and yields an empty TallyQuantity.
                        value = value.Trim();
                        string val = value.Split(' ')[0];
                        string UOM = value.Split(' ')[1];

                        Utils.TallyQuantity quantity = new Utils.TallyQuantity();
                        quantity.UOM = UOM;
                        quantity.Quantity = decimal.Parse(val, CultureInfo.InvariantCulture);

                        field.SetValue(obj, quantity, null);
                    }
                }
                catch
                {

                    field.SetValue(obj, new Utils.TallyQuantity(), null);
                }
            }
            
        }

        static Utils.TallyAmount ProcessFCAmount(string value)
        {

            var ValueInString = value.Split('=')[0];
            var CurrencyAmountInString = value.Split('=')[1];

            //getting the base currency amount
            var BaseString = ValueInString.Split('@')[0];
            var ForeignRateString = string.Empty;

            if (ValueInString.Contains("@"))
                ForeignRateString = ValueInString.Split('@')[1];

            var FCName = String.Empty;
            var FCAmount = String.Empty;

            for (var i = 0; i < BaseString.Length; i++)  //sorting CurrencyName and FCAmount from TALLY basestring Eg:(-IND Rs95.92579539)
            {
                if (BaseString.Substring(i, 1) == " " || BaseString.Substring(i, 1) == "-") continue;

                // Because && binds tighter than ||, a digit always goes to the amount and a '.'
                // only once the amount has started; every other character goes to the name. In
                // "-IND Rs95.92579539" the '-' and the spaces are skipped, giving FCName "INDRs"
                // and FCAmount "95.92579539".
                if (FCAmount != string.Empty && BaseString.Substring(i, 1) == "." || Regex.IsMatch(BaseString.Substring(i, 1), "[0-9]"))
                    FCAmount += BaseString.Substring(i, 1);
                else
                    FCName += BaseString.Substring(i, 1);
            }            

            var StrCurrencyRate = String.Empty;

            for (var i = 0; i < ForeignRateString.Length; i++)
            {
                // Keeps digits, and a '.' only when a digit follows it, so " Rs 75.50/$" becomes
                // "75.50".
                if (ForeignRateString.Substring(i, 1) == "." && ForeignRateString.Length > i + 1 && Regex.IsMatch(ForeignRateString.Substring(i + 1, 1), "[0-9]") || Regex.IsMatch(ForeignRateString.Substring(i, 1), "[0-9]"))
                    StrCurrencyRate = StrCurrencyRate + ForeignRateString.Substring(i, 1);
            }


            var StrCurrencyAmount = String.Empty;
            
            //Take the value after = sign as the base currency amount
            for (var i = 0; i < CurrencyAmountInString.Length; i++)
            {
                // The same filter applies here, so " -Rs 7200.00" yields "7200.00", and the minus
                // sign is restored after parsing.
                if (CurrencyAmountInString.Substring(i, 1) == "." && CurrencyAmountInString.Length > i + 1 && Regex.IsMatch(CurrencyAmountInString.Substring(i + 1, 1), "[0-9]") || Regex.IsMatch(CurrencyAmountInString.Substring(i, 1), "[0-9]"))
                    StrCurrencyAmount = StrCurrencyAmount + CurrencyAmountInString.Substring(i, 1);
            }

            var amount = new Utils.TallyAmount();
            amount.ForeignCurrency = FCName;
            amount.BaseCurrencyAmount = decimal.Parse(StrCurrencyAmount, CultureInfo.InvariantCulture);
            if (!string.IsNullOrEmpty(StrCurrencyRate))
            {
                amount.Rate = decimal.Parse(StrCurrencyRate, CultureInfo.InvariantCulture);
            }
            amount.ForeignCurrencyAmount = decimal.Parse(FCAmount, CultureInfo.InvariantCulture);
            // The loops above skip the minus signs, so a negative amount gets its sign back here.
            if (BaseString.Contains("-")) amount.ForeignCurrencyAmount = -amount.ForeignCurrencyAmount;
            if (CurrencyAmountInString.Contains("-")) amount.BaseCurrencyAmount = -amount.BaseCurrencyAmount;

            return amount;
        }
        #endregion

        #region Masters
        /// <summary>
        /// Creates the instance with its parameterless constructor and fills each public property
        /// from the root's direct children. Items of a mapped list are parsed by calling this
        /// method again on each element's own XML with empty arguments. List properties must
        /// already hold a list, because items are added to the value read back from the property.
        /// </summary>
        internal static object ParseMasterXML(string xml, Type type, string name, string masterID, string reservedName, string ledgerType)
        {
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.LoadXml(xml);

            XmlNamespaceManager ns = new XmlNamespaceManager(doc.NameTable);
            ns.AddNamespace("UDF", "TallyUDF");
            
            object obj = Activator.CreateInstance(type);

            foreach (var property in type.GetProperties())
            {
                // When name is blank, NAME falls through to the later branches, so a string NAME
                // is read from the NAME element; nested calls always do this. The other three
                // names are always set from the arguments, so nested items get "" for them.
                if (property.Name == "NAME" && !string.IsNullOrWhiteSpace(name))
                {
                    property.SetValue(obj, name, null);
                }
                else if (property.Name == "MASTERID")
                {
                    property.SetValue(obj, masterID, null);
                }
                else if (property.Name == "RESERVEDNAME")
                {
                    property.SetValue(obj, reservedName, null);
                }
                else if (property.Name == "LEDGERTYPE")
                {
                    property.SetValue(obj, ledgerType, null);
                }
                else if (property.PropertyType.Name.Contains("List") && property.Name != "UDFLIST")
                {
                    Type ctype;
                    string mapping = GetMapping(property.Name, out ctype);
                    // An unmapped property gets "ERROR" and string items, so it collects the text
                    // of any ERROR children of the root.
                    XmlNodeList nodes = doc.SelectNodes("*/" + mapping, ns);
                    IList nlist = (IList)property.GetValue(obj, null);

                    foreach (XmlNode node in nodes)
                    {
                        if (!string.IsNullOrWhiteSpace(node.InnerText))
                        {
                            if (ctype == typeof(string))
                            {
                                nlist.Add(node.InnerText);
                            }
                            else
                            {
                                object instance = Parser.ParseMasterXML(node.OuterXml, ctype, "", "", "", "");
                                nlist.Add(instance);
                            }
                        }
                    }
                }
                else if (property.PropertyType.Name.Contains("List") && property.Name == "UDFLIST")
                {
                    // Each UDF child becomes one UDFValue. A missing DESC attribute makes the
                    // indexer return null and InnerText throw. DATATYPE and VALUE are set only
                    // when the element has children, and VALUE comes from the first child's text.
                    XmlNodeList nodes = doc.SelectNodes("*/UDF", ns);
                    IList nlist = (IList)property.GetValue(obj, null);

                    foreach (XmlNode node in nodes)
                    {
                        var udfvalue = new UDFValue();
                        udfvalue.UDFNAME = node.Attributes["DESC"].InnerText;
                        if (node.ChildNodes.Count > 0)
                        {
                            udfvalue.DATATYPE = node.Attributes["DATATYPE"] != null ? node.Attributes["DATATYPE"].InnerText : null;
                            udfvalue.VALUE = node.ChildNodes[0] != null ? node.ChildNodes[0].InnerText : null;
                        }
                        nlist.Add(udfvalue);
                    }
                }
                else
                {
                    // The lookup is case-sensitive on the property name; a missing element or
                    // blank text leaves the constructor's value.
                    XmlNode node = doc.SelectSingleNode("*/" + property.Name);
                    
                    if (node != null)
                    {
                        string value = node.InnerText.Trim();
                        
                        if (!string.IsNullOrEmpty(value))
                        {
                            ReadNode(obj, property, value);
                        }
                    }
                }
            }
            
            return obj;
        }

        /// <summary>
        /// Calls InitializeMapping before every lookup, then takes the first entry whose
        /// PropertyName matches; no match returns "ERROR" with typeof(string).
        /// </summary>
        static string GetMapping(string fieldName, out Type classType)
        {
            CollectionMapping.InitializeMapping();
            CollectionMapping mapping = CollectionMapping.Mapping.FirstOrDefault(coll => coll.PropertyName == fieldName);

            if (mapping != null)
            {
                classType = mapping.ClassType;
                return mapping.XmlCollectionName;
            }
            else
            {
                classType = typeof(string);
                return "ERROR";
            }
            
        }

        #endregion

        #region Reports
        /// <summary>
        /// Rebuilds TrialBalance.ReportTrialBalance as a new list on each call. The check runs
        /// after every element, so a row is written as soon as a name has been read and either
        /// amount is non-zero, and then all three values reset. For name "Cash" followed by a debit
        /// of "2500.00", the row Cash/2500/0 is added before any credit element is read. A ledger
        /// whose amounts stay zero writes no row, and the next DSPDISPNAME replaces its name.
        /// </summary>
        internal static void ParseTrialBalance(string xml)
        {
            XmlReader rdr = XmlReader.Create(new StringReader(xml));
            rdr.MoveToContent();
            string DSPDISPNAME = null; decimal DSPCLDRAMTA = 0; decimal DSPCLCRAMTA = 0; 
            BeltaTix.Reports.TrialBalance.ReportTrialBalance = new List<BeltaTix.Reports.TrialBalance>();

            while (rdr.Read())
            {
                if (rdr.NodeType == XmlNodeType.Element)
                {
                    if (rdr.Name == "DSPDISPNAME")
                        DSPDISPNAME = rdr.ReadString();

                    if (rdr.Name == "DSPCLDRAMTA")
                        decimal.TryParse(rdr.ReadString(), NumberStyles.Number, CultureInfo.InvariantCulture, out DSPCLDRAMTA);

                    if (rdr.Name == "DSPCLCRAMTA")
                        decimal.TryParse(rdr.ReadString(), NumberStyles.Number, CultureInfo.InvariantCulture, out DSPCLCRAMTA);                    

                    if (DSPCLDRAMTA != 0 || DSPCLCRAMTA != 0)
                    {
                        if (DSPDISPNAME != null)
                        {
                            TrialBalance trial = new TrialBalance();
                            trial.LEDGER = DSPDISPNAME;
                            trial.DEBIT = DSPCLDRAMTA;
                            trial.CREDIT = DSPCLCRAMTA;

                            BeltaTix.Reports.TrialBalance.ReportTrialBalance.Add(trial);

                            DSPDISPNAME = null;
                            DSPCLDRAMTA = 0;
                            DSPCLCRAMTA = 0;
                        }
                    }

                }
            }
        }

        /// <summary>
        /// Rebuilds CostAllocatorReport.ReportCostAllocator as a new list. A row is written once a
        /// non-zero AMOUNT is read while a ledger name is set. The row copies the voucher, date and
        /// cost fields read before that point, and then everything resets, so elements after the
        /// amount belong to the next row.
        /// </summary>
        internal static void ParseCostAllocatorReport(string xml)
        {
            XmlReader rdr = XmlReader.Create(new StringReader(xml));
            rdr.MoveToContent();
            string LEDGERNAME = null; string CATEGORY1 = null; string COSTCENTRE1 = null; string CATEGORY2 = null; string COSTCENTRE2 = null;
            string VCHNO = null; string DATE = null;
            decimal AMOUNT = 0;
            BeltaTix.Reports.CostAllocatorReport.ReportCostAllocator = new List<BeltaTix.Reports.CostAllocatorReport>();

            while (rdr.Read())
            {
                if (rdr.NodeType == XmlNodeType.Element)
                {

                    if (rdr.Name == "LEDGERNAME")
                        LEDGERNAME = rdr.ReadString();

                    if (rdr.Name == "VCHNO")
                        VCHNO = rdr.ReadString();

                    if (rdr.Name == "DATE")
                        DATE = rdr.ReadString();

                    if (rdr.Name == "CATEGORY1")
                        CATEGORY1 = rdr.ReadString();

                    if (rdr.Name == "COSTCENTRE1")
                        COSTCENTRE1 = rdr.ReadString();

                    if (rdr.Name == "CATEGORY2")
                        CATEGORY2 = rdr.ReadString();

                    if (rdr.Name == "COSTCENTRE2")
                        COSTCENTRE2 = rdr.ReadString();

                    if (rdr.Name == "AMOUNT")
                        decimal.TryParse(rdr.ReadString(), NumberStyles.Number, CultureInfo.InvariantCulture, out AMOUNT);

                    if (AMOUNT != 0 && LEDGERNAME != null)
                    {
                        CostAllocatorReport costalloc = new CostAllocatorReport();

                        costalloc.LEDGER = LEDGERNAME;
                        costalloc.VCHNO = VCHNO;
                        costalloc.DATE = DATE;
                        costalloc.CATEGORY1 = CATEGORY1;
                        costalloc.COSTCENTRE1 = COSTCENTRE1;
                        costalloc.CATEGORY2 = CATEGORY2;
                        costalloc.COSTCENTRE2 = COSTCENTRE2;
                        costalloc.AMOUNT = AMOUNT;

                        BeltaTix.Reports.CostAllocatorReport.ReportCostAllocator.Add(costalloc);

                        LEDGERNAME = null; CATEGORY1 = null; COSTCENTRE1 = null; CATEGORY2 = null; COSTCENTRE2 = null;
                        VCHNO = null; DATE = null;
                        AMOUNT = 0;
                    }

                }
            }
        }
        #endregion


        /// <summary>
        /// Extension method that removes the text "&amp;#4;" followed by a U+0005 character, then
        /// any remaining "&amp;#4;", then raw U+0004 and U+0005 characters; a null text makes
        /// Regex.Replace throw.
        /// </summary>
        public static string CleanInvalidXmlChars(this string text)
        {
            //removing control characters from string
            var invalidRegStr = @"&#4;" + "\x05"; //we only accept this control char if it comes with &#4;
          
            var cleanString = Regex.Replace(text, invalidRegStr, "", RegexOptions.Compiled);

            cleanString = cleanString.Replace(@"&#4;", "");

            // Only entries not starting with '&' are applied below, so from this list just the two
            // control characters are removed.
            var BadStrings = new string[] {  
                            "&amp;"
                        ,   "&apos;"
                        ,   "&#13;"
                        ,   "&#10;"
                        ,   "\x05"
                        ,   "\x04"
                        };

            foreach (var badString in BadStrings)
            {
                // The entities stay: the XML reader decodes them, and removing "&amp;" or "&apos;"
                // would change names such as "Profit &amp; Loss A/c".
                if (!badString.StartsWith("&"))
                    cleanString = cleanString.Replace(badString, "");
            }

            invalidRegStr = @"";
            cleanString = Regex.Replace(cleanString, invalidRegStr, "" , RegexOptions.Compiled);

            return cleanString;
        }

    }
}
