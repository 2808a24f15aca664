using System;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Dapper;
using valtara.Business.User.Model;
using valtara.DataAccess.Database.CollectionDB;
using valtara.DataAccess.Database.MyBookDB;
using valtara.DataAccess.Database.UserDB;
using Xunit;

namespace Alrinia.Tests
{
    // In the service tests' collection: both point XDG_DATA_HOME at their own Cache.db, so they must not run at once.
    [Collection("loopback")]
    public class DatabaseTests
    {
        private static readonly string Folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "db" + Guid.NewGuid().ToString("N"))).FullName;

        public DatabaseTests()
        {
            // AppPaths puts Cache.db under the local application data folder, which on Linux is XDG_DATA_HOME.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Folder);
            AppPaths.databaseFolderCache = string.Empty;
        }

        // SchemaMigrator.Run without its WPF message box: delete the file, then the start-up path builds it again.
        private static void Rebuild()
        {
            File.Delete(new LocalDatabase().GetDatabasePath());
            new SchemaMigrator().UpgradeAsync().Wait();
            Assert.True(new LocalDatabase().Exists());
        }

        [Fact]
        public async Task StartUpCreatesTheDatabaseWithItsSettingsRowAndResetWipesIt()
        {
            var db = new LocalDatabase();
            File.Delete(db.GetDatabasePath());

            await new SchemaMigrator().UpgradeAsync();

            Assert.True(db.Exists());
            var settings = ConfigProvider.GetInstance();
            Assert.Equal(AppPaths.GetFallbackPath(), settings.GetBookFolderPath());
            Assert.Equal(AppPaths.GetFallbackPath(), AppPaths.GetDatabaseFolder());
            Assert.True(settings.IsDeviceMigrated());
            settings.SetBookFolderPath("books");
            await settings.SetMacAddressAsync("00AA11BB22CC");
            Assert.Equal("books", settings.GetBookFolderPath());
            Assert.Equal("00AA11BB22CC", settings.GetWinId());

            Rebuild();

            Assert.Equal(AppPaths.GetFallbackPath(), settings.GetBookFolderPath());
            Assert.Null(settings.GetWinId());
            Assert.Single(db.QueryList<long>("SELECT id FROM appdata", null));

            // Without its row the setters write nothing, and the device address comes from the host.
            db.QueryFirstOrDefault("DELETE FROM appdata", null);
            settings.SetBookFolderPath("books");
            settings.SetWinLatestAppVersion("2.0");
            settings.SetSalt("salt");
            Assert.Equal(ServiceRegistry.GetHostProvider().GetMacAddress(), settings.GetMacAddress());
            Assert.Empty(db.QueryList<long>("SELECT id FROM appdata", null));
        }

        [Fact]
        public void UserRowIsInsertedThenUpdatedAndKeepsBothMigrationFlags()
        {
            Rebuild();
            var users = new UserDBRepository();
            var model = new UserModel { UserName = "ann", Email = "a@x", migrateOptkey = true, migrateNewOptkey = false };

            users.SaveUser(new UserDBTable(model));
            model.Email = "b@x";
            users.SaveUser(new UserDBTable(model));

            Assert.Single(users.GetAllUser());
            var stored = new UserModel(users.GetCurrentLoggedInUser());
            Assert.Equal("b@x", stored.Email);
            Assert.True(stored.migrateOptkey);
            Assert.False(stored.migrateNewOptkey);
            Assert.True(users.IsNeedMigrateOptkey());

            users.ClearCurrentLoggedInUser();
            Assert.Null(users.GetCurrentLoggedInUser());
        }

        private static MyBookDBTable Book(string id, int page) =>
            new MyBookDBTable { combined_primary_key = "ann_" + id, user_name = "ann", book_id = id, book_name = "B" + id, current_page = page };

        [Fact]
        public void BooksAreInsertedOnceAndUpdatedInPlace()
        {
            Rebuild();
            var books = new BookRepository();
            // The mybooks table is made by a hidden statement; here it is made from MyBookDBTable's columns.
            books.ExecuteCommand("CREATE TABLE mybooks(" + string.Join(", ", typeof(MyBookDBTable).GetProperties().Select(p => p.Name)) + ", PRIMARY KEY(combined_primary_key))");

            books.SaveBook(Book("1", 3));
            books.SaveBook(Book("2", 1));
            books.SaveBook(Book("1", 12));

            Assert.Equal(12, books.GetBookById("ann_1").current_page);
            Assert.Equal("B2", books.GetBookById("ann_2").book_name);
            Assert.Equal(2, books.QueryList<string>("SELECT combined_primary_key FROM mybooks", null).Count);
        }

        private static CollectionDBTable ServerCollection(string serverId, string name, int status)
        {
            using var c = new SQLiteConnection("Data Source=:memory:");
            return c.Query<CollectionDBTable>("SELECT @serverId AS collection_id, @serverId AS server_collection_id, 'ann' AS user_name, @name AS collection_name, 1 AS order_id, @status AS status, 'b1,b2' AS books",
                new { serverId, name, status }).Single();
        }

        [Fact]
        public async Task ServerCollectionsAreAddedOnceUpdatedAndRemoved()
        {
            Rebuild();
            var collections = new CollectionRepository();
            // Start-up stops at the hidden mybooks statement before it reaches the collection table here.
            collections.LogStartup();
            Func<CollectionDBTable[]> rows = () => collections.QueryList<CollectionDBTable>("SELECT * FROM collection", null).ToArray();

            await collections.SyncTablesAsync(new() { ServerCollection("s1", "Novels", -2) });
            await collections.SyncTablesAsync(new() { ServerCollection("s1", "Old novels", -2), ServerCollection("s2", "Gone", 1) });

            var row = Assert.Single(rows());
            Assert.Equal("s1", row.collection_id);
            Assert.Equal("s1", row.server_collection_id);
            Assert.Equal("Old novels", row.collection_name);

            await collections.SyncTablesAsync(new() { ServerCollection("s1", "Old novels", 1) });
            Assert.Empty(rows());
        }
    }
}
