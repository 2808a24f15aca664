using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using FluentResults;
using valtara.Business;
using valtara.Business.Bundle.Model;
using valtara.Business.MyBook.Model;
using valtara.Business.MyBook.Usecase;
using valtara.Business.MyCollection.Model;
using valtara.DataAccess.Database.MyBookDB;
using valtara.DataAccess.WebService;
using valtara.DataAccess.WebService.MyBookAPI.Request;
using valtara.DataAccess.WebService.MyBookAPI.Response;
using valtara.DataAccess.WebService.UserAPI.Request;

/// <summary>
/// The signed-in user's books: the shelf kept in the book table and synced with the server, reading
/// positions, finished marks, download addresses and keys, book structure and table of contents.
/// </summary>
internal sealed class BookService : IBookRepository
{
    private readonly IMyBookService myBookService = ServiceLocator.GetConfigApi();

    private readonly BookRepository bookRepository = new BookRepository();

    private List<Book> books = new List<Book>();

    private RefreshHandler syncOptions;

    private bool autoSync = true;

    private bool offlineMode;

    private bool bookshelfDirty;

    private static IAsyncOperations Operations
    {
        get { return ServiceRegistry.GetHostProvider(); }
    }

    private static string UserName
    {
        get { return Operations.GetCurrentUser().UserName; }
    }

    private static string Token
    {
        get { return Operations.GetAccessToken(); }
    }

    private static Result ToResult<T>(ServerResponse<T> response)
    {
        if (response?.Status == null)
        {
            return Result.Fail(new DefaultFailure());
        }
        return response.Status.success ? Result.Ok() : Result.Fail(new Failure(response.Status.code, response.Status.message, response.Status.description));
    }

    public void SetSyncOptions(RefreshHandler handler) { syncOptions = handler; }
    public RefreshHandler GetSyncOptions() { return syncOptions; }
    public void SetAutoSync(bool enabled) { autoSync = enabled; }
    public bool IsAutoSync() { return autoSync; }
    public void SetOfflineMode(bool enabled) { offlineMode = enabled; }
    public bool IsOfflineMode() { return offlineMode; }
    public void SetBookshelfDirty(bool dirty) { bookshelfDirty = dirty; }
    public bool IsBookshelfDirty() { return bookshelfDirty; }

    public List<Book> GetBooks()
    {
        return books;
    }

    /// <summary>
    /// Loads the signed-in user's books from the book table.
    /// </summary>
    public void Initialize()
    {
        string userName = UserName;
        using (System.Data.SQLite.SQLiteConnection connection = bookRepository.CreateConnection())
        {
            try
            {
                books = Dapper.Contrib.Extensions.SqlMapperExtensions.GetAll<MyBookDBTable>(connection)
                    .Where(row => row.user_name == userName)
                    .Select(row => new Book(row))
                    .ToList();
            }
            catch (System.Data.SQLite.SQLiteException)
            {
                books = new List<Book>();
            }
        }
    }

    public Task SyncBookAsync(int bookId)
    {
        Initialize();
        return Task.CompletedTask;
    }

    public Book GetBook(string bookId)
    {
        return books.FirstOrDefault(book => book.BookID == bookId);
    }

    public Book GetBook(int seriesId, int seriesIssueId)
    {
        return books.FirstOrDefault(book => book.SeriesID == seriesId && book.SeriesIssueID == seriesIssueId);
    }

    /// <summary>
    /// What the EPUB reader opens the book with: its id, the date of the locally saved position and
    /// whether it opens at the start.
    /// </summary>
    public ViewerOptions GetViewerOptions(string bookId, bool fromStart)
    {
        return new ViewerOptions { PageIndex = bookId, Title = GetBook(bookId)?.BookName, Edition = GetBook(bookId)?.LastOpenDate, IsEnabled = fromStart };
    }

    public bool SaveBook(Book book)
    {
        if (book == null || string.IsNullOrEmpty(UserName))
        {
            return false;
        }
        bookRepository.SaveBook(new MyBookDBTable(UserName, book));
        return true;
    }

    /// <summary>
    /// Saves a downloaded book with the file it was downloaded in (the alternate file or not).
    /// </summary>
    public bool SaveBook(Book book, bool isAlter)
    {
        book.isUseAlter = isAlter ? 1 : 0;
        return SaveBook(book);
    }

