-- GarveNex.db schema, version 1: one table per PriroLio model (columns = its public properties) and DbVersion.
-- Types follow what OrchidDALBase.QueryBuilder writes: Guid -> TEXT, bool -> INTEGER 1/0, DateTime -> TEXT, decimal -> NUMERIC.
CREATE TABLE IF NOT EXISTS ApiCall (
    Id TEXT NOT NULL PRIMARY KEY,
    TimeStamp TEXT,
    Api TEXT,
    Url TEXT,
    Request TEXT,
    ResponseCode TEXT,
    Response TEXT
);

CREATE TABLE IF NOT EXISTS BillReferences (
    Id TEXT NOT NULL PRIMARY KEY,
    CompanyId TEXT,
    CustomerPaymentId TEXT,
    BillReferenceNo TEXT,
    BillReferenceAmount NUMERIC
);

CREATE TABLE IF NOT EXISTS Company (
    Id TEXT NOT NULL PRIMARY KEY,
    CompanyName TEXT,
    IsActive INTEGER,
    Guid TEXT,
    IsPosted INTEGER,
    RetryCount NUMERIC,
    PostingMessage TEXT,
    PostedOn TEXT,
    ImportedOn TEXT,
    ProductMaster INTEGER,
    CustomerMaster INTEGER,
    CustomerInvoice INTEGER,
    CustomerOrder INTEGER,
    CustomerPayment INTEGER,
    CustomerOutstanding INTEGER,
    Stock INTEGER,
    OrderStatus INTEGER,
    SalesOrderDeletionChceking INTEGER,
    LastSyncCustomerOutStanding TEXT,
    LastSyncStock TEXT
);

CREATE TABLE IF NOT EXISTS CustomerOrder (
    Id TEXT NOT NULL PRIMARY KEY,
    OrderId TEXT,
    CompanyId TEXT,
    OrderNo TEXT,
    OrderDate TEXT,
    CustomerId TEXT,
    CustomerName TEXT,
    TermsOfPayment TEXT,
    DespatchThrough TEXT,
    Destination TEXT,
    BuyerCustomerName TEXT,
    BuyerCustomerAddress1 TEXT,
    BuyerCustomerAddress2 TEXT,
    BuyerCustomerAddress3 TEXT,
    BuyerState TEXT,
    BuyerGstin TEXT,
    ShipToCustomerName TEXT,
    ShipToAddress1 TEXT,
    ShipToAddress2 TEXT,
    ShipToAddress3 TEXT,
    ShipToState TEXT,
    ShipToGstin TEXT,
    Narration TEXT,
    ElmerenOrderId TEXT,
    Guid TEXT,
    OtherReference TEXT,
    TermsOfDelivery TEXT,
    VoucherGuid TEXT,
    RetryCount NUMERIC,
    ImportedOn TEXT,
    IsPosted INTEGER,
    PostedOn TEXT,
    PostingMessage TEXT,
    IsConfirmed INTEGER,
    ConfirmedMessage TEXT,
    ConfirmedOn TEXT,
    TallyCompanyId TEXT
);

CREATE TABLE IF NOT EXISTS CustomerOrderItemLines (
    Id TEXT NOT NULL PRIMARY KEY,
    OrderId TEXT,
    ItemId TEXT,
    ItemName TEXT,
    CompanyId TEXT,
    Qty NUMERIC,
    Rate NUMERIC,
    Amount NUMERIC,
    DueDate TEXT,
    Guid TEXT
);

CREATE TABLE IF NOT EXISTS CustomerOutstanding (
    Id TEXT NOT NULL PRIMARY KEY,
    Timestamp TEXT,
    CompanyId TEXT,
    CustomerId TEXT,
    OutstandingAmount NUMERIC,
    Guid TEXT,
    IsPosted INTEGER,
    RetryCount NUMERIC,
    PostingMessage TEXT,
    PostedOn TEXT,
    ImportedOn TEXT
);

CREATE TABLE IF NOT EXISTS CustomerPayment (
    Id TEXT NOT NULL PRIMARY KEY,
    PaymentId TEXT,
    CompanyId TEXT,
    CustomerId TEXT,
    CustomerName TEXT,
    PaymentDate TEXT,
    CashOrBankName TEXT,
    Amount NUMERIC,
    PaymentType TEXT,
    PaymentReference TEXT,
    ReferenceDate TEXT,
    Narration TEXT,
    Guid TEXT,
    RetryCount NUMERIC,
    ImportedOn TEXT,
    IsPosted INTEGER,
    PostedOn TEXT,
    PostingMessage TEXT,
    IsConfirmed INTEGER,
    ConfirmedMessage TEXT,
    ConfirmedOn TEXT,
    TallyCompanyId TEXT
);

