/*
 * Request body for updating a user's profile. It carries contact details, names, gender, birthday,
 * a password with its hash flag, a display name, tokens from external sign-in services, a code, a
 * phone number, a review flag and a passcode. The constructor copies each argument into a property
 * whose JSON key is fixed by its attribute.
 */
using valtara.DataAccess.WebService.Base;
namespace valtara.DataAccess.WebService.UserAPI.Request
{
    class SetUserInfoAlriniaRequest : BaseRequest
    {
        /// <summary>
        /// Fourteen string parameters and three ints share one positional list. googleToken sits
        /// between code and phone rather than next to the other tokens, so calls must follow this
        /// order exactly or values land under the wrong keys.
        /// </summary>
        public SetUserInfoAlriniaRequest(string token, string email , string firstname, string lastname, int gender , string birthday , string password
            , string display_name, int is_hash_password , string facebook_token , string line_access_token , 
            string id_token , string code, string googleToken, string phone , int anonymous_review, string passcode)
        {
            this.Token = token;
            this.Email = email;
            this.FirstName = firstname;
            this.LastName = lastname;
            this.Gender = gender;
            this.BirthDay = birthday;
            this.Password = password;
            this.DisplayName = display_name;
            this.IsHastPassword = is_hash_password;
            this.FacebookToken = facebook_token;
            this.LineAccessToken = line_access_token;
            this.IdToken = id_token;
            this.Code = code;
            this.Phone = phone;
            this.AnonyMousReview = anonymous_review;
            // The googleToken argument is sent under google_id_token, separately from id_token.
            this.GoogleIdToken = googleToken;
            this.Passcode = passcode;
        }

        [Newtonsoft.Json.JsonProperty("token")]
        public string Token
        {
            get;
            set;
        }

        [Newtonsoft.Json.JsonProperty("email")]
        public string Email { get; set; }

        [Newtonsoft.Json.JsonProperty("firstname")]
        public string FirstName { get; set; }

        [Newtonsoft.Json.JsonProperty("lastname")]
        public string LastName { get; set; }

        [Newtonsoft.Json.JsonProperty("gender")]
        public int Gender { get; set; }

        [Newtonsoft.Json.JsonProperty("birthday")]
        public string BirthDay { get; set; }

        [Newtonsoft.Json.JsonProperty("password")]
        public string Password { get; set; }

        [Newtonsoft.Json.JsonProperty("display_name")]
        public string DisplayName { get; set; }

        /// <summary>
        /// This int travels with Password under is_hash_password; nothing in this class hashes the
        /// password itself.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("is_hash_password")]
        public int IsHastPassword { get; set; }

        [Newtonsoft.Json.JsonProperty("facebook_token")]
        public string FacebookToken { get; set; }

        [Newtonsoft.Json.JsonProperty("line_access_token")]
        public string LineAccessToken { get; set; }

        [Newtonsoft.Json.JsonProperty("phone")]
        public string Phone { get; set; }

        [Newtonsoft.Json.JsonProperty("code")]
        public string Code { get; set; }

        [Newtonsoft.Json.JsonProperty("id_token")]
        public string IdToken { get; set; }

        [Newtonsoft.Json.JsonProperty("google_id_token")]
        public string GoogleIdToken { get; set; }

        [Newtonsoft.Json.JsonProperty("anonymous_review")]
        public int AnonyMousReview { get; set; }

        [Newtonsoft.Json.JsonProperty("passcode")]
        public string Passcode { get; set; }
    }
}
