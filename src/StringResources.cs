/// <summary>
/// Controller, method and field names of the my-book API calls.
/// </summary>
internal static class StringResources
{
    public const string Api_Request_Controller_ = "Api";
    public const string Api_Request_SaveMsgController = "SaveMsg";
    public const string Api_Request_MarkBooksFinishedController = "MarkBooksFinished";
    public const string Api_Request_MarkBooksUnfinishedController = "MarkBooksUnfinished";
    public const string Api_Request_DeleteFromMyBookController = "DeleteFromMyBook";
    public const string Api_Request_FormUrlEncodedPropertyName = "data";
    public const string Api_Request_FormUrlEncode = "{0}";
    public const string Api_Request_ParameterDevelopmentPropertyName = "book_id_list";
    public const string Api_Request_RequestUrlParams1 = "page_size={0}&page=";
    public const string Api_Request_RequestUrlParams3Format = "{0}";
    public const string Api_Request_IsOfflinePropertyName = "is_offline";
    public const string Api_Request_BookActivationCodePropertyName = "book_activation_code";
    public const string Api_Request_SyncMyBooksRequestMethodName = "UserSyncMyBooks";
    public const string Api_Request_SyncMyBooksRequestType = "SyncMyBooks";
    public const string Api_Request_BundleGetActivePackReqName = "Bundle";
    public const string Api_Request_BundleGetActivePackReqMethodName = "UserGetBundleInformation";
    public const string Api_Reqest_UserSyncCollectionReqName = "Collection";
    public const string Api_Request_UserSyncCollectionReqMethodName = "UserSyncMyCollection";
    public const string Api_Request_UserUpdateCollection = "UserUpdateCollection";
    public const string Api_Request_UserOpenBook = "UserOpenBook";
    public const string Api_Request_BookDownloadStart = "BookDownloadStart";
    public const string Api_Request_UserGetBookToc = "UserGetBookToc";
    public const string Api_Request_UserSearchMyCloud = "UserSearchMyCloud";
    public const string Api_Request_UserMoveBookFromMyCloudToArchive = "UserMoveBookFromMyCloudToArchive";
    public const string Api_Request_UserSetCurrentReadingPage = "UserSetCurrentReadingPage";
    public const string Api_Request_BookStructDownloadAlrinia = "BookStructDownloadAlrinia";
    public const string Api_Request_UserGetMultipleOptkey = "UserGetMultipleOptkey";
    public const string Api_Request_UserAddBookReview = "UserAddBookReview";
    public const string Api_Request_UserAddComment = "UserAddComment";
    public const string Api_Request_GetLatestAutoUpdateAppVer = "GetLatestAutoUpdateAppVer";
    public const string Api_Request_UserGetRegisterAgreementDescription = "UserGetRegisterAgreementDescription";
    public const string Api_Request_UserGetConsent = "UserGetConsent";
    public const string Api_Request_UserSetConsent = "UserSetConsent";
    public const string Api_Request_UserGetNotificationStatus = "UserGetNotificationStatus";
}
