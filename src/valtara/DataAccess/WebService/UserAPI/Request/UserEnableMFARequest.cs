/*
 * Request body for turning on multi-factor sign-in; it sends the session token and a passcode
 * under token and passcode, both as given.
 */
using valtara.DataAccess.WebService.Base;
namespace valtara.DataAccess.WebService.UserAPI.Request
{
    class UserEnableMFARequest : BaseRequest
    {
        public UserEnableMFARequest(string token, string passcode)
        {
            this.Token = token;
            this.Passcode = passcode;
        }

        [Newtonsoft.Json.JsonProperty("token")]
        public string Token
        {
            get;
            set;
        }

        [Newtonsoft.Json.JsonProperty("passcode")]
        public string Passcode { get; set; }
    }
}
