/*
 * Request body that sends only the session token, under the key token, for the password strength
 * query.
 */
using valtara.DataAccess.WebService.Base;

namespace valtara.DataAccess.WebService.UserAPI.Request
{
    class UserGetLibPasswordStrengthRequest : BaseRequest
    {
        public UserGetLibPasswordStrengthRequest(string token)
        {
            Token = token;
        }

        [Newtonsoft.Json.JsonProperty("token")]
        public string Token
        {
            get;
            set;
        }
    }
}
