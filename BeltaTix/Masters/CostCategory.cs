/*
 * Holds one cost category record as public settable properties, with a static list for a shared
 * collection of them. The constructor creates only the language-name and UDF lists, both empty;
 * every other property keeps its type's default.
 */
using System.Collections.Generic;
using System.Data.SqlClient;
using BeltaTix.UDF;
namespace BeltaTix.Masters
{
    public class CostCategory
    {
        /// <summary>
        /// Static and never initialised here, so it reads null until a caller assigns a list.
        /// </summary>
        public static List<CostCategory> CostCategories;
        #region Fields (7)

        public int ALTERID { get; set; }
        public bool ALLOCATEREVENUE { get; set; }
        public bool ALLOCATENONREVENUE { get; set; }
        public bool AFFECTSSTOCK { get; set; }
        public List<LanguageName> LANGUAGENAMES { get; set; }
        public string MASTERID { get; set; }
        public string NAME { get; set; }

        #endregion Fields

        #region Constructors (1)

        public CostCategory()
        {
            LANGUAGENAMES = new List<LanguageName>();
            UDFLIST = new List<UDFValue>();
        }

        #endregion Constructors

        public string GUID { get; set; }

        public List<UDFValue> UDFLIST{ get; set; }
    }
}
