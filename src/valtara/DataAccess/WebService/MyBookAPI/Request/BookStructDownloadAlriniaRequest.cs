/*
 * Request body with a book id and token, both strings, for downloading a book structure.
 */
namespace valtara.DataAccess.WebService.MyBookAPI.Request
{
    using valtara.DataAccess.WebService.Base;

    internal class BookStructDownloadAlriniaRequest : BaseRequest
    {
        /// <summary>
        /// The book id comes first and the token second, the reverse of most sibling constructors.
        /// </summary>
        public BookStructDownloadAlriniaRequest(string bookId, string token)
        {
            this.book_id = bookId;
            this.token = token;
        }
        #region Http Parameters
        public string book_id { get; set; }
        public string token { get; set; }
        #endregion

    }
}
