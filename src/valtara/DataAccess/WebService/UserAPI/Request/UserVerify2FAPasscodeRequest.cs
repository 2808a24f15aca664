/*
 * Request body for checking a two-factor passcode, sending a temporary token and a passcode under
 * temp_token and passcode.
 */
using valtara.DataAccess.WebService.Base;
namespace valtara.DataAccess.WebService.UserAPI.Request
{
    class UserVerify2FAPasscodeRequest : BaseRequest
    {
        /// <summary>
        /// temp_token comes before passcode; both are strings, so passing them in the wrong order
        /// still compiles.
        /// </summary>
        public UserVerify2FAPasscodeRequest(string temp_token, string passcode)
        {
            this.TempToken = temp_token;
            this.Passcode = passcode;
        }

        [Newtonsoft.Json.JsonProperty("temp_token")]
        public string TempToken
        {
            get;
            set;
        }

        [Newtonsoft.Json.JsonProperty("passcode")]
        public string Passcode
        {
            get;
            set;
        }
    }
}
