/*
 * Request body sending the user's consent choices as a list of ConsentRecord entries with the
 * encrypted token.
 */
namespace valtara.DataAccess.WebService.ConsentAPI.Request
{
    using valtara.DataAccess.WebService.Base;
    using Newtonsoft.Json;
    using System.Collections.Generic;

    internal class UserSetConsentRequest : BaseRequest
    {
        public UserSetConsentRequest(string token, List<ConsentRecord> consent_list)
        {
            this.Token = token;
            // The list is stored by reference, so changes made by the caller before serialization
            // are sent.
            this.ConsentList = consent_list;
        }

        #region Http Parameter
        /// <summary>
        /// Encrypted token string
        /// </summary>
        [JsonProperty("token")]
        public string Token { get; set; }

        /// <summary>
        /// List of consent for user to select
        /// </summary>
        [JsonProperty("consent_list")]
        public List<ConsentRecord> ConsentList { get; set; }
        #endregion
    }
}
