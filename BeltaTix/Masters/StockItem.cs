/*
 * Models a stock item together with the nested records it owns: batch allocations, bills of
 * material, GST details with state-wise rates, price lists with detail rows, and dated standard
 * cost and price rates. The types form trees. StockItem leads to StockItemGstDetails, then
 * StockItemTaxRate, then StockItemTaxDetails. It also leads to StockItemPriceList, then
 * StockItemPriceListDetail, and to StockItemBoM, then StockItemBoMItem. Each type that holds lists
 * creates them empty in its constructor. Opening quantities, rates and values use TallyQuantity,
 * TallyRate and TallyAmount rather than decimal.
 */
using System.Collections.Generic;
using System.Data.SqlClient;
using BeltaTix.Utils;
using BeltaTix.UDF;
using System;

namespace BeltaTix.Masters
{
    /// <summary>
    /// One opening batch under a stock item, with its own godown and its own opening quantity, rate
    /// and value. MFDON is a DateTime, so it reads DateTime.MinValue when never set.
    /// </summary>
    public class StockItemBatchAllocation
    {
        #region Fields (7)

        public string BATCHNAME { get; set; }
        public DateTime MFDON { get; set; }
        public TallyRate OPENINGRATE { get; set; }
        public TallyAmount OPENINGVALUE { get; set; }
        public TallyQuantity OPENINGBALANCE { get; set; }
        public string GODOWNNAME { get; set; }
        public string EXPIRYPERIOD { get; set; }

        #endregion Fields
    }

    /// <summary>
    /// A named component list with its base quantity. BOMITEMS starts empty and holds one
    /// StockItemBoMItem per component.
    /// </summary>
    public class StockItemBoM
    {
        #region Fields (3)

        public List<StockItemBoMItem> BOMITEMS { get; set; }
        public TallyQuantity COMPONENTBASICQTY { get; set; }
        public string COMPONENTLISTNAME { get; set; }

        #endregion Fields

        #region Constructors (1)

        public StockItemBoM()
        {
            BOMITEMS = new List<StockItemBoMItem>();
        }

        #endregion Constructors
    }

    /// <summary>
    /// One component row. It names another stock item by string rather than holding a reference to
    /// it, so matching it to a StockItem means comparing names.
    /// </summary>
    public class StockItemBoMItem
    {
        #region Fields (4)

        public TallyQuantity ACTUALQTY { get; set; }
        public string GODOWNNAME { get; set; }
        public string NATUREOFITEM { get; set; }
        public string STOCKITEMNAME { get; set; }

        #endregion Fields
    }

    /// <summary>
    /// GST settings with APPLICABLEFROM kept as a string. Flag-like properties such as
    /// ISNONGSTGOODS are strings too, not bools, so they carry whatever text was stored. Per-state
    /// rates sit in STATEWISEDETAILSLIST, which is created empty.
    /// </summary>
    public class StockItemGstDetails
    {
        #region Fields (9)

        public string APPLICABLEFROM { get; set; }
        public string CALCULATIONTYPE { get; set; }
        public string GSTINELIGIBLEITC { get; set; }
        public string HSNCODE { get; set; }
        public string HSNMASTERNAME { get; set; }
        public string ISNONGSTGOODS { get; set; }
        public string ISREVERSECHARGEAPPLICABLE { get; set; }
        public List<StockItemTaxRate> STATEWISEDETAILSLIST { get; set; }
        public string TAXABILITY { get; set; }

        #endregion Fields

        #region Constructors (1)

        public StockItemGstDetails()
        {
            STATEWISEDETAILSLIST = new List<StockItemTaxRate>();
        }

        #endregion Constructors
    }

    /// <summary>
    /// One row in a price list. STARTINGFROM and ENDINGAT are strings, and DISCOUNT is a plain
    /// decimal that defaults to 0.
    /// </summary>
    public class StockItemPriceListDetail
    {
        #region Fields (4)

        public decimal DISCOUNT { get; set; }
        public string ENDINGAT { get; set; }
        public TallyRate RATE { get; set; }
        public string STARTINGFROM { get; set; }

        #endregion Fields
    }

    public class StockItem
    {
        /// <summary>
        /// Null until assigned, unlike Ledger.Ledgers, which starts as an empty list.
        /// </summary>
        public static List<StockItem> StockItems;
        #region Fields (57)

