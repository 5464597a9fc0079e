/*
 * Exposes a static facade over the Tally connection, master loading, posting, report and parsing
 * helpers, so callers reach all of them through one class. Nearly every method forwards its
 * arguments unchanged to one helper call. If that call throws, the method rethrows a plain
 * Exception whose message flattens the original's source, message, inner message and stack trace.
 * Master getters first run a loader and then return the static list held on the master type, so
 * the result is that shared list and not a copy, and the load must run before the read.
 * SetTallyConnection writes static connection fields that stay set for the rest of the process.
 */
using System;
using System.Collections.Generic;
using BeltaTix;
using BeltaTix.Masters;
using BeltaTix.Transactions;
using BeltaTix.Reports;

namespace BraraTra.TallyUtils
{
    public static class TallyUtil
    {
        #region Core Utils
        /// <summary>
        /// Returns whatever the connector reports for the given name; the name is passed through
        /// here without trimming or any check.
        /// </summary>
        public static bool IsCompanyOpenInTally(string companyName)
        {
            try
            {
                return TallyConnector.IsCompanyOpenInTally(companyName);
            }
            catch (Exception ex)
            {
                // The new exception has the base Exception type and no InnerException, so callers
                // cannot catch by the original type. Its message is four CRLF-separated lines:
                // source, message, an empty third line when there is no inner exception, then the
                // stack trace. Only one level of inner message is kept.
                throw new Exception(string.Format("{0}\r\n{1}\r\n{2}\r\n{3}", ex.Source, ex.Message,
                    ex.InnerException == null ? "" : ex.InnerException.Message, ex.StackTrace));
            }
        }

        /// <summary>
        /// Whatever array the connector returns is passed back as is; nothing here filters or sorts
        /// the names.
        /// </summary>
        public static string[] GetCompaniesOpenInTally()
        {
            try
            {
                return TallyConnector.GetCompaniesOpenInTally();
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("{0}\r\n{1}\r\n{2}\r\n{3}", ex.Source, ex.Message,
                    ex.InnerException == null ? "" : ex.InnerException.Message, ex.StackTrace));
            }
        }

