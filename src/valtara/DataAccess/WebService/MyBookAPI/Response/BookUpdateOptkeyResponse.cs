/*
 * Response model for a refreshed book key, carrying key, path, type, sizes and audio chapters for
 * the primary file and an alternate variant.
 */
namespace valtara.DataAccess.WebService.MyBookAPI.Response
{
    using valtara.Business.MyBook.Model;
    using valtara.DataAccess.WebService.Base;
    using Newtonsoft.Json;
    using System.Collections.Generic;


    internal class BookUpdateOptkeyResponse
    {
        public BookUpdateOptkeyResponse()
        {
        }

        /// <summary>
        /// book_id is the only non-nullable number, so a reply without it gives 0 rather than null.
        /// </summary>
        public int book_id { get; set; }
        public int? page_count { get; set; }
        public int? pack_size { get; set; }
        public int? alter_page_count { get; set; }
        public int? alter_pack_size { get; set; }
        public int? audio_duration { get; set; }
        public int? audio_chapter_count { get; set; }
        public List<AudioChapter> audio_chapter_list { get; set; }
        public string opt_key { get; set; }
        public string book_path { get; set; }
        public string file_type { get; set; }
        public string content_type { get; set; }
        public string alter_opt_key { get; set; }
        public string alter_book_path { get; set; }
        public string alter_file_type { get; set; }
        /// <summary>
        /// Parsed through BoolJsonConverter, like the same field in the download-start response.
        /// </summary>
        [JsonConverter(typeof(BoolJsonConverter))]
        public bool? alter_is_available { get; set; }
    }
}
