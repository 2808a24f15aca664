/*
 * Response model for one PDF table-of-contents entry, mapping JSON keys to properties.
 */
namespace valtara.DataAccess.WebService.MyBookAPI.Response
{
    using valtara.DataAccess.WebService.Base;
    using Newtonsoft.Json;


    internal class PdfToc
    {
        public PdfToc()
        {
        }

        [JsonProperty("seq_id")]
        public int SeqId { get; set; }

        [JsonProperty("level")]
        public int Level { get; set; }

        /// <summary>
        /// The JSON key page_no is read into PageNumber, and SeqId and Level come from seq_id and
        /// level.
        /// </summary>
        [JsonProperty("page_no")]
        public int PageNumber { get; set; }

        [JsonProperty("title")]
        public string Title { get; set; }

    }
}
