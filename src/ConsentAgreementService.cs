/*
 * Wraps the consent API's register-agreement-description call in a FluentResults result. A
 * successful status yields Ok with the response data, and any other status yields a Failure
 * carrying the API's code and message. A JsonException becomes an UnexpectedResponseFailure. All
 * other exceptions propagate to the caller.
 */
using valtara.Business;
using valtara.Business.Consent.Model;
using valtara.DataAccess.WebService.ConsentAPI.Request;
using Newtonsoft.Json;
using System.Threading.Tasks;

internal sealed class ConsentAgreementService
{
    private readonly IConsentService _api = ServiceLocator.GetProfileApi();
    public ConsentAgreementService() { }

    public async Task<FluentResults.Result<UserGetRegisterAgreementDescriptionResponse>> GetRegisterAgreementDescription(UserGetRegisterAgreementDescriptionRequest request)
    {
        try
        {
            var response = await _api.GetRegisterAgreementDescription(request);
            if (response.Status.success)
            {
                return FluentResults.Result.Ok(response.Data!);
            }
            else
            {
                var error = new Failure(response.Status.code, response.Status.message);
                return FluentResults.Result.Fail(error);
            }
        }
        catch (JsonException)
        {
            // The failure is tagged with this class's name, ConsentAgreementService.
            var error = new UnexpectedResponseFailure(this.GetType().Name);
            return FluentResults.Result.Fail(error);
        }
    }
}
