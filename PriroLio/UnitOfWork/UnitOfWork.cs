using OrchidDALBase;
using PriroLio.BusinessRepository.Class;
using PriroLio.BusinessRepository.Interface;
using System;


namespace PriroLio.UnitOfWork
{
    /// <summary>
    /// Per-connection access point that builds each repository on first use and keeps it for this
    /// instance. Every repository gets this instance's connection string and type, not the static
    /// application string.
    /// </summary>
    public class UnitOfWork : UnitOfWorkBase
    {
        private ICompanyRepository repCompany;
        private ICustomerOrderItemLinesRepository repCustomerOrderItemLines;
        private ICustomerOrderRepository repCustomerOrder;
        private ICustomerOutstandingRepository repCustomerOutstanding;
        private ICustomerPaymentRepository repCustomerPayment;
        private ICustomerPaymentPostingConfirmationRepository repCustomerPaymentPostingConfirmation;
        private ICustomerPostedPaymentRepository repCustomerPostedPayement;
        private ICustomersRepository repCustomers;
        private IItemsRepository repItems;
        private ILoginRepository repLogin;
        private IBillReferencesRepository repBillReferences;
        private IRefreshTokenApiRepository repRefreshTokenApi;
        private ISalesInvoiceItemLinesRepository repSalesInvoiceItemLines;
        private ISalesInvoiceRepository repSalesInvoice;
        private ISettingsRepository repSettings;
        private IStockRepository repStock;
        private ITaxAndChargesLinesRepository repTaxAndChargesLines;
        private IApiCallRepository repApiCall;
        private ILedgerRepository repLedger;
        private IErrorLogRepository repErrorLog;
        private IOrderStatusRepository repOrderStatus;
        private IOrderStatusLineRepository repOrderStatusLine;
        private IUpdateDetailsRepository repUpdateDetails;
        private ISyncStatusRepository syncStatus;
        private ILogStatusRepository logStatus;
        private IDayStatusRepository dayStatus;
        /// <summary>
        /// Instance connection settings handed to every repository created below.
        /// </summary>
        private string _connStr = string.Empty;
        /// <summary>
        /// Stays SQLite when the single-argument constructor is used.
        /// </summary>
        private ConnectionType _connType = ConnectionType.SQLite;
        /// <summary>
        /// Static, so one value is shared by all instances. It stays empty until
        /// SetConnectionString runs or the database file is found.
        /// </summary>
        private static string _applicationConnectionString = string.Empty;

        public UnitOfWork(string connectionString, ConnectionType connType) : base(connectionString, connType)
        {
            _connStr = connectionString;
            _connType = connType;
        }

        /// <summary>
        /// Leaves the connection type at its SQLite default.
        /// </summary>
        public UnitOfWork(string connectionString) : base(connectionString)
        {
            _connStr = connectionString;
        }

        /// <summary>
        /// Checks for the file on every call. If the file is absent, it returns whatever was stored
        /// before, which is empty if nothing was ever set.
        /// </summary>
        public static string GetConnectionString()
        {
            CheckIfDbFileExists();
            return _applicationConnectionString;
        }

