/*
 * Holds one stock group's settings as settable properties, with a static list for a shared
 * collection that is null until assigned. Many of the unit, costing and batch properties here have
 * the same names as properties on StockItem, but nothing in this class copies values between the
 * two. The constructor creates only the language-name and UDF lists, both empty.
 */
using System.Collections.Generic;
using System.Data.SqlClient;
using BeltaTix.UDF;
namespace BeltaTix.Masters
{
    public class StockGroup
    {

        public static List<StockGroup> StockGroups;
        #region Fields (19)



        public string ADDITIONALUNITS { get; set; }
        public bool ALLOWUSEOFEXPIREDITEMS { get; set; }
        public string BASEUNITS { get; set; }
        public string COSTINGMETHOD { get; set; }
        /// <summary>
        /// CONVERSION and DENOMINATOR are plain decimals that default to 0. Nothing here relates
        /// them to each other or to BASEUNITS and ADDITIONALUNITS.
        /// </summary>
        public decimal CONVERSION { get; set; }
        public decimal DENOMINATOR { get; set; }
        public bool IGNOREBATCHES { get; set; }
        public bool IGNOREGODOWNS { get; set; }
        public bool IGNORENEGATIVESTOCK { get; set; }
        public bool IGNOREPHYSICALDIFFERENCE { get; set; }
        public bool ISADDABLE { get; set; }
        public bool ISBATCHWISEON { get; set; }
        public bool ISPERISHABLEON { get; set; }
        public bool HASMFGDATE { get; set; }
        public bool TREATREJECTSASSCRAP { get; set; }
        public bool TREATPURCHASESASCONSUMED { get; set; }
        public bool TREATSALESASMANUFACTURED { get; set; }
        public string VALUATIONMETHOD { get; set; }
        public List<LanguageName> LANGUAGENAMES { get; set; }
        #endregion Fields

        #region Constructors (1)

        public StockGroup()
        {
            LANGUAGENAMES = new List<LanguageName>();
            UDFLIST = new List<UDFValue>();
        }

        #endregion Constructors
        public int ALTERID { get; set; }
        public string MASTERID { get; set; }
        public string NAME { get; set; }

        public string GUID { get; set; }

        public string PARENT { get; set; }

        public List<UDFValue> UDFLIST { get; set; }
    }
}
