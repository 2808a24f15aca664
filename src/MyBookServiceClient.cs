/*
 * Wraps the book-related web API calls for a user's library behind IMyBookService, turning typed
 * request objects into calls on the inherited WebServiceClient helpers. The remove, clear and
 * archive methods pack an id array into a single form-url-encoded field and POST it. Most other
 * methods send one GET request and get back a ServerResponse. FetchBatch bundles three sync
 * requests into one batched call and splits the answer back out by request name. RemoveBooks sets
 * the inherited IsRefreshTokenControl flag, and the flag stays set for later calls on the same
 * instance.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using valtara.Business.MyCloud.Model;
using valtara.DataAccess.WebService;
using valtara.DataAccess.WebService.BundleAPI.Request;
using valtara.DataAccess.WebService.CollectionAPI.Request;
using valtara.DataAccess.WebService.MyBookAPI.Request;
using valtara.DataAccess.WebService.MyBookAPI.Response;
using Newtonsoft.Json;

/// <summary>
/// All requests go to the base URL given to the constructor, and the request and response plumbing
/// comes from WebServiceClient.
/// </summary>
internal sealed class MyBookServiceClient : WebServiceClient, IMyBookService
{
    public MyBookServiceClient(string apiUrl)
        : base(apiUrl)
    {
    }

    /// <summary>
    /// The controller name is passed in, so the caller picks the endpoint, and methodData is the
    /// array of book ids.
    /// </summary>
    public async Task<ServerResponse<object>> RemoveBooks(string controller, string[] methodData)
    {
        Dictionary<string, string> parameters = new Dictionary<string, string>();
        // The ids are serialized with AlriniaApiUtils here. ArchiveBooks uses JsonConvert for the
        // same field, so the two may encode the array differently.
        parameters.Add(StringResources.Api_Request_ParameterDevelopmentPropertyName, AlriniaApiUtils.GetSerializedText(methodData));

        // The id dictionary is flattened into one form-encoded string, then dropped into the
        // FormUrlEncode format template as the value of a single key/value pair for PostRequest.
        KeyValuePair<string, string> formUrlEncode = new KeyValuePair<string, string>(StringResources.Api_Request_FormUrlEncodedPropertyName, 
            string.Format(StringResources.Api_Request_FormUrlEncode, AlriniaApiUtils.GetMultiFormDataToFormUrlEncode(parameters)));

        // The token-refresh check is turned off only for the SaveMsg controller. ClearBooks and
        // ArchiveBooks leave the flag alone, so they run with whatever value it last had.
        if (controller == StringResources.Api_Request_SaveMsgController)
            IsRefreshTokenControl = false;
        else
            IsRefreshTokenControl = true;

        return await PostRequest<object>(controller, formUrlEncode);
    }

    /// <summary>
    /// This builds the same payload as RemoveBooks but never touches IsRefreshTokenControl.
    /// </summary>
    public async Task<ServerResponse<object>> ClearBooks(string controller, string[] methodData)
    {
        Dictionary<string, string> parameters = new Dictionary<string, string>();
        parameters.Add(StringResources.Api_Request_ParameterDevelopmentPropertyName, AlriniaApiUtils.GetSerializedText(methodData));

        KeyValuePair<string, string> formUrlEncode = new KeyValuePair<string, string>(StringResources.Api_Request_FormUrlEncodedPropertyName,
            string.Format(StringResources.Api_Request_FormUrlEncode, AlriniaApiUtils.GetMultiFormDataToFormUrlEncode(parameters)));

        return await PostRequest<object>(controller, formUrlEncode);
    }

    public async Task<ServerResponse<object>> ArchiveBooks(string controller, string[] methodData)
    {
        Dictionary<string, string> parameters = new Dictionary<string, string>();
        // JsonConvert turns a string array into a JSON array such as ["a","b"], and that text is
        // then form-encoded.
        parameters.Add(StringResources.Api_Request_ParameterDevelopmentPropertyName, JsonConvert.SerializeObject(methodData));

        KeyValuePair<string, string> formUrlEncode = new KeyValuePair<string, string>(StringResources.Api_Request_FormUrlEncodedPropertyName,
            string.Format(StringResources.Api_Request_FormUrlEncode, AlriniaApiUtils.GetMultiFormDataToFormUrlEncode(parameters)));

        return await PostRequest<object>(controller, formUrlEncode);
    }

    public async Task<ServerResponse<UserOpenBookResponse>> OpenBook(UserOpenBookRequest req)
    {
        return await SendGetRequest<UserOpenBookResponse>(StringResources.Api_Request_UserOpenBook, req);
    }

    /// <summary>
    /// This skips the base Send helpers and returns the bare deserialized response, not one wrapped
    /// in ServerResponse. It also sends the caller's token explicitly.
    /// </summary>
    public async Task<BookDownloadStartResponse> StartBookDownload(BookDownloadStartRequest req, TokenRecord token)
    {
        return await GetServiceClient().SendAndDeserializeAsync<BookDownloadStartResponse>(new ServerRequest(StringResources.Api_Request_Controller_, StringResources.Api_Request_BookDownloadStart, req, token));
    }

    /// <summary>
    /// The three generic types must match, in order, the payloads of book sync, active bundle and
    /// collection sync. Any part with no matching reply comes back as null, next to the overall
    /// batch status.
    /// </summary>
    public async Task<(ResponseStatus, ServerResponse<T1>, ServerResponse<T2>, ServerResponse<T3>)> FetchBatch<T1, T2, T3>(string userGuid, int userBookNo, int userBundleActiveNo, TokenRecord token)
    {
        // The book numbers are formatted into the URL parameter string. Unlike the other two
        // requests, this one carries a request type, and its reply is matched on that type rather
        // than the method name.
        ServerRequest syncMyBooks = new ServerRequest(StringResources.Api_Request_Controller_, StringResources.Api_Request_SyncMyBooksRequestMethodName, new SyncMyBooksRequest(userGuid, string.Format(StringResources.Api_Request_RequestUrlParams3Format, userBookNo), new string[] { StringResources.Api_Request_IsOfflinePropertyName, StringResources.Api_Request_BookActivationCodePropertyName }, 1), null, StringResources.Api_Request_SyncMyBooksRequestType);
        ServerRequest getActiveBundle = new ServerRequest(StringResources.Api_Request_BundleGetActivePackReqName, StringResources.Api_Request_BundleGetActivePackReqMethodName, new UserGetBundleInformationRequest(userGuid), null, null);
        ServerRequest syncMyCollection = new ServerRequest(StringResources.Api_Reqest_UserSyncCollectionReqName, StringResources.Api_Request_UserSyncCollectionReqMethodName, new UserSyncMyCollectionRequest(userGuid, string.Format(StringResources.Api_Request_RequestUrlParams3Format, userBundleActiveNo)), null, null);

        List<ServerRequest> multipleRequestList = new List<ServerRequest>() { syncMyBooks, getActiveBundle, syncMyCollection };

        // All three requests go out in one call with the caller's token, so a single status covers
        // the whole batch.
        MultipleRequestServerResponse response = await SendBatchAsync(multipleRequestList, token);

        ServerResponse<T1> myBooks = default;
        ServerResponse<T2> bundle = default;
        ServerResponse<T3> myCollection = default;

        string serializedResponseBodyJson;
        // If RequestList is null, all three results stay null and only the status is meaningful.
        if (response.RequestList != null)
        {
            foreach (MultipleRequestOutputResponse resp in response.RequestList)
            {
                // The untyped output is serialized back to JSON so it can be deserialized into the
                // right ServerResponse type. Names that match none of the branches are skipped,
                // and if a name repeats, the later entry wins.
                serializedResponseBodyJson = JsonConvert.SerializeObject(resp.RequestOutputData);
                if (resp.RequestName.Equals(StringResources.Api_Request_SyncMyBooksRequestType))
                    myBooks = JsonConvert.DeserializeObject<ServerResponse<T1>>(serializedResponseBodyJson);
                else if (resp.RequestName.Equals(StringResources.Api_Request_BundleGetActivePackReqMethodName))
                    bundle = JsonConvert.DeserializeObject<ServerResponse<T2>>(serializedResponseBodyJson);
                else if (resp.RequestName.Equals(StringResources.Api_Request_UserSyncCollectionReqMethodName))
                    myCollection = JsonConvert.DeserializeObject<ServerResponse<T3>>(serializedResponseBodyJson);
            }
        }

        return (response.Status, myBooks, bundle, myCollection);
    }

    /// <summary>
    /// Only medId goes into the URL parameters, and temp is passed straight to SendRequest. The
    /// request is sent with a null token, not the one passed in.
    /// </summary>
    public async Task<ServerResponse<T>> FetchResponse<T>( string controller, int temp, int medId, TokenRecord token )
    {
        return await SendRequest<T>( controller, string.Format( StringResources.Api_Request_RequestUrlParams1, medId ), temp, null );
    }

    public async Task<ServerResponse<valtara.Business.MyBook.Model.BookDataModel>> SyncMyBooks(SyncMyBooksRequest req)
    {
        return await SendGetRequest<valtara.Business.MyBook.Model.BookDataModel>(StringResources.Api_Request_SyncMyBooksRequestMethodName, req);
    }

    public async Task<ServerResponse<UserGetBookTocResponse>> GetBookToc(UserGetBookTocRequest req)
    {
        return await SendGetRequest<UserGetBookTocResponse>(StringResources.Api_Request_UserGetBookToc, req);
    }

    public async Task<ServerResponse<CloudResult>> SearchMyCloud(UserSearchMyCloudRequest req)
    {
        return await SendGetRequest<CloudResult>(StringResources.Api_Request_UserSearchMyCloud, req);
    }

    public async Task<ServerResponse<object>> MoveBookToArchive(UserMoveBookFromMyCloudToArchiveRequest req)
    {
        return await SendGetRequest<object>(StringResources.Api_Request_UserMoveBookFromMyCloudToArchive, req);
    }

    public async Task<ServerResponse<object>> SetCurrentReadingPage(UserSetCurrentReadingPageRequest req)
    {
        return await SendGetRequest<object>(StringResources.Api_Request_UserSetCurrentReadingPage, req);
    }

    /// <summary>
    /// The body comes back as a raw string with no deserialization, and the request is sent with no
    /// token.
    /// </summary>
    public async Task<string> DownloadBookStructure(BookStructDownloadAlriniaRequest req)
    {
        return await SendRawAsync(StringResources.Api_Request_Controller_, StringResources.Api_Request_BookStructDownloadAlrinia, req, null);
    }

    /// <summary>
    /// This is the only SendGetRequest call here that passes a token explicitly.
    /// </summary>
    public async Task<ServerResponse<UserGetMultipleOptkeyResponse>> GetMultipleOptKeys(UserGetMultipleOptkeyRequest req, TokenRecord token)
    {
        return await SendGetRequest<UserGetMultipleOptkeyResponse>(StringResources.Api_Request_UserGetMultipleOptkey, req, token);
    }

    public async Task<ServerResponse<object>> AddBookReview(AddBookReviewRequest req)
    {
        return await SendGetRequest<object>(StringResources.Api_Request_UserAddBookReview, req);
    }
}
