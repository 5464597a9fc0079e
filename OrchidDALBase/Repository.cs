using Dapper;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Data.SQLite;
using System.Text;

namespace OrchidDALBase
{
    /// <summary>
    /// Dapper powered generic repository using CRUD
    /// </summary>
    /// <typeparam name="T">It's actually a concrete type cast to T. Must be a class entity with table columns.</typeparam>
    public class Repository<T> : IRepository<T> where T : class
    {
        /// <summary>
        /// Fixed at construction; decides which connection class the parameterless
        /// CreateConnection() builds.
        /// </summary>
        protected ConnectionType _DbType;
        /// <summary>
        /// Holds the most recent connection; each operation replaces it inside its own using block,
        /// so it is already disposed when that call returns.
        /// </summary>
        protected IDbConnection _DbConnection = null;
        protected IQueryBuilder<T> _QueryBuilder;

        protected string _ConnectionString = string.Empty;

        /// <summary>
        /// Base repository constuctor for database operations
        /// </summary>
        /// <param name="connectionString">DB connection string</param>
        /// <param name="ConnectionType">Database type enum</param>
        public Repository(string connectionString, ConnectionType ConnectionType = ConnectionType.SQLite)
        {
            _ConnectionString = connectionString;
            _DbType = ConnectionType;
            // The query builder receives the same connection type as the connection factory.
            _QueryBuilder = new QueryBuilder<T>(ConnectionType);

            // Dapper keeps type handlers in a static, process-wide registry, so this registration
            // affects every Guid mapping in the process; a later registration for Guid replaces
            // the earlier one.
            if (ConnectionType == OrchidDALBase.ConnectionType.SQLite)
            {
                // Mandatory for Guid parsing @Dapper from SQLite
                SqlMapper.AddTypeHandler(new GuidHandle());
            }
        }

        /// <summary>
        /// Finalizer mirrors Dispose: releases the last created connection and drops the query
        /// builder.
        /// </summary>
        ~Repository()
        {
            if (_DbConnection != null)
                _DbConnection.Dispose();

            _QueryBuilder = null;
        }

        public void Dispose()
        {
            if (_DbConnection != null)
                _DbConnection.Dispose();

            // After Dispose every operation fails, because the query builder it relies on is null.
            _QueryBuilder = null;
        }

        /// <summary>
        /// Dapper powered GetById function for database entities
        /// </summary>
        /// <param name="id">Unique ID</param>
        /// <returns>Spesific object defined by type of T</returns>
        public virtual T GetById(Guid id)
        {
            // The connection is not opened here; Dapper opens a closed connection for the call and
            // closes it again.
            using (_DbConnection = CreateConnection())
            {
                var query = _QueryBuilder.SelectByID(id);

                // Returns null when no row matches the ID.
                return _DbConnection.Query<T>(query).FirstOrDefault();
            }
        }

        /// <summary>
        /// Dapper powered GetList function for database entities
        /// </summary>
        /// <returns>List of objects defined by type of T</returns>
        public virtual IEnumerable<T> GetList()
        {
            using (_DbConnection = CreateConnection())
            {
                var query = _QueryBuilder.SelectAll();

                // Dapper buffers results by default, so the returned sequence stays readable after
                // the connection is disposed.
                return _DbConnection.Query<T>(query);
            }
        }

        /// <summary>
        /// Dapper powered GetList function for database entities to return object list with filter
        /// </summary>
        /// <returns>List of objects defined by type of T</returns>
        public virtual IEnumerable<T> GetList(string filterColumn, string FilterValue)
        {
            using (_DbConnection = CreateConnection())
            {
                var query = _QueryBuilder.SelectAll();

                // Only the column name is spliced into the SQL, bracket-quoted; the value travels
                // as the @FilterValue parameter, e.g. "... WHERE [Name] = @FilterValue".
                query = $"{query} WHERE {QuoteIdentifier(filterColumn)} = @FilterValue";

                // The anonymous object's property name must stay FilterValue to bind to
                // @FilterValue.
                return _DbConnection.Query<T>(query, new { FilterValue });
            }
        }

