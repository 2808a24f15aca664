/*
 * Manages a SQLite cache file under the application root and runs Dapper queries against it. Each
 * method opens its own connection from CreateConnection and closes it in a finally block, so no
 * connection is shared between calls. Most methods first check Exists and, when the file is
 * absent, return false, default, null or 0; ExecuteAsync throws instead. EnsureCreated has to run
 * first for the query methods to do any work.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using Dapper;
using Dapper.Contrib.Extensions;

internal class LocalDatabase
{
    /// <summary>
    /// Table setup only happens when the file is missing, so an existing file is never
    /// re-initialised here.
    /// </summary>
    public void EnsureCreated()
    {
        if (System.IO.File.Exists(GetDatabasePath()) == false)
        {
            // The directory must exist before CreateFile can write the database file into it.
            System.IO.Directory.CreateDirectory(AppPaths.GetAppRoot());
            SQLiteConnection.CreateFile(GetDatabasePath());
            ConfigProvider.GetInstance().CreateTable();
            new valtara.DataAccess.Database.UserDB.UserDBRepository().CreateTable();
            new BookRepository().ClearCache();
            new CollectionRepository().LogStartup();
        }
    }

    /// <summary>
    /// On a failed delete, shows the error text to the user, then throws a new Exception with no
    /// message or inner exception.
    /// </summary>
    public void DeleteDatabaseFile()
    {
        if (System.IO.File.Exists(GetDatabasePath()))
        {
            try
            {
                System.IO.File.Delete(GetDatabasePath());
            }
            catch (Exception e)
            {
                System.Windows.MessageBox.Show(e.Message);
                throw new System.Exception();
            }
        }
    }

    public string GetDatabasePath()
    {
        // Joins the path with a backslash, giving a Windows-style path such as root\Cache.db.
        return AppPaths.GetAppRoot() + @"\Cache.db";
    }

    public SQLiteConnection CreateConnection()
    {
        return new SQLiteConnection(@"Data Source=" + GetDatabasePath() + @";Version=3;busy_timeout=" + 10000.ToString());
    }

    /// <summary>
    /// Despite the name, this runs a non-query command and returns true only if it finished without
    /// a SQLiteException.
    /// </summary>
    public bool QueryFirstOrDefault(string query, object value)
    {
        if (false == Exists())
            return false;

        bool executed = false;

        using (var connection = CreateConnection())
        {
            try
            {
                connection.Open();

                connection.Execute(query, value);

                executed = true;
            }
            catch (SQLiteException)
            {
                executed = false;
            }
            finally
            {
                connection.Close();
            }
        }

        return executed;
    }

    public async System.Threading.Tasks.Task ExecuteAsync(string query, object value)
    {
        // Unlike the other query methods, a missing file here raises an exception rather than
        // returning a fallback.
        if (false == Exists())
            throw new SQLiteException();

        using (System.Data.IDbConnection connection = CreateConnection())
        {
            try
            {
                connection.Open();

                await connection.ExecuteAsync(query, value);
            }
            finally
            {
                connection.Close();
            }
        }
    }

    /// <summary>
    /// Returns the first mapped row, or default(T) when there are no rows, no file, or a
    /// SQLiteException.
    /// </summary>
    public T QueryFirstOrDefault<T>(string query, object value)
    {
        if (false == Exists())
            return default(T);

        T single;
        single = default(T);

        using (var connection = CreateConnection())
        {
            try
            {
                connection.Open();

                single = connection.Query<T>(query, value).FirstOrDefault();
            }
            catch (SQLiteException)
            {

            }
            finally
            {
                connection.Close();
            }
        }

        return single;
    }

    /// <summary>
    /// Returns null, not an empty list, when the file is missing or the query throws a
    /// SQLiteException.
    /// </summary>
    public List<T> QueryList<T>(string query, object value)
    {
        if (false == Exists())
            return null;

        List<T> result = null;

        using (var connection = CreateConnection())
        {
            connection.Open();

            using (var transaction = connection.BeginTransaction())
            {
                try
                {
                    // The query runs inside a transaction that is committed only after all rows
                    // are read into a list.
                    result = connection.Query<T>(query, value, transaction).ToList();
                    transaction.Commit();
                }
                catch (SQLiteException)
                {

                }
                finally
                {
                    connection.Close();
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Unlike the other data methods, this does not check Exists first, and any SQLiteException is
    /// swallowed.
    /// </summary>
    public void ExecuteCommand(string query)
    {
        using (var connection = CreateConnection())
        {
            connection.Open();

            using (var transaction = connection.BeginTransaction())
            {
                try
                {
                    SQLiteCommand command = new SQLiteCommand(query, connection, transaction);
                    command.ExecuteNonQuery();
                    transaction.Commit();
                }
                catch (SQLiteException)
                {

                }
                finally
                {
                    connection.Close();
                }
            }
        }
    }

    public long InsertAll<T>(IEnumerable<T> entityToInsert)
    {
        if (false == Exists())
            return 0;

        long entityId = 0;
        using (var connection = CreateConnection())
        {
            connection.Open();

            using (var transaction = connection.BeginTransaction())
            {
                try
                {
                    // Dapper.Contrib inserts each item of the collection; the commit only happens
                    // if every insert succeeds.
                    entityId = connection.Insert(entityToInsert, transaction);
                    transaction.Commit();
                }
                catch (SQLiteException)
                {

                }
                finally
                {
                    connection.Close();
                }
            }
        }
        

        return entityId;
    }

    public long UpdateAll<T>(IEnumerable<T> entityToUpdate)
    {
        if (false == Exists())
            return 0;

        long entityId = 0;

        using (var connection = CreateConnection())
        {
            connection.Open();

            using (var transaction = connection.BeginTransaction())
            {
                try
                {
                    // Blocks on the async update so the commit runs only after every update has
                    // finished.
                    connection.UpdateAsync(entityToUpdate, transaction).GetAwaiter().GetResult();
                    transaction.Commit();
                }
                catch (SQLiteException)
                {

                }
                finally
                {
                    connection.Close();
                }
            }
        }

        return entityId;
    }

    /// <summary>
    /// The presence check that every data method except ExecuteCommand runs first.
    /// </summary>
    public bool Exists()
    {
        return File.Exists(GetDatabasePath());
    }

    public bool IsFileSmall()
    {
        // True below 10240 bytes (1024 * 10); FileInfo.Length throws if the file does not exist.
        return new System.IO.FileInfo(GetDatabasePath()).Length < 1024 * 10;
    }
}