        /// <summary>
        /// Looks for the database under the machine-wide application data folder. It only
        /// overwrites the stored string when the file exists.
        /// </summary>
        private static void CheckIfDbFileExists()
        {
            string dbFileName = "GarveNex.db";
            string appDataLocation = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\GarveNex\Database";
            string fileNameWithPath = System.IO.Path.Combine(appDataLocation, dbFileName);
            try
            {
                if (System.IO.File.Exists(fileNameWithPath))
                {
                    SetConnectionString(fileNameWithPath);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Takes a bare file path. For example, "C:\db\x.db" becomes "datasource=C:\db\x.db".
        /// </summary>
        public static void SetConnectionString(string connString)
        {
            _applicationConnectionString = "datasource=" + connString;
        }

        public ICompanyRepository Company
        {
            get
            {

                // Built at most once per UnitOfWork. Later reads return the same repository.
                if (repCompany == null)
                    repCompany = new CompanyRepository(_connStr, _connType);

                return repCompany;
            }
        }

        public ICustomerOrderItemLinesRepository CustomerOrderItemLines
        {
            get
            {

                if (repCustomerOrderItemLines == null)
                    repCustomerOrderItemLines = new CustomerOrderItemLinesRepository(_connStr, _connType);

                return repCustomerOrderItemLines;
            }
        }

        public ICustomerOrderRepository CustomerOrder
        {
            get
            {

                if (repCustomerOrder == null)
                    repCustomerOrder = new CustomerOrderRepository(_connStr, _connType);

                return repCustomerOrder;
            }
        }

        public ICustomerOutstandingRepository CustomerOutstanding
        {
            get
            {

                if (repCustomerOutstanding == null)
                    repCustomerOutstanding = new CustomerOutstandingRepository(_connStr, _connType);

                return repCustomerOutstanding;
            }
        }

        public ICustomerPaymentRepository CustomerPayment
        {
            get
            {

                if (repCustomerPayment == null)
                    repCustomerPayment = new CustomerPaymentRepository(_connStr, _connType);

                return repCustomerPayment;
            }
        }

        public ICustomerPaymentPostingConfirmationRepository CustomerPaymentPostingConfirmation
        {
            get
            {

                if (repCustomerPaymentPostingConfirmation == null)
                    repCustomerPaymentPostingConfirmation = new CustomerPaymentPostingConfirmationRepository(_connStr, _connType);

                return repCustomerPaymentPostingConfirmation;
            }
        }

        public ICustomerPostedPaymentRepository CustomerPostedPayement
        {
            get
            {

                if (repCustomerPostedPayement == null)
                    repCustomerPostedPayement = new CustomerPostedPaymentRepository(_connStr, _connType);

                return repCustomerPostedPayement;
            }
        }

        public ICustomersRepository Customers
        {
            get
            {

                if (repCustomers == null)
                    repCustomers = new CustomersRepository(_connStr, _connType);

                return repCustomers;
            }
        }

        public IItemsRepository Items
        {
            get
            {

                if (repItems == null)
                    repItems = new ItemsRepository(_connStr, _connType);

                return repItems;
            }
        }

        public ILoginRepository Login
        {
            get
            {

                if (repLogin == null)
                    repLogin = new LoginRepository(_connStr, _connType);

                return repLogin;
            }
        }

        public IBillReferencesRepository BillReferences
        {
            get
            {

                if (repBillReferences == null)
                    repBillReferences = new BillReferencesRepository(_connStr, _connType);

                return repBillReferences;
            }
        }

        public IRefreshTokenApiRepository RefreshTokenApi
        {
            get
            {

                if (repRefreshTokenApi == null)
                    repRefreshTokenApi = new RefreshTokenApiRepository(_connStr, _connType);

                return repRefreshTokenApi;
            }
        }

        public ISalesInvoiceItemLinesRepository SalesInvoiceItemLines
        {
            get
            {

                if (repSalesInvoiceItemLines == null)
                    repSalesInvoiceItemLines = new SalesInvoiceItemLinesRepository(_connStr, _connType);

                return repSalesInvoiceItemLines;
            }
        }

        public ISalesInvoiceRepository SalesInvoice
        {
            get
            {

                if (repSalesInvoice == null)
                    repSalesInvoice = new SalesInvoiceRepository(_connStr, _connType);

                return repSalesInvoice;
            }
        }

        public ISettingsRepository Settings
        {
            get
            {

                if (repSettings == null)
                    repSettings = new SettingsRepository(_connStr, _connType);

                return repSettings;
            }
        }

        public IStockRepository Stock
        {
            get
            {

                if (repStock == null)
                    repStock = new StockRepository(_connStr, _connType);

                return repStock;
            }
        }

        public ITaxAndChargesLinesRepository TaxAndChargesLines
        {
            get
            {

                if (repTaxAndChargesLines == null)
                    repTaxAndChargesLines = new TaxAndChargesLinesRepository(_connStr, _connType);

                return repTaxAndChargesLines;
            }
        }

        public IApiCallRepository ApiCall
        {
            get
            {

                if (repApiCall == null)
                    repApiCall = new ApiCallRepository(_connStr, _connType);

                return repApiCall;
            }
        }

        public ILedgerRepository Ledgers
        {
            get
            {

                if (repLedger == null)
                    repLedger = new LedgerRepository(_connStr, _connType);

                return repLedger;
            }
        }

        public IErrorLogRepository ErrorLog
        {
            get
            {

                if (repErrorLog == null)
                    repErrorLog = new ErrorLogRepository(_connStr, _connType);

                return repErrorLog;
            }
        }

        public IOrderStatusRepository OrderStatus
        {
            get
            {

                if (repOrderStatus == null)
                    repOrderStatus = new OrderStatusRepository(_connStr, _connType);

                return repOrderStatus;
            }
        }

        public IOrderStatusLineRepository OrderStatusLine
        {
            get
            {

                if (repOrderStatusLine == null)
                    repOrderStatusLine = new OrderStatusLineRepository(_connStr, _connType);

                return repOrderStatusLine;
            }
        }

        public IUpdateDetailsRepository UpdateDetails
        {
            get
            {

                if (repUpdateDetails == null)
                    repUpdateDetails = new UpdateDetailsRepository(_connStr, _connType);

                return repUpdateDetails;
            }
        }

        public ISyncStatusRepository SyncStatus
        {
            get
            {

                // Same lazy, build-once pattern as the properties above.
                return syncStatus ?? (syncStatus = new SyncStatusRepository(_connStr, _connType));
            }
        }

        public ILogStatusRepository LogStatus
        {
            get
            {

                return logStatus ?? (logStatus = new LogStatusRepository(_connStr, _connType));
            }
        }

        public IDayStatusRepository DayStatus
        {
            get
            {

                return dayStatus ?? (dayStatus = new DayStatusRepository(_connStr, _connType));
            }
        }
    }
}
