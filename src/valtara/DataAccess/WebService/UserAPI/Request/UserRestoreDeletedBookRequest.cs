/*
 * Request body for restoring deleted books: a token, one book id and an optional id array, plus
 * read-only string views of the same data.
 */
using valtara.DataAccess.WebService.Base;
using Newtonsoft.Json;

namespace valtara.DataAccess.WebService.UserAPI.Request
{
    class UserRestoreDeletedBookRequest : BaseRequest
    {
        public UserRestoreDeletedBookRequest(string token, int bookId, int[] bookIdList)
        {
            this.Token = token;
            this.BookId = bookId;
            this.BookIdList = bookIdList;
        }

        [JsonProperty("token")]
        public string Token { get; set; }
        [JsonProperty("book_id")]
        public int BookId { get; set; }
        [JsonProperty("book_id_list")]
        public int[] BookIdList { get; set; }

        // The names UserApiClient reads them under.
        public string u_book_id => BookId.ToString();
        /// <summary>
        /// Joins the ids with commas, so {3, 7} becomes "3,7"; a null array gives null and an empty
        /// array gives an empty string.
        /// </summary>
        public string simple_telecode => BookIdList == null ? null : string.Join(",", BookIdList);
        public string authorization_token => Token;
    }
}
