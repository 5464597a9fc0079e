/*
 * Holds one cost centre record as public settable properties, with a static list for a shared
 * collection of them. A new instance starts with empty language-name and UDF lists. Every other
 * property keeps its type's default until set: false for flags, 0 for SORTPOSITION and null for
 * strings.
 */
using System.Collections.Generic;
using System.Data.SqlClient;
using BeltaTix.UDF;
namespace BeltaTix.Masters
{
    public class CostCentre
    {

        /// <summary>
        /// Shared by all callers and null until assigned, so code that reads it must check for null
        /// or set it first.
        /// </summary>
        public static List<CostCentre> CostCentres;
        #region Fields (12)

        public int ALTERID { get; set; }
        public bool AFFECTSSTOCK { get; set; }
        public string CATEGORY { get; set; }
        public bool FORJOBCOSTING { get; set; }
        public bool ISEMPLOYEEGROUP { get; set; }
        public List<LanguageName> LANGUAGENAMES { get; set; }
        public string MASTERID { get; set; }
        public string NAME { get; set; }
        public string PARENT { get; set; }
        public bool REVENUELEDFOROPBAL { get; set; }
        public decimal SORTPOSITION { get; set; }
        public bool FORPAYROLL { get; set; }

        #endregion Fields

        #region Constructors (1)

        public CostCentre()
        {
            LANGUAGENAMES = new List<LanguageName>();
            UDFLIST = new List<UDFValue>();
        }

        #endregion Constructors
        public string GUID { get; set; }
        public List<UDFValue> UDFLIST { get; set; }
    }
}
