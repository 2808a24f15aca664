/*
 * Declares internal contracts and public delegates used across the app. The interfaces cover
 * result values, start/stop control, consent, text handling, block crypto, user settings and
 * session operations, event subscription, download progress, byte streams and page counting. Only
 * signatures live here, except two default members that forward to other members of the same
 * interface. Some contracts refer to each other: IResultHolder hands out an IResultValue, and
 * IEventSource reports its status with the ReadingState enum.
 */
using System;
using System.Security.Cryptography;
using System.Threading.Tasks;
using valtara.Business.Consent.Model;
using App.Views;

internal interface IResultHolder
{
    /// <summary>
    /// The returned IResultValue is declared below and exposes IsValid, GetValue and Release.
    /// </summary>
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
    /// Takes a slice of input and a separate output buffer with its own offset, plus a
    /// RandomNumberGenerator the implementation can draw on; what the returned int means is left to
    /// implementers.
    /// </summary>
    int ProcessBlock(byte[] input, int inputOffset, int count, byte[] output, int outputOffset, RandomNumberGenerator random);
}

internal interface IAsyncOperations
{
    /// <summary>
    /// Some switches here take int while others, such as SetOriginalFontAsync,
    /// SetDoublePageModeAsync and SetEnable2FAAsync, take bool, so callers must pass the type each
    /// signature asks for.
    /// </summary>
    Task SetSyncReadingPageAsync(int isSyncReadingPage);
    Task SetSyncAcrossDeviceAsync(int isSyncAcrossDevice);
    Task SetOriginalFontAsync(bool enableOriginalFont);
    Task SetReaderTransitionAsync(int enableReaderTransition);
    Task SetPreferredReadingFormatAsync(int preferredReadingFormat);
    Task SetMarkAsFinishOptionAsync(int markAsFinishOption);
    Task SetLastCloseNewsFeedBubbleDateAsync(string lastCloseNewsFeedBubbleDate);
    Task SetShelfModeAsync(string shelfMode);
    Task SetVerticalScrollAsync(int isVerticalScroll);
    Task SetDoublePageModeAsync(bool doublePageMode);
    Task SetFitModeAsync(FitMode fitMode);
    Task SetPageSpacingAsync(int spacing);
    Task SetSystemThemeAsync(string systemTheme);
    Task SetColorModeAsync(string colorMode);
    Task SetFontSizeAsync(int fontSize);
    Task SetFullScreenModeAsync(int isFullScreenMode);
    Task SetEnable2FAAsync(bool enable2FA);
    Task SetFlagsAsync(bool migrateOptkey, bool migrateNewOptkey, bool migrateDeviceId);
    bool IsReady();
    /// <summary>
    /// Success or failure comes back as a FluentResults Result; the Result&lt;string&gt; variants
    /// also carry a string on success.
    /// </summary>
    Task<FluentResults.Result> DisableTwoFactorAsync(string token, string passcode);
    valtara.Business.User.Model.UserModel GetCurrentUser();
    /// <summary>
    /// These are default interface members: GetUser forwards to GetCurrentUser and IsAvailable to
    /// IsReady, so implementers need not write them. They can be called only through an
    /// IAsyncOperations reference, not through the implementing class type.
    /// </summary>
    valtara.Business.User.Model.UserModel GetUser() => GetCurrentUser();
    bool IsAvailable() => IsReady();
    string GetAccessToken();
    Task<string> GetAccessTokenAsync();
    Task SetAccessTokenAsync(string token);
    Task LoadAsync();
    Task<FluentResults.Result> ClearSessionAsync();
    Task<FluentResults.Result> SignInAsync(string username, string password);
    Task<FluentResults.Result> SignInWithSessionAsync(string sessionToken);
    Task<FluentResults.Result> SignInWithTempTokenAsync(string tempToken);
    Task<FluentResults.Result> LoginWithTokenAsync(string token);
    Task<FluentResults.Result> CompleteSignInAsync(string token, string code);
    Task<FluentResults.Result<string>> GetSessionTokenAsync(string token);
    Task<FluentResults.Result> RefreshUserAsync(string token, string password);
    Task<FluentResults.Result> UpdateProfileAsync(string token, string password, string passcode, string facebookToken, string lineAccessToken, string idToken, string code, string googleToken);
    Task<FluentResults.Result> UpdatePictureAsync(string token, string imageBase64);
    Task<FluentResults.Result<string>> EnableTwoFactorAsync(string token, string passcode);
    Task<FluentResults.Result<string>> VerifyTwoFactorAsync(string tempToken, string passcode);
    Task<FluentResults.Result<string>> ResendPasscodeAsync(string tempToken, string token);
    Task SetLanguageModeAsync(int languageMode);
    Task SetSortSeriesByAsync(string sortSeriesBy);
    Task SetAnonymousReviewAsync(int anonymousReview);
    Task SetFontFamilyAsync(string fontFamily);
    Task SetSortBookByAsync(string sortBookBy);
    Task SetSortMyCloudAsync(string sortMyCloud);
    bool IsNewsFeedEnabled();
    string GetMacAddress();
    Task<string> GetFeedbackUrlAsync();
    Task<string> GetDefaultNewsUrlAsync();
    string GetFolderSettings();
}

/// <summary>
/// MessageHandler and ErrorHandler share one signature but are distinct delegate types. An instance
/// of one cannot be assigned to the other without wrapping, though the same method group converts
/// to either.
/// </summary>
public delegate void MessageHandler(string message);

public delegate void ErrorHandler(string message);

public delegate void TextCallback(string text);

public delegate void RefreshHandler();

internal interface IEventSubscriber
{
    void AddChanged(EventHandler handler);
    void RemoveChanged(EventHandler handler);
    Task NotifyAsync(bool force);
    Task RefreshIfDueAsync();
    UrlBuilder GetActiveBubble();
    Task<string> GetTargetUrlAsync();
    Task CloseBubbleAsync();
}

internal interface IEventSource
{
    string Id { get; }
    App.Views.ReadingState DownloadStatus { get; }
    float Progress { get; }
    void Pause();
    void Cancel();
    void AddProgressHandler(EventHandler<ValueChangedEventArgs> handler);
    void RemoveProgressHandler(EventHandler<ValueChangedEventArgs> handler);
    void SetEnabled(bool enabled);
    void BeginUpdate();
    void EndUpdate();
    void Refresh();
    void SetStatus(string status);
}

/// <summary>
/// A mutable struct with public fields: assignment copies both offsets, so changing a copy leaves
/// the original untouched.
/// </summary>
internal struct PageOffset
{
    public int OffsetX;
    public int OffsetY;
}

internal interface IByteStream : IDisposable
{
    /// <summary>
    /// ReadByte hands its value back through out, while ExchangeByte takes ref, so an
    /// implementation can read the caller's byte and write a replacement into the same variable.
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
    void Release();
}

internal interface IPageCounter
{
    Task<int> CountPagesAsync();
}