        /// <summary>
        /// The connector's company info string is returned untouched, and this layer does no
        /// parsing of it.
        /// </summary>
        public static string GetCompanyInfo(string companyName)
        {
            try
            {
                return TallyConnector.GetCompanyInfo(companyName);
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("{0}\r\n{1}\r\n{2}\r\n{3}", ex.Source, ex.Message,
                    ex.InnerException == null ? "" : ex.InnerException.Message, ex.StackTrace));
            }
        }

        /// <summary>
        /// There is no try block and no check, so an empty or malformed address or port is stored
        /// as given. The port stays a string, and both values are static, so they hold for every
        /// later reader in the process.
        /// </summary>
        public static void SetTallyConnection(string ipAddress, string port)
        {
            TallyConnectionParameters.soapTallyIP = ipAddress;
            TallyConnectionParameters.soapTallyPort = port;
        }

        #endregion

        #region Masters

        /// <summary>
        /// Uses the dedicated LoadLedgers call rather than the generic LoadMaster used by the other
        /// getters. It then returns Ledger.Ledgers, the same static list every other caller sees.
        /// The alterID defaults to 0 and is handed to the loader unchanged.
        /// </summary>
        public static List<Ledger> GetLedgers(string companyName, long alterID = 0)
        {
            try
            {
                MasterLoader.LoadLedgers(companyName, alterID);
                return Ledger.Ledgers;
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("{0}\r\n{1}\r\n{2}\r\n{3}", ex.Source, ex.Message,
                    ex.InnerException == null ? "" : ex.InnerException.Message, ex.StackTrace));
            }
        }

        /// <summary>
        /// Each generic getter from here on follows one pattern: LoadMaster with an element name, a
        /// plural label and the target type, then the static list on that same type. A new master
        /// type would repeat that pattern with its own three values and list.
        /// </summary>
        public static List<Group> GetLedgerGroups(string companyName, long alterID = 0)
        {
            try
            {
                MasterLoader.LoadMaster(companyName, "Group", "Groups", typeof(Group), alterID);
                return Group.Groups;
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("{0}\r\n{1}\r\n{2}\r\n{3}", ex.Source, ex.Message,
                    ex.InnerException == null ? "" : ex.InnerException.Message, ex.StackTrace));
            }
        }

        public static List<Currency> GetCurrencies(string companyName, long alterID = 0)
        {
            try
            {
                MasterLoader.LoadMaster(companyName, "Currency", "Currencies", typeof(Currency), alterID);
                return Currency.Currencies;
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("{0}\r\n{1}\r\n{2}\r\n{3}", ex.Source, ex.Message,
                    ex.InnerException == null ? "" : ex.InnerException.Message, ex.StackTrace));
            }
        }

        public static List<Godown> GetGodowns(string companyName, long alterID = 0)
        {
            try
            {
                MasterLoader.LoadMaster(companyName, "Godown", "Godowns", typeof(Godown), alterID);
                return Godown.Godowns;
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("{0}\r\n{1}\r\n{2}\r\n{3}", ex.Source, ex.Message,
                    ex.InnerException == null ? "" : ex.InnerException.Message, ex.StackTrace));
            }
        }

        public static List<CostCategory> GetCostCategories(string companyName, long alterID = 0)
        {
            try
            {
                MasterLoader.LoadMaster(companyName, "CostCategory", "Cost Categories", typeof(CostCategory), alterID);
                return CostCategory.CostCategories;
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("{0}\r\n{1}\r\n{2}\r\n{3}", ex.Source, ex.Message,
                    ex.InnerException == null ? "" : ex.InnerException.Message, ex.StackTrace));
            }
        }

        public static List<CostCentre> GetCostCentres(string companyName, long alterID = 0)
        {
            try
            {
                MasterLoader.LoadMaster(companyName, "CostCentre", "Cost Centres", typeof(CostCentre), alterID);
                return CostCentre.CostCentres;
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("{0}\r\n{1}\r\n{2}\r\n{3}", ex.Source, ex.Message,
                    ex.InnerException == null ? "" : ex.InnerException.Message, ex.StackTrace));
            }
        }

        public static List<VoucherType> GetVoucherTypes(string companyName, long alterID = 0)
        {
            try
            {
                MasterLoader.LoadMaster(companyName, "VoucherType", "Voucher Types", typeof(VoucherType), alterID);
                return VoucherType.VoucherTypes;
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("{0}\r\n{1}\r\n{2}\r\n{3}", ex.Source, ex.Message,
                    ex.InnerException == null ? "" : ex.InnerException.Message, ex.StackTrace));
            }
        }

        public static List<StockGroup> GetStockGroups(string companyName, long alterID = 0)
        {
            try
            {
                MasterLoader.LoadMaster(companyName, "StockGroup", "Stock Groups", typeof(StockGroup), alterID);
                return StockGroup.StockGroups;
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("{0}\r\n{1}\r\n{2}\r\n{3}", ex.Source, ex.Message,
                    ex.InnerException == null ? "" : ex.InnerException.Message, ex.StackTrace));
            }
        }

        public static List<StockCategory> GetStockCategorys(string companyName, long alterID = 0)
        {
            try
            {
                MasterLoader.LoadMaster(companyName, "StockCategory", "Stock Categories", typeof(StockCategory), alterID);
                return StockCategory.StockCategories;
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("{0}\r\n{1}\r\n{2}\r\n{3}", ex.Source, ex.Message,
                    ex.InnerException == null ? "" : ex.InnerException.Message, ex.StackTrace));
            }
        }

        public static List<StockItem> GetStockItems(string companyName, long alterID = 0)
        {
            try
            {
                MasterLoader.LoadMaster(companyName, "StockItem", "Stock Items", typeof(StockItem), alterID);
                return StockItem.StockItems;
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("{0}\r\n{1}\r\n{2}\r\n{3}", ex.Source, ex.Message,
                    ex.InnerException == null ? "" : ex.InnerException.Message, ex.StackTrace));
            }
        }

        #endregion

        #region Output Methods

        /// <summary>
        /// Returns the XML string that Out produces for this voucher and action; nothing in this
        /// method posts it.
        /// </summary>
        public static string GenerateVoucherXml(string companyName, Voucher voucher, string action)
        {
            try
            {
                return Out.GenerateVoucherXml(companyName, voucher, action);
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("{0}\r\n{1}\r\n{2}\r\n{3}", ex.Source, ex.Message,
                    ex.InnerException == null ? "" : ex.InnerException.Message, ex.StackTrace));
            }
        }

        /// <summary>
        /// The master is typed as object and masterName is forwarded as is, so any mismatch between
        /// the two is left to Out.
        /// </summary>
        public static string GenerateMasterXml(string companyName, object master, string masterName)
        {
            try
            {
                return Out.GenerateMasterXml(companyName, master, masterName);
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("{0}\r\n{1}\r\n{2}\r\n{3}", ex.Source, ex.Message,
                    ex.InnerException == null ? "" : ex.InnerException.Message, ex.StackTrace));
            }
        }

        /// <summary>
        /// The out values come only from Out.PostVoucher. If that call throws, the caller gets no
        /// message or xml, only the flattened exception text.
        /// </summary>
        public static bool PostVoucher(string companyName, Voucher voucher, string action,
            out string message, out string xml)
        {
            try
            {
                return Out.PostVoucher(companyName, voucher, action, out message, out xml);
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("{0}\r\n{1}\r\n{2}\r\n{3}", ex.Source, ex.Message,
                    ex.InnerException == null ? "" : ex.InnerException.Message, ex.StackTrace));
            }
        }

        /// <summary>
        /// This is the generic PostMaster call with the node name fixed to LEDGER and the type
        /// fixed to Ledger.
        /// </summary>
        public static bool PostLedger(string companyName, Ledger ledger,
            out string message, out string xml)
        {
            try
            {
                return Out.PostMaster(companyName, ledger, "LEDGER", typeof(Ledger), out message, out xml);
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("{0}\r\n{1}\r\n{2}\r\n{3}", ex.Source, ex.Message,
                    ex.InnerException == null ? "" : ex.InnerException.Message, ex.StackTrace));
            }
        }

        /// <summary>
        /// Generic form of PostLedger; nodeName and masterType come from the caller and reach
        /// Out.PostMaster unchanged alongside the object.
        /// </summary>
        public static bool PostMaster(string companyName, object master, string nodeName,
            Type masterType, out string message, out string xml)
        {
            try
            {
                return Out.PostMaster(companyName, master, nodeName, masterType, out message, out xml);
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("{0}\r\n{1}\r\n{2}\r\n{3}", ex.Source, ex.Message,
                    ex.InnerException == null ? "" : ex.InnerException.Message, ex.StackTrace));
            }
        }

        #endregion

        #region Report methods

        /// <summary>
        /// Takes two category and cost-centre pairs plus a date range and returns ReportLoader's
        /// decimal balance. No argument is checked here, so empty names or a reversed range go
        /// straight through.
        /// </summary>
        public static decimal GetCostAllocatorBalance(string companyName, string ledgerName, string category1, string costCentre1,
            string category2, string costCentre2, DateTime dateFrom, DateTime dateTo)
        {
            try
            {
                return ReportLoader.GetCostAllocatorBalance(companyName, ledgerName, category1, costCentre1,
            category2, costCentre2, dateFrom, dateTo);
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("{0}\r\n{1}\r\n{2}\r\n{3}", ex.Source, ex.Message,
                    ex.InnerException == null ? "" : ex.InnerException.Message, ex.StackTrace));
            }
        }

        /// <summary>
        /// Returns ReportLoader's list directly, unlike the master getters, which read a static
        /// list after loading.
        /// </summary>
        public static List<TrialBalance> GetTrialBalance(string companyName, DateTime fromDate, DateTime toDate)
        {
            try
            {
                return ReportLoader.GetTrialBalance(companyName, fromDate, toDate);
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("{0}\r\n{1}\r\n{2}\r\n{3}", ex.Source, ex.Message,
                    ex.InnerException == null ? "" : ex.InnerException.Message, ex.StackTrace));
            }
        }

        #endregion

        #region Xml Parsers

        /// <summary>
        /// Unlike most methods here, this has no try block, so parser exceptions reach the caller
        /// with their original type and stack. The as cast yields null if the parser returns
        /// anything other than a Voucher.
        /// </summary>
        public static Voucher ParseVoucherXml(string xml)
        {
            return Parser.ParseMasterXML(xml, typeof(Voucher), null, null, null, null) as Voucher;
        }

        #endregion

        #region Miscellaneous

        public static List<Ledger> GetPartyDetails(string companyName, string ledgerType, long alterId)
        {
            try
            {
                // The extra field list CREDITLIMIT,BILLCREDITPERIOD is passed through LoadMaster's
                // additional argument. The filtering happens afterward.
                MasterLoader.LoadMaster(companyName, "Ledger", "Ledgers", typeof(Ledger),
                "CREDITLIMIT,BILLCREDITPERIOD", alterId);
                // RemoveAll edits the shared static Ledger.Ledgers in place, so after this call
                // any other holder of that list sees only the ledgers whose LEDGERTYPE matches. A
                // null ledgerType keeps only ledgers whose LEDGERTYPE is also null.
                Ledger.Ledgers.RemoveAll(ledger => ledger.LEDGERTYPE != ledgerType);
                return Ledger.Ledgers;
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("{0}\r\n{1}\r\n{2}\r\n{3}", ex.Source, ex.Message,
                    ex.InnerException == null ? "" : ex.InnerException.Message, ex.StackTrace));
            }
        }

        #endregion
    }
}
