namespace valtara.DataAccess.WebService.MyBookAPI.Request
{
    using valtara.DataAccess.WebService.Base;
    using Newtonsoft.Json;

    /// <summary>
    /// Deletes several books with a single request.
    /// </summary>
    internal class DeleteFromMyBookRequest : BaseRequest
    {
        public DeleteFromMyBookRequest(string token, string[] bookIdList)
        {
            this.Token = token;
            // The array is stored by reference; a null array is sent as a JSON null.
            this.BookIdList = bookIdList;
        }

        #region Http Parameters
        /// <summary>
        /// User token
        /// </summary>
        [JsonProperty("token")]
        public string Token { get; set; }

        /// <summary>
        /// The list of book ID to be deleted
        /// </summary>
        [JsonProperty("book_id_list")]
        public string[] BookIdList { get; set; }
        #endregion
    }
}