        /// <summary>
        /// Dapper powered GetList function for database entities to return object list with defined filter(s) in dictionary containing column name and value
        /// </summary>
        /// <returns>List of objects defined by type of T</returns>
        /// <param name="ColumnValuePair">Dictionary object containing column names with values to be used as filter(s) on SQL</param>
        public virtual IEnumerable<T> GetList(Dictionary<string, object> ColumnValuePair)
        {
            using (_DbConnection = CreateConnection())
            {
                // No parameters are passed, so the filter values must already be in the SQL text
                // the builder returns.
                var query = _QueryBuilder.SelectAllFiltered(ColumnValuePair);
                return _DbConnection.Query<T>(query);
            }
        }

        /// <summary>
        /// Bracket-quotes a column name, doubling each closing bracket so it stays part of the
        /// name: a]b becomes [a]]b]. Both SQL Server and SQLite accept bracket quoting.
        /// </summary>
        private static string QuoteIdentifier(string identifier)
        {
            // Null, empty or whitespace-only names throw ArgumentException before any query runs.
            if (string.IsNullOrWhiteSpace(identifier))
                throw new ArgumentException("Filter column name must be provided.", nameof(identifier));

            return "[" + identifier.Replace("]", "]]") + "]";
        }

        /// <summary>
        /// Builds a new, unopened connection from the stored string and type on every call; an
        /// unknown enum value throws.
        /// </summary>
        protected IDbConnection CreateConnection()
        {
            if (_DbType == ConnectionType.SQLServer)
                return new SqlConnection(_ConnectionString);
            else if (_DbType == ConnectionType.SQLite)
                return new SQLiteConnection(_ConnectionString);
            else
                throw new Exception("DataDb Connection type is not defined");
        }

        /// <summary>
        /// Caller supplies the connection string; the stored type still picks the connection class.
        /// </summary>
        protected IDbConnection CreateConnection(string ConnectionString)
        {
            if (_DbType == ConnectionType.SQLServer)
                return new SqlConnection(ConnectionString);
            else if (_DbType == ConnectionType.SQLite)
                return new SQLiteConnection(ConnectionString);
            else
                throw new Exception("DataDb Connection type is not defined");
        }

        /// <summary>
        /// Uses neither stored value; the caller picks both connection string and database type.
        /// </summary>
        protected IDbConnection CreateConnection(string ConnectionString, ConnectionType DbType)
        {
            if (DbType == ConnectionType.SQLServer)
                return new SqlConnection(ConnectionString);
            else if (DbType == ConnectionType.SQLite)
                return new SQLiteConnection(ConnectionString);
            else
                throw new Exception("DataDb Connection type is not defined");
        }

