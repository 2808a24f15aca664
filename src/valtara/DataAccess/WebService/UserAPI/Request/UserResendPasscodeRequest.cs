/*
 * Request body for sending a passcode again; it carries a temporary token and a session token
 * under temp_token and token.
 */
using valtara.DataAccess.WebService.Base;
namespace valtara.DataAccess.WebService.UserAPI.Request
{
    class UserResendPasscodeRequest : BaseRequest
    {
        /// <summary>
        /// Both arguments are strings and temp_token comes first, so swapping them still compiles.
        /// </summary>
        public UserResendPasscodeRequest(string temp_token, string token)
        {
            this.TempToken = temp_token;
            this.Token = token;
        }

        [Newtonsoft.Json.JsonProperty("temp_token")]
        public string TempToken
        {
            get;
            set;
        }

        [Newtonsoft.Json.JsonProperty("token")]
        public string Token
        {
            get;
            set;
        }
    }
}