CREATE TABLE IF NOT EXISTS CustomerPaymentPostingConfirmation (
    Id TEXT NOT NULL PRIMARY KEY,
    ElmerenPaymentId TEXT,
    CompanyId TEXT,
    CustomerName TEXT,
    CustomerId TEXT,
    IsSuccess INTEGER,
    Message TEXT,
    IsPosted INTEGER,
    IsOptional INTEGER,
    VoucherNo TEXT,
    VoucherDate TEXT,
    RetryCount NUMERIC,
    PostingMessage TEXT,
    PostedOn TEXT,
    ImportedOn TEXT
);

CREATE TABLE IF NOT EXISTS CustomerPostedPayment (
    Id TEXT NOT NULL PRIMARY KEY,
    ElmerenPaymentId TEXT,
    CompanyId TEXT,
    Message TEXT,
    IsPosted INTEGER,
    RetryCount NUMERIC,
    PostingMessage TEXT,
    PostedOn TEXT,
    ImportedOn TEXT
);

CREATE TABLE IF NOT EXISTS Customers (
    Id TEXT NOT NULL PRIMARY KEY,
    MasterId INTEGER,
    AlterId INTEGER,
    CustomerId TEXT,
    CompanyId TEXT,
    CustomerName TEXT,
    KeyContactPerson TEXT,
    Email TEXT,
    Mobile TEXT,
    Address1 TEXT,
    Address2 TEXT,
    Address3 TEXT,
    State TEXT,
    PinCode TEXT,
    CreditLimit NUMERIC,
    Guid TEXT,
    IsPosted INTEGER,
    IsDeleted INTEGER,
    RetryCount NUMERIC,
    PostingMessage TEXT,
    PostedOn TEXT,
    ImportedOn TEXT,
    Pan TEXT,
    GstNo TEXT,
    GstRegistrationType TEXT
);

CREATE TABLE IF NOT EXISTS DayStatus (
    Id TEXT NOT NULL PRIMARY KEY,
    TimeStamp TEXT,
    CompanyId TEXT,
    CompanyName TEXT,
    StatusType TEXT,
    Message TEXT,
    IsPostedToNewRelic INTEGER,
    IsPostedToElmeRen INTEGER,
    SuccessCount INTEGER
);

CREATE TABLE IF NOT EXISTS ErrorLog (
    Id TEXT NOT NULL PRIMARY KEY,
    API TEXT,
    Message TEXT,
    TimeStamp TEXT
);

CREATE TABLE IF NOT EXISTS Items (
    Id TEXT NOT NULL PRIMARY KEY,
    MasterId INTEGER,
    AlterId INTEGER,
    ItemId TEXT,
    CompanyId TEXT,
    ItemName TEXT,
    ItemGroup TEXT,
    ItemCategory TEXT,
    PartCode TEXT,
    UnitOfMeasure TEXT,
    AltUnitOfMeasure TEXT,
    ConversionNumerator TEXT,
    ConversionDenominator TEXT,
    Guid TEXT,
    IsDeleted INTEGER,
    IsPosted INTEGER,
    RetryCount NUMERIC,
    PostingMessage TEXT,
    PostedOn TEXT,
    ImportedOn TEXT,
    ItemAliasName TEXT
);

CREATE TABLE IF NOT EXISTS Ledgers (
    Id TEXT NOT NULL PRIMARY KEY,
    MasterId INTEGER,
    AlterId INTEGER,
    LedgerId TEXT,
    CompanyId TEXT,
    LedgerName TEXT,
    LedgerGroup TEXT,
    KeyContactPerson TEXT,
    Email TEXT,
    Mobile TEXT,
    Pan TEXT,
    Address1 TEXT,
    Address2 TEXT,
    Address3 TEXT,
    State TEXT,
    PinCode TEXT,
    GstNo TEXT,
    CreditLimit NUMERIC,
    Guid TEXT
);

CREATE TABLE IF NOT EXISTS LogStatus (
    Id TEXT NOT NULL PRIMARY KEY,
    Key TEXT,
    Value TEXT
);

CREATE TABLE IF NOT EXISTS Login (
    Id TEXT NOT NULL PRIMARY KEY,
    UserName TEXT,
    Device TEXT,
    Token TEXT,
    LastDateTimeForLogs TEXT,
    MachineName TEXT,
    GetTokenLastDate TEXT,
    IsDefaultSync INTEGER
);

