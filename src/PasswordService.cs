/*
 * Sends a password change through the user service. It returns the response data as Ok when the
 * status reports success, and otherwise a Failure carrying the server's code and message.
 */
using System.Threading.Tasks;
using FluentResults;
using valtara.Business;
using valtara.DataAccess.WebService;
using valtara.DataAccess.WebService.UserAPI.Request;
using Newtonsoft.Json;

internal sealed class PasswordService
{
    private readonly IUserService userService = ServiceLocator.GetUserApi();

    public async Task<Result<object>> ChangePasswordAsync(ChangePasswordRequest request)
    {
        try
        {
            ServerResponse<object> response = await userService.ChangePassword(request);
            if (response.Status.success)
            {
                return Result.Ok(response.Data);
            }

            return Result.Fail(new Failure(response.Status.code, response.Status.message));
        }
        catch (JsonException)
        {
            // A JSON parse error becomes a failure naming this class rather than carrying the
            // exception text.
            return Result.Fail(new UnexpectedResponseFailure(GetType().Name));
        }
    }
}
