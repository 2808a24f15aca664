namespace valtara.DataAccess.WebService.CommentAPI.Request
{
    using valtara.DataAccess.WebService.Base;
    using Newtonsoft.Json;

    /// <summary>
    /// Posts a review. All values are sent as given, with no checks here.
    /// </summary>
    internal class UserAddCommentRequest : BaseRequest
    {
        public UserAddCommentRequest(string token, string title_edition_guid, int user_id_publisher, string display_name,
            string comment_message, string rating)
        {
            this.Token = token;
            this.TitleEditionGuid = title_edition_guid;
            // The publisher's user id as an int, not the reviewer's id.
            this.UserIdPublisher = user_id_publisher;
            this.DisplayName = display_name;
            this.CommentMessage = comment_message;
            // Rating is sent as text; the property's own comment says it runs from 1 to 5, but
            // this constructor does not check that.
            this.Rating = rating;
        }

        #region Http Parameter
        /// <summary>
        /// User token string
        /// </summary>
        [JsonProperty("token")]
        public string Token { get; set; }

        /// <summary>
        /// The book guid of the review
        /// </summary>
        [JsonProperty("title_edition_guid")]
        public string TitleEditionGuid { get; set; }

        /// <summary>
        /// The book owner of the review
        /// </summary>
        [JsonProperty("user_id_publisher")]
        public int UserIdPublisher { get; set; }

        /// <summary>
        /// The name of the user who writes the review.
        /// </summary>
        [JsonProperty("display_name")]
        public string DisplayName { get; set; }

        /// <summary>
        /// The review text.
        /// </summary>
        [JsonProperty("comment_message")]
        public string CommentMessage { get; set; }

        /// <summary>
        /// The rating in range of 1 - 5
        /// </summary>
        [JsonProperty("rating")]
        public string Rating { get; set; }
        #endregion
    }
}
