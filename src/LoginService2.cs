/*
 * Sends a hashed-password login request together with a TokenRecord and wraps the outcome in a
 * FluentResults Result. On a failed status the PayloadFailure keeps the server's code, message and
 * description along with any returned login data.
 */
using System.Threading.Tasks;
using FluentResults;
using valtara.Business.User.Model;
using valtara.DataAccess.WebService;
using valtara.DataAccess.WebService.UserAPI.Request;
using Newtonsoft.Json;

internal sealed class LoginService2
{
    readonly IUserService userService = ServiceLocator.GetUserApi();

    public async Task<Result<UserLoginModel>> LoginWithHashPasswordAsync(UserLoginStartWithHashPasswordRequest loginWithHashPasswordRequest, TokenRecord tokenRecord)
    {
        try
        {
            ServerResponse<UserLoginModel> userLoginResponse = await userService.LoginWithHashedPassword(loginWithHashPasswordRequest, tokenRecord);
            if (true == userLoginResponse.Status.success)
                return Result.Ok(userLoginResponse.Data);
            else
                return Result.Fail(new PayloadFailure<UserLoginModel>(userLoginResponse.Status.code, userLoginResponse.Status.message, userLoginResponse.Data, userLoginResponse.Status.description));
        }
        catch (JsonException)
        {
            // A JsonException becomes an UnexpectedResponseFailure named after this class; any
            // other exception is not caught here.
            return Result.Fail(new UnexpectedResponseFailure(GetType().Name));
        }
    }
}
