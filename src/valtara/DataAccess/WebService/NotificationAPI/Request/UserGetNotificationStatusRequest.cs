/*
 * Request body asking for one user's notification status within an app domain; both values are set
 * once through the constructor and carry no JsonProperty attribute, so their property names act as
 * the keys.
 */
using valtara.DataAccess.WebService.Base;

namespace valtara.DataAccess.WebService.NotificationAPI.Request
{
    class UserGetNotificationStatusRequest : BaseRequest
    {
        public UserGetNotificationStatusRequest(string AppDomain, int UserId)
        {
            this.app_domain = AppDomain;
            this.user_id = UserId;
        }

        public int user_id { get; set; }
        public string app_domain { get; set; }
    }

}