    public bool CanDeleteBook(Book book)
    {
        return book != null && ReadingProgress.IsBookDownloaded(book);
    }

    public bool IsExpired(Book book)
    {
        return book != null && DateTime.TryParse(book.ValidThroughDate, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime validThrough) && validThrough < DateTime.Now;
    }

    public bool IsFileMissing(Book book, string fileType)
    {
        return !ReadingProgress.IsBookPackCompleteFor(book, fileType);
    }

    public void MarkBookError(Book book, string reason)
    {
        DebugLog.Log(book?.BookID + " " + reason);
        // The broken copy goes, so the shelf shows the book as not downloaded and it downloads again.
        if (book != null)
        {
            DeleteDownloadsAsync(new List<string> { book.BookID }).Wait();
        }
    }

    public int GetPageCount(Book book)
    {
        return book.isUseAlter == 1 ? book.AlterPageCount : book.PageCount;
    }

    public string GetBookKey(string bookId)
    {
        return GetBook(bookId)?.EncOptkey;
    }

    public string GetResourcePath(string resourceId)
    {
        return AppPaths.GetEncodedDatabasePath() + CallerCheck.anw(1061127968) + UserName + CallerCheck.anw(1061127968) + resourceId;
    }

    public void ResetBooks(bool dirty)
    {
        books.Clear();
        bookRepository.ClearByKey(UserName);
        SetBookshelfDirty(dirty);
    }

    public Task<Result> DeleteBooksAsync(List<string> bookIds)
    {
        return SendBookListAsync(StringResources.Api_Request_MarkBooksFinishedController, bookIds, book => book.IsFinished = 1);
    }

    public Task<Result> MarkBooksUnfinishedAsync(List<string> bookIds)
    {
        return SendBookListAsync(StringResources.Api_Request_MarkBooksUnfinishedController, bookIds, book => book.IsFinished = 0);
    }

    /// <summary>
    /// Deletes the downloaded files of the books (their folders under the user's book folder), so
    /// the shelf shows them as not downloaded and a new download starts clean.
    /// </summary>
    public Task DeleteDownloadsAsync(List<string> bookIds)
    {
        string folder = GetResourcePath(string.Empty);
        return Task.Run(() =>
        {
            foreach (string bookId in bookIds.Where(id => System.IO.Directory.Exists(folder + id)))
            {
                System.IO.Directory.Delete(folder + bookId, true);
            }
        });
    }

    public async Task<Result> RemoveBooksAsync(List<string> bookIds)
    {
        Result result = ToResult(await myBookService.RemoveBooks(StringResources.Api_Request_DeleteFromMyBookController, bookIds.ToArray()));
        if (result.IsSuccess)
        {
            bookRepository.DeleteBooks(UserName, bookIds);
            books.RemoveAll(book => bookIds.Contains(book.BookID));
        }
        return result;
    }

    private async Task<Result> SendBookListAsync(string controller, List<string> bookIds, Action<Book> change)
    {
        Result result = ToResult(controller == StringResources.Api_Request_MarkBooksFinishedController
            ? await myBookService.ArchiveBooks(controller, bookIds.ToArray())
            : await myBookService.ClearBooks(controller, bookIds.ToArray()));
        if (result.IsSuccess)
        {
            foreach (Book book in books.Where(book => bookIds.Contains(book.BookID)))
            {
                change(book);
                SaveBook(book);
            }
        }
        return result;
    }

    public async Task<Result> SetCurrentReadingPageAsync(string bookId, string page, string chapter, string position)
    {
        return await new ReadingProgressService().SetCurrentReadingPageAsync(new UserSetCurrentReadingPageRequest(Token, bookId, page, chapter, position));
    }

    public async Task<Result> SetCurrentReadingPageAsync(string bookId, string page, string chapter, string position, int readingTime, int readingPageCount)
    {
        return await new ReadingProgressService().SetCurrentReadingPageAsync(new UserSetCurrentReadingPageRequest(Token, bookId, page, chapter, position, readingTime.ToString(), readingPageCount.ToString(), null));
    }

    public async Task<Result<UserOpenBookResponse>> OpenBookAsync(string bookId)
    {
        ServerResponse<UserOpenBookResponse> response = await myBookService.OpenBook(new UserOpenBookRequest(Token, int.Parse(bookId)));
        Result result = ToResult(response);
        return result.IsSuccess ? Result.Ok(response.Data) : result;
    }

