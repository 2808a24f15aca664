/*
 * Sends a request through the user service and reduces the server's response to a FluentResults
 * Result.
 */
using System.Threading.Tasks;
using FluentResults;
using Newtonsoft.Json;
using valtara.Business;
using valtara.DataAccess.WebService;

internal sealed class ServerRequestService
{
    private readonly IUserService userService = ServiceLocator.GetUserApi();

    public ServerRequestService()
    {
    }

    public async Task<Result> SendRequestAsync(string a)
    {
        try
        {
            ServerResponse<object> serverResponse = await userService.LoadUserProfile(a);
            if (!serverResponse.Status.success)
            {
                // An unsuccessful status becomes a Failure carrying the server's code and message.
                return Result.Fail(new Failure(serverResponse.Status.code, serverResponse.Status.message));
            }

            return Result.Ok();
        }
        catch (JsonException)
        {
            // A JSON error is reported as an unexpected-response failure named after this class;
            // other exceptions propagate to the caller.
            return Result.Fail(new UnexpectedResponseFailure(GetType().Name));
        }
    }
}
