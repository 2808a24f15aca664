/*
 * Request body that links the signed-in account to a Facebook login, sending the session token,
 * Facebook token and app id under token, facebook_token and app_id. It derives from no base class.
 */
namespace valtara.DataAccess.WebService.UserAPI.Request
{
    class UserMatchUserToFacebookRequest
    {
        public UserMatchUserToFacebookRequest(string token, string facebookToken, string appId)
        {
            this.Token = token;
            this.FacebookToken = facebookToken;
            this.AppId = appId;
        }

        [Newtonsoft.Json.JsonProperty("token")]
        public string Token { get; set; }

        [Newtonsoft.Json.JsonProperty("facebook_token")]
        public string FacebookToken { get; set; }

        [Newtonsoft.Json.JsonProperty("app_id")]
        public string AppId { get; set; }

    }
}
