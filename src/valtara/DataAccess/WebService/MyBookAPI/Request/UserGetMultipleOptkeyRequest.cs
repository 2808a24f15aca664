/*
 * Request body asking for keys of several books at once by token and book id list.
 */
namespace valtara.DataAccess.WebService.MyBookAPI.Request
{
    using valtara.DataAccess.WebService.Base;
    using Newtonsoft.Json;

    internal class UserGetMultipleOptkeyRequest : BaseRequest
    {
        public UserGetMultipleOptkeyRequest(string token, string[] bookIdList)
        {
            this.Token = token;
            // The array is serialized under the singular key "book_id", not "book_id_list" as in
            // the sibling list requests.
            this.BookIdList = bookIdList;
        }

        #region Http Parameter
        /// <summary>
        /// The user token
        /// </summary>
        [JsonProperty("token")]
        public string Token { get; set; }

        /// <summary>
        /// The list of book ID
        /// </summary>
        [JsonProperty("book_id")]
        public string[] BookIdList { get; set; }
        #endregion
    }
}
