/*
 * Wraps the user web API: each method builds a body from its inputs, names an ApiType endpoint,
 * hands both to the inherited GetDataFromServer and returns that ServerResponse unchanged. Five
 * methods first call GetWebToken for a token-only response: the two direct logins, the remote
 * login, the username lookup and the new-password request. They send that token in headers with
 * fixed offline-login and Vpatch flags. The three logins also create one unique id per call, give
 * it to both the encrypted payload and the server call, and save the credentials to safe storage
 * only after a successful response. Most other methods serialize their request as JSON and leave
 * headers, cancellation and login type to the base call's defaults.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Web;
using System.Threading.Tasks;

using Newtonsoft.Json;

using FluentResults;

using valtara.DataAccess.Common.LoginHelpers;
using valtara.DataAccess.CustomException;
using valtara.Business.User;
using valtara.Database;
using valtara.Database.Models;
using valtara.DataAccess.ResultStateHandler;
using valtara.DataAccess.Common;
using valtara.Business.User.Model;
using valtara.DataAccess.WebService;
using valtara.DataAccess.WebService.UserAPI.Request;
using valtara.DataAccess.WebService.UserAPI.Response;
using valtara.Database.User;
using valtara.DataAccess.Common.KeyHelper;
using valtara.DataAccess.Common.LoggerManager;

/// <summary>
/// The class holds no fields of its own, so calls share only what WebServiceClient keeps for the
/// base URL given at construction.
/// </summary>
internal sealed class UserApiClient : WebServiceClient, IUserService
{
    public UserApiClient(string baseUrl) : base(baseUrl)
    {
    }

    /// <summary>
    /// This is a direct login. It fetches a web token, sends the request encrypted with a fresh
    /// unique id under login type Plain, and on success saves the username and password. The
    /// cancellationTokenSource reaches only the login call, never the token fetch before it.
    /// </summary>
    public async Task<ServerResponse<UserLoginModel>> LoginWithAlriniaAndT1C(UserLoginStartAlriniaAndT1CRequest request, TokenRecord cancellationTokenSource)
    {
        // The token result is not checked for failure. If it has no Value, the null-conditional
        // chain puts null into the Token header and the login is still sent.
        var getTokenResult = await GetWebToken(
           new UserGetTokenWebRequest(
               onlyToken: true
           )
       );

        // Format N gives 32 hex digits with no hyphens. For example,
        // 3f2504e0-4f89-11d3-9a0c-0305e82c3301 becomes 3F2504E04F8911D39A0C0305E82C3301 after
        // ToUpper. The same string goes into Encrypted and into uniqueId, so the payload and the
        // call carry one id.
        var uniqueId = Guid.NewGuid().ToString("N").ToUpper();

        var response = await GetDataFromServer<UserLoginModel>(
            apiType: ApiType.UserLoginStartAlriniaAndT1C,
            data: request.Encrypted(uniqueId),
            cancellationTokenSource: cancellationTokenSource, 
            headers:new NameValueCollection()
            {
                { Constant.HeaderKeys.Token, getTokenResult?.Value?.Token },
                { Constant.HeaderKeys.IsOfflineLogin, Constant.HeaderValues.IsOfflineLoginFalse },
                { Constant.HeaderKeys.IsVpatch, Constant.HeaderValues.IsVpatchTrue },
            },
            uniqueId:uniqueId,
            onlineLoginType: OnlineLoginType.Plain
        );
        // Credentials are written only after a successful response, so a failed login leaves
        // whatever was stored before as it was.
        if (response.Successful)
        {
            await new LoginSafeStorageHelper(request.Username, request.Password).SaveLoginInfoToSafeStorage();
        }
        return response;
    }

    /// <summary>
    /// This follows the same flow as LoginWithAlriniaAndT1C, differing only in endpoint, request
    /// type and login type SHA256. request.Password is stored in whatever form the request holds
    /// it.
    /// </summary>
    public async Task<ServerResponse<UserLoginModel>> LoginWithHashedPassword(UserLoginStartWithHashPasswordRequest request, TokenRecord cancellationTokenSource)
    {
        var getTokenResult = await GetWebToken(
            new UserGetTokenWebRequest(
                onlyToken: true
            )
        );

        var uniqueId = Guid.NewGuid().ToString("N").ToUpper();

        var response = await GetDataFromServer<UserLoginModel>(
            apiType: ApiType.UserLoginStartWithHashPassword,
            data: request.Encrypted(uniqueId),
            cancellationTokenSource: cancellationTokenSource,
            headers:new NameValueCollection()
            {
                { Constant.HeaderKeys.Token, getTokenResult?.Value?.Token },
                { Constant.HeaderKeys.IsOfflineLogin, Constant.HeaderValues.IsOfflineLoginFalse },
                { Constant.HeaderKeys.IsVpatch, Constant.HeaderValues.IsVpatchTrue },
            },
            uniqueId:uniqueId,
            onlineLoginType: OnlineLoginType.SHA256
        );
        if (response.Successful)
        {
            await new LoginSafeStorageHelper(request.Username, request.Password).SaveLoginInfoToSafeStorage();
        }
        return response;
    }

    /// <summary>
    /// Posts the username and a freshly made upper-case id to the UserLoginCheckConnection
    /// endpoint, with no headers, cancellation or login type. It is the only method here that sets
    /// a timeout, 1000. The id travels inside the JSON body as request_unique_id, not through the
    /// uniqueId argument.
    /// </summary>
    public async Task<ServerResponse<object>> LoadUserProfile(string username)
    {
        var response = await GetDataFromServer<object>(
            apiType: ApiType.UserLoginCheckConnection,
            data: JsonConvert.SerializeObject(new { username , request_unique_id = Guid.NewGuid().ToString("N").ToUpper()}),
            cancellationTokenSource: null,
            headers:null,
            uniqueId:null,
            onlineLoginType: OnlineLoginType.None,
            timeout: 1000
        );

        return response;
    }

    /// <summary>
    /// Only request.Token is sent, under the JSON name authorization_token.
    /// </summary>
    public async Task<ServerResponse<UserModel>> GetUserInfo(GetUserInfoRequest request)
    {
        var response = await GetDataFromServer<UserModel>(
            apiType: ApiType.UserInfo,
            data: JsonConvert.SerializeObject(new { authorization_token = request.Token })
        );

        return response;
    }

    /// <summary>
    /// The book id and telecode pass through Encode before serializing, while the authorization
    /// token is passed as is. The sub-request type fixes the property names in the body.
    /// </summary>
    public async Task<ServerResponse<object>> RestoreDeletedBook(UserRestoreDeletedBookRequest request)
    {
        var response = await GetDataFromServer<object>(
            apiType: ApiType.UserRestoreDeletedBook,
            data: JsonConvert.SerializeObject(new UserRestoreDeletedBookRequestSub(
                ubookid: request.u_book_id.Encode(), istc: request.simple_telecode.Encode(), authorization_token: request.authorization_token
            ))
        );

        return response;
    }

    /// <summary>
    /// SetUserInfo, ChangePassword and EditProfilePicture each serialize the whole request object
    /// as the body and rely on the base call's defaults for everything else.
    /// </summary>
    public async Task<ServerResponse<object>> SetUserInfo(SetUserInfoAlriniaRequest request)
    {
        var response = await GetDataFromServer<object>(
            apiType: ApiType.SetMyUserInfoAlrinia,
            data: JsonConvert.SerializeObject(request)
        );

        return response;
    }

    public async Task<ServerResponse<object>> ChangePassword(ChangePasswordRequest request)
    {
        var response = await GetDataFromServer<object>(
            apiType: ApiType.ChangePassword,
            data: JsonConvert.SerializeObject(request)
        );

        return response;
    }

    public async Task<ServerResponse<object>> EditProfilePicture(UserEditProfilePictureRequest request)
    {
        var response = await GetDataFromServer<object>(
            apiType: ApiType.EditProfilePicture,
            data: JsonConvert.SerializeObject(request)
        );

        return response;
    }

    public async Task<ServerResponse<object>> CreateUserWithVerify(CreateUserWithVerifyRequest request)
    {
        var response = await GetDataFromServer<object>(
            apiType: ApiType.CreateUserWithVerify,
            data: JsonConvert.SerializeObject(request)
        );
        return response;
    }

    /// <summary>
    /// This sends the same request type and body shape as CreateUserWithVerify, but to the
    /// ValidatePassword endpoint.
    /// </summary>
    public async Task<ServerResponse<object>> RegisterUserWithVerify(CreateUserWithVerifyRequest request)
    {
        var response = await GetDataFromServer<object>(
            apiType: ApiType.ValidatePassword,
            data: JsonConvert.SerializeObject(request)
        );
        return response;
    }

    /// <summary>
    /// Like the logins, this needs a web token and sends login type SHA256. It passes no unique id
    /// or cancellation and stores nothing afterwards. RequestNewPassword below follows the same
    /// pattern.
    /// </summary>
    public async Task<ServerResponse<AskUsernameResponse>> AskUsername(AskUsernameRequest request)
    {
        var getTokenResult = await GetWebToken(
           new UserGetTokenWebRequest(
               onlyToken: true
           )
       );

        var response = await GetDataFromServer<AskUsernameResponse>(
            apiType: ApiType.AskUsername,
            data: JsonConvert.SerializeObject(request),
            cancellationTokenSource: null,
            headers:new NameValueCollection()
            {
                { Constant.HeaderKeys.Token, getTokenResult?.Value?.Token },
                { Constant.HeaderKeys.IsOfflineLogin, Constant.HeaderValues.IsOfflineLoginFalse },
                { Constant.HeaderKeys.IsVpatch, Constant.HeaderValues.IsVpatchTrue },
            },
            uniqueId:null,
            onlineLoginType: OnlineLoginType.SHA256
        );
        return response;
    }

    /// <summary>
    /// Reuses AskUsernameResponse as its result type, and its headers and login type match
    /// AskUsername exactly.
    /// </summary>
    public async Task<ServerResponse<AskUsernameResponse>> RequestNewPassword(RequestNewPasswordRequest request)
    {
        var getTokenResult = await GetWebToken(
           new UserGetTokenWebRequest(
               onlyToken: true
           )
       );
        var response = await GetDataFromServer<AskUsernameResponse>(
            apiType: ApiType.RequestNewPassword,
            data: JsonConvert.SerializeObject(request),
            cancellationTokenSource: null,
            headers:new NameValueCollection()
            {
                { Constant.HeaderKeys.Token, getTokenResult?.Value?.Token },
                { Constant.HeaderKeys.IsOfflineLogin, Constant.HeaderValues.IsOfflineLoginFalse },
                { Constant.HeaderKeys.IsVpatch, Constant.HeaderValues.IsVpatchTrue },
            },
            uniqueId:null,
            onlineLoginType: OnlineLoginType.SHA256
        );
        return response;
    }

    /// <summary>
    /// Username and password go through Encode while host is sent raw. The dictionary keys become
    /// the JSON property names, so the body has the shape {"username":…, "password":…, "host":…}.
    /// </summary>
    public async Task<ServerResponse<object>> UpdateUserFields(string username, string password, string host)
    {
        var data = new Dictionary<string, string>
        {
            ["username"] = username.Encode(),
            ["password"] = password.Encode(),
            ["host"] = host,
        };
        var response = await GetDataFromServer<object>(
            apiType: ApiType.UserCreateUsingAuth,
            data: JsonConvert.SerializeObject(data)
        );
        return response;
    }

    /// <summary>
    /// A plain JSON request with default call options; the reply is read as
    /// UserGetLibPasswordStrengthResponse.
    /// </summary>
    public async Task<ServerResponse<UserGetLibPasswordStrengthResponse>> GetLibPasswordStrength(UserGetLibPasswordStrengthRequest request)
    {
        var response = await GetDataFromServer<UserGetLibPasswordStrengthResponse>(
            apiType: ApiType.UserGetLibPasswordStrength,
            data: JsonConvert.SerializeObject(request)
        );
        
        return response;
    }
    
    /// <summary>
    /// This is the token source for the five token-using methods. It sends no headers itself, so it
    /// needs no earlier token. The caller's TokenRecord never reaches it, since cancellation is
    /// passed as null.
    /// </summary>
    public async Task<ServerResponse<UserGetTokenWebResponse>> GetWebToken(UserGetTokenWebRequest request)
    {
        var response = await GetDataFromServer<UserGetTokenWebResponse>(
            apiType: ApiType.UserGetTokenWeb,
            data: JsonConvert.SerializeObject(request),
            cancellationTokenSource: null,
            headers:null,
            uniqueId: null,
            onlineLoginType: OnlineLoginType.None
        );
        return response;
    }

    /// <summary>
    /// Same shape as the other logins, but the login type is None while the payload is still
    /// encrypted with the unique id. On success the request's username and password are saved.
    /// </summary>
    public async Task<ServerResponse<UserLoginModel>> StartRemoteLogin(UserRemoteLoginStartRequest request, TokenRecord cancellationTokenSource)
    {
        var getTokenResult = await GetWebToken(
           new UserGetTokenWebRequest(
               onlyToken: true
           )
       );

       // A new id is made on every call and never reused across attempts.
       var uniqueId = Guid.NewGuid().ToString("N").ToUpper();

        var response = await GetDataFromServer<UserLoginModel>(
            apiType: ApiType.UserRemoteLoginStart,
            data: request.Encrypted(uniqueId),
            cancellationTokenSource: cancellationTokenSource,
            headers:new NameValueCollection()
            {
                { Constant.HeaderKeys.Token, getTokenResult?.Value?.Token },
                { Constant.HeaderKeys.IsOfflineLogin, Constant.HeaderValues.IsOfflineLoginFalse },
                { Constant.HeaderKeys.IsVpatch, Constant.HeaderValues.IsVpatchTrue },
            },
            uniqueId:uniqueId,
            onlineLoginType: OnlineLoginType.None
        );
        // As in the other logins, storage is touched only when the server reports success.
        if (response.Successful)
        {
            await new LoginSafeStorageHelper(request.Username, request.Password).SaveLoginInfoToSafeStorage();
        }
        return response;
    }

    /// <summary>
    /// Verify2FAPasscode, UserEnableMFA, DisableMfa and ResendPasscode are thin wrappers. Each
    /// serializes the whole request, sends it with default options and adds no web-token header.
    /// </summary>
    public async Task<ServerResponse<UserVerify2FAPasscodeResponse>> Verify2FAPasscode(UserVerify2FAPasscodeRequest request)
    {
        
        var response = await GetDataFromServer<UserVerify2FAPasscodeResponse>(
            apiType: ApiType.UserVerify2FAPasscode,
            data: JsonConvert.SerializeObject(request)
        );
        return response;
    }

    public async Task<ServerResponse<UserEnableMFAResponse>> UserEnableMFA(UserEnableMFARequest request)
    {
        var response = await GetDataFromServer<UserEnableMFAResponse>(
            apiType: ApiType.UserEnableMFA,
            data: JsonConvert.SerializeObject(request)
        );
        return response;            
    }

    /// <summary>
    /// Takes the same request type as UserEnableMFA; only the endpoint and the untyped object
    /// result differ.
    /// </summary>
    public async Task<ServerResponse<object>> DisableMfa(UserEnableMFARequest request)
    {
        var response = await GetDataFromServer<object>(
            apiType: ApiType.UserDisableMFA,
            data: JsonConvert.SerializeObject(request)
        );
        return response;            
    }

    /// <summary>
    /// The reply is read as ResendPasscodeResponse and returned without any further handling.
    /// </summary>
    public async Task<ServerResponse<ResendPasscodeResponse>> ResendPasscode(UserResendPasscodeRequest request)
    {
        var response = await GetDataFromServer<ResendPasscodeResponse>(
            apiType: ApiType.UserResendPasscode,
            data: JsonConvert.SerializeObject(request)
        );
        return response;
    }
}
