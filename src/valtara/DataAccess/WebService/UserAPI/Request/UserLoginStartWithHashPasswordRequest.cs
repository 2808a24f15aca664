/*
 * Login request body with a device id, device name, username and a transformed password, sent
 * under hash_password instead of password.
 */
using valtara.DataAccess.WebService.Base;

namespace valtara.DataAccess.WebService.UserAPI.Request
{
    class UserLoginStartWithHashPasswordRequest : BaseRequest
    {
        public UserLoginStartWithHashPasswordRequest(string deviceID, string deviceName, string username, string password)
        {
            this.DeviceId = deviceID;
            this.DeviceName = deviceName;
            this.Username = username;
            // At construction the raw password is replaced by the result of
            // TextCrypto.ComputeMd5Hex, so the plain text is never kept on this object; assigning
            // Password later skips that step.
            this.Password = TextCrypto.ComputeMd5Hex(password);
        }

        [Newtonsoft.Json.JsonProperty("device_id")]
        public string DeviceId
        {
            get;
            set;
        }
        [Newtonsoft.Json.JsonProperty("device_name")]
        public string DeviceName { get; set; }

        [Newtonsoft.Json.JsonProperty("username")]
        public string Username { get; set; }

        [Newtonsoft.Json.JsonProperty("hash_password")]
        public string Password { get; set; }
    }
}