CREATE TABLE IF NOT EXISTS OrderStatus (
    Id TEXT NOT NULL PRIMARY KEY,
    CompanyId TEXT,
    VoucherGuid TEXT,
    AlterId INTEGER,
    OrderId TEXT,
    ElmerenOrderId TEXT,
    IsPosted INTEGER,
    IsDeleted INTEGER,
    IsModified INTEGER,
    IsCancelled INTEGER,
    PostedOn TEXT,
    RetryCount INTEGER,
    PostingMessage TEXT
);

CREATE TABLE IF NOT EXISTS OrderStatusLine (
    Id TEXT NOT NULL PRIMARY KEY,
    OrderStatusId TEXT,
    ItemName TEXT,
    ItemId TEXT,
    Qty NUMERIC,
    ShortCloseQty NUMERIC,
    ShortCloseDate TEXT,
    ShortCloseReason TEXT,
    UnitOfMeasure TEXT
);

CREATE TABLE IF NOT EXISTS RefreshTokenApi (
    Id TEXT NOT NULL PRIMARY KEY,
    Token TEXT
);

CREATE TABLE IF NOT EXISTS SalesInvoice (
    Id TEXT NOT NULL PRIMARY KEY,
    MasterId INTEGER,
    AlterId INTEGER,
    SalesInvoiceId TEXT,
    ElmerenOrderId TEXT,
    TransactionType TEXT,
    OriginalInvoiceNo TEXT,
    CompanyId TEXT,
    OriginalInvoiceDate TEXT,
    VoucherType TEXT,
    SalesInvoiceNo TEXT,
    SalesInvoiceDate TEXT,
    CustomerId TEXT,
    BuyerCustomerName TEXT,
    BuyerAddress1 TEXT,
    BuyerAddress2 TEXT,
    BuyerAddress3 TEXT,
    BuyerState TEXT,
    BuyerGstin TEXT,
    ShipToCustomerName TEXT,
    ShipToAddress1 TEXT,
    ShipToAddress2 TEXT,
    ShipToAddress3 TEXT,
    ShipToState TEXT,
    ShipToGstin TEXT,
    PaymentTerms TEXT,
    Narration TEXT,
    IsPosted INTEGER,
    IsDeleted INTEGER,
    IsCancelled INTEGER,
    RetryCount NUMERIC,
    PostingMessage TEXT,
    PostedOn TEXT,
    ImportedOn TEXT
);

CREATE TABLE IF NOT EXISTS SalesInvoiceItemLines (
    Id TEXT NOT NULL PRIMARY KEY,
    ItemId TEXT,
    InvoiceId TEXT,
    CompanyId TEXT,
    ItemName TEXT,
    LedgerName TEXT,
    Qty NUMERIC,
    Rate NUMERIC,
    Discount NUMERIC,
    Amount NUMERIC,
    TaxRate NUMERIC,
    IsDeleted INTEGER,
    HsnCode TEXT
);

CREATE TABLE IF NOT EXISTS Settings (
    Id TEXT NOT NULL PRIMARY KEY,
    Key TEXT,
    Value TEXT
);

CREATE TABLE IF NOT EXISTS Stock (
    Id TEXT NOT NULL PRIMARY KEY,
    Timestamp TEXT,
    CompanyId TEXT,
    ItemId TEXT,
    Godown TEXT,
    Qty NUMERIC,
    Amount NUMERIC,
    IsDeleted INTEGER,
    IsPosted INTEGER,
    RetryCount NUMERIC,
    PostingMessage TEXT,
    PostedOn TEXT,
    ImportedOn TEXT
);

CREATE TABLE IF NOT EXISTS SyncStatus (
    Id TEXT NOT NULL PRIMARY KEY,
    LedgerKey TEXT,
    LedgerValue TEXT,
    LedgerErrorStatus TEXT
);

CREATE TABLE IF NOT EXISTS TaxAndChargesLines (
    Id TEXT NOT NULL PRIMARY KEY,
    SalesInvoiceId TEXT,
    CompanyId TEXT,
    LedgerName TEXT,
    TaxType TEXT,
    PercentageRate NUMERIC,
    Amount NUMERIC,
    IsDeleted INTEGER
);

CREATE TABLE IF NOT EXISTS UpdateDetails (
    Id TEXT NOT NULL PRIMARY KEY,
    LastUpdateTime TEXT
);

CREATE TABLE IF NOT EXISTS DbVersion (
    Id TEXT NOT NULL PRIMARY KEY,
    VersionNo INTEGER,
    VersionDate TEXT
);