        /// <summary>
        /// Dapper powered Add function for adding database entity rows
        /// </summary>
        /// <param name="typeOfObject">T object</param>
        public virtual FunctionMessage Add(T typeOfObject)
        {
            try
            {
                using (_DbConnection = CreateConnection())
                {
                    var query = _QueryBuilder.Insert(typeOfObject);
                    int affectedRow = _DbConnection.Execute(query);
                    // The inserted entity is handed back in TypeOfObject.
                    return CreateSuccessFunctionMessage($"Item created successfully.", typeOfObject);
                }
            }
            catch (SQLiteException)
            {
                throw;
            }
            catch (SqlException)
            {
                throw;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Dapper powered Update function for Updating database entity rows
        /// </summary>
        /// <param name="typeOfObject">T object</param>
        public virtual FunctionMessage Update(T typeOfObject)
        {
            try
            {
                using (_DbConnection = CreateConnection())
                {
                    var query = _QueryBuilder.Update(typeOfObject);
                    int affectedRow = _DbConnection.Execute(query);
                    return CreateSuccessFunctionMessage($"Item updated successfully.", typeOfObject);
                }
            }
            catch (SQLiteException)
            {
                throw;
            }
            catch (SqlException)
            {
                throw;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Dapper powered Update function for updating keys of currently openned database entities
        /// </summary>
        /// <param name="id">New unique ID to be updated on database</param>
        /// <param name="oldId">Old unique ID of currently openned database entity</param>
        public virtual FunctionMessage UpdateKey(Guid id, Guid oldId)
        {
            try
            {
                using (_DbConnection = CreateConnection())
                {
                    var query = _QueryBuilder.UpdateKey(id, oldId);
                    int affectedRow = _DbConnection.Execute(query);
                    // The result carries the new ID, not the old one.
                    return CreateSuccessFunctionMessage($"Item updated successfully.", id);
                }
            }
            catch (SQLiteException)
            {
                throw;
            }
            catch (SqlException)
            {
                throw;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Dapper powered delete function for deleting givven database entity row
        /// </summary>
        /// <param name="id">Unique ID of the row to be deleted</param>
        public virtual FunctionMessage Delete(Guid id)
        {
            try
            {
                using (_DbConnection = CreateConnection())
                {
                    var query = _QueryBuilder.Delete(id);
                    int affectedRow = _DbConnection.Execute(query);
                    return CreateSuccessFunctionMessage($"Item deleted successfully.", id);
                }
            }
            catch (SQLiteException)
            {
                throw;
            }
            catch (SqlException)
            {
                throw;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Creates a return object containing exception details that will be used for returning messagebag
        /// </summary>
        /// <param name="ex">Raised Exception</param>
        protected FunctionMessage CreateExceptionFunctionMessage(Exception ex)
        {
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.Append($"General Exception Message: {ex.Message}");

            // Walks the whole InnerException chain, adding one message per level, outermost first.
            while (ex.InnerException != null)
            {
                stringBuilder.AppendLine($"Inner Exception Message: {ex.InnerException.Message}");
                ex = ex.InnerException;
            }

            return new FunctionMessage()
            {
                Message = stringBuilder.ToString(),
                MessageNo = "GE001",
                MessageType = MessageType.Error
            };
        }

        /// <summary>
        /// Creates a return object containing sqlException details that will be used for returning messagebag
        /// </summary>
        /// <param name="sqlEx">Raised sqlException</param>
        protected FunctionMessage CreateSqlExceptionFunctionMessage(SqlException sqlEx)
        {
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.Append($"SqlException sqlException Message: {sqlEx.Message}");

            // Walks the chain through a plain Exception variable because inner exceptions need not
            // be SqlExceptions.
            Exception innerEx = sqlEx;
            while (innerEx.InnerException != null)
            {
                stringBuilder.AppendLine($"Inner sqlException Message: {innerEx.InnerException.Message}");
                innerEx = innerEx.InnerException;
            }

            return new FunctionMessage()
            {
                Message = stringBuilder.ToString(),
                MessageNo = "SE001",
                MessageType = MessageType.Error
            };
        }

        /// <summary>
        /// Creates a return object containing success details that will be used for returning messagebag
        /// </summary>
        /// <param name="message">Success message text</param>
        protected FunctionMessage CreateSuccessFunctionMessage(string message, object typeOfObject = null)
        {
            var funcMsg = new FunctionMessage();
            funcMsg.Message = message;
            // Success messages carry an empty MessageNo; only the error builders set a code.
            funcMsg.MessageNo = "";
            funcMsg.MessageType = MessageType.Success;
            funcMsg.TypeOfObject = typeOfObject;
            return funcMsg;
        }

        /// <summary>
        /// Stores Guid values as text for SQLite and reads them back by parsing.
        /// </summary>
        public class GuidHandle : SqlMapper.TypeHandler<Guid>
        {
            //Needs to be defined for Dapper to use SQLite Guid.Parse method
            public override void SetValue(IDbDataParameter parameter, Guid value)
            {
                // Written as a string in the default 36-character hyphenated form ("D" format).
                parameter.DbType = DbType.String;
                parameter.Value = value.ToString();
            }

            //For SQLite guid parsing (Needs to be defined for Dapper to use SQLite Guid.Parse method, otherwise throws generic Exception error on script return from database)
            public override Guid Parse(object value)
            {
                // Any value whose ToString() Guid.Parse understands is accepted; other text throws
                // FormatException.
                return Guid.Parse(value.ToString());
            }
        }
    }
}
