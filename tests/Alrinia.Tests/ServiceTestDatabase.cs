using System;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Alrinia.Tests
{
    /// <summary>
    /// A fresh local database for the service tests: the app data folder points at a temporary
    /// folder the user and book tables are made from the columns of their table classes, the others as the
    /// program makes them.
    /// </summary>
    internal static class ServiceTestDatabase
    {
        private static bool created;

        private static readonly string folder = Path.Combine(Path.GetTempPath(), "alrinia-services-" + Guid.NewGuid().ToString("N"));

        public static void Create()
        {
            lock (typeof(ServiceTestDatabase))
            {
                // Other test classes point the folder elsewhere, so each test points it back here.
                Environment.SetEnvironmentVariable("XDG_DATA_HOME", folder);
                AppPaths.databaseFolderCache = string.Empty;
                if (created)
                {
                    return;
                }
                Directory.CreateDirectory(folder);
                string path = new LocalDatabase().GetDatabasePath();
                SQLiteConnection.CreateFile(path);
                using (SQLiteConnection connection = new LocalDatabase().CreateConnection())
                {
                    connection.Open();
                    foreach (Type table in new[] { typeof(valtara.DataAccess.Database.UserDB.UserDBTable), typeof(valtara.DataAccess.Database.MyBookDB.MyBookDBTable) })
                    {
                        string name = (string)table.GetCustomAttributes().First(a => a.GetType().Name == "TableAttribute").GetType().GetProperty("Name").GetValue(table.GetCustomAttributes().First(a => a.GetType().Name == "TableAttribute"));
                        string columns = string.Join(", ", table.GetProperties().Select(p => p.Name + (p.GetCustomAttributes().Any(a => a.GetType().Name == "KeyAttribute") ? " INTEGER PRIMARY KEY" : p.GetCustomAttributes().Any(a => a.GetType().Name == "ExplicitKeyAttribute") ? " TEXT PRIMARY KEY" : string.Empty)));
                        new SQLiteCommand("CREATE TABLE \"" + name + "\" (" + columns + ")", connection).ExecuteNonQuery();
                    }
                }
                ConfigProvider.GetInstance().CreateTable();
                new CollectionRepository().LogStartup();
                created = true;
            }
        }
    }
}
