/*
 * Builds a Tally import request as an XmlDocument and fills it from object properties read by
 * reflection. Callers first create the ENVELOPE root with GenerateEnvelope. They then call
 * GenerateBody once to add the header and request description, which returns the node that
 * receives records. After that they add one master or voucher per call with AddMaster or
 * AddVoucher. Each of those wraps its record in a TALLYMESSAGE element and passes every non-null
 * property to ProcessField, which either writes a single element through ProcessFieldValue or
 * expands a list through ProcessListField, recursing into list items and UDF entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Reflection;
using System.Collections;
using System.Globalization;
using BeltaTix.UDF;
using BeltaTix.Mapping;
using BeltaTix.Transactions;
using BeltaTix.Utils;

namespace BraraTra
{
    /// <summary>
    /// This static class is responsible for building the Tally import XML request.
    /// It reads the properties of masters and vouchers by reflection and creates the XML nodes from them.
    /// </summary>
    static class Generator
    {
        #region Internal methods

        /// <summary>
        /// Generates a Xml by creating the Tally Envelope Node
        /// </summary>
        /// <returns>
        /// The Envelope XMLNode
        /// </returns>
        internal static XmlDocument GenerateEnvelope()
        {
            // The document gets no XML declaration and ENVELOPE is its root, which GenerateBody
            // looks up by name, so this must run before GenerateBody.
            XmlDocument envelope = new XmlDocument();

            // Creating the xml header.
            XmlNode newChild = envelope.AppendChild(envelope.CreateElement("ENVELOPE"));
            return envelope;
        }

        /// <summary>
        /// Populates the HEADER & BODY text in the envelope and returns
        /// the REQUESTDATA node, to which MasterNodes are to be appended.
        /// </summary>
        /// <param name="companyName">The company name.</param>
        /// <param name="envelope">The envelope.</param>
        /// <returns></returns>
        internal static XmlNode GenerateBody(string companyName, XmlDocument envelope)
        {
            // Adding the header node and body node.
            XmlNode node = envelope.SelectSingleNode("ENVELOPE");

            // Nothing checks for existing children, so calling this twice on one envelope would
            // add a second HEADER and a second BODY.
            node.AppendChild(envelope.CreateElement("HEADER"))
                  .AppendChild(envelope.CreateElement("TALLYREQUEST")).InnerText = "Import Data";

            // Despite its name, requestDataNode holds IMPORTDATA. REQUESTDESC and the returned
            // REQUESTDATA are both its children, giving ENVELOPE, BODY, IMPORTDATA, then
            // REQUESTDESC followed by REQUESTDATA.
            XmlNode requestDataNode = node.AppendChild(envelope.CreateElement("BODY"))
                           .AppendChild(envelope.CreateElement("IMPORTDATA"));

            XmlNode requestDescNode = requestDataNode.AppendChild(envelope.CreateElement("REQUESTDESC"));

            // Adding the report node and variable nodes.
            requestDescNode.AppendChild(envelope.CreateElement("REPORTNAME")).InnerText = "All Masters";

            XmlNode variableNode = requestDescNode
                                      .AppendChild(envelope.CreateElement("STATICVARIABLES"));

            // The company name is set as text, so special characters in it are escaped on
            // serialization rather than altering the structure.
            variableNode.AppendChild(envelope.CreateElement("SVCURRENTCOMPANY")).InnerText = companyName;


            // The returned REQUESTDATA element is where AddMaster and AddVoucher append their
            // TALLYMESSAGE nodes.
            return requestDataNode.AppendChild(envelope
                        .CreateElement("REQUESTDATA"));
        }

        /// <summary>
        /// Appends one TALLYMESSAGE holding an element named masterName, with the master's NAME
        /// property copied into a NAME attribute. It then writes every non-null property except
        /// those IsRequiredField rejects. masterType decides which properties are read, so it must
        /// be master's own type or a base of it, or GetValue throws.
        /// </summary>
        internal static void AddMaster(XmlNode requestDataNode, XmlDocument envelope, Object master, string masterName, Type masterType)
        {
            XmlElement tallyMessageNode = envelope.CreateElement("TALLYMESSAGE");
            tallyMessageNode.SetAttribute("xmlns:UDF", "TallyUDF");
            requestDataNode.AppendChild(tallyMessageNode);

            PropertyInfo[] masterFields = masterType.GetProperties();
            // Getting the Name property.
            PropertyInfo nameField = masterFields.First<PropertyInfo>(pi => pi.Name == "NAME");

            XmlElement masterNode;
            if (nameField != null)
            {
                masterNode = envelope.CreateElement(masterName);
                // NAME ends up twice, here as an attribute and again as a child element from the
                // loop below, because IsRequiredField does not exclude it.
                masterNode.SetAttribute("NAME", nameField.GetValue(master, null).ToString());
                tallyMessageNode.AppendChild(masterNode);
            }
            else
            {
                throw new Exception("Add master: Name is not defined for master " + masterName);
            }

            foreach (PropertyInfo field in masterFields)
            {
                object value = field.GetValue(master, null);
                // Null values are skipped, so a property left null produces no element at all
                // rather than an empty one.
                if (value != null && IsRequiredField(field.Name))
                {
                    ProcessField(envelope, masterNode, field, value);
                }
            }
        }

        /// <summary>
        /// Generates the voucher XML, by looping over the properties of the voucher
        /// </summary>
        /// <param name="requestDataNode">The request data node.</param>
        /// <param name="envelope">The envelope.</param>
        /// <param name="voucher">The voucher.</param>
        /// <param name="action">The action.</param>
        /// <returns></returns>
        internal static void AddVoucher(XmlNode requestDataNode, XmlDocument envelope, Voucher voucher, string action)
        {
            XmlElement tallyMessageNode = envelope.CreateElement("TALLYMESSAGE");
            tallyMessageNode.SetAttribute("xmlns:UDF", "TallyUDF");
            requestDataNode.AppendChild(tallyMessageNode);

            // Properties come from the declared Voucher type, so properties that exist only on a
            // derived class are not written.
            PropertyInfo[] voucherFields = typeof(Voucher).GetProperties();

            XmlElement voucherNode = envelope.CreateElement("VOUCHER");
            // ACTION comes from the caller and SENDERID is a fixed string. Any of these values
            // that are also properties are written again as child elements by the loop below.
            voucherNode.SetAttribute("REMOTEID", voucher.REMOTEID);
            voucherNode.SetAttribute("VCHTYPE", voucher.VOUCHERTYPENAME);
            voucherNode.SetAttribute("ACTION", action);

            voucherNode.SetAttribute("SENDERID", "Orchid-Tally-Integration-v2");

            tallyMessageNode.AppendChild(voucherNode);

            // Unlike AddMaster, no property names are filtered out here; only null values are
            // skipped.
            foreach (PropertyInfo field in voucherFields)
            {
                object value = field.GetValue(voucher, null);
                if (value != null)
                {
                    ProcessField(envelope, voucherNode, field, value);
                }
            }

            
        }

        /// <summary>
        /// Generictly processes a field that has to appended in XML file 
        /// </summary>
        /// <param name="envelope">The envelope.</param>
        /// <param name="parentNode">The parent node.</param>
        /// <param name="field">The field.</param>
        /// <param name="value">The value.</param>
        /// <returns></returns>
        private static void ProcessField(XmlDocument envelope, XmlNode parentNode, PropertyInfo field, object value)
        {
            // Any property whose type name contains List, such as List`1, is treated as a
            // collection, so its value must implement IList or the cast throws.
            if (field.PropertyType.Name.Contains("List"))
            {
                IList listValues = (IList)value;
                // Calling process collections method.
                ProcessListField(envelope, parentNode, field, listValues);
            }
            else
            {
                // A single value becomes an element named after the property. For types that
                // ProcessFieldValue does not handle, the element is left empty.
                XmlNode newNode = parentNode.AppendChild(envelope.CreateElement(field.Name));
                ProcessFieldValue(field, value, newNode);
                // Appending a node that is already the last child only moves it to the end again,
                // so the element appears once.
                parentNode.AppendChild(newNode);
            }

        }

        /// <summary>
        /// Processes a field that is a collection
        /// </summary>
        /// <param name="envelope">The envelope.</param>
        /// <param name="parentNode">The parent node.</param>
        /// <param name="field">The field.</param>
        /// <param name="listValues">The list values.</param>
        /// <returns></returns>
        private static void ProcessListField(XmlDocument envelope, XmlNode parentNode, PropertyInfo field, IList listValues)
        {
            // An empty list writes nothing, not even the wrapping elements taken from the mapping.
            if (listValues.Count == 0)
            {
                return;
            }

            #region UDF Handling...
            // UDF Handling...
            if (field.Name == "UDFLIST")
            {
                // UDF lists bypass CollectionMapping, and each entry is written by ProcessUDF
                // directly under parentNode.
                foreach (UDFValue listValue in listValues)
                {
                    ProcessUDF(envelope, parentNode, listValue);
                }
                return;
            }
            #endregion
            // to get the item property within the List
            Type type = listValues.GetType().GetProperty("Item").PropertyType;

            CollectionMapping.InitializeMapping();
            // The first mapping whose PropertyName equals the property name is used. A missing
            // entry throws, which aborts building the whole request.
            CollectionMapping mapping = CollectionMapping.Mapping.FirstOrDefault(coll => coll.PropertyName == field.Name);
            if (mapping == null)
            {
                throw new Exception("Mapping not found for property Voucher:" + field.Name);
            }
            string mapString = mapping.XmlCollectionName;
            Type mapType = mapping.ClassType;
            string[] pathParts = mapString.Split('/');

            // type is the list's indexer type, for example string for List<string>. For string
            // lists the path prefix is built once and only the last segment repeats per value.
            // With path A/B/C and values x and y, the output is one A holding one B holding two C
            // elements, x and y.
            if (type == typeof(string))
            {
                XmlNode start = parentNode.AppendChild(envelope.CreateElement(pathParts[0]));
                for (int i = 1; i < pathParts.Length - 1; i++)
                {
                    start = start.AppendChild(envelope.CreateElement(pathParts[i]));
                }
                foreach (var listValue in listValues)
                {

                    XmlNode specificNode = start.AppendChild(envelope.CreateElement(pathParts[pathParts.Length - 1]));

                    // A null entry still produces its element, with empty text.
                    if (listValue == null)
                    {
                        specificNode.InnerText = String.Empty;
                    }
                    else
                    {
                        specificNode.InnerText = listValue.ToString();
                    }
                   
                }

            }
            else
            {
                // For object lists the full path is created again for each item. With path A/B and
                // two items, the output is two separate A elements, each with its own B holding
                // that item's properties.
                foreach (var listValue in listValues)
                {
                    XmlNode start = parentNode.AppendChild(envelope.CreateElement(pathParts[0]));
                    for (int i = 1; i < pathParts.Length; i++)
                    {
                        start = start.AppendChild(envelope.CreateElement(pathParts[i]));
                    }


                    // Each item's non-null properties go through ProcessField, so a nested list
                    // recurses back into this method with its own mapping.
                    foreach (PropertyInfo field1 in type.GetProperties())
                    {
                        object fieldValue = field1.GetValue(listValue, null);
                        if (fieldValue != null)
                        {
                            ProcessField(envelope, start, field1, fieldValue);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Writes one UDF as an element named UDF: plus the upper-cased name plus .LIST, in
        /// namespace URI UDF, with DESC keeping the original case. A UDF with no nested entries
        /// gets a single child holding VALUE; otherwise each nested UDFValue becomes its own list
        /// element inside this one. Example: a UDF named Colour with value Red gives
        /// UDF:COLOUR.LIST containing UDF:COLOUR with text Red.
        /// </summary>
        private static void ProcessUDF(XmlDocument envelope, XmlNode parentNode, UDFValue listValue)
        {
            XmlElement UDFNode = envelope.CreateElement("UDF:" + listValue.UDFNAME.ToUpper() + ".LIST", "UDF");
            UDFNode.SetAttribute("DESC", listValue.UDFNAME);
            UDFNode.SetAttribute("ISLIST", "YES");
            UDFNode.SetAttribute("TYPE", listValue.DATATYPE);

            XmlNode specificNode = parentNode.AppendChild(UDFNode);

            // UDFLIST must be non-null here, since its Count is read before anything else.
            if (listValue.UDFLIST.Count == 0)
            {
                XmlElement UDFNode2 = envelope.CreateElement("UDF:" + listValue.UDFNAME.ToUpper(), "UDF");
                UDFNode2.SetAttribute("DESC", listValue.UDFNAME);
                specificNode.AppendChild(UDFNode2).InnerText = listValue.VALUE;
                return;
            }

            // Each nested entry is written inside this UDF's list element.
            foreach (UDFValue nestedValue in listValue.UDFLIST)
            {
                ProcessUDF(envelope, specificNode, nestedValue);
            }
        }

        /// <summary>
        /// Chooses the format by the declared property type, not the runtime type. Any type not
        /// listed leaves the node's text unset.
        /// </summary>
        private static void ProcessFieldValue(PropertyInfo field, object value, XmlNode node)
        {
            if (field.PropertyType == typeof(string) || field.PropertyType == typeof(int) || field.PropertyType == typeof(decimal))
            {
                // Numbers are written with the invariant culture, so the decimal separator is a point
                // whatever the machine's settings.
                node.InnerText = Convert.ToString(value, CultureInfo.InvariantCulture);
            }
            else if (field.PropertyType == typeof(DateTime))
            {
                // The date is written as year, month and day, eight digits with no separators.
                node.InnerText = ((DateTime)value).ToString("yyyyMMdd");
            }
            else if (field.PropertyType == typeof(bool)) // boolean
            {
                node.InnerText = ((bool)value) ? "Yes" : "No";
            }
            else if (field.PropertyType == typeof(bool?)) // nullablem boolean
            {
                // A non-null bool? arrives boxed as a plain bool, so the same cast as above works.
                if (value != null)
                    node.InnerText = ((bool)value) ? "Yes" : "No";
            }
            else if (field.PropertyType == typeof(TallyAmount))
            {
                node.InnerText = ProcessTallyAmount(value);
            }
            else if (field.PropertyType == typeof(TallyQuantity))
            {
                // Quantity 5 with UOM Nos gives 5 Nos. A non-zero alternate quantity of 2 appends
                // = 2 Nos, using the same UOM, and an alternate of 0 is left out.
                TallyQuantity tallyQuantity = (TallyQuantity)value;
                string tallyQuantityText = string.Format(CultureInfo.InvariantCulture, "{0} {1}", tallyQuantity.Quantity, tallyQuantity.UOM);

                if (tallyQuantity.AlternateQuantity != 0)
                {
                    tallyQuantityText += string.Format(CultureInfo.InvariantCulture, " = {0} {1}", tallyQuantity.AlternateQuantity, tallyQuantity.UOM);
                }

                node.InnerText = tallyQuantityText;
            }
            else if (field.PropertyType == typeof(TallyRate))
            {
                TallyRate tallyRate = (TallyRate)value;
                string tallyRateText = string.Empty;

                // Rate is formatted as a TallyAmount, so a base amount of 50 with UOM Nos gives
                // 50/Nos, and a rate that is all zero gives /Nos.
                tallyRateText = string.Format("{0}/{1}", ProcessTallyAmount(tallyRate.Rate), tallyRate.UOM);

                node.InnerText = tallyRateText;
            }
        }

        /// <summary>
        /// A non-zero foreign amount gives currency, foreign amount, = and base amount, so USD, 10
        /// and 800 give USD 10 = 800. Otherwise the result is the base amount alone, and an empty
        /// string when both amounts are zero.
        /// </summary>
        private static string ProcessTallyAmount(object value)
        {
            TallyAmount tallyAmount = (TallyAmount)value;
            string innerText = string.Empty;

            if (tallyAmount.ForeignCurrencyAmount != 0)
            {
                innerText = string.Format(CultureInfo.InvariantCulture, "{0} {1} = {2}", tallyAmount.ForeignCurrency, tallyAmount.ForeignCurrencyAmount, tallyAmount.BaseCurrencyAmount);
            }
            else if (tallyAmount.BaseCurrencyAmount != 0)
            {
                innerText = tallyAmount.BaseCurrencyAmount.ToString(CultureInfo.InvariantCulture);
            }
            return innerText;
        }

        /// <summary>
        /// Used only by AddMaster. It returns false for the five listed names, so those master
        /// properties are never written; every other name passes.
        /// </summary>
        private static bool IsRequiredField(string fieldName)
        {
            // Skip below fileds to not send as import data, Refer DSP display Groups
            if (fieldName == "ISREVENUE" || fieldName == "ISEXPENSE" || fieldName == "ISASSET" || fieldName == "ISLIABILITY" || fieldName == "ALIAS")
                return false;
            return true;
        }
        #endregion
    }
}