    public Task<string> GetBookStructureAsync(string bookId)
    {
        return myBookService.DownloadBookStructure(new BookStructDownloadAlriniaRequest(bookId, Token));
    }

    public async Task<string> GetPdfTocAsync(string bookId)
    {
        Result<UserGetBookTocResponse> result = await new BookTocService().GetBookTocAsync(UserName, bookId);
        return result.IsSuccess ? result.Value?.toc : null;
    }

    /// <summary>
    /// Starts a download: keeps the book's keys and page data from the reply and returns the main
    /// and the spare address of the chosen file.
    /// </summary>
    public async Task<Result<TextPair>> GetDownloadUrlsAsync(string bookId, bool isAlter)
    {
        Result<BookDownloadStartResponse> result = await new BookDownloadService().StartBookDownload(new BookDownloadStartRequest(Token, int.Parse(bookId)));
        if (result.IsFailed)
        {
            return result.ToResult();
        }
        BookDownloadStartResponse response = result.Value;
        Book book = GetBook(bookId);
        if (book != null)
        {
            book.EncOptkey = response.opt_key;
            book.AlterEncOptkey = response.alter_opt_key;
            book.PageCount = response.page_count ?? book.PageCount;
            book.AlterPageCount = response.alter_page_count ?? book.AlterPageCount;
            SaveBook(book);
        }
        TextPair urls = new TextPair();
        urls.SetFirstValue(isAlter ? response.alter_book_path : response.book_path);
        urls.SetSecondValue(isAlter ? response.alter_book_path_spare : response.book_path_spare);
        return Result.Ok(urls);
    }

    public async Task<Result> ChangePasswordAsync(string token, string currentPassword, string newPassword, int isHashPassword)
    {
        return (await new PasswordService().ChangePasswordAsync(new ChangePasswordRequest(token, currentPassword, newPassword, newPassword, isHashPassword, null))).ToResult();
    }

    public Task<Result<bool>> CheckForChangesAsync()
    {
        return SyncLibraryAsync(false);
    }

    public async Task SyncAllAsync()
    {
        Initialize();
        await SyncLibraryAsync(false);
    }

    /// <summary>
    /// After sign-in: loads the stored shelf, then syncs it with the server.
    /// </summary>
    public async Task UpdateCompanyAsync()
    {
        Initialize();
        await SyncLibraryAsync(false);
    }

    /// <summary>
    /// Syncs my books and collections in one batch from the versions the user last had (from the
    /// start when forced), stores the changes and tells whether any book changed.
    /// </summary>
    public async Task<Result<bool>> SyncLibraryAsync(bool force)
    {
        valtara.Business.User.Model.UserModel user = Operations.GetCurrentUser();
        SyncMyBooks.Result sync = await new SyncMyBooks().RunAsync(Token, force ? 0 : user.MyBookVersion, force ? 0 : user.MyCollectionVersion);
        if (!sync.Status.success)
        {
            return Result.Fail(new Failure(sync.Status.code, sync.Status.message, sync.Status.description));
        }
        bool changed = sync.Books.Count > 0 || sync.DeletedBookIds.Count > 0;
        foreach (Book book in sync.Books)
        {
            int index = books.FindIndex(item => item.BookID == book.BookID);
            if (index >= 0)
            {
                books[index] = book;
            }
            else
            {
                books.Add(book);
            }
        }
        if (sync.Books.Count > 0)
        {
            bookRepository.SaveBooks(sync.Books.Select(book => new MyBookDBTable(user.UserName, book)).ToList());
        }
        if (sync.DeletedBookIds.Count > 0)
        {
            bookRepository.DeleteBooks(user.UserName, sync.DeletedBookIds);
            books.RemoveAll(book => sync.DeletedBookIds.Contains(book.BookID));
        }
        if (sync.Collections != null)
        {
            await ServiceRegistry.GetNetworkClient().SaveModelAsync(sync.Collections);
            user.MyCollectionVersion = sync.Collections.Version;
        }
        user.MyBookVersion = sync.BookVersion;
        if (!string.IsNullOrEmpty(user.UserName))
        {
            new valtara.DataAccess.Database.UserDB.UserDBRepository().SaveUser(new valtara.DataAccess.Database.UserDB.UserDBTable(user));
        }
        if (changed)
        {
            SetBookshelfDirty(true);
            syncOptions?.Invoke();
        }
        return Result.Ok(changed);
    }
}
