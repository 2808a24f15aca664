using System.Threading.Tasks;
using FluentResults;
using valtara.Business.MyBook.Model;

/// <summary>
/// A book's cover file: whether it is there, where it is, fetching it and letting go of it
/// (BookDownloader).
/// </summary>
internal interface BookPathResolver
{
    bool HasBook(Book book);

    string GetBookText(Book book);

    Task<Result<string>> DownloadAsync(Book book);

    void ProcessBook(Book book);

    // The cover worker's names for the same operations.
    bool CoverExists(Book book) => HasBook(book);

    string GetCoverPath(Book book) => GetBookText(book);

    Task<Result<string>> DownloadCoverAsync(Book book) => DownloadAsync(book);
}
