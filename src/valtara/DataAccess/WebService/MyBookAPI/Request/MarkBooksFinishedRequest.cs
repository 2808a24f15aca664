namespace valtara.DataAccess.WebService.MyBookAPI.Request
{
    using valtara.DataAccess.WebService.Base;
    using Newtonsoft.Json;

    /// <summary>
    /// Marks several books finished with a single request.
    /// </summary>
    internal class MarkBooksFinishedRequest : BaseRequest
    {
        public MarkBooksFinishedRequest(string token, string[] bookIdList)
        {
            this.Token = token;
            // The array is stored by reference; a null array is sent as a JSON null, not an empty
            // list.
            this.BookIdList = bookIdList;
        }

        #region Http Parameters
        /// <summary>
        /// User token
        /// </summary>
        [JsonProperty("token")]
        public string Token { get; set; }

        /// <summary>
        /// The list of book ID to be marked as finished
        /// </summary>
        [JsonProperty("book_id_list")]
        public string[] BookIdList { get; set; }
        #endregion
    }
}
