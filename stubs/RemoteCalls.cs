// Stands in for RemoteCalls, the missing class of calls that post-process an unpacked book folder after
// download (BookArchiveHandler) and tell whether it carries its original fonts (EpubReaderViewModel).
// Its bodies are not part of the source: each call does nothing, and CheckAsync reports no original font.
using System.Threading.Tasks;

internal static class RemoteCalls
{
    public static Task SendAsync(string folder, string bookId) => Task.CompletedTask;

    public static Task SendInternalAsync(string folder, string bookId) => Task.CompletedTask;

    public static Task NotifyAsync(string folder) => Task.CompletedTask;

    public static Task<bool> CheckAsync(string folder) => Task.FromResult(false);
}
