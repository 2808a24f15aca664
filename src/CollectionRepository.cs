/*
 * Stores a user's collections in a local SQLite table and keeps them in line with server copies.
 * Reads go through QueryList, filtered by user name or server id and ordered by order_id. Writes
 * either open a connection with a transaction and a SQLiteCommand, or pass an anonymous object to
 * Dapper through ExecuteWithParameters. LogStartup creates the table, so it has to run before any
 * other call. Apart from LoadCollectionsAsync, none of the async methods awaits work off the
 * calling thread, so each one finishes its SQL before it returns its task.
 */
using Dapper;
using valtara.Business.MyCollection.Model;
using valtara.DataAccess.Database.CollectionDB;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Threading.Tasks;

internal sealed partial class CollectionRepository : LocalDatabase
{
    /// <summary>
    /// Returns the signed-in user's collections ordered by order_id, or an empty list when opening
    /// or querying throws a SQLiteException. The query runs on the thread pool through
    /// QueryCollectionTable, which does not use the connection opened here; that connection is
    /// closed in finally either way.
    /// </summary>
    public async Task<List<CollectionDBTable>> LoadCollectionsAsync()
    {
        string user_name = ServiceRegistry.GetHostProvider().GetUser().UserName;
        var collectionList = new List<CollectionDBTable>();

        using var connection = CreateConnection();
        try
        {
            connection.Open();

            // 同期版をTask.Runで非同期化し、connectionにアクセスしない！
            collectionList = await Task.Run(() =>
                QueryCollectionTable(user_name)
            );
        }
        catch (SQLiteException) { }
        finally
        {
            connection.Close();
        }

        return collectionList;
    }

    public async Task SyncCollectionsAsync()
    {
        List<CollectionDBTable> list = getCollectionTables();
        await MatchCollectionsAsync(list);
    }

