using Newtonsoft.Json;

namespace valtara.Business.Consent.Model;

/// <summary>
/// 이용약관 목록 Response
/// </summary>
class UserGetRegisterAgreementDescriptionResponse {
    /// <summary>
    /// This is an array rather than the List used in ConsentModel, so callers must handle both
    /// shapes.
    /// </summary>
    [JsonProperty("agreement_list")]
    public AgreementData[] AgreementList { get; set; }
}
