namespace valtara.DataAccess.WebService.ConsentAPI.Request
{
    using valtara.DataAccess.WebService.Base;
    using Newtonsoft.Json;

    /// <summary>
    /// Gets the consent list; non_select_only chooses whether only unselected items or all items
    /// come back.
    /// </summary>
    internal class UserGetConsentRequest : BaseRequest
    {
        public UserGetConsentRequest(string token, int non_select_only)
        {
            this.Token = token;
            // Per the property comment, pass 1 for unselected only and 0 for all.
            this.NonSelectOnly = non_select_only;
        }

        #region Http Parameter
        /// <summary>
        /// Encrypted token string
        /// </summary>
        [JsonProperty("token")]
        public string Token { get; set; }

        /// <summary>
        /// non_select_only = 1, will show only not select
        /// consent in current available consent list
        /// non_select_only = 0, will show all current available
        /// consent in current available consent list
        /// </summary>
        [JsonProperty("non_select_only")]
        public int NonSelectOnly { get; set; }
        #endregion
    }
}
