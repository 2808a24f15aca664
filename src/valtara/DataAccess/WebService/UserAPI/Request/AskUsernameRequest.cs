/*
 * Request body carrying only an email address, serialized under the key email.
 */
using valtara.DataAccess.WebService.Base;
namespace valtara.DataAccess.WebService.UserAPI.Request
{
    class AskUsernameRequest : BaseRequest
    {
        public AskUsernameRequest(string email)
        {
            this.Email = email;
        }

        [Newtonsoft.Json.JsonProperty("email")]
        public string Email { get; set; }
    }
}
