/*
 * Asks the user API to resend a passcode and turns its reply into a FluentResults result: the
 * email on success, or a Failure built from the server's status code, message and description.
 */
#region

using System;
using FluentResults;
using Newtonsoft.Json;
using System.Threading.Tasks;
using valtara.DataAccess.WebService.UserAPI.Request;

#endregion

internal sealed class PasscodeService
{
    private readonly IUserService _httpService = ServiceLocator.GetUserApi();
    
    public async Task<FluentResults.Result<string>> ResendPasscodeAsync(UserResendPasscodeRequest request)
    {
        FluentResults.Result<string> result;
        
        try
        {
            var serverResponse = await _httpService.ResendPasscode(request);
            
            // Only JsonException is mapped to a failure; any other exception from the call reaches
            // the caller.
            if (serverResponse.Status.success)
            {
                // A missing Data or email still yields success, carrying an empty string.
                result = FluentResults.Result.Ok<string>(serverResponse.Data?.email ?? String.Empty);
            }
            else
            {
                result = FluentResults.Result.Fail(
                    new valtara.Business.Failure(
                        serverResponse.Status.code,
                        serverResponse.Status.message,
                        serverResponse.Status.description)
                );
            }
        }
        catch (JsonException)
        {
            // The failure is tagged with this class's name, PasscodeService.
            result = FluentResults.Result.Fail(new UnexpectedResponseFailure(this.GetType().Name));
        }

        return result;
    }
}
