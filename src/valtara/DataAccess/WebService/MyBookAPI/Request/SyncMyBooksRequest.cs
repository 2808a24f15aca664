/*
 * Request body for paging through the user's books from the server, filtered by content type and
 * tied to a book list version. Each instance fixes the bundle-support flag to "1" and the cloud
 * flag to "0", so only token, version, content types and page vary per call.
 */
namespace valtara.DataAccess.WebService.MyBookAPI.Request
{
    using valtara.DataAccess.WebService.Base;
    using Newtonsoft.Json;
    using System;

    /// <summary>
    /// SyncMyBooksRequest model.
    /// </summary>
    /// <seealso cref="BaseRequest" />
    internal class SyncMyBooksRequest : BaseRequest
    {
        /// <summary>
        /// Public so callers can start paging from the same first page that the constructor
        /// defaults to.
        /// </summary>
        public const int FIRST_PAGE_NO = 1;
        /// <summary>
        /// The server expects these flags as strings, hence string constants instead of ints.
        /// </summary>
        private const string SHOW_BUNDLE_TYPE_SUPPORT = "1";
        private const string SHOW_BOOKS_IN_CLOUD = "0";

        public SyncMyBooksRequest(string token, string version, string[] contentTypeList, int pageNo = FIRST_PAGE_NO)
        {
            this.Token = token;
            this.Version = version;
            this.ContentTypeList = contentTypeList;
            // The page number is sent as text, for example the default 1 becomes "1"; negative or
            // zero values are formatted the same way, without checks.
            this.PageNo = string.Format("{0}", pageNo);
            this.ShowBundleTypeSupport = SHOW_BUNDLE_TYPE_SUPPORT;
            this.ShowBooksInCloud = SHOW_BOOKS_IN_CLOUD;
        }

        #region Http Parameters
        /// <summary>
        /// User token
        /// </summary>
        [JsonProperty("token")]
        public string Token { get; set; }

        /// <summary>
        /// Book version
        /// </summary>
        [JsonProperty("version")]
        public string Version { get; set; }

        /// <summary>
        /// Content type filter: 2 - pdf, 4 - pdf big opt, 1 - epub
        /// </summary>
        [JsonProperty("content_type_list")]
        public string[] ContentTypeList { get; set; }

        /// <summary>
        /// Serialized as a string because the constructor formats it from int.
        /// </summary>
        [JsonProperty("page_no")]
        public string PageNo { get; set; }

        [JsonProperty("show_bundle_type_support")]
        public string ShowBundleTypeSupport { get; set; }


        [JsonProperty("show_books_in_cloud")]
        public string ShowBooksInCloud { get; set; }
        #endregion
    }
}
