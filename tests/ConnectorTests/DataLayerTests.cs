/*
 * Integration tests that run the data layer against a fresh SQLite database from
 * TestDatabase.Create(). The first test drives all 26 repositories generically through reflection
 * and dynamic calls, using the three static helpers to fill rows with predictable values and
 * compare them property by property. The other tests cover decimal handling under a comma-decimal
 * culture, filter building, two joined and ordered views, DataDB's raw query path and its
 * connection cleanup, and the string encryption extensions.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Linq;
using System.Reflection;
using OrchidDALBase;
using PriroLio.Models;
using PriroLio.UnitOfWork;
using Xunit;

namespace ConnectorTests
{
    public class DataLayerTests
    {
        /// <summary>
        /// Unwraps Nullable&lt;T&gt; so nullable properties get a value of their underlying type.
        /// Variant makes a second fill differ from the first: variant 1 gives int 4 and bool true,
        /// variant 2 gives int 5 and bool false. Guid ignores variant and is new on every call. Any
        /// other property type throws NotSupportedException naming the type, so a model with such a
        /// property fails the repository test.
        /// </summary>
        static object SampleValue(Type type, int variant)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            if (type == typeof(Guid)) return Guid.NewGuid();
            if (type == typeof(string)) return "text " + variant;
            if (type == typeof(bool)) return variant % 2 == 1;
            if (type == typeof(int)) return 3 + variant;
            if (type == typeof(long)) return 4L + variant;
            if (type == typeof(decimal)) return 12.5m + variant;
            if (type == typeof(double)) return 2.25 + variant;
            if (type == typeof(DateTime)) return new DateTime(2026, 1, 2, 3, 4, 5).AddDays(variant);
            throw new NotSupportedException(type.Name);
        }

        /// <summary>
        /// Skips Id so that a refill keeps the key that GetById and Delete use. Every other
        /// writable public property, including other Guid properties, is overwritten.
        /// </summary>
        static void Fill(object row, int variant)
        {
            foreach (var property in row.GetType().GetProperties().Where(p => p.CanWrite && p.Name != "Id"))
                property.SetValue(row, SampleValue(property.PropertyType, variant));
        }

        /// <summary>
        /// Goes through each public property of expected and compares the boxed values with
        /// object.Equals, so decimals and DateTimes must round-trip exactly. The failure message
        /// names the type and property with both values.
        /// </summary>
        static void AssertSameValues(object expected, object actual)
        {
            foreach (var property in expected.GetType().GetProperties())
                Assert.True(Equals(property.GetValue(expected), property.GetValue(actual)),
                    $"{expected.GetType().Name}.{property.Name}: {property.GetValue(expected)} != {property.GetValue(actual)}");
        }

        [Fact]
        public void EveryRepositoryStoresListsReadsUpdatesAndDeletesARow()
        {
            using (var uow = new UnitOfWork(TestDatabase.Create(), ConnectionType.SQLite))
            {
                // Picks every UnitOfWork property whose type implements IRepository<T>. The count
                // check makes the test fail if one is added or removed without updating the
                // expected number.
                var repositories = typeof(UnitOfWork).GetProperties()
                    .Where(p => p.PropertyType.GetInterfaces().Any(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IRepository<>)))
                    .ToList();
                Assert.Equal(26, repositories.Count);
                foreach (var repositoryProperty in repositories)
                {
                    // dynamic lets Add, GetList, GetById, Update and Delete be called without
                    // knowing T at compile time.
                    dynamic repository = repositoryProperty.GetValue(uow);
                    var modelType = repositoryProperty.PropertyType.GetInterfaces()
                        .First(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IRepository<>)).GetGenericArguments()[0];
                    dynamic row = Activator.CreateInstance(modelType);
                    row.Id = Guid.NewGuid();
                    Fill(row, 1);

                    FunctionMessage added = repository.Add(row);
                    Assert.True(added.MessageType == MessageType.Success, modelType.Name + ": " + added.Message);
                    IEnumerable<object> list = repository.GetList();
                    // Exactly one row is expected because each model type has its own repository
                    // in a fresh database.
                    Assert.Single(list);
                    AssertSameValues(row, repository.GetById(row.Id));

                    Fill(row, 2);
                    FunctionMessage updated;
                    // Rethrows with the model name so a failing Update shows which of the 26
                    // repositories broke.
                    try { updated = repository.Update(row); } catch (Exception e) { throw new Exception(modelType.Name, e); }
                    Assert.True(updated.MessageType == MessageType.Success, modelType.Name + ": " + updated.Message);
                    AssertSameValues(row, repository.GetById(row.Id));

                    repository.Delete(row.Id);
                    // GetById must return null, not throw, for a deleted Id.
                    Assert.Null(repository.GetById(row.Id));
                }
            }
        }

        [Fact]
        public void DecimalsUnderACommaCultureAndFiltersWithANullValueMakeValidSql()
        {
            var connectionString = TestDatabase.Create();
            var culture = CultureInfo.CurrentCulture;
            // de-DE writes decimals with a comma, for example 1500,5. The round trips below catch
            // any value that is formatted with the current culture on its way into or out of the
            // database.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                var customer = new Customers { Id = Guid.NewGuid(), CustomerName = "Sharma Stores", CreditLimit = 1500.5m };
                using (var uow = new UnitOfWork(connectionString, ConnectionType.SQLite))
                {
                    uow.Customers.Add(customer);
                    uow.Customers.Add(new Customers { Id = Guid.NewGuid(), CustomerName = "Metro Suppliers", CreditLimit = 20m });
                    Assert.Equal(1500.5m, uow.Customers.GetById(customer.Id).CreditLimit);

                    customer.CreditLimit = 2500.75m;
                    uow.Customers.Update(customer);
                    Assert.Equal(2500.75m, uow.Customers.GetById(customer.Id).CreditLimit);
                }

                // The filter mixes a decimal, a null value and a string. Only the first customer
                // matches, because the other has limit 20 and a different name.
                var filter = new Dictionary<string, object> { { "CreditLimit", 2500.75m }, { "State", null }, { "CustomerName", "Sharma Stores" } };
                Assert.Equal(customer.Id, Assert.Single(new Repository<Customers>(connectionString).GetList(filter)).Id);
                // For this filter, the SQLite and SQL Server builders must produce identical text.
                Assert.Equal(new QueryBuilder<Customers>(ConnectionType.SQLite).SelectAllFiltered(filter),
                    new QueryBuilder<Customers>(ConnectionType.SQLServer).SelectAllFiltered(filter));
            }
            finally
            {
                // Restored in finally so the changed culture does not leak into other tests on
                // this thread.
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void PaymentConfirmationViewListsOnlyUnpostedRowsOfKnownCompanies()
        {
            using (var uow = new UnitOfWork(TestDatabase.Create(), ConnectionType.SQLite))
            {
                var company = new Company { Id = Guid.NewGuid(), Guid = "company-guid", CompanyName = "Demo Traders" };
                uow.Company.Add(company);
                // CompanyId holds the company's Guid string, not its Id. The view matches it to
                // Company.Guid.
                uow.CustomerPaymentPostingConfirmation.Add(new CustomerPaymentPostingConfirmation { Id = Guid.NewGuid(), CompanyId = "company-guid", IsPosted = false, PostingMessage = "waiting" });
                uow.CustomerPaymentPostingConfirmation.Add(new CustomerPaymentPostingConfirmation { Id = Guid.NewGuid(), CompanyId = "company-guid", IsPosted = true });
                uow.CustomerPaymentPostingConfirmation.Add(new CustomerPaymentPostingConfirmation { Id = Guid.NewGuid(), CompanyId = "other", IsPosted = false });

                // Of the three rows, only the first is unposted and belongs to a known company. It
                // comes back with CompanyName taken from Company.
                var rows = uow.CustomerPaymentPostingConfirmation.GetCustomerPaymentPostingData().ToList();

                Assert.Single(rows);
                Assert.Equal("Demo Traders", rows[0].CompanyName);
                Assert.Equal("waiting", rows[0].PostingMessage);
            }
        }

        [Fact]
        public void ErrorLogViewsListNewestFirstAndTopStopsAtHundred()
        {
            using (var uow = new UnitOfWork(TestDatabase.Create(), ConnectionType.SQLite))
            {
                // 101 entries one minute apart, so m100 has the latest TimeStamp and m0 the
                // earliest.
                for (int i = 0; i < 101; i++)
                    uow.ErrorLog.Add(new ErrorLog { Id = Guid.NewGuid(), API = "api", Message = "m" + i, TimeStamp = new DateTime(2026, 1, 1).AddMinutes(i) });

                var top = uow.ErrorLog.GetErrorLogTopData().ToList();
                var all = uow.ErrorLog.GetErrorLogFullData().ToList();

                Assert.Equal(100, top.Count);
                // The top view drops one of the 101 entries and lists m100 first, showing
                // newest-first order.
                Assert.Equal("m100", top[0].Message);
                Assert.Equal(101, all.Count);
                // The full view keeps all 101 entries in the same order, so the oldest one, m0, is
                // last.
                Assert.Equal("m0", all.Last().Message);
            }
        }

        [Fact]
        public void DataDbReturnsAQueryAsATableAndAFailingQueryThrowsAndClosesItsConnection()
        {
            var connectionString = TestDatabase.Create();
            // The unit of work is disposed before DataDB reads, so the row must already be stored.
            using (var uow = new UnitOfWork(connectionString, ConnectionType.SQLite))
                uow.Settings.Add(new Settings { Id = Guid.NewGuid(), Key = "IP", Value = "localhost" });

            var table = new DataDB(ConnectionType.SQLite, connectionString, 30).ReturnDataTable("SELECT Key, Value FROM Settings");

            Assert.Equal(1, table.Rows.Count);
            Assert.Equal("localhost", table.Rows[0]["Value"]);

            // A separate instance is used so the connection inspected below is the one used by the
            // failed query.
            var db = new DataDB(ConnectionType.SQLite, connectionString, 30);
            Assert.ThrowsAny<Exception>(() => db.ReturnDataTable("SELECT Key FROM NoSuchTable"));
            // Reads the private _dbConnection field through reflection to check that the
            // connection was closed after the exception.
            var connection = (DbConnection)typeof(DataDB).GetField("_dbConnection", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(db);
            Assert.Equal(ConnectionState.Closed, connection.State);
        }

        [Fact]
        public void EncryptedPasswordDecryptsBackAndAWrongKeyDoesNot()
        {
            var encrypted = "secret-password".Encrypt("key-1");

            Assert.NotEqual("secret-password", encrypted);
            Assert.Equal("secret-password", encrypted.Decrypt("key-1"));
            // The wrong key must return a different string rather than throw, because an exception
            // would fail this assertion.
            Assert.NotEqual("secret-password", encrypted.Decrypt("key-2"));
        }
    }
}
