/*
 * Reads only the token value from the reply into Token.
 */
using Newtonsoft.Json;

namespace valtara.DataAccess.WebService.UserAPI.Response
{
    class UserVerify2FAPasscodeResponse
    {

        [JsonProperty("token")]
        public string Token;
    }
}
