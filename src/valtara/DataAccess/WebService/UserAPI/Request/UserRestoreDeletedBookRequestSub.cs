using valtara.DataAccess.WebService.Base;
using Newtonsoft.Json;

namespace valtara.DataAccess.WebService.UserAPI.Request
{
    /// <summary>
    /// The restore request as it is sent: the ids encoded, the token as it is.
    /// </summary>
    class UserRestoreDeletedBookRequestSub : BaseRequest
    {
        public UserRestoreDeletedBookRequestSub(string ubookid, string istc, string authorization_token)
        {
            this.BookId = ubookid;
            this.BookIdList = istc;
            this.Token = authorization_token;
        }

        [JsonProperty("token")]
        public string Token { get; set; }
        [JsonProperty("book_id")]
        public string BookId { get; set; }
        [JsonProperty("book_id_list")]
        public string BookIdList { get; set; }
    }
}
