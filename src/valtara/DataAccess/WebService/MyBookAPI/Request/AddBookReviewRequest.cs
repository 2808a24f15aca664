/*
 * Request body for posting a book review with rating, text and a spoiler flag, alongside the
 * token.
 */
namespace valtara.DataAccess.WebService.MyBookAPI.Request
{
    using valtara.DataAccess.WebService.Base;

    internal class AddBookReviewRequest : BaseRequest
    {
        public AddBookReviewRequest(string token, string bookId, string rating, string review_detail, int is_spoiled)
        {
            this.token = token;
            this.book_id = bookId;
            this.rating = rating;
            this.review_detail = review_detail;
            this.is_spoiled = is_spoiled;
        }
        #region Http Parameter
        /// <summary>
        /// These properties have no JsonProperty attributes, so their lowercase names are used as
        /// they stand as the keys.
        /// </summary>
        public string token { get; set; }
        public string book_id { get; set; }
        public string rating { get; set; }
        public string review_detail { get; set; }
        /// <summary>
        /// The spoiler flag is an int instead of a bool.
        /// </summary>
        public int is_spoiled { get; set; }
        #endregion

    }
}
