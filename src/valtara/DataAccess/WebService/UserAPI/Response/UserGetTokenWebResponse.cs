/*
 * Reads only the token value from the reply into Token.
 */
using Newtonsoft.Json;

namespace valtara.DataAccess.WebService.UserAPI.Response
{
    class UserGetTokenWebResponse
    {

        [JsonProperty("token")]
        public string Token;
    }
}
