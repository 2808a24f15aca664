/*
 * Implements the consent endpoints on top of WebServiceClient, each method sending its request
 * through SendGetRequest to a URL from StringResources and returning the typed ServerResponse.
 */
using valtara.Business.Consent.Model;
using valtara.DataAccess.WebService;
using valtara.DataAccess.WebService.ConsentAPI.Request;
using System.Threading.Tasks;

internal sealed class ConsentService : WebServiceClient, IConsentService {

	/// <summary>
	/// The caller's type name is only handed to the base client.
	/// </summary>
	public ConsentService(string callerTypeName) : base(callerTypeName) { }

	public async Task<ServerResponse<UserGetRegisterAgreementDescriptionResponse>> GetRegisterAgreementDescription(UserGetRegisterAgreementDescriptionRequest request) {
        return await SendGetRequest<UserGetRegisterAgreementDescriptionResponse>(StringResources.Api_Request_UserGetRegisterAgreementDescription, request);
    }

    public async Task<ServerResponse<ConsentModel>> GetConsent(UserGetConsentRequest request) {
        return await SendGetRequest<ConsentModel>(StringResources.Api_Request_UserGetConsent, request);
    }

    /// <summary>
    /// The reply body is typed as plain object, so callers get the status wrapper without a
    /// specific data model.
    /// </summary>
    public async Task<ServerResponse<object>> SetConsent(UserSetConsentRequest request) {
        return await SendGetRequest<object>(StringResources.Api_Request_UserSetConsent, request);
    }
}
