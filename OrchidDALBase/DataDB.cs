/*
 * Runs a SQL text query against SQL Server or SQLite and returns the rows as a DataTable. Each
 * ReturnDataTable call goes through ConnectDB. ConnectDB first swaps an encrypted
 * connection-string password for its plain text, then builds a fresh connection, adapter and
 * command for the configured provider and opens the connection. The adapter and command live in
 * shared fields so the query step reuses them, and DisconnectDB closes the connection in a finally
 * block whether the fill succeeds or fails.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Data.SQLite;
using NLog;

namespace OrchidDALBase
{
    public class DataDB
    {
        /// <summary>
        /// CheckForEncryptedPassword may overwrite this with a copy holding the decrypted password,
        /// so later connects test that plain value again.
        /// </summary>
        private string _connectionString;
        private DbConnection _dbConnection;
        private DbDataAdapter _dbDataAdapter;
        private static Logger _logger = LogManager.GetCurrentClassLogger();
        private DbCommand _dbCommand;
        /// <summary>
        /// Seconds, applied as CommandTimeout to each new command.
        /// </summary>
        private int _timeout;
        /// <summary>
        /// Any value other than SQLServer or SQLite makes both ConnectDB and
        /// CheckForEncryptedPassword throw.
        /// </summary>
        private ConnectionType _connectionType;

        public DataDB(ConnectionType connectionType,string connectionString,int timeout )
        {
            _connectionType = connectionType;
            _connectionString = connectionString;
            _timeout = timeout;
        }

        /// <summary>
        /// Decryption must run before the connection is created, because the connection takes the
        /// string's value when it is constructed.
        /// </summary>
        private void ConnectDB()
        {
            CheckForEncryptedPassword();
            switch (_connectionType)
            {
                case ConnectionType.SQLServer:
                    _dbConnection = new SqlConnection(_connectionString);
                    _dbDataAdapter = new SqlDataAdapter();
                    _dbCommand = new SqlCommand();
                    break;
                case ConnectionType.SQLite:
                    _dbConnection = new SQLiteConnection(_connectionString);
                    _dbDataAdapter = new SQLiteDataAdapter();
                    _dbCommand = new SQLiteCommand();
                    break;
                default :
                    throw new Exception("DataDb Connection type is not defined");
            }
            
            _dbCommand.CommandTimeout = _timeout;
            _dbCommand.Connection = _dbConnection;
            // The adapter fills through this same command object, so whatever CommandText holds at
            // Fill time is what runs.
            _dbDataAdapter.SelectCommand = _dbCommand;
            _dbConnection.Open();
        }

        private void DisconnectDB()
        {
            // The null-conditional check lets this run even when ConnectDB failed before assigning
            // a connection.
            if (_dbConnection?.State == ConnectionState.Open)
            {
                _dbConnection.Close();
            }
        }

        private void CheckForEncryptedPassword()
        {
            switch (_connectionType)
            {
                case ConnectionType.SQLServer:
                    var sqlServerConnection = new SqlConnectionStringBuilder(_connectionString);
                    // A password counts as encrypted when it decrypts to non-empty text under
                    // SALT. Only then is it replaced and the string rebuilt; otherwise the string
                    // stays as given.
                    if (EncryptionHelper.IsBase64Encoded(sqlServerConnection.Password))
                    {
                        sqlServerConnection.Password = sqlServerConnection.Password.Decrypt(EncryptionHelper.SALT);
                        _connectionString = sqlServerConnection.ConnectionString;
                    }

                    break;
                case ConnectionType.SQLite :
                    var sqliteConnection = new SQLiteConnectionStringBuilder(_connectionString);
                    if (EncryptionHelper.IsBase64Encoded(sqliteConnection.Password))
                    {
                        sqliteConnection.Password = sqliteConnection.Password.Decrypt(EncryptionHelper.SALT);
                        _connectionString = sqliteConnection.ConnectionString;
                    }
                    break;
                default :
                    throw new Exception("DataDb Connection type is not defined");
            }
        }

        /// <summary>
        /// USE EXTREME CAUTION!,  USE ONLY FOR SYSTEM NON PRODUCTION COMMANDS
        /// </summary>
        public DataTable ReturnDataTable(string query,string dbName)
        {
            ConnectDB();
            try
            {
                // Switches database on the open connection before the query runs. The name is
                // trimmed and each ] is doubled, so " a]b " becomes Use [a]]b].
                _dbCommand.CommandText = "Use [" + dbName.Trim().Replace("]", "]]") + "]";
                _dbCommand.ExecuteNonQuery();
                var dt = new DataTable();
                _dbCommand.CommandText = query;
                _dbDataAdapter.SelectCommand = _dbCommand;
                _dbDataAdapter.Fill(dt);
                return dt;
            }
            finally
            {
                DisconnectDB();
            }
        }

        public DataTable ReturnDataTable(string query)
        {
            var dt = new DataTable();
            try
            {
                // This call sits inside the try, unlike in the other overload, so connection and
                // password errors are logged too, along with the query, before rethrowing.
                ConnectDB();
                _dbCommand.CommandText = query;
                _dbDataAdapter.SelectCommand = _dbCommand;
                _dbCommand.CommandType = System.Data.CommandType.Text;
                _dbDataAdapter.Fill(dt);
            }
            catch (Exception e)
            {
                _logger.Fatal(e);
                _logger.Fatal(query);
                throw;
            }
            finally
            {
                DisconnectDB();
            }

            return dt;
        }
    }
}
