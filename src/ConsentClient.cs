/*
 * Fetches a user's consent through the consent service and wraps the outcome in a FluentResults
 * result. A successful status yields the data; an unsuccessful one becomes a failure carrying the
 * server's code and message.
 */
using FluentResults;
using valtara.Business.Consent.Model;
using valtara.DataAccess.WebService.ConsentAPI.Request;
using Newtonsoft.Json;
using System;
using System.Threading.Tasks;


internal sealed class ConsentClient
{
    /// <summary>
    /// Resolved once, when the instance is constructed, and reused by every call.
    /// </summary>
    private readonly IConsentService consentService = ServiceLocator.GetProfileApi();

    public async System.Threading.Tasks.Task<FluentResults.Result<ConsentModel>> GetConsentAsync(UserGetConsentRequest requestData)
    {
        try
        {
            valtara.DataAccess.WebService.ServerResponse<ConsentModel> serverResponse = await consentService.GetConsent(requestData);

            if (serverResponse.Status.success)
                return FluentResults.Result.Ok(serverResponse.Data);
            else
                return FluentResults.Result.Fail(new valtara.Business.Failure(serverResponse.Status.code, serverResponse.Status.message));
        }
        catch (JsonException)
        {
            // Only a JsonException, when the response cannot be parsed, is turned into a failure
            // tagged with this class's name; other exceptions reach the caller.
            return FluentResults.Result.Fail(new UnexpectedResponseFailure(this.GetType().Name));
        }
    }
}
