using System;

namespace OrchidDALBase
{
    /// <summary>
    /// Holds connection settings only; it opens no connection itself.
    /// </summary>
    public abstract class UnitOfWorkBase: IDisposable
    {
        string _ConnectionString = string.Empty;
        ConnectionType _dbType = ConnectionType.SQLite;

        public UnitOfWorkBase(string ConnectionString, ConnectionType ConnectionType)
        {
            _ConnectionString = ConnectionString;
            _dbType = ConnectionType;
        }

        /// <summary>
        /// Without a type this constructor picks SQL Server, unlike the SQLite field default and
        /// the repository constructor default.
        /// </summary>
        public UnitOfWorkBase(string ConnectionString)
        {
            _ConnectionString = ConnectionString;
            _dbType = ConnectionType.SQLServer;
        }

        public void Dispose()
        {
            Dispose(true);
            // Take this object off the finalization queue
            // and prevent finalization code for this object
            // from executing a second time.
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                GC.Collect();
            }
        }
    }
}
