/*
 * Request body that sends only the session token, under the key token, to fetch the user's
 * details.
 */
using valtara.DataAccess.WebService.Base;
namespace valtara.DataAccess.WebService.UserAPI.Request
{
    class GetUserInfoRequest : BaseRequest
    {
        public GetUserInfoRequest(string token)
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
