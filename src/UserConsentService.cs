/*
 * Sends a consent request through the profile API service and turns the reply into a FluentResults
 * result.
 */
using FluentResults;
using valtara.Business;
using valtara.DataAccess.WebService.ConsentAPI.Request;
using Newtonsoft.Json;
using System.Threading.Tasks;

sealed class UserConsentService
{
    readonly IConsentService _consentService = ServiceLocator.GetProfileApi();

    #region SetConsent

    public async Task<Result<object>> SetConsentAsync(UserSetConsentRequest request)
    {
        try
        {
            var response = await _consentService.SetConsent(request);
            // On a success status the response data is returned; otherwise the status code and
            // message become a Failure.
            if (response.Status.success) return Result.Ok<object>(response.Data);
            else return Result.Fail(new Failure(response.Status.code, response.Status.message));
        }
        catch (JsonException)
        {
            // Only JSON errors are caught; any other exception reaches the caller.
            return Result.Fail(new UnexpectedResponseFailure(this.GetType().Name));
        }
    }
    #endregion
}
