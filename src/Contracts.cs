using System;
using System.Security.Cryptography;
using System.Threading.Tasks;
using valtara.Business.Consent.Model;
using App.Views;

internal interface IResultHolder
{
    IResultValue GetState();
}

internal interface IStateActions
{
    void Reset();
    void Start();
    void Stop();
    void Pause();
}

internal interface IConsentView
{
    ConsentModel ConsentModel { get; set; }

    /// <summary>
    /// One overload applies the consent with the given id, and the other applies the current
    /// ConsentModel.
    /// </summary>
    void ApplyConsent(int consentId);
    void ApplyConsent();
}

internal interface ITextHandler
{
    void ClearText();
    string FormatText(string text);
    string TrimText(string text);
    void ResetText();
    void FlushText();
}

internal interface IStringSink
{
    void WriteLine(string line);
}

internal interface ICryptoOperations
{
    int GetInputBlockSize();
    int NextIndex();
    /// <summary>
    /// Follows the offset and count convention for buffers: it reads count bytes from input
    /// starting at inputOffset and writes into output starting at outputOffset, with the random
    /// source passed in by the caller.
    /// </summary>
    int ProcessBlock(byte[] input, int inputOffset, int count, byte[] output, int outputOffset, RandomNumberGenerator random);
}

internal interface IAsyncOperations
{
    Task SetFontSizeAsync(int size);
    Task SetLineSpacingAsync(int spacing);
    Task SetMarginAsync(int margin);
    Task SetNightModeAsync(bool enabled);
    Task SetBrightnessAsync(int brightness);
    Task SetZoomAsync(int zoom);
    Task SetVolumeAsync(int volume);
    Task SetFontNameAsync(string fontName);
    Task SetThemeNameAsync(string themeName);
    /// <summary>
    /// Has int and string overloads, so a call with a literal picks its overload by argument type.
    /// </summary>
    Task SetCustomValueAsync(int value);
    Task SetPageIndexAsync(int pageIndex);
    Task SetAutoScrollAsync(bool enabled);
    Task SetFitModeAsync(FitMode fitMode);
    Task SetPageSpacingAsync(int spacing);
    Task SetLanguageAsync(string language);
    Task SetCoverImageAsync(string coverImage);
    Task SetLastPageAsync(int page);
    Task SetCustomValueAsync(string value);
    Task SetAuthorAsync(string author);
    Task SetRotationAsync(int rotation);
    /// <summary>
    /// Takes both ends of the range in one call, so they are set together.
    /// </summary>
    Task SetPageRangeAsync(int startPage, int endPage);
    Task SetTitleAsync(string title);
    Task SetFullScreenAsync(bool enabled);
    Task<FluentResults.Result> SaveBookmarkAsync(string bookId, string page, string title, string createdAt);
    /// <summary>
    /// Every field is passed positionally, and many adjacent parameters are strings, so argument
    /// order must match exactly.
    /// </summary>
    Task<FluentResults.Result> SaveBookDetailsAsync(string bookId, string title, string author, string publisher, int pageCount, string coverUrl, string category, string language, string isbn, string format, string fileName, string filePath, string version, string description, int status, string updatedAt);
    Task<FluentResults.Result> SaveNoteAsync(string bookId, string noteId, string text, string createdAt, int page, string color);
    /// <summary>
    /// startOffset and endOffset are not next to each other in this signature; check positions
    /// carefully when calling.
    /// </summary>
    Task<FluentResults.Result> SaveHighlightAsync(string bookId, string highlightId, string text, string note, string color, int page, string startPosition, string endPosition, int startOffset, string chapter, string createdAt, int endOffset, string updatedAt, string style, int status);
    Task<FluentResults.Result> SaveSettingsAsync(string userId, string fontName, string fontSize, string theme, string lineSpacing, string margin, string fitMode, string readMode, string language, bool syncEnabled);
    Task SetSyncEnabledAsync(bool enabled);
    Task SetFlagsAsync(bool first, bool second, bool third);
    /// <summary>
    /// Callers can check this before sending settings.
    /// </summary>
    bool IsReady();
    Task SetSourceAsync(string source);
    Task<FluentResults.Result> SetOptionAsync(string key, string value);
}

public delegate void MessageHandler(string message);

public delegate void ErrorHandler(string message);

public delegate void TextCallback(string text);

public delegate void RefreshHandler();

internal interface IEventSubscriber
{
    void AddChanged(EventHandler handler);
    void RemoveChanged(EventHandler handler);
    Task NotifyAsync(bool force);
}

internal interface IEventSource
{
    void AddProgressHandler(EventHandler<ValueChangedEventArgs> handler);
    void RemoveProgressHandler(EventHandler<ValueChangedEventArgs> handler);
    void SetEnabled(bool enabled);
    /// <summary>
    /// BeginUpdate and EndUpdate are meant to be called as a pair around a batch of changes.
    /// </summary>
    void BeginUpdate();
    void EndUpdate();
    void Refresh();
    void SetStatus(string status);
}

internal struct PageOffset
{
    public int OffsetX;
    public int OffsetY;
}

internal interface IByteStream : IDisposable
{
    /// <summary>
    /// ExchangeByte takes the value by ref, so the caller's variable can be changed by the call.
    /// </summary>
    void ReadByte(int index, out byte value);
    void ExchangeByte(int index, ref byte value);
    int GetLength();
    void Clear();
}

internal interface IRefreshable
{
    void Refresh();
}

internal interface IResultValue
{
    bool IsValid();
    object GetValue();
    /// <summary>
    /// Release lets the holder free the value once it is no longer needed.
    /// </summary>
    void Release();
}

internal interface IPageCounter
{
    Task<int> CountPagesAsync();
}
