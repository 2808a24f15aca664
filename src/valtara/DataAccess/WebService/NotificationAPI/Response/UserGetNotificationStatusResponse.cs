/*
 * Notification status returned by the server: paging position, version, item count, the newest
 * notification ids, the oldest page, and when data was last cleared.
 */
using Newtonsoft.Json;
using System;

namespace valtara.DataAccess.WebService.NotificationAPI.Response
{
    class UserGetNotificationStatusResponse
    {
        public UserGetNotificationStatusResponse()
        {

        }
        /// <summary>
        /// All numbers and the date are nullable, so keys absent from the JSON stay null instead of
        /// zero.
        /// </summary>
        public int? page { get; set; }
        public string version { get; set; }
        public int? count { get; set; }

        [JsonProperty("latest_id")]
        public int? lastestId { get; set; }

        [JsonProperty("latest_receive_id")]
        public int? lastestReceiveId { get; set; }

        [JsonProperty("oldest_page")]
        public int? oldestPage { get; set; }

        [JsonProperty("latest_clear_data_date")]
        public DateTime? latestClearDataDate { get; set; }
    }
}
