/*
 * Request body asking for the newest auto-update app version; it sends the device id and the OS
 * version under device_id and os_version.
 */
using valtara.DataAccess.WebService.Base;
using Newtonsoft.Json;

namespace valtara.DataAccess.WebService.StoreAPI.Request
{
    class GetLatestAutoUpdateAppVerRequest : BaseRequest
    {
        public GetLatestAutoUpdateAppVerRequest(string deviceId, string osVersion)
        {
            this.DeviceId = deviceId;
            this.OsVersion = osVersion;
        }

        [JsonProperty("device_id")]
        public string DeviceId { get; set; }

        [JsonProperty("os_version")]
        public string OsVersion { get; set; }
    }
}
