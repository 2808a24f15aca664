namespace valtara.DataAccess.WebService.MyBookAPI.Request
{
    using valtara.DataAccess.WebService.Base;
    using Newtonsoft.Json;
    using System;

    internal class UserSetCurrentReadingPageRequest : BaseRequest
    {
        
        /// <summary>
        /// Position only: the reading statistics stay null and are left out of the JSON.
        /// </summary>
        public UserSetCurrentReadingPageRequest(string token, string bookId, string currentPagePdf, string currentChapterEpub, string currentPositionEpub)
        {
            this.token = token;
            this.book_id = bookId;
            this.current_page_pdf = currentPagePdf;
            this.current_chapter_epub = currentChapterEpub;
            this.current_position_epub = currentPositionEpub;
        }

        /// <summary>
        /// Adds the reading statistics on top of the base constructor, which runs first to set the
        /// position fields.
        /// </summary>
        public UserSetCurrentReadingPageRequest(string token, string bookId, string currentPagePdf, string currentChapterEpub, string currentPositionEpub, string readingTime, string readingPageCount, string readingInfo)
            : this(token, bookId, currentPagePdf, currentChapterEpub, currentPositionEpub)
        {
            this.reading_time = readingTime;
            this.reading_page_count = readingPageCount;
            this.reading_info = readingInfo;
        }
        #region Http Parameters
        /// <summary>
        /// These fields have no NullValueHandling, so a null is sent as a JSON null.
        /// </summary>
        public string token { get; set; }
        public string book_id { get; set; }
        public string current_page_pdf { get; set; }
        public string current_chapter_epub { get; set; }
        public string current_position_epub { get; set; }

        /// <summary>
        /// Reading time in seconds.
        /// Ignore if not record.
        /// </summary>
        [JsonProperty("reading_time", NullValueHandling = NullValueHandling.Ignore)]
        public string reading_time { get; set; }

        /// <summary>
        /// Array of number of pages read, comma-separated. Each number must be greater than 0.
        /// Ignore if not record.
        /// </summary>
        [JsonProperty("reading_page_count", NullValueHandling = NullValueHandling.Ignore)]
        public string reading_page_count { get; set; }

        /// <summary>
        /// Array of reading information. Each information must be in correct order and separated by pipe ("|"). The following is the information details for PDF and EPUB respectively.
        /// Ignore if not record.
        /// </summary>
        [JsonProperty("reading_info", NullValueHandling = NullValueHandling.Ignore)]
        public string reading_info { get; set; }
        #endregion
    }
}
