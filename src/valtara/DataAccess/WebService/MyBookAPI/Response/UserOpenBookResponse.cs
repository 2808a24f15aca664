/*
 * Carries the saved reading place returned when a book is opened: a page for PDF, a chapter and
 * position for EPUB, seconds for audio, the date each format was last read, and the server's
 * clock.
 */
using System;
using Newtonsoft.Json;

namespace valtara.DataAccess.WebService.MyBookAPI.Response
{
    class UserOpenBookResponse
    {
        /// <summary>
        /// Every field is nullable, so a key that is missing or null in the JSON leaves null rather
        /// than zero.
        /// </summary>
        [JsonProperty("current_page_pdf")]
        public Nullable<int> CurrentPagePDF;

        [JsonProperty("current_chapter_epub")]
        public Nullable<int> CurrentPageEpub;

        [JsonProperty("current_position_epub")]
        public Nullable<int> CurrentPositionEpub;

        [JsonProperty("current_sec_audio")]
        public Nullable<int> CurrentSecAudio;

        [JsonProperty("reading_pdf_date")]
        public Nullable<DateTime> ReadingPDFDate;

        [JsonProperty("reading_epub_date")]
        public Nullable<DateTime> ReadingEpubDate;

        [JsonProperty("reading_audio_date")]
        public Nullable<DateTime> ReadingAudioDate;

        [JsonProperty("server_datetime")]
        public Nullable<DateTime> ServerDateTime;
    }
}
