namespace valtara.DataAccess.WebService.MyBookAPI.Request
{
    using valtara.DataAccess.WebService.Base;
    using Newtonsoft.Json;

    /// <summary>
    /// Book ids here are ints, while delete and mark-finished use strings.
    /// </summary>
    internal class UserMoveBookFromMyCloudToArchiveRequest : BaseRequest
    {
        public UserMoveBookFromMyCloudToArchiveRequest(string token, int[] bookIdList)
        {
            this.Token = token;
            this.BookIdList = bookIdList;
        }

        #region Http Parameter
        /// <summary>
        /// User token
        /// </summary>
        [JsonProperty("token")]
        public string Token { get; set; }

        /// <summary>
        /// The list of book ID to be moved to the archive
        /// </summary>
        [JsonProperty("book_id_list")]
        public int[] BookIdList { get; set; }
        #endregion
    }
}
