namespace DraroTra.Utils
{
    public static class Helpers
    {
        /// <summary>
        /// Sets every null property to "" by reflection, then forces any property named "source" to
        /// "tally". Setting "" on a property that is not a string throws. The same object is
        /// returned.
        /// </summary>
        public static object ReplaceNullsWithEmptyString(object obj)
        {
            foreach (var property in obj.GetType().GetProperties())
            {
                if (property.GetValue(obj) == null)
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
