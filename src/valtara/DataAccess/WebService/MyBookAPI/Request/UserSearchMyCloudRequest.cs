namespace valtara.DataAccess.WebService.MyBookAPI.Request
{
    using valtara.DataAccess.WebService.Base;
    using Newtonsoft.Json;
    using System;

    /// <summary>
    /// Searches the cloud library. Page and page size are ints; filter and sort values are text.
    /// </summary>
    internal class UserSearchMyCloudRequest : BaseRequest
    {
        public UserSearchMyCloudRequest(string token, int page_no, string filter_value, string filter_type, int result_per_page, string sortType, string sortBy)
        {
            this.Token = token;
            this.PageNo = page_no;
            this.FilterValue = filter_value;
            // Filter type codes, per the property comment: 1 author, 2 category, 3 keyword.
            this.FilterType = filter_type;
            this.ResultPerPage = result_per_page;
            this.SortType = sortType;
            this.SortBy = sortBy;
        }

        #region Http Parameter
        /// <summary>
        /// User token
        /// </summary>
        [JsonProperty("token")]
        public string Token { get; set; }

        /// <summary>
        /// Page number
        /// </summary>
        [JsonProperty("page_no")]
        public int PageNo { get; set; }


        /// <summary>
        /// Filter value
        /// </summary>
        [JsonProperty("filter_value")]
        public string FilterValue { get; set; }

        /// <summary>
        /// Filter Type, 1 – Author, 2 – Category, 3 – Keyword
        /// </summary>
        [JsonProperty("filter_type")]
        public string FilterType { get; set; }

        /// <summary>
        /// The number of books per page
        /// </summary>
        [JsonProperty("result_per_page")]
        public int ResultPerPage { get; set; }

        /// <summary>
        /// Sort Type
        /// </summary>
        [JsonProperty("sort_type")]
        public string SortType { get; set; }

        /// <summary>
        /// Sort By
        /// </summary>
        [JsonProperty("sort_by")]
        public string SortBy { get; set; }
        #endregion
    }
}
