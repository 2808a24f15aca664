using System;
using System.Linq;
using System.Threading.Tasks;
using App.Views;
using FluentResults;
using valtara.Business;
using valtara.Business.User.Model;
using valtara.DataAccess.Database.UserDB;
using valtara.DataAccess.WebService;
using valtara.DataAccess.WebService.UserAPI.Request;

/// <summary>
/// The signed-in user: sign-in and two-factor calls through the user services, the session token,
/// and the user's settings, kept in the user table.
/// </summary>
internal sealed class AuthService : IAsyncOperations
{
    private readonly UserDBRepository userRepository = new UserDBRepository();

    private UserModel currentUser = new UserModel();

    public UserModel GetCurrentUser()
    {
        return currentUser;
    }

    /// <summary>
    /// Loads the user whose row still holds a token, or an empty user.
    /// </summary>
    public Task LoadAsync()
    {
        UserDBTable row = userRepository.GetAllUser()?.FirstOrDefault(user => !string.IsNullOrEmpty(user.enc_token));
        currentUser = row == null ? new UserModel() : new UserModel(row);
        return Task.CompletedTask;
    }

    private void Save()
    {
        if (!string.IsNullOrEmpty(currentUser.UserName))
        {
            userRepository.SaveUser(new UserDBTable(currentUser));
        }
    }

    private Task Update(Action<UserModel> change)
    {
        change(currentUser);
        Save();
        return Task.CompletedTask;
    }

    private static Result ToResult<T>(ServerResponse<T> response)
    {
        if (response.Status.success)
        {
            return Result.Ok();
        }
        return Result.Fail(new Failure(response.Status.code, response.Status.message, response.Status.description));
    }

    public string GetAccessToken()
    {
        return currentUser.EncToken;
    }

    public Task<string> GetAccessTokenAsync()
    {
        return Task.FromResult(GetAccessToken());
    }

    public Task SetAccessTokenAsync(string token)
    {
        return Update(user => user.EncToken = token);
    }

    public bool IsReady()
    {
        return !string.IsNullOrEmpty(GetAccessToken());
    }

    public bool IsNewsFeedEnabled()
    {
        return IsReady();
    }

    public string GetMacAddress()
    {
        return DeviceIdentity.GetInstance().GetMacAddress();
    }

    public async Task<Result> SignInAsync(string username, string password)
    {
        UserLoginStartAlriniaAndT1CRequest request = new UserLoginStartAlriniaAndT1CRequest(GetMacAddress(), Environment.MachineName, username, password);
        Result<UserLoginModel> login = await new UserLoginService().LoginAsync(request, null);
        if (login.IsFailed)
        {
            return login.ToResult();
        }
        return await LoginWithTokenAsync(login.Value.Token);
    }

    public Task<Result> SignInWithSessionAsync(string sessionToken)
    {
        return LoginWithTokenAsync(sessionToken);
    }

    public Task<Result> SignInWithTempTokenAsync(string tempToken)
    {
        return LoginWithTokenAsync(tempToken);
    }

    public Task<Result> CompleteSignInAsync(string token, string code)
    {
        return LoginWithTokenAsync(token);
    }

    /// <summary>
    /// Fetches the user behind the token, keeps the settings stored for that user, and makes the
    /// user current with the token.
    /// </summary>
    public async Task<Result> LoginWithTokenAsync(string token)
    {
        Result<UserModel> info = await new UserInfoService().GetUserInfoAsync(new GetUserInfoRequest(token));
        if (info.IsFailed)
        {
            return info.ToResult();
        }
        UserDBTable row = userRepository.GetUser(info.Value.UserName);
        UserModel user = row == null ? new UserModel() : new UserModel(row);
        user.UpdateFromUserInfo(info.Value);
        user.EncToken = token;
        currentUser = user;
        Save();
        return Result.Ok();
    }

    public async Task<Result> RefreshUserAsync(string token, string reserved)
    {
        Result<UserModel> info = await new UserInfoService().GetUserInfoAsync(new GetUserInfoRequest(token));
        if (info.IsFailed)
        {
            return info.ToResult();
        }
        await Update(user => user.UpdateFromUserInfo(info.Value));
        return Result.Ok();
    }

    /// <summary>
    /// Signs out: the stored row keeps the user's settings but loses the token.
    /// </summary>
    public async Task<Result> ClearSessionAsync()
    {
        await SetAccessTokenAsync(null);
        currentUser = new UserModel();
        return Result.Ok();
    }

    public Task<Result<string>> GetSessionTokenAsync(string token)
    {
        return new UserTokenService().GetTokenAsync(new UserGetTokenWebRequest(token));
    }

    public async Task<Result> UpdateProfileAsync(string token, string password, string passcode, string facebookToken, string lineAccessToken, string idToken, string code, string googleToken)
    {
        UserModel user = currentUser;
        SetUserInfoAlriniaRequest request = new SetUserInfoAlriniaRequest(token, user.Email, user.FirstName, user.LastName, user.Gender, user.Birthday, password, user.DisplayName, 0, facebookToken, lineAccessToken, idToken, code, googleToken, user.Phone, user.AnonyMousReview, passcode);
        Result<object> result = await new SetUserInfoService().SetUserInfoAsync(request);
        if (result.IsFailed)
        {
            return result.ToResult();
        }
        return await RefreshUserAsync(token, null);
    }

