namespace DraroTra.Utils
{
    public static class Helpers
    {
        /// <summary>
        /// Sets every null property that can hold a string to "" by reflection, then forces any
        /// property named "source" to "tally". Null properties of other types, such as a nullable
        /// number or date, stay null. The same object is returned.
        /// </summary>
        public static object ReplaceNullsWithEmptyString(object obj)
        {
            foreach (var property in obj.GetType().GetProperties())
            {
                if (property.GetValue(obj) == null && property.PropertyType.IsAssignableFrom(typeof(string)))
                {
                    property.SetValue(obj, "");
                }

                // Runs even when the value was not null, so "source" always ends up as "tally".
                if (property.Name == "source")
                {
                    property.SetValue(obj, "tally");
                }
            }
            return obj;
        }
    }
}
