/*
 * Reads only the user_email value from the reply into email.
 */
using Newtonsoft.Json;

namespace valtara.DataAccess.WebService.UserAPI.Response
{
    class UserEnableMFAResponse
    {
        [JsonProperty("user_email")]
        public string email;
    }
}
