using valtara.Business.MyBook.Model;
using FluentResults;
using System.Collections.Generic;
using System.Threading.Tasks;

/// <summary>
/// Book storage and account operations. Fallible calls return FluentResults Results instead of
/// throwing.
/// </summary>
internal interface IBookRepository
{
    void SetSyncOptions(RefreshHandler handler);
    Task SyncBookAsync(int bookId);
    void SetAutoSync(bool enabled);
    void SetOfflineMode(bool enabled);
    /// <summary>
    /// Book ids are passed as strings here, while GetBook and SyncBookAsync take ints.
    /// </summary>
    Task<Result> DeleteBooksAsync(List<string> bookIds);
    Task<Result> RemoveBooksAsync(List<string> bookIds);
    Task<Result> LoginAsync(string deviceId, string deviceName, string username, string password);
    Task<Result> CreateUserAsync(string username, string password, string email, string displayName, int gender, int newsLetter);
    Book GetBook(int bookId, int userId);
    Task<string> GetTokenAsync(string token);
    bool IsBookDownloaded(Book book);
    bool CanDeleteBook(Book book);
    /// <summary>
    /// The overwrite flag decides whether an existing entry is replaced. The bool result reports
    /// whether the save succeeded.
    /// </summary>
    bool SaveBook(Book book, bool overwrite);
    Task<Result> ChangePasswordAsync(string token, string currentPassword, string newPassword, int isHashPassword);
}