    /// <summary>
    /// Inserts one row for the table's user. The server id goes into the collection_id column, and
    /// a null server id, edit date or book list becomes an empty string. On a SQLiteException the
    /// transaction is never committed, so disposing it rolls the insert back and the call ends
    /// without an error.
    /// </summary>
    public async Task AddCollectionAsync(CollectionDBTable table)
    {
        using var connection = CreateConnection();
        connection.Open();
        using var transaction = connection.BeginTransaction();

        try
        {
            var sql = "INSERT INTO collection(user_name, collection_name, collection_id, order_id, status, edit_date, books) VALUES(@user_name, @collection_name, @server_collection_id, @order_id, @status, @edit_date, @books);";
            using var command = new SQLiteCommand(sql, connection, transaction);
            command.Parameters.AddWithValue("@user_name", table.user_name);
            command.Parameters.AddWithValue("@collection_name", table.collection_name);
            command.Parameters.AddWithValue("@server_collection_id", table.server_collection_id ?? string.Empty);
            command.Parameters.AddWithValue("@order_id", table.order_id);
            command.Parameters.AddWithValue("@status", table.status);
            command.Parameters.AddWithValue("@edit_date", table.edit_date ?? string.Empty);
            command.Parameters.AddWithValue("@books", table.books ?? string.Empty);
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

    public async Task SaveCollectionAsync(CollectionDBTable table)
    {
        using var connection = CreateConnection();
        connection.Open();
        using var transaction = connection.BeginTransaction();

        try
        {
            // Like AddCollectionAsync, but the same server id value is bound to both collection_id
            // and server_collection_id, so a row saved here has the two ids equal. edit_date is
            // passed without a null fallback.
            var sql = "INSERT INTO collection(user_name, collection_name, collection_id, order_id, status, edit_date, books, server_collection_id) VALUES(@user_name, @collection_name, @server_collection_id, @order_id, @status, @edit_date, @books, @server_collection_id);";
            using var command = new SQLiteCommand(sql, connection, transaction);
            command.Parameters.AddWithValue("@user_name", table.user_name);
            command.Parameters.AddWithValue("@collection_name", table.collection_name);
            command.Parameters.AddWithValue("@order_id", table.order_id);
            command.Parameters.AddWithValue("@status", table.status);
            command.Parameters.AddWithValue("@edit_date", table.edit_date);
            command.Parameters.AddWithValue("@books", table.books ?? string.Empty);
            command.Parameters.AddWithValue("@server_collection_id", table.server_collection_id ?? string.Empty);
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

    /// <summary>
    /// Does not delete anything. It rewrites the name, status and edit date of the row that matches
    /// both collection_id and user_name, so the row stays in the table with whatever status the
    /// caller set.
    /// </summary>
    public async Task RemoveCollectionAsync(CollectionDBTable table)
    {
        using var connection = CreateConnection();
        connection.Open();
        using var transaction = connection.BeginTransaction();

        try
        {
            var sql = "UPDATE collection SET collection_name = @collection_name, status = @status, edit_date = @edit_date WHERE collection_id = @collection_id AND user_name = @user_name;";
            using (var command = new SQLiteCommand(sql, connection, transaction))
            {
                command.Parameters.AddWithValue("@collection_name", table.collection_name);
                command.Parameters.AddWithValue("@status", table.status);
                command.Parameters.AddWithValue("@edit_date", table.edit_date);
                command.Parameters.AddWithValue("@collection_id", table.collection_id);
                command.Parameters.AddWithValue("@user_name", table.user_name);
                command.ExecuteNonQuery();
            }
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

    public async Task LogTableChangeAsync(CollectionDBTable table)
    {
        string sql = "UPDATE collection SET books = @books, edit_date = @edit_date, status = @status WHERE collection_id = @collection_id AND user_name = @user_name;";
        // Dapper binds each property of the anonymous object to the @ parameter of the same name,
        // so these property names must match the SQL.
        ExecuteWithParameters(sql, new { table.books, table.edit_date, table.status, table.collection_id, table.user_name });
    }

    public async Task LogCollectionIdAsync(CollectionDBTable table)
    {
        // There is no user_name in the WHERE clause, so every row with this collection_id is
        // deleted, whichever user owns it.
        string sql = "DELETE FROM collection WHERE collection_id = @collection_id;";
        ExecuteWithParameters(sql, new { table.collection_id });
    }

    public async Task LogServerIdAsync(CollectionDBTable table)
    {
        // Deletes every row with this server id, for all users; SyncTablesAsync uses it both to
        // remove and to replace rows.
        string sql = "DELETE FROM collection WHERE server_collection_id = @server_collection_id;";
        ExecuteWithParameters(sql, new { table.server_collection_id });
    }

    public async Task LogIdAndNameAsync(int orderId, string collectionID)
    {
        // Changes only order_id, and for every user's row with this collection_id.
        string sql = "UPDATE collection SET order_id = @order_id WHERE collection_id = @collection_id;";
        ExecuteWithParameters(sql, new { order_id = orderId, collection_id = collectionID });
    }

    public async Task LogNameAndCountAsync(string collectionID, int status)
    {
        string sql = "UPDATE collection SET status = @status WHERE collection_id = @collection_id;";
        ExecuteWithParameters(sql, new { status, collection_id = collectionID });
    }

    public async Task LogNamePairAsync(string collectionID, string serverCollectionID)
    {
        string sql = "UPDATE collection SET server_collection_id = @server_collection_id WHERE collection_id = @collection_id;";
        ExecuteWithParameters(sql, new { server_collection_id = serverCollectionID, collection_id = collectionID });
    }

    public async Task LogOrderChangeAsync(CollectionDBTable table)
    {
        string sql = "UPDATE collection SET order_id = @order_id, status = @status, edit_date = @edit_date WHERE collection_id = @collection_id AND user_name = @user_name;";
        ExecuteWithParameters(sql, new { table.order_id, table.status, table.edit_date, table.collection_id, table.user_name });
    }

    public async Task LogOrderAsync(CollectionDBTable table)
    {
        string sql = "UPDATE collection SET order_id = @order_id, edit_date = @edit_date WHERE collection_id = @collection_id AND user_name = @user_name;";
        ExecuteWithParameters(sql, new { table.order_id, table.edit_date, table.collection_id, table.user_name });
    }

    public async Task LogStatusChangeAsync(CollectionDBTable table)
    {
        string sql = "UPDATE collection SET status = @status, edit_date = @edit_date WHERE collection_id = @collection_id AND user_name = @user_name;";
        ExecuteWithParameters(sql, new { table.status, table.edit_date, table.collection_id, table.user_name });
    }

    /// <summary>
    /// Writes each table's position in the list as its order_id, starting at 1, and stamps
    /// edit_date with the current Unix time. A list of three gives order_id 1, 2 and 3. The objects
    /// passed in are changed in place.
    /// </summary>
    public async Task MatchCollectionsAsync(List<CollectionDBTable> list)
    {
        List<Task> taskList = new();
        int order = 1;

        foreach (CollectionDBTable table in list)
        {
            table.order_id = order;
            table.edit_date = Clock.GetUnixTime();

            // A row in the default or move status is set to move and written with its status. Any
            // other status, such as remove, keeps its value, and only the order and date are
            // written.
            if (table.status == Collections.COLLECTION_STATUS_DEFAULT || table.status == Collections.COLLECTION_STATUS_MOVE)
            {
                table.status = Collections.COLLECTION_STATUS_MOVE;
                taskList.Add(LogOrderChangeAsync(table));
            }
            else
            {
                taskList.Add(LogOrderAsync(table));
            }

            order++;
        }

        // Every update has already run by this point, because the Log methods finish
        // synchronously. A failed one only shows up here as a faulted task, and its exception is
        // dropped while the other updates stay.
        try { await Task.WhenAll(taskList); } catch (Exception) { }
    }

    /// <summary>
    /// Links each client-created row to its server id. The row whose collection_id equals
    /// ClientCollectionID gets CollectionID as its server_collection_id. Errors are dropped as in
    /// the overload above.
    /// </summary>
    public async Task MatchCollectionsAsync(List<MatchCreateCollectionModel> matches)
    {
        var taskList = new List<Task>();

        foreach (var match in matches)
        {
            taskList.Add(LogNamePairAsync(match.ClientCollectionID, match.CollectionID));
        }

        try { await Task.WhenAll(taskList); }
        catch (Exception) { }
    }

    /// <summary>
    /// Applies a list of server rows to the local table, matched by server_collection_id. A row
    /// with a local match is deleted when its status is remove, and otherwise replaced by a delete
    /// and then an insert. A row without a match is inserted unless its status is remove, so a
    /// removed row that is unknown locally is ignored.
    /// </summary>
    public async Task SyncTablesAsync(List<CollectionDBTable> list)
    {
        List<Task> taskList = new();

        foreach (CollectionDBTable table in list)
        {
            // The lookup uses the server id alone, across all users. It runs before this table's
            // writes, so writes made for earlier tables in the list are already visible to it.
            List<CollectionDBTable> exitTable = getServerCollection(table.server_collection_id);

            if (exitTable != null && exitTable.Count > 0)
            {
                if (table.status == Collections.COLLECTION_STATUS_REMOVE)
                {
                    taskList.Add(LogServerIdAsync(table));
                }
                else
                {
                    // The given insert adds a row, so the local copy goes first.
                    await LogServerIdAsync(table);
                    taskList.Add(SaveCollectionAsync(table));
                }
            }
            else
            {
                if (table.status != Collections.COLLECTION_STATUS_REMOVE)
                {
                    taskList.Add(AddCollectionAsync(table));
                    // The insert stores the server id as collection_id only (it runs before the call
                    // returns); the row takes it as its server id too, so the next sync finds it.
                    taskList.Add(LogNamePairAsync(table.server_collection_id, table.server_collection_id));
                }
            }
        }

        // An error from any step is dropped, so one failure does not stop the others, and the
        // caller gets no sign of it.
        try { await Task.WhenAll(taskList); } catch (Exception) { }
    }

    public void LogStartup()
    {
        // The DDL runs through QueryFirstOrDefault, and IF NOT EXISTS makes repeat calls harmless.
        // The table declares no key or unique constraint, so rows are told apart only by the WHERE
        // clauses used above.
        QueryFirstOrDefault("CREATE TABLE IF NOT EXISTS collection(collection_id TEXT, server_collection_id TEXT, user_name TEXT, collection_name TEXT, order_id INTEGER, status INTEGER, edit_date TEXT, books TEXT);", null);
    }

    /// <summary>
    /// The user's collections in their order; empty when the file is missing or the query fails.
    /// </summary>
    private List<CollectionDBTable> QueryCollectionTable(string user_name)
    {
        // A null from QueryList becomes an empty list, so callers can enumerate the result without
        // a check.
        return QueryList<CollectionDBTable>("SELECT * FROM collection WHERE user_name = @user_name ORDER BY order_id;", new { user_name }) ?? new List<CollectionDBTable>();
    }

    private List<CollectionDBTable> getCollectionTables()
    {
        // The user name comes from GetCurrentUser(), whereas LoadCollectionsAsync reads it from
        // GetUser().
        return QueryCollectionTable(ServiceRegistry.GetHostProvider().GetCurrentUser().UserName);
    }

    private List<CollectionDBTable> getServerCollection(string server_collection_id)
    {
        // There is no user filter, so rows of every user with this server id are returned. The
        // caller checks the result for null as well as for empty.
        return QueryList<CollectionDBTable>("SELECT * FROM collection WHERE server_collection_id = @server_collection_id;", new { server_collection_id });
    }

    private void ExecuteWithParameters(string sql, object parameters)
    {
        // Dapper opens the closed connection for the single statement and closes it again, and
        // disposing it at the end releases it. Exceptions are not caught here, so they end up in
        // the calling Log method's task.
        using var connection = CreateConnection();
        connection.Execute(sql, parameters);
    }
}
