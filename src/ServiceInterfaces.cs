/*
 * Declares internal service contracts over the app's web-service and database models. They cover
 * book library calls, consent, comments, collections, notifications, store version checks, tokens,
 * a local collection store, cloud search, user accounts, and Result-based consent, account and
 * update queries. Lower-level services take request objects and return ServerResponse<T>, and
 * several also take a TokenRecord. ICloudService, IConsentQuery, IAccountCommand and
 * IAppUpdateChecker return FluentResults Result values instead. No behavior is defined here; each
 * method's effect depends on its implementation.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using FluentResults;
using valtara.Business.Consent.Model;
using valtara.Business.MyCloud.Model;
using valtara.Business.MyCollection.Model;
using valtara.Business.User.Model;
using valtara.DataAccess.Database.CollectionDB;
using valtara.DataAccess.WebService;
using valtara.DataAccess.WebService.CollectionAPI.Request;
using valtara.DataAccess.WebService.CommentAPI.Request;
using valtara.DataAccess.WebService.ConsentAPI.Request;
using valtara.DataAccess.WebService.MyBookAPI.Request;
using valtara.DataAccess.WebService.MyBookAPI.Response;
using valtara.DataAccess.WebService.NotificationAPI.Request;
using valtara.DataAccess.WebService.NotificationAPI.Response;
using valtara.DataAccess.WebService.StoreAPI.Request;
using valtara.DataAccess.WebService.StoreAPI.Response;
using valtara.DataAccess.WebService.UserAPI.Request;
using valtara.DataAccess.WebService.UserAPI.Response;

internal interface IMyBookService
{
    /// <summary>
    /// T1, T2 and T3 appear only in the return type, so C# cannot infer them and callers must name
    /// them explicitly. One url, page, pageSize and token serve all three responses, which come
    /// back with a single ResponseStatus.
    /// </summary>
    Task<(ResponseStatus, ServerResponse<T1>, ServerResponse<T2>, ServerResponse<T3>)> FetchBatch<T1, T2, T3>(string url, int page, int pageSize, TokenRecord token);
    /// <summary>
    /// As with FetchBatch, T must be given explicitly because it cannot be inferred from the
    /// arguments.
    /// </summary>
    Task<ServerResponse<T>> FetchResponse<T>(string url, int page, int pageSize, TokenRecord token);
    Task<ServerResponse<valtara.Business.MyBook.Model.BookDataModel>> SyncMyBooks(SyncMyBooksRequest request);
    Task<ServerResponse<UserOpenBookResponse>> OpenBook(UserOpenBookRequest request);
    Task<BookDownloadStartResponse> StartBookDownload(BookDownloadStartRequest request, TokenRecord token);
    /// <summary>
    /// RemoveBooks, ClearBooks and ArchiveBooks share one signature, so the compiler cannot catch a
    /// call to the wrong one. Book ids are strings here, unlike the int arrays in ICloudService.
    /// </summary>
    Task<ServerResponse<object>> RemoveBooks(string userId, string[] bookIds);
    Task<ServerResponse<object>> ClearBooks(string userId, string[] bookIds);
    Task<ServerResponse<object>> ArchiveBooks(string userId, string[] bookIds);
    Task<ServerResponse<CloudResult>> SearchMyCloud(UserSearchMyCloudRequest request);
    Task<ServerResponse<object>> MoveBookToArchive(UserMoveBookFromMyCloudToArchiveRequest request);
    Task<ServerResponse<object>> SetCurrentReadingPage(UserSetCurrentReadingPageRequest request);
    Task<ServerResponse<UserGetBookTocResponse>> GetBookToc(UserGetBookTocRequest request);
    /// <summary>
    /// Unlike its neighbours, this returns a plain string rather than a ServerResponse, so there is
    /// no status wrapper to check.
    /// </summary>
    Task<string> DownloadBookStructure(BookStructDownloadAlriniaRequest request);
    Task<ServerResponse<UserGetMultipleOptkeyResponse>> GetMultipleOptKeys(UserGetMultipleOptkeyRequest request, TokenRecord token);
    Task<ServerResponse<object>> AddBookReview(AddBookReviewRequest request);
}

internal interface IConsentService
{
    Task<ServerResponse<UserGetRegisterAgreementDescriptionResponse>> GetRegisterAgreementDescription(UserGetRegisterAgreementDescriptionRequest request);
    Task<ServerResponse<ConsentModel>> GetConsent(UserGetConsentRequest request);
    Task<ServerResponse<object>> SetConsent(UserSetConsentRequest request);
}

internal interface ICommentService
{
    Task<ServerResponse<object>> AddComment(UserAddCommentRequest request);
}

internal interface ICollectionService
{
    Task<ServerResponse<MyCollectionDataModel>> SyncMyCollection(UserSyncMyCollectionRequest request);
    Task<ServerResponse<UpdateCollectionsData>> UpdateCollection(UpdateCollectionRequest request);
}

internal interface INotificationService
{
    Task<ServerResponse<UserGetNotificationStatusResponse>> GetNotificationStatus(UserGetNotificationStatusRequest request);
}

internal interface IStoreService
{
    Task<ServerResponse<GetLatestAutoUpdateAppVerResponse>> GetLatestAppVersion(GetLatestAutoUpdateAppVerRequest request);
}

internal interface ITokenProvider
{
    Task<string> GetAccessToken();
    Task<string> GetRefreshToken();
}

/// <summary>
/// Mixes synchronous members, such as the dirty flag pair and the loaders, with Task-returning
/// ones. RenameCollection returns a Task despite lacking the Async suffix and must still be
/// awaited.
/// </summary>
internal interface ICollectionStore
{
    void SetDirty(bool dirty);
    bool IsDirty();
    object GetPendingMessage();
    List<CollectionDBTable> GetUserCollections();
    List<string> LoadCollection(string collectionId);
    Task AddCollectionAsync(string collectionName);
    Task RenameCollection(string collectionId, string collectionName);
    Task SyncAllUserCollectionAsync();
    Task UpdateCollectionFilterAsync(string collectionId);
    void UpdateUserCollectionCountForEditMode();
    Task SaveModelAsync(MyCollectionDataModel model);
    Task SaveEntriesAsync(CollectionSyncRequest request, List<CollectionDBTable> entries);
    /// <summary>
    /// Overloaded with the RemoveAsync below that also takes book ids; the number of arguments
    /// picks the overload.
    /// </summary>
    Task RemoveAsync(string collectionId);
    Task SaveItemsAsync(List<CollectionItemViewModel> items);
    Task SaveListAsync(string collectionId, List<string> bookIds);
    Task RemoveAsync(string collectionId, List<string> bookIds);
}

internal interface ICloudService
{
    Task<Result<CloudResult>> SearchAsync(int page, string keyword);
    Task<Result> ArchiveAsync(int folderId, int[] bookIds);
    Task<Result> RemoveAsync(int[] bookIds);
    /// <summary>
    /// SetSortOrder and GetSortOrder are synchronous, while the other members are async.
    /// </summary>
    void SetSortOrder(string sortOrder);
    string GetSortOrder();
}

internal interface IUserService
{
    /// <summary>
    /// LoginWithAlriniaAndT1C, LoginWithHashedPassword and StartRemoteLogin take a TokenRecord
    /// alongside the request; the other members take only a request or plain strings.
    /// </summary>
    Task<ServerResponse<UserLoginModel>> LoginWithAlriniaAndT1C(UserLoginStartAlriniaAndT1CRequest request, TokenRecord token);
    Task<ServerResponse<object>> LoadUserProfile(string userId);
    Task<ServerResponse<UserModel>> GetUserInfo(GetUserInfoRequest request);
    Task<ServerResponse<object>> RestoreDeletedBook(UserRestoreDeletedBookRequest request);
    Task<ServerResponse<UserLoginModel>> LoginWithHashedPassword(UserLoginStartWithHashPasswordRequest request, TokenRecord token);
    Task<ServerResponse<UserLoginModel>> StartRemoteLogin(UserRemoteLoginStartRequest request, TokenRecord token);
    Task<ServerResponse<object>> SetUserInfo(SetUserInfoAlriniaRequest request);
    Task<ServerResponse<object>> ChangePassword(ChangePasswordRequest request);
    Task<ServerResponse<object>> EditProfilePicture(UserEditProfilePictureRequest request);
    /// <summary>
    /// CreateUserWithVerify and RegisterUserWithVerify take the same request type and differ only
    /// by name.
    /// </summary>
    Task<ServerResponse<object>> CreateUserWithVerify(CreateUserWithVerifyRequest request);
    Task<ServerResponse<object>> RegisterUserWithVerify(CreateUserWithVerifyRequest request);
    Task<ServerResponse<AskUsernameResponse>> AskUsername(AskUsernameRequest request);
    /// <summary>
    /// RequestNewPassword returns AskUsernameResponse, the same type as AskUsername.
    /// </summary>
    Task<ServerResponse<AskUsernameResponse>> RequestNewPassword(RequestNewPasswordRequest request);
    /// <summary>
    /// Updates one field per call, named by a string, with its value also passed as a string.
    /// </summary>
    Task<ServerResponse<object>> UpdateUserFields(string userId, string field, string value);
    Task<ServerResponse<UserGetLibPasswordStrengthResponse>> GetLibPasswordStrength(UserGetLibPasswordStrengthRequest request);
    Task<ServerResponse<UserGetTokenWebResponse>> GetWebToken(UserGetTokenWebRequest request);
    Task<ServerResponse<UserVerify2FAPasscodeResponse>> Verify2FAPasscode(UserVerify2FAPasscodeRequest request);
    Task<ServerResponse<ResendPasscodeResponse>> ResendPasscode(UserResendPasscodeRequest request);
    Task<ServerResponse<UserEnableMFAResponse>> UserEnableMFA(UserEnableMFARequest request);
    /// <summary>
    /// DisableMfa reuses UserEnableMFARequest, the request type of UserEnableMFA, but returns
    /// ServerResponse&lt;object&gt;.
    /// </summary>
    Task<ServerResponse<object>> DisableMfa(UserEnableMFARequest request);
}

internal interface IConsentQuery
{
    Task<Result<AgreementData[]>> GetAgreements(string type);
    Task<Result<ConsentModel>> GetConsentModel(int consentId);
    Task<Result<object>> SubmitConsents(List<ConsentRecord> consents);
}

internal interface IAccountCommand
{
    Task<Result<object>> SubmitAccountForm(string userId, int type, string name, string email, string phone);
}

internal interface IAppUpdateChecker
{
    /// <summary>
    /// Returns a Result wrapping GetLatestAutoUpdateAppVerResponse, the same response type
    /// IStoreService.GetLatestAppVersion returns inside a ServerResponse.
    /// </summary>
    Task<Result<GetLatestAutoUpdateAppVerResponse>> CheckForUpdateAsync(bool manual);
}
