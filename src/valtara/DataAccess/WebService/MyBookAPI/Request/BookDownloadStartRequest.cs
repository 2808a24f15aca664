/*
 * Request body reporting the start of a book download by token and numeric book id.
 */
namespace valtara.DataAccess.WebService.MyBookAPI.Request
{
    using valtara.DataAccess.WebService.Base;

    internal class BookDownloadStartRequest : BaseRequest
    {
        public BookDownloadStartRequest(string token, int bookId)
        {
            this.token = token;
            // The book id is an int here, while several sibling requests send it as a string.
            this.book_id = bookId;
        }
        #region Http Parameters
        /// <summary>
        /// User token
        /// </summary>
        public string token { get; set; }

        /// <summary>
        /// The identifier of book
        /// </summary>
        public int book_id { get; set; }
        #endregion
    }
}
