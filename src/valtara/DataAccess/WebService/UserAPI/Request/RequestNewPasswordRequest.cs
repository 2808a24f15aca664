/*
 * Request body carrying only a username, under the key username, to ask for a new password.
 */
using valtara.DataAccess.WebService.Base;
namespace valtara.DataAccess.WebService.UserAPI.Request
{
    class RequestNewPasswordRequest : BaseRequest
    {
        public RequestNewPasswordRequest(string username)
        {
            this.Username = username;
        }

        [Newtonsoft.Json.JsonProperty("username")]
        public string Username { get; set; }
       
    }
}
