/*
 * Builds SQL text for insert, select, update and delete on a model type T, reading its table name
 * and key column from the ModelAttributes on T. Each public method formats one statement, stores
 * it in _Query and returns it; nothing is executed here. Insert, Update and the filtered select
 * render every value as an inline literal, taken from T's properties or from a column/value
 * dictionary. The ConnectionType passed to the constructor picks a SQLite or SQL Server path, and
 * the two paths differ only in the blob prefix, X'..' versus 0x... A null value drops its column.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;

namespace OrchidDALBase
{
    /// <summary>
    /// Property names are written into the SQL unquoted as column names, and the table name is
    /// likewise inserted as given.
    /// </summary>
    public class QueryBuilder<T> : IQueryBuilder<T> where T : class
    {
        /// <summary>
        /// Reachable only through IQueryBuilder&lt;T&gt;. Setting it there changes the key column
        /// for every later statement, including which property Insert fills with a new Guid.
        /// </summary>
        string IQueryBuilder<T>._KeyColumn
        {
            get => _KeyColumn;
            set => _KeyColumn = value;
        }

        /// <summary>
        /// Also settable only through the interface; later statements target the new table name.
        /// </summary>
        string IQueryBuilder<T>._TableName
        {
            get => _TableName;
            set => _TableName = value;
        }

        /// <summary>
        /// Last statement built; each public builder overwrites it and returns the same text.
        /// </summary>
        string _Query = string.Empty;
        string _KeyColumn = string.Empty;
        string _TableName = string.Empty;
        /// <summary>
        /// The constructor argument replaces this default, and it selects the SQLite or SQL Server
        /// mapping path.
        /// </summary>
        private ConnectionType _dbType = ConnectionType.SQLite;
        /// <summary>
        /// Used for every DateTime literal with the invariant culture, so fractional seconds and
        /// any offset or kind are dropped.
        /// </summary>
        string _databaseDateTimeFormat = "yyyy-MM-dd HH:mm:ss";

        /// <summary>
        /// The attribute is read first: First() throws InvalidOperationException when T has no
        /// ModelAttributes, so an unmarked type cannot get a builder.
        /// </summary>
        public QueryBuilder(ConnectionType dbType)
        {
            _KeyColumn = GetKeyColumnName();
            _TableName = GetTableName();
            _dbType = dbType;
        }

        /// <summary>
        /// Columns and values are built in one pass over the properties, so they stay paired
        /// position by position. As a side effect, the key property of typeOfObject is overwritten
        /// with a fresh Guid, which the caller can read afterwards.
        /// </summary>
        public string Insert(T typeOfObject)
        {
            var properties = typeof(T).GetProperties();
            string dataTypes = "";
            string values = "";
            MapDataTypesAndValuesForInsert(properties, typeOfObject, out dataTypes, out values);
            _Query = string.Format("INSERT INTO {0}({1}) VALUES({2})", _TableName, dataTypes, values);
            return _Query;
        }

        /// <summary>
        /// For a table named Orders this gives SELECT Orders.* FROM Orders.
        /// </summary>
        public string SelectAll()
        {
            _Query = string.Format("SELECT {0}.* FROM {1}", _TableName, _TableName);
            return _Query;
        }

        /// <summary>
        /// The Guid prints in its default hyphenated form inside quotes; SelectByID, Delete and
        /// UpdateKey all compare the key column with such a text literal.
        /// </summary>
        public string SelectByID(Guid ID)
        {
            _Query = string.Format("SELECT * FROM {0} WHERE {1} = '{2}'", _TableName, _KeyColumn, ID);
            return _Query;
        }

        public string SelectAllFiltered(Dictionary<string,object> columnValuePair)
        {
            // Each non-null pair becomes column = literal, joined with AND.
            var filter = MapDataTypesAndValuesForSelect(columnValuePair);
            _Query = string.Format("SELECT * FROM {0} WHERE {1}",_TableName,filter);
            return _Query;
        }


        /// <summary>
        /// SET lists only non-key properties with non-null values, so Update cannot set a column to
        /// NULL. The WHERE value comes from the key property of the runtime type, escaped and
        /// quoted, and a missing key property there gives a NullReferenceException.
        /// </summary>
        public string Update(T typeOfObject)
        {
           var updateStatement =  MapDataTypesAndValuesForUpdate(typeOfObject);
            _Query = string.Format("UPDATE {0} SET {1} WHERE {2} = '{3}'", _TableName,updateStatement, _KeyColumn,
                EscapeLiteral(typeOfObject.GetType().GetProperty(_KeyColumn).GetValue(typeOfObject)));
            return _Query;
        }

        public string Delete(Guid id)
        {
            _Query = string.Format("DELETE FROM {0} WHERE {1} = '{2}'",_TableName,_KeyColumn,id);
            return _Query;
        }

        public string UpdateKey(Guid id,Guid oldId)
        {
            // The reused {1} puts the key column in both SET and WHERE, e.g. UPDATE T SET Id =
            // 'new' WHERE Id = 'old'.
            _Query = string.Format("UPDATE {0} SET {1} = '{2}' WHERE {1} = '{3}'",_TableName,_KeyColumn,id,oldId);
            return _Query;
        }

        private string GetKeyColumnName()
        {
            // Only the first ModelAttributes found on T is used.
            return ((ModelAttributes) typeof(T).GetCustomAttributes(false).Where(x => x is ModelAttributes).First()).Key;
        }

        private string GetTableName()
        {
            return ((ModelAttributes) typeof(T).GetCustomAttributes(false).Where(x => x is ModelAttributes).First()).TableName;
        }

        /// <summary>
        /// Example, in the dictionary's enumeration order: {Name: "O'Neil", Age: 30} is mapped to
        /// Name = 'O''Neil' AND Age = 30 AND, and the trim below leaves Name = 'O''Neil' AND Age =
        /// 30.
        /// </summary>
        private string MapDataTypesAndValuesForSelect(Dictionary<string,object> columnValuePair)
        {
            string statement = "";
            statement = _dbType == ConnectionType.SQLite ? MapSqliteSelect(columnValuePair, statement) : MapSqlServerSelect(columnValuePair, statement);

            statement = statement.Length == 0 ? "1 = 1" : statement.Remove(statement.Length - 5); //remove last ' AND '; no filter matches every row
            return statement;
        }

        /// <summary>
        /// Switches on the runtime type of each value, so a boxed int? arrives as System.Int32 and
        /// is written unquoted. The insert and update paths switch on the declared property type
        /// instead.
        /// </summary>
        private string MapSqliteSelect(Dictionary<string,object> columnValuePair,string statement)
        {
            foreach (var name in columnValuePair)
            {
                if (name.Key != null &&
                    name.Value != null)
                    switch (name.Value.GetType().ToString())
                    {
                        case "System.Int32":
                            statement += string.Format("{0} = {1},", name.Key, name.Value);
                            break;
                        // Booleans become 1 or 0.
                        case "System.Boolean":
                            statement += string.Format("{0} = {1},", name.Key, ((bool) name.Value) ? 1 : 0);
                            break;
                        case "System.Char":
                            statement += string.Format("{0} = '{1}',", name.Key, EscapeLiteral(name.Value));
                            break;
                        case "System.DateTime":
                            statement += string.Format("{0} = '{1}',", name.Key, ((DateTime) name.Value)
                                .ToString(_databaseDateTimeFormat, CultureInfo.InvariantCulture));
                            break;
                        // The invariant culture keeps a dot as the decimal separator, so 1.5 stays
                        // 1.5 whatever the thread culture.
                        case "System.Decimal":
                            statement += string.Format("{0} = {1},", name.Key, ((decimal) name.Value).ToString(CultureInfo.InvariantCulture));
                            break;
                        // Blob literal in lowercase hex, e.g. bytes 0x0A, 0xFF give X'0aff'.
                        case "System.Byte[]":
                            statement += string.Format("{0} = X'{1}',", name.Key,
                                ConvertByteArrayToString((byte[]) name.Value));
                            break;
                        case "System.String":
                            // Doubling single quotes keeps the value inside its literal; the
                            // Contains check only skips the Replace when there is nothing to
                            // double.
                            if (name.Value.ToString().Contains("'"))
                                statement += string.Format("{0} = '{1}',", name.Key,
                                    name.Value.ToString().Replace("'", "''"));
                            else
                                statement += string.Format("{0} = '{1}',", name.Key, name.Value);
                            break;
                        case "System.Guid":
                            statement += string.Format("{0} = '{1}',", name.Key, name.Value);                         
                            break;
                        // Any other type, such as long, double or an enum, is quoted as text
                        // through EscapeLiteral; an enum is written as its name.
                        default:
                            statement += string.Format("{0} = '{1}',", name.Key, EscapeLiteral(name.Value));
                            break;
                    }

                // Each clause ends with a comma that is swapped for " AND " here; pairs with a
                // null value add nothing.
                if (name.Key != null && name.Value != null)
                    statement = statement.TrimEnd(',') + " AND ";
            }

            return statement;
        }

        /// <summary>
        /// Same mapping as MapSqliteSelect, except that blobs use the 0x prefix.
        /// </summary>
        private string MapSqlServerSelect(Dictionary<string,object> columnValuePair,string statement)
        {
            foreach (var name in columnValuePair)
            {
                if (name.Key != null &&
                    name.Value != null)
                    switch (name.Value.GetType().ToString())
                    {
                        case "System.Int32":
                            statement += string.Format("{0} = {1},", name.Key, name.Value);
                            break;
                        case "System.Boolean":
                            statement += string.Format("{0} = {1},", name.Key, ((bool) name.Value) ? 1 : 0);
                            break;
                        case "System.Char":
                            statement += string.Format("{0} = '{1}',", name.Key, EscapeLiteral(name.Value));
                            break;
                        case "System.DateTime":
                            statement += string.Format("{0} = '{1}',", name.Key, ((DateTime) name.Value)
                                .ToString(_databaseDateTimeFormat, CultureInfo.InvariantCulture));
                            break;
                        case "System.Decimal":
                            statement += string.Format("{0} = {1},", name.Key, ((decimal) name.Value).ToString(CultureInfo.InvariantCulture));
                            break;
                        case "System.Byte[]":
                            statement += string.Format("{0} = 0x{1},", name.Key,
                                ConvertByteArrayToString((byte[]) name.Value));
                            break;
                        case "System.String":
                            if (name.Value.ToString().Contains("'"))
                                statement += string.Format("{0} = '{1}',", name.Key,
                                    name.Value.ToString().Replace("'", "''"));
                            else
                                statement += string.Format("{0} = '{1}',", name.Key, name.Value);
                            break;
                        case "System.Guid":
                            statement += string.Format("{0} = '{1}',", name.Key, name.Value);
                            break;
                        default:
                            statement += string.Format("{0} = '{1}',", name.Key, EscapeLiteral(name.Value));
                            break;
                    }

                if (name.Key != null && name.Value != null)
                    statement = statement.TrimEnd(',') + " AND ";
            }

            return statement;
        }

        /// <summary>
        /// Both out strings start empty and are appended to by reference by the chosen path before
        /// their final commas are cut.
        /// </summary>
        private void MapDataTypesAndValuesForInsert(PropertyInfo[] properties, T typeOfObject, out string dataTypes,
            out string values)
        {
            dataTypes = "";
            values = "";
            if (_dbType == ConnectionType.SQLite)
            {
                MapSqlLiteInsert(properties, typeOfObject, ref dataTypes, ref values);
            }
            else
            {
                MapSqlServerInsert(properties, typeOfObject, ref dataTypes, ref values);
            }

            // If no column was added, Remove(-1) throws ArgumentOutOfRangeException.
            values = values.Remove(
                values.Length - 1); //remove last ','
            dataTypes = dataTypes.Remove(dataTypes.Length - 1); //remove last ','
        }

        /// <summary>
        /// Every property of T is listed, and the key property always gets a new Guid whatever it
        /// held.
        /// </summary>
        private void MapSqlLiteInsert(PropertyInfo[] properties, T typeOfObject, ref string dataTypes, ref string values)
        {
            foreach (var n in properties)
            {
                object actualValue;
                if (n.Name != _KeyColumn)
                {
                    actualValue = n.GetValue(typeOfObject);
                }
                else
                {
                    actualValue = Guid.NewGuid();
                    // SetValue needs the key property to be writable and to accept a Guid;
                    // otherwise it throws.
                    n.SetValue(typeOfObject, actualValue);
                }

                // Null properties are left out of both lists, so the database default or NULL
                // applies to those columns.
                if (actualValue != null)
                {
                    dataTypes += string.Format("{0},", n.Name);
                    // Because this switches on the declared type, nullable types such as int? fall
                    // to the default case and are written quoted, e.g. '5'.
                    switch (n.PropertyType.ToString())
                    {
                        case "System.Int32":
                            values += string.Format("{0},", actualValue);
                            break;
                        case "System.Boolean":
                            values += string.Format("{0},", ((bool) actualValue) ? 1 : 0);
                            break;
                        case "System.Char":
                            values += string.Format("'{0}',", EscapeLiteral(actualValue));
                            break;
                        case "System.DateTime":
                            values += string.Format("'{0}',", ((DateTime) actualValue)
                                .ToString(_databaseDateTimeFormat, CultureInfo.InvariantCulture));
                            break;
                        case "System.Decimal":
                            values += string.Format("{0},", ((decimal) actualValue).ToString(CultureInfo.InvariantCulture));
                            break;
                        case "System.Byte[]":
                            values += string.Format("X'{0}',", ConvertByteArrayToString((byte[]) actualValue));
                            break;
                        case "System.String":
                            if (actualValue.ToString().Contains("'"))
                                actualValue = actualValue.ToString().Replace("'", "''");
                            values += string.Format("'{0}',", actualValue);
                            break;
                        case "System.Guid":
                            values += string.Format("'{0}',", actualValue);
                            break;
                        default:
                            values += string.Format("'{0}',", EscapeLiteral(actualValue));
                            break;
                    }
                }
            }
        }


        /// <summary>
        /// Same as MapSqlLiteInsert, except that blobs are written as 0x... literals.
        /// </summary>
        private void MapSqlServerInsert(PropertyInfo[] properties, T typeOfObject, ref string dataTypes, ref string values)
        {
            foreach (var n in properties)
            {
                object actualValue;
                if (n.Name != _KeyColumn)
                {
                    actualValue = n.GetValue(typeOfObject);
                }
                else
                {
                    actualValue = Guid.NewGuid();               
                    n.SetValue(typeOfObject,actualValue);
                }

                if (actualValue != null)
                {
                    dataTypes += string.Format("{0},", n.Name);
                    switch (n.PropertyType.ToString())
                    {
                        case "System.Int32":
                            values += string.Format("{0},", actualValue);
                            break;
                        case "System.Boolean":
                            values += string.Format("{0},", ((bool) actualValue) ? 1 : 0);
                            break;
                        case "System.Char":
                            values += string.Format("'{0}',", EscapeLiteral(actualValue));
                            break;
                        case "System.DateTime":
                            values += string.Format("'{0}',", ((DateTime)actualValue)
                                .ToString(_databaseDateTimeFormat, CultureInfo.InvariantCulture));
                            break;
                        case "System.Decimal":
                            values += string.Format("{0},", ((decimal) actualValue).ToString(CultureInfo.InvariantCulture));
                            break;
                        case "System.Byte[]":
                            values += string.Format("0x{0},", ConvertByteArrayToString((byte[])actualValue));
                            break;
                        case "System.String":
                            if (actualValue.ToString().Contains("'"))
                                actualValue = actualValue.ToString().Replace("'", "''");
                            values += string.Format("'{0}',", actualValue);
                            break;
                        case "System.Guid":
                            values += string.Format("'{0}',", actualValue);
                            break;
                        default:
                            values += string.Format("'{0}',", EscapeLiteral(actualValue));
                            break;
                    }
                }
            }
        }


        private string MapDataTypesAndValuesForUpdate(T typeOfObject)
        {
            string statement = "";
            statement = _dbType == ConnectionType.SQLite ? MapSqlLiteUpdate(typeOfObject, statement) : MapSqlServerUpdate(typeOfObject, statement);

            // With no non-null, non-key property the statement is empty, and Remove(-1) throws
            // ArgumentOutOfRangeException.
            statement = statement.Remove(statement.Length - 1); //remove last ','
            return statement;
        }

        /// <summary>
        /// Walks T's declared properties except the key column and appends column = literal for
        /// each non-null value, typed as in the insert path.
        /// </summary>
        private string MapSqlLiteUpdate(T typeOfObject, string statement)
        {
            foreach (var n in typeof(T).GetProperties().Where(x => x.Name != _KeyColumn))
            {
                var actualValue = n.GetValue(typeOfObject);
                if (actualValue != null)
                    switch (n.PropertyType.ToString())
                    {
                        case "System.Int32":
                            statement += string.Format("{0} = {1},", n.Name, actualValue);
                            break;
                        case "System.Boolean":
                            statement += string.Format("{0} = {1},", n.Name, ((bool) actualValue) ? 1 : 0);
                            break;
                        case "System.Char":
                            statement += string.Format("{0} = '{1}',", n.Name, EscapeLiteral(actualValue));
                            break;
                        case "System.DateTime":
                            statement += string.Format("{0} = '{1}',", n.Name, ((DateTime) actualValue)
                                .ToString(_databaseDateTimeFormat, CultureInfo.InvariantCulture));
                            break;
                        case "System.Decimal":
                            statement += string.Format("{0} = {1},", n.Name, ((decimal) actualValue).ToString(CultureInfo.InvariantCulture));
                            break;
                        case "System.Byte[]":
                            statement += string.Format("{0} = X'{1}',", n.Name,
                                ConvertByteArrayToString((byte[]) actualValue));
                            break;
                        case "System.String":
                            if (actualValue.ToString().Contains("'"))
                                actualValue = actualValue.ToString().Replace("'", "''");
                            statement += string.Format("{0} = '{1}',", n.Name, actualValue);
                            break;
                        case "System.Guid":
                            statement += string.Format("{0} = '{1}',", n.Name, actualValue);                           
                            break;
                        default:
                            statement += string.Format("{0} = '{1}',", n.Name, EscapeLiteral(actualValue));
                            break;
                    }
            }

            return statement;
        }

        /// <summary>
        /// Mirrors MapSqlLiteUpdate, with 0x... blob literals.
        /// </summary>
        private string MapSqlServerUpdate(T objectInstance,string statement)
        {
            foreach (var n in typeof(T).GetProperties().Where(x => x.Name != _KeyColumn))
            {
                var actualValue = n.GetValue(objectInstance);
                if (actualValue != null)
                    switch (n.PropertyType.ToString())
                    {
                        case "System.Int32":
                            statement += string.Format("{0} = {1},", n.Name, actualValue);
                            break;
                        case "System.Boolean":
                            statement += string.Format("{0} = {1},", n.Name, ((bool) actualValue) ? 1 : 0);
                            break;
                        case "System.Char":
                            statement += string.Format("{0} = '{1}',", n.Name, EscapeLiteral(actualValue));
                            break;
                        case "System.DateTime":
                            statement += string.Format("{0} = '{1}',", n.Name, ((DateTime) actualValue)
                                .ToString(_databaseDateTimeFormat, CultureInfo.InvariantCulture));
                            break;
                        case "System.Decimal":
                            statement += string.Format("{0} = {1},", n.Name, ((decimal) actualValue).ToString(CultureInfo.InvariantCulture));
                            break;
                        case "System.Byte[]":
                            statement += string.Format("{0} = 0x{1},", n.Name,
                                ConvertByteArrayToString((byte[]) actualValue));
                            break;
                        case "System.String":
                            if (actualValue.ToString().Contains("'"))
                                actualValue = actualValue.ToString().Replace("'", "''");
                            statement += string.Format("{0} = '{1}',", n.Name, actualValue);
                            break;
                        case "System.Guid":
                            statement += string.Format("{0} = '{1}',", n.Name, actualValue);
                            break;
                        default:
                            statement += string.Format("{0} = '{1}',", n.Name, EscapeLiteral(actualValue));
                            break;
                    }
            }

            return statement;

        }

        /// <summary>
        /// Convert.ToString turns null into an empty string and formats with the current culture;
        /// each ' becomes '', so O'Neil becomes O''Neil.
        /// </summary>
        private static string EscapeLiteral(object value)
        {
            return Convert.ToString(value).Replace("'", "''");
        }

        /// <summary>
        /// Two lowercase hex digits per byte, so the builder is sized to twice the array length; an
        /// empty array gives an empty string.
        /// </summary>
        private string ConvertByteArrayToString(byte[] ba)
        {
            StringBuilder hex = new StringBuilder(ba.Length * 2);
            foreach (byte b in ba)
                hex.AppendFormat("{0:x2}", b);
            return hex.ToString();
        }
        
    }
}
