/*
 * Holds one stock category record as public settable properties, with a static list for a shared
 * collection of them. A new instance starts with empty language-name and UDF lists.
 */
using System.Collections.Generic;
using System.Data.SqlClient;
using BeltaTix.UDF;
namespace BeltaTix.Masters
{
    public class StockCategory
    {

        /// <summary>
        /// Stays null until a caller assigns it, so readers must not assume it exists.
        /// </summary>
        public static List<StockCategory> StockCategories;
        #region Fields (4)

        public int ALTERID { get; set; }
        public string MASTERID { get; set; }
        public List<LanguageName> LANGUAGENAMES { get; set; }
        public string PARENT { get; set; }

        #endregion Fields

        #region Constructors (1)

        public StockCategory()
        {
            LANGUAGENAMES = new List<LanguageName>();
            UDFLIST= new List<UDFValue>();
        }

        #endregion Constructors

        public string NAME{ get; set; }

        public string GUID { get; set; }

        public List<UDFValue> UDFLIST { get; set; }

    }
}
