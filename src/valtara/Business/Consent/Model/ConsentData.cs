/*
 * JSON models for a consent screen. ConsentModel holds a description plus lists of ConsentData and
 * AgreementData, and ConsentData notifies bindings when AcceptStatus changes.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace valtara.Business.Consent.Model;

/// <summary>
/// 동의항목 상세정보 model
/// </summary>
public class ConsentData: NotifyingModel {
    /// <summary>
    /// 동의항목ID
    /// </summary>
    [JsonProperty("consent_id")]
    public int ConsentID { get; set; }
    /// <summary>
    /// 동의항목명
    /// </summary>
    [JsonProperty("consent_name")]
    public string ConsentName { get; set; }
    /// <summary>
    /// 동의항목 설명
    /// </summary>
    [JsonProperty("consent_html_body")]
    public string ConsentHtmlBody { get; set; }

    /// <summary>
    /// Backing field for AcceptStatus. It stays 0 when the JSON omits accept_status.
    /// </summary>
    int _acceptStatus = 0;
    /// <summary>
    /// 동의 상태
    /// </summary>
    [JsonProperty("accept_status")]
    public int AcceptStatus {
        get { return _acceptStatus; }
        set {
            // Raises PropertyChanged on every assignment, even when the value is unchanged,
            // including when Newtonsoft sets it during deserialization.
            _acceptStatus = value;
            RaisePropertyChanged("AcceptStatus");
        }
    }
    [JsonProperty("warning_message")]
    public string WarningMessage { get; set; }
}

public class ConsentModel {
    [JsonProperty("consent_description")]
    public string ConsentDescription { get; set; }
    [JsonProperty("consent_list")]
    public List<ConsentData> ConsentList { get; set; }
    [JsonProperty("agreement_list")]
    public List<AgreementData> AgreementList { get; set; }
}
