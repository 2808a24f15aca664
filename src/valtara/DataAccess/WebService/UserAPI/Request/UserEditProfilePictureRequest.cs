/*
 * Request body for changing the profile picture: the session token and the image as a string under
 * user_logo_file_base64. Nothing here encodes the image, so the string goes out exactly as given.
 */
using valtara.DataAccess.WebService.Base;
namespace valtara.DataAccess.WebService.UserAPI.Request
{
    class UserEditProfilePictureRequest : BaseRequest
    {
        public UserEditProfilePictureRequest(string token, string userLogoFile)
        {
            this.Token = token;
            this.UserLogoFile = userLogoFile;
        }

        [Newtonsoft.Json.JsonProperty("token")]
        public string Token { get; set; }

        [Newtonsoft.Json.JsonProperty("user_logo_file_base64")]
        public string UserLogoFile { get; set; }
    }
}
