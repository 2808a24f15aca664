using Newtonsoft.Json;

namespace valtara.Business.Consent.Model;

/// <summary>
/// 약관 상세정보 model
/// </summary>
public class AgreementData: NotifyingModel {
    /// <summary>
    /// 약관 상태 ID
    /// </summary>
    [JsonProperty("agreement_type_id")]
    public int agreement_type_id { get; set; } = -1;
    /// <summary>
    /// 약관 ID
    /// </summary>
    [JsonProperty("agreement_id")]
    public int agreement_id { get; set; } = -1;
    /// <summary>
    /// 약관 이름
    /// </summary>
    [JsonProperty("agreement_name")]
    public string agreement_name { get; set; } = string.Empty;
    /// <summary>
    /// 약관 설명
    /// </summary>
    [JsonProperty("agreement_description")]
    public string agreement_description { get; set; } = string.Empty;
    /// <summary>
    /// 약관 웹 경로
    /// </summary>
    [JsonProperty("agreement_info_path")]
    public string agreement_info_path { get; set; } = string.Empty;
}