        public int ALTERID { get; set; }
        public string MASTERID { get; set; }
        public string ADDITIONALUNITS { get; set; }
        public bool ALLOWUSEOFEXPIREDITEMS { get; set; }
        public string BASICTARIFFTYPE { get; set; }
        public string BASEUNITS { get; set; }
        public List<StockItemBatchAllocation> BATCHALLOCATIONS { get; set; }
        public List<StockItemBoM> BOM { get; set; }
        public bool CALCONMRP { get; set; }
        public string CATEGORY { get; set; }
        public bool ISCOSTCENTRESON { get; set; }
        public bool ISCOSTTRACKINGON { get; set; }
        public decimal CONVERSION { get; set; }
        public string COSTINGMETHOD { get; set; }
        public string DESCRIPTION { get; set; }
        public decimal DENOMINATOR { get; set; }
        public decimal BASICRATEOFEXCISE { get; set; }
        public string EXCISEITEMCLASSIFICATION { get; set; }
        public bool EXCLUDEJRNLFORVALUATION { get; set; }
        public string GSTAPPLICABLE { get; set; }
        public List<StockItemGstDetails> GSTDETAILSLIST { get; set; }
        public bool HASMFGDATE { get; set; }
        public bool IGNOREBATCHES { get; set; }
        public bool IGNOREGODOWNS { get; set; }
        public bool IGNORENEGATIVESTOCK { get; set; }
        public bool IGNOREPHYSICALDIFFERENCE { get; set; }
        public bool ISADDLTAXEXEMPT { get; set; }
        public bool ISBATCHWISEON { get; set; }
        public bool ISENTRYTAXAPPLICABLE { get; set; }
        public bool ISMRPINCLOFTAX { get; set; }
        public bool ISPERISHABLEON { get; set; }
        public bool ISSUPPLEMENTRYDUTYON { get; set; }
        public List<LanguageName> LANGUAGENAMES { get; set; }
        public bool MINORDERASHIGHER { get; set; }
        public TallyQuantity OPENINGBALANCE { get; set; }
        public TallyRate OPENINGRATE { get; set; }
        public TallyAmount OPENINGVALUE { get; set; }
        /// <summary>
        /// OLDBOM is a flat list of component rows, while BOM is a list of named StockItemBoM
        /// groups, each with its own rows. Both start empty, and nothing here keeps them in step.
        /// </summary>
        public List<StockItemBoMItem> OLDBOM { get; set; }
        public List<string> MAILINGNAMES { get; set; }
        public decimal RATEOFMRP { get; set; }
        public decimal RATEOFVAT { get; set; }
        public bool REORDERASHIGHER { get; set; }
        public string REORDERBASE { get; set; }
        public string TAXCLASSIFICATIONNAME { get; set; }
        public bool TREATPURCHASESASCONSUMED { get; set; }
        public bool TREATREJECTSASSCRAP { get; set; }
        public bool TREATSALESASMANUFACTURED { get; set; }
        public string VALUATIONMETHOD { get; set; }
        public string VATCOMMODITY { get; set; }
        /// <summary>
        /// Standard cost and standard price are separate lists of dated rates. Each StockItemRate
        /// pairs a DateTime with a TallyRate.
        /// </summary>
        public List<StockItemRate> STANDARDCOSTLIST { get; set; }
        public List<StockItemRate> STANDARDPRICELIST { get; set; }
        public string GUID { get; set; }
        public string NAME { get; set; }
        public string PARENT { get; set; }
        public List<StockItemPriceList> PRICELIST { get; set; }
        public List<UDFValue> UDFLIST { get; set; }
        public string NARRATION { get; set; }
        #endregion Fields
        /// <summary>
        /// Creates every list property empty so nested entries can be appended straight away.
        /// Scalar, TallyQuantity, TallyRate and TallyAmount properties keep their defaults.
        /// </summary>
        public StockItem()
        {
            LANGUAGENAMES = new List<LanguageName>();
            MAILINGNAMES = new List<string>();
            OLDBOM = new List<StockItemBoMItem>();
            BOM = new List<StockItemBoM>();
            PRICELIST = new List<StockItemPriceList>();
            BATCHALLOCATIONS = new List<StockItemBatchAllocation>();
            STANDARDCOSTLIST = new List<StockItemRate>();
            STANDARDPRICELIST = new List<StockItemRate>();
            GSTDETAILSLIST = new List<StockItemGstDetails>();
            UDFLIST = new List<UDFValue>();
        }
    }

    /// <summary>
    /// Prices for one PRICELEVEL as of DATE. The detail rows are created empty and filled by
    /// callers.
    /// </summary>
    public class StockItemPriceList
    {

        #region Fields (3)

        public DateTime DATE { get; set; }
        public string PRICELEVEL { get; set; }
        public List<StockItemPriceListDetail> PRICELISTDETAILS { get; set; }

        #endregion Fields

        #region Constructors (1)

        public StockItemPriceList()
        {
            PRICELISTDETAILS = new List<StockItemPriceListDetail>();
        }

        #endregion Constructors
    }

    public class StockItemRate
    {

        #region Fields (2)

        public DateTime DATE { get; set; }
        public TallyRate RATE { get; set; }

        #endregion Fields
    }

    /// <summary>
    /// One rate entry under a state. All three values are strings, so a reader that needs a numeric
    /// rate must parse it.
    /// </summary>
    public class StockItemTaxDetails
    {
        #region Fields (3)

        public string GSTRATE { get; set; }
        public string GSTRATEDUTYHEAD { get; set; }
        public string GSTRATEVALUATIONTYPE { get; set; }

        #endregion Fields
    }

    /// <summary>
    /// Groups rate entries under STATENAME; RATEDETAILSLIST starts empty.
    /// </summary>
    public class StockItemTaxRate
    {

        #region Fields (2)

        public string STATENAME { get; set; }
        public List<StockItemTaxDetails> RATEDETAILSLIST { get; set; }

        #endregion Fields

        #region Constructors (1)

        public StockItemTaxRate()
        {
            RATEDETAILSLIST = new List<StockItemTaxDetails>();
        }

        #endregion Constructors
    }
}
