/*
 * Stores and reads book rows in a local SQLite database, keyed by a combined primary key, and
 * bundles a few helpers: a key-derivation wrapper with a fallback, two web-service callers, and
 * directory size and cleanup utilities. Most repository methods open their own connection, run one
 * or more Dapper queries whose SQL comes from CallerCheck.anw, and turn SQLite errors into null,
 * empty or default results instead of throwing. SaveBooks relies on GetExistingKeys, which in turn
 * may use GetBookById, to split rows into updates and inserts. DeleteBooks also looks rows up one
 * at a time through GetBookById before deleting them in one batch.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;

using Dapper;

using Dapper.Contrib.Extensions;

using valtara.DataAccess.Database.MyBookDB;

/// <summary>
/// Repository over book rows; UpdateAll, InsertAll, ExecuteCommand, QueryFirstOrDefault and
/// CreateConnection come from the LocalDatabase base.
/// </summary>
internal sealed class BookRepository : LocalDatabase
{
    private IAsyncOperations asyncOperations = ServiceRegistry.GetHostProvider();

    public BookRepository()
    {
    }

    /// <summary>
    /// Loads one row by its key through Dapper.Contrib's Get; returns null both when no row matches
    /// and when a SQLiteException is swallowed, so callers cannot tell the two apart.
    /// </summary>
    public MyBookDBTable GetBookById(string key)
    {
        MyBookDBTable  book=  null;
        using (SQLiteConnection connection = CreateConnection())
        {
            try
            {
                connection.Open();
                book = connection.Get<MyBookDBTable>(key);
            }
            catch (SQLiteException)
            {
            }
            finally
            {
                connection.Close();
            }
        }
        return book;
    }

    public void ClearAllEntries()
    {
        // Runs two separate commands in sequence, each as its own ExecuteCommand call.
        string sql = string.Format(CallerCheck.anw(1061150957));
        ExecuteCommand(sql);
        sql = string.Format(CallerCheck.anw(1061150773));
        ExecuteCommand(sql);
    }

    /// <summary>
    /// A null or empty user name falls through to wiping every entry rather than matching nothing.
    /// </summary>
    public void ClearByKey(string userName)
    {
        if (string.IsNullOrEmpty(userName))
        {
            ClearAllEntries();
        } else
        {
            QueryFirstOrDefault(CallerCheck.anw(1061150791), (object)new
            {
                user_name = userName
            });
        }
    }

    /// <summary>
    /// Maps each book_id to its pair of key columns for one user; an empty name returns an empty
    /// dictionary without touching the database.
    /// </summary>
    public Dictionary<string, KeyValuePair<string, string>> GetEncryptionKeys(string userName) {
        Dictionary<string, KeyValuePair<string, string>> keys = new Dictionary<string, KeyValuePair<string, string>>();
        if (string.IsNullOrEmpty(userName))
            return keys;
        using (SQLiteConnection connection = CreateConnection()) {
            try {
                connection.Open();
                // If a SQLiteException occurs partway through the loop, the entries gathered so
                // far are still returned.
                foreach (MyBookDBTable book in connection.Query<MyBookDBTable>(CallerCheck.anw(1061152698), new {
                    user_name = userName
                })) {
                    // Rows with a null book_id are skipped, and a repeated book_id keeps the value
                    // from the last row read.
                    if (book.book_id != null)
                        keys[book.book_id] = new KeyValuePair<string, string>(book.enc_optkey, book.alter_enc_optkey);
                }
            } catch (SQLiteException) {
            } finally {
                connection.Close();
            }
        }
        return keys;
    }

    public void SaveBook(MyBookDBTable book)
    {
        SaveBooks(new List<MyBookDBTable>
        {
            book
        });
    }

    /// <summary>
    /// Null or empty input is a no-op; otherwise rows whose key already exists are updated and the
    /// rest inserted, updates first.
    /// </summary>
    public void SaveBooks(List<MyBookDBTable> books)
    {
        if (books == null || books.Count == 0)
        {
            return;
        }
        List<MyBookDBTable> list = new List<MyBookDBTable>();
        List<MyBookDBTable> list2 = new List<MyBookDBTable>();
        // One lookup for the whole batch, so membership is decided against the state before any
        // write in this call.
        HashSet<string> existingKeys = GetExistingKeys(books);
        foreach (MyBookDBTable item in books)
        {
            // Two new items sharing the same key both land in the insert list, since the key set
            // is not updated while partitioning.
            if (existingKeys.Contains(item.combined_primary_key))
            {
                list.Add(item);
            }
            else
            {
                list2.Add(item);
            }
        }
        if (list.Count > 0)
        {
            UpdateAll(list);
        }
        if (list2.Count > 0)
        {
            InsertAll(list2);
        }
    }

    /// <summary>
    /// Returns the subset of the batch's combined keys already in the database, choosing the
    /// cheapest lookup for the batch size.
    /// </summary>
    private HashSet<string> GetExistingKeys(List<MyBookDBTable> books)
    {
        HashSet<string> existingKeys = new HashSet<string>();
        // A single item needs just one keyed lookup, so the per-user query is skipped.
        if (books.Count == 1)
        {
            if (GetBookById(books[0].combined_primary_key) != null)
            {
                existingKeys.Add(books[0].combined_primary_key);
            }
            return existingKeys;
        }
        // Distinct user names let one query per user fetch every stored key; items with a null
        // user_name add no name, so their keys are found only if another user's query returns
        // them.
        HashSet<string> userNames = new HashSet<string>();
        foreach (MyBookDBTable item in books)
        {
            if (item.user_name != null)
            {
                userNames.Add(item.user_name);
            }
        }
        using (SQLiteConnection connection = CreateConnection())
        {
            try
            {
                connection.Open();
                foreach (string name in userNames)
                {
                    // Keys returned here may include rows outside the batch, which is harmless
                    // because the set is only probed with batch keys.
                    foreach (string key in connection.Query<string>(CallerCheck.anw(1061152164), new
                    {
                        user_name = name
                    }))
                    {
                        existingKeys.Add(key);
                    }
                }
            }
            catch (SQLiteException)
            {
                // Partial results from the failed query are discarded and each book is looked up
                // individually, opening one extra connection per item.
                existingKeys.Clear();
                foreach (MyBookDBTable item in books)
                {
                    if (GetBookById(item.combined_primary_key) != null)
                    {
                        existingKeys.Add(item.combined_primary_key);
                    }
                }
            }
            finally
            {
                connection.Close();
            }
        }
        return existingKeys;
    }

    /// <summary>
    /// Rebuilds each row key as userName, a separator string and the book id, loads the rows that
    /// exist, then deletes them together.
    /// </summary>
    public void DeleteBooks(string userName, List<string> bookIds)
    {
        List<MyBookDBTable> list = new List<MyBookDBTable>();
        foreach (string item in bookIds)
        {
            // Ids with no matching row are silently skipped.
            MyBookDBTable book = GetBookById(userName + CallerCheck.anw(1061128087) + item);
            if (book != null)
            {
                list.Add(book);
            }
        }
        if (list.Count <= 0)
        {
            return;
        }
        using (SQLiteConnection connection = CreateConnection())
        {
            try
            {
                connection.Open();
                // The async delete is blocked on synchronously, so the connection is still open
                // while it runs.
                connection.DeleteAsync(list).GetAwaiter().GetResult();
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

    public void ClearCache()
    {
        QueryFirstOrDefault(CallerCheck.anw(1061152232), null);
    }

    /// <summary>
    /// Reads HIGHLIGHT_COUNT into the first tuple element and MARKER_COUNT into the second; any
    /// exception leaves whatever was assigned so far, zero by default.
    /// </summary>
    public (int unsyncedBooks, int unsyncedHighlightsAndMarkers) GetBookCounts(string key) {
        int first = 0;
        int second = 0;
        using (SQLiteConnection connection = CreateConnection()) {
            try {
                connection.Open();
                var row = connection.QueryFirstOrDefault(CallerCheck.anw(1061157316), new {
                    combined_primary_key = key
                });
                if (row != null) {
                    // SQLite integers come back boxed as Int64, so the dynamic value is unboxed to
                    // long before narrowing to int.
                    first = (int)(long)row.HIGHLIGHT_COUNT;
                    second = (int)(long)row.MARKER_COUNT;
                }
            } catch (System.Exception) {
            } finally {
                connection.Close();
            }
        }
        return (unsyncedBooks: first, unsyncedHighlightsAndMarkers: second);
    }

    /// <summary>
    /// True only when the update touched at least one row; zero matches or any exception give
    /// false.
    /// </summary>
    public bool UpdateCounts(string key, int highlightCount, int markerCount)
    {
        using (SQLiteConnection connection = CreateConnection())
        {
            try
            {
                connection.Open();
                return connection.Execute(CallerCheck.anw(1061157159), new
                {
                    highlight_count = highlightCount,
                    marker_count = markerCount,
                    combined_primary_key = key
                }) > 0;
            }
            catch (System.Exception)
            {
                return false;
            }
            finally
            {
                connection.Close();
            }
        }
    }
}
/// <summary>
/// Pairs a label with a list of items; Items is not initialized here and stays null until set.
/// </summary>
public sealed class NamedItemList
{
    public List<BookItem> Items;

    public string Label = string.Empty;

    public NamedItemList(string label)
    {
        Label = label;
    }
}
/// <summary>
/// Derives bytes with Rfc2898DeriveBytes and switches to PasswordKeyDeriver when that construction
/// or call throws.
/// </summary>
internal sealed class FallbackDeriveBytes : System.Security.Cryptography.DeriveBytes
{
    /// <summary>
    /// Static, so one failure switches every instance, including later ones, to the fallback for
    /// the rest of the process; volatile makes the flag's writes visible across threads.
    /// </summary>
    private static volatile bool useFallback;

    private System.Security.Cryptography.DeriveBytes inner;

    private readonly byte[] password;

    private readonly byte[] salt;

    private readonly int iterations;

    public FallbackDeriveBytes(byte[] password, byte[] salt, int iterations)
    {
        this.password = password;
        this.salt = salt;
        this.iterations = iterations;
        // Once the flag is set, the Rfc2898 attempt is skipped entirely and the fallback is built
        // directly.
        if (!useFallback)
        {
            try
            {
                inner = new System.Security.Cryptography.Rfc2898DeriveBytes(password, salt, iterations);
            }
            catch
            {
                useFallback = true;
            }
        }
        // Covers both the skipped attempt and a constructor that threw, since inner stays null in
        // either case.
        if (inner == null)
        {
            inner = new PasswordKeyDeriver(password, salt, iterations);
        }
    }

    /// <summary>
    /// Asks the current deriver first; if it throws, or the fallback flag is already set, a new
    /// PasswordKeyDeriver is built from the stored password, salt and iterations and answers the
    /// request.
    /// </summary>
    public override byte[] GetBytes(int count)
    {
        byte[] array = null;
        if (!useFallback)
        {
            try
            {
                array = inner.GetBytes(count);
            }
            catch
            {
                useFallback = true;
            }
        }
        // With the flag set, this branch runs on every call, so each call gets a freshly
        // constructed fallback deriver.
        if (array == null)
        {
            inner = new PasswordKeyDeriver(password, salt, iterations);
            array = inner.GetBytes(count);
        }
        return array;
    }

    /// <summary>
    /// Resetting is not supported and always throws.
    /// </summary>
    public override void Reset()
    {
        throw new System.NotSupportedException();
    }
}
/// <summary>
/// Text values resolved once through CallerCheck.anw when the class is first used.
/// </summary>
public static class ConfigTexts
{
    public static string ConfigText01 = CallerCheck.anw(1061139264);

    public static string ConfigText02 = CallerCheck.anw(1061140732);

    public static string ConfigText03 = CallerCheck.anw(1061140485);

    public static string ConfigText04 = CallerCheck.anw(1061142405);

    public static string ConfigText05 = CallerCheck.anw(1061140587);

    public static string ConfigText06 = CallerCheck.anw(1061140607);

    public static string ConfigText07 = CallerCheck.anw(1061140526);

    public static string ConfigText08 = CallerCheck.anw(1061140575);

    public static string ConfigText09 = CallerCheck.anw(1061140715);

    public static string ConfigText10 = CallerCheck.anw(1061142451);

    public static string ConfigText11 = CallerCheck.anw(1061140528);

    public static string ConfigText12 = CallerCheck.anw(1061143529);

    public static string ConfigText13 = CallerCheck.anw(1061143310);
}
/// <summary>
/// Wraps the archive-move call in a FluentResults result instead of exposing the raw response.
/// </summary>
internal sealed class MoveBookService
{
    private readonly IMyBookService myBookService = ServiceLocator.GetConfigApi();

    public MoveBookService()
    {
    }

    public async System.Threading.Tasks.Task<FluentResults.Result> MoveBookFromCloudToArchiveAsync(valtara.DataAccess.WebService.MyBookAPI.Request.UserMoveBookFromMyCloudToArchiveRequest request)
    {
        try
        {
            var response = await myBookService.MoveBookToArchive(request);
            if (response.Status.success)
            {
                return FluentResults.Result.Ok();
            }
            // A response with success false becomes a failure carrying the server's status code
            // and message.
            return FluentResults.Result.Fail((FluentResults.Error)new valtara.Business.Failure(response.Status.code, response.Status.message));
        }
        catch (Newtonsoft.Json.JsonException)
        {
            // Only JSON parsing errors are mapped here, tagged with this class's name; other
            // exceptions propagate to the caller.
            return FluentResults.Result.Fail((FluentResults.Error)new UnexpectedResponseFailure(GetType().Name));
        }
    }
}
/// <summary>
/// Web-service client that fetches notification status with one GET request through the base class.
/// </summary>
internal sealed class NotificationStatusService : WebServiceClient, INotificationService
{
    public NotificationStatusService(string baseUrl)
        : base(baseUrl)
    {
    }

    public async System.Threading.Tasks.Task<valtara.DataAccess.WebService.ServerResponse<valtara.DataAccess.WebService.NotificationAPI.Response.UserGetNotificationStatusResponse>> GetNotificationStatus(valtara.DataAccess.WebService.NotificationAPI.Request.UserGetNotificationStatusRequest request)
    {
        return await SendGetRequest<valtara.DataAccess.WebService.NotificationAPI.Response.UserGetNotificationStatusResponse>(CallerCheck.anw(1061158344), request);
    }
}
public sealed class FileSizeHelper
{
    public FileSizeHelper()
    {
    }

    /// <summary>
    /// Divides by 1024 until the value drops below 1024 or the last of the five units is reached;
    /// for example 1,572,864 becomes 1536 and then 1.5, using the third unit.
    /// </summary>
    public static string FormatSize(long bytes)
    {
        string[] array = new string[5]
        {
            CallerCheck.anw(1061118986),
            CallerCheck.anw(1061119026),
            CallerCheck.anw(1061119033),
            CallerCheck.anw(1061119008),
            CallerCheck.anw(1061119063)
        };
        double num = bytes;
        int num2 = 0;
        // The index cap keeps very large inputs on the last unit instead of running past the
        // array.
        while (num >= 1024.0 && num2 < array.Length - 1)
        {
            num /= 1024.0;
            num2++;
        }
        // The scaled value and unit are formatted together, so the fractional part survives.
        return string.Format(CallerCheck.anw(1061119070), num, array[num2]);
    }

    /// <summary>
    /// Sums file lengths under a directory on a thread-pool thread; a missing directory, or a
    /// failure while listing files, yields 0.
    /// </summary>
    public static async System.Threading.Tasks.Task<long> GetDirectorySizeAsync(string path)
    {
        if (!System.IO.Directory.Exists(path))
        {
            return 0L;
        }
        try
        {
            return await System.Threading.Tasks.Task.Run(delegate
            {
                long num = 0L;
                string[] files = System.IO.Directory.GetFiles(path, CallerCheck.anw(1061128365), System.IO.SearchOption.AllDirectories);
                foreach (string file in files)
                {
                    // A file that vanishes or cannot be read is skipped, so the total may
                    // undercount without failing.
                    try
                    {
                        System.IO.FileInfo fileInfo = new System.IO.FileInfo(file);
                        num += fileInfo.Length;
                    }
                    catch (System.Exception)
                    {
                    }
                }
                return num;
            });
        }
        catch (System.UnauthorizedAccessException)
        {
            return 0L;
        }
        catch (System.Exception)
        {
            return 0L;
        }
    }

    /// <summary>
    /// Measures all paths concurrently, adds the byte totals, and formats the sum once.
    /// </summary>
    public static async System.Threading.Tasks.Task<string> GetTotalSizeAsync(string[] paths)
    {
        return FormatSize((await System.Threading.Tasks.Task.WhenAll(paths.Select((string path) => GetDirectorySizeAsync(path)))).Sum());
    }

    /// <summary>
    /// Empties a directory but keeps the directory itself; false means it was missing or could not
    /// be listed, not that every delete succeeded.
    /// </summary>
    public static bool ClearDirectory(string path)  {
        if (!System.IO.Directory.Exists(path))
            return false;
        try  {
            foreach (string file in System.IO.Directory.GetFiles(path, CallerCheck.anw(1061132089), System.IO.SearchOption.AllDirectories)) {
                try {
                    System.IO.File.Delete(file);
                } catch (System.Exception) {
                }
            }
            // Files go first so that directories are mostly empty when they are removed; a nested
            // directory already removed with its parent makes its own Delete throw, which is
            // swallowed.
            foreach (string directory in System.IO.Directory.GetDirectories(path, CallerCheck.anw(1061126718), System.IO.SearchOption.AllDirectories)) {
                try {
                    System.IO.Directory.Delete(directory, recursive: true);
                } catch (System.Exception) {
                }
            }
            // Reached even if individual deletions failed.
            return true;
        } catch (System.Exception) {
            return false;
        }
    }
}
