/*
 * Request body for changing a password. It sends the session token, the current, new and
 * confirmation passwords, a passcode, and an int flag named is_hash_password. Nothing here hashes
 * or compares the passwords; each value goes out exactly as passed.
 */
using valtara.DataAccess.WebService.Base;
namespace valtara.DataAccess.WebService.UserAPI.Request
{
    class ChangePasswordRequest : BaseRequest
    {
        /// <summary>
        /// All five string arguments are positional, so swapping two of them still compiles; keep
        /// call sites in this order.
        /// </summary>
        public ChangePasswordRequest(string token, string currentPassword, string newPassword, string confirmPassword, int isHashPassword, string passcode)
        {
            this.Token = token;
            this.CurrentPassword = currentPassword;
            this.NewPassword = newPassword;
            this.ConfirmPassword = confirmPassword;
            this.IsHashPassword = isHashPassword;
            this.Passcode = passcode;
        }

        [Newtonsoft.Json.JsonProperty("token")]
        public string Token
        {
            get;
            set;
        }

        [Newtonsoft.Json.JsonProperty("current_password")]
        public string CurrentPassword { get; set; }

        [Newtonsoft.Json.JsonProperty("new_password")]
        public string NewPassword { get; set; }

        [Newtonsoft.Json.JsonProperty("confirm_password")]
        public string ConfirmPassword { get; set; }

        [Newtonsoft.Json.JsonProperty("is_hash_password")]
        public int IsHashPassword { get; set; }

        [Newtonsoft.Json.JsonProperty("passcode")]
        public string Passcode { get; set; }
    }
}
