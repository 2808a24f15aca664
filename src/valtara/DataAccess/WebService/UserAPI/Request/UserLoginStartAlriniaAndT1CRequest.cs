/*
 * Login request body carrying a device id and name plus a username and password. Unlike the
 * hash-password login request, this one stores the password as passed and sends it under the key
 * password.
 */
using valtara.DataAccess.WebService.Base;
namespace valtara.DataAccess.WebService.UserAPI.Request
{
    class UserLoginStartAlriniaAndT1CRequest : BaseRequest
    {
        /// <summary>
        /// Four string parameters in a fixed order; swapping the device and user values still
        /// compiles.
        /// </summary>
        public UserLoginStartAlriniaAndT1CRequest(string deviceID, string deviceName, string username, string password)
        {
            this.DeviceId = deviceID;
            this.DeviceName = deviceName;
            this.Username = username;
            this.Password = password;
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

        [Newtonsoft.Json.JsonProperty("password")]
        public string Password { get; set; }
    }
}
