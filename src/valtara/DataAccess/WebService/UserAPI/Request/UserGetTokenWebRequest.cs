using valtara.DataAccess.WebService.Base;
namespace valtara.DataAccess.WebService.UserAPI.Request
{
    /// <summary>
    /// Exchanges an app token for a web token.
    /// </summary>
    class UserGetTokenWebRequest : BaseRequest
    {
        public UserGetTokenWebRequest(string token)
        {
            this.Token = token;
        }

        /// <summary>
        /// Asks for a web token alone, before any app token is held.
        /// </summary>
        public UserGetTokenWebRequest(bool onlyToken) : this((string)null)
        {
        }

        [Newtonsoft.Json.JsonProperty("token")]
        public string Token
        {
            get;
            set;
        }
    }
}
