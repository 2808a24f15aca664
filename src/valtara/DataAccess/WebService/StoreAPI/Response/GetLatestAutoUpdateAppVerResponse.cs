/*
 * Auto-update reply for the UWP build: the latest version string, two download URLs, and a flag
 * saying whether an update is needed.
 */
using Newtonsoft.Json;

namespace valtara.DataAccess.WebService.StoreAPI.Response
{
    class GetLatestAutoUpdateAppVerResponse
    {
        [JsonProperty("uwp_auto_update_app_ver")]
        public string UWPAutoUpdateAppVer;

        [JsonProperty("uwp_auto_update_app_url")]
        public string UWPAutoUpdateAppUrl;

        [JsonProperty("uwp_auto_update_app_url_direct")]
        public string UWPAutoUpdateAppUrlDirect;

        [JsonProperty("uwp_need_update_app")]
        public bool UWPNeedUpdateApp;
    }
}