    public async Task<Result> UpdatePictureAsync(string token, string imageBase64)
    {
        return (await new UserProfilePictureService().UpdateProfilePictureAsync(new UserEditProfilePictureRequest(token, imageBase64))).ToResult();
    }

    public Task<Result<string>> EnableTwoFactorAsync(string token, string passcode)
    {
        return new UserMfaService().EnableMfaAsync(new UserEnableMFARequest(token, passcode));
    }

    /// <summary>
    /// Turns two-factor sign-in off for the token, confirmed by the passcode.
    /// </summary>
    public async Task<Result> DisableTwoFactorAsync(string token, string passcode)
    {
        return ToResult(await ServiceLocator.GetUserApi().DisableMfa(new UserEnableMFARequest(token, passcode)));
    }

    public async Task<Result<string>> VerifyTwoFactorAsync(string tempToken, string passcode)
    {
        Result<valtara.DataAccess.WebService.UserAPI.Response.UserVerify2FAPasscodeResponse> result = await new UserVerificationService().VerifyTwoFactorPasscodeAsync(new UserVerify2FAPasscodeRequest(tempToken, passcode));
        if (result.IsFailed)
        {
            return result.ToResult();
        }
        return Result.Ok(result.Value?.Token);
    }

    public Task<Result<string>> ResendPasscodeAsync(string tempToken, string token)
    {
        return new PasscodeService().ResendPasscodeAsync(new UserResendPasscodeRequest(tempToken, token));
    }

    /// <summary>
    /// The folder that holds the users' books.
    /// </summary>
    public string GetFolderSettings()
    {
        return AppPaths.GetDatabaseFolder();
    }

    public Task<string> GetFeedbackUrlAsync()
    {
        return Task.FromResult(AppPaths.ServerSupportRoot + CallerCheck.GetText(1061145717) + GetAccessToken());
    }

    public Task<string> GetDefaultNewsUrlAsync()
    {
        return Task.FromResult(AppPaths.ServerDataRoot + CallerCheck.GetText(1061145717) + GetAccessToken());
    }

    public Task SetLanguageModeAsync(int languageMode) { return Update(user => user.LanguageMode = languageMode); }
    public Task SetPageSpacingAsync(int languageMode) { return SetLanguageModeAsync(languageMode); }
    public Task SetSyncReadingPageAsync(int isSyncReadingPage) { return Update(user => user.IsSyncReadingPage = isSyncReadingPage); }
    public Task SetSyncAcrossDeviceAsync(int isSyncAcrossDevice) { return Update(user => user.IsSyncAcrossDevice = isSyncAcrossDevice); }
    public Task SetOriginalFontAsync(bool enableOriginalFont) { return Update(user => user.EnableOriginalFont = enableOriginalFont); }
    public Task SetReaderTransitionAsync(int enableReaderTransition) { return Update(user => user.EnableReaderTransition = enableReaderTransition); }
    public Task SetPreferredReadingFormatAsync(int preferredReadingFormat) { return Update(user => user.PreferredReadingFormat = preferredReadingFormat); }
    public Task SetMarkAsFinishOptionAsync(int markAsFinishOption) { return Update(user => user.MarkAsFinishOption = markAsFinishOption); }
    public Task SetLastCloseNewsFeedBubbleDateAsync(string lastCloseNewsFeedBubbleDate) { return Update(user => user.LastCloseNewsFeedBubbleDate = lastCloseNewsFeedBubbleDate); }
    public Task SetShelfModeAsync(string shelfMode) { return Update(user => user.ShelfMode = shelfMode); }
    public Task SetVerticalScrollAsync(int isVerticalScroll) { return Update(user => user.IsVerticalScroll = isVerticalScroll); }
    public Task SetDoublePageModeAsync(bool doublePageMode) { return Update(user => user.DoublePageMode = doublePageMode ? 1 : 0); }
    public Task SetFitModeAsync(FitMode fitMode) { return Update(user => user.IsPdfFitWidthMode = FitModeConverter.ToFitModeIndex(fitMode)); }
    public Task SetSystemThemeAsync(string systemTheme) { return Update(user => user.SystemTheme = systemTheme); }
    public Task SetColorModeAsync(string colorMode) { return Update(user => user.ColorMode = colorMode); }
    public Task SetFontSizeAsync(int fontSize) { return Update(user => user.FontSize = fontSize); }
    public Task SetFullScreenModeAsync(int isFullScreenMode) { return Update(user => user.isFullScreenMode = isFullScreenMode); }
    public Task SetEnable2FAAsync(bool enable2FA) { return Update(user => user.Enable2FA = enable2FA); }
    public Task SetSortSeriesByAsync(string sortSeriesBy) { return Update(user => user.SortSeriesBy = sortSeriesBy); }
    public Task SetAnonymousReviewAsync(int anonymousReview) { return Update(user => user.AnonyMousReview = anonymousReview); }
    public Task SetFontFamilyAsync(string fontFamily) { return Update(user => user.FontFamily = fontFamily); }
    public Task SetSortBookByAsync(string sortBookBy) { return Update(user => user.SortBookBy = sortBookBy); }
    public Task SetSortMyCloudAsync(string sortMyCloud) { return Update(user => user.SortMyCloud = sortMyCloud); }

    public Task SetFlagsAsync(bool migrateOptkey, bool migrateNewOptkey, bool migrateDeviceId)
    {
        return Update(user =>
        {
            user.migrateOptkey = migrateOptkey;
            user.migrateNewOptkey = migrateNewOptkey;
            user.migrateDeviceId = migrateDeviceId;
        });
    }
}
