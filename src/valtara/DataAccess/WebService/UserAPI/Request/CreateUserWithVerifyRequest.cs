/*
 * Request body for creating an account together with a verification code. It carries the login
 * name, password, names, gender, birthday, email, newsletter choice, display name, external
 * sign-in ids and an agreement flag. The constructor copies each argument into a property with a
 * snake_case JSON key.
 */
using valtara.DataAccess.WebService.Base;
namespace valtara.DataAccess.WebService.UserAPI.Request
{
    class CreateUserWithVerifyRequest : BaseRequest
    {
        /// <summary>
        /// Eleven of the fifteen parameters are strings and four are ints, so arguments in the
        /// wrong position still compile; match this order exactly. Gender, news_letter,
        /// is_hash_password and accept_agreement are sent as ints, not booleans.
        /// </summary>
        public CreateUserWithVerifyRequest(string facebook_id, string username, string password, string firstname, string lastname, int gender, string birthday, string email, int news_letter, string verify_code, string display_name, int is_hash_password , string customer_mobile_id , string line_user_id , int accept_agreement)
        {
            this.FacebookID = facebook_id;
            this.Username = username;
            this.Password = password;
            this.FirstName = firstname;
            this.LastName = lastname;
            this.Gender = gender;
            this.BirthDay = birthday;
            this.Email = email;
            this.NewsLetter = news_letter;
            this.VerifyCode = verify_code;
            this.DisplayName = display_name;
            this.IsHastPassword = is_hash_password;
            this.CustomerMobileID = customer_mobile_id;
            this.LineUserID = line_user_id;
            this.AcceptAgreement = accept_agreement;
        }

        [Newtonsoft.Json.JsonProperty("facebook_id")]
        public string FacebookID
        {
            get;
            set;
        }

        [Newtonsoft.Json.JsonProperty("username")]
        public string Username { get; set; }

        [Newtonsoft.Json.JsonProperty("password")]
        public string Password { get; set; }

        [Newtonsoft.Json.JsonProperty("firstname")]
        public string FirstName { get; set; }

        [Newtonsoft.Json.JsonProperty("lastname")]
        public string LastName { get; set; }

        [Newtonsoft.Json.JsonProperty("gender")]
        public int Gender { get; set; }

        /// <summary>
        /// The birthday is sent as the string it was given; no date format is applied here.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("birthday")]
        public string BirthDay { get; set; }

        [Newtonsoft.Json.JsonProperty("email")]
        public string Email { get; set; }

        [Newtonsoft.Json.JsonProperty("news_letter")]
        public int NewsLetter { get; set; }

        [Newtonsoft.Json.JsonProperty("verify_code")]
        public string VerifyCode { get; set; }

        [Newtonsoft.Json.JsonProperty("display_name")]
        public string DisplayName { get; set; }


        /// <summary>
        /// The property is spelled IsHastPassword, while its JSON key is is_hash_password.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("is_hash_password")]
        public int IsHastPassword { get; set; }

        [Newtonsoft.Json.JsonProperty("customer_mobile_id")]
        public string CustomerMobileID
        {
            get;
            set;
        }

        [Newtonsoft.Json.JsonProperty("line_user_id")]
        public string LineUserID { get; set; }

        [Newtonsoft.Json.JsonProperty("accept_agreement")]
        public int AcceptAgreement { get; set; }
    }
}
