/*
 * Declares the book store the app works against: local book records and their status flags,
 * reading positions, file and download upkeep, and server calls for opening, syncing, password
 * change and company data. The auto-sync, offline mode and bookshelf dirty flags each come as a
 * setter paired with a query.
 */
using valtara.Business.MyBook.Model;
using FluentResults;
using System.Collections.Generic;
using System.Threading.Tasks;

internal interface IBookRepository
{
    void SetSyncOptions(RefreshHandler handler);
    RefreshHandler GetSyncOptions();
    Task SyncBookAsync(int bookId);
    void SetAutoSync(bool enabled);
    bool IsAutoSync();
    void SetOfflineMode(bool enabled);
    bool IsOfflineMode();
    void SetBookshelfDirty(bool dirty);
    bool IsBookshelfDirty();
    void Initialize();
    List<Book> GetBooks();
    /// <summary>
    /// Bulk operations take book ids as a list of strings, whereas SyncBookAsync takes a single int
    /// id.
    /// </summary>
    Task<Result> DeleteBooksAsync(List<string> bookIds);
    Task<Result> MarkBooksUnfinishedAsync(List<string> bookIds);
    Task DeleteDownloadsAsync(List<string> bookIds);
    Task<Result> RemoveBooksAsync(List<string> bookIds);
    /// <summary>
    /// The shorter overload has no reading time or page count; the longer one sends both as ints
    /// along with the page, chapter and position strings.
    /// </summary>
    Task<Result> SetCurrentReadingPageAsync(string bookId, string page, string chapter, string position);
    Task<Result> SetCurrentReadingPageAsync(string bookId, string page, string chapter, string position, int readingTime, int readingPageCount);
    /// <summary>
    /// Two lookups: one by the series id and series issue id pair, the other by the string book id
    /// that most members here use.
    /// </summary>
    Book GetBook(int seriesId, int seriesIssueId);
    Book GetBook(string bookId);
    Task<string> GetBookStructureAsync(string bookId);
    ViewerOptions GetViewerOptions(string bookId, bool fromStart);
    bool CanDeleteBook(Book book);
    bool SaveBook(Book book);
    bool SaveBook(Book book, bool isAlter);
    bool IsExpired(Book book);
    bool IsFileMissing(Book book, string fileType);
    void MarkBookError(Book book, string reason);
    int GetPageCount(Book book);
    string GetBookKey(string bookId);
    string GetResourcePath(string resourceId);
    void ResetBooks(bool dirty);
    Task<Result<valtara.DataAccess.WebService.MyBookAPI.Response.UserOpenBookResponse>> OpenBookAsync(string bookId);
    Task<string> GetPdfTocAsync(string bookId);
    Task<Result<TextPair>> GetDownloadUrlsAsync(string bookId, bool isAlter);
    Task<Result> ChangePasswordAsync(string token, string currentPassword, string newPassword, int isHashPassword);
    Task<Result<bool>> CheckForChangesAsync();
    Task<Result<bool>> SyncLibraryAsync(bool force);
    Task SyncAllAsync();
    Task UpdateCompanyAsync();
}
