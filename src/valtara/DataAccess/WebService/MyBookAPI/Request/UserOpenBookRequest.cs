/*
 * Request body reporting that a book was opened, using the token and an int book id under their
 * lowercase property names.
 */
namespace valtara.DataAccess.WebService.MyBookAPI.Request
{
    using valtara.DataAccess.WebService.Base;

    internal class UserOpenBookRequest : BaseRequest
    {
        public UserOpenBookRequest(string token, int bookId)
        {
            this.token = token;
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
