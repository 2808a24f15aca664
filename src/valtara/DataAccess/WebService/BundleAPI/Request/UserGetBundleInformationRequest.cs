/*
 * Request body carrying the user token for fetching bundle information, plus the inherited app
 * fields.
 */
namespace valtara.DataAccess.WebService.BundleAPI.Request
{
    using valtara.DataAccess.WebService.Base;
    using Newtonsoft.Json;

    internal class UserGetBundleInformationRequest : BaseRequest
    {
        public UserGetBundleInformationRequest(string token)
        {
            this.Token = token;
        }

        #region Http Parameters
        /// <summary>
        /// User token
        /// </summary>
        [JsonProperty("token")]
        public string Token { get; set; }
        #endregion
    }
}
