/*
 * Request body asking the server to sync the user's collections, sending the token and the locally
 * held list version alongside the inherited app fields.
 */
namespace valtara.DataAccess.WebService.CollectionAPI.Request
{
    using valtara.DataAccess.WebService.Base;
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;

    internal class UserSyncMyCollectionRequest : BaseRequest
    {
        public UserSyncMyCollectionRequest(string token, string version)
        {
            this.Token = token;
            // The version is passed as a string and sent unchanged under the "version" key.
            this.Version = version;
        }

        #region Http Parameters
        /// <summary>
        /// User token
        /// </summary>
        [JsonProperty("token")]
        public string Token { get; set; }

        /// <summary>
        /// List version
        /// </summary>
        [JsonProperty("version")]
        public string Version { get; set; }
        #endregion
    }
}
