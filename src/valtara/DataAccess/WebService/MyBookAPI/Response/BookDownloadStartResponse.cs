/*
 * Response model that Json.NET fills from the download-start reply, holding file locations, keys,
 * reading positions, book metadata and status. Nearly all numeric and date fields are nullable, so
 * fields absent from the reply stay null and callers must check them before use.
 */
namespace valtara.DataAccess.WebService.MyBookAPI.Response
{
    using valtara.Business.MyBook.Model;
    using valtara.DataAccess.WebService.Base;
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;


    internal class BookDownloadStartResponse
    {
        public BookDownloadStartResponse()
        {
        }

        /// <summary>
        /// Nullable ints keep a missing value distinct from 0, for example a reply without
        /// page_count leaves it null.
        /// </summary>
        public int? page_count { get; set; }
        public int? pack_size { get; set; }
        public string opt_key { get; set; }
        public string book_path { get; set; }
        /// <summary>
        /// A second path for the same file, next to book_path.
        /// </summary>
        public string book_path_spare { get; set; }
        public string file_type { get; set; }
        public string content_type { get; set; }
        /// <summary>
        /// Last reading position for each format; only the fields of the book's format are expected
        /// to be filled.
        /// </summary>
        public int? current_page_pdf { get; set; }
        public int? current_chapter_epub { get; set; }
        public int? current_position_epub { get; set; }
        public int? current_chapter_audio { get; set; }
        public int? current_sec_audio { get; set; }

        /// <summary>
        /// Parsed through BoolJsonConverter instead of the default bool handling, and null when the
        /// field is absent.
        /// </summary>
        [JsonConverter(typeof(BoolJsonConverter))]
        public bool? alter_is_available { get; set; }
        /// <summary>
        /// The alter_ fields describe a second file variant in parallel with the primary fields
        /// above, each with its own key, paths, type, page count, size and edition.
        /// </summary>
        public string alter_opt_key { get; set; }
        public string alter_book_path { get; set; }
        public string alter_book_path_spare { get; set; }
        public string alter_file_type { get; set; }
        public int? alter_page_count { get; set; }
        public int? alter_pack_size { get; set; }
        public int? alter_book_edition { get; set; }
        public List<AudioChapter> audio_chapter_list { get; set; }
        public int? epub_chapter_count { get; set; }

        public string book_name { get; set; }

        public string book_author { get; set; }

        public int? publisher_id { get; set; }

        public int? category_id { get; set; }

        public int? book_file_size { get; set; }

        public int? book_file_count { get; set; }

        public int? sample_file_size { get; set; }

        public int? sample_file_count { get; set; }

        public int? book_edition { get; set; }

        /// <summary>
        /// Dates are parsed by Json.NET into DateTime?, and stay null when missing.
        /// </summary>
        public DateTime? buy_date { get; set; }

        public string book_thumbnail_path { get; set; }

        public string book_related { get; set; }

        public string book_related_score { get; set; }

        public int? subs_id { get; set; }

        public int? has_struct { get; set; }

        public int? book_id_offset { get; set; }

        public int? invert_read_direction { get; set; }

        public DateTime? borrow_expired_date { get; set; }

        public DateTime? create_date { get; set; }

        /// <summary>
        /// Kept as a string, not a number.
        /// </summary>
        public string expire_type { get; set; }
        public string public_ip_address { get; set; }

        public int? toc_ver { get; set; }

        public int? series_id { get; set; }

        public DateTime? server_datetime { get; set; }
        #region Status
        /// <summary>
        /// Status block of the reply.
        /// </summary>
        public ResponseStatus status { get; set; }
        #endregion
    }
}
