/*
 * Request body for logging out; it sends only the session token under the key token.
 */
using valtara.DataAccess.WebService.Base;
namespace valtara.DataAccess.WebService.UserAPI.Request
{
    class UserLogoutRequest : BaseRequest
    {
        public UserLogoutRequest(string token)
        {
            this.Token = token;
        }

        [Newtonsoft.Json.JsonProperty("token")]
        public string Token
        {
            get;
            set;
        }
    }
}
