/*
 * Requests a web token from the user API and wraps the outcome in a FluentResults Result. Success
 * carries the token, a server refusal carries the server's code and message, and a JsonException
 * carries a failure named after this class.
 */
using FluentResults;
using valtara.DataAccess.WebService;
using valtara.DataAccess.WebService.UserAPI.Request;
using valtara.DataAccess.WebService.UserAPI.Response;
using Newtonsoft.Json;
using System;
using System.Threading.Tasks;

internal sealed class UserTokenService
{
    private readonly IUserService userApi = ServiceLocator.GetUserApi();
    public async Task<Result<string>> GetTokenAsync(UserGetTokenWebRequest request)
    {
        try
        {
            ServerResponse<UserGetTokenWebResponse> serverResponse = await userApi.GetWebToken(request);
            if (serverResponse.Status.success)
            {
                return Result.Ok<string>(serverResponse.Data.Token);
            }
            return Result.Fail(new valtara.Business.Failure(serverResponse.Status.code, serverResponse.Status.message));
        }
        catch (JsonException)
        {
            // Only JsonException is caught here; any other exception from the call reaches the
            // caller.
            return Result.Fail(new UnexpectedResponseFailure(GetType().Name));
        }
    }
}
