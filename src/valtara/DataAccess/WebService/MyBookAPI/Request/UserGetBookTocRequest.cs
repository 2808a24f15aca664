/*
 * Request body carrying only the book id for fetching a table of contents.
 */
namespace valtara.DataAccess.WebService.MyBookAPI.Request
{
    using valtara.DataAccess.WebService.Base;

    /// <summary>
    /// Does not derive from BaseRequest, so no token or app fields are sent with it.
    /// </summary>
    internal class UserGetBookTocRequest
    {
        public UserGetBookTocRequest(string bookId)
        {
            this.book_id = bookId;
        }
        #region Http Parameters
        /// <summary>
        /// The id of the book.
        /// </summary>
        public string book_id { get; set; }
        #endregion
    }
}
