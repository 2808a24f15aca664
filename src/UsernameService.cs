/*
 * Asks the user service about a username and wraps the reply: success yields its Data, a failed
 * status yields a Failure with the server code and message.
 */
using FluentResults;
using valtara.Business;
using valtara.Business.User.Model;
using valtara.DataAccess.WebService.UserAPI.Request;
using Newtonsoft.Json;
using System.Threading.Tasks;

internal sealed class UsernameService {

    private readonly IUserService client = ServiceLocator.GetUserApi();

    public async Task<Result<AskUsernameResponse>> AskUsernameAsync(AskUsernameRequest request) {
        try {
            var response = await this.client.AskUsername(request);
            if (response.Status.success) {
                return Result.Ok(response.Data);
            } else {
                return Result.Fail(new Failure(response.Status.code, response.Status.message));
            }
        } catch (JsonException) {
            // A JSON parsing error is reported as an unexpected response, tagged with this class's
            // name rather than the exception text.
            return Result.Fail(new UnexpectedResponseFailure(GetType().Name));
        }
    }
}
