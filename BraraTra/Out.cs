/*
 * Builds import requests through Generator and either returns the request text or sends it with
 * TallyConnector.XMLRequest. When sending, it turns the text response into a success flag and a
 * message. The request is serialized with a line feed after every closing angle bracket, the same
 * way in every method, so sent and previewed XML match. Responses are classified by substring
 * search. A LINEERROR means failure, and the text <CREATED>1 or <ALTERED>1 means success. Anything
 * else is a failure, reported as Unknown request or as the raw response.
 */
using System;
using System.Linq;
using BeltaTix.Transactions;
using BeltaTix.Masters;
using BeltaTix.Utils;
using BeltaTix.Company;
using System.Xml;
using BeltaTix.UDF;

namespace BraraTra
{
    class Out
    {
        /// <summary>
        /// xml receives the exact request text before it is sent, so callers have it even when the
        /// import fails.
        /// </summary>
        internal static bool PostVoucher(string companyName, Voucher voucher, string action, out string message, out string xml)
        {
            message = "";
            

            XmlDocument envelope = Generator.GenerateEnvelope();
            Generator.AddVoucher(Generator.GenerateBody(companyName, envelope), envelope, voucher, action);

            xml = envelope.OuterXml.Replace(">", ">"  + char.ConvertFromUtf32(10));
            string document = TallyConnector.XMLRequest(xml);

            // The response is parsed as XML only on this path and on success, and only the first
            // LINEERROR text becomes the message.
            if (document.Contains("LINEERROR")) // Import FAILED
            {
                XmlDocument resultXml = new XmlDocument();
                resultXml.XmlResolver = null;
                resultXml.LoadXml(document);

                XmlNodeList lerrors = resultXml.GetElementsByTagName("LINEERROR");
                if (lerrors.Count > 0)
                {
                    message = lerrors[0].InnerText;
                }
                return false;
            }
            else
            {
                // When both markers appear, the ALTERED message overwrites the CREATED one.
                // LASTVCHID, if present, is appended after the colon; otherwise the message ends
                // at the colon.
                if (document.Contains("<CREATED>1") || document.Contains("<ALTERED>1")) // Import SUCCESSFULL
                {
                    string lastVchNo = string.Empty;

                    XmlDocument resultXml = new XmlDocument();
                    resultXml.XmlResolver = null;
                    resultXml.LoadXml(document);

                    XmlNodeList lasts = resultXml.GetElementsByTagName("LASTVCHID");
                    if (lasts.Count > 0)
                    {
                        lastVchNo = lasts[0].InnerText;
                    }

                    if (document.Contains("<CREATED>1"))
                    {
                        message = "Voucher successfully created:" + lastVchNo;
                    }
                    if (document.Contains("<ALTERED>1"))
                    {
                        message = "Voucher successfully altered:" + lastVchNo;
                    }
                    return true;
                }
                else
                {
                    if (document.Contains("<RESPONSE>Unknown Request"))
                    {
                        message = "Unknown request";
                        return false;
                    }
                    else
                    {
                        message = document;
                        return false;
                    }
                }
            }
        }

        /// <summary>
        /// Produces the same request text PostVoucher would send, without contacting Tally.
        /// </summary>
        internal static string GenerateVoucherXml(string companyName, Voucher voucher, string action)
        {
            XmlDocument envelope = Generator.GenerateEnvelope();
            Generator.AddVoucher(Generator.GenerateBody(companyName, envelope), envelope, voucher, action);

            return envelope.OuterXml.Replace(">", ">" + char.ConvertFromUtf32(10));
        }

        internal static string GenerateMasterXml(string companyName, Object master, string masterName)
        {
            XmlDocument envelope = Generator.GenerateEnvelope();
            // The master's runtime type drives reflection, and masterName becomes the element name
            // inside TALLYMESSAGE.
            Generator.AddMaster(Generator.GenerateBody(companyName, envelope), envelope, master, masterName, master.GetType());

            return envelope.OuterXml.Replace(">", ">" + char.ConvertFromUtf32(10));
        }

        internal static bool PostMaster(string companyName, Object master, string nodeName, Type masterType, out string message, out string xml)
        {
            XmlDocument envelope = Generator.GenerateEnvelope();
            Generator.AddMaster(Generator.GenerateBody(companyName, envelope), envelope, master, nodeName, masterType);

            xml = envelope.OuterXml.Replace(">", ">" + char.ConvertFromUtf32(10));

            string document = TallyConnector.XMLRequest(xml);
            // message starts as the raw response, and the branches below overwrite it.
            message = document;

            if (document.Contains("LINEERROR")) // Import FAILED
            {
                XmlDocument resultXml = new XmlDocument();
                resultXml.XmlResolver = null;
                resultXml.LoadXml(document);

                XmlNodeList lerrors = resultXml.GetElementsByTagName("LINEERROR");
                if (lerrors.Count > 0)
                {
                    message = lerrors[0].InnerText;
                }
                return false;
            }
            else
            {
                if (document.Contains("<CREATED>1") || document.Contains("<ALTERED>1")) // Import SUCCESSFULL
                {
                    // Master messages carry no voucher number, and ALTERED again wins if both
                    // markers appear.
                    if (document.Contains("<CREATED>1"))
                    {
                        message = "Master successfully created";
                    }
                    if (document.Contains("<ALTERED>1"))
                    {
                        message = "Master successfully altered";
                    }
                    return true;
                }
                else
                {
                    if (document.Contains("<RESPONSE>Unknown Request"))
                    {
                        message = "Unknown request";
                        return false;
                    }
                    else
                    {
                        message = document;
                        return false;
                    }
                }
            }
        }
    }
}
